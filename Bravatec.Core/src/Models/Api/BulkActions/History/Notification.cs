/*
 * Record of a sent bulk notification: id, creation date, creator, title and the FeedItemDetails
 * that were sent. Every key uses DefaultValueHandling.Ignore, so when serializing, any member that
 * is still null is left out of the JSON instead of being written as null.
 */
using Bravatec.Core.Interfaces.Api;
using Newtonsoft.Json;
using System;

namespace Bravatec.Core.Models.Api.BulkActions.History
{
    /// <summary>
    /// Implements the IItem interface from Bravatec.Core.Interfaces.Api, not the CampusManagement
    /// interface of the same name, so it fits only collections typed on the former.
    /// </summary>
    public class Notification : NotifyChangedProperty, IItem
    {
        #region Private Fields
        private long? _id;
        private DateTime? _createDate;
        private string _creator;
        private string _title;
        private FeedItemDetails _details;
        #endregion
        #region Public Properties
        [JsonProperty("id", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public long? Id { get => _id; set { _id = value; OnPropertyChanged(nameof(Id)); } }
        [JsonProperty("createdate", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public DateTime? CreateDate { get => _createDate; set { _createDate = value; OnPropertyChanged(nameof(CreateDate)); } }
        [JsonProperty("creator", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public string Creator { get => _creator; set { _creator = value; OnPropertyChanged(nameof(Creator)); } }
        [JsonProperty("title", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public string Title { get => _title; set { _title = value; OnPropertyChanged(nameof(Title)); } }
        [JsonProperty("details", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public FeedItemDetails Details { get => _details; set { _details = value; OnPropertyChanged(nameof(Details)); } }
        #endregion
    }
}
