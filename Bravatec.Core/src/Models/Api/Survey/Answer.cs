/*
 * Models one survey answer: an id, value text, an active flag, an assign id and a question id.
 * Each value is stored and then announced through OnPropertyChanged.
 */
using Bravatec.Core;
using Newtonsoft.Json;

namespace Bravatec.Core.Models.Api.Survey
{
    public class Answer : NotifyChangedProperty
    {

        private int _Id;

        private string _Value;

        private bool _active;

        private int _assignid;

        private int _questionid;
            
        /// <summary>
        /// NullValueHandling.Ignore only matters for values that can be null. For this int, 0 is
        /// still written, and a JSON null is skipped on read, so Id keeps its current value.
        /// </summary>
        [JsonProperty("id", NullValueHandling = NullValueHandling.Ignore)]
        public int Id
        {
            get { return _Id; }
            set
            {
                _Id = value;
                OnPropertyChanged("Id");
            }
        }

        /// <summary>
        /// Value is the only reference-typed property here, so it is the only one that a null
        /// actually drops from written JSON.
        /// </summary>
        [JsonProperty("value", NullValueHandling = NullValueHandling.Ignore)]
        public string Value
        {
            get { return _Value; }
            set
            {
                _Value = value;
                OnPropertyChanged("Value");
            }
        }
        /// <summary>
        /// A bool cannot be null, so false is still written despite the attribute.
        /// </summary>
        [JsonProperty("active", NullValueHandling = NullValueHandling.Ignore)]
        public bool Active
        {
            get { return _active; }
            set
            {
                _active = value;
                OnPropertyChanged("Active");
            }
        }

        /// <summary>
        /// The JSON key "assignid" binds to Assignid, the same name the notification uses.
        /// </summary>
        [JsonProperty("assignid", NullValueHandling = NullValueHandling.Ignore)]
        public int Assignid
        {
            get { return _assignid; }
            set
            {
                _assignid = value;
                OnPropertyChanged("Assignid");
            }
        }

        [JsonProperty("questionid", NullValueHandling = NullValueHandling.Ignore)]
        public int Questionid
        {
            get { return _questionid; }
            set
            {
                _questionid = value;
                OnPropertyChanged("Questionid");
            }
        }
    }
}
