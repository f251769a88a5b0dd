/*
 * Holds one division record as three properties for Newtonsoft.Json, mapped to lowercase JSON
 * keys. Each setter stores its value and then raises a change notification through the base class.
 */
namespace Bravatec.Core.Models.Sql.Tables
{
    using Newtonsoft.Json;

    public class Division : NotifyChangedProperty
    {
        #region Private Variables

        private int _divisionid;
        private int _multiid;
        private string _description;

        #endregion Private Variables

        #region Public Properties

        [JsonProperty("divisionid")]
        public int DivisionId
        {
            get
            {
                return _divisionid;
            }

            set
            {
                _divisionid = value;
                // The name passed must match the property name exactly, or listeners watching
                // "DivisionId" never refresh; there is no equality check, so reassigning the same
                // value still notifies.
                OnPropertyChanged("DivisionId");
            }
        }

        [JsonProperty("multiid")]
        public int multiid
        {
            get
            {
                return _multiid;
            }

            set
            {
                _multiid = value;
                // The notified name is lowercase here because the property itself is named
                // multiid.
                OnPropertyChanged("multiid");
            }
        }

        [JsonProperty("description")]
        public string Description
        {
            get
            {
                return _description;
            }

            set
            {
                _description = value;
                OnPropertyChanged("Description");
            }
        }

        #endregion Public Properties

        #region Constructors

        /// <summary>
        /// Newtonsoft.Json can build the object with this parameterless constructor and then fill
        /// each property through its setter, so deserializing also raises change notifications.
        /// </summary>
        public Division() : base()
        {
        }

        #endregion Constructors

    }
}
