/*
 * Maps a two-column id/description row to the JSON keys "id" and "description". Each setter stores
 * the value and then calls OnPropertyChanged with the property's name, here the lower-case
 * "description" that matches the property as declared.
 */
using Newtonsoft.Json;

namespace Bravatec.Core.Models.Sql.Tables
{
    public class Generic_Configuration_Table : NotifyChangedProperty
    {
        private int _id;
        [JsonProperty("id")]
        public int Id
        {
            get { return _id; }
            set
            {
                _id = value;
                this.OnPropertyChanged("Id");
            }
        }

        private string _description;
        [JsonProperty("description")]
        public string description
        {
            get { return _description; }
            set
            {
                _description = value;
                this.OnPropertyChanged("description");
            }
        }
    }
}
