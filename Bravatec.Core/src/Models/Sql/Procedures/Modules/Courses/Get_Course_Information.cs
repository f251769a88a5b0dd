/*
 * Holds one course's summary in change-notifying properties, each setter storing its value and
 * passing the property name to the inherited OnPropertyChanged. Every JsonProperty sets
 * NullValueHandling.Ignore, so Newtonsoft skips nulls in both directions: null values are left out
 * of written JSON, and a JSON null leaves the property as it was instead of being assigned.
 */
using Newtonsoft.Json;

namespace Bravatec.Core.Models.Sql.Procedures.Modules.Courses
{
    public class Get_Course_Information : NotifyChangedProperty 
    { 
        #region Variables

        private long _Id;
        /// <summary>
        /// For non-nullable types such as this long, the Ignore setting means a JSON null does not
        /// throw; Id simply stays 0 if it was never set. It is always written because it can never
        /// be null.
        /// </summary>
        [JsonProperty("id", NullValueHandling = NullValueHandling.Ignore)] public long Id
        {
            get { return _Id; }
            set { _Id = value;  OnPropertyChanged("Id"); }
        }

        private int _Type_Id;
        [JsonProperty("type_id", NullValueHandling = NullValueHandling.Ignore)] public int Type_Id
        {
            get { return _Type_Id; }
            set { _Type_Id = value; OnPropertyChanged("Type_Id"); }
        }

        private string _Title;
        [JsonProperty("title", NullValueHandling = NullValueHandling.Ignore)] public string Title
        {
            get { return _Title; }
            set { _Title = value; OnPropertyChanged("Title"); }
        }

        private string _Description;
        [JsonProperty("description", NullValueHandling = NullValueHandling.Ignore)] public string Description
        {
            get { return _Description; }
            set { _Description = value; OnPropertyChanged("Description"); }
        }

        private string _IconUrl;
        [JsonProperty("iconurl", NullValueHandling = NullValueHandling.Ignore)] public string IconUrl
        {
            get { return _IconUrl; }
            set { _IconUrl = value; OnPropertyChanged("IconUrl"); }
        }

        private int? _ImageMediaId;
        /// <summary>
        /// With Ignore, a null ImageMediaId is left out of written JSON rather than sent as null.
        /// </summary>
        [JsonProperty("imagemediaid", NullValueHandling = NullValueHandling.Ignore)] public int? ImageMediaId
        {
            get { return _ImageMediaId; }
            set { _ImageMediaId = value; OnPropertyChanged("ImageMediaId"); }
        }

        private bool _Assigned;
        /// <summary>
        /// A bool, so an incoming null or a missing key leaves it false, and neither can be told
        /// apart from a real false afterwards.
        /// </summary>
        [JsonProperty("assigned", NullValueHandling = NullValueHandling.Ignore)] public bool Assigned
        {
            get { return _Assigned; }
            set { _Assigned = value; OnPropertyChanged("Assigned"); }
        }

        private int? _Percentage_Complete;
        /// <summary>
        /// No range is enforced; the setter accepts any int, including negatives or values above
        /// 100.
        /// </summary>
        [JsonProperty("percentage_complete", NullValueHandling = NullValueHandling.Ignore)] public int? Percentage_Complete
        {
            get { return _Percentage_Complete; }
            set { _Percentage_Complete = value; OnPropertyChanged("Percentage_Complete"); }
        }

        private string _status;
        [JsonProperty("status", NullValueHandling = NullValueHandling.Ignore)] public string Status
        {
            get { return _status; }
            set { _status = value; OnPropertyChanged("Status"); }
        }
        #endregion

    }
}
