/*
 * Describes one category node: its id, a parent id, a description, optional display-order values
 * and a hidden state. Each property maps to the JSON key in its JsonProperty attribute. Each
 * setter stores the value and then calls OnPropertyChanged with the property name. Several members
 * are nullable ints, so code reading them must handle null.
 */
using Newtonsoft.Json;


namespace Bravatec.Core.Models.Api.Admin
{
    public class InsightsCategory : NotifyChangedProperty
    {

        private int _id;
        /// <summary>
        /// ParentId is a plain int; if the JSON omits it, it reads as 0.
        /// </summary>
        private int _parentId;
        private string _description;
        /// <summary>
        /// Unlike the display-order members of InsightsCategorisedDashboard, these three are
        /// nullable, so a missing or null value stays null instead of becoming 0.
        /// </summary>
        private int? _displayOrder;
        private int? _displayOrderLinkId;
        private int? _displayOrderLookupId;
        /// <summary>
        /// Hidden is a plain bool that is false when absent, while HiddenId is nullable; the two
        /// are set separately and nothing here keeps them consistent.
        /// </summary>
        private bool _hidden;
        private int? _hiddenId;

        [JsonProperty("Id")]
        public int Id
        {
            get => _id; 
            set
            {
                _id = value;
                OnPropertyChanged("Id");
            }
        }

        [JsonProperty("ParentId")]
        public int ParentId
        {
            get => _parentId; 
            set
            {
                _parentId = value;
                OnPropertyChanged("ParentId");
            }
        }

        [JsonProperty("Description")]
        public string Description
        {
            get => _description; 
            set
            {
                _description = value;
                OnPropertyChanged("Description");
            }
        }

        [JsonProperty("DisplayOrder")]
        public int? DisplayOrder
        {
            get => _displayOrder; 
            set
            {
                _displayOrder = value;
                OnPropertyChanged("DisplayOrder");
            }
        }

        [JsonProperty("DisplayOrderLinkId")]
        public int? DisplayOrderLinkId
        {
            get => _displayOrderLinkId; 
            set
            {
                _displayOrderLinkId = value;
                OnPropertyChanged("DisplayOrderLinkId");
            }
        }

        [JsonProperty("DisplayOrderLookupId")]
        public int? DisplayOrderLookupId
        {
            get => _displayOrderLookupId; 
            set
            {
                _displayOrderLookupId = value;
                OnPropertyChanged("DisplayOrderLookupId");
            }
        }

        [JsonProperty("Hidden")]
        public bool Hidden
        {
            get => _hidden; 
            set
            {
                _hidden = value;
                OnPropertyChanged("Hidden");
            }
        }

        [JsonProperty("HiddenId")]
        public int? HiddenId
        {
            get => _hiddenId; 
            set
            {
                _hiddenId = value;
                OnPropertyChanged("HiddenId");
            }
        }
    }
}
