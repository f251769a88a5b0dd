using System;

namespace Bravatec.Core.Models.Api.Pathway
{
    /// <summary>
    /// Item within a folder. Type is a free string with no validation.
    /// </summary>
    public class PathwayItem : Base
    {
        private string _type;

        [Newtonsoft.Json.JsonProperty("type")]
        public string Type { get { return _type; } set { _type = value; OnPropertyChanged("Type"); } }
    }
}
