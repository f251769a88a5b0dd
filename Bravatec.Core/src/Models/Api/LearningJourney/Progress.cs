/*
 * Records progress on one object: its id, its type id, a whole-number percentage complete and a
 * Status from the journeys enums namespace. Every property uses DefaultValueHandling.Ignore, so
 * default values are dropped when writing.
 */
using Bravatec.Core.Enums.TableStorage.Journeys;
using Newtonsoft.Json;

namespace Bravatec.Core.Models.Api.LearningJourney{
    public class Progress : NotifyChangedProperty
    {

        #region "Variables"

        private long _object_id;
        private long _object_type_id;
        private int _percentagecomplete;
        private Status _status;
        #endregion

        public Progress() {  }

        #region "Interface Methods"

        [JsonProperty("object_id", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public long Object_Id
        {
            get { return _object_id; }
            set { _object_id = value; OnPropertyChanged("Object_Id"); }
        }

        [JsonProperty("object_type_id", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public long Object_Type_Id
        {
            get { return _object_type_id; }
            set { _object_type_id = value; OnPropertyChanged("Object_Type_Id"); }
        }

        /// <summary>
        /// A value of 0 is omitted, so progress at 0 percent sends no "percentagecomplete" key, and
        /// readers must treat its absence as 0.
        /// </summary>
        [JsonProperty("percentagecomplete", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public int PercentageComplete
        {
            get { return _percentagecomplete; }
            set { _percentagecomplete = value; OnPropertyChanged("PercentageComplete"); }
        }

        /// <summary>
        /// The same rule drops Status when it holds its default value.
        /// </summary>
        [JsonProperty("status", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public Status Status
        {
            get { return _status; }
            set { _status = value; OnPropertyChanged("Status"); }
        }

        #endregion
    }
}
