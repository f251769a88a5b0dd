/*
 * Shared id, description and path for Pathway, PathwayFolder and PathwayItem. Each setter stores
 * the value, then calls OnPropertyChanged with the property's name.
 */
namespace Bravatec.Core.Models.Api.Pathway
{
    public class Base : NotifyChangedProperty
    {
        private long _id;
        private string _description;
        /// <summary>
        /// Path starts as an empty string, so a new object reads "" rather than null. A JSON null
        /// or an explicit null assignment still makes it null.
        /// </summary>
        private string _path = "";

        [Newtonsoft.Json.JsonProperty("id")]
        public long Id
        {
            get { return _id; }
            set
            {
                _id = value;
                OnPropertyChanged("Id");
            }
        }

        [Newtonsoft.Json.JsonProperty("description")]
        public string Description
        {
            get { return _description; }
            set
            {
                _description = value;
                OnPropertyChanged("Description");
            }
        }

        [Newtonsoft.Json.JsonProperty("path")]
        public string Path
        {
            get { return _path; }
            set
            {
                _path = value;
                OnPropertyChanged("Path");
            }
        }
    }
}
