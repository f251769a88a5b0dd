/*
 * Extends the employee summary with the full record for one person. It adds company, title,
 * position, division and site ids, start, leave and birth dates, address lines, telephone, email
 * and mobile, a user name and password, a last login, a primary-contact flag, reseller fields,
 * company name and DoneSecurity. Most ids and dates are nullable, so a missing or null JSON value
 * stays null rather than turning into 0 or DateTime.MinValue. CompanyId, FromReseller and
 * DoneSecurity are not nullable and default to 0 or false. Every setter stores its field and then
 * calls the inherited OnPropertyChanged with the property name.
 */
using Newtonsoft.Json;
using System;

namespace Bravatec.Core.Models.Api.Admin
{
    /// <summary>
    /// The summary's text labels (site, position, division) and the numeric ids declared here sit
    /// side by side under different JSON keys, so one object can carry both.
    /// </summary>
    public class EmployeeDetail : EmployeeSummary
    {
		/// <summary>
		/// CompanyId is a non-nullable int, so a missing companyId key reads as 0.
		/// </summary>
		int _companyId;
		[JsonProperty("companyId")]
		public int CompanyId
		{
			get { return _companyId; }
			set
			{
				_companyId = value;
				OnPropertyChanged("CompanyId");
			}
		}
		string _title;
		[JsonProperty("title")]
		public string Title
		{
			get { return _title; }
			set
			{
				_title = value;
				OnPropertyChanged("Title");
			}
		}
        /// <summary>
        /// PositionId, DivisionId and SiteId are ids, while EmployeeSummary's Position, Division
        /// and SiteName carry text, and neither side is derived from the other.
        /// </summary>
        int? _positionId;
        [JsonProperty("positionId")]
        public int? PositionId
        {
            get { return _positionId; }
            set
            {
                _positionId = value;
                OnPropertyChanged("PositionId");
            }
        }
        int? _divisionId;
        [JsonProperty("divisionId")]
        public int? DivisionId
        {
            get { return _divisionId; }
            set
            {
                _divisionId = value;
                OnPropertyChanged("DivisionId");
            }
        }
        /// <summary>
        /// With DateTime?, the JSON may omit or null the date; a plain DateTime would instead read
        /// as DateTime.MinValue.
        /// </summary>
        DateTime? _startDate;
        [JsonProperty("startDate")]
        public DateTime? StartDate
        {
            get { return _startDate; }
            set
            {
                _startDate = value;
                OnPropertyChanged("StartDate");
            }
        }
        /// <summary>
        /// LeaveDate is stored as given, and the setter does not compare it with StartDate.
        /// </summary>
        DateTime? _leaveDate;
        [JsonProperty("leaveDate")]
        public DateTime? LeaveDate
        {
            get { return _leaveDate; }
            set
            {
                _leaveDate = value;
                OnPropertyChanged("LeaveDate");
            }
        }
        DateTime? _DateOfBirth;
        /// <summary>
        /// The key is all lowercase, dateofbirth, unlike the camelCase keys around it, and that
        /// spelling is also what gets written when serializing.
        /// </summary>
        [JsonProperty("dateofbirth")]
        public DateTime? DateOfBirth
        {
            get { return _DateOfBirth; }
            set
            {
                _DateOfBirth = value;
                OnPropertyChanged("DateOfBirth");
            }
        }
		/// <summary>
		/// Address1 to Address3, Town, County and Postcode are independent strings, and the setters
		/// apply no format or length rule to any of them.
		/// </summary>
		string _address1;
		[JsonProperty("address1")]
		public string Address1
		{
			get { return _address1; }
			set
			{
				_address1 = value;
				OnPropertyChanged("Address1");
			}
		}
		string _address2;
		[JsonProperty("address2")]
		public string Address2
		{
			get { return _address2; }
			set
			{
				_address2 = value;
				OnPropertyChanged("Address2");
			}
		}
		string _address3;
		[JsonProperty("address3")]
		public string Address3
		{
			get { return _address3; }
			set
			{
				_address3 = value;
				OnPropertyChanged("Address3");
			}
		}
		string _town;
		[JsonProperty("town")]
		public string Town
		{
			get { return _town; }
			set
			{
				_town = value;
				OnPropertyChanged("Town");
			}
		}
		string _county;
		[JsonProperty("county")]
		public string County
		{
			get { return _county; }
			set
			{
				_county = value;
				OnPropertyChanged("County");
			}
		}
		string _postcode;
		[JsonProperty("postcode")]
		public string Postcode
		{
			get { return _postcode; }
			set
			{
				_postcode = value;
				OnPropertyChanged("Postcode");
			}
		}
        int? _siteId;
        [JsonProperty("siteId")]
        public int? SiteId
        {
            get { return _siteId; }
            set
            {
                _siteId = value;
                OnPropertyChanged("SiteId");
            }
        }
		string _nINumber;
		/// <summary>
		/// The key keeps the property's casing, nINumber, with a lowercase n followed by an
		/// uppercase I.
		/// </summary>
		[JsonProperty("nINumber")]
		public string NINumber
		{
			get { return _nINumber; }
			set
			{
				_nINumber = value;
				OnPropertyChanged("NINumber");
			}
		}
		string _segment;
		[JsonProperty("segment")]
		public string Segment
		{
			get { return _segment; }
			set
			{
				_segment = value;
				OnPropertyChanged("Segment");
			}
		}
		string _externalReference2;
		[JsonProperty("externalReference2")]
		public string ExternalReference2
		{
			get { return _externalReference2; }
			set
			{
				_externalReference2 = value;
				OnPropertyChanged("ExternalReference2");
			}
		}
        /// <summary>
        /// VirtualUser is a nullable int, not a bool, so any integer the JSON sends is kept as is,
        /// and null means the key was missing or null.
        /// </summary>
        int? _virtualUser;
        [JsonProperty("virtualUser")]
        public int? VirtualUser
        {
            get { return _virtualUser; }
            set
            {
                _virtualUser = value;
                OnPropertyChanged("VirtualUser");
            }
        }
        string _telephone;
        [JsonProperty("telephone")]
        public string Telephone
        {
            get { return _telephone; }
            set
            {
                _telephone = value;
                OnPropertyChanged("Telephone");
            }
        }
        string _email;
        [JsonProperty("email")]
        public string Email
        {
            get { return _email; }
            set
            {
                _email = value;
                OnPropertyChanged("Email");
            }
        }
        string _mobile;
        [JsonProperty("mobile")]
        public string Mobile
        {
            get { return _mobile; }
            set
            {
                _mobile = value;
                OnPropertyChanged("Mobile");
            }
        }
		string _userName;
		[JsonProperty("userName")]
		public string UserName
		{
			get { return _userName; }
			set
			{
				_userName = value;
				OnPropertyChanged("UserName");
			}
		}
		/// <summary>
		/// Password is an ordinary JsonProperty-mapped string, so it is included whenever this
		/// object is serialized, like the other fields.
		/// </summary>
		string _password;
		[JsonProperty("password")]
		public string Password
		{
			get { return _password; }
			set
			{
				_password = value;
				OnPropertyChanged("Password");
			}
		}
        DateTime? _lastLogin;
        [JsonProperty("lastLogin")]
        public DateTime? LastLogin
        {
            get { return _lastLogin; }
            set
            {
                _lastLogin = value;
                OnPropertyChanged("LastLogin");
            }
        }
		bool? _primaryContact;
		/// <summary>
		/// The key is lowercase, primarycontact, and bool? keeps three states: true, false, and
		/// null when the value is absent or null.
		/// </summary>
		[JsonProperty("primarycontact")]
		public bool? PrimaryContact
		{
			get { return _primaryContact; }
			set
			{
				_primaryContact = value;
				OnPropertyChanged("PrimaryContact");
			}
		}
		/// <summary>
		/// FromReseller is a non-nullable bool, so a missing fromReseller key leaves it false,
		/// which cannot be told apart from an explicit false.
		/// </summary>
		bool _fromReseller;
		[JsonProperty("fromReseller")]
		public bool FromReseller
		{
			get { return _fromReseller; }
			set
			{
				_fromReseller = value;
				OnPropertyChanged("FromReseller");
			}
		}
        /// <summary>
        /// ResellerGUID is nullable, so a null or missing resellerGUID leaves it null instead of
        /// Guid.Empty; a non-null value must be text that parses as a Guid.
        /// </summary>
        Guid? _resellerGUID;
        [JsonProperty("resellerGUID")]
        public Guid? ResellerGUID
        {
            get { return _resellerGUID; }
            set
            {
                _resellerGUID = value;
                OnPropertyChanged("ResellerGUID");
            }
        }
		string _companyName;
		[JsonProperty("companyName")]
		public string CompanyName
		{
			get { return _companyName; }
			set
			{
				_companyName = value;
				OnPropertyChanged("CompanyName");
			}
		}
		/// <summary>
		/// DoneSecurity is non-nullable like FromReseller, so its default is false when the key is
		/// absent.
		/// </summary>
		bool _doneSecurity;
		[JsonProperty("doneSecurity")]
		public bool DoneSecurity
		{
			get { return _doneSecurity; }
			set
			{
				_doneSecurity = value;
				OnPropertyChanged("DoneSecurity");
			}
		}
	}
}
