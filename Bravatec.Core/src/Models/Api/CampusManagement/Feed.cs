/*
 * Feed definition with an id, name, description, activation date, optional deactivation date, a
 * list of tag strings and a list of Option entries. Id, name and description are written even when
 * null, while the nullable deactivation date and the two lists are left out of the JSON when null.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace Bravatec.Core.Models.Api.CampusManagement
{
    public class Feed : NotifyChangedProperty
    {
        #region Private Fields
        private long? _id;

        private string _name;

        private string _description;
        /// <summary>
        /// Activation_Date is a non-nullable DateTime, so it is always serialized; when it has
        /// never been set it holds DateTime.MinValue.
        /// </summary>
        private DateTime _activation_Date;
        private DateTime? _Deactivation_Date;
        private List<string> _tags;
        /// <summary>
        /// Each Option carries its own id, name and description. The list is not created here and
        /// stays null until it is assigned.
        /// </summary>
        private List<Option> _options;
        #endregion
        #region Public Properties
        [JsonProperty("id")]
        public long? Id { get => _id; set { _id = value; OnPropertyChanged(nameof(Id)); } }
        [JsonProperty("name")]
        public string Name { get => _name; set { _name = value; OnPropertyChanged(nameof(Name)); } }
        [JsonProperty("description")]
        public string Description { get => _description; set { _description = value; OnPropertyChanged(nameof(Description)); } }
        [JsonProperty("activation_date", NullValueHandling = NullValueHandling.Ignore)]
        public DateTime Activation_Date { get => _activation_Date; set { _activation_Date = value; OnPropertyChanged(nameof(Activation_Date)); } }
        [JsonProperty("deactivation_date", NullValueHandling = NullValueHandling.Ignore)]
        public DateTime? Deactivation_Date { get => _Deactivation_Date; set { _Deactivation_Date = value; OnPropertyChanged(nameof(Deactivation_Date)); } }
        [JsonProperty("tags", NullValueHandling = NullValueHandling.Ignore)]
        public List<string> Tags { get => _tags; set { _tags = value; OnPropertyChanged(nameof(Tags)); } }
        [JsonProperty("options", NullValueHandling = NullValueHandling.Ignore)]
        public List<Option> Options { get => _options; set { _options = value; OnPropertyChanged(nameof(Options)); } }
        #endregion
    }
}
