/*
 * Holds one export row for a resource as seen by one user: the resource and user ids, the user's
 * external reference, first name, surname, position, site and division, an active value, a total
 * view count and the last view time. The sibling Resource rows hold their resource ids as decimal,
 * but ResourceId here is a long on the key "resourceid". Each setter stores the value and then
 * calls OnPropertyChanged with the property name, whether or not the value changed.
 */
using Newtonsoft.Json;
using System;

namespace Bravatec.Core.Models.Sql.Procedures.Resource
{
    public class Get_ResourcesExport : NotifyChangedProperty
    {
        #region Variables

        private long _resourceid;
        /// <summary>
        /// The user id binds to "multiuserid"; Get_Generic_SurveyAssignExport reads its comparable
        /// id from "_multiId".
        /// </summary>
        private long _multiuserid;
        private string _externalreference;
        private string _firstname;
        private string _surname;
        private string _position;
        private string _sitename;
        private string _division;
        /// <summary>
        /// int?, so a null active value survives as null, unlike the non-nullable active ints in
        /// the other Resource rows.
        /// </summary>
        private int? _active;
        /// <summary>
        /// A long, so a count above int.MaxValue (2,147,483,647) still fits.
        /// </summary>
        private long _totalviews;
        /// <summary>
        /// A non-nullable DateTime, so when no time is supplied it reads as DateTime.MinValue
        /// rather than null; what a JSON null does depends on the serializer settings.
        /// </summary>
        private DateTime _lastviewdate;

        #endregion

        #region Properties

        [JsonProperty("resourceid")]
        public long ResourceId
        {
            get => _resourceid;
            set
            {
                _resourceid = value;
                OnPropertyChanged("ResourceId");
            }
        }

        [JsonProperty("multiuserid")]
        public long MultiUserId
        {
            get => _multiuserid;
            set
            {
                _multiuserid = value;
                OnPropertyChanged("MultiUserId");
            }
        }

        [JsonProperty("externalreference")]
        public string ExternalReference
        {
            get => _externalreference;
            set
            {
                _externalreference = value;
                OnPropertyChanged("ExternalReference");
            }
        }

        [JsonProperty("firstname")]
        public string FirstName
        {
            get => _firstname;
            set
            {
                _firstname = value;
                OnPropertyChanged("FirstName");
            }
        }

        [JsonProperty("surname")]
        public string Surname
        {
            get => _surname;
            set
            {
                _surname = value;
                OnPropertyChanged("Surname");
            }
        }

        [JsonProperty("position")]
        public string Position
        {
            get => _position;
            set
            {
                _position = value;
                OnPropertyChanged("Position");
            }
        }

        [JsonProperty("sitename")]
        public string SiteName
        {
            get => _sitename;
            set
            {
                _sitename = value;
                OnPropertyChanged("SiteName");
            }
        }

        [JsonProperty("division")]
        public string Division
        {
            get => _division;
            set
            {
                _division = value;
                OnPropertyChanged("Division");
            }
        }

        [JsonProperty("active")]
        public int? Active
        {
            get => _active;
            set
            {
                _active = value;
                OnPropertyChanged("Active");
            }
        }

        [JsonProperty("totalviews")]
        public long TotalViews
        {
            get => _totalviews;
            set
            {
                _totalviews = value;
                OnPropertyChanged("TotalViews");
            }
        }

        /// <summary>
        /// Json.NET parses an ISO 8601 string here, and the resulting DateTimeKind follows the
        /// serializer's DateTimeZoneHandling, which this class does not set.
        /// </summary>
        [JsonProperty("lastviewdate")]
        public DateTime LastViewDate
        {
            get => _lastviewdate;
            set
            {
                _lastviewdate = value;
                OnPropertyChanged("LastViewDate");
            }
        }
        #endregion
    }
}
