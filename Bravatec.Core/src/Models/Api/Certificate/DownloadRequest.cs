/*
 * Certificate download request for one user, carrying that user's id, a list of Item entries and a
 * list of Notification entries.
 */
using Newtonsoft.Json;
using System.Collections.Generic;
using Bravatec.Core.Interfaces.Api;
using Bravatec.Core.Models.Api.ActivityCentre;
using Bravatec.Core.Models.Api.Campus.List;

namespace Bravatec.Core.Models.Api.Certificate
{
    public class DownloadRequest : NotifyChangedProperty
    {
        #region Private Fields
        private long _user_id;
        private List<Item> _items;
        /// <summary>
        /// This Notification is not the BulkActions.History type, because that namespace is not
        /// imported in this file.
        /// </summary>
        private List<Notification> _notifications;
        #endregion
        #region Public Properties
        [JsonProperty("user_id")]
        public long User_Id { get => _user_id; set { _user_id = value; OnPropertyChanged("User_Id"); } }
        [JsonProperty("items")]
        public List<Item> Items { get => _items; set { _items = value; OnPropertyChanged("Items"); } }
        /// <summary>
        /// The JSON key is the plural "notifications", while the property and the name passed to
        /// OnPropertyChanged are the singular "Notification".
        /// </summary>
        [JsonProperty("notifications")]
        public List<Notification> Notification { get => _notifications; set { _notifications = value; OnPropertyChanged("Notification"); } }
        #endregion
    }
}
