/*
 * Builds a scrollable, accordion-style view of a user's learning journey from a configuration tree
 * and its progress records, and rebuilds it from the server when the user asks. The constructor
 * walks the top-level configurations and draws a collapsible card for each section. It hands each
 * child of a section to DrawSubSectionsAndItems, which recurses through nested configurations and
 * passes tracked items to DrawLearningJourneyItem. Every drawing step reads the shared _config,
 * whose Progress list decides which children are drawn and whether they are locked. Tapping an
 * item posts an allocation request and navigates through Tile.TileAction, and the refresh button
 * rebuilds the whole control through RefreshJourney.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Bravatec.Core.Enums.Sql;
using Xamarin.Forms;
using Bravatec.Core.Models.Api.LearningJourney;
using Bravatec.Core.Interfaces.Api.Journey;
using FFImageLoading.Svg.Forms;
using FFImageLoading.Forms;
namespace Bravatec.Xamarin.Shell.Controls.Widgets
{
    /// <summary>
    /// A Grid whose only child is a ScrollView wrapped around sl_JourneysModal; all content is
    /// built once in the constructor, and a refresh replaces the whole control rather than updating
    /// it in place.
    /// </summary>
    public class LearningJourneySection : Grid
    {
        /// <summary>
        /// Supplies the text colour, sizes and font used by every label, plus the api client used
        /// for the allocation POST and the refresh GET.
        /// </summary>
        private DataManager dataManager;       
        /// <summary>
        /// Vertical stack holding one grid per visible section followed by the refresh button;
        /// sections are added to it by DrawLearningJourneyItem, not by the constructor loop.
        /// </summary>
        private StackLayout sl_JourneysModal;
        
        /// <summary>
        /// Only its Id is read in the code shown, to build the refresh request URL; it is also
        /// handed on to the rebuilt view or section.
        /// </summary>
        private Bravatec.Core.Models.Api.LearningJourney.UserJourney _userjourneys = new Bravatec.Core.Models.Api.LearningJourney.UserJourney();
        private Bravatec.Core.Models.Api.Campus.Widget.LearningJourney widget;
        /// <summary>
        /// Configuration tree plus the Progress list; every drawing method filters children by
        /// looking up a progress record here, and the tap handlers read it through closures.
        /// </summary>
        private Bravatec.Xamarin.Forms.Classes.ConfigurationExtended _config;
        /// <summary>
        /// Backing field for OverlayController, filled lazily on first access.
        /// </summary>
        private ILoadingOverlayControl _overlayController;
        Bravatec.Xamarin.Shell.Classes.Api api = new Bravatec.Xamarin.Shell.Classes.Api(null, null);

        /// <summary>
        /// _Selectedconfig defaults to null but is dereferenced inside the try below; with null the
        /// exception is caught and only an empty scroll view is shown.
        /// </summary>
        public LearningJourneySection(DataManager dm, Bravatec.Core.Models.Api.LearningJourney.UserJourney _user_journeys, Bravatec.Xamarin.Forms.Classes.ConfigurationExtended _Selectedconfig = null)
        {
            dataManager = dm;
            //Set background colour
            BackgroundColor = Color.LightGray;

            //Set the user journey
            _userjourneys = _user_journeys;


            // The scroll view only receives its content after the try, so it is still attached
            // when building fails partway through.
            var scrollview = new ScrollView();

            // Create Modal StackLayout
            sl_JourneysModal = new StackLayout()
            {
                Spacing = 0,
                Padding = 5
            };

            _config = _Selectedconfig;

            // Any exception while building is caught and discarded, so the sections added before
            // the failure stay on screen and the refresh button, which is added after the loop,
            // may be missing.
            try
            {
                // Only Configuration children take part, and Order sets their top-to-bottom order.
                // A section is skipped when its Properties hold an "active" entry whose value is
                // "false", both compared case-insensitively. The Find below returns null when no
                // such entry exists, and that is the case that draws the section.
                foreach (Bravatec.Core.Models.Api.LearningJourney.Configuration uj_Config in _config.Children.Where(w => w is Bravatec.Core.Models.Api.LearningJourney.Configuration).OrderBy(o => o.Order))
                {


                    //Check if key is there and if it is active
                    if (uj_Config.Properties.Find(f => f.Ref.ToLower() == "active" && f.Value.ToString().ToLower() == "false" ? true : false) == null)
                    {
                        //Section
                        var g_SectionsModal = new Grid()
                        {
                            Padding = 5,
                            RowSpacing = 0,
                            BackgroundColor = Color.Transparent,
                        };

                        //Initialise the rows
                        g_SectionsModal.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(1, GridUnitType.Star) });
                        // Row 0 holds the header. Rows 1 (banner) and 2 (description) start at
                        // zero height and are widened to star only when that content exists.
                        g_SectionsModal.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(0, GridUnitType.Absolute) });
                        g_SectionsModal.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(0, GridUnitType.Absolute) });

                        //Section background
                        BoxView bv_SectionBackground = new BoxView()
                        {
                            CornerRadius = 5,
                            BackgroundColor = Color.White,
                            HorizontalOptions = LayoutOptions.Fill,
                            VerticalOptions = LayoutOptions.Fill
                        };
                        // The background covers only row 0 for now; its row span is widened after
                        // every sub-section and item row has been appended, so the white card
                        // covers the whole section.
                        g_SectionsModal.Children.Add(bv_SectionBackground, 0, 1, 0, 1);


                        //Checking if dates aren't open yet
                        var progress = 0;
                        // These stay at 0 and unlocked when the section has no progress record;
                        // the tap handler below captures them.
                        bool Locked = false;
                        string LockedMessage = "";

                        // Find Progress on this item
                        var uj_Progress = _config.Progress.Find(f => f.Object_Id == long.Parse(uj_Config.Id.ToString()) && f.Object_Type_Id == 2);

                        // Object_Type_Id 2 marks progress records for configurations and 1 marks
                        // those for items, throughout this file.
                        if (uj_Progress != null)
                        {
                            // Dates are compared as whole days in UTC; only dependency dates
                            // strictly later than today survive, so a date equal to today no
                            // longer locks.
                            DateTime Todaydatetime = DateTime.UtcNow.Date;

                            // Object dependencies are only counted. Their presence decides whether
                            // a Locked or Paused status still stands when no future date exists.
                            List<DependancyObject> Dependancies = uj_Config.Dependancies.OfType<DependancyObject>().ToList();
                            List<DateTime?> ParsedDates = uj_Config.Dependancies
                                                     .OfType<DependancyValue>()
                                                     .Select(d =>
                                                     {
                                                         DateTime date;
                                                         // Values that don't parse exactly as dd/MM/yyyy map
                                                         // to null and are dropped by the Where that follows.
                                                         return DateTime.TryParseExact(d.Value, "dd/MM/yyyy", System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, out date)
                                                             ? (DateTime?)date.Date
                                                             : null;
                                                     })
                                                     .Where(d => d.HasValue && DateTime.Compare(d.Value, Todaydatetime) > 0)
                                                     .ToList();


                            progress = uj_Progress.PercentageComplete;
                            // Paused locks as well as Locked, but only Locked sets a message, so
                            // tapping a paused section shows an alert with empty text.
                            Locked = (uj_Progress.Status == Bravatec.Core.Enums.TableStorage.Journeys.Status.Locked || uj_Progress.Status == Bravatec.Core.Enums.TableStorage.Journeys.Status.Paused) ? true : false;
                            LockedMessage = uj_Progress.Status == Bravatec.Core.Enums.TableStorage.Journeys.Status.Locked ? "This item is currently locked. Please continue completing the other available items to unlock this content." : "";
                            // Any future date locks the section whatever its status and overrides
                            // the message. With two future dates, the earlier one is reported.
                            if (ParsedDates.Any())
                            {
                                if (!Locked)
                                    Locked = true;

                                // The earliest remaining date is printed with an explicit en-GB
                                // culture, so the alert reads day/month/year whatever the device
                                // locale.
                                LockedMessage = "This item is locked until " + ParsedDates.Min().Value.ToString("dd/MM/yyyy", new System.Globalization.CultureInfo("en-GB"));

                            }

                            else if (!Dependancies.Any() && (Locked == true && !ParsedDates.Any()))
                            {
                                // A Locked or Paused status with neither object dependencies nor
                                // future dates is treated as unlocked.
                                Locked = false;


                            }
                        }


                        // Header row of the card: the name label sits at 0,0 with a right margin
                        // of 50, which leaves room for the icon aligned to the end.
                        Grid g_Section = new Grid()
                        {
                            Margin = 0
                        };

                        //labels
                        g_Section.Children.Add(new Label() { Text = uj_Config.Name, TextColor = dataManager.Options.DarkText, HorizontalOptions = LayoutOptions.Start, VerticalOptions = LayoutOptions.Center, FontSize = dataManager.Options.LargeTextSize, FontFamily = dataManager.Options.CampusTileFont, Margin = new Thickness(15, 10, 50, 10) }, 0, 0);

                        // Both icons are built, but only one is attached to the header, chosen
                        // below.
                        CachedImage ci_Lock = new CachedImage()
                        {
                            Source = ImageSource.FromResource("Bravatec.Xamarin.Shell.Images.ItemLock.png"),
                            HeightRequest = 28,
                            WidthRequest = 28,
                            HorizontalOptions = LayoutOptions.End,
                            VerticalOptions = LayoutOptions.Center,
                            Aspect = Aspect.Fill,
                            Margin = new Thickness(0, 10, 5, 5),
                        };
                        SvgCachedImage si = new SvgCachedImage()
                        {
                            Source = FFImageLoading.Svg.Forms.SvgImageSource.FromResource("Bravatec.Xamarin.Shell.Images.DownArrow.svg"),
                            HeightRequest = 28,
                            WidthRequest = 28,
                            Rotation = 0,
                            HorizontalOptions = LayoutOptions.End,
                            VerticalOptions = LayoutOptions.Center,
                            Aspect = Aspect.Fill,
                            Margin = new Thickness(0, 10, 5, 5)
                        };

                        // A completed section (progress 100) always shows the arrow, even when
                        // locked. Otherwise a locked section gets the lock icon. For example,
                        // progress 40 and Locked shows the lock, and a tap then shows the alert
                        // instead of expanding.
                        if (progress != 100)
                        {
                            if (Locked)
                            {
                                g_Section.Children.Add(ci_Lock);
                            }
                            else
                            {
                                g_Section.Children.Add(si);

                            }
                        }
                        else
                            g_Section.Children.Add(si);


                        // Added without a row, so it lands in row 0. Child order matters here:
                        // index 0 is the background, index 1 is this header, and index 2 onward
                        // are the banner, description and content rows. The tap handler's loops
                        // starting at 2 rely on this order.
                        g_SectionsModal.Children.Add(g_Section);

                        // The tap toggles this section open or shut. Opening it shuts every other
                        // section in the stack, so at most one is expanded at a time.
                        g_Section.GestureRecognizers.Add(new TapGestureRecognizer()
                        {
                            Command = new Command(() =>
                            {
                                // An arrow means the section can expand; when the header holds
                                // only the lock image, the cil branch shows the alert instead.
                                SvgCachedImage img = (SvgCachedImage)g_Section.Children.FirstOrDefault(f => f is SvgCachedImage);
                                CachedImage cil = (CachedImage)g_Section.Children.FirstOrDefault(f => f is CachedImage);
                                // The header's parent is the section grid, whose own parent is
                                // sl_JourneysModal once DrawLearningJourneyItem has added it.
                                Grid parentContainer = (Grid)g_Section.Parent;
                                if (img != null)
                                {
                                    // A rotation of 180 marks the expanded state, and 0 marks the
                                    // collapsed state.
                                    if (img.Rotation == 180)
                                    {
                                        img.Rotation = 0;
                                        // To collapse, every row from 1 onward drops to zero
                                        // height and every child from index 2 onward is hidden,
                                        // leaving the background and header.
                                        for (int i = 1; i < parentContainer.RowDefinitions.Count; i++)
                                        {
                                            parentContainer.RowDefinitions[i].Height = new GridLength(0, GridUnitType.Absolute);
                                            for (int f = 2; f < parentContainer.Children.Count; f++)
                                            {
                                                parentContainer.Children[f].IsVisible = false;
                                            }
                                        }
                                    }
                                    else
                                    {
                                        // The loop walks every Grid in the journey stack; the
                                        // refresh button is a StackLayout, so it is excluded.
                                        // Sections that show only a lock icon are passed over
                                        // because they have no arrow.
                                        foreach (Grid grid in ((StackLayout)parentContainer.Parent).Children.Where(w => w is Grid))
                                        {
                                            if (grid != parentContainer)
                                            {

                                                // Any other section with an arrow is reset: its
                                                // arrow turns back to 0 and its content children are
                                                // hidden.
                                                SvgCachedImage otherImg = (SvgCachedImage)grid.Children.FirstOrDefault(f => f is SvgCachedImage);
                                                if (otherImg != null)
                                                {
                                                    otherImg.Rotation = 0;
                                                    for (int i = 1; i < grid.RowDefinitions.Count; i++)
                                                    {
                                                        grid.RowDefinitions[i].Height = new GridLength(1, GridUnitType.Star);
                                                        for (int f = 2; f < grid.Children.Count; f++)
                                                        {
                                                            grid.Children[f].IsVisible = false;
                                                        }
                                                    }

                                                }
                                            }
                                            else
                                            {
                                                // This section turns its arrow to 180, gives its
                                                // rows star height and reveals its banner,
                                                // description and content rows.
                                                img.Rotation = 180;
                                                for (int i = 1; i < parentContainer.RowDefinitions.Count; i++)
                                                {
                                                    parentContainer.RowDefinitions[i].Height = new GridLength(1, GridUnitType.Star);
                                                    for (int f = 2; f < parentContainer.Children.Count; f++)
                                                    {
                                                        parentContainer.Children[f].IsVisible = true;
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                                else if (cil != null)
                                {
                                    // Progress and Locked come from the constructor's closure. The
                                    // alert is not awaited, and the return ends the handler
                                    // without touching the layout.
                                    if (progress != 100)
                                    {
                                        { if (Locked) { Application.Current.MainPage.DisplayAlert("Locked", LockedMessage, "OK"); return; } }

                                    }
                                }
                            })
                        });



                        //Check if there is a banner
                        Media Banner = uj_Config.Media?.FirstOrDefault(a => a.Ref.ToLower() == "banner");
                        // The banner's Value is turned into a string and parsed as a Uri; a value
                        // that is not a valid absolute URI throws, and the outer catch then stops
                        // the whole build.
                        if (Banner != null && Banner.Value != null)
                        {
                            // Opens row 1 only when a banner exists, so sections without one keep
                            // a zero-height row there.
                            g_SectionsModal.RowDefinitions[1].Height = new GridLength(1, GridUnitType.Star);

                            // Hidden until the section is expanded. Tablets letterbox the banner
                            // with AspectFit, while other devices stretch it with Fill to the 100
                            // height.
                            g_SectionsModal.Children.Add(new Image() { Source = ImageSource.FromUri(new Uri(Banner.Value.ToString())), HeightRequest = 100, HorizontalOptions = LayoutOptions.FillAndExpand, VerticalOptions = LayoutOptions.Center, Aspect = Device.Idiom == TargetIdiom.Tablet ? Aspect.AspectFit : Aspect.Fill, IsVisible = false }, 0, 1);

                        }



                        //Check for description
                        Content Desc = uj_Config.Content?.FirstOrDefault(a => a.Ref.ToLower() == "desc");
                        if (Desc != null)
                        {
                            // Opens row 2 for the description, which, like the banner, stays
                            // hidden until expansion.
                            g_SectionsModal.RowDefinitions[2].Height = new GridLength(1, GridUnitType.Star);


                            g_SectionsModal.Children.Add(new Label() { Text = Desc.Value.ToString(), TextColor = dataManager.Options.DarkText, HorizontalOptions = LayoutOptions.Start, VerticalOptions = LayoutOptions.Center, FontSize = dataManager.Options.PrimaryTextSize, FontFamily = dataManager.Options.CampusTileFont, Margin = new Thickness(15, 10, 50, 10), IsVisible = false }, 0, 2);
                        }


                        // The bar is on only when a "progressbar" property has the value "true",
                        // both ignoring case; a null Properties list means no bar. The flag is
                        // handed to each child drawn below.
                        bool ShowProgressBar = uj_Config.Properties != null && uj_Config.Properties.Any(a => a.Ref.ToLower() == "progressbar" && a.Value.ToString().ToLower() == "true");
                        //Loop through sections
                        foreach (var uj_ConfigItem in uj_Config.Children.OrderBy(o => o.Order))
                        {
                            //LJ SubSections

                            DrawSubSectionsAndItems(g_SectionsModal, uj_Config, uj_ConfigItem, ShowProgressBar);


                        }

                        //Set row spans
                        Grid.SetRowSpan(bv_SectionBackground, g_SectionsModal.RowDefinitions.Count);

                    }
                }

                //Refresh button
                StackLayout g_Refresh = new StackLayout()
                {
                    Margin = new Thickness(0, 10),
                    HorizontalOptions = LayoutOptions.Center,
                    Orientation = StackOrientation.Horizontal,
                    Children = {
                    new Image() { Source = ImageSource.FromResource("Bravatec.Xamarin.Shell.Images.refresh.png"),HeightRequest=35,WidthRequest=35,HorizontalOptions=LayoutOptions.End, VerticalOptions=LayoutOptions.Center,Aspect=Aspect.AspectFit},
                    new Label() { Text = "Refresh", TextColor = dataManager.Options.DarkText, HorizontalOptions = LayoutOptions.Start, VerticalOptions = LayoutOptions.Center, FontSize = dataManager.Options.PrimaryTextSize, FontFamily = dataManager.Options.CampusTileFont, }}
                };

                // Added after the loop; sections join the stack while their items are drawn inside
                // the loop, so the refresh button ends up at the bottom.
                sl_JourneysModal.Children.Add(g_Refresh);
                g_Refresh.GestureRecognizers.Add(new TapGestureRecognizer()
                {
                    Command = new Command(() =>
                    {
                        // RefreshJourney is async void, so the command returns at once and the
                        // rebuild happens later.
                        RefreshJourney();
                    })
                });

            }
            catch (Exception ex)
            {
                // The exception is turned into a string and dropped; nothing is logged or shown.
                ex.ToString();
            }
            scrollview.Content = sl_JourneysModal;
            // The scroll view becomes the grid's only child.
            Children.Add(scrollview);

        }
        /// <summary>
        /// Draws one child of a section into that section's grid. Nested configurations are
        /// flattened into extra rows of the same grid rather than getting grids of their own. A
        /// child that lacks a matching progress record, or that is neither a Configuration nor an
        /// Item, draws nothing.
        /// </summary>
        private void DrawSubSectionsAndItems(Grid grid, Bravatec.Core.Models.Api.LearningJourney.Configuration parentConfiguration, IItemObject _contentSectionItem, bool ShowProgressBar)
        {

            // A sub-section is drawn only when a progress record with type 2 exists for its Id.
            if (_contentSectionItem is Bravatec.Core.Models.Api.LearningJourney.Configuration && _config.Progress.Any(x => x.Object_Id == _contentSectionItem.Id && x.Object_Type_Id == 2))
            {

                Bravatec.Core.Models.Api.LearningJourney.Configuration _contentSectionSub = (Bravatec.Core.Models.Api.LearningJourney.Configuration)_contentSectionItem;
                // An empty sub-section adds no row and no title.
                if (!_contentSectionSub.Children.Any())
                    return;


                // The title row is appended, and its index is then RowDefinitions.Count - 1.
                grid.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(1, GridUnitType.Star) });


                // Hidden until the section is expanded, and indented 20 from the section's edge.
                var g_ContentSubModal = new Grid() { Margin = new Thickness(20, 0, 0, 0), IsVisible = false };

                g_ContentSubModal.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(1, GridUnitType.Star) });
                // The title goes into column 1 of two equal star columns. Its left margin of 10
                // follows the parent's progress-bar flag, read before it is replaced below.
                g_ContentSubModal.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(1, GridUnitType.Star) });
                //Add the title
                g_ContentSubModal.Children.Add(new Label() { Text = _contentSectionSub.Name, TextColor = dataManager.Options.DarkText, HorizontalOptions = LayoutOptions.Start, VerticalOptions = LayoutOptions.Center, FontSize = dataManager.Options.LargeTextSize, FontFamily = dataManager.Options.CampusTileFont, Margin = new Thickness(ShowProgressBar == true ? 10 : 0, 10, 0, 0) }, 1, 0);

                // After the title is placed, ShowProgressBar is replaced by this sub-section's own
                // setting, which then applies to its direct items.
                grid.Children.Add(g_ContentSubModal, 0, grid.RowDefinitions.Count - 1);
                //Check progress bar
                ShowProgressBar = _contentSectionSub.Properties != null && _contentSectionSub.Properties.Any(a => a.Ref.ToLower() == "progressbar" && a.Value.ToString().ToLower() == "true");


                foreach (var _contentSectionSub_Item in _contentSectionSub.Children.OrderBy(o => o.Order))
                {

                    // A nested sub-section with a type 2 record recurses into the same grid with
                    // its own flag. parentConfiguration passes through unchanged.
                    if (_contentSectionSub_Item is Bravatec.Core.Models.Api.LearningJourney.Configuration && _config.Progress.Any(x => x.Object_Id == _contentSectionSub_Item.Id && x.Object_Type_Id == 2))
                    {
                        Bravatec.Core.Models.Api.LearningJourney.Configuration CSSI = (Bravatec.Core.Models.Api.LearningJourney.Configuration)_contentSectionSub_Item;

                        bool ShowSubProgressBar = CSSI.Properties != null && CSSI.Properties.Any(a => a.Ref.ToLower() == "progressbar" && a.Value.ToString().ToLower() == "true");

                        DrawSubSectionsAndItems(grid, parentConfiguration, CSSI, ShowSubProgressBar);

                    }


                    else if (_contentSectionSub_Item is Bravatec.Core.Models.Api.LearningJourney.Item && _config.Progress.Any(x => x.Object_Id == _contentSectionSub_Item.Id && x.Object_Type_Id == 1))
                    {
                        // A direct item needs a type 1 record and no "active" = "false" property;
                        // a null Properties list counts as active.
                        var item = (Bravatec.Core.Models.Api.LearningJourney.Item)_contentSectionSub_Item;

                        //Check the item isn't in active
                        if (item.Properties?.Find(f => f.Ref.ToLower() == "active" && f.Value.ToString().ToLower() == "false" ? true : false) != null)
                            continue;

                        // The sub-section, not the top-level section, is passed as uj_Config. The
                        // last-child margin and the connector test in DrawLearningJourneyItem are
                        // therefore measured within this sub-section.
                        DrawLearningJourneyItem(grid, _contentSectionSub, item, ShowProgressBar);
                    }

                }
            }
            else if (_contentSectionItem is Bravatec.Core.Models.Api.LearningJourney.Item && _config.Progress.Any(x => x.Object_Id == _contentSectionItem.Id && x.Object_Type_Id == 1))
            {
                // An item placed directly under a top-level section is drawn against that section
                // as its configuration.
                var item = (Bravatec.Core.Models.Api.LearningJourney.Item)_contentSectionItem;

                //Check the item isn't in active
                if (item.Properties?.Find(f => f.Ref.ToLower() == "active" && f.Value.ToString().ToLower() == "false" ? true : false) != null)
                {
                    // An inactive item adds no row at all.
                    return;
                }
                DrawLearningJourneyItem(grid, parentConfiguration, item, ShowProgressBar);
            }
        }
        /// <summary>
        /// Appends one row to a section grid for one item. The row holds an optional status column
        /// and a tappable card. The first item drawn also puts the section grid onto the journey
        /// stack.
        /// </summary>
        private void DrawLearningJourneyItem(Grid g_SectionsModal, Bravatec.Core.Models.Api.LearningJourney.Configuration uj_Config, Bravatec.Core.Models.Api.LearningJourney.Item _contentItem, bool ShowProgressBar)
        {
            // The row is added first, and the finished card is placed into this last row at the
            // end.
            g_SectionsModal.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(1, GridUnitType.Star) });
            // Hidden until the section expands. The last-child test below compares against
            // uj_Config.Children.Last() by list position, not Order, and counts children of every
            // type.
            var g_ContentModal = new Grid() { Padding = new Thickness(10, 5, 10, 0), IsVisible = false };
            //If it is the last child, add margin 10 bottom


            if (_contentItem == uj_Config.Children.Last())
                g_ContentModal.Margin = new Thickness(0, 0, 0, 10);


            // Column 0 holds the status icon and connector line. It is 40 wide when the bar is
            // shown and 0 otherwise, and no icons are created in that case.
            g_ContentModal.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(ShowProgressBar == true ? 40 : 0, GridUnitType.Absolute) });
            g_ContentModal.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(1, GridUnitType.Auto) });


            //Checking if dates aren't open yet
            var progress = 0;
            bool Locked = false;
            string LockedMessage = "";

            // Find Progress on this item
            var uj_Progress = _config.Progress.Find(f => f.Object_Id == long.Parse(_contentItem.Id.ToString()) && f.Object_Type_Id == 1);
            // The lock rules are the same as for the section header, but they use the item's type
            // 1 progress record.
            if (uj_Progress != null)
            {
                DateTime Todaydatetime = DateTime.UtcNow.Date;

                List<DependancyObject> Dependancies = _contentItem.Dependancies.OfType<DependancyObject>().ToList();
                List<DateTime?> ParsedDates = _contentItem.Dependancies
                                         .OfType<DependancyValue>()
                                         .Select(d =>
                                         {
                                             DateTime date;
                                             return DateTime.TryParseExact(d.Value, "dd/MM/yyyy", System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, out date)
                                                 ? (DateTime?)date.Date
                                                 : null;
                                         })
                                         .Where(d => d.HasValue && DateTime.Compare(d.Value, Todaydatetime) > 0)
                                         .ToList();


                progress = uj_Progress.PercentageComplete;
                Locked = (uj_Progress.Status == Bravatec.Core.Enums.TableStorage.Journeys.Status.Locked || uj_Progress.Status == Bravatec.Core.Enums.TableStorage.Journeys.Status.Paused) ? true : false;
                // As with sections, Paused locks but leaves the message empty unless a future date
                // replaces it.
                LockedMessage = uj_Progress.Status == Bravatec.Core.Enums.TableStorage.Journeys.Status.Locked ? "This item is currently locked. Please continue completing the other available items to unlock this content." : "";
                if (ParsedDates.Any())
                {
                    if (!Locked)
                        Locked = true;

                    LockedMessage = "This item is locked until " + ParsedDates.Min().Value.ToString("dd/MM/yyyy", new System.Globalization.CultureInfo("en-GB"));

                }

                else if (!Dependancies.Any() && (Locked == true && !ParsedDates.Any()))
                {
                    // A Locked or Paused item with no object dependencies and no future dates
                    // becomes tappable.
                    Locked = false;


                }
            }


            // This value is only used when the bar is shown.
            ProgressStatus status = ProgressStatus.NotStarted;
            if (ShowProgressBar)
            {
                // For example, 100 gives Complete, 0 gives NotStarted, and 45 gives Started, which
                // shows the StatusNext icon.
                status = progress == 100 ? ProgressStatus.Complete : (progress == 0 ? ProgressStatus.NotStarted : ProgressStatus.Started);

                CachedImage cil = new CachedImage
                {
                    Source = ImageSource.FromResource("Bravatec.Xamarin.Shell.Images.GreyLock.png"),
                    WidthRequest = 25, HeightRequest = 25,
                    HorizontalOptions = LayoutOptions.Center, VerticalOptions = LayoutOptions.Start,
                    DownsampleHeight = 25,
                    DownsampleWidth = 25,
                    DownsampleToViewSize = true
                };
                SvgCachedImage si = new SvgCachedImage()
                {
                    Source = status == ProgressStatus.Complete ? SvgImageSource.FromResource("Bravatec.Xamarin.Shell.Images.StatusTick.svg") : status == ProgressStatus.Started ? SvgImageSource.FromResource("Bravatec.Xamarin.Shell.Images.StatusNext.svg") : SvgImageSource.FromResource("Bravatec.Xamarin.Shell.Images.StatusNotStarted.svg"),
                    WidthRequest = 25,
                    HeightRequest = 25,
                    HorizontalOptions = LayoutOptions.Center,
                    VerticalOptions = LayoutOptions.Start,
                    DownsampleHeight = 25,
                    DownsampleWidth = 25,
                    DownsampleToViewSize = true
                };

                // A vertical connector under the icon, green when the item is complete and grey
                // otherwise. It starts 20 down, so it runs from beneath the icon.
                BoxView boxview = new BoxView() { BackgroundColor = (status == ProgressStatus.Complete ? Color.FromHex("2D864B") : Color.FromHex("B1B8BF")), HorizontalOptions = LayoutOptions.Center, VerticalOptions = LayoutOptions.FillAndExpand, WidthRequest = 10, Margin = new Thickness(0, 20, 0, 0) };

                // The connector is left off the last tracked Item of uj_Config by Order, so the
                // line stops at the final item. The set always contains the current item, so Last
                // has an element to return.
                if (_contentItem != uj_Config.Children.Where(w => w is Bravatec.Core.Models.Api.LearningJourney.Item && _config.Progress.Any(x => x.Object_Id == w.Id && x.Object_Type_Id == 1)).OrderBy(o => o.Order).Last())
                {
                    g_ContentModal.Children.Add(boxview);
                }
                // The grey lock replaces the status icon whenever the item is locked, whatever its
                // progress.
                if (Locked)
                {
                    g_ContentModal.Children.Add(cil);

                }
                else
                {
                    g_ContentModal.Children.Add(si);
                }

            }

            //ContentItem frame
            Bravatec.Xamarin.Forms.CustomFrame cf_ContentModal = new Bravatec.Xamarin.Forms.CustomFrame()
            {
                Margin = new Thickness(0, 5),
                CornerRadius = 5,
                IsClippedToBounds = true,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                BackgroundColor = Color.White
            };
            // The white card occupies column 1 beside the status column.
            g_ContentModal.Children.Add(cf_ContentModal, 1, 0);

            // Locked items are dimmed to 0.7 opacity, but they still receive taps.
            Grid g = new Grid() { BackgroundColor = Color.Transparent, Opacity = Locked ? 0.7 : 1 };

            g.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(1, GridUnitType.Star) });
            // Column 0 sizes to the text stack, and column 1 holds the thumbnail when one exists.
            g.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(5, GridUnitType.Auto) });
            g.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(1, GridUnitType.Star) });



            var sl_ContentModal = new StackLayout();
            // The "title" content entry is matched ignoring case; the declared Item parameter type
            // makes the branch below turn only on whether that entry exists.
            Content title = _contentItem.Content?.FirstOrDefault(a => a.Ref.ToLower() == "title");




            if (_contentItem is Bravatec.Core.Models.Api.LearningJourney.Item && title != null)
            {
                // Removing "amp;" turns an encoded "&amp;" into a plain "&". The "title" content
                // wins over Name when present.
                sl_ContentModal.Children.Add(new Label() { Text = title != null ? title.Value.ToString().Replace("amp;", "") : _contentItem.Name.Replace("amp;", ""), TextColor = dataManager.Options.DarkText, HorizontalOptions = LayoutOptions.Start, VerticalOptions = LayoutOptions.Center, FontSize = dataManager.Options.LargeTextSize, FontFamily = dataManager.Options.CampusTileFont });
            }
            else
            {
                // Without a title, the Name is shown with the same "amp;" removal.
                sl_ContentModal.Children.Add(new Label() { Text = _contentItem.Name.Replace("amp;", ""), TextColor = dataManager.Options.DarkText, HorizontalOptions = LayoutOptions.Start, VerticalOptions = LayoutOptions.Center, FontSize = dataManager.Options.LargeTextSize, FontFamily = dataManager.Options.CampusTileFont });

            }

            // An optional "description" content entry adds a second label below the title.
            Content description = _contentItem.Content?.FirstOrDefault(a => a.Ref.ToLower() == "description");

            if (description != null)
                sl_ContentModal.Children.Add(new Label() { Text = description.Value.ToString(), TextColor = dataManager.Options.DarkText, HorizontalOptions = LayoutOptions.Start, VerticalOptions = LayoutOptions.Center, FontSize = dataManager.Options.PrimaryTextSize });

            // This text is shown when the first action's Value is null or GetItemType throws.
            var action_Target = "Unsupported item";
            if (_contentItem.Action != null && _contentItem.Action.Count > 0)
            {
                var actionItem = (_contentItem.Action == null || _contentItem.Action == null || !_contentItem.Action.Any()) ? null : _contentItem.Action.FirstOrDefault();
                // A null Value keeps the "Unsupported item" text.
                if ((actionItem.Value != null ? actionItem.Value : null) != null)
                {
                    try
                    {
                        // Any exception from GetItemType is swallowed, leaving the default text.
                        action_Target = LearningJourneys.GetItemType(actionItem);
                    }
                    catch { }
                }

                // An empty or whitespace result from GetItemType means no action row is added.
                if (!string.IsNullOrWhiteSpace(action_Target))
                {
                    // A "progress" property on the first action overrides the record's percentage.
                    // A failed parse sets 0, so "abc" gives 0 and "100" gives 100. The status icon
                    // and connector above were already chosen from the record. The new value
                    // changes the icon below and the tap handler's lock test.
                    var prog = _contentItem.Action[0].Properties?.FirstOrDefault(a => a.Ref.ToLower() == "progress");
                    if (prog != null)
                    {
                        int value = 0;
                        int.TryParse(prog.Value.ToString(), out value);
                        progress = value;
                    }
                    var g_a = new Grid();

                    // A 20-wide icon, with the complete variant shown at 100. The label's left
                    // margin of 28 places it just right of the icon.
                    g_a.Children.Add(new SvgCachedImage()
                    {
                        Source = SvgImageSource.FromResource(progress == 100 ? "Bravatec.Xamarin.Shell.Images.JourneyItemComplete.svg" : "Bravatec.Xamarin.Shell.Images.JourneyItem.svg"),
                        WidthRequest = 20,
                        HeightRequest = 20,
                        HorizontalOptions = LayoutOptions.Start,
                        VerticalOptions = LayoutOptions.Center,
                        DownsampleHeight = 20,
                        DownsampleWidth = 20,
                        DownsampleToViewSize = true
                    });

                    g_a.Children.Add(new Label() { Text = action_Target, TextColor = dataManager.Options.DarkText, HorizontalOptions = LayoutOptions.Start, VerticalOptions = LayoutOptions.Center, FontSize = dataManager.Options.PrimaryTextSize, Margin = new Thickness(28, 0, 0, 0) });
                    sl_ContentModal.Children.Add(g_a);
                }
            }
            // A thumbnail needs Type "image", Ref "thumbnail" and a non-null Value, each text
            // compared ignoring case.
            Media Thumbnail = _contentItem.Media?.FirstOrDefault(a => a.Type.ToLower() == "image" && a.Ref.ToLower() == "thumbnail" && a.Value != null);


            if (Thumbnail != null)
            {
                // Column 1 becomes 100 wide for the thumbnail; without one it stays a star column
                // with nothing in it.
                g.ColumnDefinitions[1].Width = new GridLength(100, GridUnitType.Absolute);
                g.Children.Add(new CachedImage() { Source = ImageSource.FromUri(new Uri(Thumbnail.Value.ToString())), WidthRequest = 100, HeightRequest = 100, HorizontalOptions = LayoutOptions.Center, VerticalOptions = LayoutOptions.Start, DownsampleHeight = 100, DownsampleWidth = 100, DownsampleToViewSize = true }, 1, 0);

            }


            //ContentItem click
            cf_ContentModal.GestureRecognizers.Add(new TapGestureRecognizer()
            {
                Command = new Command(async () =>
                {
                    // A locked item with progress below 100 only shows the alert. A locked item at
                    // 100, after any action override, goes on to open normally.
                    if (Locked)
                    {
                        if (progress != 100)
                        {
                            await Application.Current.MainPage.DisplayAlert("Locked", LockedMessage, "OK");
                            return;
                        }
                    }
                    try
                    {
                        // The target id comes from the first action's "id" property, or "0" when
                        // it is absent. With no actions at all, FirstOrDefault returns null, and
                        // the dereference falls to the catch below.
                        var itemTarget = _contentItem.Action.FirstOrDefault().Properties!=null && _contentItem.Action.FirstOrDefault().Properties.Any(a => a.Ref.ToLower() == "id")?
                            _contentItem.Action.FirstOrDefault().Properties.FirstOrDefault(a => a.Ref.ToLower() == "id").Value.ToString() : "0";
                        // Convert.ToInt32 throws on a non-numeric id, which also ends in the
                        // generic alert.
                        var id = Convert.ToInt32(itemTarget);
                        
                        // The action's Value gives the table type, defaulting to 0. The cast to
                        // TableType below succeeds even for numbers that match no member.
                        var Type = Convert.ToInt32(_contentItem.Action.FirstOrDefault().Value!=null? _contentItem.Action.FirstOrDefault().Value:"0");
                        // The item's own Id, or 0 when it has none, forms the allocation URL.
                        var userItem_Id = Convert.ToInt32(_contentItem.Id.HasValue ? (object)_contentItem.Id : "0");
                        var allocationType = (TableType)Type;
                        var alloc = new Allocation() { Id = id, Type = allocationType };
                        // POSTs an Allocation built from the target id and type. Item2 of the
                        // returned tuple holds the deserialised allocation.
                        var response = await dataManager.api.CallApiAsync<Bravatec.Core.Models.Api.LearningJourney.Allocation>(string.Format("/v1/Journey/User/allocation/{0}", userItem_Id), Bravatec.Xamarin.Forms.RequestMethod.Post, alloc);
                        
                        var allocation = response.Item2;

                        // Success means a non-null allocation whose Id is not -1.
                        if (allocation != null && allocation.Id != -1)
                        {
                            // Navigation uses the target id from the action, not the returned
                            // allocation's Id, and the type's ToString as the action Value.
                            if (_contentItem.Action != null && _contentItem.Action.Count > 0)
                            {
                                //Go to the allocated item
                                var actions = new List<Bravatec.Core.Models.Api.Campus.List.Action>
                                {
                                    new Bravatec.Core.Models.Api.Campus.List.Action{Ref=_contentItem.Action.FirstOrDefault().Ref,Target=_contentItem.Action.FirstOrDefault().Target,Value=allocationType.ToString(),
                                    Properties=new List<Bravatec.Core.Models.Api.Campus.List.Property>{ new Bravatec.Core.Models.Api.Campus.List.Property{Ref="id",Value=id.ToString()} }
                                    }
                                };
                                Tile.TileAction(_contentItem.Name, actions, dataManager);
                            }
                            else
                                await Application.Current.MainPage.DisplayAlert("Coming Soon", "This item is coming soon", "OK");
                        }
                        else if (allocation != null && allocation.Id != null && (Type == (int)TableType.Fund || Type == (int)TableType.Event))
                        {
                            // Reached only for a non-null allocation whose Id is -1 and whose type
                            // is Fund or Event. Confirming navigates with the returned Id, and
                            // Cancel does nothing.
                            bool answer = await Application.Current.MainPage.DisplayAlert("Warning", "You need to book yourself onto this event for a date that suits you, if you haven't already", "Go to Events", "Cancel");
                            if (answer)

                            {
                                //Go to Learning
                                var actions = new List<Bravatec.Core.Models.Api.Campus.List.Action>
                            {
                                new Bravatec.Core.Models.Api.Campus.List.Action{Ref=_contentItem.Action.FirstOrDefault().Ref,Target=_contentItem.Action.FirstOrDefault().Target,Value=allocationType.ToString(),
                                Properties=new List<Bravatec.Core.Models.Api.Campus.List.Property>{ new Bravatec.Core.Models.Api.Campus.List.Property{Ref="id",Value=allocation.Id.ToString()} }
                                }
                            };
                                Tile.TileAction(_contentItem.Name, actions, dataManager);
                            }
                        }
                        else if (Type == (int)TableType.Sco)
                        {
                            // A Sco type that didn't succeed only shows a notice, with no
                            // navigation.
                            await Application.Current.MainPage.DisplayAlert("Training Record", "This training record needs actioning by your manager", "OK");
                        }


                        else
                        {
                            // Every other outcome, including a null allocation for other types,
                            // shows this generic message.
                            await Application.Current.MainPage.DisplayAlert("", "Oops, there appears to be an issue with this item. Please try again later or contact your administrator.", "OK");
                        }
                        allocation = null;

                    }
                    catch (Exception ex)
                    {
                        // Any exception from the request, the parsing or the navigation shows this
                        // alert, and the exception itself is dropped.
                        await Application.Current.MainPage.DisplayAlert("Oops", "There appears to be an issue with this item. Please try again later or contact your administrator", "OK");
                    }
                })
            });

            // The text stack sits in the card's column 0, left of any thumbnail.
            g.Children.Add(sl_ContentModal);


            cf_ContentModal.Content = g;

            // Fills the row appended at the start of this method.
            g_SectionsModal.Children.Add(g_ContentModal, 0, g_SectionsModal.RowDefinitions.Count - 1);

            // The first drawn item adds the section grid to the page stack, which is why sections
            // without drawn items never appear.
            if (!sl_JourneysModal.Children.Contains(g_SectionsModal))
                sl_JourneysModal.Children.Add(g_SectionsModal);



        }
        /// <summary>
        /// Only compared within this class, so the numeric values carry no meaning here.
        /// </summary>
        public enum ProgressStatus { NotStarted = 1, Started = 2, Complete = 3 };
        /// <summary>
        /// Fetches fresh journey data and replaces this control, either with a new page or inside
        /// its current LearningJourneyView.
        /// </summary>
        private async void RefreshJourney()
        {
            // Shows the overlay before the request. Both the success and the failure paths below
            // hide it again.
            ShowOverlay("Refreshing Journey");

            var response = await dataManager.api.CallApiAsync<Bravatec.Core.Models.Api.LearningJourney.UserJourney>(string.Format("/v1/Journey/user/{0}", _userjourneys.Id), Bravatec.Xamarin.Forms.RequestMethod.Get);
            // A null data makes the constructor call below throw, and the catch then only hides
            // the overlay.
            var data = response.Item2;

            try
            {
                // This local shadows the field, so this instance's _config is left as it was; the
                // new configuration goes only to the replacement view or section.
                var _config = new Bravatec.Xamarin.Forms.Classes.ConfigurationExtended(data.Configuration, data.Progress, false);



                //If the user has gone into the item clicked and is 1 nav stack deep, just update the source 
                if (Navigation.NavigationStack.Count > 2)
                {
                    // With more than two pages on the stack, a fresh LearningJourneyView is pushed
                    // and the old page is removed.
                    await Navigation.PushAsync(new LearningJourneyView(dataManager, _userjourneys, _config));
                    // Waits half a second after the push before removing the page beneath the new
                    // one.
                    await Task.Delay(500);
                    //Remove from the previous page
                    var page = Navigation.NavigationStack[Navigation.NavigationStack.Count - 2];
                    // After the push, the page second from the top is the one that was on top
                    // before.
                    Navigation.RemovePage(page);
                }
                else
                {
                    // Otherwise Parent must be a LearningJourneyView. If it is not, the cast
                    // throws, and the catch only hides the overlay.
                    var parent = (LearningJourneyView)Parent;
                    // A new section built from the refreshed configuration replaces this control,
                    // which loses its place in the visual tree.
                    parent.Content = new LearningJourneySection(dataManager, _userjourneys, _config);
                }
                HideOverlay();

            }
            catch (Exception ex)
            {
                // The failure is not reported to the user; the old content simply stays on screen.
                HideOverlay();
            }



        }
        private void ShowOverlay(string message)
        {
            // The overlay is shown and its text set only when it is currently hidden; when it is
            // already visible, the message is left unchanged.
            if (OverlayController != null && !OverlayController.IsOverlayVisible())
            {
                OverlayController.ShowOverlay();
                OverlayController.ChangeOverlayText(message);
            }
        }
        private void HideOverlay()
        {
            // Hides the overlay only when a controller exists and its overlay is showing.
            if (OverlayController != null && OverlayController.IsOverlayVisible())
                OverlayController.HideOverlay();
        }
        public ILoadingOverlayControl OverlayController
        {
            get
            {
                // Resolved through DependencyService on first use and cached. A null result is not
                // stored, so the next access asks again.
                return _overlayController ?? (_overlayController = DependencyService.Get<ILoadingOverlayControl>());
            }
        }
    }
}
