using System.Collections.Generic;
using System.Linq;

using Bravatec.Core.Models.Api;
using Bravatec.Core.Models.Api.Integration;

using Newtonsoft.Json;

namespace Bravatec.Core.Models.Api.User
{
    /// <summary>
    /// A class representation of a CarEdge comapny account
    /// </summary>
    public class Company : NotifyChangedProperty
    {
        /// <summary>
        /// A company can nest another Company through Origin, so a payload can hold a chain of
        /// origins of any depth.
        /// </summary>
        private long _id;
        /// <summary>
        /// Unique integer representation of the company
        /// </summary>
        [JsonProperty("id")]
        public long Id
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
        /// The name of the comapny
        /// </summary>
        [JsonProperty("name")]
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
        /// This is a null-terminated chain. A null Origin is written as an explicit JSON null.
        /// </summary>
        private Company _origin;
        /// <summary>
        /// The company this company originates from
        /// </summary>
        [JsonProperty("origin")]
        public Company Origin
        {
            get { return _origin; }
            set
            {
                _origin = value;
                OnPropertyChanged(nameof(Origin));
            }
        }

        /// <summary>
        /// A null list is left out. An empty list is not the default, so it is still written as [].
        /// </summary>
        private List<Configuration> _integrations;
        /// <summary>
        /// The configuration options of any integration applicable to the current user/company
        /// </summary>
        /// <remarks>
        /// This property is not returned for every call.<br/>
        /// It is only returned if the underlying component being called, is within the current users company branch
        /// </remarks>
        [JsonProperty("integrations", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public List<Configuration> Integrations
        {
            get { return _integrations; }
            set 
            {
                _integrations = value;
                OnPropertyChanged("Integrations");
            }
        }
    }
}
