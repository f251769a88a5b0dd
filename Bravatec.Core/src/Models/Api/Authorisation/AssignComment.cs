/*
 * Holds one comment attached to an assignment as a change-notifying object that Newtonsoft.Json
 * maps to and from the keys named in each JsonProperty attribute. Every setter stores its value in
 * the backing field and then calls the inherited OnPropertyChanged, so the field already holds the
 * new value when that call runs. There is no equality check, so assigning the same value again
 * still makes the call.
 */
using Bravatec.Core.Interfaces.Api;
using Newtonsoft.Json;

namespace Bravatec.Core.Models.Api.Authorisation
{
    public class AssignComment : NotifyChangedProperty, IItem
    {
        private long? _id;
        private long _assignid;
        private int _createid;
        private System.DateTime _createDate;
        private string _firstname;
        private string _surname;
        private string _comment;
        private bool _archived;


        /// <summary>
        /// NullValueHandling.Ignore leaves the "id" key out of the output while Id is null. On
        /// reading, a JSON null for it is skipped and the field keeps its current value.
        /// </summary>
        [JsonProperty("id", NullValueHandling = NullValueHandling.Ignore)]
        public long? Id
        {
            get => _id;
            set
            {
                _id=value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// AssignId, CreateId, CreateDate and Archived are value types that can never be null, so
        /// the Ignore setting never omits them on writing; a zero AssignId, for example, is still
        /// written as 0. On reading, a JSON null for them is skipped rather than converted.
        /// </summary>
        [JsonProperty("assignId", NullValueHandling = NullValueHandling.Ignore)]
        public long AssignId
        {
            get => _assignid;
            set
            {
                _assignid=value;
                OnPropertyChanged();
            }
        }

        [JsonProperty("createId", NullValueHandling = NullValueHandling.Ignore)]
        public int CreateId
        {
            get => _createid;
            set
            {
                _createid=value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// A comment whose date was never set holds DateTime.MinValue, and that value is written
        /// like any other date.
        /// </summary>
        [JsonProperty("createDate", NullValueHandling = NullValueHandling.Ignore)]
        public System.DateTime CreateDate
        {
            get => _createDate;
            set
            {
                _createDate=value;
                OnPropertyChanged();
            }
        }
        /// <summary>
        /// Firstname, Surname and Comment are left out of the output only while they are null.
        /// </summary>
        [JsonProperty("firstname", NullValueHandling = NullValueHandling.Ignore)]
        public string Firstname
        {
            get => _firstname;
            set
            {
                _firstname = value;
                OnPropertyChanged();
            }
        }

        [JsonProperty("surname", NullValueHandling = NullValueHandling.Ignore)]
        public string Surname
        {
            get => _surname;
            set
            {
                _surname=value;
                OnPropertyChanged();
            }
        }

        [JsonProperty("comment", NullValueHandling = NullValueHandling.Ignore)]
        public string Comment
        {
            get => _comment;
            set
            {
                _comment=value;
                OnPropertyChanged();
            }
        }

        [JsonProperty("archived", NullValueHandling = NullValueHandling.Ignore)]
        public bool Archived
        {
            get => _archived;
            set
            {
                _archived=value;
                OnPropertyChanged();
            }
        }

    }
}
