/*
 * Request body that lists courses to auto-upgrade, with an optional user and Multi_Id scope. The
 * Json attributes set the wire names. Each setter stores the value and then calls
 * OnPropertyChanged with the property name.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace Bravatec.Core.Models.Api.Admin
{
    public class AutoUpgradeCourseRequest : NotifyChangedProperty
    {
        private List<long> _course_ids;
        /// <summary>
        /// Nullable, so a request can leave out the user or Multi_Id scope. No null handling is
        /// set, so a null is written as JSON null rather than omitted.
        /// </summary>
        private long? _user_id;
        private long? _multi_id;

        /// <summary>
        /// Holds a list but uses the singular key course_id, so the JSON carries an array under
        /// that key.
        /// </summary>
        [JsonProperty("course_id")]
        public List<long> Course_Id
        {
            get => _course_ids;
            set
            {
                _course_ids = value;
                OnPropertyChanged(nameof(Course_Id));
            }
        }

        [JsonProperty("user_id")]
        public long? User_Id
        {
            get => _user_id;
            set
            {
                _user_id = value;
                OnPropertyChanged(nameof(User_Id));
            }
        }

        [JsonProperty("multi_id")]
        public long? Multi_Id
        {
            get => _multi_id;
            set
            {
                _multi_id = value;
                OnPropertyChanged(nameof(Multi_Id));
            }
        }
    }
}
