/*
 * Course entry that extends Lookup, adding a numeric type, a category string and an icon URL to
 * the inherited id and name. Null strings are omitted when serializing.
 */
using Newtonsoft.Json;
using System;
using System.Linq;

namespace Bravatec.Core.Models.Api.CampusManagement
{
    public class Course : Lookup
    {
        #region Private Fields
        /// <summary>
        /// A short cannot be null, so the null-handling setting on its attribute never omits it,
        /// and an unset type is written as 0.
        /// </summary>
        private short _type;
        private string _category;
        private string _iconUrl;
        #endregion
        #region Public Properties
        [JsonProperty("type", NullValueHandling = NullValueHandling.Ignore)]
        public short Type { get => _type; set { _type = value; OnPropertyChanged(nameof(Type)); } }
        [JsonProperty("category", NullValueHandling = NullValueHandling.Ignore)]
        public string Category { get => _category; set { _category = value; OnPropertyChanged(nameof(Category)); } }
        [JsonProperty("iconurl", NullValueHandling = NullValueHandling.Ignore)]
        public string IconUrl { get => _iconUrl; set { _iconUrl = value; OnPropertyChanged(nameof(IconUrl)); } }
        #endregion
    }
}
