using Bravatec.Core.Enums.Api.Journey;
using Bravatec.Core.Interfaces.Api;
using Bravatec.Core.Interfaces.Api.Journey;
using Newtonsoft.Json;
using System.Collections.Generic;

namespace Bravatec.Core.Models.Api.LearningJourney
{
    /// <summary>
    /// Item Details
    /// </summary>
    public class Item : NotifyChangedProperty , IItemObject
    {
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
        /// Parent_Id is a non-nullable long here, unlike in Configuration, so a Parent_Id of 0 is
        /// omitted from the JSON.
        /// </summary>
        private long _parent_id; // Backing Field

        /// <summary>
        /// Parent Id
        /// </summary>
        [JsonProperty("parent_id", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public long Parent_Id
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

        /// <summary>
        /// Dependancies is typed as the concrete Dependancy. Any subtype fields, such as Object_Id
        /// or Value, are written when serializing, but the subtype is lost when reading back.
        /// </summary>
        private List<Dependancy> _dependancies; // Backing Field

        /// <summary>
        /// Dependancies
        /// </summary>
        [JsonProperty("dependancies", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public List<Dependancy> Dependancies
        {
            get { return _dependancies; }
            set
            {
                _dependancies = value; // Stores the new value in Backing Field
                OnPropertyChanged("Dependancies");
            }
        }

        /// <summary>
        /// Action here refers to the journey Action model in this namespace, not System.Action.
        /// </summary>
        private List<Action> _action; // Backing Field

        /// <summary>
        /// Action
        /// </summary>
        [JsonProperty("action", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public List<Action> Action
        {
            get { return _action; }
            set
            {
                _action = value; // Stores the new value in Backing Field
                OnPropertyChanged("Action");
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

        private List<Media> _media; // Backing Field

        /// <summary>
        /// Media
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

        private List<Property> _properties; // Backing Field

        /// <summary>
        /// Properties relating to the item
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
    }
}
