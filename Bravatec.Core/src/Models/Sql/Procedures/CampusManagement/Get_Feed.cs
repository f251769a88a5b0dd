/*
 * A feed record with a name, a description, an activation window and three counters, serialized
 * through Newtonsoft. The first five setters pass the property name to OnPropertyChanged as a
 * string literal, while the counters use nameof. Renaming one of those five properties therefore
 * means editing its literal too, or its notifications will carry the old name.
 */
using Newtonsoft.Json;
using System;

namespace Bravatec.Core.Models.Sql.Procedures.CampusManagement
{
    public class Get_Feed : NotifyChangedProperty
    {
        private long _id;
        [JsonProperty("id")]
        public long Id
        {
            get => _id;
            set
            {
                _id = value;
                OnPropertyChanged("Id");
            }
        }

        private string _name;
        [JsonProperty("name")]
        public string Name
        {
            get => _name;
            set
            {
                _name = value;
                OnPropertyChanged("Name");
            }
        }


        private string _description;
        [JsonProperty("description")]
        public string Description
        {
            get => _description;
            set
            {
                _description = value;
                OnPropertyChanged("Description");
            }
        }

        /// <summary>
        /// Activation_Date is non-nullable while Deactivation_Date is nullable. An unset activation
        /// reads DateTime.MinValue, and an unset deactivation reads null.
        /// </summary>
        private DateTime _activation_Date;
        /// <summary>
        /// The keys activation_Date and deactivation_Date keep a capital D, so serialized output
        /// uses that exact casing.
        /// </summary>
        [JsonProperty("activation_Date")]
        public DateTime Activation_Date
        {
            get => _activation_Date;
            set
            {
                _activation_Date = value;
                OnPropertyChanged("Activation_Date");
            }
        }

        private DateTime? _deactivation_Date;
        [JsonProperty("deactivation_Date")]
        public DateTime? Deactivation_Date
        {
            get => _deactivation_Date;
            set
            {
                _deactivation_Date = value;
                OnPropertyChanged("Deactivation_Date");
            }
        }

        /// <summary>
        /// The three counters are longs with DefaultValueHandling.Ignore, so a zero count is
        /// omitted when serialized. For example, Number_Of_Tags = 0 writes no numberoftags key,
        /// while 5 writes numberoftags: 5.
        /// </summary>
        private long _numbersOfItems;

        [JsonProperty("numberofitems", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public long Number_Of_Items
            {
            get => _numbersOfItems;
            set
            {
                _numbersOfItems = value;
                OnPropertyChanged(nameof(Number_Of_Items));
            }
        }

        private long _numberOfTags;

        [JsonProperty("numberoftags", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public long Number_Of_Tags
        {
            get => _numberOfTags;
            set
            {
                _numberOfTags = value;
                OnPropertyChanged(nameof(Number_Of_Tags));
            }
        }

        private long _numberOfTimesActioned;

        [JsonProperty("numberoftimesactioned", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public long Number_Of_Times_Actioned
            {
            get => _numberOfTimesActioned;
            set
            {
                _numberOfTimesActioned = value;
                OnPropertyChanged(nameof(Number_Of_Times_Actioned));
            }
        }
    }
}
