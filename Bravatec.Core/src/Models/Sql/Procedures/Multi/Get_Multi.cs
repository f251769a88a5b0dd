/*
 * Holds one organisation row as Newtonsoft.Json reads and writes it: ids, company name, a
 * multiuser id, an external reference, a postal address and an active flag. Each property has a
 * private field and a setter that stores the value and then calls the inherited OnPropertyChanged
 * with the property's name. The setter does this on every assignment, even when the value is
 * unchanged. A property can be renamed without changing the JSON key, but the string passed to
 * OnPropertyChanged must be renamed with it.
 */
using Newtonsoft.Json;

namespace Bravatec.Core.Models.Sql.Procedures.Multi
{
    public class Get_Multi : NotifyChangedProperty
    {
        /// <summary>
        /// The MultiId of the organisation.
        /// </summary>
        private int _multiid;
        /// <summary>
        /// With NullValueHandling.Ignore, a JSON null is skipped on reading, so this non-nullable
        /// int keeps 0 and no conversion of null is attempted. When writing, an int is never null,
        /// so this setting does not drop the key.
        /// </summary>
        [JsonProperty("multiid", NullValueHandling = NullValueHandling.Ignore)]
        public int MultiId
        {
            get { return _multiid; }
            set { _multiid = value; OnPropertyChanged("MultiId"); }
        }
        /// <summary>
        /// The MultiId of the parent organisation.
        /// </summary>
        private int _parent_multiid;
        /// <summary>
        /// Example: reading {"multiid": 7, "parent_multiid": null} sets MultiId to 7 and leaves
        /// Parent_MultiId at 0, so 0 is what a row without a parent value looks like here.
        /// </summary>
        [JsonProperty("parent_multiid", NullValueHandling = NullValueHandling.Ignore)]
        public int Parent_MultiId
        {
            get { return _parent_multiid; }
            set { _parent_multiid = value; OnPropertyChanged("Parent_MultiId"); }
        }
        /// <summary>
        /// The CommpanyName of the organisation
        /// </summary>
        private string _companyname;
        [JsonProperty("companyname", NullValueHandling = NullValueHandling.Ignore)]
        public string CompanyName
        {
            get { return _companyname; }
            set { _companyname = value; OnPropertyChanged("CompanyName"); }
        }
        /// <summary>
        /// The JSON key sitemultiuserid is also used by GetSites.SiteMultiuserId, so both models
        /// read and write the same key.
        /// </summary>
        private int _sitemultiuserid;
        [JsonProperty("sitemultiuserid", NullValueHandling = NullValueHandling.Ignore)]
        public int SiteMultiuserId
        {
            get { return _sitemultiuserid; }
            set { _sitemultiuserid = value; OnPropertyChanged("SiteMultiuserId"); }
        }
        private string _externalreference;
        [JsonProperty("externalreference", NullValueHandling = NullValueHandling.Ignore)]
        public string ExternalReference
        {
            get { return _externalreference; }
            set { _externalreference = value; OnPropertyChanged("ExternalReference"); }
        }
        private string _address1;
        [JsonProperty("address1", NullValueHandling = NullValueHandling.Ignore)]
        public string Address1
        {
            get { return _address1; }
            set { _address1 = value; OnPropertyChanged("Address1"); }
        }
        private string _address2;
        [JsonProperty("address2", NullValueHandling = NullValueHandling.Ignore)]
        public string Address2
        {
            get { return _address2; }
            set { _address2 = value; OnPropertyChanged("Address2"); }
        }
        private string _address3;
        [JsonProperty("address3", NullValueHandling = NullValueHandling.Ignore)]
        public string Address3
        {
            get { return _address3; }
            set { _address3 = value; OnPropertyChanged("Address3"); }
        }
        private string _town;
        [JsonProperty("town", NullValueHandling = NullValueHandling.Ignore)]
        public string Town
        {
            get { return _town; }
            set { _town = value; OnPropertyChanged("Town"); }
        }
        private string _county;
        [JsonProperty("county", NullValueHandling = NullValueHandling.Ignore)]
        public string County
        {
            get { return _county; }
            set { _county = value; OnPropertyChanged("County"); }
        }
        private string _postcode;
        [JsonProperty("postcode", NullValueHandling = NullValueHandling.Ignore)]
        public string Postcode
        {
            get { return _postcode; }
            set { _postcode = value; OnPropertyChanged("Postcode"); }
        }
        /// <summary>
        /// Active is a plain bool, so a null or missing active key leaves it false. False therefore
        /// cannot tell an inactive row from an absent value.
        /// </summary>
        private bool _active;
        [JsonProperty("active", NullValueHandling = NullValueHandling.Ignore)]
        public bool Active
        {
            get { return _active; }
            set { _active = value; OnPropertyChanged("Active"); }
        }
    }
}
