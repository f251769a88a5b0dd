/*
 * Id-and-name row for a division, with both properties under NullValueHandling.Ignore and each
 * setter calling OnPropertyChanged after storing its value.
 */
using Newtonsoft.Json;

namespace Bravatec.Core.Models.Sql.Procedures.Reporting
{
    public class Divisions : NotifyChangedProperty
    {
        #region Variables

        private long _id;
        private string _division;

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
        /// A JSON null for "division" is skipped, so a reused object keeps its previous name rather
        /// than being cleared.
        /// </summary>
        [JsonProperty("division", NullValueHandling = NullValueHandling.Ignore)]
        public string Division
        {
            get => _division;
            set
            {
                _division = value;
                OnPropertyChanged("Division");
            }
        }
        #endregion
    }
}
