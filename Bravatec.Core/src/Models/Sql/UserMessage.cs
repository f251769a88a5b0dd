/*
 * Holds a message as an action string plus one parameter string, mapped by Newtonsoft.Json to the
 * action and parameter keys. Each setter stores the value before notifying through
 * OnPropertyChanged.
 */
using Newtonsoft.Json;
using System;

namespace Bravatec.Core.Models.Sql
{
    public class UserMessage : NotifyChangedProperty
    {


        private string _action;

        private string _parameter;

        #region Properties
        [JsonProperty("action")]
        public string Action { 
            get => _action; 
            set 
            { 
                _action = value; 
                OnPropertyChanged(nameof(Action)); 
            } 
        }

        [JsonProperty("parameter")]
        public string Parameter { 
            get => _parameter;
            set
            {
                _parameter = value;
                OnPropertyChanged(nameof(Parameter));
            }
        }
        #endregion
    }
}
