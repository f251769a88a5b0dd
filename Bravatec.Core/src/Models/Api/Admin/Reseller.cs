/*
 * Holds a reseller's identifiers, name and contact details for exchange as JSON through
 * Newtonsoft.Json, with each property bound to a lower-case key. Each property carries
 * DefaultValueHandling.Ignore, so when the object is written, any member still at its type's
 * default is left out of the output. Every property here is nullable or a string, so that default
 * is null. Each setter stores its value and reports the change through the inherited
 * OnPropertyChanged with a literal property name.
 */
namespace Bravatec.Core.Models.Api.Admin
{
    using System;
    using Newtonsoft.Json;
    
    public class Reseller : NotifyChangedProperty
    {
        /// <summary>
        /// A nullable long, so the Ignore setting leaves it out only while it is null; a value of 0
        /// is not the default of long? and is still written.
        /// </summary>
        private long? _multi_id;
        /// <summary>
        /// A Guid? here, while AdminOrdersDetail carries a reseller GUID as a string. When null, it
        /// is omitted from the output rather than written as null.
        /// </summary>
        private Guid? _resellerguid;
        /// <summary>
        /// The field name is capitalised, unlike its neighbours, but it backs WebServiceCreateId
        /// and is bound to the key webservicecreateid.
        /// </summary>
        private int? _WebServiceCreateId;
        /// <summary>
        /// For the string members only null is the default, so an empty string is still written as
        /// an empty value, while a null one drops out of the JSON entirely.
        /// </summary>
        private string _resellername;
        /// <summary>
        /// The three address lines, town, county and postcode are separate strings with no format
        /// checks, and any of them can be null on its own.
        /// </summary>
        private string _address1;
        private string _address2;
        private string _address3;
        private string _town;
        private string _county;
        private string _postcode;
        /// <summary>
        /// Telephone, fax, mobile and email are kept as free text; nothing here validates their
        /// form.
        /// </summary>
        private string _telephone;
        private string _fax;
        private string _email;
        private string _contact;
        private string _mobile;

        [JsonProperty(PropertyName = "multi_id", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public long? Multi_Id
        {
            get => this._multi_id;
            set
            {
                this._multi_id = value;
                // Every setter in this class uses a literal name, so renaming a property means
                // changing its string too, or the reported name will differ from the property.
                this.OnPropertyChanged("Multi_Id");
            }
        }
        [JsonProperty(PropertyName = "resellerguid", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public Guid? ResellerGuid
        {
            get => this._resellerguid;
            set
            {
                this._resellerguid = value;
                this.OnPropertyChanged("ResellerGuid");
            }
        }

        [JsonProperty(PropertyName = "webservicecreateid", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public int? WebServiceCreateId
        {
            get => this._WebServiceCreateId;
            set
            {
                this._WebServiceCreateId = value;
                this.OnPropertyChanged("WebServiceCreateId");
            }
        }
        [JsonProperty(PropertyName = "resellername", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public string ResellerName
        {
            get => this._resellername;
            set
            {
                this._resellername = value;
                this.OnPropertyChanged("ResellerName");
            }
        }
        [JsonProperty(PropertyName = "address1", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public string Address1
        {
            get => this._address1;
            set
            {
                this._address1 = value;
                this.OnPropertyChanged("Address1");
            }
        }
        [JsonProperty(PropertyName = "address2", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public string Address2
        {
            get => this._address2;
            set
            {
                this._address2 = value;
                this.OnPropertyChanged("Address2");
            }
        }
        [JsonProperty(PropertyName = "address3", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public string Address3
        {
            get => this._address3;
            set
            {
                this._address3 = value;
                this.OnPropertyChanged("Address3");
            }
        }
        [JsonProperty(PropertyName = "town", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public string Town
        {
            get => this._town;
            set
            {
                this._town = value;
                this.OnPropertyChanged("Town");
            }
        }
        [JsonProperty(PropertyName = "county", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public string County
        {
            get => this._county;
            set
            {
                this._county = value;
                this.OnPropertyChanged("County");
            }
        }
        [JsonProperty(PropertyName = "postcode", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public string Postcode
        {
            get => this._postcode;
            set
            {
                this._postcode = value;
                this.OnPropertyChanged("Postcode");
            }
        }
        [JsonProperty(PropertyName = "telephone", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public string Telephone
        {
            get => this._telephone;
            set
            {
                this._telephone = value;
                this.OnPropertyChanged("Telephone");
            }
        }
        [JsonProperty(PropertyName = "fax", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public string Fax
        {
            get => this._fax;
            set
            {
                this._fax = value;
                this.OnPropertyChanged("Fax");
            }
        }
        [JsonProperty(PropertyName = "email", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public string Email
        {
            get => this._email;
            set
            {
                this._email = value;
                this.OnPropertyChanged("Email");
            }
        }
        [JsonProperty(PropertyName = "contact", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public string Contact
        {
            get => this._contact;
            set
            {
                this._contact = value;
                this.OnPropertyChanged("Contact");
            }
        }
        [JsonProperty(PropertyName = "mobile", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public string Mobile
        {
            get => this._mobile;
            set
            {
                this._mobile = value;
                this.OnPropertyChanged("Mobile");
            }
        }
    }
}
