/*
 * Extends Pathway_Folder with an icon's CDN address and an icon-active flag; each setter stores
 * the value and then calls OnPropertyChanged with the property name.
 */
using Bravatec.Core.Models.Sql.Tables;
using Newtonsoft.Json;

namespace Bravatec.Core.Models.Sql.Procedures.Pathway
{
    public class Get_Pathway_Folder : Pathway_Folder
    {
        #region Variables

        private string _icon_cdn_address; 
        private bool _icon_active;
        #endregion

        #region Properties

        /// <summary>
        /// Bound to the key "icon_cdn_address"; a string, so a JSON null simply leaves it null.
        /// </summary>
        [JsonProperty("icon_cdn_address")]
        public string Icon_CDN_Address
        {
            get => _icon_cdn_address;
            set
            {
                _icon_cdn_address = value;
                OnPropertyChanged("Icon_CDN_Address");
            }
        }

        [JsonProperty("icon_active")]
        public bool Icon_Active
        {
            get => _icon_active;
            set
            {
                _icon_active = value;
                OnPropertyChanged("Icon_Active");
            }
        }
        #endregion
    }
}
