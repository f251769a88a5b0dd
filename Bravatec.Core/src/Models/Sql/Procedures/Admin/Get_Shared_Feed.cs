/*
 * Holds one row of a shared-feed lookup: the feed id, a multi id and a company name. Each setter
 * stores its value and then raises a change notification.
 */
using Newtonsoft.Json;

namespace Bravatec.Core.Models.Sql.Procedures.Admin { 
    public class Get_Shared_Feed : NotifyChangedProperty {
        /* ----------------------------------------------------------------------
        // Field = feed_shared.Feed_Id
        ---------------------------------------------------------------------- */
        private long _Feed_Id;
        /// <summary>
        /// The C# name starts lowercase while the key is Feed_Id. With no NullValueHandling set, a
        /// JSON null here fails deserialization into the long.
        /// </summary>
        [JsonProperty("Feed_Id")]
        public long feed_Id {
            get { return _Feed_Id; }
            set { _Feed_Id = value; OnPropertyChanged(""); }
        }

        /* ----------------------------------------------------------------------
        // Field = multi_user.Multi_Id
        ---------------------------------------------------------------------- */
        private long _MultiId;
        /// <summary>
        /// The key multiid is all lowercase, unlike multi_Id in Get_Feed_Shared, though both fill a
        /// long MultiId.
        /// </summary>
        [JsonProperty("multiid", NullValueHandling = NullValueHandling.Ignore)]
        public long MultiId {
            get { return _MultiId; }
            set { _MultiId = value; OnPropertyChanged(""); }
        }

        /* ----------------------------------------------------------------------
        // Field = company.company_name
        ---------------------------------------------------------------------- */
        private string _CompanyName;
        [JsonProperty("companyName", NullValueHandling = NullValueHandling.Ignore)]
        public string CompanyName {
            get { return _CompanyName; }
            set { _CompanyName = value; OnPropertyChanged(""); }
        }

    }

}
