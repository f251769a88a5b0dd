/*
 * Shows one level of a video playlist hierarchy as a tappable list and moves deeper on tap. The
 * constructor builds the list view from DataManager options and queues DrawPlaylists on the main
 * thread. DrawPlaylists orders the given playlists, wraps each in a PlaylistListViewItem and sets
 * them as the item source. A tap goes through LoadPlaylist. A playlist with children in
 * DataManager.l_Playlists opens another VideosPlaylist for those children. Otherwise its items are
 * fetched from the API and shown on a VideosPlaylistItems page.
 */
using System.Collections.Generic;
using System.Linq;

using Xamarin.Forms;

using Bravatec.Xamarin.Forms.Menu;

namespace Bravatec.Xamarin.Shell
{
    public class VideosPlaylist : MenuContainerPage
    {
        DataManager DataManager;
        Bravatec.Core.Models.Api.Media.Playlist playlist;
        ListView lv_Playlists;
        Bravatec.Xamarin.Forms.DataAccess DataAccess;

        /// <summary>
        /// Playlists shown on this page; DataManager.l_Playlists, not this list, is searched when
        /// looking for children.
        /// </summary>
        List<Bravatec.Core.Models.Api.Media.Playlist> Playlists;

        public VideosPlaylist(DataManager dataManager, Bravatec.Core.Models.Api.Media.Playlist playlist, List<Bravatec.Core.Models.Api.Media.Playlist> playlists) : base(false)
        {
            DataManager = dataManager;
            this.playlist = playlist;
            Playlists = playlists;
            DataAccess = new Bravatec.Xamarin.Forms.DataAccess();

            Title = playlist.Title;

            #region Page Background

            if (DataManager.Options.BackgroundImage != null)
                BackgroundImageSource = DataManager.Options.BackgroundImage;

            #endregion Page Background


            NavigationPage.SetHasBackButton(this, DataManager.Options.ShowNavbarButtons);
            NavigationPage.SetHasNavigationBar(this, DataManager.Options.ShowNavBarMenu);

            lv_Playlists = new ListView(ListViewCachingStrategy.RetainElement)
            {
                IsVisible = true,
                RowHeight = 40,
                BackgroundColor = DataManager.Options.PageBackground,
                SeparatorVisibility = SeparatorVisibility.None,
                AutomationId = "vid_PlaylistItemsList",
            };

            AutomationProperties.SetIsInAccessibleTree(lv_Playlists, false);
            if (Device.RuntimePlatform == Device.Android)
            {
                lv_Playlists.RowHeight = 55;
            }

            lv_Playlists.ItemTemplate = new DataTemplate(typeof(Bravatec.Xamarin.Forms.ListViewRowWithIconNoDesc));
            lv_Playlists.ItemTapped += PlaylistItemClicked;
            Content = lv_Playlists;

            // Queued onto the main thread, where the rows are built and ItemsSource is assigned.
            Device.BeginInvokeOnMainThread(DrawPlaylists);
        }

        void DrawPlaylists()
        {
            List<Bravatec.Core.Models.Api.Media.Playlist> l_OrderedPlaylist = new List<Bravatec.Core.Models.Api.Media.Playlist>();
            // Playlists with a DisplayOrder come first in that order, then the rest by title; e.g.
            // orders 2, none "B", 1, none "A" give 1, 2, "A", "B".
            foreach (Bravatec.Core.Models.Api.Media.Playlist playlist in Playlists.Where(c => c.DisplayOrder.HasValue).OrderBy(a => a.DisplayOrder.Value))
            {
                l_OrderedPlaylist.Add(playlist);
            }
            foreach (Bravatec.Core.Models.Api.Media.Playlist playlist in Playlists.Where(c => c.DisplayOrder.HasValue == false).OrderBy(b => b.Title))
            {
                l_OrderedPlaylist.Add(playlist);
            }


            List<PlaylistListViewItem> temp_List = new List<PlaylistListViewItem>();
            foreach (Bravatec.Core.Models.Api.Media.Playlist pl in l_OrderedPlaylist)
            {
                // Only Title and Id are copied from the source playlist, so the item later handed
                // to LoadPlaylist carries just those two values.
                PlaylistListViewItem pLVI = new PlaylistListViewItem()
                {
                    BackgroundColour = Color.White,
                    Title = pl.Title,
                    Id = pl.Id,
                    TextColour = DataManager.Options.DarkText,
                    TextFont = DataManager.Options.TextFamily,
                    TextSize = DataManager.Options.PrimaryTextSize,
                };

                // Only this branding name gets a divider colour; other brandings leave
                // DividerColour unset.
                if (DataManager.Options.BrandingName == "Loungers")
                {
                    pLVI.DividerColour = DataManager.Options.DarkGrey;
                }

                // The row icon is the thumbnail of the video resource whose ResourceId matches
                // ThumbnailResourceId; with no match IconUrl stays null.
                Bravatec.Core.Models.Sql.Tables.Resources resource = DataManager.l_VideoItems.FirstOrDefault(f => f.ResourceId == pl.ThumbnailResourceId);
                if (resource != null)
                {
                    pLVI.IconUrl = resource.ThumbnailUrl;
                }
                temp_List.Add(pLVI);
            }

            lv_Playlists.ItemsSource = temp_List;
        }

        void PlaylistItemClicked(object sender, ItemTappedEventArgs e)
        {
            // The tapped item is a PlaylistListViewItem, which derives from Playlist, so this cast
            // yields it.
            var item = e.Item as Bravatec.Core.Models.Api.Media.Playlist;
            ((ListView)sender).SelectedItem = null;
            // SelectedItem is cleared just above so the tapped row does not stay highlighted.
            LoadPlaylist(item);
        }

        /// <summary>
        /// True when any entry in playlists has this playlist as its parent; a null playlist, null
        /// list or empty list gives false.
        /// </summary>
        bool HasPlaylistGotChildren(Bravatec.Core.Models.Api.Media.Playlist playlist, List<Bravatec.Core.Models.Api.Media.Playlist> playlists)
        {
            if (playlist == null || playlists == null || playlists.Count == 0)
            {
                return false;
            }

            return playlists.Any(p => p.Parent_Id == playlist.Id);
        }

        async void LoadPlaylist(Bravatec.Core.Models.Api.Media.Playlist Playlist)
        {
            // The list passed in is already filtered to this playlist's children, so the check
            // amounts to whether DataManager.l_Playlists holds any child.
            if (HasPlaylistGotChildren(Playlist, DataManager.l_Playlists.Where(p => p.Parent_Id == Playlist.Id).ToList()))
            {
                Navigation.PushAsync(new VideosPlaylist(DataManager, Playlist, DataManager.l_Playlists.Where(p => p.Parent_Id == Playlist.Id).ToList()));
            }
            else
            {
                DataManager.RecordActivity(34, "Videos - Playlist Selected - PlaylistId:" + Playlist.Id.ToString());

                (bool l_ItemExists, List<Bravatec.Xamarin.Forms.GetPlaylistItemsResult> l_Items) = await DataManager.api.CallApiAsync<List<Bravatec.Xamarin.Forms.GetPlaylistItemsResult>>(string.Format("/v1/bookshelf/PlaylistItems?PlaylistId={0}", Playlist.Id));
                // When the call reports no items, nothing is shown and no navigation happens.
                if (l_ItemExists)
                {
                    // Navigation is marshalled back to the main thread because this code runs
                    // after an await.
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        Navigation.PushAsync(new VideosPlaylistItems(DataManager, Playlist.Title, l_Items));
                    });
                }
            }
        }
    }
}
