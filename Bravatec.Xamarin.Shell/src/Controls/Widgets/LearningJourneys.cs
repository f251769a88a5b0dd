/*
 * Shows a user's learning journeys inside a Grid widget. The constructor builds a title row and a
 * scrollable body, shows the loading overlay and starts the fetch. Depending on how many journeys
 * come back, it shows a no-content message, opens the single journey in place as a section or
 * grid, or lists every journey with a status dot. Tapping a list row fetches that journey in full
 * and pushes a detail page. DrawJourneyList needs the constructor's layout, which DrawSectionList
 * and DrawNoContentLabel discard by clearing all children.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Xamarin.Forms;

using Bravatec.Core.Interfaces.Api.Journey;
using Bravatec.Core.Models.Api.LearningJourney;

namespace Bravatec.Xamarin.Shell.Controls.Widgets
{
    internal class LearningJourneys : Grid
    {
        /// <summary>
        /// Supplies the API client, the styling options and the fault messages used throughout.
        /// </summary>
        private DataManager dataManager;
        private Grid g_Body, g_Back;
        /// <summary>
        /// The list from the last successful fetch, which the back control redraws without calling
        /// the API again.
        /// </summary>
        private List<UserJourney> l_UserJourneys;
        private Bravatec.Core.Models.Api.Campus.Widget.LearningJourney widget;

        private ILoadingOverlayControl _overlayController;
        /// <summary>
        /// Resolved lazily on first use; if no implementation is registered it stays null and
        /// ShowOverlay and HideOverlay do nothing.
        /// </summary>
        public ILoadingOverlayControl OverlayController => _overlayController ?? (_overlayController = DependencyService.Get<ILoadingOverlayControl>());

        private int PageNo = 1;
        /// <summary>
        /// Set only when more than one journey is returned, meaning the list view is shown rather
        /// than a single journey.
        /// </summary>
        private bool b_MultipleJourneys;

        /// <summary>
        /// The heading in the title bar, reset to the list heading by DrawJourneyList.
        /// </summary>
        Label lbl_Title;

        /// <summary>
        /// Row 0 (60 units) holds the title bar and row 1 takes the remaining height; in the title
        /// bar, auto-width column 0 is for the back control and star column 1 for the heading.
        /// </summary>
        public LearningJourneys(DataManager dm, Grid g_Parent, Bravatec.Core.Models.Api.Campus.Widget.LearningJourney journey)
        {
            dataManager = dm;
            g_Body = g_Parent;
            widget = journey;

            RowDefinitions.Add(new RowDefinition { Height = new GridLength(60) });
            RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });

            ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });

            Grid g_TitleContainer = new Grid { HorizontalOptions = LayoutOptions.FillAndExpand, VerticalOptions = LayoutOptions.FillAndExpand };
            g_TitleContainer.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
            g_TitleContainer.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Auto) });
            g_TitleContainer.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });

            g_TitleContainer.Children.Add((lbl_Title = new Label { Text = "Your Journeys", TextColor = dataManager.Options.DarkText, FontFamily = dataManager.Options.TextFamilyBold, FontSize = dataManager.Options.LargeTextSize, VerticalTextAlignment = TextAlignment.Center, HorizontalTextAlignment = TextAlignment.Start, Margin = new Thickness(15, 0) }), 1, 0);

            // Column 0 with a right bound of 2 makes the separator span both title columns, drawn
            // along the bottom edge of row 0.
            g_TitleContainer.Children.Add(new BoxView { Color = dataManager.Options.LightGrey, HeightRequest = 1, VerticalOptions = LayoutOptions.End, HorizontalOptions = LayoutOptions.FillAndExpand }, 0, 2, 0, 1);

            // Starts hidden in column 0 of the title bar; the arrow image is the next-arrow
            // resource rotated 180 degrees so it points back.
            g_Back = new Grid { IsVisible = false };
            g_Back.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
            g_Back.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(60) });
            g_Back.Children.Add(new CachedImageExtended { Source = ImageSource.FromResource("Bravatec.Xamarin.Shell.Images.HierarchyNext.png"), Rotation = 180, VerticalOptions = LayoutOptions.Center, HorizontalOptions = LayoutOptions.Center, HeightRequest = 30, WidthRequest = 30, Margin=15 });
            // This transparent BoxView shares the cell with the image and receives the tap, so the
            // whole 60-unit cell responds, not just the 30-unit icon.
            var back_container = new BoxView { Color = Color.Transparent, VerticalOptions = LayoutOptions.Fill, HorizontalOptions = LayoutOptions.Fill };
            g_Back.Children.Add(back_container);
            g_TitleContainer.Children.Add(g_Back);

            Grid g_Context = new Grid { VerticalOptions = LayoutOptions.FillAndExpand, HorizontalOptions = LayoutOptions.FillAndExpand };

            // DrawJourneyList looks this ScrollView up as Children[0] of the grid in row 1, so it
            // must stay the first child of g_Context.
            g_Context.Children.Add(new ScrollView { Orientation = ScrollOrientation.Vertical, VerticalOptions = LayoutOptions.FillAndExpand });

            // Redraws from l_UserJourneys, so it relies on a fetch having already succeeded;
            // before that the list is null.
            back_container.GestureRecognizers.Add(new TapGestureRecognizer { Command = new Command(async () => { Device.BeginInvokeOnMainThread(() => DrawJourneyList(l_UserJourneys)); }) });

            Children.Add(g_TitleContainer, 0, 0);
            Children.Add(g_Context, 0, 1);

            // GetJourneyData is async void and not awaited, so the constructor returns while the
            // request runs; whichever Draw method runs later hides the overlay.
            ShowOverlay("Loading...");
            GetJourneyData(1);
        }

        /// <summary>
        /// Requests one page of up to 200 journeys and branches on the count: 0 shows the
        /// no-content message, 1 opens that journey directly, and more than 1 draws the list.
        /// Drawing is queued onto the main thread because the code after the await may not run
        /// there.
        /// </summary>
        public async void GetJourneyData(int pageNo = 1)
        {
            var (success, result) = await dataManager.api.CallApiAsync<List<UserJourney>>($"/v1/Journey/user?page={pageNo}&pageSize=200", Bravatec.Xamarin.Forms.RequestMethod.Get);
            if (success && result != null)
            {
                l_UserJourneys = result;

                if (result.Count == 0)
                {
                    Device.BeginInvokeOnMainThread(() => DrawNoContentLabel());
                }
                else if (result.Count == 1)
                {
                    // With exactly one journey, it requests the list again without paging
                    // parameters and uses its first entry; a failed or empty second response
                    // reports a fault and draws nothing.
                    var (singleSuccess, singleResult) = await dataManager.api.CallApiAsync<List<UserJourney>>("/v1/Journey/user", Bravatec.Xamarin.Forms.RequestMethod.Get);
                    if (!singleSuccess || singleResult == null || singleResult.Count == 0)
                    {
                        dataManager.APIFaultMessage("journey/user");
                        return;
                    }
                    UserJourney lj = singleResult[0];
                    Bravatec.Xamarin.Forms.Classes.ConfigurationExtended ce = new Bravatec.Xamarin.Forms.Classes.ConfigurationExtended(lj.Configuration, lj.Progress, false);
                    Device.BeginInvokeOnMainThread(() => DrawSectionList(lj, ce));
                }
                else
                {
                    b_MultipleJourneys = true;
                    Device.BeginInvokeOnMainThread(() => DrawJourneyList(result));
                }
            }
            else
            {
                dataManager.APIFaultMessage("journey/user");
            }
        }

        /// <summary>
        /// Must only run while the constructor's layout is in place: Children[1] has to be the body
        /// grid whose first child is the ScrollView. After DrawSectionList or DrawNoContentLabel
        /// has cleared the children, that layout no longer exists.
        /// </summary>
        public void DrawJourneyList(List<UserJourney> journeys)
        {
            g_Back.IsVisible = false;

            if (((Grid)Children[1]).Children[0] is ScrollView scrollview)
            {
                lbl_Title.Text = "Your Journeys";
                scrollview.Content = null;
                // Opacity starts at 0 so the whole list fades in once it is attached.
                StackLayout content_container = new StackLayout { VerticalOptions = LayoutOptions.FillAndExpand, HorizontalOptions = LayoutOptions.FillAndExpand, Orientation = StackOrientation.Vertical, Opacity = 0 };
                // Rows are rebuilt from scratch on every call, sorted by configuration name.
                foreach (UserJourney lj_Journey in journeys.OrderBy(o => o.Configuration.Name))
                {
                    // Row Grid
                    Grid g_JourneyRow = new Grid { HorizontalOptions = LayoutOptions.Fill };
                    g_JourneyRow.RowDefinitions.Add(new RowDefinition { Height = new GridLength(80) });
                    g_JourneyRow.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
                    // The star column holds the title and status text; the fixed 50-unit column
                    // holds the status dot.
                    g_JourneyRow.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(50) });

                    Grid g_Content = new Grid { Margin = 16, VerticalOptions = LayoutOptions.Fill, HorizontalOptions = LayoutOptions.Fill, RowSpacing = 0 };
                    g_Content.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
                    g_Content.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });

                    // This local shadows the header field lbl_Title inside the loop; the header
                    // was already reset above.
                    Label lbl_Title = new Label { TextColor = dataManager.Options.DarkText, FontSize = dataManager.Options.SecondaryTextSize, FontFamily = dataManager.Options.TextFamilyBold, VerticalOptions = LayoutOptions.Start, VerticalTextAlignment = TextAlignment.Start, MaxLines = 1, LineBreakMode = LineBreakMode.TailTruncation, Margin = 0 };
                    lbl_Title.Text = lj_Journey.Configuration.Name;

                    Label lbl_Status = new Label { TextColor = dataManager.Options.LightGrey, FontSize = dataManager.Options.PrimaryTextSize, FontFamily = dataManager.Options.TextFamily, VerticalOptions = LayoutOptions.Center, VerticalTextAlignment = TextAlignment.Center, MaxLines = 1, LineBreakMode = LineBreakMode.TailTruncation, Margin = 0 };

                    g_Content.Children.Add(lbl_Title, 0, 0);
                    g_Content.Children.Add(lbl_Status, 0, 1);

                    // A 16×16 button with corner radius 8 renders as a circle, used purely as a
                    // status dot.
                    Button btn_Indicator = new Button { VerticalOptions = LayoutOptions.Center, HorizontalOptions = LayoutOptions.Start, HeightRequest = 16, WidthRequest = 16, CornerRadius = 8, BorderWidth = 1 };

                    g_JourneyRow.Children.Add(g_Content, 0, 0);
                    g_JourneyRow.Children.Add(btn_Indicator, 1, 0);

                    // Default values
                    lbl_Status.Text = "Not Started";
                    btn_Indicator.BackgroundColor = Color.FromHex("CCCCCC");
                    btn_Indicator.BorderColor = Color.FromHex("CCCCCC");

                    // When progress entries exist, Complete requires every entry to be at 100 or
                    // more, and otherwise any entry at 0 or more gives Started. For example,
                    // entries at 100 and 40 give one complete out of two, so the row shows
                    // Started. If every entry is negative, it stays Not Started.
                    if (lj_Journey.Progress != null && lj_Journey.Progress.Any())
                    {
                        if (lj_Journey.Progress.Where(x => x.PercentageComplete >= 100).Count() == (lj_Journey.Progress.Count))
                        {
                            lbl_Status.Text = "Complete";
                            btn_Indicator.BackgroundColor = Color.FromHex("00a96c");
                            btn_Indicator.BorderColor = Color.FromHex("00a96c");
                        }
                        else if (lj_Journey.Progress.Any(a => a.PercentageComplete >= 0))
                        {
                            lbl_Status.Text = "Started";
                            btn_Indicator.BackgroundColor = Color.White;
                            btn_Indicator.BorderColor = Color.FromHex("00a96c");
                        }
                    }
                    else if (lj_Journey.Configuration != null && lj_Journey.Configuration.Children != null && lj_Journey.Configuration.Children.Any())
                    {
                        // Without progress entries, the state is derived from the configuration
                        // tree: 0 means Started, 1 means Complete, and -1 leaves the Not Started
                        // defaults.
                        int state = CalcSectionState(lj_Journey.Configuration);
                        switch (state)
                        {
                            case 0: lbl_Status.Text = "Started"; btn_Indicator.BackgroundColor = Color.White; btn_Indicator.BorderColor = Color.FromHex("00a96c"); break;
                            case 1: lbl_Status.Text = "Complete"; btn_Indicator.BackgroundColor = Color.FromHex("00a96c"); btn_Indicator.BorderColor = Color.FromHex("00a96c"); break;
                            default: break;
                        }
                    }

                    // Row separator spanning both columns along the bottom of the 80-unit row.
                    g_JourneyRow.Children.Add(new BoxView { Color = dataManager.Options.LightGrey, HeightRequest = 1, VerticalOptions = LayoutOptions.End, HorizontalOptions = LayoutOptions.FillAndExpand }, 0, 2, 0, 1);

                    g_JourneyRow.GestureRecognizers.Add(new TapGestureRecognizer { Command = new Command(async () =>
                    {
                        // Looks the journey up by Id in the list the row was drawn from; when Ids
                        // repeat, the first match is used.
                        UserJourney userJourney = journeys.FirstOrDefault(t => t.Id == lj_Journey.Id);
                        if (userJourney != null)
                        {
                            // The row is disabled while the full journey loads and the page is
                            // pushed, so repeated taps do not start parallel requests. Every exit
                            // path re-enables it.
                            g_JourneyRow.IsEnabled = false;
                            var (fullSuccess, fullJourney) = await dataManager.api.CallApiAsync<UserJourney>($"/v1/Journey/user/{userJourney.Id}", Bravatec.Xamarin.Forms.RequestMethod.Get);
                            if (!fullSuccess || fullJourney == null)
                            {
                                dataManager.APIFaultMessage("journey/user");
                                g_JourneyRow.IsEnabled = true;
                                return;
                            }
                            Bravatec.Xamarin.Forms.Classes.ConfigurationExtended ce = new Bravatec.Xamarin.Forms.Classes.ConfigurationExtended(fullJourney.Configuration, fullJourney.Progress, false);
                            try
                            {
                                // A journey with no configuration and exactly one progress entry
                                // marked ProgressComplete is treated as still being created, so
                                // the user gets an alert and stays on the list. Any exception from
                                // this check or the alert is discarded and the code goes on to
                                // navigation.
                                if (fullJourney.Configuration == null && fullJourney.Progress != null && fullJourney.Progress.Count == 1 && fullJourney.Progress.Exists(x => x.Status == Bravatec.Core.Enums.TableStorage.Journeys.Status.ProgressComplete))
                                {
                                    await Application.Current.MainPage.DisplayAlert("Creation in Progress", "Journey is being created, please try again in a couple of minutes.", "OK");
                                    g_JourneyRow.IsEnabled = true;
                                    return;
                                }
                            }
                            catch
                            {
                            }
                            var journey_properties = ce.Properties;
                            // A property whose Ref is "view" and whose value is "journey" (both
                            // compared case-insensitively) selects the journey view; anything
                            // else, including null properties, opens the grid view keyed by the
                            // journey's Id.
                            if (journey_properties?.FirstOrDefault(f => f.Ref.ToLower() == "view" && f.Value.ToString().ToLower() == "journey") != null)
                                await Navigation.PushAsync(new LearningJourneyView(dataManager, userJourney, ce));
                            else
                                await Navigation.PushAsync(new LearningJourneyGridView(dataManager, (Int32)userJourney.Id, ce, fullJourney.Configuration));
                            // Reached after PushAsync completes, so the row is enabled again when
                            // the user comes back to the list.
                            g_JourneyRow.IsEnabled = true;
                        }
                    }) });

                    content_container.Children.Add(g_JourneyRow);
                }

                scrollview.Content = content_container;
                // The 500 ms fade is not awaited, so the overlay is hidden while the fade is still
                // running.
                content_container.FadeTo(1, 500);
            }

            HideOverlay();
        }

        public void DrawSectionList(UserJourney journey, Bravatec.Xamarin.Forms.Classes.ConfigurationExtended ce)
        {
            // Clears the title bar and the back control too, putting the journey name in row 0 and
            // the section or grid in row 1.
            Children.Clear();
            Children.Add(new Label { Text = journey.Configuration.Name, TextColor = dataManager.Options.DarkText, FontFamily = dataManager.Options.TextFamilyBold, FontSize = dataManager.Options.LargeTextSize, VerticalTextAlignment = TextAlignment.Center, HorizontalTextAlignment = TextAlignment.Start, Margin = new Thickness(15, 0) });

            // Read from the raw configuration rather than from ce, with the same case-insensitive
            // view/journey match used for list taps.
            var view_property = journey.Configuration?.Properties?.FirstOrDefault(f => f.Ref.ToLower() == "view" && f.Value.ToString().ToLower() == "journey");

            if (view_property != null)
            {
                Children.Add(new LearningJourneySection(dataManager, journey, ce), 0, 1);
            }
            else
            {
                // The grid is keyed here by the configuration's Id, whereas a list tap passes the
                // journey's Id to LearningJourneyGridView.
                Children.Add(new LearningJourneyGrid(dataManager, (Int32)journey.Configuration.Id, ce, journey.Configuration), 0, 1);
            }

            HideOverlay();
        }

        public void DrawNoContentLabel()
        {
            Children.Clear();
            // Row 0 is left empty after the clear; the message sits in row 1 with wide side
            // margins and a larger bottom margin.
            Children.Add(new Label { Text = "Unfortunately, you don't have any Journeys available at this time...\r\n\r\nPlease check back later.", TextColor = dataManager.Options.DarkText, FontSize = dataManager.Options.SecondaryTextSize, FontFamily = dataManager.Options.TextFamily, HorizontalTextAlignment = TextAlignment.Center, HorizontalOptions = LayoutOptions.Fill, VerticalOptions = LayoutOptions.Fill, Margin = new Thickness(40, 16, 40, 80) }, 0, 1);
            HideOverlay();
        }

        /// <summary>
        /// Walks the configuration tree and returns 1 when every child is complete, 0 when any
        /// child has started, and -1 otherwise or when anything throws. For example, items with
        /// progress 100, 50 and none give a completed count of 1 of 3 and state 0, so the result is
        /// 0. A child with progress 0 neither completes nor starts.
        /// </summary>
        public static int CalcSectionState(Configuration config)
        {
            try
            {
                int state = -1;
                List<IItemObject> list = config.Children;
                int completedCount = 0;
                foreach (var t in list)
                {
                    // GetType() is an exact match, so subclasses of Configuration or Item fall
                    // through every branch and count neither as complete nor as started.
                    if (t.GetType() == typeof(Configuration) && CalcSectionState((Configuration)t) == 1)
                    {
                        completedCount++;
                    }
                    else if (t.GetType() == typeof(Configuration) && CalcSectionState((Configuration)t) == 0)
                    {
                        state = 0;
                    }
                    else if (t.GetType() == typeof(Item))
                    {
                        Item ti = (Item)t;
                        // Only the first action of an item is inspected; an item without actions
                        // or without properties adds nothing to either count.
                        Bravatec.Core.Models.Api.LearningJourney.Action action = ti.Action != null && ti.Action.Any() ? ti.Action.FirstOrDefault() : null;
                        if (action?.Properties != null && action.Properties.Any())
                        {
                            if (action.Properties.Any(a => a.Ref == "progress"))
                            {
                                // The progress value is parsed as an integer; anything that is not
                                // an integer throws, and the whole call returns -1.
                                if (int.Parse(action.Properties.Where(w => w.Ref == "progress").FirstOrDefault().Value.ToString()) == 100)
                                {
                                    completedCount++;
                                    continue;
                                }
                            }
                            if (action.Properties.Any(a => a.Ref == "progress"))
                            {
                                if (int.Parse(action.Properties.Where(w => w.Ref == "progress").FirstOrDefault().Value.ToString()) > 0)
                                {
                                    state = 0;
                                }
                            }
                        }
                    }
                }

                // An empty child list makes both counts 0, so an empty sub-configuration counts as
                // complete.
                if (completedCount == list.Count)
                    state = 1;

                return state;
            }
            catch (Exception ex)
            {
                // Missing children, a null value or a failed parse all end here as -1, which
                // callers treat as Not Started.
                return -1;
            }
        }

        public void ShowOverlay(string message)
        {
            // If the overlay is already visible, the message is not changed.
            if (OverlayController != null && !OverlayController.IsOverlayVisible())
            {
                OverlayController.ShowOverlay();
                OverlayController.ChangeOverlayText(message);
            }
        }

        public void HideOverlay()
        {
            // Only hides an overlay that is currently visible, so calling it repeatedly is
            // harmless.
            if (OverlayController != null && OverlayController.IsOverlayVisible())
            {
                OverlayController.HideOverlay();
            }
        }

        public static string GetItemType(Bravatec.Core.Models.Api.LearningJourney.Action Action)
        {
            try
            {
                string ActionType = "Unsupported item";

                // Maps the action's numeric value to its TableType enum name, lowercased. An
                // undefined value makes GetName return null, and ToLower then throws, so the
                // method returns the fallback below.
                string TableType = Enum.GetName(typeof(Bravatec.Core.Enums.Sql.TableType), Action.Value).ToLower();

                switch (TableType)
                {
                    case "authorisations":
                        ActionType = "Checklist item";
                        break;
                    case "authorisationgroups":
                        ActionType = "Checklist group";
                        break;
                    case "appraisal":
                        ActionType = "Appraisal";
                        break;
                    case "eventcoursenames":
                        ActionType = "Event";
                        break;
                    case "generic_survey":
                        ActionType = "Survey";
                        break;
                    case "products":
                    case "customcourses":
                        ActionType = "eLearning course";
                        break;
                    case "resources":
                        ActionType = "Library item";
                        break;
                    case "resource_category":
                        ActionType = "Library category";
                        break;
                    case "trainingrecorddescriptions":
                        ActionType = "Training Record";
                        break;
                    // A name that is defined but not listed falls back to the raw value's
                    // ToString().
                    default: ActionType = Action.Value.ToString(); break;
                }

                return ActionType;
            }
            catch (Exception ex)
            {
                // Covers a null action and any value that cannot be mapped to a TableType name.
                return "Unsupported item";
            }
        }
    }
}
