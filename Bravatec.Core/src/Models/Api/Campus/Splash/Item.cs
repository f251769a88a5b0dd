/*
 * Models a campus splash item for Newtonsoft JSON: an optional id, a title and description,
 * attached actions and company, an active flag, and Item_Scope entries in Scopes. Each setter
 * stores the value and then calls OnPropertyChanged with the property name. Replacing a whole list
 * goes through that call, but adding to an existing list does not, because no setter runs.
 */
using System;
using System.Collections.Generic;

using Newtonsoft.Json;

using Bravatec.Core.Interfaces.Api;

using Api = Bravatec.Core.Models.Api;

namespace Bravatec.Core.Models.Api.Campus.Splash
{
    public class Item : NotifyChangedProperty, IItem
    {
        /// <summary>
        /// Nullable, so the JSON may omit "id" or send null without failing.
        /// </summary>
        private Int64? _id;
        
        [JsonProperty("id")]
        public Int64? Id
        {
            get { return _id; }
            set { _id = value; OnPropertyChanged("Id"); }
        }

        private string _title;
        
        [JsonProperty("title")]
        public string Title
        {
            get { return _title; }
            set { _title = value; OnPropertyChanged("Title");}
        }

        private string _description;
        
        [JsonProperty("description")]
        public string Description
        {
            get { return _description; }
            set { _description = value; OnPropertyChanged("Description"); }
        }

        private List<Api.Campus.List.Action> _actions;
        
        [JsonProperty("actions")]
        public List<Api.Campus.List.Action> Actions
        {
            get { return _actions; }
            set { _actions = value; OnPropertyChanged("Actions"); }
        }

        private Api.User.Company _company;
        
        [JsonProperty("company")]
        public Api.User.Company Company
        {
            get { return _company; }
            set { _company = value; OnPropertyChanged("Company"); }
        }

        /// <summary>
        /// Plain bool: a missing "active" key leaves it false, and a JSON null fails
        /// deserialization.
        /// </summary>
        private bool _active;
        
        [JsonProperty("active")]
        public bool Active
        {
            get { return _active; }
            set { _active = value; OnPropertyChanged("Active"); }
        }

        private List<Item_Scope> _scopes;
        
        [JsonProperty("scopes")]
        public List<Item_Scope> Scopes
        {
            get { return _scopes; }
            set { _scopes = value; OnPropertyChanged("Scopes"); }
        }

    }
}
