using Bravatec.Core.Models.Api;

using Newtonsoft.Json;

namespace Bravatec.Core.Models.Api.ActivityCentre
{
    /// <summary>
    /// This is one channel's settings within a Notification. It does not implement IItem, unlike
    /// the top-level models.
    /// </summary>
    public class NotificationChannel : NotifyChangedProperty
    {

        private long? _id;
        /// <summary>
        /// A unique integer representation of a notification channel
        /// </summary>
        [JsonProperty("id")]
        public long? Id
        {
            get { return _id; }
            set 
            {
                _id = value;
                OnPropertyChanged("Id");
            }
        }

        private string _name;
        /// <summary>
        /// The name of the notification channel
        /// </summary>
        [JsonProperty("name", NullValueHandling = NullValueHandling.Ignore)]
        public string Name
        {
            get { return _name; }
            set 
            {
                _name = value;
                OnPropertyChanged("Name");
            }
        }

        /// <summary>
        /// Checked, OptedIn and UserSetting are plain bools, so the Ignore setting never leaves
        /// them out. Missing keys read back as false.
        /// </summary>
        private bool _checked;
        /// <summary>
        /// A <see cref="bool"/> representation of the status of the notification
        /// </summary>
        [JsonProperty("checked", NullValueHandling = NullValueHandling.Ignore)]
        public bool Checked
        {
            get { return _checked; }
            set 
            {
                _checked = value;
                OnPropertyChanged("Checked");
            }
        }

        private bool _optedin;
        /// <summary>
        /// A <see cref="bool"/> representation of the opted in status of the notification
        /// </summary>
        [JsonProperty("optedin", NullValueHandling = NullValueHandling.Ignore)]
        public bool OptedIn
        {
            get { return _optedin; }
            set 
            {
                _optedin = value;
                OnPropertyChanged("OptedIn");
            }
        }

        /// <summary>
        /// Locked is nullable, so it has three states. Null is left out of the JSON, while false
        /// and true are written.
        /// </summary>
        private bool? _locked;
        /// <summary>
        /// A <see cref="bool"/> representation of the status of the notification
        /// </summary>
        [JsonProperty("locked", NullValueHandling = NullValueHandling.Ignore)]
        public bool? Locked
        {
            get { return _locked; }
            set 
            {
                _locked = value;
                OnPropertyChanged("Locked");
            }
        }

        private bool _userSetting;
        /// <summary>
        /// A <see cref="bool"/> representation of the user setting status of the notification
        /// </summary>
        [JsonProperty("userSetting", NullValueHandling = NullValueHandling.Ignore)]
        public bool UserSetting
        {
            get { return _userSetting; }
            set 
            {
                _userSetting = value;
                OnPropertyChanged("UserSetting");
            }
        }

        /// <summary>
        /// A null PreferenceId is written as an explicit JSON null.
        /// </summary>
        private long? _preferenceid;
        /// <summary>
        /// A unique integer representation of the preferenceid
        /// </summary>
        [JsonProperty("preferenceid")]
        public long? PreferenceId
        {
            get { return _preferenceid; }
            set 
            {
                _preferenceid = value;
                OnPropertyChanged("PreferenceId");
            }
        }

    }
}
