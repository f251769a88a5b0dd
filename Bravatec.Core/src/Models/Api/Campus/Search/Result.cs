/*
 * Describes a search result that implements IChannelObject, so it can sit in a Channel's Children
 * list beside Channel nodes. It carries an id, name, icon, category, integer rank and a list of
 * actions, and each setter raises OnPropertyChanged. Every key is always written, with Rank
 * written as 0 when unset.
 */
using Bravatec.Core.Interfaces.Api.Campus;
using Bravatec.Core.Models.Api.Campus.List;
using Newtonsoft.Json;
using System.Collections.Generic;

namespace Bravatec.Core.Models.Api.Campus.Search
{
    public class Result : NotifyChangedProperty, IChannelObject
    {
        #region Private Properties
        private long? _id;
        private string _name;
        private string _icon;
        private string _category;
        private int _rank;
        /// <summary>
        /// The List.Action type comes from the using directive; with no using System here, the name
        /// does not clash with System.Action. The JSON key is the singular "action".
        /// </summary>
        private List<Action> _actions;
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
        [JsonProperty("icon")]
        public string Icon
        {
            get => _icon;
            set
            {
                _icon = value;
                OnPropertyChanged(nameof(Icon));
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
        [JsonProperty("rank")]
        public int Rank
        {
            get => _rank;
            set
            {
                _rank = value;
                OnPropertyChanged(nameof(Rank));
            }
        }
        [JsonProperty("action")]
        public List<Action> Action
        {
            get => _actions;
            set
            {
                _actions = value;
                OnPropertyChanged(nameof(Action));
            }
        }
        #endregion
    }
}
