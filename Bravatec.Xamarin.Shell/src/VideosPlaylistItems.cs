/*
 * Lists a playlist's items by their description. Tapping one records the activity, asks the API
 * for a storage url of the item's file, and plays the first url returned.
 */
using System.Collections.Generic;
using System.Linq;
using Bravatec.Xamarin.Forms;
using Bravatec.Xamarin.Forms.Menu;
using Xamarin.Forms;

namespace Bravatec.Xamarin.Shell
{
    /// <summary>
    /// The videos of a playlist; a tapped video is fetched from storage and played.
    /// </summary>
    public class VideosPlaylistItems : MenuContainerPage
    {
        readonly DataManager DataManager;

        public VideosPlaylistItems(DataManager dataManager, string title, List<GetPlaylistItemsResult> items) : base(false)
        {
            DataManager = dataManager;
            Title = title;
            BackgroundColor = dataManager.Options.PageBackground;

            var lv_Items = new ListView { ItemsSource = items };
            lv_Items.ItemTemplate = new DataTemplate(() =>
            {
                var cell = new TextCell();
                cell.SetBinding(TextCell.TextProperty, "Description");
                return cell;
            });
            lv_Items.ItemTapped += async (sender, e) =>
            {
                // Clearing the selection removes the row highlight after each tap.
                lv_Items.SelectedItem = null;
                var item = (GetPlaylistItemsResult)e.Item;
                DataManager.RecordActivity(34, "Videos - Playlist Item Selected - ResourceId:" + item.ResourceId);
                // The file name joins ResourceId and FileName with an underscore: for example, 12
                // and intro.mp4 give 12_intro.mp4 in the resources container.
                var (ok, urls) = await DataManager.api.CallApiAsync<Dictionary<string, string>>($"/v1/news/AzureUrl?ContainerName=resources&Filename={item.ResourceId}_{item.FileName}");
                // A failed call or an empty answer does nothing, and no message is shown.
                if (ok && urls.Count > 0)
                {
                    DataManager.PlayVideo(item.Description, urls.First().Value, item.ResourceId, 0);
                }
            };
            Content = lv_Items;
        }
    }
}
