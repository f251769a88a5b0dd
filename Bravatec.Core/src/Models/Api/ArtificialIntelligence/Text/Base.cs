/*
 * Adds one input string, left out of the JSON when null, to the inherited maxLength and stream.
 * The parent is fully qualified because Base alone would mean this class.
 */
using System;

using Newtonsoft.Json;
using Bravatec.Core.Interfaces.Api.ArtificialIntelligence;

namespace Bravatec.Core.Models.Api.ArtificialIntelligence.Text
{
    public class Base : Bravatec.Core.Models.Api.ArtificialIntelligence.Base, ITextRequest
    {
        private string _input;

        [JsonProperty("input", NullValueHandling = NullValueHandling.Ignore)]
        public String Input
        {
            get { return _input; }
            set { _input = value; OnPropertyChanged("Input"); }
        }




    }
}
