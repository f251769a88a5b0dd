/*
 * Extends Base, so it carries the inherited Id alongside a company's multiId, name and int active
 * value. It also holds a snapshot of figures: total and active counts for employees, sites and
 * user groups, plus the number, date and licence count of the next order to expire. A
 * CurrentDateTime value travels with these figures. Every setter stores its value and then calls
 * OnPropertyChanged with the property name, and each key is camelCase through JsonProperty.
 */
using Newtonsoft.Json;
using System;

namespace Bravatec.Core.Models.Api.Admin
{
    public partial class CompanyDashboard : Base
    {

        private int _multiId = default(int);
        private string _companyName = default(string);
        /// <summary>
        /// Active is an int here, whereas CompanyDashboardModel carries its 'active' key as a bool,
        /// so code moving values between the two must convert.
        /// </summary>
        private int _active = default(int);
        private DateTime _currentDateTime = default(DateTime);
        /// <summary>
        /// Each figure comes as a total and active pair. Nothing here enforces that the active
        /// count is at most the total, so a total of 8 with 10 active is stored as sent.
        /// </summary>
        private int _totalEmployeeCount = default(int);
        private int _activeEmployeeCount = default(int);
        private int _totalSiteCount = default(int);
        private int _activeSiteCount = default(int);
        private int _totalUserGroupCount = default(int);
        private int _activeUserGroupCount = default(int);
        private int _nextExpiringOrderNo = default(int);
        /// <summary>
        /// If the JSON omits 'nextExpiringOrderDate', it stays DateTime.MinValue, and an omitted
        /// 'nextExpiringOrderNo' stays 0. Check these values before showing an expiry.
        /// </summary>
        private DateTime _nextExpiringOrderDate = default(DateTime);
        private int _nextExpiringOrderLicensesCount = default(int);


        [JsonProperty("multiId")]
        public int MultiId
        {
            get { return _multiId; }
            set
            {
                _multiId = value;
                OnPropertyChanged("MultiId");
            }
        }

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

        [JsonProperty("active")]
        public int Active
        {
            get { return _active; }
            set
            {
                _active = value;
                OnPropertyChanged("Active");
            }
        }

        /// <summary>
        /// CurrentDateTime goes through Newtonsoft's default date handling, so an ISO 8601 string
        /// carrying an offset is converted to local time unless serializer settings say otherwise.
        /// </summary>
        [JsonProperty("currentDateTime")]
        public DateTime CurrentDateTime
        {
            get { return _currentDateTime; }
            set
            {
                _currentDateTime = value;
                OnPropertyChanged("CurrentDateTime");
            }
        }

        [JsonProperty("totalEmployeeCount")]
        public int TotalEmployeeCount
        {
            get { return _totalEmployeeCount; }
            set
            {
                _totalEmployeeCount = value;
                OnPropertyChanged("TotalEmployeeCount");
            }
        }

        [JsonProperty("activeEmployeeCount")]
        public int ActiveEmployeeCount
        {
            get { return _activeEmployeeCount; }
            set
            {
                _activeEmployeeCount = value;
                OnPropertyChanged("ActiveEmployeeCount");
            }
        }

        [JsonProperty("totalSiteCount")]
        public int TotalSiteCount
        {
            get { return _totalSiteCount; }
            set
            {
                _totalSiteCount = value;
                OnPropertyChanged("TotalSiteCount");
            }
        }

        [JsonProperty("activeSiteCount")]
        public int ActiveSiteCount
        {
            get { return _activeSiteCount; }
            set
            {
                _activeSiteCount = value;
                OnPropertyChanged("ActiveSiteCount");
            }
        }

        [JsonProperty("totalUserGroupCount")]
        public int TotalUserGroupCount
        {
            get { return _totalUserGroupCount; }
            set
            {
                _totalUserGroupCount = value;
                OnPropertyChanged("TotalUserGroupCount");
            }
        }

        [JsonProperty("activeUserGroupCount")]
        public int ActiveUserGroupCount
        {
            get { return _activeUserGroupCount; }
            set
            {
                _activeUserGroupCount = value;
                OnPropertyChanged("ActiveUserGroupCount");
            }
        }

        [JsonProperty("nextExpiringOrderNo")]
        public int NextExpiringOrderNo
        {
            get { return _nextExpiringOrderNo; }
            set
            {
                _nextExpiringOrderNo = value;
                OnPropertyChanged("NextExpiringOrderNo");
            }
        }

        [JsonProperty("nextExpiringOrderDate")]
        public DateTime NextExpiringOrderDate
        {
            get { return _nextExpiringOrderDate; }
            set
            {
                _nextExpiringOrderDate = value;
                OnPropertyChanged("NextExpiringOrderDate");
            }
        }

        [JsonProperty("nextExpiringOrderLicensesCount")]
        public int NextExpiringOrderLicensesCount
        {
            get { return _nextExpiringOrderLicensesCount; }
            set
            {
                _nextExpiringOrderLicensesCount = value;
                OnPropertyChanged("NextExpiringOrderLicensesCount");
            }
        }
    }
}
