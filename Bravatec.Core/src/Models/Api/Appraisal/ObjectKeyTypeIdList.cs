/*
 * Describes one LinkedTo entry of AssignProperties: three nullable ids serialized under the keys
 * objectid, keyid and typeid, each setter calling OnPropertyChanged after storing its value.
 */
using Newtonsoft.Json;
using System;

namespace Bravatec.Core.Models.Api.Appraisal
{
    public class ObjectKeyTypeIdList : NotifyChangedProperty
    {
        private long? _objectid;
        private long? _key;
        private long? _type;

        /// <summary>
        /// No NullValueHandling is set on these ids, so under default serializer settings an unset
        /// id is written as null rather than omitted, unlike the optional keys of AssignProperties.
        /// </summary>
        [JsonProperty("objectid")]
        public long? ObjectId
        {
            get
            {
                return _objectid;
            }

            set
            {
                _objectid = value;
                OnPropertyChanged(nameof(ObjectId));
            }
        }

        [JsonProperty("keyid")]
        public long? Key
        {
            get
            {
                return _key;
            }

            set
            {
                _key = value;
                OnPropertyChanged(nameof(Key));
            }
        }
        [JsonProperty("typeid")]
        public long? Type
        {
            get
            {
                return _type;
            }

            set
            {
                _type = value;
                OnPropertyChanged(nameof(Type));
            }
        }
    }
}
