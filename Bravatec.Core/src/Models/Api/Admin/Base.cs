/*
 * Supplies an int Id, mapped to 'id' and reported through OnPropertyChanged, for models that
 * derive from it.
 */
using Newtonsoft.Json;

namespace Bravatec.Core.Models.Api.Admin
{
    public class Base : NotifyChangedProperty
    {
        private int _id = default(int);

        [JsonProperty("id")]
        public int Id
        {
            get { return _id; }
            set
            {
                _id = value;
                OnPropertyChanged("Id");
            }
        }
    }
}
