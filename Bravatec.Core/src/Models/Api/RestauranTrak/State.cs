/*
 * Wraps a single state code string under the JSON key "code" and calls OnPropertyChanged whenever
 * it is assigned.
 */
using Newtonsoft.Json;

namespace Bravatec.Core.Models.Api.RestauranTrak
{
    public class State : Base
    {
        private string _code;

        [JsonProperty("code")]
        public string Code
        {
            get => _code;
            set
            {
                _code = value;
                OnPropertyChanged(nameof(Code));
            }
        }
    }
}
