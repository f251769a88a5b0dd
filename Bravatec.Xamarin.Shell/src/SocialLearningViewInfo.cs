/*
 * Lists the users who reacted to an upload, fetched from the UserUploadLikes endpoint. The
 * constructor starts the fetch and shows a spinner; results gather in _postInfo, and for
 * ReactionType.Both a second request with Dislike=1 is merged in before drawing. Draw builds row
 * items on the main thread, puts a list in place of the spinner and then looks up each profile
 * picture, and the list gets its items only after every lookup has returned. Selecting a row can
 * open that user's profile, depending on options.
 */
using Bravatec.Xamarin.Forms;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Bravatec.Xamarin.Shell
{
    public class SocialLearningViewInfo : Forms.Menu.MenuContainerPage
    {
        DataManager _dataManager;
        UserUploads _upload;

        /// <summary>
        /// Dislike flag for the Both case: 0 while likes load, raised to 1 for the second request,
        /// and set back to 0 after drawing.
        /// </summary>
        int _dislikesOnly;

        List<UserUploadReactionInfo> _postInfo;
        ReactionType _reactionType;

        Grid _mainGrid;
        public SocialLearningViewInfo(DataManager dataManager, UserUploads upload, ReactionType reactionType = ReactionType.Both) : base(false)
        {
            _dataManager = dataManager;
            Title = "Reactions";
            _upload = upload;
            _reactionType = reactionType;

            if (_dataManager.Options.BackgroundImage != null)
            {
                BackgroundImageSource = _dataManager.Options.BackgroundImage;
            }

            BackgroundColor = _dataManager.Options.PageBackground;

            // For Both the assignment resets _dislikesOnly and yields 0, so likes come first; any
            // other value sends the enum's integer as the Dislike parameter.
            int dType = reactionType == ReactionType.Both ? _dislikesOnly = 0 : (int)reactionType;

            // GetInfo is async void and not awaited, so the spinner is built while the request
            // runs.
            GetInfo(dType);

            _mainGrid = new Grid
            {
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) },
                },
                RowDefinitions =
                {
                    new RowDefinition {  Height = new GridLength(1, GridUnitType.Star) },
                }
            };

            _mainGrid.Children.Add(new ActivityIndicator
            {
                IsEnabled = true,
                IsRunning = true,
                IsVisible = true,
                HeightRequest = 40,
                WidthRequest = 40,
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Center,
                Color = _dataManager.Options.ActivityIndicatorColor
            }, 0, 0);

            Content = _mainGrid;
        }

        async void GetInfo(int d_Dislike)
        {
            try
            {
                var (success, info) = await _dataManager.api.CallApiAsync<List<UserUploadReactionInfo>>($"/v1/misc/UserUploadLikes?UploadId={_upload.Id}&Dislike={d_Dislike}");
                // When the call reports failure nothing else happens and the spinner stays.
                if (success)
                {
                    GetInfoCompleted(info);
                }
            }
            catch (Exception)
            {
                _dataManager.APIFaultMessage("Misc/UserUploadLikes");
            }
        }

        void GetInfoCompleted(List<UserUploadReactionInfo> data)
        {
            try
            {
                if (_postInfo == null)
                {
                    _postInfo = new List<UserUploadReactionInfo>();
                }
                // Results accumulate, so for Both the likes come first in the list, followed by
                // the dislikes.
                _postInfo.AddRange(data);

                if (_reactionType != ReactionType.Both)
                {
                    Draw();
                    return;
                }

                // For Both this method runs twice: with _dislikesOnly 0 it fetches dislikes and
                // calls itself, and with _dislikesOnly 1 it draws.
                if (_dislikesOnly == 0)
                {
                    var (success, dislikesData) = Task.Run(async () =>
                     {
                         // The pre-increment sends Dislike=1 and leaves the field at 1, which
                         // sends the recursive call down the drawing branch.
                         return await _dataManager.api.CallApiAsync<List<UserUploadReactionInfo>>($"/v1/misc/UserUploadLikes?UploadId={_upload.Id}&Dislike={++_dislikesOnly}");
                     }).Result;
                    if (success)
                    {
                        GetInfoCompleted(dislikesData);
                    }
                }
                else
                {
                    Draw();
                    _dislikesOnly = 0;
                }

            }
            catch(Exception ex)
            {
                _dataManager.GenericFaultHandling(ex);
            }
        }

        ObservableCollection<SocialLearningListInfoViewItem> _listedInfo;

        ListView userList;
        void Draw()
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                // A new collection is built on each draw from everything in _postInfo.
                _listedInfo = new ObservableCollection<SocialLearningListInfoViewItem>();

                foreach (var info in _postInfo)
                {
                    _listedInfo.Add(new SocialLearningListInfoViewItem
                    {
                        Id = info.GUID,
                        TitleText = info.Firstname.Trim() + " " + info.Surname.Trim(),
                        TextColour = _dataManager.Options.DarkText,
                        TextFont = _dataManager.Options.TextFamily,
                        TextSize = _dataManager.Options.PrimaryTextSize,

                        BackgroundColour = Color.Transparent,

                        DividerColour = _dataManager.Options.DarkText,

                        IconUrl = ImageSource.FromResource("Bravatec.Xamarin.Shell.Images.PersonPlaceholder.png"),
                        ResourceId = info.Author_Profile_Pic_Id
                    });
                }

                // No ItemsSource is set here; LoadProfilePictures assigns it once all pictures
                // have been looked up.
                userList = new ListView(ListViewCachingStrategy.RetainElement)
                {
                    ItemTemplate = new DataTemplate(typeof(ListViewRowWithIconNoDesc)),
                    SeparatorVisibility = SeparatorVisibility.None
                };

                userList.ItemSelected += (object sender, SelectedItemChangedEventArgs e) =>
                {
                    if (_dataManager.Options.OpenUserProfileOnSocialLearningReactions && (e.SelectedItem != null))
                    {
                        // The selected row is matched back to its reaction by GUID to get the user
                        // id for the profile page.
                        var u = _postInfo.FirstOrDefault(r => r.GUID == ((SocialLearningListInfoViewItem)e.SelectedItem).Id);
                        if(u != null)
                        {
                            Navigation.PushAsync(new UserProfile(_dataManager, new int?(u.MultiUserId), false));
                            userList.SelectedItem = null;
                            return;
                        }
                    }
                    // Clearing the selection on every path lets the same row be tapped again.
                    userList.SelectedItem = null;
                    return;
                };

                // Index 0 is the spinner added in the constructor, and the list takes its place in
                // the single grid cell.
                _mainGrid.Children.RemoveAt(0);

                _mainGrid.Children.Add(userList);

                LoadProfilePictures();
            });
        }


        async void LoadProfilePictures()
        {
            // Lookups run one at a time, each blocking on .Result, so the wait grows with the
            // number of rows.
            foreach (SocialLearningListInfoViewItem info in _listedInfo)
            {
                var data = Task.Run(async () =>
                {
                    return await _dataManager.api.CallApiAsync<Dictionary<string, string>>($"/v1/news/AzureUrl?ContainerName=userprofilepics&Filename={info.ResourceId}.jpg");
                }).Result;
                var (success, url) = data;
                // The first dictionary value is used as the URL; a failed or empty result leaves
                // the placeholder.
                var d = success && url.Count > 0 ? url.First().Value : "";

                if (!string.IsNullOrWhiteSpace(d))
                {
                    // Setting IconUrl raises PropertyChanged, replacing that row's placeholder
                    // picture.
                    info.IconUrl = ImageSource.FromUri(new Uri(d));
                }
            }

            Device.BeginInvokeOnMainThread(() =>
            {
                userList.ItemsSource = _listedInfo;
            });
        }
    }
}
