/*
 * Carries one activity entry for a user on a custom course: single and multi-user ids, the action,
 * the course, a string custom-course id, a reference and a value. The action date is held twice,
 * as a DateTime under 'ActualActionDate' and as a string under 'ActionDate'. Each setter stores
 * its value and then calls OnPropertyChanged with the property name.
 */
using Newtonsoft.Json;
using System;

namespace Bravatec.Core.Models.Api.Admin
{
    public class CustomCourseUserActivity : NotifyChangedProperty
    {
        private int _singleId = default(int);
        private int _multiUserId = default(int);
        /// <summary>
        /// The DateTime behind ActualActionDate is _actionActionDate. It is separate from
        /// _actionDate, so setting one date never updates the other.
        /// </summary>
        private DateTime _actionActionDate = default(DateTime);
        private string _actionDate = default(string);
        /// <summary>
        /// _action is a private auto-property rather than a field, so it has no initializer and
        /// starts null. Action reads and writes through it like the other backing fields.
        /// </summary>
        private string _action { get; set; }

        private string _course = default(string);
        /// <summary>
        /// CustomCourseId is a string here, while CustomResetHistory declares the same key as an
        /// int.
        /// </summary>
        private string _customCourseId = default(string);
        private string _reference = default(string);
        private string _value = default(string);


        [JsonProperty("SingleId")]
        public int SingleId
        {
            get { return _singleId; }
            set
            {
                _singleId = value;
                OnPropertyChanged("SingleId");
            }
        }

        [JsonProperty("MultiUserId")]
        public int MultiUserId
        {
            get { return _multiUserId; }
            set
            {
                _multiUserId = value;
                OnPropertyChanged("MultiUserId");
            }
        }

        [JsonProperty("ActualActionDate")]
        public DateTime ActualActionDate
        {
            get { return _actionActionDate; }
            set
            {
                _actionActionDate = value;
                OnPropertyChanged("ActualActionDate");
            }
        }

        [JsonProperty("ActionDate")]
        public string ActionDate
        {
            get { return _actionDate; }
            set
            {
                _actionDate = value;
                OnPropertyChanged("ActionDate");
            }
        }

        [JsonProperty("Action")]
        public string Action
        {
            get { return _action; }
            set
            {
                _action = value;
                OnPropertyChanged("Action");
            }
        }

        [JsonProperty("Course")]
        public string Course
        {
            get { return _course; }
            set
            {
                _course = value;
                OnPropertyChanged("Course");
            }
        }

        [JsonProperty("CustomCourseId")]
        public string CustomCourseId
        {
            get { return _customCourseId; }
            set
            {
                _customCourseId = value;
                OnPropertyChanged("CustomCourseId");
            }
        }

        [JsonProperty("Reference")]
        public string Reference
        {
            get { return _reference; }
            set
            {
                _reference = value;
                OnPropertyChanged("Reference");
            }
        }

        [JsonProperty("Value")]
        public string Value
        {
            get { return _value; }
            set
            {
                _value = value;
                OnPropertyChanged("Value");
            }
        }

    }
}
