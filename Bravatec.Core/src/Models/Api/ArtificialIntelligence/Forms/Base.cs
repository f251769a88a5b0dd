/*
 * Adds the text inputs for AI form requests: input text, a topic and an audience. Because of
 * NullValueHandling.Ignore, each one is left out of the JSON when it is null. They sit alongside
 * the inherited maxLength and stream.
 */
using System;

using Newtonsoft.Json;
using Bravatec.Core.Interfaces.Api.ArtificialIntelligence;

namespace Bravatec.Core.Models.Api.ArtificialIntelligence.Forms
{
    /// <summary>
    /// The parent is fully qualified because, inside this namespace, the bare name Base would refer
    /// to this class itself.
    /// </summary>
    public class Base : Bravatec.Core.Models.Api.ArtificialIntelligence.Base, ITextRequest
    {
        private string _input;
        private string _topic;
        private string _audience;

        /// <summary>
        /// Input Text
        /// </summary>
        [JsonProperty("input", NullValueHandling = NullValueHandling.Ignore)]
        public String Input
        {
            get { return _input; }
            set { _input = value; OnPropertyChanged("Input"); }
        }

        [JsonProperty("topic", NullValueHandling = NullValueHandling.Ignore)]
        public String Topic
        {
            get { return _topic; }
            set { _topic = value; OnPropertyChanged("Topic"); }
        }

        [JsonProperty("audience", NullValueHandling = NullValueHandling.Ignore)]
        public String Audience
        {
            get { return _audience; }
            set { _audience = value; OnPropertyChanged("Audience"); }
        }

    }
}
