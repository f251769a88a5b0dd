/*
 * Describes a resource's thumbnail file by resource id, thumbnail type, extension, file name,
 * description and an int active value. Extension and FileName are held as separate strings, and
 * nothing here joins them into a path. Each setter assigns its field and then calls
 * OnPropertyChanged with the property name.
 */
using Newtonsoft.Json;

namespace Bravatec.Core.Models.Sql.Procedures.Resource
{
    public class Get_Resource_Thumbnail : NotifyChangedProperty
    {
        #region Variables

        private decimal _resourceid;
        private string _thumbnail_Type;
        private string _extension;
        private string _description;
        private string _filename;
        private int _active; 
        #endregion

        #region Properties

        /// <summary>
        /// A decimal on the key "resource_id", the same key and type as in
        /// Get_Resource_Authorisation.
        /// </summary>
        [JsonProperty("resource_id")]
        public decimal ResourceId
        {
            get => _resourceid;
            set
            {
                _resourceid = value;
                OnPropertyChanged("ResourceId");
            }
        }

        /// <summary>
        /// The key "thumbnail_Type" has a capital T, and output keeps that casing.
        /// </summary>
        [JsonProperty("thumbnail_Type")]
        public string Thumbnail_Type
        {
            get => _thumbnail_Type;
            set
            {
                _thumbnail_Type = value;
                OnPropertyChanged("Thumbnail_Type");
            }
        }

        /// <summary>
        /// Stored as given; whether it carries a leading dot depends on the data.
        /// </summary>
        [JsonProperty("extension")]
        public string Extension
        {
            get => _extension;
            set
            {
                _extension = value;
                OnPropertyChanged("Extension");
            }
        }

        [JsonProperty("description")]
        public string Description
        {
            get => _description;
            set
            {
                _description = value;
                OnPropertyChanged("Description");
            }
        }

        [JsonProperty("filename")]
        public string FileName
        {
            get => _filename;
            set
            {
                _filename = value;
                OnPropertyChanged("FileName");
            }
        }

        /// <summary>
        /// An int rather than a bool; as with the other Resource rows, callers interpret the
        /// number.
        /// </summary>
        [JsonProperty("active")]
        public int Active
        {
            get => _active;
            set
            {
                _active = value;
                OnPropertyChanged("Active");
            }
        }
        #endregion
    }
}
