/*
 * Holds two optional settings inherited by the Forms and Text request models: a maximum length and
 * a stream flag. Both are nullable and marked NullValueHandling.Ignore, so when they are left null
 * Newtonsoft omits "maxLength" and "stream" from the written JSON instead of writing null.
 */
using System;

using Newtonsoft.Json;

namespace Bravatec.Core.Models.Api.ArtificialIntelligence
{
    public class Base : NotifyChangedProperty
    {
        private Int32? _maxLength;

        [JsonProperty("maxLength", NullValueHandling = NullValueHandling.Ignore)]
        public Int32? MaxLength
        {
            get { return _maxLength; }
            set { _maxLength = value; OnPropertyChanged("MaxLength"); }
        }

        private Boolean? _stream;

        [JsonProperty("stream", NullValueHandling = NullValueHandling.Ignore)]
        public Boolean? Stream
        {
            get { return _stream; }
            set { _stream = value; OnPropertyChanged("Stream"); }
        }




    }
}
