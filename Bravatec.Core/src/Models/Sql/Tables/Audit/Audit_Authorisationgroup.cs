/*
 * Holds one audit record for an authorisation group as a JSON-mapped model for the API item
 * interface. Newtonsoft attributes map each property to its JSON key. Every setter stores the
 * value and then calls the inherited OnPropertyChanged with the property's name. There is no
 * equality check, so assigning the same value still raises a notification.
 */
using Newtonsoft.Json;

namespace Bravatec.Core.Models.Sql.Tables.Audit
{
    public class Audit_AuthorisationGroup : NotifyChangedProperty, Interfaces.Api.IItem
    {
        private long? _id;
        /// <summary>
        /// With DefaultValueHandling.Ignore, a null Id is left out of serialized JSON entirely
        /// rather than written as null.
        /// </summary>
        [JsonProperty("id", DefaultValueHandling =DefaultValueHandling.Ignore)]
        public long? Id
        {
            get
            {
                return _id;
            }
            set
            {
                _id = value;
                // The notification name is a string literal, so renaming a property means updating
                // the literal in its setter too, or listeners will see the wrong name.
                OnPropertyChanged("Id");
            }
        }
        private long? _authorisationGroupId;
        [JsonProperty("authorisationgroupid", DefaultValueHandling =DefaultValueHandling.Ignore)]

        public long? AuthorisationGroupId
        {
            get
            {
                return _authorisationGroupId;
            }
            set
            {
                _authorisationGroupId = value;
                OnPropertyChanged("AuthorisationGroupId");
            }
        }

        private string _amend_by;
        /// <summary>
        /// This JSON key keeps its underscore ("amend_by"), while the date and type keys below drop
        /// theirs ("amenddate", "amendtype"). Payloads must use these exact forms.
        /// </summary>
        [JsonProperty("amend_by")]
        public string Amend_By
        {
            get
            {
                return _amend_by;
            }
            set
            {
                _amend_by = value;
                OnPropertyChanged("Amend_By");
            }
        }

        private long? _MultiUserId;
        /// <summary>
        /// Unlike Id, this has no Ignore setting, so a null value is written out as "multiuserid":
        /// null.
        /// </summary>
        [JsonProperty("multiuserid")]
        public long? MultiUserId
        {
            get
            {
                return _MultiUserId;
            }
            set
            {
                _MultiUserId = value;
                OnPropertyChanged("MultiUserId");
            }
        }

        private System.DateTime? _amend_Date;
        [JsonProperty("amenddate")]
        public System.DateTime? Amend_Date
        {
            get
            {
                return _amend_Date;
            }
            set
            {
                _amend_Date = value;
                OnPropertyChanged("Amend_Date");
            }
        }

        private string _amend_Type;
        [JsonProperty("amendtype")]
        public string Amend_Type
        {
            get
            {
                return _amend_Type;
            }
            set
            {
                _amend_Type = value;
                OnPropertyChanged("Amend_Type");
            }
        }

        private string _type;
        [JsonProperty("type")]
        public string Type
        {
            get
            {
                return _type;
            }
            set
            {
                _type = value;
                OnPropertyChanged("Type");
            }
        }
        private string _name;
        /// <summary>
        /// Like Id, a null Name is omitted from serialized output.
        /// </summary>
        [JsonProperty("name", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public string Name
        {
            get
            {
                return _name;
            }
            set
            {
                _name = value;
                OnPropertyChanged("Name");
            }
        }
    }
}
