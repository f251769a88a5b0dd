/*
 * Extends Pathway_Item with a CDN address and an icon-active flag; each setter stores the value
 * and then calls OnPropertyChanged with the property name.
 */
using Bravatec.Core.Models.Sql.Tables;
using Newtonsoft.Json;

namespace Bravatec.Core.Models.Sql.Procedures.Pathway
{
    public class Migrate_Pathway_Item : Pathway_Item
    {
        #region Variables

        private string _cDN_Address;
        private bool _icon_active;

        #endregion

        #region Properties

        /// <summary>
        /// Uses the key "cdn_address", not the "icon_cdn_address" of Get_Pathway_Folder, so the two
        /// shapes read their address from different fields.
        /// </summary>
        [JsonProperty("cdn_address")]
        public string CDN_Address
        {
            get => _cDN_Address;
            set
            {
                _cDN_Address = value;
                OnPropertyChanged("CDN_Address");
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
