/*
 * Carries one notification preference entry from the activity centre API: its id, category, parent
 * category, description and the channels it can go through. Newtonsoft maps each JSON key to a
 * property, and each setter stores the value and then raises a property-changed notification so
 * bound views refresh; the channels list is the exception and raises nothing.
 */
using System.Collections.Generic;

using Bravatec.Core.Models.Api;

using Newtonsoft.Json;

namespace Bravatec.Core.Models.Api.ActivityCentre
{
    public class Notification : NotifyChangedProperty, Interfaces.Api.IItem
    {
        private string _preferenceName;
        /// <summary>
        /// The preference name of the notification
        /// </summary>
        [JsonProperty("preferenceName")]
        public string PreferenceName
        {
            get { return _preferenceName; }
            set 
            {
                _preferenceName = value;
                // The notified name is a string literal, so renaming the property without it
                // leaves listeners watching a name that is never raised.
                OnPropertyChanged("PreferenceName");
            }
        }

        /// <summary>
        /// Nullable, so an id missing from the JSON stays null rather than reading as 0.
        /// </summary>
        private long? _id;
        /// <summary>
        /// A unique integer representation of a notification
        /// </summary>
        [JsonProperty("id")]
        public long? Id
        {
            get { return _id; }
            set 
            {
                _id = value;
                OnPropertyChanged("Id");
            }
        }

        private string _category;
        /// <summary>
        /// The category of the notification
        /// </summary>
        [JsonProperty("category")]
        public string Category
        {
            get { return _category; }
            set 
            {
                _category = value;
                OnPropertyChanged("Category");
            }
        }

        private string _categoryDescription;
        /// <summary>
        /// The description of the Category
        /// </summary>
        [JsonProperty("categorydescription", NullValueHandling = NullValueHandling.Ignore)]
        public string CategoryDescription
        {
            get { return _categoryDescription; }
            set 
            {
                _categoryDescription = value;
                OnPropertyChanged("CategoryDescription");
            }
        }

        /// <summary>
        /// Non-nullable, so when the key is absent the value stays 0 and no change notification is
        /// raised.
        /// </summary>
        private long _categoryid;
        /// <summary>
        /// The id of the Category
        /// </summary>
        [JsonProperty("categoryid")]
        public long CategoryId
        {
            get { return _categoryid; }
            set 
            {
                _categoryid = value;
                OnPropertyChanged("CategoryId");
            }
        }

        /// <summary>
        /// A long is never null, so serialisation always writes this key; on reading, a JSON null
        /// is skipped and the field keeps 0.
        /// </summary>
        private long _parent_categoryId;
        /// <summary>
        /// The id of the Parent Category
        /// </summary>
        [JsonProperty("parent_categoryid", NullValueHandling = NullValueHandling.Ignore)]
        public long Parent_CategoryId
        {
            get { return _parent_categoryId; }
            set
            {
                _parent_categoryId = value;
                OnPropertyChanged("Parent_CategoryId");
            }
        }

        private string _parent_categoryname;
        /// <summary>
        /// The description of the Parent Category
        /// </summary>
        [JsonProperty("parent_categoryname", NullValueHandling = NullValueHandling.Ignore)]
        public string Parent_CategoryName
        {
            get { return _parent_categoryname; }
            set 
            {
                _parent_categoryname = value;
                OnPropertyChanged("Parent_CategoryName");
            }
        }

        private string _description;
        /// <summary>
        /// The textual description of the notification
        /// </summary>
        [JsonProperty("description", NullValueHandling = NullValueHandling.Ignore)]
        public string Description
        {
            get { return _description; }
            set 
            {
                _description = value;
                OnPropertyChanged("Description");
            }
        }

        /// <summary>
        /// Plain auto-property: adding, removing or replacing channels raises no change
        /// notification. It starts as an empty list, so it is non-null until something assigns
        /// null, and with no JsonProperty attribute it is matched to the JSON key by its own name.
        /// </summary>
        public List<NotificationChannel> channels { get; set; } = new List<NotificationChannel>();
    }
}
