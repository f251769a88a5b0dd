/*
 * Describes a publish request: an optional id, a Publish_Type, the target object id, a reallocate
 * flag and an AllocationType action. Each setter raises OnPropertyChanged.
 */
using Bravatec.Core.Enums.Api.Journey;
using Newtonsoft.Json;

namespace Bravatec.Core.Models.Api.LearningJourney{

    public class Publish : NotifyChangedProperty
    {

        #region "Variables"

        private long? _id = null;
        private Publish_Type _type;
        private long _object_id;
        private bool _reallocate;
        private AllocationType _action;

        #endregion

        public Publish() { }

        #region "Interface Methods"

        /// <summary>
        /// The only property here that NullValueHandling.Ignore can actually drop, since it alone
        /// is nullable.
        /// </summary>
        [JsonProperty("id", NullValueHandling = NullValueHandling.Ignore)]
        public long? Id
        {
            get { return _id; }
            set { _id = value; OnPropertyChanged("Id"); }
        }

        [JsonProperty("type", NullValueHandling = NullValueHandling.Ignore)]
        public Publish_Type Type
        {
            get { return _type; }
            set { _type = value; OnPropertyChanged("Type"); }
        }

        /// <summary>
        /// A long, so the Ignore setting never applies and an unset value is written as 0. The same
        /// holds for Type, Reallocate and Action, which are written as their zero or false values.
        /// </summary>
        [JsonProperty("object_id", NullValueHandling = NullValueHandling.Ignore)]
        public long Object_Id
        {
            get { return _object_id; }
            set { _object_id = value; OnPropertyChanged("Object_Id"); }
        }

        [JsonProperty("reallocate", NullValueHandling = NullValueHandling.Ignore)]
        public bool Reallocate
        {
            get { return _reallocate; }
            set { _reallocate = value; OnPropertyChanged("Reallocate"); }
        }

        [JsonProperty("action", NullValueHandling = NullValueHandling.Ignore)]
        public AllocationType Action
        {
            get { return _action; }
            set { _action = value; OnPropertyChanged("Action"); }
        }

        #endregion
    }
}
