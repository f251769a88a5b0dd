/*
 * Shapes a company dashboard as a model holding a list of tiles and one order tile.
 * CompanyDashboardItem carries a tile's counts, description, icon and What_Does_Active_Mean text.
 * CompanyDashboardOrderItem extends it with an order id, remaining licences and an expiry date, so
 * the order tile has every tile field too. Only MultiId on CompanyDashboardModel calls
 * OnPropertyChanged; every other setter in these three classes just writes its field, so listeners
 * hear of no other change.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace Bravatec.Core.Models.Api.Admin
{
    public partial class CompanyDashboardModel : NotifyChangedProperty
    {
        private int _multiId = default(int);
        private string _companyname = default(string);
        private bool _active = default(bool);
        private List<CompanyDashboardItem> _dashboardTiles = default(List<CompanyDashboardItem>);
        private CompanyDashboardOrderItem _orderTile = default(CompanyDashboardOrderItem);


        [JsonProperty("multiId")]
        public int MultiId
        {
            get { return _multiId; }
            set
            {
                _multiId = value;
                OnPropertyChanged("MultiId");
            }
        }

        /// <summary>
        /// The key is lowercase 'companyname', unlike the 'companyName' of CompanyDashboard.
        /// Newtonsoft matches keys case-insensitively when reading but writes this exact form.
        /// </summary>
        [JsonProperty("companyname")]
        public string CompanyName
        {
            get { return _companyname; }
            set { _companyname = value; }
        }

        [JsonProperty("active")]
        public bool Active
        {
            get { return _active; }
            set { _active = value; }
        }

        [JsonProperty("dashboardtiles")]
        public List<CompanyDashboardItem> DashboardTiles
        {
            get { return _dashboardTiles; }
            set { _dashboardTiles = value; }
        }

        [JsonProperty("ordertile")]
        public CompanyDashboardOrderItem OrderTile
        {
            get { return _orderTile; }
            set { _orderTile = value; }
        }
    }

    public partial class CompanyDashboardItem : NotifyChangedProperty
    {
        private int _multiId = default(int);
        private int _total_Count = default(int);
        private int _active_Count = default(int);
        private string _description = default(string);
        private string _icon = default(string);
        private string _what_Does_Active_Mean = default(string);

        [JsonProperty("multiId")]
        public int MultiId
        {
            get { return _multiId; }
            set { _multiId = value; }
        }

        /// <summary>
        /// The keys drop the underscores of the C# names, so Total_Count maps to 'totalcount' and
        /// Active_Count to 'activecount'. What_Does_Active_Mean keeps its underscored key.
        /// </summary>
        [JsonProperty("totalcount")]
        public int Total_Count
        {
            get { return _total_Count; }
            set { _total_Count = value; }
        }

        [JsonProperty("activecount")]
        public int Active_Count
        {
            get { return _active_Count; }
            set { _active_Count = value; }
        }

        [JsonProperty("description")]
        public string Description
        {
            get { return _description; }
            set { _description = value; }
        }

        [JsonProperty("icon")]
        public string Icon
        {
            get { return _icon; }
            set { _icon = value; }
        }

        [JsonProperty("What_Does_Active_Mean")]
        public string What_Does_Active_Mean
        {
            get { return _what_Does_Active_Mean; }
            set { _what_Does_Active_Mean = value; }
        }
    }

    /// <summary>
    /// The dashboard tile with the order details in it
    /// </summary>
    public partial class CompanyDashboardOrderItem : CompanyDashboardItem
    {
        private int _ordersId = default(int);
        private int _licencesremaining = default(int);
        private System.DateTime _expiryDate = default(System.DateTime);

        [JsonProperty("ordersid")]
        public int OrdersId
        {
            get { return _ordersId; }
            set { _ordersId = value; }
        }

        /// <summary>
        /// LicensesRemaining is read from and written to the 'licencesremaining' key, which is
        /// spelled differently from the property. Changing the key changes which JSON value is read
        /// and written.
        /// </summary>
        [JsonProperty("licencesremaining")]
        public int LicensesRemaining
        {
            get { return _licencesremaining; }
            set { _licencesremaining = value; }
        }

        /// <summary>
        /// ExpiryDate stays DateTime.MinValue when 'expirydate' is absent.
        /// </summary>
        [JsonProperty("expirydate")]
        public System.DateTime ExpiryDate
        {
            get { return _expiryDate; }
            set { _expiryDate = value; }
        }
    }
}
