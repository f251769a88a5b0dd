/*
 * Holds a product page's id, title and two order values mapped to JSON keys of the same names,
 * with each setter raising OnPropertyChanged under its property's name.
 */
namespace Bravatec.Core.Models.Api.Admin
{
    using Newtonsoft.Json;

    public class ProductPages: NotifyChangedProperty
    {
        private int _productPageId;

        [JsonProperty("ProductPageId")]
        public int ProductPageId
        {
            get => this._productPageId;
            set
            {
                this._productPageId = value;
                // Raises the notification on every assignment, even when the value is unchanged.
                OnPropertyChanged("ProductPageId");
            }
        }

        private string _pageTitle;

        [JsonProperty("PageTitle")]
        public string PageTitle
        {
            get => this._pageTitle;
            set
            {
                this._pageTitle = value;
                OnPropertyChanged("PageTitle");
            }
        }

        /// <summary>
        /// Has no setter and raises no notification of its own, so it is not announced when
        /// PageTitle or ProductPageId change.
        /// </summary>
        public string Label
        {
            get
            {
                // A title of "Home" and id 5 give "Home (Id: 5)"; a null title gives " (Id: 5)".
                return PageTitle + " (Id: " + ProductPageId.ToString() + ")";
            }
        }

        private int _unitOrder;

        [JsonProperty("UnitOrder")]
        public int UnitOrder
        {
            get => this._unitOrder;
            set
            {
                this._unitOrder = value;
                OnPropertyChanged("UnitOrder");
            }
        }

        private int _order;

        [JsonProperty("Order")]
        public int Order
        {
            get => this._order;
            set
            {
                // The field is set before notifying, so handlers that read Order see the new
                // value.
                this._order = value;
                OnPropertyChanged("Order");
            }
        }
    }
}
