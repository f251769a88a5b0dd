/*
 * Describes one kind of allocation: an int table id, the table's name, a description and an SVG
 * file name. Each is mapped to a camelCase JSON key, and each setter calls OnPropertyChanged after
 * storing its value.
 */
using Newtonsoft.Json;

namespace Bravatec.Core.Models.Api.Admin
{
    public class AllocationType : NotifyChangedProperty
    {

        private int _tableId = default(int);
        private string _tableName = default(string);
        private string _description = default(string);
        private string _svgFilename = default(string);

        [JsonProperty("tableId")]
        public int TableId
        {
            get { return _tableId; }
            set
            {
                _tableId = value;
                OnPropertyChanged("TableId");
            }
        }

        [JsonProperty("tableName")]
        public string TableName
        {
            get { return _tableName; }
            set
            {
                _tableName = value;
                OnPropertyChanged("TableName");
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

        /// <summary>
        /// The C# name is SVGFilename while the key stays 'svgFilename'. The notification string
        /// uses the C# name, not the JSON key.
        /// </summary>
        [JsonProperty("svgFilename")]
        public string SVGFilename
        {
            get { return _svgFilename; }
            set
            {
                _svgFilename = value;
                OnPropertyChanged("SVGFilename");
            }
        }
    }
}
