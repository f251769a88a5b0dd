using Newtonsoft.Json;

namespace Bravatec.Core.Models.Sql.Procedures.Sites
{
    /// <summary>
    /// One site row returned by the procedure, with its owning organisation, division and region.
    /// </summary>
    public class GetSites : NotifyChangedProperty
    {
        /// <summary>
        /// The MultiId of the organisation the site belongs to.
        /// </summary>
        private int _multiid;
        /// <summary>
        /// MultiId, SiteId and SiteMultiuserId are plain ints, so they are always serialized even
        /// with the Ignore setting.
        /// </summary>
        [JsonProperty("multiid", NullValueHandling = NullValueHandling.Ignore)]
        public int MultiId
        {
            get { return _multiid; }
            set { _multiid = value; OnPropertyChanged("MultiId"); }
        }
        /// <summary>
        /// The Id of the site.
        /// </summary>
        private int _siteid;
        [JsonProperty("siteid", NullValueHandling = NullValueHandling.Ignore)]
        public int SiteId
        {
            get { return _siteid; }
            set { _siteid = value; OnPropertyChanged("SiteId"); }
        }
        /// <summary>
        /// The name of the site.
        /// </summary>
        private string _sitename;
        [JsonProperty("sitename", NullValueHandling = NullValueHandling.Ignore)]
        public string SiteName
        {
            get { return _sitename; }
            set { _sitename = value; OnPropertyChanged("SiteName"); }
        }
        /// <summary>
        /// The SiteMultiUserId of the site.
        /// </summary>
        private int _sitemultiuserid;
        [JsonProperty("sitemultiuserid", NullValueHandling = NullValueHandling.Ignore)]
        public int SiteMultiuserId
        {
            get { return _sitemultiuserid; }
            set { _sitemultiuserid = value; OnPropertyChanged("SiteMultiuserId"); }
        }
        /// <summary>
        /// The ExternalReference of the site
        /// </summary>
        private string _externalreference;
        [JsonProperty("externalreference", NullValueHandling = NullValueHandling.Ignore)]
        public string ExternalReference
        {
            get { return _externalreference; }
            set { _externalreference = value; OnPropertyChanged("ExternalReference"); }
        }
        /// <summary>
        /// The DivisionId of the site
        /// </summary>
        private int? _divisionid;
        /// <summary>
        /// DivisionId is nullable, so a site without a division omits both this key and the
        /// Division key.
        /// </summary>
        [JsonProperty("divisionid", NullValueHandling = NullValueHandling.Ignore)]
        public int? DivisionId
        {
            get { return _divisionid; }
            set { _divisionid = value; OnPropertyChanged("DivisionId"); }
        }
        /// <summary>
        /// The Division the site belongs to
        /// </summary>
        private string _division;
        [JsonProperty("division", NullValueHandling = NullValueHandling.Ignore)]
        public string Division
        {
            get { return _division; }
            set { _division = value; OnPropertyChanged("Division"); }
        }
        /// <summary>
        /// The Region of the site.
        /// </summary>
        private string _region;
        [JsonProperty("region", NullValueHandling = NullValueHandling.Ignore)]
        public string Region
        {
            get { return _region; }
            set { _region = value; OnPropertyChanged("Region"); }
        }
    }
}
