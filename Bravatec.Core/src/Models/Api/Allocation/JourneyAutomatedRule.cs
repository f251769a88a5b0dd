/*
 * A rule attached to a journey, carrying the target object id, an active flag, a count, a name and
 * a public flag. Every value-type member is non-nullable, so keys missing from the JSON leave 0 or
 * false, and Name stays null.
 */
using Newtonsoft.Json;

namespace Bravatec.Core.Models.Api.Allocation
{
    public class JourneyAutomatedRule : NotifyChangedProperty
    {
        private long _id;
        private long _object_Id;
        private bool _active;
        private long _count;
        private string _name;
        private bool _public;

        [JsonProperty("id")]
        public long Id
        {
            get => _id;
            set
            {
                _id = value;
                OnPropertyChanged(nameof(Id));
            }
        }

        [JsonProperty("object_Id")]
        public long Object_Id
        {
            get => _object_Id;
            set
            {
                _object_Id = value;
                OnPropertyChanged(nameof(Object_Id));
            }
        }

        [JsonProperty("active")]
        public bool Active
        {
            get => _active;
            set
            {
                _active = value;
                OnPropertyChanged(nameof(Active));
            }
        }

        /// <summary>
        /// A long with no range check, so any value, including a negative one, passes through
        /// unchanged.
        /// </summary>
        [JsonProperty("count")]
        public long Count
        {
            get => _count;
            set
            {
                _count = value;
                OnPropertyChanged(nameof(Count));
            }
        }

        [JsonProperty("name")]
        public string Name
        {
            get => _name;
            set
            {
                _name = value;
                OnPropertyChanged(nameof(Name));
            }
        }

        /// <summary>
        /// The lower-case word public is a C# keyword, but the property is named Public, so it
        /// compiles while the JSON key stays public.
        /// </summary>
        [JsonProperty("public")]
        public bool Public
        {
            get => _public;
            set
            {
                _public = value;
                OnPropertyChanged(nameof(Public));
            }
        }
    }
}
