/*
 * Builds a scrollable page for one level of a learning journey from a Configuration and the user's
 * progress records. Everything goes into one vertical stack in this order: an optional progress
 * bar, a banner, content labels, a tile per child section, a card per child item, and a refresh
 * control. Sections and items appear only when a progress record matches them, and that record's
 * status plus their dependencies decide whether they are locked. Tapping a section pushes a nested
 * LearningJourneyGridView for it. Tapping an item requests an allocation from the API and then
 * runs the item's action through Tile.TileAction, and refresh reloads the journey and replaces the
 * current pages.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Bravatec.Xamarin.Forms;
using Bravatec.Core.Models.Api.LearningJourney;
using Xamarin.Forms;
using Bravatec.Xamarin.Forms.Classes;
using SkiaSharp;
using SkiaSharp.Views.Forms;
using Bravatec.Xamarin.Shell.Classes;
using Bravatec.Core.Enums.Sql;
using System.Globalization;
using Item = Bravatec.Core.Models.Api.LearningJourney.Item;

namespace Bravatec.Xamarin.Shell.Controls.Widgets
{
    /// <summary>
    /// A Grid whose only child is a ScrollView, so the whole journey level scrolls as one column.
    /// All layout is built once in the constructor, and the view does not rebuild itself later.
    /// RefreshJourney replaces the page instead of updating this instance.
    /// </summary>
    public class LearningJourneyGrid : Grid
    {

        #region Declarations

        /// <summary>
        /// Supplies the colours, fonts and text sizes from Options, plus the api client used for
        /// the allocation and refresh calls.
        /// </summary>
        private DataManager dataManager;
        Api api = new Api(null, null);

        /// <summary>
        /// The single vertical stack that every banner, label, tile, card and the refresh control
        /// is appended to. It becomes the ScrollView content.
        /// </summary>
        StackLayout sl_JourneysModal;

        Core.Models.Api.Campus.Widget.LearningJourney widget;
        /// <summary>
        /// Holds the Progress list that every section and item lookup is matched against. Both
        /// Object_Id and Object_Type_Id are used for matching.
        /// </summary>
        ConfigurationExtended _ConfigExt;
        /// <summary>
        /// The configuration node whose own media, content and children this view renders.
        /// </summary>
        Configuration _Config;
        /// <summary>
        /// Passed unchanged to nested views and used as the route id when the journey is reloaded.
        /// </summary>
        int JourneyId;
        string progress = "0";

        #endregion

        /// <summary>
        /// Builds the whole view immediately. SelectedConfig is dereferenced without a null check,
        /// so callers are expected to pass the node to render. _ConfigExtended supplies the
        /// progress records, and dm supplies styling and the API client.
        /// </summary>
        public LearningJourneyGrid(DataManager dm, int Journey_Id, ConfigurationExtended _ConfigExtended = null, Configuration SelectedConfig = null)
        {
            dataManager = dm;

            BackgroundColor = Color.LightGray;
            _ConfigExt = _ConfigExtended;
            _Config = SelectedConfig;
            JourneyId = Journey_Id;

            var scroller = new ScrollView();

            sl_JourneysModal = new StackLayout
            {

                Spacing = 0,
                Padding = 5,
                BackgroundColor = Color.White
            };

          

            // The bar is added only when a property with Ref "progressbar" has the value "true",
            // compared case-insensitively.
            if (_Config.Properties != null && _Config.Properties.Any(a => a.Ref.ToLower() == "progressbar" && a.Value.ToString().ToLower() == "true"))
            {

                int percentageComplete = 0;
                // Looks up this node's own progress record, using type id 2, the same type id used
                // below when matching child configurations. If no record exists, the bar stays at
                // 0.
                var progress = _ConfigExtended.Progress.Find(f => { return (f.Object_Id == _Config.Id && f.Object_Type_Id == 2); });

                if (progress != null)
                {
                    percentageComplete = progress.PercentageComplete;
                }
                // ProgressBar expects a value from 0 to 1, so the stored percentage is divided by
                // 100. For example, a value of 45 becomes a Progress of 0.45.
                this.sl_JourneysModal.Children.Add(new ProgressBar
                {
                    Progress = Convert.ToDouble(percentageComplete) / 100,
                    ProgressColor = Color.DarkGreen
                });

            }

            // Uses the first media entry whose Type is "image" in any case and whose Ref is
            // exactly "banner" with a non-null Value. Entries with a null Type or Ref are skipped
            // rather than allowed to throw.
            var banner = _Config.Media?.FirstOrDefault(w => w.Type != null && w.Ref != null && w.Type.ToLower() == "image" && w.Ref == "banner" && w.Value != null);
            if (banner != null)
            { 
                sl_JourneysModal.Children.Add(new Image { Source = ImageSource.FromUri(new Uri($"{banner.Value}")), HeightRequest = 120, HorizontalOptions = LayoutOptions.FillAndExpand, Aspect = Aspect.Fill });
            }
            
            // Draw content first
            if (_Config.Content != null && _Config.Content.Any())
            {
                // Each content entry becomes one large label in list order. These labels appear
                // above all section tiles and item cards.
                foreach (var content in _Config.Content)
                {
                    
                    // we'll just add a label.
                    sl_JourneysModal.Children.Add(new Label 
                    {
                        Text = content.Value.ToString(),
                        TextColor = dataManager.Options.DarkText,
                        HorizontalOptions = LayoutOptions.Start,
                        VerticalOptions = LayoutOptions.End,
                        FontSize = dataManager.Options.LargeTextSize,
                        FontFamily = dataManager.Options.CampusTileFont,
                        Margin = new Thickness(10)
                    } );
                }

            }

            // Draw items next
            try
            {

                // First up we need to recurse down configs
                foreach (var item in _Config.Children.Where(w => w.GetType() == typeof(Core.Models.Api.LearningJourney.Configuration) && _ConfigExtended.Progress.Any( x => x.Object_Id == w.Id && x.Object_Type_Id == 2 )).OrderBy(o => o.Order).ThenBy(t => t.Name))
                {

                    // The Where clause above already requires the exact runtime type
                    // Configuration, so this cast cannot fail. The filter also requires a type-2
                    // progress record and sorts by Order, then by Name.
                    var uj_Config = (Configuration)item; // avoids any potential conversion issues.
                    // Copies the node into a ContentConfigration so that Locked and LockedMessage
                    // can be set per tile. The tap handler below captures this copy and reads its
                    // lock state when the tile is tapped.
                    var cc = new ContentConfigration
                    {
                        Children = uj_Config.Children,
                        Content = uj_Config.Content,
                        Dependancies = uj_Config.Dependancies,
                        Id = uj_Config.Id,
                        Media = uj_Config.Media,
                        Name = uj_Config.Name,
                        Order = uj_Config.Order,
                        Parent_Id = uj_Config.Parent_Id,
                        Parent_Type_Id = uj_Config.Parent_Type_Id,
                        Properties = uj_Config.Properties,
                        Status = uj_Config.Status
                    };
                    // A child with an empty Properties list is not drawn at all, even when it has
                    // a progress record.
                    if (uj_Config.Properties.Any())
                    {
                        //first we need to confirm if the configuration is set to active or not
                        var configuration_Active = uj_Config.Properties.FirstOrDefault(w => w.Ref == "active");
                        // If there is no "active" property, or its value is null, the result is
                        // null. Only an explicit "false", in any case, hides the section. Items
                        // below work the other way and need an explicit "true".
                        var _active_string = configuration_Active?.Value?.ToString().ToLower();
                        if (_active_string != "false")
                        {
                            // Re-fetches the record for this child with type id 2. The Id is
                            // compared as a long after going through its string form.
                            var progress = _ConfigExt.Progress.Find(f => { return (f.Object_Id == long.Parse(cc.Id.ToString()) && f.Object_Type_Id == 2); });
                            // Today's UTC date with no time part. Date dependencies are compared
                            // against it, so a date equal to today does not lock the section.
                            DateTime utcNow = DateTime.UtcNow.Date;
                            if (progress != null)
                            {

                                // Object dependencies are only counted here. Their presence
                                // decides whether a Locked status from the server is kept.
                                var dependancyObjects = uj_Config.Dependancies.OfType<DependancyObject>().ToList();

                                // Keeps only date dependencies that parse exactly as
                                // day/month/year and fall after today. Values that fail to parse,
                                // or dates today or earlier, are dropped. For example, a value
                                // dated three days ahead is kept, and yesterday's date is removed.
                                var dependacyValues = uj_Config.Dependancies.OfType<DependancyValue>().Select(d => {
                                    DateTime parsedDateTime;
                                    if (!DateTime.TryParseExact(d.Value, "dd/MM/yyyy", CultureInfo.InvariantCulture, DateTimeStyles.None, out parsedDateTime))
                                        return (DateTime?)null;
                                    return parsedDateTime.Date;
                                }).Where(d => d.HasValue && DateTime.Compare(d.Value, utcNow) > 0).ToList();

                                // Both Locked and MissedDeadline statuses lock the tile. Only
                                // Locked gets an explanatory message, so MissedDeadline starts
                                // with an empty message.
                                cc.Locked = progress.Status == Bravatec.Core.Enums.TableStorage.Journeys.Status.Locked || progress.Status == Bravatec.Core.Enums.TableStorage.Journeys.Status.MissedDeadline;
                                cc.LockedMessage = progress.Status == Bravatec.Core.Enums.TableStorage.Journeys.Status.Locked ? "This section is currently locked. Please continue completing the other available items to unlock this content." : "";

                                // Any future date locks the tile whatever its status, and the
                                // message shows the earliest such date. For example, dates 5 and
                                // 10 days ahead produce a message with the 5-day date, formatted
                                // with en-GB rules as dd/MM/yyyy.
                                if (dependacyValues.Any())
                                {
                                    if (!cc.Locked) { cc.Locked = true; }
                                    cc.LockedMessage = $"This section is locked until {dependacyValues.Min().Value.ToString("dd/MM/yyyy", new CultureInfo("en-GB"))}";
                                }
                                else if (!dependancyObjects.Any() && cc.Locked && !dependacyValues.Any())
                                {
                                    cc.Locked = false;
                                }
                            }

                            // Tile container. Locked tiles are dimmed to 70% opacity, and unlocked
                            // tiles are fully opaque.
                            var frame = new Grid
                            {
                                Padding = 5,
                                RowSpacing = 0,
                                BackgroundColor = Color.Transparent,
                                Opacity = cc.Locked ? 0.7 : 1
                            };
                            // Row 0 has zero height, so every visible element of the tile is
                            // placed in row 1.
                            frame.RowDefinitions.Add(
                                new RowDefinition { Height = new GridLength(0, GridUnitType.Absolute) }
                            );
                            // Row 1 is as tall as the main page is wide at build time. This makes
                            // each tile roughly square, and the size does not follow later width
                            // changes.
                            frame.RowDefinitions.Add(
                                new RowDefinition { Height = new GridLength(Application.Current.MainPage.Width, GridUnitType.Absolute) }
                            );


                            var coloredBox = new BoxView
                            {
                                CornerRadius = 5,
                                BackgroundColor = Color.White,
                                HorizontalOptions = LayoutOptions.Fill,
                                VerticalOptions = LayoutOptions.Fill
                            };
                            // This white box is added first so it sits underneath the thumbnail,
                            // gradient, title and tap layer, which are added to the same cell
                            // later.
                            frame.Children.Add(coloredBox, 0, 1);

                            // Get Media item
                            var media = uj_Config.Media?.FirstOrDefault(a => { return (a.Ref.ToLower() == "thumbnail" && a.Value != null); });
                            if (media != null)
                            {
                                frame.Children.Add(
                                new Image
                                {
                                    Source = ImageSource.FromUri(new Uri($"{media.Value}")),
                                    HeightRequest = Application.Current.MainPage.Width,
                                    HorizontalOptions = LayoutOptions.FillAndExpand,
                                    VerticalOptions = LayoutOptions.CenterAndExpand,
                                    Aspect = Device.Idiom == TargetIdiom.Tablet ? Aspect.AspectFill : Aspect.AspectFill
                                }
                                , 0, 1);
                            }
                            

                            // The gradient is added before the title label, so the label draws on
                            // top of the darkened bottom edge.
                            if (dataManager.Options.ShowCampusTileGradient)
                            {
                                // The ClassId "ShadowBottom" is what makes
                                // CanvasView_PaintShadowGradient draw the gradient from
                                // transparent at the top to opaque black at the bottom.
                                var shadowGradientBottom = new SKCanvasView
                                {
                                    ClassId = "ShadowBottom",
                                    HeightRequest = 100,
                                    VerticalOptions = LayoutOptions.End
                                };
                                shadowGradientBottom.PaintSurface += CanvasView_PaintShadowGradient;
                                frame.Children.Add(shadowGradientBottom, 0, 1);
                            }

                            // The section name is drawn at the bottom left. The 50-unit right
                            // margin keeps long names away from the tile's right edge.
                            frame.Children.Add(
                                new Label
                                {
                                    Text = uj_Config.Name,
                                    TextColor = dataManager.Options.MenuTilesTitleColour,
                                    HorizontalOptions = LayoutOptions.Start,
                                    VerticalOptions = LayoutOptions.End,
                                    FontSize = dataManager.Options.LargeTextSize,
                                    FontFamily = dataManager.Options.CampusTileFont,
                                    Margin = new Thickness(15, 10, 50, 10)
                                }
                            , 0, 1);

                            // Makes the background box span both rows. Because row 0 has zero
                            // height, this makes no visible difference to the size.
                            Grid.SetRowSpan(coloredBox, frame.RowDefinitions.Count);


                            // Now draw a button over the top of the grid and config options to make it fully clickable
                            var boxView = new BoxView
                            {
                                BackgroundColor = Color.Transparent,
                                HorizontalOptions = LayoutOptions.Fill,
                                HeightRequest = 200,
                                ClassId = uj_Config.Id.ToString()
                            };
                            frame.Children.Add(boxView, 0, 1);

                            // Locked tiles show their message instead of navigating. For
                            // MissedDeadline without a date dependency, that message is empty.
                            boxView.GestureRecognizers.Add(new TapGestureRecognizer
                            {
                                Command = new Command(async () =>
                                { 
                                    if (cc.Locked)
                                    {
                                        // show message rather than allowing the rest of this to run.
                                        await Application.Current.MainPage.DisplayAlert("Locked", cc.LockedMessage, "OK");
                                    }
                                    else
                                    {
                                        // Disabling the tap layer while PushAsync is awaited stops
                                        // a quick second tap from pushing the same page twice.
                                        boxView.IsEnabled = false;
                                        // Opens the same kind of view for the tapped child. This
                                        // is how the journey tree is walked one level at a time.
                                        await Navigation.PushAsync(new LearningJourneyGridView(dataManager, JourneyId, _ConfigExtended, uj_Config));
                                        boxView.IsEnabled = true;
                                    }
                                })
                            });


                            // The lock icon sits top-right and is added last, so it draws above
                            // every other element in the tile.
                            if (cc.Locked)
                            {
                                frame.Children.Add(
                                    new Image
                                    {
                                        Source = ImageSource.FromResource("Bravatec.Xamarin.Shell.Images.ItemLock.png"),
                                        HeightRequest = 30,
                                        WidthRequest = 30,
                                        HorizontalOptions = LayoutOptions.End,
                                        VerticalOptions = LayoutOptions.Start,
                                        Aspect = Aspect.AspectFit
                                    }
                                    , 0, 1);
                            }
                            // Section tiles are appended before any item card, so sections always
                            // come first within this level.
                            sl_JourneysModal.Children.Add(frame);
                        }
                    }
                    
                }

                // Items are matched with `is Item`, so subclasses count too, and they need a
                // type-1 progress record. They are sorted by Order only, and ties keep their
                // source order.
                var orderedVar = _Config.Children.Where(w => w is Item && _ConfigExtended.Progress.Any( x => x.Object_Id == w.Id && x.Object_Type_Id == 1 )).OrderBy(o => o.Order);

                foreach (var item in orderedVar)
                {
                    Item j_Item = (Item)item;

                    // Copies the item into a ContentItem so that DrawLearningJourneyItem can set
                    // Locked and LockedMessage on it without changing the source model.
                    ContentItem _contentItem = new ContentItem()
                    {
                        Action = j_Item.Action,
                        Content = j_Item.Content,
                        Id = j_Item.Id,
                        Media = j_Item.Media,
                        Name = j_Item.Name,
                        Properties = j_Item.Properties,
                        Dependancies = j_Item.Dependancies,
                        Parent_Id = j_Item.Parent_Id,
                        Parent_Type_Id = j_Item.Parent_Type_Id,
                        Order = j_Item.Order
                    };
                    // Each active item becomes a card appended to the same stack, directly after
                    // the section tiles.
                    DrawLearningJourneyItem(sl_JourneysModal, _contentItem);
                }
            }
            catch (Exception ex)
            {
                // An exception anywhere in the section or item loops stops further tiles from
                // being added. Construction still continues, so the refresh control is always
                // added.
                ex.ToString();
            }

            // The stack is attached before the refresh control is appended. This still works,
            // because the ScrollView holds the stack itself, and later additions show up in it.
            scroller.Content = sl_JourneysModal;

            // A centered horizontal row holding an icon and a "Refresh" label. It is added last,
            // so it appears below every tile and card.
            var refreshGrid = new StackLayout()
            {
                Margin = new Thickness(0, 10),
                HorizontalOptions = LayoutOptions.Center,
                Orientation = StackOrientation.Horizontal
            };

            refreshGrid.Children.Add(new Image
            {
                Source = ImageSource.FromResource("Bravatec.Xamarin.Shell.Images.refresh.png"),
                HeightRequest = 35,
                WidthRequest = 35,
                HorizontalOptions = LayoutOptions.End,
                VerticalOptions = LayoutOptions.Center,
                Aspect = Aspect.AspectFit
            });

            refreshGrid.Children.Add(
                new Label
                {
                    Text = "Refresh",
                    TextColor = dataManager.Options.DarkText,
                    HorizontalOptions = LayoutOptions.Start,
                    VerticalOptions = LayoutOptions.Center,
                    FontSize = dataManager.Options.PrimaryTextSize,
                    FontFamily = dataManager.Options.CampusTileFont
                }
            );

            sl_JourneysModal.Children.Add(refreshGrid);

            // The recognizer is on the whole row, so tapping either the icon or the label starts
            // the reload.
            refreshGrid.GestureRecognizers.Add(new TapGestureRecognizer
            {
                Command = new Command(() =>
                {

                    RefreshJourney();

                })
            }
            );

            // The ScrollView is this grid's only child, so it fills the control.
            this.Children.Add(scroller);


        }
   
        /// <summary>
        /// Appends one card for an item to sl_ItemsModal. The item must have an "active" property
        /// equal to "true" (case-insensitive). Items with no such property are skipped, unlike
        /// sections, where a missing flag still shows the tile.
        /// </summary>
        private void DrawLearningJourneyItem(StackLayout sl_ItemsModal, ContentItem _contentItem)
        {
            if (_contentItem.Properties?.Find(f => f.Ref.ToLower() == "active" && f.Value.ToString().ToLower() == "true") != null )
            {

                new ItemExtended(_contentItem, _ConfigExt.Progress);

                try
                {

                    // Uses only the first action. Its Value is later read as the numeric target
                    // type, and its Properties provide the allocation id.
                    var _action = (_contentItem.Action != null && _contentItem.Action != null && _contentItem.Action.Any()) ? _contentItem.Action.FirstOrDefault() : null;
                    
                    // This default label remains when there is no usable action or when
                    // GetItemType throws.
                    var itemType = "Unsupported item";
                    // Stays 0 when there is no progress record. Only exactly 100 shows the
                    // completed badge and the completed icon.
                    int percentageComplete = 0;
                    // Item progress is matched with type id 1, the same type id used when the item
                    // list was filtered.
                    var progress = _ConfigExt.Progress.Find(f => { return (f.Object_Id == long.Parse(_contentItem.Id.ToString()) && f.Object_Type_Id == 1); });

                    if (progress != null)
                    {
                        var utcNow = DateTime.UtcNow.Date;

                        // Get a list of all dependancies on this activity. We can then check it has actually been completed
                        var dependancyObjects = _contentItem.Dependancies.OfType<DependancyObject>().ToList();
                        // Keeps only date dependencies that parse exactly as day/month/year and
                        // fall strictly after today's UTC date. Unparsable values and dates that
                        // are today or earlier are dropped.
                        var dependacyValues = _contentItem.Dependancies.OfType<DependancyValue>().Select(d => {
                            DateTime parsedDateTime;
                            if (!DateTime.TryParseExact(d.Value, "dd/MM/yyyy", CultureInfo.InvariantCulture, DateTimeStyles.None, out parsedDateTime))
                                return (DateTime?)null;
                            return parsedDateTime.Date;
                        }).Where(d => d.HasValue && DateTime.Compare(d.Value, utcNow) > 0).ToList();

                        percentageComplete = progress.PercentageComplete;
                        // The rules match the section tiles. Locked and MissedDeadline both lock
                        // the item, and only Locked gets a message.
                        _contentItem.Locked = progress.Status == Bravatec.Core.Enums.TableStorage.Journeys.Status.Locked || progress.Status == Bravatec.Core.Enums.TableStorage.Journeys.Status.MissedDeadline;
                        _contentItem.LockedMessage = progress.Status == Bravatec.Core.Enums.TableStorage.Journeys.Status.Locked ? "This item is currently locked. Please continue completing the other available items to unlock this content." : "";

                        // Any future date locks the item and shows the earliest date. For example,
                        // dates 2 and 7 days ahead produce a message with the 2-day date,
                        // formatted as dd/MM/yyyy.
                        if (dependacyValues.Any())
                        {
                            if (!_contentItem.Locked) { _contentItem.Locked = true; }
                            _contentItem.LockedMessage = $"This item is locked until {dependacyValues.Min().Value.ToString("dd/MM/yyyy", new CultureInfo("en-GB"))}";
                        }
                        else if (!dependancyObjects.Any() && _contentItem.Locked && !dependacyValues.Any())
                        {
                            _contentItem.Locked = false;
                        }
                    }

                    // Rounded white card that clips its content to the rounded corners. The
                    // negative padding pulls the content out to the frame's edges.
                    var frame = new CustomFrame
                    {
                        Margin = new Thickness(7, 5),
                        CornerRadius = 5,
                        IsClippedToBounds = true,
                        HorizontalOptions = LayoutOptions.FillAndExpand,
                        BackgroundColor = Color.White,
                        Padding = new Thickness(-10)
                    };

                    // Outer grid to hold Image and Inner StackLayout
                    var outerGrid = new Grid
                    {
                        BackgroundColor = Color.Transparent,
                        Margin = 10,
                        RowSpacing = 5,
                        Opacity = _contentItem.Locked ? 0.7 : 1
                    };
                    // Row 0 is fixed at 120 units for the image and overlays. Row 1 sizes itself
                    // to the title, description and type text.
                    outerGrid.RowDefinitions.Add(
                        new RowDefinition { Height = new GridLength(120, GridUnitType.Absolute) }
                    );
                    outerGrid.RowDefinitions.Add(
                        new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) }
                    );

                    // GetItemType is consulted only when the action has at least one property and
                    // a non-null Value. Any exception it throws is ignored, and the default label
                    // is kept.
                    if (_action != null && _action.Properties != null && _action.Properties.Any())
                    {
                        if ((_action.Value != null ? _action.Value : null) != null)
                        {
                            try
                            {
                                itemType = LearningJourneys.GetItemType(_action);
                            }
                            catch
                            {
                            }
                        }
                    }

                    // Media
                    var media = _contentItem.Media?.FirstOrDefault(a => { return (a.Type.ToLower() == "image" && a.Ref.ToLower() == "thumbnail"); });

                    // An item with no thumbnail, or one with a null value, falls back to a fixed
                    // placeholder image so the card layout stays the same.
                    if (media == null || media.Value == null)
                    {
                        media = new Core.Models.Api.LearningJourney.Media { Value = "https://cdn.campus.example/assets/NoMedia.png" };
                    }

                    // display a larger image.
                    outerGrid.Children.Add(
                        new BoxView { HorizontalOptions = LayoutOptions.Fill, VerticalOptions = LayoutOptions.Fill, CornerRadius = new CornerRadius(5,5,0,0), BackgroundColor = Color.FromHex("E9EAEC") }
                    );
                     // The image is placed in row 0 and cropped to fill 120 units of height at a
                     // 400-unit width request.
                     outerGrid.Children.Add(
                        new Image
                        {
                            Source = ImageSource.FromUri(new Uri($"{media.Value}")),
                            WidthRequest = 400,
                            HeightRequest = 120,
                            Aspect = Aspect.AspectFill,
                            HorizontalOptions = LayoutOptions.Start,
                            VerticalOptions = LayoutOptions.Start
                        }
                        , 0, 0
                    );

                    // The completed badge is made of a green pill, a white tick and the
                    // "Completed" label, all in row 0. Children are stacked in the order they are
                    // added, so each part draws over the previous one.
                    if (percentageComplete == 100)
                    {

                        // Tick Box
                        outerGrid.Children.Add(
                            new BoxView
                            {
                                HeightRequest = 30,
                                WidthRequest = 100,
                                Margin = new Thickness(5,5,0,0),
                                BackgroundColor = Color.FromHex("2d864b"),
                                HorizontalOptions = LayoutOptions.Start,
                                VerticalOptions = LayoutOptions.Start,
                                CornerRadius = 15
                            }
                        );

                        // Tick
                        outerGrid.Children.Add(
                            new FFImageLoading.Svg.Forms.SvgCachedImage
                            {
                                Source = FFImageLoading.Svg.Forms.SvgImageSource.FromResource("Bravatec.Xamarin.Shell.Images.JourneyItemCompleteWhite.svg"),
                                WidthRequest = 20,
                                HeightRequest = 20,
                                HorizontalOptions = LayoutOptions.Start,
                                VerticalOptions = LayoutOptions.Start,
                                DownsampleHeight = 20,
                                DownsampleWidth = 20,
                                DownsampleToViewSize = true,
                                Margin = new Thickness(10, 10, 0, 0)
                            }
                        );

                        // Auto Complete Text
                        outerGrid.Children.Add(
                            new Label
                            {
                                Text = "Completed",
                                TextColor = Color.White,
                                HorizontalOptions = LayoutOptions.Start,
                                VerticalOptions = LayoutOptions.Start,
                                FontSize = dataManager.Options.PrimaryTextSize,
                                Margin = new Thickness(35, 12, 0, 0)
                            }
                        );

                    }

                    // The lock icon is added after the badge, so on a locked, completed item it
                    // draws on top in the top-right corner.
                    if (_contentItem.Locked)
                    {
                        outerGrid.Children.Add(
                            new Image
                            {
                                Source = ImageSource.FromResource("Bravatec.Xamarin.Shell.Images.ItemLock.png"),
                                HeightRequest = 30,
                                WidthRequest = 30,
                                HorizontalOptions = LayoutOptions.End,
                                VerticalOptions = LayoutOptions.Start,
                                Aspect = Aspect.AspectFit
                            }
                            , 0, 0
                        );
                    }

                    // Create the rest of the StackLayout that has the title, description
                    var sl_item = new StackLayout
                    {
                        Margin = 10
                    };

                    // Check if we have a title first. we may need to fall back on content name.
                    var title = _contentItem.Content?.FirstOrDefault(a => a.Ref.ToLower() == "title");

                    // Removing "amp;" turns an HTML-escaped "&amp;" into "&". It also removes the
                    // text "amp;" wherever it appears. The title Ref wins, and the item name is
                    // the fallback.
                    sl_item.Children.Add(
                        new Label
                        {
                            Text = (title != null) ? title.Value.ToString().Replace("amp;","") : _contentItem.Name.Replace("amp;", ""),
                            TextColor = dataManager.Options.DarkText,
                            HorizontalOptions = LayoutOptions.Start,
                            VerticalOptions = LayoutOptions.Center,
                            FontSize = dataManager.Options.LargeTextSize,
                            FontFamily = dataManager.Options.CampusTileFont
                        }
                    );
                    

                    // A description label is added only when a description entry exists. It gets
                    // the same "amp;" removal as the title.
                    var description = _contentItem.Content?.FirstOrDefault(a => a.Ref.ToLower() == "description");

                    if (description != null)
                    {
                        sl_item.Children.Add(
                            new Label
                            {
                                Text = description.Value.ToString().Replace("amp;",""),
                                TextColor = dataManager.Options.DarkText,
                                HorizontalOptions = LayoutOptions.Start,
                                VerticalOptions = LayoutOptions.Center,
                                FontSize = dataManager.Options.PrimaryTextSize
                            }
                        );
                    }

                    // The icon and the type label share one cell. The label's 28-unit left margin
                    // moves it past the 20-unit icon, so the two do not overlap.
                    Grid itemType_Grid = new Grid();
                    // Add Item Icon and type

                    itemType_Grid.Children.Add(
                        new FFImageLoading.Svg.Forms.SvgCachedImage
                        {
                            Source = percentageComplete == 100 ? FFImageLoading.Svg.Forms.SvgImageSource.FromResource("Bravatec.Xamarin.Shell.Images.JourneyItemComplete.svg") : FFImageLoading.Svg.Forms.SvgImageSource.FromResource("Bravatec.Xamarin.Shell.Images.JourneyItem.svg"),
                            WidthRequest = 20,
                            HeightRequest = 20,
                            HorizontalOptions = LayoutOptions.Start,
                            VerticalOptions = LayoutOptions.Center,
                            DownsampleHeight = 20,
                            DownsampleWidth = 20,
                            DownsampleToViewSize = true
                        }
                    );
                    
                    itemType_Grid.Children.Add(
                        new Label
                        {
                            Text = itemType,
                            TextColor = dataManager.Options.DarkText,
                            HorizontalOptions = LayoutOptions.Start,
                            VerticalOptions = LayoutOptions.Center,
                            FontSize = dataManager.Options.PrimaryTextSize,
                            Margin = new Thickness(28, 0, 0, 0)
                        }
                    );

                    sl_item.Children.Add(itemType_Grid);

                    // The title, description and type block goes in row 1, below the 120-unit
                    // image row.
                    outerGrid.Children.Add(sl_item, 0, 1);

                    // The recognizer is on the whole card. Taps on a locked item show the lock
                    // message and do not call the API.
                    frame.GestureRecognizers.Add(new TapGestureRecognizer
                    {
                        Command = new Command(async () =>
                        {
                            try
                            {
                                // Locked is read when the tap happens, from the ContentItem
                                // captured by this closure.
                                if (_contentItem.Locked)
                                {
                                    // show message rather than allowing the rest of this to run.
                                    await Application.Current.MainPage.DisplayAlert("Locked", _contentItem.LockedMessage, "OK");
                                }
                                else
                                {
                                    // The card stays disabled while the allocation request and its
                                    // follow-up run. Every exit path below turns it back on.
                                    frame.IsEnabled = false;

                                    // The action's Value is taken as a numeric target and cast to
                                    // TableType. A missing action gives 0. A non-numeric value
                                    // throws, which lands in the catch below and shows the "Oops"
                                    // alert.
                                    var actionTargetInt = _action?.Value != null ? _action.Value : "0"; //action target is type!
                                    var actionTarget = Convert.ToInt32(actionTargetInt);
                                    var tableType = (TableType)actionTarget;

                                    // The allocation id comes from the action property with Ref
                                    // "id", in any case, or from "0" if that property is missing.
                                    // A non-numeric id also throws into the catch.
                                    var allocationType = new Allocation
                                    {
                                        Id = Convert.ToInt64(_action?.Properties?.FirstOrDefault(a => a.Ref.ToLower() == "id")?.Value != null ? _action?.Properties?.FirstOrDefault(a => a.Ref.ToLower() == "id")?.Value : "0"),
                                        Type = tableType
                                    };

                                    // POSTs the allocation for this item. A null item Id is sent
                                    // in the route as "0". The response is a tuple whose second
                                    // element is the returned Allocation.
                                    var headerData = await dataManager.api.CallApiAsync<Allocation>($"/v1/Journey/User/allocation/{(_contentItem.Id.HasValue ? (object)_contentItem.Id : "0")}", RequestMethod.POST, allocationType);

                                    var journeyAllocation = headerData.Item2;

                                    // Need to check if this item also has a dependancy on it and also an invitation id to ensure we carry out the first course of action.
                                    if (journeyAllocation != null && (journeyAllocation.Id != null && journeyAllocation.Id != -1))
                                    {
                                        // check if there's an action list assoicated to the journey and if so, trigger it. 
                                        if (_contentItem.Action != null && _contentItem.Action.Count > 0)
                                        {
                                            // Rebuilds the action for Tile.TileAction. It keeps
                                            // the first action's Ref and Target, replaces Value
                                            // with the TableType name and sets its id property to
                                            // the allocation id. For example, an allocation with
                                            // Id 512 becomes an "id" property with the value
                                            // "512".
                                            List<Core.Models.Api.Campus.List.Action> myactionList = new List<Core.Models.Api.Campus.List.Action>() 
                                            {
                                                new Core.Models.Api.Campus.List.Action
                                                {
                                                    Ref = _contentItem.Action.FirstOrDefault().Ref,
                                                    Target = _contentItem.Action.FirstOrDefault().Target,
                                                    Value = tableType.ToString(),
                                                    Properties = new List<Core.Models.Api.Campus.List.Property>
                                                    {
                                                        new Core.Models.Api.Campus.List.Property
                                                        {
                                                            Ref = "id",
                                                            Value = journeyAllocation.Id.ToString()
                                                        }
                                                    }
                                                }
                                            };

                                            Tile.TileAction(_contentItem.Name, myactionList, dataManager);
                                        }
                                        else
                                        {

                                            // An item with an allocation but no actions gets a
                                            // placeholder alert instead of an action.
                                            await Application.Current.MainPage.DisplayAlert("Coming Soon", $"This item is coming soon", "OK");

                                        }

                                        frame.IsEnabled = true;
                                    }
                                    // Carry out secondary stuff.
                                    else
                                    {

                                        // Check if it's an app course, redirect to events.
                                        // check if this is a course or event
                                        if(journeyAllocation?.Id != null && ((actionTarget == 41 || (actionTarget == 20)))) // event or app course.
                                        {
                                            // DisplayAlert with accept and cancel buttons returns
                                            // true only when "Go to Events" is chosen. Cancel
                                            // closes the alert and leaves the card re-enabled.
                                            if (await Application.Current.MainPage.DisplayAlert("Warning",$"You need to book yourself onto this event for a date that suits you, if you haven't already", "Go to Events", "Cancel"))
                                            {
                                                List<Core.Models.Api.Campus.List.Action> myactionList = new List<Core.Models.Api.Campus.List.Action>()
                                                {
                                                    new Core.Models.Api.Campus.List.Action
                                                    {
                                                        // A target of 41 or 20 could only have come from the
                                                        // first action's Value. That means Action is
                                                        // non-empty here, and FirstOrDefault returns an
                                                        // element.
                                                        Ref = _contentItem.Action.FirstOrDefault().Ref,
                                                        Target = _contentItem.Action.FirstOrDefault().Target,
                                                        Value = tableType.ToString(),
                                                        Properties = new List<Core.Models.Api.Campus.List.Property>
                                                        {
                                                            new Core.Models.Api.Campus.List.Property
                                                            {
                                                                Ref = "id",
                                                                Value = journeyAllocation.Id.ToString()
                                                            }
                                                        }
                                                    }
                                                };

                                                Tile.TileAction(_contentItem.Name, myactionList, dataManager);
                                            }
                                        }
                                        else if (actionTarget == 81)
                                        {
                                            // Target 81 shows an information message only, and
                                            // nothing is navigated.
                                            await Application.Current.MainPage.DisplayAlert("Training Record", $"This training record needs actioning by your manager", "OK");
                                            
                                        }
                                        else
                                        {

                                            // Every other unready allocation, including a null
                                            // response, ends with a generic error alert.
                                            await Application.Current.MainPage.DisplayAlert("", $"Oops, there appears to be an issue with this item. Please try again later or contact your administrator.", "OK");
                                        
                                           
                                        }

                                        frame.IsEnabled = true;
                                    }
                                }
                            }
                            catch (Exception ex)
                            {
                                // Any exception in the tap flow, such as a failed API call or a
                                // non-numeric action value, shows a generic alert and re-enables
                                // the card so it can be tapped again.
                                await Application.Current.MainPage.DisplayAlert("Oops", $"Unable to action this item click", "OK");
                                frame.IsEnabled = true;
                            }
                        })
                    });
                    // The outer grid is attached to the frame only after all its children and the
                    // tap recognizer exist. The finished card is then appended to the caller's
                    // stack.
                    frame.Content = outerGrid; //add to outer grid. then add it back to frame.
                    sl_ItemsModal.Children.Add(frame);
                }
                catch (Exception ex)
                {
                    // If building this card throws, only this card is skipped, and the caller
                    // continues with the next item.
                    ex.ToString();
                }

            }
        }

        /// <summary>
        /// Paints a vertical black gradient over the whole canvas. The ClassId of the sending view
        /// decides which end is opaque.
        /// </summary>
        private void CanvasView_PaintShadowGradient(object sender, SKPaintSurfaceEventArgs e)
        {
            SKCanvasView canvasViewShadow = (SKCanvasView)sender;
            SKImageInfo info = e.Info;
            SKCanvas canvas = e.Surface.Canvas;

            // Clears the canvas first, so repeated paint passes do not build up layers of black.
            canvas.Clear();

            using (SKPaint paint = new SKPaint())
            {
                // The first colour is the top and the second is the bottom. "ShadowBottom" gives
                // alpha 0 at the top and 255 at the bottom, and "ShadowTop" gives the reverse. Any
                // other ClassId makes both ends transparent.
                SKColor[] colors = new[] { new SKColor(0, 0, 0, (byte)(canvasViewShadow.ClassId == "ShadowTop" ? 255 : 0)),
                    new SKColor(0, 0, 0, (byte)(canvasViewShadow.ClassId == "ShadowBottom" ? 255 : 0)) };

                // Both points sit at the horizontal middle and run from y 0 to the full height, so
                // the colour changes only vertically. Clamp holds the end colours beyond those
                // points.
                SKShader shader = SKShader.CreateLinearGradient(
                    new SKPoint(info.Width / 2, 0),
                    new SKPoint(info.Width / 2, info.Height),
                    colors,
                    new float[] { 0, 1 },
                    SKShaderTileMode.Clamp);

                paint.Shader = shader;

                // DrawPaint fills the entire canvas with the shader, so the gradient covers the
                // whole 100-unit-high view.
                canvas.DrawPaint(paint);
            }

        }

        /// <summary>
        /// Reloads the journey and replaces the pages above the menu with a new view of the root
        /// configuration. Because it is async void, the tap handler does not wait for it, and an
        /// exception thrown here is not caught by the caller.
        /// </summary>
        private async void RefreshJourney()
        {
            // The overlay text is set only if the overlay was not already showing.
            ShowOverlay("Refreshing Journey");
            var headerData = await dataManager.api.CallApiAsync<Core.Models.Api.LearningJourney.UserJourney>($"/v1/Journey/user/{JourneyId}", RequestMethod.GET, null);

            var newJourney = headerData.Item2;
            // If the reload returns nothing, the overlay is hidden and the current pages are left
            // untouched.
            if (newJourney == null)
            {
                HideOverlay();
                return;
            }
            
            // Walks the navigation stack from the top page down and removes each page until it
            // reaches the first Menu page, which stays. Reverse buffers the stack first, so
            // removing pages inside the loop does not change the pages being walked.
            foreach(var page in Navigation.NavigationStack.Reverse())
            {
                if(page is Bravatec.Xamarin.Forms.Menu.Menu)
                {
                    break;
                }
                else
                {
                    // iOS removes each page directly from the stack. Other platforms pop the
                    // current top page, which works because the walk starts from the top.
                    if (Device.RuntimePlatform == Device.iOS)
                    {
                        Navigation.RemovePage(page);
                    }
                    else
                    {
                        await Application.Current.MainPage.Navigation.PopAsync();
                    }
                }
            }
            // The new view is built from the freshly fetched configuration and progress. The
            // earlier _ConfigExt data is not reused.
            ConfigurationExtended configExt = new ConfigurationExtended(newJourney.Configuration, newJourney.Progress , false);
            // The push is queued on the main thread, so HideOverlay below runs before the new page
            // has finished appearing.
            Device.BeginInvokeOnMainThread(async () =>
            {
                await Application.Current.MainPage.Navigation.PushAsync(new LearningJourneyGridView(dataManager, JourneyId, configExt, newJourney.Configuration));
            });
            HideOverlay();
        }


        /// <summary>
        /// The overlay service is resolved lazily through DependencyService on first use. If no
        /// implementation is registered, the property stays null, and ShowOverlay and HideOverlay
        /// do nothing.
        /// </summary>
        private ILoadingOverlayControl _overlayController;
        public ILoadingOverlayControl OverlayController => _overlayController ?? (_overlayController = DependencyService.Get<ILoadingOverlayControl>());

        /// <summary>
        /// Does nothing when the overlay is already visible, so a second call cannot replace the
        /// message already on screen.
        /// </summary>
        private void ShowOverlay(string message)
        {
            if (OverlayController != null && !OverlayController.IsOverlayVisible())
            {
                OverlayController.ShowOverlay();
                OverlayController.ChangeOverlayText(message);
            }
        }

        /// <summary>
        /// Hides the overlay only when it is currently visible, so calling this more than once has
        /// no further effect.
        /// </summary>
        private void HideOverlay()
        {
            if (OverlayController != null && OverlayController.IsOverlayVisible())
            {
                OverlayController.HideOverlay();
            }
        }
    }
}
