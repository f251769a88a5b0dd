/*
 * Lets the user share a discover feed item with other users, along with a short message. Typing
 * three or more characters in the picker starts a 200 ms delayed user search, and the top five
 * matches become suggestions. Choosing a suggestion checks that user's permission on the feed and,
 * if allowed, adds a removable tag Grid to fl_Feeds. These tag grids are the shared state: each
 * ClassId holds a user id, which serves both the duplicate check and the recipient list. Share
 * validates the tags and the message, posts one Share request and leaves the page on success.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Bravatec.Core.Models.Api.Campus.Widget;
using Bravatec.Xamarin.Forms;
using Bravatec.Xamarin.Shell.Classes;
using Newtonsoft.Json.Linq;
using Xamarin.Forms;

namespace Bravatec.Xamarin.Shell
{
    public class DiscoverShareItem : ContentPage
    {
        DataManager dataManager;

        /// <summary>
        /// Holds one tag Grid per chosen recipient, and every method reads its children as Grid.
        /// The constructor replaces this instance with the one placed in the layout.
        /// </summary>
        global::Xamarin.Forms.FlexLayout fl_Feeds = new FlexLayout();

        /// <summary>
        /// The constructor replaces this instance with the configured picker that is actually
        /// shown.
        /// </summary>
        Bravatec.Xamarin.Forms.Controls.AutoCompletePicker acp_RecipientPicker = new Bravatec.Xamarin.Forms.Controls.AutoCompletePicker();

        /// <summary>
        /// Latest search text of three or more characters. A delayed search only runs if its query
        /// still equals this value.
        /// </summary>
        string s_SearchTerm = "";

        /// <summary>
        /// Both ids come from the constructor's nullable arguments through Value, so callers must
        /// pass non-null values or construction throws InvalidOperationException.
        /// </summary>
        long Item_Id;
        long Feed_Id;

        private Api api = new Api();

        Editor ed_Message = new Editor();

        /// <summary>
        /// True while a picked suggestion is being handled. Pending delayed searches then clear the
        /// suggestions instead of querying, and RecipientSelected resets the flag.
        /// </summary>
        bool SelectedRecipient = false;

        ActivityIndicator ai_Recipient;

        /// <summary>
        /// Shows the typed length over the editor's 50-character limit.
        /// </summary>
        Label charsLimit = new Label();

        public DiscoverShareItem(DataManager dm, long? FeedId, long? ItemId, string ItemTitle)
        {
            dataManager = dm;

            Item_Id = ItemId.Value;

            Feed_Id = FeedId.Value;

            NavigationPage.SetHasNavigationBar(this, true);
            // The back button is shown only on iOS.
            NavigationPage.SetHasBackButton(this, Device.RuntimePlatform == Device.iOS);

            Title = "Share '" + ItemTitle + "'";

            BackgroundColor = Color.White;

            // Six rows: picker (auto), 'Sharing with' label (50), recipient tags (auto), message
            // heading and counter (50), editor (takes the remaining space) and share button (80).
            Grid _Layout = new Grid();

            _Layout.RowDefinitions.Add(new RowDefinition
            {
                Height = new GridLength(1, GridUnitType.Auto)
            });

            _Layout.RowDefinitions.Add(new RowDefinition
            {
                Height = new GridLength(50, GridUnitType.Absolute)
            });

            _Layout.RowDefinitions.Add(new RowDefinition
            {
                Height = new GridLength(1, GridUnitType.Auto)
            });

            _Layout.RowDefinitions.Add(new RowDefinition
            {
                Height = new GridLength(50, GridUnitType.Absolute)
            });

            _Layout.RowDefinitions.Add(new RowDefinition
            {
                Height = new GridLength(1, GridUnitType.Star)
            });

            _Layout.RowDefinitions.Add(new RowDefinition
            {
                Height = new GridLength(80, GridUnitType.Absolute)
            });

            // Background for row 0. The picker and activity indicator are also added without a
            // position, so they share this cell.
            _Layout.Children.Add(new BoxView()
            {
                HorizontalOptions = LayoutOptions.Fill,
                VerticalOptions = LayoutOptions.Fill,
                Color = Color.FromHex("FBFBFB")
            });

            acp_RecipientPicker = new Bravatec.Xamarin.Forms.Controls.AutoCompletePicker
            {
                EntryPlaceHolder = "Start typing a name",
                AutomationId = "acc_ShareName"
            };

            _Layout.Children.Add(acp_RecipientPicker);

            acp_RecipientPicker.TextChanged += Acp_RecipientPicker_TextChanged;

            ai_Recipient = new ActivityIndicator
            {
                Color = dataManager.Options.ActivityIndicatorColor,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
                IsVisible = false,
                IsRunning = false
            };

            _Layout.Children.Add(ai_Recipient);

            // Rejects duplicates, asks the server whether the chosen user may see this feed, and
            // adds a tag only when the answer is yes. Every path except the duplicate one ends by
            // clearing the picker.
            acp_RecipientPicker.ItemSelected += async (sender, e) =>
            {
                // Disable select method
                SelectedRecipient = true;

                string Name = e.Text;

                // Strips the position and site suffixes that GetUsers appends, keeping the text
                // before the first '- ('. For example, 'Ann Lee - (Tutor) - (North)' becomes 'Ann
                // Lee ', trailing space included.
                if (Name.Contains("- ("))
                {
                    Name = Name.Substring(0, Name.IndexOf("- ("));
                }

                // A tag whose ClassId equals the picked id means this user is already listed.
                foreach (var item in fl_Feeds.Children.Cast<Grid>())
                {
                    if (item.ClassId == e.Id.ToString())
                    {
                        await DisplayAlert("Oops", "User already selected", "OK");
                        // The flag is reset here because this path returns without calling
                        // RecipientSelected.
                        SelectedRecipient = false;
                        return;
                    }
                }

                try
                {
                    // Item1 of the result is read as the permission answer. The call runs through
                    // Task.Run and is awaited, so the UI thread stays free.
                    var Available = await Task.Run(async () => await api.CallApiAsync<JValue>($"/v1/campus/discover/share/{Feed_Id}/permission?MultiUserId={e.Id}", RequestMethod.GET));

                    if (Available.Item1)
                    {
                        RecipientSelected(e.Id, e.Text);

                        fl_Feeds.Children.Add(DrawShareTag(Name, e.Id));
                    }
                    else
                    {
                        // A denied user gets no tag, but the picker is still cleared.
                        await DisplayAlert("Oops", Name + " does not have access to this item", "OK");

                        RecipientSelected(e.Id, e.Text);
                    }
                }
                catch (Exception ex)
                {
                    // Any failure of the permission call is reported the same way as a denial.
                    await DisplayAlert("Oops", Name + " does not have access to this item", "OK");

                    RecipientSelected(e.Id, e.Text);
                }
            };

            _Layout.Children.Add(new Label()
            {
                Text = "Sharing with",
                FontSize = dm.Options.SecondaryTextSize,
                TextColor = Color.Black,
                FontFamily = dm.Options.TextFamilyBold,
                HorizontalOptions = LayoutOptions.Start,
                VerticalTextAlignment = TextAlignment.Center,
                Margin = new Thickness(15, 0),

            }, 0, 1);

            // Tags wrap onto new lines as recipients are added, and this auto-height row grows
            // with them.
            _Layout.Children.Add(new StackLayout()
            {
                HorizontalOptions = LayoutOptions.Fill,
                VerticalOptions = LayoutOptions.Start,
                Margin = new Thickness(10, 0),
                Children = {
                        (fl_Feeds = new FlexLayout
                        {
                            HorizontalOptions = LayoutOptions.Fill,
                            Direction = FlexDirection.Row,
                            Wrap = FlexWrap.Wrap,
                            JustifyContent = FlexJustify.Start,
                            AlignItems = FlexAlignItems.Start,
                            AlignContent = FlexAlignContent.Start,
                        })
                    }
            }, 0, 2);

            // Grey background spanning column 0 and rows 3 and 4, behind the message heading, the
            // counter and the editor.
            _Layout.Children.Add(new BoxView()
            {
                HorizontalOptions = LayoutOptions.Fill,
                VerticalOptions = LayoutOptions.Fill,
                Color = Color.FromHex("FBFBFB")
            }, 0, 1, 3, 5);

            _Layout.Children.Add(new Label()
            {
                Text = "Your message",
                FontSize = dm.Options.SecondaryTextSize,
                TextColor = Color.Black,
                FontFamily = dm.Options.TextFamilyBold,
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.End,
                VerticalTextAlignment = TextAlignment.Center,
                Margin = new Thickness(15, 0),
            }, 0, 3);

            // The counter shares row 3 with the heading and sits at its right end.
            charsLimit = new Label()
            {
                Text = "0/50",
                FontSize = dm.Options.SecondaryTextSize,
                TextColor = Color.Black,
                FontFamily = dm.Options.TextFamilyBold,
                HorizontalOptions = LayoutOptions.End,
                VerticalOptions = LayoutOptions.End,
                VerticalTextAlignment = TextAlignment.End,
                Margin = new Thickness(5, 0)
            };

            _Layout.Children.Add(charsLimit, 0, 3);

            // MaxLength caps input at 50 characters, matching the counter's denominator.
            ed_Message = new Editor()
            {
                Placeholder = "Tell them why you're sharing...",
                TextColor = dm.Options.DarkText,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                BackgroundColor = Color.White,
                MaxLength = 50,
                Margin = new Thickness(10, 35, 10, 10),
                HeightRequest = 150,
                VerticalOptions = LayoutOptions.Start
            };

            ed_Message.TextChanged += (sender, e) =>
            {
                // For example, typing 'Hello' shows '5/50'.
                charsLimit.Text = ed_Message.Text.Length + "/50";
            };

            _Layout.Children.Add(ed_Message, 0, 4);

            var btn = new Button
            {
                BackgroundColor = dm.Options.ButtonBackground,
                HeightRequest = 45,
                BorderColor = dm.Options.ButtonBackground,
                FontFamily = dm.Options.TextFamily,
                BorderWidth = 0,
                CornerRadius = 5,
                Text = "Share",
                TextColor = dm.Options.ButtonText,

                Margin = new Thickness(10),

                FontSize = dm.Options.SecondaryTextSize,
            };

            _Layout.Children.Add(btn, 0, 5);

            btn.Clicked += Btn_Share_Clicked;

            Content = _Layout;
        }

        /// <summary>
        /// Validates in order: at least one recipient tag, a non-empty message, and none of the
        /// listed punctuation characters. Each failure shows a warning and returns before the
        /// button is disabled.
        /// </summary>
        private async void Btn_Share_Clicked(object sender, EventArgs e)
        {
            var btn = sender as Button;

            if (fl_Feeds.Children.Count == 0)
            {
                await DisplayAlert("Warning", "Search for people to share this item with", "OK");

                return;
            }

            if (String.IsNullOrEmpty(ed_Message.Text))
            {
                await DisplayAlert("Warning", "Give a reason why you're sharing this item", "OK");

                return;
            }

            string s_Narrative = ed_Message.Text;

            foreach (char item in s_Narrative)
            {
                if (new char[] { ':', ';', '<', '>', '"', '\'', '*', '(', ')', '[', ']', '$', '=' }.Contains(item))
                {
                    await DisplayAlert("Warning", "Invalid character found in your message", "OK");

                    return;
                }
            }

            // Disabled while the request runs. Each failure path below enables it again, while
            // success leaves the page.
            btn.IsEnabled = false;

            try
            {
                List<long> RecipientIds = new List<long>();

                // Recipient ids are read back from each tag's ClassId, which DrawShareTag set from
                // the user id.
                foreach (var item in fl_Feeds.Children.Cast<Grid>())
                {
                    RecipientIds.Add(int.Parse(item.ClassId));
                }

                // One request carries the same item, feed and message for all recipients.
                var Input = new Share
                {
                    ItemId = Item_Id,
                    Narrative = ed_Message.Text,
                    ObjectTableId = 2,
                    ReasonId = 1,
                    ObjectIds = RecipientIds,
                    FeedId = Feed_Id
                };

                // Result waits synchronously for the POST, and Item1 is read as the success flag.
                var Success = Task.Run(async () => await api.CallApiAsync<JValue>(@"/v1/campus/discover/share", RequestMethod.POST, Input)).Result;

                if (Success.Item1)
                {
                    await DisplayAlert("Success", "Item has been shared", "OK");

                    await Navigation.PopAsync();
                }
                else
                {
                    btn.IsEnabled = true;

                    await DisplayAlert("Oops", "Something went wrong. Please try again", "OK");

                    return;
                }
            }
            catch (Exception ex)
            {
                btn.IsEnabled = true;

                await DisplayAlert("Oops", "Item already shared with this user", "OK");

                return;
            }
        }

        /// <summary>
        /// Builds a rounded tag for one recipient. ClassId carries the id so the duplicate check
        /// and the share request can recover it, and tapping anywhere on the tag removes it.
        /// </summary>
        Grid DrawShareTag(string Text, int Muid)
        {
            TapGestureRecognizer tap_Remove = new TapGestureRecognizer();

            tap_Remove.Tapped += RemoveUser_Tapped;

            // One 40-unit row. The name column sizes to its text, and a 25-unit column holds the
            // X.
            Grid grd_Back = new Grid
            {
                Margin = new Thickness(5,5),
                ClassId = Muid.ToString(),
                RowDefinitions = {
                    new RowDefinition {
                        Height = new GridLength(40, GridUnitType.Absolute)
                    }
                },
                ColumnDefinitions = {
                    new ColumnDefinition {
                        Width = new GridLength(1,GridUnitType.Auto)
                    },
                    new ColumnDefinition {
                        Width = new GridLength(25,GridUnitType.Absolute)
                    }
                }
            };

            // A corner radius of 20 is half the row height, which gives rounded ends. The BoxView
            // spans both columns, behind the name and the X.
            BoxView TagThumb = new BoxView()
            {
                Color = Color.FromHex("20083F"),
                CornerRadius = 20
            };

            TagThumb.AutomationId = "Discover Share User";

            grd_Back.Children.Add(TagThumb, 0, 2, 0, 1);

            grd_Back.Children.Add(new Label
            {
                Text = Text,
                MaxLines = 1,
                FontFamily = dataManager.Options.TextFamily,
                FontSize = dataManager.Options.SecondaryTextSize,
                TextColor = Color.White,
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalTextAlignment = TextAlignment.Center,
                Margin = new Thickness(15, 0),
                ClassId = Muid.ToString(),
                LineBreakMode = LineBreakMode.TailTruncation
            });

            grd_Back.Children.Add(new Label
            {
                Text = "X",
                MaxLines = 1,
                FontFamily = dataManager.Options.TextFamily,
                FontSize = dataManager.Options.SecondaryTextSize,
                TextColor = Color.White,
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalTextAlignment = TextAlignment.Start,
                Margin = new Thickness(0, 0),
            }, 1, 0);

            grd_Back.GestureRecognizers.Add(tap_Remove);

            return grd_Back;
        }

        /// <summary>
        /// The recognizer is attached to the tag Grid, so sender is the tag itself. Removing it
        /// drops that user from the recipients that Share reads.
        /// </summary>
        protected void RemoveUser_Tapped(object sender, EventArgs e)
        {
            var item = sender as Grid;
            fl_Feeds.Children.Remove(item);
        }

        private void Acp_RecipientPicker_TextChanged(object sender, Bravatec.Xamarin.Forms.Controls.AutoCompleteTextChangedEventArgs e)
        {
            // Only text of three or more characters starts a search. Shorter text leaves the
            // current suggestions as they are.
            if (e.NewTextValue.Length > 2)
            {
                s_SearchTerm = e.NewTextValue;

                GetUsers(e.NewTextValue);
            }
        }

        /// <summary>
        /// Runs on the main thread because it touches the control. It detaches the text handler
        /// while clearing the picker, so the clear does not start a search, then resets
        /// SelectedRecipient and reattaches the handler.
        /// </summary>
        private void RecipientSelected(int id, string text)
        {
            Device.BeginInvokeOnMainThread(async () =>
            {
                acp_RecipientPicker.TextChanged -= Acp_RecipientPicker_TextChanged;

                acp_RecipientPicker.Clear();

                SelectedRecipient = false;

                acp_RecipientPicker.TextChanged += Acp_RecipientPicker_TextChanged;
            });
        }

        /// <summary>
        /// Each call waits 200 ms, then queries only if no newer term has arrived and no pick is
        /// being handled. For example, typing 'ann' then 'anna' quickly: the 'ann' timer finds
        /// s_SearchTerm is 'anna' and clears the suggestions, while the 'anna' timer runs the
        /// query.
        /// </summary>
        private async void GetUsers(string query)
        {
            Device.StartTimer(TimeSpan.FromMilliseconds(200), () =>
            {
                Device.BeginInvokeOnMainThread(async () =>
                {
                try
                {
                    if (query == s_SearchTerm && !SelectedRecipient)
                    {
                        ai_Recipient.IsRunning = true;

                        ai_Recipient.IsVisible = true;

                        // s_SearchTerm equals query at this point, so the URL uses the current
                        // term.
                        var Recipients = await Task.Run(async () => await api.CallApiAsync<List<Forms.MultiUserSummary>>("/v1/misc/AutoCompleteUsers/activeusers?Searchterm=" + s_SearchTerm, RequestMethod.GET));

                        if (Recipients.Item1)
                        {
                            Device.BeginInvokeOnMainThread(async () =>
                            {
                                ai_Recipient.IsRunning = false;

                                ai_Recipient.IsVisible = false;

                                Dictionary<int, string> autoComplete = new Dictionary<int, string>();

                                // The current user is excluded before the first five matches are
                                // taken.
                                var Users = Recipients.Item2.Where(w => w.MultiUserId != dataManager.MultiUser.MultiUserId).ToList();

                                foreach (var item in Users.Take(5))
                                {
                                    // Keys are user ids. Labels read 'First Surname', followed by
                                    // ' - (Position)' and ' - (Site)' when present, which
                                    // ItemSelected strips again.
                                    autoComplete.Add(item.MultiUserId, item.Firstname + " " + item.Surname + (!String.IsNullOrWhiteSpace(item.Position) ? " - (" + item.Position + ")" : "") + (!String.IsNullOrWhiteSpace(item.SiteName) ? " - (" + item.SiteName + ")" : ""));
                                }

                                if (Users.Count == 0)
                                {
                                    if (!ai_Recipient.IsRunning)
                                    {
                                        // Id -1 is a placeholder entry shown when nobody matched.
                                        autoComplete.Add(-1, "No match found");
                                    }
                                }

                                acp_RecipientPicker.ItemSource = autoComplete;
                            });
                        }
                    }
                    else
                    {
                        // A stale search, or one made while a pick is being handled, clears the
                        // suggestion list.
                        acp_RecipientPicker.ItemSource = null;
                    }
                }
                catch (Exception ex)
                {
                    ai_Recipient.IsRunning = false;

                    ai_Recipient.IsVisible = false;

                    DisplayAlert("Oops", "Unable to retrieve users", "OK");
                }
                });

                // Returning false makes the timer fire once instead of repeating.
                return false;
            });
        }
    }
}
