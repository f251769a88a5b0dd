/*
 * Carries a postal address as a bindable, JSON-mapped object, held by Applicant. Every property is
 * a nullable id or a string. Each setter stores the value and then passes the property name to
 * OnPropertyChanged. With DefaultValueHandling.Ignore a null member is left out of serialized
 * JSON, so only the filled-in parts are written.
 */
using Bravatec.Core.Interfaces.Api;
using Newtonsoft.Json;
using System.ComponentModel.DataAnnotations;

namespace Bravatec.Core.Models.Api.Licence
{
    public class Address : NotifyChangedProperty, IItem
    {
        #region "Properties"
        /// <summary>
        /// Null until assigned, and a null Id is omitted from JSON, so an address built in code
        /// serializes without an id key.
        /// </summary>
        private long? _id;
        [JsonProperty("id", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public long? Id
        {
            get { return _id; }
            set
            {
                _id = value;
                OnPropertyChanged("Id");
            }
        }
        /// <summary>
        /// Line1 and Line2 are independent strings; nothing here checks that Line1 is filled before
        /// Line2 or trims either value.
        /// </summary>
        private string _line1;
        [JsonProperty("line1", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public string Line1
        {
            get { return _line1; }
            set
            {
                _line1 = value;
                OnPropertyChanged("Line1");
            }
        }
        private string _line2;
        [JsonProperty("line2", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public string Line2
        {
            get { return _line2; }
            set
            {
                _line2 = value;
                OnPropertyChanged("Line2");
            }
        }
        private string _town;
        [JsonProperty("town", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public string Town
        {
            get { return _town; }
            set
            {
                _town = value;
                OnPropertyChanged("Town");
            }
        }
        private string _county;
        [JsonProperty("county", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public string County
        {
            get { return _county; }
            set
            {
                _county = value;
                OnPropertyChanged("County");
            }
        }
        private string _country;
        [JsonProperty("country", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public string Country
        {
            get { return _country; }
            set
            {
                _country = value;
                OnPropertyChanged("Country");
            }
        }
        /// <summary>
        /// Stored exactly as given; an empty string is not null, so unlike a null postcode it is
        /// still written to JSON.
        /// </summary>
        private string _postcode;
        [JsonProperty("postcode", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public string Postcode
        {
            get { return _postcode; }
            set
            {
                _postcode = value;
                OnPropertyChanged("Postcode");
            }
        }
        #endregion
    }
}
