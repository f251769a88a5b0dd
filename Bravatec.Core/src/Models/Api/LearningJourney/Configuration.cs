using Bravatec.Core.Enums.Api.Journey;
using Bravatec.Core.Enums.Api;
using Bravatec.Core.Interfaces.Api;
using Bravatec.Core.Interfaces.Api.Journey;
using Newtonsoft.Json;
using System.Collections.Generic;

namespace Bravatec.Core.Models.Api.LearningJourney
{
    /// <summary>
    /// Item Details
    /// </summary>
    public class Configuration : NotifyChangedProperty, IJourneyObject, IItemObject, IItem
    {
        /// <summary>
        /// Configuration lives in JourneyItem.cs. It is the tree node of a journey, and its
        /// Children may hold any IItemObject, including Item and other Configuration instances.
        /// </summary>
        private long? _id; // Backing Field

        /// <summary>
        /// Id
        /// </summary>
        [JsonProperty("id", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public long? Id
        {
            get { return _id; }
            set
            {
                _id = value; // Stores the new value in Backing Field
                OnPropertyChanged("Id");
            }
        }

        /// <summary>
        /// Parent_Id is nullable here, so a root node can leave it out of the JSON. Item requires a
        /// long.
        /// </summary>
        private long? _parent_id; // Backing Field

        /// <summary>
        /// Parent Id
        /// </summary>
        [JsonProperty("parent_id", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public long? Parent_Id
        {
            get { return _parent_id; }
            set
            {
                _parent_id = value; // Stores the new value in Backing Field
                OnPropertyChanged("Parent_Id");
            }
        }

        private long? _parent_type_id; // Backing Field

        /// <summary>
        /// Parent Type Id
        /// </summary>
        [JsonProperty("parent_type_id", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public long? Parent_Type_Id
        {
            get { return _parent_type_id; }
            set
            {
                _parent_type_id = value; // Stores the new value in Backing Field
                OnPropertyChanged("Parent_Type_Id");
            }
        }

        private string _status; // Backing Field

        /// <summary>
        /// Status
        /// </summary>
        [JsonProperty("status", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public string Status
        {
            get { return _status; }
            set
            {
                _status = value; // Stores the new value in Backing Field
                OnPropertyChanged("Status");
            }
        }

        private string _name; // Backing Field

        /// <summary>
        /// Name of the item
        /// </summary>
        [JsonProperty("name", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public string Name
        {
            get { return _name; }
            set
            {
                _name = value; // Stores the new value in Backing Field
                OnPropertyChanged("Name");
            }
        }

        private int? _order; // Backing Field

        /// <summary>
        /// Order
        /// </summary>
        [JsonProperty("order", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public int? Order
        {
            get { return _order; }
            set
            {
                _order = value; // Stores the new value in Backing Field
                OnPropertyChanged("Order");
            }
        }

        private List<Media> _media; // Backing Field

        /// <summary>
        /// Media in element
        /// </summary>
        [JsonProperty("media", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public List<Media> Media
        {
            get { return _media; }
            set
            {
                _media = value; // Stores the new value in Backing Field
                OnPropertyChanged("Media");
            }
        }

        /// <summary>
        /// The list elements are IDependancyObject. Deserializing them needs a converter or
        /// type-name handling to choose between DependancyObject and DependancyValue.
        /// </summary>
        private List<IDependancyObject> _dependancies; // Backing Field

        /// <summary>
        /// Dependancies
        /// </summary>
        [JsonProperty("dependancies", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public List<IDependancyObject> Dependancies
        {
            get { return _dependancies; }
            set
            {
                _dependancies = value; // Stores the new value in Backing Field
                OnPropertyChanged("Dependancies");
            }
        }


        private List<Content> _content; // Backing Field

        /// <summary>
        /// Content
        /// </summary>
        [JsonProperty("content", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public List<Content> Content
        {
            get { return _content; }
            set
            {
                _content = value; // Stores the new value in Backing Field
                OnPropertyChanged("Content");
            }
        }

        private List<Property> _properties; // Backing Field

        /// <summary>
        /// Properties relating to the element
        /// </summary>
        [JsonProperty("properties", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public List<Property> Properties
        {
            get { return _properties; }
            set
            {
                _properties = value; // Stores the new value in Backing Field
                OnPropertyChanged("Properties");
            }
        }

        /// <summary>
        /// The Children elements are interfaces, so reading them back from JSON needs the concrete
        /// types supplied. Nesting depth is not limited here.
        /// </summary>
        private List<IItemObject> _children; // Backing Field

        /// <summary>
        /// Child Elements
        /// </summary>
        [JsonProperty("children", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public List<IItemObject> Children
        {
            get { return _children; }
            set
            {
                _children = value; // Stores the new value in Backing Field
                OnPropertyChanged("Children");
            }
        }
    }
}
