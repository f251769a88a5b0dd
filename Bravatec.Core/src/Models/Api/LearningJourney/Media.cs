using Bravatec.Core.Models.Api.Campus.List;
using Newtonsoft.Json;
using System.Collections.Generic;

namespace Bravatec.Core.Models.Api.LearningJourney
{
    /// <summary>
    /// Journey Media
    /// </summary>
    public class Media : Base
    {
        /// <summary>
        /// Type of the property
        /// </summary>
        private string _type; // Backing Field

        /// <summary>
        /// Type of the property
        /// </summary>
        [JsonProperty("type")]
        public string Type
        {
            // Type and ValueType carry no handling attribute, so a null value is serialized as
            // null rather than omitted.
            get { return _type; }
            set
            {
                _type = value; // Stores the new value in Backing Field
                OnPropertyChanged("Type");
            }
        }

        /// <summary>
        /// Value type of the property
        /// </summary>
        private string _valueType; // Backing Field

        /// <summary>
        /// Value type of the property
        /// </summary>
        [JsonProperty("valuetype")]
        public string ValueType
        {
            get { return _valueType; }
            set
            {
                _valueType = value; // Stores the new value in Backing Field
                OnPropertyChanged("ValueType");
            }
        }

        /// <summary>
        /// Content
        /// </summary>
        private List<Content> _content; // Backing Field

        /// <summary>
        /// Content
        /// </summary>
        [JsonProperty("content", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public List<Content> Content
        {
            // Media content reuses the Content type. Each entry therefore also carries the Base
            // fields Priority, To_Addresses, AdditionalInformation and SendTime.
            get { return _content; }
            set
            {
                _content = value; // Stores the new value in Backing Field
                OnPropertyChanged("Content");
            }
        }

        /// <summary>
        /// Style
        /// </summary>
        private Style _style; // Backing Field

        /// <summary>
        /// Style
        /// </summary>
        [JsonProperty("style", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public Style Style
        {
            get { return _style; }
            set
            {
                _style = value; // Stores the new value in Backing Field
                OnPropertyChanged("Style");
            }
        }



    }
}
