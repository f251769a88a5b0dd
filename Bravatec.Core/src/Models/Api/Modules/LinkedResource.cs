/*
 * Represents a linked resource among the Modules API models, keyed by a nullable id, with a viewed
 * flag, file name, description, type text and creator. Each property stores into its field and
 * calls OnPropertyChanged with its own name, and every key ignores null values on both write and
 * read.
 */
using Newtonsoft.Json;
using System;

namespace Bravatec.Core.Models.Api.Modules
{
    /// <summary>
    /// Linked resource.
    /// </summary>
    public class LinkedResource : NotifyChangedProperty, Interfaces.Api.IItem
    {

        private long? _id;
        private bool _viewed;
        private string _filename;
        private string _description;
        private string _type;
        private string _createby;

        [JsonProperty("id", NullValueHandling = NullValueHandling.Ignore)]
        public long? Id
        {
            get { return _id; }
            set { _id = value; OnPropertyChanged("Id"); }
        }

        /// <summary>
        /// A plain bool, so it is always written and a missing or null "viewed" reads as false.
        /// </summary>
        [JsonProperty("viewed", NullValueHandling = NullValueHandling.Ignore)]
        public bool Viewed
        {
            get { return _viewed; }
            set { _viewed = value; OnPropertyChanged("Viewed"); }
        }

        [JsonProperty("filename", NullValueHandling = NullValueHandling.Ignore)]
        public string Filename
        {
            get { return _filename; }
            set { _filename = value; OnPropertyChanged("Filename"); }
        }

        [JsonProperty("description", NullValueHandling = NullValueHandling.Ignore)]
        public string Description
        {
            get { return _description; }
            set { _description = value; OnPropertyChanged("Description"); }
        }

        /// <summary>
        /// Type is kept as a string rather than an enum, so values pass through without conversion.
        /// </summary>
        [JsonProperty("type", NullValueHandling = NullValueHandling.Ignore)]
        public string Type
        {
            get { return _type; }
            set { _type = value; OnPropertyChanged("Type"); }
        }

        [JsonProperty("createby", NullValueHandling = NullValueHandling.Ignore)]
        public string CreateBy
        {
            get { return _createby; }
            set { _createby = value; OnPropertyChanged("CreateBy"); }
        }
    }
}
