/*
 * A queue message naming an object by id and type, using the same keys as CalculateRequest but
 * without date.
 */
using System;
using Newtonsoft.Json;

namespace Bravatec.Core.Models.TableStorage.LearningJourney
{
    public class DeactivateRequest : QueueObject
    {
        private Int64? _object_id;
        private int? _object_Type;
        /// <summary>
        /// Both members are nullable and ignored when null, so a request built without an id
        /// serialises with no object_id key.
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
    }
}
