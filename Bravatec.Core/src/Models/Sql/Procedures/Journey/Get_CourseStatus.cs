/*
 * Defines three JSON-mapped status records. Get_Status and Get_Course_Status each pair a user, a
 * type and an item id with a status string. Get_Learning_Journeys_Overall_Status holds per-journey
 * counts. All three read and write keys through Newtonsoft.Json JsonProperty attributes, and each
 * setter calls OnPropertyChanged with its property name.
 */
using Newtonsoft.Json;

namespace Bravatec.Core.Models.Sql.Procedures.Journey
{
    public class Get_Status : NotifyChangedProperty
    {
        #region Properties

        private long _user_id;

        [JsonProperty(PropertyName = "user_id")]
        public long User_Id
        {
            get { return _user_id; }
            set { _user_id = value; OnPropertyChanged("User_Id"); }
        }

        private int _type_id;

        [JsonProperty(PropertyName = "type_id")]
        public int Type_Id
        {
            get { return _type_id; }
            set { _type_id = value; OnPropertyChanged("Type_Id"); }
        }

        /// <summary>
        /// Object_Id is filled from the "product_id" key, not "object_id", so JSON shaped for
        /// Get_Course_Status also populates it. A JSON "object_id" key does not reach this
        /// property.
        /// </summary>
        private long _object_id;

        [JsonProperty(PropertyName = "product_id")]
        public long Object_Id
        {
            get { return _object_id; }
            set { _object_id = value; OnPropertyChanged("Object_Id"); }
        }

        private string _status;

        [JsonProperty(PropertyName = "status")]
        public string Status
        {
            get { return _status; }
            set { _status = value; OnPropertyChanged("Status"); }
        }      

        #endregion
    }

    public class Get_Course_Status : NotifyChangedProperty
    {
        #region Properties

        private long _user_id;

        [JsonProperty(PropertyName = "user_id")]
        public long User_Id
        {
            get { return _user_id; }
            set { _user_id = value; OnPropertyChanged("User_Id"); }
        }

        private int _type_id;

        [JsonProperty(PropertyName = "type_id")]
        public int Type_Id
        {
            get { return _type_id; }
            set { _type_id = value; OnPropertyChanged("Type_Id"); }
        }

        /// <summary>
        /// Product_Id reads the same "product_id" key as Get_Status.Object_Id, but as an int. A
        /// value above int.MaxValue therefore fits Get_Status and fails here.
        /// </summary>
        private int _product_id;

        [JsonProperty(PropertyName = "product_id")]
        public int Product_Id
        {
            get { return _product_id; }
            set { _product_id = value; OnPropertyChanged("Product_Id"); }
        }

        /// <summary>
        /// Current_Status takes the "current_status" key, while Get_Status keeps its text under
        /// "status". One JSON row therefore fills only one of the two status properties.
        /// </summary>
        private string _current_status;

        [JsonProperty(PropertyName = "current_status")]
        public string Current_Status
        {
            get { return _current_status; }
            set { _current_status = value; OnPropertyChanged("Current_Status"); }
        }

        #endregion
    }

    public class Get_Learning_Journeys_Overall_Status : NotifyChangedProperty
    {
        #region Properties

        private long _JourneyId;

        /// <summary>
        /// NullValueHandling.Ignore on these non-nullable fields makes a JSON null be skipped on
        /// reading instead of throwing. For {"journeyid":7,"notstarted":null}, Journey_Id becomes 7
        /// and Not_Started stays 0, and the Not_Started setter, with its OnPropertyChanged call,
        /// never runs. On writing, the ints are never null, so every key is always written.
        /// </summary>
        [JsonProperty(PropertyName = "journeyid", NullValueHandling = NullValueHandling.Ignore)]
        public long Journey_Id
        {
            get { return _JourneyId; }
            set { _JourneyId = value; OnPropertyChanged("Journey_Id"); }
        }

        private int _OverallCount;

        [JsonProperty(PropertyName = "overallcount", NullValueHandling = NullValueHandling.Ignore)]
        public int Overall_Count
        {
            get { return _OverallCount; }
            set { _OverallCount = value; OnPropertyChanged("Overall_Count"); }
        }

        private int _NotStarted;
        /// <summary>
        /// This attribute still applies to Not_Started despite the blank line after it, because C#
        /// attributes attach to the next member declared.
        /// </summary>
        [JsonProperty(PropertyName = "notstarted", NullValueHandling = NullValueHandling.Ignore)]

        public int Not_Started
        {
            get { return _NotStarted; }
            set { _NotStarted = value; OnPropertyChanged("Not_Started"); }
        }

        private int _InProgress;

        [JsonProperty(PropertyName = "inprogress", NullValueHandling = NullValueHandling.Ignore)]
        public int In_Progress
        {
            get { return _InProgress; }
            set { _InProgress = value; OnPropertyChanged("In_Progress"); }
        }

        private int _Complete;

        [JsonProperty(PropertyName = "complete", NullValueHandling = NullValueHandling.Ignore)]
        public int Complete
        {
            get { return _Complete; }
            set { _Complete = value; OnPropertyChanged("Complete"); }
        }

        #endregion
    }
}
