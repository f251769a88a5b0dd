using Bravatec.Core.Models.Api;

using Newtonsoft.Json;

namespace Bravatec.Core.Models.Api.ActivityCentre
{
    /// <summary>
    /// A <see cref="Category"/> object represents categories within the activity center module
    /// </summary>
    public class Category : NotifyChangedProperty, Interfaces.Api.IItem
    {

        /// <summary>
        /// This Id is written even when null.
        /// </summary>
        private long? _id;
        /// <summary>
        /// A unique integer representation of a category
        /// </summary>
        [JsonProperty("id")]
        public long? Id
        {
            get { return _id; }
            set 
            {
                _id = value;
                OnPropertyChanged("Id");
            }
        }

        private string _name;
        /// <summary>
        /// The name of the category
        /// </summary>
        [JsonProperty("name", NullValueHandling = NullValueHandling.Ignore)]
        public string Name
        {
            get { return _name; }
            set 
            {
                _name = value;
                OnPropertyChanged("Name");
            }
        }

        /// <summary>
        /// Parent_Id cannot be null, so NullValueHandling.Ignore never leaves it out. A category
        /// read without "parent_Id" gets 0.
        /// </summary>
        private long _parent_Id;
        /// <summary>
        /// The id of the parent category
        /// </summary>
        [JsonProperty("parent_Id", NullValueHandling = NullValueHandling.Ignore)]
        public long Parent_Id
        {
            get { return _parent_Id; }
            set 
            {
                _parent_Id = value;
                OnPropertyChanged("Parent_Id");
            }
        }
    }
}
