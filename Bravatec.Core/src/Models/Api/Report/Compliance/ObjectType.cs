/*
 * Describes an object type that a compliance filter can select, with an id, a table id and a
 * description. Each setter stores the value and then calls OnPropertyChanged with the property
 * name.
 */
using Bravatec.Core;
using Newtonsoft.Json;

namespace Bravatec.Core.Models.Api.Report.Compliance
{
    public class ObjectType : NotifyChangedProperty
    {
        private int _id;
        private int _tableid;
        private string _description;

        [JsonProperty("id")]
        public int Id
        {
            get { return _id; }
            set
            {
                _id = value;
                OnPropertyChanged("Id");
            }
        }

        /// <summary>
        /// The JSON key is lower-case "tableid" while notifications use "TableId". With no
        /// per-property default handling, how a 0 is written is left to the serializer settings.
        /// </summary>
        [JsonProperty("tableid")]
        public int TableId
        {
            get { return _tableid; }
            set
            {
                _tableid = value;
                OnPropertyChanged("TableId");
            }
        }

        [JsonProperty("description")]
        public string Description
        {
            get { return _description; }
            set
            {
                _description = value;
                OnPropertyChanged("Description");
            }
        }
    }
}
