using Bravatec.Core.Interfaces.Api.Notifications;
using Newtonsoft.Json;
using System.Collections.Generic;

namespace Bravatec.Core.Models.Api.Notifications
{
    /// <summary>
    /// Mail
    /// </summary>
    public class Mail : NotifyChangedProperty, IRequestObject
    {
        /// <summary>
        /// Mail inherits from NotifyChangedProperty, not from Base. It reaches the notification
        /// contract through the IRequestObject interface, typically as Base.AdditionalInformation.
        /// </summary>
        private List<Recipient> _cc_addresses; // Backing Field

        /// <summary>
        /// CC Addresses
        /// </summary>
        [JsonProperty("cc_addresses", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public List<Recipient> CC_Addresses
        {
            get { return _cc_addresses; }
            set
            {
                _cc_addresses = value; // Stores the new value in Backing Field
                OnPropertyChanged("CC_Addresses");
            }
        }

        private List<Recipient> _bcc_addresses; // Backing Field

        /// <summary>
        /// BCC Addresses
        /// </summary>
        [JsonProperty("bcc_addresses", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public List<Recipient> BCC_Addresses
        {
            get { return _bcc_addresses; }
            set
            {
                _bcc_addresses = value; // Stores the new value in Backing Field
                OnPropertyChanged("BCC_Addresses");
            }
        }

        private string _subject; // Backing Field

        /// <summary>
        /// Subject
        /// </summary>
        [JsonProperty("subject", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public string Subject
        {
            get { return _subject; }
            set
            {
                _subject = value; // Stores the new value in Backing Field
                OnPropertyChanged("Subject");
            }
        }

        private string _body; // Backing Field

        /// <summary>
        /// Body
        /// </summary>
        [JsonProperty("body", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public string Body
        {
            get { return _body; }
            set
            {
                _body = value; // Stores the new value in Backing Field
                OnPropertyChanged("Body");
            }
        }

        /// <summary>
        /// Under DefaultValueHandling.Ignore, false is the default, so "isHTML" only appears in the
        /// JSON when it is true. A reader that gets no flag must treat the body as not HTML.
        /// </summary>
        private bool _isHTML; // Backing Field

        /// <summary>
        /// Is HTML
        /// </summary>
        [JsonProperty("isHTML", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public bool IsHTML
        {
            get { return _isHTML; }
            set
            {
                _isHTML = value; // Stores the new value in Backing Field
                OnPropertyChanged("IsHTML");
            }
        }

        /// <summary>
        /// Profile_Id is nullable, so null is omitted while 0 is kept. An int without the ? would
        /// drop 0 as well.
        /// </summary>
        private int? _profile_id; // Backing Field

        /// <summary>
        /// Profile ID
        /// </summary>
        [JsonProperty("profile_id", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public int? Profile_Id
        {
            get { return _profile_id; }
            set
            {
                _profile_id = value; // Stores the new value in Backing Field
                OnPropertyChanged("Profile_Id");
            }
        }

        /// <summary>
        /// Initiator is typed as an interface, for example MailInitiator. It cannot be deserialized
        /// without a concrete type being supplied.
        /// </summary>
        private IInitiator _initiator; // Backing Field

        /// <summary>
        /// Initiator
        /// </summary>
        [JsonProperty("initiator", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public IInitiator Initiator
        {
            get { return _initiator; }
            set
            {
                _initiator = value; // Stores the new value in Backing Field
                OnPropertyChanged("Initiator");
            }
        }
    }
}
