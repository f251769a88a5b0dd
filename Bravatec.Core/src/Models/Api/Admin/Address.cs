/*
 * Holds a postal address as six string properties that Newtonsoft.Json reads and writes under the
 * keys in their JsonProperty attributes. Each setter stores the value in its private field and
 * then calls OnPropertyChanged with the property's name. The four JsonIgnore aliases read and
 * write through Line1, Line2, Line3 and PostCode, so each alias shares a field with the property
 * it wraps, and only the Line and PostCode names appear in the JSON.
 */
using Bravatec.Core.Interfaces.Api;
using Newtonsoft.Json;

namespace Bravatec.Core.Models.Api.Admin
{
    /// <summary>
    /// Postal address with three free lines. Every part is a string and null when absent.
    /// </summary>
    public class Address : NotifyChangedProperty
    {
        /// <summary>
        /// Only its own property reads or writes each field, so assigning a field directly would
        /// skip the OnPropertyChanged call.
        /// </summary>
        private string _line1;
        private string _line2;
        private string _line3;
        private string _town;
        private string _county;
        private string _postCode;

        [JsonProperty("line1")]
        public string Line1 { get => _line1;
            set
            {
                _line1 = value;
                // The name is a string literal, so renaming the property means editing this string
                // as well.
                OnPropertyChanged("Line1");
            }
        }

        [JsonProperty("line2")]
        public string Line2 { get => _line2; 
            set
            {
                _line2 = value;
                OnPropertyChanged("Line2");
            }
        }

        [JsonProperty("line3")]
        public string Line3 { get => _line3; 
            set
            {
                _line3 = value;
                OnPropertyChanged("Line3");
            }
        }

        [JsonProperty("town")]
        public string Town { get => _town; 
            set
            {
                _town = value;
                OnPropertyChanged("Town");
            }
        }

        [JsonProperty("county")]
        public string County { get => _county;
            set
            {
                _county = value;
                OnPropertyChanged("County");
            }
        }

        [JsonProperty("postCode")]
        public string PostCode { get => _postCode; 
            set
            {
                _postCode = value;
                OnPropertyChanged("PostCode");
            }
        }

        // The same lines under the names the app reads them by.
        [JsonIgnore]
        public string Address1 { get => Line1; set => Line1 = value; }
        /// <summary>
        /// Setting Address2 runs the Line2 setter, so OnPropertyChanged receives "Line2" and never
        /// "Address2". The same holds for Address1 and Address3.
        /// </summary>
        [JsonIgnore]
        public string Address2 { get => Line2; set => Line2 = value; }
        [JsonIgnore]
        public string Address3 { get => Line3; set => Line3 = value; }
        /// <summary>
        /// Postcode differs from PostCode only in the case of one letter and writes through it, so
        /// both names read _postCode.
        /// </summary>
        [JsonIgnore]
        public string Postcode { get => PostCode; set => PostCode = value; }
    }
}
