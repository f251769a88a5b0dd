/*
 * Holds one course list entry with title, icon, assignment flag, status and category in
 * change-notifying properties. It carries Category but not the Description or Percentage_Complete
 * found in Get_Course_Information. Each JsonProperty sets NullValueHandling.Ignore, so null
 * strings and a null ImageMediaId are left out of written JSON, and a JSON null leaves the
 * property as it was.
 */
using Newtonsoft.Json;

namespace Bravatec.Core.Models.Sql.Procedures.Modules.Courses
{
    public class Get_Courses : NotifyChangedProperty 
    {

        #region Variables

        private long _Id;
        /// <summary>
        /// Id is a long and Type_Id an int; with Ignore, a JSON null for either does not throw but
        /// leaves 0.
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

        private string _IconUrl;
        [JsonProperty("iconurl", NullValueHandling = NullValueHandling.Ignore)] public string IconUrl
        {
            get { return _IconUrl; }
            set { _IconUrl = value; OnPropertyChanged("IconUrl"); }
        }

        private int? _ImageMediaId;
        [JsonProperty("imagemediaid", NullValueHandling = NullValueHandling.Ignore)] public int? ImageMediaId
        {
            get { return _ImageMediaId; }
            set { _ImageMediaId = value; OnPropertyChanged("ImageMediaId"); }
        }

        private bool _Assigned;
        /// <summary>
        /// Cannot be null, so it is always written; a JSON null or a missing key leaves it false.
        /// </summary>
        [JsonProperty("assigned", NullValueHandling = NullValueHandling.Ignore)] public bool Assigned
        {
            get { return _Assigned; }
            set { _Assigned = value; OnPropertyChanged("Assigned"); }
        }

        private string _status;
        [JsonProperty("status", NullValueHandling = NullValueHandling.Ignore)]  public string Status
        {
            get { return _status; }
            set { _status = value; OnPropertyChanged("Status"); }
        }

        private string _Category;
        /// <summary>
        /// A plain string; no grouping of entries by category happens in this class.
        /// </summary>
        [JsonProperty("category", NullValueHandling = NullValueHandling.Ignore)] public string Category
        {
            get { return _Category; }
            set { _Category = value; OnPropertyChanged("Category"); }
        }
        #endregion

    }
}
