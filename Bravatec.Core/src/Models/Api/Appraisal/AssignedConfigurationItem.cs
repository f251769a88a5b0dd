/*
 * Describes one assigned entry of an appraisal configuration. JsonProperty attributes map
 * lowercase JSON keys such as "assignid" and "linemanagermultiuserid" onto the properties. Every
 * property pairs a private field with a setter that stores the value and then calls
 * OnPropertyChanged with the property name. The nullable types mark which values may come back
 * empty: the two dates and Active accept JSON null, while the Int64 and int fields do not.
 */
using System;

using Newtonsoft.Json;

using Bravatec.Core.Interfaces.Api;

using Api = Bravatec.Core.Models.Api;

namespace Bravatec.Core.Models.Api.Appraisal
{
    public class AssignedConfigurationItem: NotifyChangedProperty
    {
        /// <summary>
        /// AssignId and Id are read from separate keys, and the code does not relate one to the
        /// other.
        /// </summary>
        private Int64 _assignId;
        [JsonProperty("assignid")]
        public Int64 AssignId
        {
            get { return _assignId; }
            set { _assignId = value; OnPropertyChanged("AssignId"); }
        }

        private Int64 _id;
        [JsonProperty("id")]
        public Int64 Id
        {
            get { return _id; }
            set { _id = value; OnPropertyChanged("Id"); }
        }

        private String _status;
        [JsonProperty("status")]
        public String Status
        {
            get { return _status; }
            set { _status = value; OnPropertyChanged("Status"); }
        }

        /// <summary>
        /// Stays null when the JSON omits "completedate" or sends null; otherwise Newtonsoft parses
        /// the date text into the DateTime.
        /// </summary>
        private DateTime? _completeDate;
        [JsonProperty("completedate")]
        public DateTime? CompleteDate
        {
            get { return _completeDate; }
            set { _completeDate = value; OnPropertyChanged("CompleteDate"); }
        }

        private DateTime? _assignDate;
        [JsonProperty("assigndate")]
        public DateTime? AssignDate
        {
            get { return _assignDate; }
            set { _assignDate = value; OnPropertyChanged("AssignDate"); }
        }

        /// <summary>
        /// Declared int, unlike the Int64 ids above. A JSON number outside the Int32 range, or a
        /// JSON null, makes Newtonsoft fail to deserialize the object.
        /// </summary>
        private int _managerMultiUserId;
        [JsonProperty("managermultiuserid")]
        public int ManagerMultiUserId
        {
            get { return _managerMultiUserId; }
            set { _managerMultiUserId = value; OnPropertyChanged("ManagerMultiUserId"); }
        }

        private String _manager;
        [JsonProperty("manager")]
        public String Manager
        {
            get { return _manager; }
            set { _manager = value; OnPropertyChanged("Manager"); }
        }

        private int _lineManagerMultiUserId;
        [JsonProperty("linemanagermultiuserid")]
        public int LineManagerMultiUserId
        {
            get { return _lineManagerMultiUserId; }
            set { _lineManagerMultiUserId = value; OnPropertyChanged("LineManagerMultiUserId"); }
        }

        /// <summary>
        /// The field name has an underscore, but the setter still reports "LineManager", which is
        /// the public property name.
        /// </summary>
        private String _line_manager;
        [JsonProperty("linemanager")]
        public String LineManager
        {
            get { return _line_manager; }
            set { _line_manager = value; OnPropertyChanged("LineManager"); }
        }

        private String _name;
        [JsonProperty("name")]
        public String Name
        {
            get { return _name; }
            set { _name = value; OnPropertyChanged("Name"); }
        }
        /// <summary>
        /// Int32? rather than bool, so the JSON may carry any integer or null here; nothing in this
        /// class interprets the number.
        /// </summary>
        private Int32? _active;
        [JsonProperty("active")]
        public Int32? Active
        {
            get { return _active; }
            set { _active = value; OnPropertyChanged("Active"); }
        }

        private Int32 _multiUserId;
        [JsonProperty("multiuserid")]
        public Int32 MultiUserId
        {
            get { return _multiUserId; }
            set { _multiUserId = value; OnPropertyChanged("MultiUserId"); }
        }


        private String _position;
        [JsonProperty("position")]
        public String Position
        {
            get { return _position; }
            set { _position = value; OnPropertyChanged("Position"); }
        }


        private String _sitename;
        [JsonProperty("sitename")]
        public String SiteName
        {
            get { return _sitename; }
            set { _sitename = value; OnPropertyChanged("SiteName"); }
        }

    }
}
