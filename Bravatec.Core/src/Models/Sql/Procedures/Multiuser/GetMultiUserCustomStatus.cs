/*
 * Models one record with a status, custom course id and course name. Newtonsoft.Json fills it from
 * lowercase keys, and each assignment is reported through OnPropertyChanged, which it inherits
 * from NotifyChangedProperty.
 */
using Newtonsoft.Json;

namespace Bravatec.Core.Models.Sql.Procedures.Multiuser
{
    public class GetMultiUserCustomStatus : NotifyChangedProperty
    {
        #region --Fields--

        private string _status;
        private int _customCourseId;
        private string _coursename;

        #endregion

        #region --Constructors--


        #endregion

        #region --Public Properties--

        [JsonProperty("status")]
        public string Status
        {
            get { return _status; }
            // The setter has no equality check, so assigning the same value again still calls
            // OnPropertyChanged.
            set
            {
                _status = value;
                OnPropertyChanged("Status");
            }
        }


        [JsonProperty("customcourseid")]
        public int CustomCourseId
        {
            get { return _customCourseId; }
            set
            {
                _customCourseId = value;
                // The literal must match the property name, so renaming CustomCourseId without
                // updating it would report a stale name.
                OnPropertyChanged("CustomCourseId");
            }
        }


        [JsonProperty("coursename")]
        public string CourseName
        {
            get { return _coursename; }
            set
            {
                _coursename = value;
                OnPropertyChanged("CourseName");
            }
        }


        #endregion
    }

}
