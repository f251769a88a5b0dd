/*
 * Describes a dashboard as placed in a category: the dashboard's id, title, active flag and multi
 * id, the category's id, link id and text, and three display-order values. Newtonsoft.Json maps
 * each property to the JsonProperty key on it. Each setter stores the value and then calls
 * OnPropertyChanged with the property name. All the numeric members are plain ints, so a key
 * missing from the JSON leaves 0. That 0 cannot be told apart from an explicit 0.
 */
using Newtonsoft.Json;


namespace Bravatec.Core.Models.Api.Admin
{

    public class InsightsCategorisedDashboard : NotifyChangedProperty
    {

        private int _dashboard_Id;
        private string _dashboard_Title;
        /// <summary>
        /// The field is called _dashboard_Active, but the property, its JSON key and the string
        /// passed to OnPropertyChanged are all Dashboard_Active_Flag, so searching for the field
        /// name will not find the notification string.
        /// </summary>
        private bool _dashboard_Active;
        private int _category_Id;
        /// <summary>
        /// Category_Link_Id and Category_Id are stored independently; nothing here checks that they
        /// refer to the same category.
        /// </summary>
        private int _category_Link_Id;
        private string _category;
        /// <summary>
        /// Display_Order, Display_Order_Link_Id and Display_Order_Lookup_Id are not linked by any
        /// code in this class; changing one leaves the other two as they were.
        /// </summary>
        private int _display_Order;
        private int _display_Order_Link_Id;
        private int _display_Order_Lookup_Id;
        private int _dashboard_MultiId;

        [JsonProperty("Dashboard_Id")]
        public int Dashboard_Id
        {
            get => _dashboard_Id; 
            set
            {
                _dashboard_Id = value;
                OnPropertyChanged("Dashboard_Id");
            }
        }

        [JsonProperty("Dashboard_Title")]
        public string Dashboard_Title
        {
            get => _dashboard_Title; 
            set
            {
                _dashboard_Title = value;
                OnPropertyChanged("Dashboard_Title");
            }
        }

        [JsonProperty("Dashboard_Active_Flag")]
        public bool Dashboard_Active_Flag
        {
            get => _dashboard_Active; 
            set
            {
                _dashboard_Active = value;
                OnPropertyChanged("Dashboard_Active_Flag");
            }
        }

        [JsonProperty("Category_Id")]
        public int Category_Id
        {
            get => _category_Id; 
            set
            {
                _category_Id = value;
                OnPropertyChanged("Category_Id");
            }
        }

        [JsonProperty("Category_Link_Id")]
        public int Category_Link_Id
        {
            get => _category_Link_Id; 
            set
            {
                _category_Link_Id = value;
                OnPropertyChanged("Category_Link_Id");
            }
        }

        [JsonProperty("Category")]
        public string Category
        {
            get => _category; 
            set
            {
                _category = value;
                OnPropertyChanged("Category");
            }
        }

        [JsonProperty("Display_Order")]
        public int Display_Order
        {
            get => _display_Order; 
            set
            {
                _display_Order = value;
                OnPropertyChanged("Display_Order");
            }
        }

        [JsonProperty("Display_Order_Link_Id")]
        public int Display_Order_Link_Id
        {
            get => _display_Order_Link_Id; 
            set
            {
                _display_Order_Link_Id = value;
                OnPropertyChanged("Display_Order_Link_Id");
            }
        }

        [JsonProperty("Display_Order_Lookup_Id")]
        public int Display_Order_Lookup_Id
        {
            get => _display_Order_Lookup_Id; 
            set
            {
                _display_Order_Lookup_Id = value;
                OnPropertyChanged("Display_Order_Lookup_Id");
            }
        }

        [JsonProperty("Dashboard_MultiId")]
        public int Dashboard_MultiId
        {
            get => _dashboard_MultiId; 
            set
            {
                _dashboard_MultiId = value;
                OnPropertyChanged("Dashboard_MultiId");
            }
        }
    }
}
