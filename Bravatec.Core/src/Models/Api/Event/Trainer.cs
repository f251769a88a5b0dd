/*
 * Extends the event User with a display name, an Admin Address and free-text notes, each omitted
 * from the JSON while null.
 */
using Bravatec.Core.Models.Api.Admin;
using Newtonsoft.Json;
using System.Collections.Generic;

namespace Bravatec.Core.Models.Api.Event
{
    public class Trainer : User
    {
        private string _name;
        private Address _address;
        private List<string> _notes;

        /// <summary>
        /// Name is separate from the inherited Firstname and Surname; setting one does not change
        /// the others.
        /// </summary>
        [JsonProperty("name", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public string Name
        {
            get { return _name; }
            set { _name = value; OnPropertyChanged( nameof( Name ) ); }
        }
        [JsonProperty("address", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public Address Address
        {
            get { return _address; }
            set { _address = value; OnPropertyChanged( nameof( Address ) ); }
        }
        [JsonProperty("notes", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public List<string> Notes
        {
            get { return _notes; }
            set { _notes = value; OnPropertyChanged( nameof( Notes ) ); }
        }
    }
}
