/*
 * A queue message naming an object by id and type, with an optional date; members left unset are
 * omitted from its JSON.
 */
using System;
using Newtonsoft.Json;

namespace Bravatec.Core.Models.TableStorage.LearningJourney
{
    public class CalculateRequest : QueueObject
    {
        private Int64? _object_id;
        private int? _object_Type;
        private DateTime? _date;
        /// <summary>
        /// NullValueHandling.Ignore drops null members when serialising. For example, with only
        /// Object_id set to 5, the JSON has object_id 5 and no object_type or date key.
        /// </summary>
        [JsonProperty("object_id", NullValueHandling = NullValueHandling.Ignore)]
        public Int64? Object_id
        {
            get { return _object_id; }
            set { _object_id = value; OnPropertyChanged("Object_id"); }
        }
        /// <summary>
        /// The object_type of the resource.
        /// </summary>
        [JsonProperty("object_type", NullValueHandling = NullValueHandling.Ignore)]
        public int? Object_Type
        {
            get { return _object_Type; }
            set { _object_Type = value; OnPropertyChanged("Object_Type"); }
        }
        [JsonProperty("date", NullValueHandling = NullValueHandling.Ignore)]
        public DateTime? Date
        {
            get { return _date; }
            set { _date = value; OnPropertyChanged("Date"); }
        }
    }
}
