/*
 * Holds a record with an id, a title, a first name and a surname. Every key uses
 * NullValueHandling.Ignore, and each setter assigns its field and then calls OnPropertyChanged
 * with the property name.
 */
using Newtonsoft.Json;

namespace Bravatec.Core.Models.Sql.Procedures.Single
{
    public class Get_Single : NotifyChangedProperty
    {
        #region Variables

        private long _singleid;
        private string _title;
        private string _firstname;
        private string _surname;

        #endregion

        #region Properties

        /// <summary>
        /// A long under Ignore: a JSON null is skipped, so a new object keeps SingleId 0, and on
        /// writing it is always present because a long is never null.
        /// </summary>
        [JsonProperty("singleid", NullValueHandling = NullValueHandling.Ignore)]
        public long SingleId
        {
            get => _singleid;
            set
            {
                _singleid = value;
                OnPropertyChanged("SingleId");
            }
        }

        /// <summary>
        /// The strings are under Ignore, so a null title is left out of written JSON, and reading a
        /// null leaves any earlier value in place.
        /// </summary>
        [JsonProperty("title", NullValueHandling = NullValueHandling.Ignore)]
        public string Title
        {
            get => _title;
            set
            {
                _title = value;
                OnPropertyChanged("Title");
            }
        }

        [JsonProperty("firstname", NullValueHandling = NullValueHandling.Ignore)]
        public string FirstName
        {
            get => _firstname;
            set
            {
                _firstname = value;
                OnPropertyChanged("FirstName");
            }
        }

        [JsonProperty("surname", NullValueHandling = NullValueHandling.Ignore)]
        public string Surname
        {
            get => _surname;
            set
            {
                _surname = value;
                OnPropertyChanged("Surname");
            }
        }

        #endregion
    }
}
