/*
 * Id-and-name row for a site, with both properties under NullValueHandling.Ignore and each setter
 * calling OnPropertyChanged after storing its value.
 */
using Newtonsoft.Json;

namespace Bravatec.Core.Models.Sql.Procedures.Reporting
{
    public class Sites : NotifyChangedProperty
    {
        #region Variables

        private long _id;
        private string _sitename;

        #endregion

        #region Properties

        [JsonProperty("id", NullValueHandling = NullValueHandling.Ignore)]
        public long Id
        {
            get => _id;
            set
            {
                _id = value;
                OnPropertyChanged("Id");
            }
        }

        /// <summary>
        /// SiteName binds to "sitename"; under Ignore a JSON null keeps the earlier name, and a
        /// null name is omitted on writing.
        /// </summary>
        [JsonProperty("sitename", NullValueHandling = NullValueHandling.Ignore)]
        public string SiteName
        {
            get => _sitename;
            set
            {
                _sitename = value;
                OnPropertyChanged("SiteName");
            }
        }
        #endregion
    }
}
