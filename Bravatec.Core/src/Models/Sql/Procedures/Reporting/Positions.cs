/*
 * Id-and-name row for a position, with both properties under NullValueHandling.Ignore and each
 * setter calling OnPropertyChanged after storing its value.
 */
using Newtonsoft.Json;

namespace Bravatec.Core.Models.Sql.Procedures.Reporting
{
    public class Positions : NotifyChangedProperty
    {
        #region Variables

        private long _id;
        private string _position;

        #endregion

        #region Properties

        [JsonProperty("id", NullValueHandling = NullValueHandling.Ignore)]
        public long Id
        {
            get => _id;
            set
            {
                _id = value;
                OnPropertyChanged("Id");
            }
        }

        /// <summary>
        /// A null position is left out of written JSON, and a JSON null on reading leaves the
        /// current value in place.
        /// </summary>
        [JsonProperty("position", NullValueHandling = NullValueHandling.Ignore)]
        public string Position
        {
            get => _position;
            set
            {
                _position = value;
                OnPropertyChanged("Position");
            }
        }
        #endregion
    }
}
