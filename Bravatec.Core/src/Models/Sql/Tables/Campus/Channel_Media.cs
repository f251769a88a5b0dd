using Newtonsoft.Json;
using System;

namespace Bravatec.Core.Models.Sql.Tables.Campus
{
    /// <summary>
    /// Media associated with a widget. Could be research articles, accolades etc. 
    ///  Some types of media use a value type, because the media can potentially
    /// refer to a bunch of GIFS, or array of string responses to a chart.
    /// </summary>
    public class Channel_Media : NotifyChangedProperty
    {
        /// <summary>
        /// Holds one media entry attached to a channel through Channel_Id.
        /// </summary>
        private long _id;
        [JsonProperty("id")]
        public long Id
        {
            get => _id;
            set 
            { 
                _id = value;
                OnPropertyChanged(nameof(Id));
            }
        }

        private long _channelId;
        [JsonProperty("channel_id")]
        public long Channel_Id
        {
            get => _channelId;
            set 
            { 
                _channelId = value;
                OnPropertyChanged(nameof(Channel_Id));
            }
        }

        private string _ref;

        /// <summary>
        /// Refers to the reference media type.
        /// I.E. articles
        /// </summary>
        [JsonProperty("ref")]
        public string Ref
        {
            get => _ref;
            set 
            { 
                _ref = value;
                OnPropertyChanged(nameof(Ref));
            }
        }

        /// <summary>
        /// Value is an object, so Newtonsoft yields a JToken, long, string and similar types
        /// depending on the JSON. ValueType tells consumers how to interpret it.
        /// </summary>
        private object _value;
        /// <summary>
        /// Some media references require a value type.
        /// I.E. articles may have headline 'type' value.
        /// </summary>
        [JsonProperty("value")]
        public object Value
        {
            get => _value;
            set 
            { 
                _value = value;
                OnPropertyChanged(nameof(Value));
            }
        }

        /// <summary>
        /// Type and ValueType are separate strings. Keep Type for the media kind and ValueType for
        /// how to read Value.
        /// </summary>
        private string _type;
        [JsonProperty("type")]
        public string Type
        {
            get => _type;
            set 
            { 
                _type = value;
                OnPropertyChanged(nameof(Type));
            }
        }

        private string _valueType;
        /// <summary>
        /// What 'type' the value is. 
        /// I.E. int, string, decimal, DateTime etc
        /// </summary>
        [JsonProperty("valuetype")]
        public string ValueType
        {
            get => _valueType;
            set 
            { 
                _valueType = value;
                OnPropertyChanged(nameof(ValueType));
            }
        }
    }
}
