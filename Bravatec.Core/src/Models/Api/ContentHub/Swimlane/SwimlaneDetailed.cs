/*
 * Extends the swimlane base with the fields a detailed item carries: a related date, an underlay
 * image, a recommended time, a description, tags, a ticks string and a status. All of them start
 * null and so are absent from the JSON until set. Tag pairs a name with a colour string, and
 * setters raise OnPropertyChanged like the base.
 */
using Bravatec.Core.Enums.ContentHub;
using Bravatec.Core.Enums.Sql;
using Bravatec.Core.Interfaces.Api.ContentHub;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace Bravatec.Core.Models.Api.ContentHub.Swimlane{

    /// <summary>
    /// Declares no constructor, so the compiler supplies a public parameterless one that Json.NET
    /// can use, unlike the protected base constructor.
    /// </summary>
    public class Detailed : Swimlane.Base
    {
        #region "Variables"

        private DateTime? _related_date = null;
        private string _underlay_image = null;
        private string _recommended_time = null;
        private string _description = null;
        private List<Tag> _tags = null;
        private string _ticks = null;
        private string _status = null;

        #endregion

        #region "Interface Methods"

        /// <summary>
        /// Nullable, so an item without a date omits the key entirely; Json.NET writes a set value
        /// as an ISO 8601 string by default.
        /// </summary>
        [JsonProperty("related_date", NullValueHandling = NullValueHandling.Ignore)]
        public DateTime? Related_Date
        {
            get { return _related_date; }
            set { _related_date = value; OnPropertyChanged("Related_Date"); }
        }

        [JsonProperty("underlay_image", NullValueHandling = NullValueHandling.Ignore)]
        public string Underlay_Image
        {
            get { return _underlay_image; }
            set { _underlay_image = value; OnPropertyChanged("Underlay_Image"); }
        }

        [JsonProperty("recommended_time", NullValueHandling = NullValueHandling.Ignore)]
        public string Recommended_Time
        {
            // Kept as text rather than a number or TimeSpan, so its format is whatever the sender
            // supplies.
            get { return _recommended_time; }
            set { _recommended_time = value; OnPropertyChanged("Recommended_Time"); }
        }

        [JsonProperty("description", NullValueHandling = NullValueHandling.Ignore)]
        public string Description
        {
            get { return _description; }
            set { _description = value; OnPropertyChanged("Description"); }
        }

        [JsonProperty("tags", NullValueHandling = NullValueHandling.Ignore)]
        public List<Tag> Tags
        {
            get { return _tags; }   
            set { _tags = value; OnPropertyChanged("Tags"); }
        }

        [JsonProperty("ticks", NullValueHandling = NullValueHandling.Ignore)]
        public string Ticks
        {
            // Ticks and Status are plain strings here; neither is parsed, so callers convert them
            // themselves.
            get { return _ticks; }
            set { _ticks = value; OnPropertyChanged("Ticks"); }
        }

        [JsonProperty("status", NullValueHandling = NullValueHandling.Ignore)]
        public string Status
        {
            get { return _status; }
            set { _status = value; OnPropertyChanged("Status"); }
        }

        #endregion
    }

    /// <summary>
    /// A label attached to a detailed item; both fields start null and are omitted until set.
    /// </summary>
    public class Tag : NotifyChangedProperty
    {
        #region "Variables"

        private string _name = null;
        private string _colour = null;   

        #endregion

        public Tag() { }
        #region "Interface Methods"

        [JsonProperty("name", NullValueHandling = NullValueHandling.Ignore)]
        public string Name
        {
            get { return _name; }
            set { _name = value; OnPropertyChanged("Name"); }
        }

        [JsonProperty("colour", NullValueHandling = NullValueHandling.Ignore)]
        public string Colour
        {
            get { return _colour; }
            set { _colour = value; OnPropertyChanged("Colour"); }
        }

        #endregion
    }

}
