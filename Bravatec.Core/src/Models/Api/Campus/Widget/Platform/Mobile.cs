/*
 * Mobile platform configuration that names an assembly, a namespace and a class as three JSON
 * strings. It extends Platform.Base, because inside this namespace that Base is found before
 * Widget.Base.
 */
using Newtonsoft.Json;
using Bravatec.Core.Interfaces.Api.Campus;

using Api = Bravatec.Core.Models.Api;

namespace Bravatec.Core.Models.Api.Campus.Widget.Platform
{
    public class Mobile : Base
    {
        public Mobile() { }

        private string _assembly;
        
        [JsonProperty("assembly")]
        public string Assembly
        {
            get { return _assembly; }
            set { _assembly = value; OnPropertyChanged("Assembly"); }
        }

        /// <summary>
        /// Nothing here loads or checks the named assembly, namespace or class; the values are
        /// plain strings.
        /// </summary>
        private string _namespace;
        [JsonProperty("namespace")]
        public string Namespace
        {
            get { return _namespace; }
            set { _namespace = value; OnPropertyChanged("Namespace"); }
        }

        private string _class;
        
        [JsonProperty("class")]
        public string Class
        {
            get { return _class; }
            set { _class = value; OnPropertyChanged("Class"); }
        }
    }
}
