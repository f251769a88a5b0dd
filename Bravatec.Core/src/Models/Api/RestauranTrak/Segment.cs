/*
 * Models a segment node read from or written to JSON by Newtonsoft.Json, with each property mapped
 * to a lower-camel JSON key. The Segments list holds child segments of the same type, so a payload
 * can nest to any depth. IndentationLevel carries a depth value supplied by the data; nothing here
 * computes it from the nesting. Every setter stores the value and then calls OnPropertyChanged
 * with nameof the property, so deserialization raises one notification for each key it fills.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Bravatec.Core.Models.Api.RestauranTrak
{
    public class Segment : Base
    {
        private string _reference;
        private bool _available;
        private int _indentationLevel;
        private bool _default;
        private List<Segment> _segments;
        private List<string> _availableFor;
        private List<string> _enabledFor;

        [JsonProperty("reference")]
        public string Reference
        {
            get => _reference;
            // The setter does not compare against the old value, so assigning the same value still
            // calls OnPropertyChanged.
            set
            {
                _reference = value;
                OnPropertyChanged(nameof(Reference));
            }
        }

        [JsonProperty("available")]
        public bool Available
        {
            get => _available;
            set
            {
                _available = value;
                OnPropertyChanged(nameof(Available));
            }
        }

        [JsonProperty("indentationLevel")]
        public int IndentationLevel
        {
            get => _indentationLevel;
            set
            {
                _indentationLevel = value;
                OnPropertyChanged(nameof(IndentationLevel));
            }
        }

        [JsonProperty("default")]
        public bool Default
        {
            get => _default;
            set
            {
                _default = value;
                OnPropertyChanged(nameof(Default));
            }
        }

        [JsonProperty("segments")]
        public List<Segment> Segments
        {
            // The list is kept by reference, so adding or removing children changes its contents
            // without passing through this setter, and no notification is raised for that.
            get => _segments;
            set
            {
                _segments = value;
                OnPropertyChanged(nameof(Segments));
            }
        }

        [JsonProperty("availableFor")]
        public List<string> AvailableFor
        {
            get => _availableFor;
            set
            {
                _availableFor = value;
                OnPropertyChanged(nameof(AvailableFor));
            }
        }

        [JsonProperty("enabledFor")]
        public List<string> EnabledFor
        {
            get => _enabledFor;
            set
            {
                _enabledFor = value;
                OnPropertyChanged(nameof(EnabledFor));
            }
        }
    }
}
