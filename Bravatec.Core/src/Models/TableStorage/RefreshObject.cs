/*
 * A queue message whose only member here is an optional date, omitted from the JSON when null.
 */
using Newtonsoft.Json;
using System;

namespace Bravatec.Core.Models.TableStorage
{
    public class RefreshObject : QueueObject
    {
        private DateTime? _date;
        [JsonProperty("date", NullValueHandling = NullValueHandling.Ignore)]
        public DateTime? Date
        {
            get { return _date; }
            set { _date = value; OnPropertyChanged("Date"); }
        }
    }
}
