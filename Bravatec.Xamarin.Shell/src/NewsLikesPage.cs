/*
 * Shows the list of users who liked one news item and lets the current user add a like. The
 * constructor waits for the like list from the API, then queues DrawPage on the main thread, which
 * builds one row per like, newest first, plus a like button only when the current user is not
 * already in that list. Clicking the button adds a row for the current user, posts the like, and
 * on success AddNewsLikeCompleted pushes the new count and liked flag back to the parent news list
 * and the item. All rows share one tap recognizer whose handler opens the tapped liker's profile,
 * with b_Tapped blocking repeat taps for a second.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Bravatec.Xamarin.Forms;
using Bravatec.Xamarin.Forms.Menu;
using Bravatec.Xamarin.Shell.Controls;
using Xamarin.Forms;

namespace Bravatec.Xamarin.Shell
{
    public class NewsLikesPage : MenuContainerPage
    {
        private DataManager DataManager;
        /// <summary>
        /// Starts empty and is replaced by the fetched list, whose Count is also the base for the
        /// new like total.
        /// </summary>
        private List<NewsLikes_View> l_NewsLikes = new List<NewsLikes_View>();
        private DrawNews n_NewsParentPage;
        private NewsWithReadFlag n_NewsItem;
        /// <summary>
        /// One recognizer is shared by every row's tap target, so Tap_Tapped tells rows apart by
        /// the sender's ClassId.
        /// </summary>
        TapGestureRecognizer tap = new TapGestureRecognizer();
        private Button btn_Like;
        private BoxView bv_Spacer;
        /// <summary>
        /// Set while a profile navigation is in progress so fast repeated taps push only one
        /// profile page.
        /// </summary>
        private bool b_Tapped;

        public NewsLikesPage(DataManager dataManager, DrawNews NewsParentPage, NewsWithReadFlag NewsItem) : base(false)
        {
            DataManager = dataManager;
            n_NewsParentPage = NewsParentPage;
            n_NewsItem = NewsItem;
            NavigationPage.SetHasBackButton(this, DataManager.Options.ShowNavbarButtons);
            NavigationPage.SetHasNavigationBar(this, DataManager.Options.ShowNavBarMenu);
            if (DataManager.Options.BackgroundImage != null)
            {
                this.BackgroundImageSource = DataManager.Options.BackgroundImage;
            }
            BackgroundColor = DataManager.Options.PageBackground;
            Title = "Likes";

            // Blocks the constructor until the call returns; Item1 is the success flag and Item2
            // the list, and on failure DrawPage is not queued.
            var result = Task.Run(async () => await dataManager.api.CallApiAsync<List<NewsLikes_View>>($"/v1/news/Likes?NewsId={NewsItem.NewsId}")).Result;
            var success = result.Item1;
            var response = result.Item2;
            if (success)
            {
                l_NewsLikes = response;
                // Queued to the main thread because DrawPage creates and assigns views.
                Device.BeginInvokeOnMainThread(DrawPage);
            }
            tap.Tapped += Tap_Tapped;
        }

        /// <summary>
        /// Completion callback for an IAsyncResult-based load; any exception from reading the list
        /// goes to the shared fault handler instead of being thrown.
        /// </summary>
        private void GetNewsItemLikesCompleted(IAsyncResult result)
        {
            try
            {
                l_NewsLikes = DataManager.DataAccess.GetList<NewsLikes_View>(result);
                Device.BeginInvokeOnMainThread(DrawPage);

            }
            catch (Exception ex)
            {
                DataManager.GenericFaultHandling(ex);
            }
        }

        /// <summary>
        /// Rebuilds Content from scratch using l_NewsLikes and the current options, so it can be
        /// called again after the list changes.
        /// </summary>
        private void DrawPage()
        {
            Grid topGrid = new Grid() { BackgroundColor = DataManager.Options.PageBackground };
            StackLayout stackPage = new StackLayout() { Padding = 5, Spacing = 5 };
            // If user hasn't liked the post yet then allow the user to like it!
            if (l_NewsLikes.Count(c => c.MultiUserId == DataManager.MultiUser.MultiUserId) == 0)
            {
                btn_Like = new BackgroundButton()
                {
                    Text = "I like this post",
                    FontFamily = DataManager.Options.TextFamily,
                    FontSize = DataManager.Options.SecondaryTextSize,
                    BackgroundColor = DataManager.Options.ButtonBackground,
                    TextColor = DataManager.Options.ButtonText,
                    CornerRadius = Convert.ToInt32(DataManager.Options.MainButtonBorders),
                    AutomationId = "nws_Likes_LikeBtn"
                };
                // The handler reads bv_Spacer, which is assigned just below, before any click can
                // happen.
                btn_Like.Clicked += (sender, e) =>
                {
                    DataManager.RecordActivity(EventHub.ButtonClickId, $"News - Likes Page - Like Button");
                    // Hiding both keeps them as children of stackPage, which the Insert index
                    // below depends on.
                    btn_Like.IsVisible = false;
                    bv_Spacer.IsVisible = false;
                    Grid newRow = new Grid()
                    {
                        Padding = 8,
                        BackgroundColor = Color.White
                    };
                    newRow.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
                    newRow.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
                    newRow.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Auto) });

                    Label lbl_Name = new Label
                    {
                        HorizontalOptions = LayoutOptions.Start,
                        Text = DataManager.MultiUser.Firstname + " " + DataManager.MultiUser.Surname,
                        TextColor = DataManager.Options.DarkText,
                        FontSize = DataManager.Options.PrimaryTextSize,
                        FontFamily = DataManager.Options.TextFamily,
                        LineBreakMode = LineBreakMode.TailTruncation
                    };
                    Label lbl_Date = new Label
                    {
                        HorizontalOptions = LayoutOptions.End,
                        Text = DateTime.Now.ToString("dd/MM/yyyy"),
                        TextColor = DataManager.Options.DarkText,
                        FontSize = DataManager.Options.PrimaryTextSize,
                        FontFamily = DataManager.Options.TextFamily,
                    };

                    newRow.Children.Add(lbl_Name, 0, 0);
                    newRow.Children.Add(lbl_Date, 1, 0);
                    // Button and spacer hold indexes 0 and 1, so index 2 puts the new row above
                    // all existing likes; for example [button, spacer, like1, like2] becomes
                    // [button, spacer, me, like1, like2].
                    stackPage.Children.Insert(2, newRow);


                    // Blocks the UI thread until the POST answers; only the success flag is used.
                    var result = Task.Run(async () => await this.DataManager.api.CallApiAsync<bool>($"/v1/news/Like?NewsId={n_NewsItem.NewsId}&MultiuserId={DataManager.MultiUser.MultiUserId}", RequestMethod.POST)).Result;
                    var success = result.Item1;
                    if (success)
                    {
                        AddNewsLikeCompleted();
                    }
                };
                stackPage.Children.Add(btn_Like);
                bv_Spacer = new BoxView
                {
                    HeightRequest = 5,
                    BackgroundColor = DataManager.Options.Transparent
                };
                stackPage.Children.Add(bv_Spacer);
            }
            // Newest like first, matching the position the new like row is inserted at.
            foreach (var item in l_NewsLikes.OrderByDescending(o => o.LikeDate))
            {
                // ClassId carries the liker's id; the BoxView below repeats it because it is the
                // tap sender.
                Grid newRow = new Grid()
                {
                    ClassId = item.MultiUserId.ToString(),
                    Padding = 8,
                    BackgroundColor = Color.White
                };
                // A fixed 20-unit first row holds name and date; the star row after it takes any
                // remaining height.
                newRow.RowDefinitions.Add(new RowDefinition { Height = new GridLength(20, GridUnitType.Absolute) });
                newRow.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
                newRow.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Auto) });
                newRow.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });

                // Added before the labels so it sits underneath them in cell 0,0 as the tap
                // target.
                BoxView clickable = new BoxView()
                {
                    ClassId = item.MultiUserId.ToString(),
                    BackgroundColor = Color.Transparent,
                    HeightRequest = 25
                };

                newRow.Children.Add(clickable);

                Label lbl_Name = new Label
                {
                    HorizontalOptions = LayoutOptions.Start,
                    Text = item.Liker,
                    TextColor = DataManager.Options.DarkText,
                    FontSize = DataManager.Options.PrimaryTextSize,
                    FontFamily = DataManager.Options.TextFamily,
                    LineBreakMode = LineBreakMode.TailTruncation
                };
                Label lbl_Date = new Label
                {
                    HorizontalOptions = LayoutOptions.End,
                    Text = item.LikeDate.ToString("dd/MM/yyyy"),
                    TextColor = DataManager.Options.DarkText,
                    FontSize = DataManager.Options.PrimaryTextSize,
                    FontFamily = DataManager.Options.TextFamily,
                };

                newRow.Children.Add(lbl_Name, 0, 0);
                newRow.Children.Add(lbl_Date, 1, 0);
                stackPage.Children.Add(newRow);

                // Divider lines between rows are drawn only for this branding name.
                if(DataManager.Options.BrandingName == "Loungers")
                {
                    stackPage.Children.Add(new BoxView
                    {
                        BackgroundColor = DataManager.Options.DarkGrey,
                        HeightRequest = 1,
                        VerticalOptions = LayoutOptions.End,
                        HorizontalOptions = LayoutOptions.FillAndExpand
                    });
                }

                clickable.GestureRecognizers.Add(tap);
            }
            var sv = new ScrollView
            {
                Content = stackPage
            };
            topGrid.Children.Add(sv);

            // With a page image, the image and the now transparent topGrid are layered in one grid
            // so the image shows behind the list.
            if (DataManager.Options.PageBackgroundImageSource != null)
            {
                var pageGrid = new Grid(); 
                pageGrid.Children.Add(new Image()
                {
                    Source = DataManager.Options.PageBackgroundImageSource,
                    Aspect = Aspect.AspectFill
                });
                pageGrid.Children.Add(topGrid);
                topGrid.BackgroundColor = Color.Transparent;
                this.Content = pageGrid;
            }
            else
                this.Content = topGrid;
        }

        /// <summary>
        /// The new total is l_NewsLikes.Count + 1 because the list was loaded before the like and
        /// the button only appears when the user is not in it; 4 fetched likes give 5.
        /// </summary>
        private void AddNewsLikeCompleted()
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                if (n_NewsParentPage != null)
                {
                    // Single throws unless exactly one entry in the parent's list has this NewsId.
                    n_NewsParentPage.l_News.Single(s => s.NewsId == n_NewsItem.NewsId).NoOfLikes = l_NewsLikes.Count + 1;
                    n_NewsParentPage.l_News.Single(s => s.NewsId == n_NewsItem.NewsId).HasLiked = 1;
                    // Redraws the parent list so the new count and liked flag are visible on
                    // return.
                    n_NewsParentPage.DrawNewsList();
                }

                // A NewsListViewItem keeps its own Likes and HasLiked, so they are updated too.
                if (n_NewsItem is NewsListViewItem)
                {
                    NewsListViewItem nPageNews = (NewsListViewItem)n_NewsItem;
                    nPageNews.HasLiked = 1;
                    nPageNews.Likes = ((l_NewsLikes.Count + 1));
                }
            });
        }

        private void Tap_Tapped(object sender, EventArgs e)
        {
            var box = (BoxView)sender;
            if (!b_Tapped)
            {

                // When personal profiles are hidden, taps are ignored and the flag is not set.
                if (!DataManager.HidePersonalProfile)
                {
                    {
                        b_Tapped = true;
                        var userId = 0;
                        // A failed parse leaves userId at 0, so a bad or empty ClassId skips
                        // navigation but still arms the one-second block.
                        int.TryParse(box.ClassId, out userId);
                        if (userId > 0)
                        {
                            Navigation.PushAsync(new UserProfile(DataManager, userId, this));
                        }
                        // Returning false makes the timer fire once, clearing the flag after one
                        // second.
                        Device.StartTimer(TimeSpan.FromSeconds(1), () =>
                        {
                            b_Tapped = false;
                            return false;
                        });
                    }
                }
            }
        }
    }
}
