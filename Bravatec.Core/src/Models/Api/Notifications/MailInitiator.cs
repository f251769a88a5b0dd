using Bravatec.Core.Interfaces.Api.Notifications;
using Newtonsoft.Json;

namespace Bravatec.Core.Models.Api.Notifications
{
    /// <summary>
    /// Mail Initiator
    /// </summary>
    public class MailInitiator : NotifyChangedProperty, IInitiator
    {
        /// <summary>
        /// Mail_Id is omitted from the JSON when null. A value of 0 is kept because the type is
        /// nullable.
        /// </summary>
        private long? _mail_id; // Backing Field

        /// <summary>
        /// Message ID
        /// </summary>
        [JsonProperty("mail_id", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public long? Mail_Id
        {
            get { return _mail_id; }
            set
            {
                _mail_id = value; // Stores the new value in Backing Field
                OnPropertyChanged("Mail_Id");
            }
        }

    }
}
