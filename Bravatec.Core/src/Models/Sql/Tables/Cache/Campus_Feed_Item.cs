/*
 * Holds tally counters and a popular-times string for one feed item. Newtonsoft.Json maps each
 * member to and from its snake_case key. Every setter stores the new value and then calls the
 * inherited OnPropertyChanged with the property's name. The call happens on each assignment, even
 * when the value has not changed.
 */
using Newtonsoft.Json;

namespace Bravatec.Core.Models.Sql.Tables.Cache
{
    public class Campus_Feed_Item : NotifyChangedProperty
    {
        #region "Tally summary"
        /// <summary>
        /// Nullable, so a JSON null or a missing feed_item_id key leaves it null rather than zero.
        /// </summary>
        private long? _feed_item_id;
        /// <summary>
        /// Foreign Key
        /// </summary>
        [JsonProperty("feed_item_id")]
        public long? Feed_Item_Id
        {
            get => _feed_item_id;
            set
            {
                _feed_item_id = value;
                OnPropertyChanged(nameof(Feed_Item_Id));
            }
        }

        /// <summary>
        /// Starts at zero, so a payload without total_views (or total_likes below) reads as no
        /// views or likes.
        /// </summary>
        private int _total_views = 0;
        [JsonProperty("total_views")]
        public int Total_Views
        {
            get => _total_views;
            set
            {
                _total_views = value;
                OnPropertyChanged(nameof(Total_Views));
            }
        }

        private int _total_likes = 0;
        [JsonProperty("total_likes")]
        public int Total_Likes
        {
            get => _total_likes;
            set
            {
                _total_likes = value;
                OnPropertyChanged(nameof(Total_Likes));
            }
        }
        #endregion

        /// <summary>
        /// Kept as raw text; nothing in this class parses or checks its contents.
        /// </summary>
        private string _populartimes;
        [JsonProperty("populartimes")]
        public string PopularTimes
        {
            get => _populartimes;
            set
            {
                _populartimes = value;
                OnPropertyChanged(nameof(PopularTimes));
            }
        }
    }
}
