/*
 * Holds one user row of a compliance report: ids, names, position, site and division, a compliant
 * flag and an optional due date. Every property stores into its backing field and then calls
 * OnPropertyChanged with the C# property name, which differs from the JSON key for several
 * properties. Only Status and Due drop out of written JSON at their default; the rest follow the
 * serializer settings.
 */
using Bravatec.Core;
using Newtonsoft.Json;
using System;

namespace Bravatec.Core.Models.Api.Report.Compliance
{
    public class User : NotifyChangedProperty
    {
        /// <summary>
        /// The nullable ints let an absent site, division or position id stay null instead of
        /// becoming 0.
        /// </summary>
        private long _userid;
        private long _usertypeid;
        private string _status;
        private string _firstname;
        private string _surname;
        private string _position;
        private int? _siteId;
        private string _siteName;
        private string _division;
        private int? _divisionId;
        private int? _positionId;
        private bool _compliant;
        private DateTime? _due;

        /// <summary>
        /// The JSON key "userid" binds to User_Id, and change listeners see "User_Id", not the JSON
        /// key.
        /// </summary>
        [JsonProperty("userid")]
        public long User_Id
        {
            get { return _userid; }
            set
            {
                _userid = value;
                OnPropertyChanged("User_Id");
            }
        }

        /// <summary>
        /// Serialized under "usertypeid"; the notification name is "User_Type_Id".
        /// </summary>
        [JsonProperty("usertypeid")]
        public long User_Type_Id
        {
            get { return _usertypeid; }
            set
            {
                _usertypeid = value;
                OnPropertyChanged("User_Type_Id");
            }
        }

        /// <summary>
        /// Omitted from written JSON when null, so a user with no status string sends no status key
        /// at all.
        /// </summary>
        [JsonProperty("status", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public string Status
        {
            get { return _status; }
            set
            {
                _status = value;
                OnPropertyChanged("Status");
            }
        }

        [JsonProperty("firstname")]
        public string Firstname
        {
            get { return _firstname; }
            set
            {
                _firstname = value;
                OnPropertyChanged("Firstname");
            }
        }

        [JsonProperty("surname")]
        public string Surname
        {
            get { return _surname; }
            set
            {
                _surname = value;
                OnPropertyChanged("Surname");
            }
        }

        [JsonProperty("position")]
        public string Position
        {
            get { return _position; }
            set
            {
                _position = value;
                OnPropertyChanged("Position");
            }
        }
        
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

        /// <summary>
        /// The JSON key is "site" while the property and its notification name are SiteName.
        /// Renaming the property leaves the JSON key unchanged because the attribute fixes it.
        /// </summary>
        [JsonProperty("site")]
        public string SiteName
        {
            get { return _siteName; }
            set
            {
                _siteName = value;
                OnPropertyChanged("SiteName");
            }
        }

        [JsonProperty("division")]
        public string Division
        {
            get { return _division; }
            set
            {
                _division = value;
                OnPropertyChanged("Division");
            }
        }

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

        /// <summary>
        /// A plain bool, so an absent "compliant" key reads as false. Unlike Status and Due, it has
        /// no per-property default handling.
        /// </summary>
        [JsonProperty("compliant")]
        public bool Compliant
        {
            get { return _compliant; }
            set
            {
                _compliant = value;
                OnPropertyChanged("Compliant");
            }
        }

        /// <summary>
        /// Null due dates are left out when serializing; a non-null value is written in the
        /// serializer's configured date format.
        /// </summary>
        [JsonProperty("due", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public DateTime? Due
        {
            get { return _due; }
            set
            {
                _due = value;
                OnPropertyChanged("Due");
            }
        }
    }
}
