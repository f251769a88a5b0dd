/*
 * Represents survey details exchanged as JSON and implements IItem. Each property wraps a private
 * field, and its setter assigns the field and then calls OnPropertyChanged with the property name
 * on every assignment. The JSON keys are lowercase or camelCase. The NullValueHandling setting on
 * each property decides what happens to a null: Id and Name write null explicitly, while
 * Display_Type and Introduction are skipped when null. Nothing ties the dates together, so an
 * EndDate earlier than StartDate is stored as given.
 */
using Bravatec.Core.Interfaces.Api;
using Newtonsoft.Json;
using System;

namespace Bravatec.Core.Models.Api.Survey
{
    public class Details : NotifyChangedProperty, IItem
    {
        /// <summary>
        /// _id and _displayType are the only nullable value-type fields. The int ids default to 0
        /// and the DateTime fields to DateTime.MinValue.
        /// </summary>
        private long? _id;
        private string _name;
        private DateTime _StartDate;
        private DateTime _endDate;
        private bool _active;
        private int _createdById;
        private DateTime _createdDate;
        private int _amendedById;
        private DateTime _amendedDate;
        private int? _displayType;
        private string _introduction;

        /// <summary>
        /// NullValueHandling.Include writes "id": null when Id has no value, rather than dropping
        /// the key.
        /// </summary>
        [JsonProperty("id", NullValueHandling = NullValueHandling.Include)]
        public long? Id
        {
            get { return _id; }
            set { _id = value; OnPropertyChanged(nameof(Id)); }
        }

        [JsonProperty("name", NullValueHandling = NullValueHandling.Include)]
        public string Name
        {
            get { return _name; }
            set { _name = value; OnPropertyChanged(nameof(Name)); }
        }

        /// <summary>
        /// DateTime is not nullable, so the Include setting never meets a null here. An unset date
        /// serializes as DateTime.MinValue.
        /// </summary>
        [JsonProperty("startdate", NullValueHandling = NullValueHandling.Include)]
        public DateTime StartDate
        {
            get { return _StartDate; }
            set { _StartDate = value; OnPropertyChanged(nameof(StartDate)); }
        }

        [JsonProperty("enddate", NullValueHandling = NullValueHandling.Include)]
        public DateTime EndDate
        {
            get { return _endDate; }
            set { _endDate = value; OnPropertyChanged(nameof(EndDate)); }
        }

        [JsonProperty("active", NullValueHandling = NullValueHandling.Include)]
        public bool Active
        {
            get { return _active; }
            set { _active = value; OnPropertyChanged(nameof(Active)); }
        }

        /// <summary>
        /// Ignore has no effect on a non-nullable int, so a CreatedById of 0 is still written.
        /// </summary>
        [JsonProperty("createdById", NullValueHandling = NullValueHandling.Ignore)]
        public int CreatedById
        {
            get { return _createdById; }
            set { _createdById = value; OnPropertyChanged(nameof(CreatedById)); }
        }

        /// <summary>
        /// The C# name CreateDate differs from the key "createdDate". Renaming the property leaves
        /// the JSON key unchanged, while the notification always uses the C# name.
        /// </summary>
        [JsonProperty("createdDate", NullValueHandling = NullValueHandling.Include)]
        public DateTime CreateDate
        {
            get { return _createdDate; }
            set { _createdDate = value; OnPropertyChanged(nameof(CreateDate)); }
        }

        [JsonProperty("amendedById", NullValueHandling = NullValueHandling.Ignore)]
        public int AmendedById
        {
            get { return _amendedById; }
            set { _amendedById = value; OnPropertyChanged(nameof(AmendedById)); }
        }

        [JsonProperty("amendedDate", NullValueHandling = NullValueHandling.Include)]
        public DateTime AmendedDate
        {
            get { return _amendedDate; }
            set { _amendedDate = value; OnPropertyChanged(nameof(AmendedDate)); }
        }

        /// <summary>
        /// When Display_Type is null, the "displayType" key is left out on output. A JSON null for
        /// it is skipped on input, so the field keeps its current value.
        /// </summary>
        [JsonProperty("displayType", NullValueHandling = NullValueHandling.Ignore)]
        public int? Display_Type
        {
            get { return _displayType; }
            set { _displayType = value; OnPropertyChanged(nameof(Display_Type)); }
        }

        /// <summary>
        /// Introduction behaves the same way: a null string writes no "introduction" key, and a
        /// JSON null does not overwrite the field.
        /// </summary>
        [JsonProperty("introduction", NullValueHandling = NullValueHandling.Ignore)]
        public string Introduction
        {
            get { return _introduction; }
            set { _introduction = value; OnPropertyChanged(nameof(Introduction)); }
        }
    }
}
