/*
 * Wraps a single multiuser id read from the camel-case JSON key multiuserId; its setter stores the
 * value and calls OnPropertyChanged.
 */
using Newtonsoft.Json;

namespace Bravatec.Core.Models.Sql.Procedures.Multiuser
{
    public class Get_Descendant_MultiUserIds : NotifyChangedProperty
    {
        private int _multiuserId;
        [JsonProperty("multiuserId")]
        public int MultiuserId
        {
            get { return _multiuserId; }
            set { _multiuserId = value; OnPropertyChanged("MultiuserId"); }
        }
    }
}
