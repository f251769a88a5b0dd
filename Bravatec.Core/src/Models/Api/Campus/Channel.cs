/*
 * Defines the channel node used in campus API responses, with an id, name, category, order and
 * optional total. Children is typed as IChannelObject, so the tree can mix Channel with other
 * implementers such as search Results. Every setter raises OnPropertyChanged. Only Total uses
 * DefaultValueHandling.Ignore, so a null Total is omitted. Null Id, Name or lists are written as
 * null, and an Order of 0 is written as 0.
 */
using Bravatec.Core.Interfaces.Api.Campus;
using Newtonsoft.Json;
using System.Collections.Generic;

namespace Bravatec.Core.Models.Api.Campus
{
    public class Channel : NotifyChangedProperty, IChannelObject
    {
        #region Private Properties
        private long? _id;
        private string _name;
        private string _category;
        private int _order;
        private long? _total;
        private List<IChannelObject> _children;
        /// <summary>
        /// Written as List.Media because this file has no using directive for the List namespace.
        /// </summary>
        private List<List.Media> _media;
        #endregion

        #region Public Properties

        [JsonProperty("id")]
        public long? Id
        {
            get => _id;
            set
            {
                _id = value;
                OnPropertyChanged(nameof(Id));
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

        [JsonProperty("category")]
        public string Category
        {
            get => _category;
            set
            {
                _category = value;
                OnPropertyChanged(nameof(Category));
            }
        }

        [JsonProperty("order")]
        public int Order
        {
            get => _order;
            set
            {
                _order = value;
                OnPropertyChanged(nameof(Order));
            }
        }
        [JsonProperty("total", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public long? Total
        {
            get => _total;
            set
            {
                _total = value;
                OnPropertyChanged(nameof(Total));
            }
        }
        [JsonProperty("children")]
        public List<IChannelObject> Children
        {
            get => _children;
            set { _children = value; OnPropertyChanged(nameof(Children)); }
        }
        [JsonProperty("media")]
        public List<List.Media> Media
        {
            get => _media;
            set { _media = value; OnPropertyChanged(nameof(Media)); }
        }


        #endregion
    }
}
