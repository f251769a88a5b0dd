/*
 * Pairs an Id with a Type value, with a change notification raised on each assignment.
 */
using Bravatec.Core.Enums.Api.Courses;
using Newtonsoft.Json;

namespace Bravatec.Core.Models.Api.Admin
{
    public class CourseType : NotifyChangedProperty
    {
        private int _id;
        private Type _type;

        [JsonProperty("id")]
        public int Id
        {
            get => _id;
            set
            {
                _id = value;
                OnPropertyChanged(nameof(Id));
            }
        }


        /// <summary>
        /// The Type property is written and read under the JSON key Multiuserid, not under a key
        /// named type.
        /// </summary>
        [JsonProperty("Multiuserid")]
        public Type Type
        {
            get => _type;
            set
            {
                _type = value;
                OnPropertyChanged(nameof(Type));
            }
        }
    }
}
