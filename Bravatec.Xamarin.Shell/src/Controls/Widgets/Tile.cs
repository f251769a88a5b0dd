/*
 * Builds a tappable campus tile and carries out whatever tapping it asks for. The constructor lays
 * out a background image, an optional shadow gradient, a title label and an optional border. It
 * also starts AddProgressBar, whose bar is drawn only after an API call returns. A tap hands the
 * tile's actions to TileAction, which decides by the first action's Ref and Value. It either
 * pushes a page, switches channel, opens a browser address (often after fetching an SSO token) or
 * shows an alert. LaunchCourse, checkIfScormandLaunch and OpenBookshelfItem are helpers that
 * TileAction reaches for course and resource items.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Bravatec.Core.Models.Api.Campus;
using Bravatec.Core.Models.Api.Campus.List;
using Bravatec.Core.Models.Api.Survey;
using Bravatec.Xamarin.Forms.Controls;
using Bravatec.Xamarin.Forms;
using Bravatec.Core.Models.Api;
using FFImageLoading.Forms;
using FFImageLoading.Svg.Forms;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using SkiaSharp;
using SkiaSharp.Views.Forms;
using List = Bravatec.Core.Models.Api.Campus.List;
using Bravatec.Core.Models.Api.LearningJourney;
using System.Threading.Tasks;
using Plugin.Permissions.Abstractions;
using Plugin.Permissions;
using Microsoft.AppCenter.Crashes;
using Plugin.DeviceInfo;
using Bravatec.Core.Models.Sql;
using System.Reflection;
using Plugin.DownloadManager;
using Plugin.DownloadManager.Abstractions;
using Xamarin.Essentials;
using System.Net;
using System.Net.Http;
using Bravatec.Xamarin.Forms.Classes;
using Bravatec.Core.Models.Sql.Tables;
using Plugin.Calendars.Abstractions;

namespace Bravatec.Xamarin.Shell.Controls.Widgets
{
    /// <summary>
    /// Represents a Tile item
    /// </summary>
    public class Tile : CustomFrame
    {
        /// <summary>
        /// Kept so that the async AddProgressBar can still reach the API client and styling options
        /// after the constructor returns. TileAction is static and receives the manager as a
        /// parameter instead.
        /// </summary>
        private DataManager dataManager;

        /// <summary>
        /// i_LinkAction is a counter that the caller shares across the tiles it builds. Each tile
        /// without a navigate action increments it and puts the new value in its AutomationId, so
        /// such tiles get distinct ids. For example, a caller passing 2 gets back 3, and this tile
        /// is tagged 'Campus Tile - Link 3'. The progress bar is started here but finishes later,
        /// so the tile appears first without it.
        /// </summary>
        public Tile(DataManager dm, Bravatec.Core.Models.Api.Campus.Widget.Tile tile, double tileheight, double tilewidth, ref int i_LinkAction)
        {
            dataManager = dm;

            #region "tiles"

            // Outer layout: row 0 takes the remaining height and row 1 sizes to its content, which
            // is where AddProgressBar later places its views. The fixed HeightRequest together
            // with clipping keeps an AspectFill image from spilling outside the tile.
            var g_Tile = new Grid { HorizontalOptions = LayoutOptions.FillAndExpand, Margin = new Thickness(0, 0), VerticalOptions = LayoutOptions.FillAndExpand, HeightRequest = tileheight, IsClippedToBounds = true };
            g_Tile.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
            g_Tile.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            g_Tile.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });

            var image = new CachedImage
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Aspect = Aspect.AspectFill
            };
            // Only the first media item is used as the background. A value that isn't a valid
            // absolute URI makes the Uri constructor throw; the catch swallows this and the tile
            // is left with no image.
            if (tile.Media.Count > 0)
            {
                try
                {
                    image.Source = ImageSource.FromUri(new Uri(tile.Media[0].Value.ToString()));
                }
                catch (Exception ex) { }
            }
            // The four-number Add overload takes left, right, top and bottom. The image therefore
            // covers column 0 across both rows and sits beneath everything added later.
            g_Tile.Children.Add(image, 0, 1, 0, 2);

            // The shadow is drawn only when the tile has content to show over the image and the
            // app options enable it. It spans both rows, but at half the tile height and anchored
            // to the end it darkens only the lower half.
            if (tile.Content.Count > 0 && dataManager.Options.ShowCampusTileGradient)
            {
                //Add gradient for text on image
                var gradient = new SKCanvasView() { ClassId = "ShadowBottom", HeightRequest = tileheight / 2, VerticalOptions = LayoutOptions.End };
                // The ClassId set above is what CanvasView_PaintShadowGradient reads to decide
                // which end of the gradient is opaque.
                gradient.PaintSurface += CanvasView_PaintShadowGradient;
                g_Tile.Children.Add(gradient, 0, 1, 0, 2);
            }

            // The title comes from the first content item named exactly 'Text'. When there is
            // none, the label below stays empty and the tap handler sends an empty title.
            var title = tile.Content.FirstOrDefault(t => t.Name == "Text"); //default title tag
            // Starts with the app-wide title colour. The tile's first text colour replaces it only
            // when the whole Style.Text.Colour chain is present and non-empty, and a leading '#'
            // is stripped before parsing.
            Color colour = dataManager.Options.MenuTilesTitleColour;
            if (tile.Style != null && tile.Style.Text != null && tile.Style.Text.Colour != null && tile.Style.Text.Colour.Count > 0)
            {
                colour = Color.FromHex(tile.Style.Text.Colour[0].Replace("#", ""));
            }

            // Title strip anchored to the bottom of row 0, with one Auto row and one star column.
            // AddProgressBar may later add an Auto column to it that holds a percentage label
            // beside the title.
            var g = new Grid { Margin = new Thickness(0, 0), VerticalOptions = LayoutOptions.End, HorizontalOptions = LayoutOptions.FillAndExpand };
            g.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });
            g.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });

            // Created with empty text so the strip exists even without a title. The text, its case
            // and its horizontal alignment are filled in just below.
            var l = new Label { Text = "", FontSize = dataManager.Options.CampusTileFontSize, TextColor = colour, Margin = new Thickness(10, 5), HorizontalTextAlignment = TextAlignment.Start, VerticalTextAlignment = dataManager.Options.CampusTileTextAlignment, FontFamily = dataManager.Options.CampusTileFont };
            g.Children.Add(l, 0, 0);
            g_Tile.Children.Add(g, 0, 0);
            if (title != null)
            {
                l.Text = title.Value.ToString();
                // Upper-casing changes only the displayed text. The tap handler still passes the
                // raw title value to TileAction, so recorded activity keeps its configured case.
                if (dataManager.Options.CampusTileTextAllCaps) l.Text = l.Text.ToUpper();
            }
            if (tile.Style != null)
            {
                // Only Center and Right change the alignment. Any other value keeps the Start
                // alignment set when the label was created.
                if (tile.Style.Horizontal.HasValue)
                {
                    switch (tile.Style.Horizontal.Value)
                    {
                        case Alignment.Center:
                            l.HorizontalTextAlignment = TextAlignment.Center;
                            break;
                        case Alignment.Right:
                            l.HorizontalTextAlignment = TextAlignment.End;
                            break;
                    }
                }
            }

            // A content item named exactly 'Progress Bar' carries the data-source reference that
            // AddProgressBar resolves. Without it, no progress views are added.
            var progressbar = tile.Content.FirstOrDefault(t => t.Name == "Progress Bar");
            if (progressbar != null)
            {
                // The bar is drawn ten units narrower than the tile width, and every track and
                // fill width in AddProgressBar scales from this value.
                double ProgressBarWidth = tilewidth - 10;
                // When tile text is bottom-aligned, the title strip is passed so the percentage
                // can sit beside the title. Otherwise null is passed and AddProgressBar stacks a
                // labelled bar instead. The call is async void and not awaited, so the constructor
                // finishes before any API result arrives.
                AddProgressBar(ProgressBarWidth, tile, progressbar, g_Tile, dataManager.Options.CampusTileTextAlignment == TextAlignment.End ? g : null);
            }

            // Wrapper that lets a border show. A BoxView in the border colour fills it, and g_Tile
            // is added on top, inset by the border width.
            var tileGrid = new Grid { Margin = new Thickness(0, 0) };

            if (tile.Style != null && tile.Style.Border != null)
            {
                // Colour rule: a non-empty colour list whose first entry isn't 'transparent' (any
                // case) is parsed as hex. An empty or absent list, or 'transparent', gives a
                // transparent box, so no border is visible.
                tileGrid.Children.Add(new BoxView { Color = tile.Style.Border.Colour != null && tile.Style.Border.Colour.Count > 0 ? tile.Style.Border.Colour.FirstOrDefault().ToLower().ToString() != "transparent" ? Color.FromHex(tile.Style.Border.Colour.FirstOrDefault().ToString()) : Color.Transparent : Color.Transparent, Margin = new Thickness(0, 0), CornerRadius = 0 });
                // A width below 1 means no inset. For example, a width of 2 insets the content by
                // 2 on every side, leaving a 2-unit frame of the border colour around it.
                g_Tile.Margin = tile.Style.Border.Width >= 1 ? new Thickness(tile.Style.Border.Width) : new Thickness(0);
            }
            // Added after the border box so the tile content draws above it.
            tileGrid.Children.Add(g_Tile);

            Content = tileGrid;


            // AutomationId naming: a tile with a navigate action is named after that action's
            // value, and every other tile uses the shared counter. A null action list and a list
            // with no navigate entry both take the counter path.
            if (tile.Action != null)
            {
                if (tile.Action.Any(t => t.Ref!=null && t.Ref.ToLower() == "navigate"))
                {
                    // The id keeps the action value's configured case, unlike the lower-cased
                    // value that TileAction works with.
                    AutomationId = "Campus Tile - " + tile.Action.First(t => t.Ref.ToLower() == "navigate").Value.ToString();
                }
                else
                {
                    i_LinkAction += 1;
                    AutomationId = "Campus Tile - Link " + i_LinkAction.ToString();
                }
            }
            else
            {
                i_LinkAction += 1;
                AutomationId = "Campus Tile - Link " + i_LinkAction.ToString();
            }

            // The tap handler calls TileAction only when there is at least one action, passing the
            // title text or an empty string plus the tile id. Any exception from TileAction
            // becomes a warning alert, posted to the main thread. A tile with no actions just says
            // it is coming soon.
            GestureRecognizers.Add(new TapGestureRecognizer()
            {
                Command = new Command(async () =>
                {
                    if (tile.Action != null && tile.Action.Count > 0)
                    {
                        try
                        {
                            await TileAction(title != null ? title.Value.ToString() : "", tile.Action, dataManager, tile.Id);
                        }
                        catch (Exception ex)
                        {
                            Device.BeginInvokeOnMainThread(() =>
                            {
                                Application.Current.MainPage.DisplayAlert("Warning", "Error Loading Tile action", "OK");
                            });
                        }
                    }
                    else
                    {
                        Application.Current.MainPage.DisplayAlert("Coming Soon", "This item is coming soon", "OK");
                    }
                })
            });

            #endregion //tiles
        }

        /// <summary>
        /// Resolves the progress source and draws the bar into row 1 of g_Tile. A value starting
        /// with '$$' names a data source, optionally followed by a bracketed property name. For
        /// example, '$$src1[Items]' gives s_Additional 'Items' and datasourcePH 'src1'. A value
        /// without '$$' leaves apiresult null, and nothing is drawn. Views appear only once the
        /// awaited API call completes.
        /// </summary>
        private async void AddProgressBar(double ProgressBarWidth, Bravatec.Core.Models.Api.Campus.Widget.Tile tile, List.Content progressbar, Grid g_Tile, Grid g_Title = null)
        {
            Bravatec.Core.Models.Api.Campus.Status apiresult = null;
            var s_Additional = "";
            if (progressbar.Value.ToString().StartsWith("$$")) //api
            {
                var datasourcePH = progressbar.Value.ToString();
                if (datasourcePH.Contains("["))
                {
                    // Takes everything from the first '[' onward and trims bracket characters from
                    // both ends, so '[Items]' becomes 'Items'.
                    s_Additional = datasourcePH.Substring(datasourcePH.IndexOf('[')).Trim(new Char[] { '[', ']' });
                }
                // Strips the marker and the bracketed part to leave the bare id. '$$src1[Items]'
                // becomes 'src1[Items]' and then 'src1'.
                datasourcePH = datasourcePH.Replace("$$", "").Replace("[" + s_Additional + "]", "");

                // The id must equal a data source's Id. A null DataSource list, no match, or a
                // source with no properties leaves apiresult null.
                var datasource = tile.DataSource?.FirstOrDefault(t => t.Id == datasourcePH);
                if (datasource != null && datasource.Properties != null)
                {
                    if (datasource.Properties.Count > 0)
                    {
                        try
                        {
                            // The endpoint is the first property's value with 'folderid' renamed
                            // to 'folder', posted under the '/v1/' prefix.
                            var apiendpoint = datasource.Properties[0].Value.ToString().Replace("folderid", "folder") ?? "";
                            if (apiendpoint.Contains("pathway") && apiendpoint.Contains("folderid"))
                            {
                                apiendpoint = apiendpoint.Replace("folderid", "folder");
                            }
                            (bool isValid, Bravatec.Core.Models.Api.Campus.Status t) result = await this.dataManager.api.CallApiAsync<Bravatec.Core.Models.Api.Campus.Status>("/v1/" + apiendpoint, RequestMethod.POST);
                            // Item2 is kept whatever the validity flag says. An exception from the
                            // call is swallowed and leaves apiresult null, so no bar is drawn.
                            apiresult = result.Item2;
                        }
                        catch (Exception)
                        {
                        }
                    }
                }
            }

            if (apiresult != null)
            {
                List<Bravatec.Core.Models.Api.Campus.Status> multi = new List<Bravatec.Core.Models.Api.Campus.Status>();

                // The overall percentage truncated toward zero. It is overwritten below from each
                // entry's own percentage before anything is displayed.
                int percent = (int)apiresult.Percentage;
                // With a property name, that property of the status is read by reflection and used
                // only if it holds a list of statuses, giving one bar per entry. If it holds
                // anything else, multi stays empty and the carousel branch runs with no pages.
                if (!String.IsNullOrWhiteSpace(s_Additional))
                {
                    if (apiresult.GetType().GetProperty(s_Additional).GetValue(apiresult) is List<Bravatec.Core.Models.Api.Campus.Status>)
                    {
                        multi = apiresult.GetType().GetProperty(s_Additional).GetValue(apiresult) as List<Bravatec.Core.Models.Api.Campus.Status>;
                    }
                }
                else
                {
                    // Without a property name, the overall percentage becomes a single entry with
                    // an empty Ref, which always takes the single-bar branch.
                    multi.Add(new Bravatec.Core.Models.Api.Campus.Status() { Percentage = (int)apiresult.Percentage, Ref = "" });
                }

                // Exactly one entry gives a fixed bar. Zero or several entries give a swipeable
                // carousel with one page per entry.
                if (multi.Count == 1)
                {
                    var progress_sl = new StackLayout() { VerticalOptions = LayoutOptions.End, };
                    var status = multi.First();

                    
                    // One 30-unit row holds the bar in title mode. The stacked variant below adds
                    // a second row so the labels and the bar each get one.
                    var progress = new Grid { HorizontalOptions = LayoutOptions.FillAndExpand, Margin = new Thickness(0, 5) };
                    progress.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
                    progress.RowDefinitions.Add(new RowDefinition { Height = new GridLength(30, GridUnitType.Absolute) });




                    // Floors the entry's percentage, so 67.9 becomes 67. The fill width is
                    // ProgressBarWidth * percent / 100: with a 190-unit bar, 67 gives a 127.3-unit
                    // fill over the 190-unit white track.
                    percent = (int)decimal.Floor(status.Percentage);

                    // Title mode (text aligned to the end): the percentage goes into a new Auto
                    // column of the title strip. The bar alone sits below in a 40-high stack.
                    if (g_Title != null)
                    {
                        progress_sl.HeightRequest = 40;
                        g_Title.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Auto) });

                        //add percent label to title
                        g_Title.Children.Add(new Label { Text = percent.ToString() + "%", FontSize = dataManager.Options.SecondaryTextSize, TextColor = dataManager.Options.MenuTilesTitleColour, Margin = new Thickness(10, 5), HorizontalTextAlignment = TextAlignment.End, VerticalTextAlignment = TextAlignment.Start, FontFamily = dataManager.Options.CampusTileFont }, 1, 0);
                        
                        //add background view to progress stack
                        progress.Children.Add(new BoxView { Color = Color.White, CornerRadius = 8, HeightRequest = 16, Margin = 5, VerticalOptions = LayoutOptions.Center, HorizontalOptions = LayoutOptions.Center, WidthRequest = ProgressBarWidth }, 0, 0);
                        //add progress view to progress stack
                        progress.Children.Add(new BoxView { Color = Color.FromHex("00A96C"), CornerRadius = 8, HeightRequest = 16, Margin = 5, VerticalOptions = LayoutOptions.Center, HorizontalOptions = LayoutOptions.Start, WidthRequest = ProgressBarWidth * percent / 100 }, 0, 0);
                    }
                    else
                    {
                        // Stacked mode: a 70-high stack. Row 0 overlays two labels in one cell,
                        // the percentage aligned to the end and the entry's Ref aligned to the
                        // start. Row 1 holds the bar.
                        progress_sl.HeightRequest = 70;

                        progress.RowDefinitions.Add(new RowDefinition { Height = new GridLength(30, GridUnitType.Absolute) });

                        //add percent label to title
                        progress.Children.Add(new Label { Text = percent.ToString() + "%", FontSize = dataManager.Options.SecondaryTextSize, TextColor = dataManager.Options.MenuTilesTitleColour, Margin = new Thickness(10, 5), HorizontalTextAlignment = TextAlignment.End, VerticalTextAlignment = TextAlignment.Center, FontFamily = dataManager.Options.CampusTileFont }, 0, 0);

                        //add progress bar label to title
                        progress.Children.Add(new Label { Text = status.Ref, FontSize = dataManager.Options.SecondaryTextSize, TextColor = dataManager.Options.MenuTilesTitleColour, Margin = new Thickness(10, 5), HorizontalTextAlignment = TextAlignment.Start, VerticalTextAlignment = TextAlignment.Center, FontFamily = dataManager.Options.CampusTileFont }, 0, 0);

                        //add background view to progress stack
                        progress.Children.Add(new BoxView { Color = Color.White, CornerRadius = 8, HeightRequest = 16, Margin = 5, VerticalOptions = LayoutOptions.Center, HorizontalOptions = LayoutOptions.Center, WidthRequest = ProgressBarWidth }, 0, 1);
                        // The fill is added after the white track in the same cell, so it draws on
                        // top. It is anchored to the start so it grows from the left edge.
                        progress.Children.Add(new BoxView { Color = Color.FromHex("00A96C"), CornerRadius = 8, HeightRequest = 16, Margin = 5, VerticalOptions = LayoutOptions.Center, HorizontalOptions = LayoutOptions.Start, WidthRequest = ProgressBarWidth * percent / 100 }, 0, 1);
                    }

                    //add progress stack to progress stack layout
                    progress_sl.Children.Add(progress);

                    //add progress stack layout to tile grid
                    g_Tile.Children.Add(progress_sl, 0, 1);
                }
                else
                {

                    // Swipe hints for the carousel. The left one starts hidden because the first
                    // page is showing, the right one starts visible, and the Scrolled handler
                    // below updates both.
                    var swipeLeft = new SvgCachedImage
                    {
                        IsVisible = false,
                        Margin = new Thickness(0, 10),
                        VerticalOptions = LayoutOptions.End,
                        HorizontalOptions = LayoutOptions.Start,
                        HeightRequest = 40,
                        WidthRequest = 20,
                        Aspect = Aspect.AspectFit,
                        Source = FFImageLoading.Svg.Forms.SvgImageSource.FromResource("Bravatec.Xamarin.Shell.Images.swipe_left.svg"),
                    };

                    var swipeRight = new SvgCachedImage
                    {
                        Margin = new Thickness(0, 10),
                        VerticalOptions = LayoutOptions.End,
                        HorizontalOptions = LayoutOptions.End,
                        HeightRequest = 40,
                        WidthRequest = 20,
                        Aspect = Aspect.AspectFit,
                        Source = FFImageLoading.Svg.Forms.SvgImageSource.FromResource("Bravatec.Xamarin.Shell.Images.swipe_right.svg"),
                    };

                    // The carousel is added after these and has a transparent background. Each
                    // page keeps its labels and bars 35 units in from the sides, so the 20-wide
                    // hints stay visible at the edges.
                    g_Tile.Children.Add(swipeLeft, 0, 1);
                    g_Tile.Children.Add(swipeRight, 0, 1);

                    // A horizontal layout whose SelectedIndex the Scrolled handler below reads.
                    // Scroll bars are hidden, so only the hints show that more pages exist.
                    var sl_Progress = new CarouselLayout() { BackgroundColor = Color.Transparent, HorizontalOptions = LayoutOptions.FillAndExpand, VerticalOptions = LayoutOptions.End, HeightRequest = 70, HorizontalScrollBarVisibility = ScrollBarVisibility.Never, VerticalScrollBarVisibility = ScrollBarVisibility.Never };

                    // The explicit type argument selects LINQ's Reverse, which returns a new
                    // sequence. List<T>.Reverse() would reverse multi in place and return nothing.
                    // Pages are therefore added last entry first.
                    foreach (var status in multi.Reverse<Bravatec.Core.Models.Api.Campus.Status>().AsEnumerable())
                    {
                        var progress = new Grid { HorizontalOptions = LayoutOptions.FillAndExpand, Margin = new Thickness(0, 5) };
                        progress.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
                        progress.RowDefinitions.Add(new RowDefinition { Height = new GridLength(30, GridUnitType.Absolute) });
                        progress.RowDefinitions.Add(new RowDefinition { Height = new GridLength(30, GridUnitType.Absolute) });



                        // Reuses the outer percent variable for each page, so each page's label
                        // and fill use that entry's floored value.
                        percent = (int)decimal.Floor(status.Percentage);

                        //add percent label to progress stack
                        progress.Children.Add(new Label { Text = percent.ToString() + "%", FontSize = dataManager.Options.SecondaryTextSize, TextColor = dataManager.Options.MenuTilesTitleColour, Margin = new Thickness(10, 5, 35, 5), HorizontalTextAlignment = TextAlignment.End, VerticalTextAlignment = TextAlignment.Center, FontFamily = dataManager.Options.CampusTileFont }, 0, 0);

                        //add progress bar label to progress stack
                        progress.Children.Add(new Label { Text = status.Ref, FontSize = dataManager.Options.SecondaryTextSize, TextColor = dataManager.Options.MenuTilesTitleColour, Margin = new Thickness(35, 5, 10, 5), HorizontalTextAlignment = TextAlignment.Start, VerticalTextAlignment = TextAlignment.Center, FontFamily = dataManager.Options.CampusTileFont }, 0, 0);

                        //add background view to progress stack
                        progress.Children.Add(new BoxView { Color = Color.White, CornerRadius = 8, HeightRequest = 16, Margin = new Thickness(35, 5), VerticalOptions = LayoutOptions.Start, HorizontalOptions = LayoutOptions.Center, WidthRequest = ProgressBarWidth }, 0, 1);
                        //add progress view to progress stack
                        progress.Children.Add(new BoxView { Color = Color.FromHex("00A96C"), CornerRadius = 8, HeightRequest = 16, Margin = new Thickness(35, 5), VerticalOptions = LayoutOptions.Start, HorizontalOptions = LayoutOptions.Start, WidthRequest = ProgressBarWidth * percent / 100 }, 0, 1);

                        //add progress stack to progress stack layout
                        sl_Progress.Children.Add(progress);
                    }

                    //add swipe handler
                    sl_Progress.Scrolled += (object sender, ScrolledEventArgs e) => {
                        // With three pages, index 0 shows only the right hint, index 1 shows both,
                        // and index 2 shows only the left hint.
                        swipeLeft.IsVisible = sl_Progress.SelectedIndex > 0;
                        swipeRight.IsVisible = sl_Progress.SelectedIndex < sl_Progress.Children.Count - 1;
                    };

                    //add progress stack layout to tile grid
                    g_Tile.Children.Add(sl_Progress, 0, 1);
                }
                
            }
        }

        /// <summary>
        /// Paints a black vertical gradient over the whole canvas, from the top centre to the
        /// bottom centre. For ClassId 'ShadowBottom', alpha runs from 0 at the top to 255 at the
        /// bottom, darkening the area behind bottom text. 'ShadowTop' reverses this, and any other
        /// id paints fully transparent.
        /// </summary>
        private void CanvasView_PaintShadowGradient(object sender, SKPaintSurfaceEventArgs e)
        {
            SKCanvasView canvasView = (SKCanvasView)sender;
            var info = e.Info;
            SKSurface surface = e.Surface;
            SKCanvas canvas = surface.Canvas;

            // PaintSurface can fire more than once, so the surface is cleared before each repaint
            // rather than drawing over the last gradient.
            canvas.Clear();

            using (SKPaint paint = new SKPaint())
            {
                var gradientColours = new SKColor[] { new SKColor(0, 0, 0, canvasView.ClassId == "ShadowTop" ? (byte)255 : (byte)0), new SKColor(0, 0, 0, canvasView.ClassId == "ShadowBottom" ? (byte)255 : (byte)0) };
                // With stops at 0 and 1 spanning the full canvas height, the gradient covers every
                // pixel. Clamp only matters beyond those ends.
                SKShader shader = SKShader.CreateLinearGradient(new SKPoint(info.Width / 2, 0), new SKPoint(info.Width / 2, info.Height), gradientColours, new float[] { 0, 1 }, SKShaderTileMode.Clamp);
                paint.Shader = shader;
                canvas.DrawPaint(paint);
            }
        }

        /// <summary>
        /// Carries out a tile's action. It stops with an alert when the settings service reports no
        /// connection, then records a button-click activity. Next it either handles alert or
        /// weblink properties, or dispatches on the first action's lower-cased Ref. An empty action
        /// list makes First throw, and exceptions not caught inside reach the caller, which for
        /// tiles shows a warning alert.
        /// </summary>
        internal static async Task TileAction(string TileName, List<List.Action> TileActions, DataManager dataManager, long TileId = 0)
        {
            ISettingsManager settings = DependencyService.Get<ISettingsManager>();

            // Compared against the exact string 'no connection'. Any other status value lets the
            // action proceed.
            var connectionstatus = settings.InternetConnectionStatus();
            if (connectionstatus == "no connection")
            {

                Device.BeginInvokeOnMainThread(() => {

                    Application.Current.MainPage.DisplayAlert("No internet connection", "You must have an internet connection to access tiles", "OK");
                });
                return;
            }

            // Only the first action chooses the behaviour. ActionType and Action are lower-cased,
            // so every case label below is lower-case and the configured casing doesn't matter. A
            // null Ref or Value throws at this point.
            var TileAction = TileActions.First();
            var ActionType = TileAction.Ref.ToLower();
            string Action = TileAction.Value.ToString().ToLower();


            // The activity is labelled with the tile's title, or with the action type when the
            // title is blank.
            dataManager.RecordActivity(EventHub.ButtonClickId, !String.IsNullOrWhiteSpace(TileName) ? TileName : ActionType);

            // When Properties is null, the ?. chain yields a null int?, and 'null > 0' is false,
            // so the switch below runs. When any property's Ref is 'mobilealert' or 'weblink' (any
            // case), the switch is skipped entirely, whatever the action type.
            if (TileAction.Properties?.Where(t => new string[] { "mobilealert", "weblink"}.Contains(t.Ref.ToLower())).Count() > 0)
            {
                var alertAction = TileAction.Properties?.FirstOrDefault(t => t.Ref.ToLower() == "mobilealert");
                var weblink = TileAction.Properties?.FirstOrDefault(t => t.Ref.ToLower() == "weblink");
                // Both properties may be present. The alert text is shown and awaited first, then
                // the browser prompt appears.
                if (alertAction != null)
                {
                    await Application.Current.MainPage.DisplayAlert("Alert", alertAction.Value.ToString(), "OK");
                }
                if (weblink != null)
                {
                    // The address opens only if the user answers OK. The launch is posted to the
                    // main thread and not awaited.
                    var answer = await Application.Current.MainPage.DisplayAlert("Alert", "Would you like to open in the browser?", "OK", "Cancel");
                    if (answer)
                    {
                        Device.BeginInvokeOnMainThread(() => {
                            Launcher.OpenAsync(new System.Uri(Bravatec.Xamarin.Forms.HelperMethods.GetUrl(weblink.Value.ToString())));
                        });
                    }
                }
            }
            else
            {
                // Set to 1 inside a catch, so the error alert is awaited after the try block
                // rather than inside the handler.
                int errStage = 0;
                switch (ActionType)
                {
                    // Fetches this tile's action configuration from the server, filtered by action
                    // type, and opens the first property value of the first returned action in the
                    // browser. Task.Run(...).Result blocks until the call finishes. Any exception
                    // from the call or from indexing an empty property list lands in the catch and
                    // triggers the error alert. A successful response with a blank address does
                    // nothing.
                    case "resourcedownload":
                        try
                        {
                            #region bookshelf file
                            var (success, result) = Task.Run(async () =>
                            {
                                return await dataManager.api.CallApiAsync<List<List.Action>>("/v1/campus/configuration/"+TileId+"/action?Ref="+ActionType, RequestMethod.GET);
                            }).Result;

                            if (success && result.Count > 0)
                            {

                                string s_Url = result[0].Properties[0].Value.ToString();

                                if (!string.IsNullOrWhiteSpace(s_Url))
                                {
                                    Device.BeginInvokeOnMainThread(() =>
                                    {
                                        Device.OpenUri(new Uri(s_Url));
                                    });
                                    return;
                                }
                            }
                            else
                            {
                                // Reached when the call reports failure or returns no actions.
                                await Application.Current.MainPage.DisplayAlert("Oops", "No file found", "OK");
                            }
                            #endregion //bookshelf file
                        }
                        catch
                        {
                            errStage = 1;
                        }
                        if (errStage == 1)
                        {
                            await Application.Current.MainPage.DisplayAlert("Oops", "Error returning resource", "OK");
                        }
                        break;






                    // The lower-cased action value both sets the footer focus and selects what to
                    // open. Cases that assign page have it pushed after this switch. Cases that
                    // switch channel, launch a course, open a browser or show an alert leave page
                    // null.
                    case "navigate":
                        dataManager.Options.FooterFocus = Action;

                        #region open page of navigate action

                        Page page = null;
                        switch (Action)
                        {
                            case "channel":
                                // Needs an 'id' property that parses as an integer. The menu data
                                // is cast to the main menu type to switch to that channel, and no
                                // page is pushed. Without a valid id nothing happens.
                                if (TileAction.Properties != null && TileAction.Properties.Any(t => t.Ref == "id") && int.TryParse((string)TileAction.Properties.FirstOrDefault(t => t.Ref == "id").Value.ToString(), out int channelId))
                                {
                                    ((Bravatec.Xamarin.Shell.Menu.MainMenuV3)dataManager.Options.MenuData).SwitchChannel("", channelId, false);
                                }
                                break;
                            // A parsable 'id' opens the checklist view on that item, and the inner
                            // break leaves the switch with page set. A missing or unparsable id
                            // falls through to the general view with no item.
                            case "authorisations":
                            case "authorisation":
                            case "checklist":
                                if (TileAction.Properties != null)
                                {
                                    if (TileAction.Properties.Any(t => t.Ref == "id"))
                                    {
                                        if (int.TryParse(TileAction.Properties.FirstOrDefault(t => t.Ref == "id").Value.ToString(), out int id))
                                        {
                                            page = new AuthsV2Main(dataManager, 0, id);
                                            break;
                                        }
                                    }
                                }
                                page = new AuthsV2Main(dataManager, 0);
                                break;
                            // Group views open only with a parsable 'id'. Otherwise page stays
                            // null and the tap does nothing visible.
                            case "authorisation groups":
                            case "authorisation group":
                            case "authorisationgroups":
                            case "checklist group":
                                if (TileAction.Properties != null && TileAction.Properties.Any(t => t.Ref == "id") && int.TryParse((string)TileAction.Properties.FirstOrDefault(t => t.Ref == "id").Value.ToString(), out int groupId))
                                {
                                    page = new AuthsV2Main(dataManager, groupId);
                                    break;
                                }
                                break;
                            case "appraisal":
                            case "appraisals":
                                if (TileAction.Properties != null)
                                {
                                    if (TileAction.Properties.Any(t => t.Ref == "id"))
                                    {
                                        // The parse result is discarded, so an id that isn't a
                                        // number leaves appraisalId at 0, and 0 is passed to the
                                        // page. Without an 'id' property the constructor without
                                        // an id is used.
                                        _ = int.TryParse(TileAction.Properties.FirstOrDefault(t => t.Ref == "id").Value.ToString(), out int appraisalId);
                                        page = new AppraisalsPage(dataManager, appraisalId);
                                        break;
                                    }
                                }
                                page = new AppraisalsPage(dataManager);
                                break;
                            // With a parsable 'id', the resource opens directly instead of a page.
                            // The user's assigned resources are fetched and cached on the data
                            // manager; if the id isn't among them, the overlay is hidden, a notice
                            // is shown and the method returns. If that fetch fails, the check is
                            // skipped. Without a usable id, the bookshelf page for category 0 is
                            // pushed.
                            case "library":
                            case "bookshelf":
                            case "resources":
                                int resourceId = 0;
                                if (TileAction.Properties != null)
                                {
                                    if (TileAction.Properties.Any(t => t.Ref == "id"))
                                    {
                                        if (int.TryParse(TileAction.Properties.FirstOrDefault(t => t.Ref == "id").Value.ToString(), out resourceId))
                                        {
                                            var (idsuccess, resources) = await dataManager.api.CallApiAsync<List<Resources>>("/v1/bookshelf/MultiUserResources");
                                            if (idsuccess)
                                            {
                                                dataManager.l_ResourcesAssigned = resources;

                                                if (!dataManager.l_ResourcesAssigned.Any(t => t.ResourceId == resourceId))
                                                {
                                                    // Show alert
                                                    Device.BeginInvokeOnMainThread(() =>
                                                    {
                                                        ILoadingOverlayControl OverlayController = DependencyService.Get<ILoadingOverlayControl>();
                                                        if (OverlayController != null && OverlayController.IsOverlayVisible())
                                                        {
                                                            OverlayController.HideOverlay();
                                                        }

                                                        Application.Current.MainPage.DisplayAlert("Notice", "You do not have permissions to view the supplied resource", "OK");
                                                    });

                                                    return;
                                                }
                                            }

                                            // Fetches the single resource with its storage
                                            // address. If the call reports failure nothing opens;
                                            // if opening throws, the overlay is cleared and an
                                            // alert is shown. Either way the break leaves page
                                            // null.
                                            var (isResourceValid, resource) = Task.Run(async () =>
                                            {
                                                return await dataManager.api.CallApiAsync<Resources>("/v1/bookshelf/ResourceId?Id=" + resourceId + "&GetAzureUrl=true", RequestMethod.GET);
                                            }).Result;

                                            if (isResourceValid)
                                            {
                                                try
                                                {
                                                    string Url = resource.AzureUrl;
                                                    // OpenBookshelfItem shows the loading overlay, marks
                                                    // the resource and opens it in a way chosen by its
                                                    // file type.
                                                    OpenBookshelfItem(dataManager, Convert.ToInt32(resource.ResourceId), Url, resource.Description);
                                                }
                                                catch (Exception)
                                                {
                                                    Device.BeginInvokeOnMainThread(() =>
                                                    {
                                                        ILoadingOverlayControl OverlayController = DependencyService.Get<ILoadingOverlayControl>();
                                                        if (OverlayController != null && OverlayController.IsOverlayVisible())
                                                        {
                                                            OverlayController.HideOverlay();
                                                        }

                                                        Application.Current.MainPage.DisplayAlert("Oops", "There appears to be an issue with this item. Please try again later or contact your administrator", "OK");
                                                    });
                                                }
                                            }

                                            break;
                                        }
                                    }
                                }
                                page = new Bookshelf(dataManager, 0);
                                break;
                            // Opens the bookshelf filtered to the category given by a parsable
                            // 'id'. A missing, null or unparsable id falls back to category 0.
                            case "resource_category":
                            case "bookshelf category":
                            case "library category":
                                if (TileAction.Properties != null && TileAction.Properties.Any(t => t.Ref == "id"))
                                {
                                    if (TileAction.Properties.Find(t => t.Ref == "id").Value != null)
                                    {
                                        if (int.TryParse(TileAction.Properties.FirstOrDefault(t => t.Ref == "id").Value.ToString(), out int i))
                                        {
                                            page = new Bookshelf(dataManager, i);
                                            break;
                                        }
                                    }
                                }
                                page = new Bookshelf(dataManager, 0);
                                break;
                            // Launches a course for a positive product id instead of pushing a
                            // page. checkIfScormandLaunch is async void, so it isn't awaited and
                            // it reports its own failures.
                            case "products":
                                if (TileAction.Properties != null && TileAction.Properties.Any(t => t.Ref == "id") && int.TryParse((string)TileAction.Properties.FirstOrDefault(t => t.Ref == "id").Value.ToString(), out int productId) && productId > 0)
                                {
                                    checkIfScormandLaunch(productId, dataManager);
                                    break;
                                }
                                break;
                            case "courses":
                            case "course":
                            case "product":
                                // A second connection check applies only when the
                                // CheckForInternetOnCourses option is set. When it fails, it shows
                                // its own alert and pushes nothing.
                                if (settings.InternetConnectionStatus() == "no connection" && dataManager.Options.CheckForInternetOnCourses)
                                {

                                    Device.BeginInvokeOnMainThread(() => {

                                        Application.Current.MainPage.DisplayAlert("No internet connection", "You must have an internet connection to use Courses", "OK");
                                    });
                                    break;

                                }

                                // With properties: a positive parsable 'id' opens the courses page
                                // on that product, and a parsable id of 0 or less opens the
                                // default courses page. A missing or unparsable id pushes nothing,
                                // through the break at the end of this block. With no properties
                                // at all, the default courses page opens.
                                if (TileAction.Properties != null)
                                {
                                    if (TileAction.Properties.Any(t => t.Ref == "id") && int.TryParse((string)TileAction.Properties.FirstOrDefault(t => t.Ref == "id").Value.ToString(), out int i_ProductId))
                                    {
                                        if (i_ProductId > 0)
                                        {
                                            page = new Courses(dataManager, null, i_ProductId, null);
                                            break;
                                        }
                                        page = new Courses(dataManager);
                                    }
                                    break;
                                }
                                page = new Courses(dataManager);
                                break;
                            case "events":
                            case "event course name":
                            case "event course names":
                            case "event":
                            case "eventcoursenames":
                                page = new Events(dataManager);
                                break;
                            case "activity centre":
                                page = new ActivityCenter(dataManager);
                                break;
                            case "stats":
                                page = new Stats(dataManager);
                                break;
                            case "training record":
                            case "trainingrecorddescriptions":
                            case "training records":
                                page = new StatsTimeline(dataManager, null);
                                break;
                            // Coffee chat is offered only when CheckIsApiEnabled agrees. Otherwise
                            // page stays null and the tap does nothing visible.
                            case "coffee chats":
                                
                                if (!Bravatec.Xamarin.Shell.Menu.BaseMenuData.CheckIsApiEnabled(dataManager))
                                {
                                    break;
                                }

                                page = new CoffeeChat(dataManager);
                                break;
                            case "user profile":
                            case "profile":
                                // Opens the profile for the data manager's current multi-user id.
                                page = new UserProfile(dataManager, dataManager.MultiUser.MultiUserId);
                                break;

                            case "social learning":
                                page = new SocialLearning(dataManager, 0);
                                break;
                            case "messages":
                                page = new MessagesPage(dataManager, 0);
                                break;
                            // Needs a parsable 'id'. Survey statuses are fetched and the last one
                            // with that SurveyId is taken. Its SurveyId and SurveyAssignId then
                            // fetch the survey data that fills a Generic_Survey for the info page.
                            // An exception in any of these steps ends in the data manager's fault
                            // message. A missing status or a failed data call simply pushes
                            // nothing.
                            case "generic_survey":
                                if (TileAction.Properties != null && TileAction.Properties.Any(t => t.Ref == "id") && int.TryParse((string)TileAction.Properties.FirstOrDefault(t => t.Ref == "id").Value.ToString(), out int surveyId))
                                {
                                    try
                                    {
                                        var (success, result) = Task.Run(async () =>
                                        {
                                            return await dataManager.api.CallApiAsync<List<Bravatec.Core.Models.Api.Survey.SurveyStatus>>("/v1/survey/SurveyStatus", RequestMethod.GET);
                                        }).Result;

                                        if (success && result != null && result.Count > 0)
                                        {
                                            var s = result.LastOrDefault(l => (l.SurveyId == surveyId));
                                            if (s != null)
                                            {
                                                var (opt, apidata) = Task.Run(async () =>
                                                {
                                                    return await dataManager.api.CallApiAsync<Data>("/v1/survey/data?surveyid=" + s.SurveyId + "&assignid=" + s.SurveyAssignId, RequestMethod.GET);
                                                }).Result;

                                                if (opt && s != null)
                                                {
                                                    Generic_Survey gsurvey = new Generic_Survey()
                                                    {
                                                        SurveyId = s.SurveyId,
                                                        SurveyAssignId = s.SurveyAssignId,
                                                        Title = apidata.Title,
                                                        Description = apidata.Description,
                                                        LiveStartDate = (DateTime)apidata.LiveStartDate,
                                                        LiveEndDate = (DateTime)apidata.LiveEndDate,
                                                    };
                                                    // The info page receives a new surveys page, built
                                                    // with the same false flag that the 'surveys' case
                                                    // uses.
                                                    Surveys surveys = new Surveys(dataManager, false);
                                                    page = new SurveyInfo(
                                                        dataManager,
                                                        surveys,
                                                        gsurvey);
                                                }
                                            }
                                        }
                                    }
                                    catch (Exception)
                                    {
                                        dataManager.APIFaultMessage("Survey/AssignsExcludeDisplayType", null);
                                    }
                                }
                                break;
                            case "surveys":
                            case "survey":
                                page = new Surveys(dataManager, false);
                                break;
                            case "news":
                                page = new NewsPage(dataManager, 0);
                                break;
                            case "videos":
                                page = new Videos(dataManager, VideoTab.Videos);
                                break;
                            case "incidents":
                                page = new IncidentsSites(dataManager);
                                break;
                            case "certificates":
                                page = new StatsCertificates(dataManager, null);
                                break;
                            case "miles":
                                page = new PointsHub(dataManager, dataManager.Options, false);
                                break;
                            // Asks the API for an SSO token for a fixed portal address. If that
                            // fails, the plain address opens in the browser and the method
                            // returns. Otherwise the portal's login page opens with the app's
                            // return scheme (a fixed prefix, the ApplicationId option and the
                            // lower-cased bundle identifier) and the token from the result's
                            // Description.
                            case "prepped":

                                var preppedUrl = "https://portal.example/Pathway.aspx";
                                var preppedSSO = await dataManager.api.CallApiAsync<LookupResult>("/v1/account/user/sso?url=" + preppedUrl, RequestMethod.GET);
                                bool isValidSSO = preppedSSO.Item1;
                                LookupResult preppedData = preppedSSO.Item2;

                                if (!isValidSSO || preppedData == null)
                                {
                                    Device.BeginInvokeOnMainThread(() => {
                                        Launcher.OpenAsync(new System.Uri(preppedUrl));
                                    });
                                    return;
                                }

                                Device.BeginInvokeOnMainThread(() => {
                                    Launcher.OpenAsync(new System.Uri("https://portal.example/Login.aspx?ReturnUrl=cplapps" + dataManager.Options.ApplicationId + "://" + DependencyService.Get<Bravatec.Xamarin.Forms.Classes.Interfaces.IDeviceInfo>().GetBundleIdentifier().ToLower() + "&SSO=" + preppedData.Description));
                                });

                                break;
                            // A 'Destination' property, when present, replaces the default
                            // address, and 'pathway admin' adds OpenAdminTool=true. Without SSO,
                            // the address opens with '?' and that query appended; with SSO it gets
                            // '/?', the query, an encoded ReturnToUrl and the token. Switch
                            // sections share one scope, so the later cases reassign and reuse
                            // s_PathwayUrl and AdditionalQuery.
                            case "pathway":
                            case "pathway admin":

                                string s_PathwayUrl = "https://career.example/";
                                string AdditionalQuery = "";
                                if (TileAction.Properties != null && TileAction.Properties.Count > 0)
                                {
                                    if (TileAction.Properties.Exists(t => t.Ref == "Destination"))
                                    {
                                        s_PathwayUrl = TileAction.Properties.First(t => t.Ref == "Destination").Value.ToString();
                                    }
                                }

                                if (Action == "pathway admin")
                                {
                                    AdditionalQuery = "OpenAdminTool=true";
                                }

                                var pathwayLoginSSO = await dataManager.api.CallApiAsync<LookupResult>("/v1/account/user/sso?url=" + s_PathwayUrl, RequestMethod.GET);
                                bool isPathwayLogin = pathwayLoginSSO.Item1;
                                LookupResult pathwayLoginData = pathwayLoginSSO.Item2;

                                if (!isPathwayLogin || pathwayLoginData == null)
                                {
                                    Device.BeginInvokeOnMainThread(() => {
                                        Launcher.OpenAsync(new System.Uri(s_PathwayUrl + "?" + AdditionalQuery));
                                    });
                                    return;
                                }

                                Device.BeginInvokeOnMainThread(() => {
                                    string returnUrl = "cplapps" + dataManager.Options.ApplicationId + "://" + DependencyService.Get<Bravatec.Xamarin.Forms.Classes.Interfaces.IDeviceInfo>().GetBundleIdentifier().ToLower();

                                    Launcher.OpenAsync(new System.Uri(s_PathwayUrl + "/?" + AdditionalQuery + "&ReturnToUrl=" + returnUrl.Replace("/", "%2F").Replace(":", "%3A") + "&SSO=" + pathwayLoginData.Description));
                                });

                                break;
                            // Only a 'Destination' property supplies the address; without one it
                            // stays empty. The SSO success and failure paths mirror the pathway
                            // case, without an extra query.
                            case "benefits":

                                string s_BenefitsUrl = "";
                                if (TileAction.Properties?.Count > 0)
                                {
                                    if (TileAction.Properties.Exists(t => t.Ref == "Destination"))
                                    {
                                        s_BenefitsUrl = TileAction.Properties.First(t => t.Ref == "Destination").Value.ToString();
                                    }
                                }

                                var benefitSSO = await dataManager.api.CallApiAsync<LookupResult>("/v1/account/user/sso?url=" + s_BenefitsUrl, RequestMethod.GET);

                                bool isBenefitsSSO = benefitSSO.Item1;
                                LookupResult benefitData = benefitSSO.Item2;

                                if (!isBenefitsSSO || benefitData == null)
                                {
                                    var benefitsUri = new System.Uri(s_BenefitsUrl);
                                    Device.BeginInvokeOnMainThread(() => {
                                        Launcher.OpenAsync(benefitsUri);
                                    });

                                    break;
                                }

                                Device.BeginInvokeOnMainThread(() => {
                                    string returnUrl = "cplapps" + dataManager.Options.ApplicationId + "://" + DependencyService.Get<Bravatec.Xamarin.Forms.Classes.Interfaces.IDeviceInfo>().GetBundleIdentifier().ToLower();

                                    Launcher.OpenAsync(new System.Uri(s_BenefitsUrl + "/?ReturnToUrl=" + returnUrl.Replace("/", "%2F").Replace(":", "%3A") + "&SSO=" + benefitData.Description));
                                });

                                break;
                            // The default address and folder '0' are replaced only when both a
                            // 'Destination' and an 'id' property exist; either one alone changes
                            // nothing. On SSO success, the token, the folder id and the encoded
                            // return address are added as query parameters.
                            case "pathway folder":

                                s_PathwayUrl = "https://career.example/";
                                var i_FolderId = "0";
                                if (TileAction.Properties != null && TileAction.Properties.Count > 0)
                                {
                                    if (TileAction.Properties.Exists(t => t.Ref == "Destination"))
                                    {
                                        if (TileAction.Properties.Exists(t => t.Ref == "id"))
                                        {
                                            s_PathwayUrl = TileAction.Properties.First(t => t.Ref == "Destination").Value.ToString();

                                            i_FolderId = TileAction.Properties.First(t => t.Ref == "id").Value.ToString();
                                        }
                                    }
                                }

                                var pathwaySSO = await dataManager.api.CallApiAsync<LookupResult>("/v1/account/user/sso?url=" + s_PathwayUrl, RequestMethod.GET);

                                bool isValid = pathwaySSO.Item1;
                                var pathwayData = pathwaySSO.Item2;

                                if (!isValid || pathwayData == null)
                                {
                                    Device.BeginInvokeOnMainThread(() => {
                                        Launcher.OpenAsync(new System.Uri(s_PathwayUrl));
                                    });

                                    break;
                                }

                                Device.BeginInvokeOnMainThread(() => {
                                    string returnUrl = "cplapps" + dataManager.Options.ApplicationId + "://" + DependencyService.Get<Bravatec.Xamarin.Forms.Classes.Interfaces.IDeviceInfo>().GetBundleIdentifier().ToLower();

                                    Launcher.OpenAsync(new System.Uri(s_PathwayUrl + "?SSO=" + pathwayData.Description + "&FolderId=" + i_FolderId + "&ReturnToUrl=" + returnUrl.Replace("/", "%2F").Replace(":", "%3A")));
                                });

                                break;
                            // The base address depends on Options.UseTestWebservice. A property
                            // whose trimmed, lower-cased Ref is 'addtionalquery' supplies extra
                            // query text; without one, AdditionalQuery is set to an empty string.
                            case "insights":
                            case "reports":

                                var insightUrl = Bravatec.Xamarin.Forms.Options.UseTestWebservice ? "https://reports-dev.example/" : "https://reports.example/";

                                if (TileAction.Properties != null && TileAction.Properties.Any(t => t.Ref.Trim().ToLower() == "addtionalquery"))
                                {
                                    AdditionalQuery = TileAction.Properties.FirstOrDefault(t => t.Ref.Trim().ToLower() == "addtionalquery").Value?.ToString() ?? "";
                                }
                                else
                                {
                                    AdditionalQuery = "";
                                }

                                var insightsSSO = await dataManager.api.CallApiAsync<LookupResult>("/v1/account/user/sso?url=" + insightUrl, RequestMethod.GET);
                                bool isInsightsSSO = insightsSSO.Item1;
                                LookupResult sso = insightsSSO.Item2;

                                // Without a token, the bare base address opens. With one, a
                                // positive 'id' property is looked up among the generic
                                // configuration entries, and the entry with that Id supplies a
                                // URL-encoded report name. If that lookup fails or finds nothing,
                                // the address opens with just the token and the extra query.
                                if (isInsightsSSO && sso != null)
                                {
                                    if (TileAction.Properties != null && TileAction.Properties.Exists(t => t.Ref == "id"))
                                    {
                                        int.TryParse(TileAction.Properties.FirstOrDefault(t => t.Ref.Trim().ToLower() == "id").Value?.ToString(), out int configId);
                                        if (configId > 0)
                                        {
                                            var input = new Generic_Input() { Table_Id = 1, IncludeParent = true, Key_Id_List = new List<int>() { 542 }, Id = configId };
                                            var (isConfigValid, configs) = await dataManager.api.CallApiAsync<List<Generic_Configuration>>("/v2/misc/Generic_Config", RequestMethod.POST, input);

                                            if (isConfigValid && configs.Count > 0 && configs.Any(t => t.Id == configId))
                                            {
                                                string reportUrl = insightUrl + "?sso=" + sso.Description + "&reportname=" + WebUtility.UrlEncode(configs.First(t => t.Id == configId).Value) + (AdditionalQuery != null ? "&" + AdditionalQuery : "");
                                                Device.BeginInvokeOnMainThread(() => {
                                                    Launcher.OpenAsync(new System.Uri(reportUrl));
                                                });
                                                break;
                                            }
                                        }
                                    }

                                    Device.BeginInvokeOnMainThread(() => {
                                        Launcher.OpenAsync(new System.Uri(insightUrl + "?sso=" + sso.Description + (AdditionalQuery != null ? "&" + AdditionalQuery : "")));
                                    });
                                }
                                else
                                {
                                    Device.BeginInvokeOnMainThread(() => {
                                        Launcher.OpenAsync(new System.Uri(insightUrl));
                                    });
                                }

                                break;
                            // Fetches this tile's action configuration, downloads the HTML named
                            // by its 'filename' property and shows it wrapped in a styled page.
                            // Android uses a custom web view sized to the main page height minus
                            // 200, with target="_blank" stripped and links opening in a new tab.
                            // Other platforms use a custom WK web view. Empty HTML opens the
                            // address in the browser instead, and any exception shows an alert.
                            case "content popup":

                                #region popup
                                try
                                {
                                    var (success, result) = await dataManager.api.CallApiAsync<List<List.Action>>($"/v1/campus/configuration/{TileId}/action?Ref={ActionType}", RequestMethod.GET);

                                    if (success && result.Count > 0)
                                    {
                                        string s_Url = result[0].Properties.FirstOrDefault(t => t.Ref == "filename").Value.ToString();
                                        if (!String.IsNullOrWhiteSpace(s_Url))
                                        {
                                            var httpClient = new HttpClient();
                                            var htmlContent = await (await httpClient.GetAsync(s_Url)).Content.ReadAsStringAsync();
                                            if (!String.IsNullOrWhiteSpace(htmlContent))
                                            {
                                                string formattedHtml = "<html><head><style type=\"text/css\">html, body { overflow:scroll;background:#ededed;color:#00003f; font-size:14px; font-family: Verdana, Geneva, sans-serif; }</style></head><body>" + htmlContent.ConvertUnicode() + "</body></html>";

                                                if (Device.RuntimePlatform == Device.Android)
                                                {
                                                    //Android
                                                    double webView_height = Application.Current.MainPage.Height;
                                                    webView_height = webView_height - 200;

                                                    var htmlWebViewControl = new Bravatec.Xamarin.Forms.MyWebView()
                                                    {
                                                        HorizontalOptions = LayoutOptions.CenterAndExpand,
                                                        VerticalOptions = LayoutOptions.CenterAndExpand,
                                                        Source = new HtmlWebViewSource()
                                                        {
                                                            Html = formattedHtml.Replace("target=\"_blank\"", "")
                                                        },
                                                        HeightRequest = webView_height,
                                                        OpenLinksInNewTab = true,
                                                    };

                                                    // Create a new Page to hold the WebView
                                                    var contentPage = new ContentPage
                                                    {
                                                        Content = htmlWebViewControl
                                                    };

                                                    // Push the new page onto the navigation stack to display the HTML
                                                    await Application.Current.MainPage.Navigation.PushAsync(contentPage);
                                                }
                                                else
                                                {
                                                    //iOS
                                                    var source = formattedHtml;
                                                    var aView = new CustomWKWebView
                                                    {
                                                        Source = new HtmlWebViewSource()
                                                        {
                                                            Html = source
                                                        }
                                                    };
                                                    // Create a new Page to hold the WebView
                                                    var contentPage = new ContentPage
                                                    {
                                                        Content = aView
                                                    };

                                                    // Push the new page onto the navigation stack to display the HTML
                                                    await Application.Current.MainPage.Navigation.PushAsync(contentPage);
                                                }
                                            }
                                            else
                                            {
                                                Device.BeginInvokeOnMainThread(() => {
                                                    Launcher.OpenAsync(new System.Uri(s_Url));
                                                });
                                            }
                                        }
                                    }
                                }
                                catch (Exception)
                                {
                                    Device.BeginInvokeOnMainThread(() => {
                                        Application.Current.MainPage.DisplayAlert("Oops", "There appears to be an issue with this item. Please try again later or contact your administrator", "OK");
                                    });
                                }

                                #endregion

                                break;

                            case "quiz":
                                page = new QuizHome(dataManager);
                                break;

                            // Launches the custom course given by a parsable 'id' directly,
                            // passing product id 0 and no SCORM. An id that doesn't parse does
                            // nothing.
                            case "customcourses":
                                if (TileAction.Properties != null && int.TryParse((string)TileAction.Properties.FirstOrDefault(t => t.Ref == "id").Value.ToString(), out int i_CustomCourseId))
                                {
                                    LaunchCourse(0, i_CustomCourseId, "", false, dataManager);
                                    break;
                                }
                                break;
                            // Opens the courses page with the parsed 'id' passed as its last
                            // argument, rather than launching a course.
                            case "custom courses":
                            case "custom course":
                                if (TileAction.Properties != null && int.TryParse((string)TileAction.Properties.FirstOrDefault(t => t.Ref == "id").Value.ToString(), out int i_ConfigId))
                                {
                                    page = new Courses(dataManager, null, null, i_ConfigId);
                                    break;
                                }
                                break;
                            case "usermanagement":
                                Device.BeginInvokeOnMainThread(() => {
                                    Application.Current.MainPage.DisplayAlert("Oops", "This item is not supported in the app", "OK");
                                });
                                break;
                            // Fetches the user's journey by its 'id' value. If the journey has no
                            // configuration and its single progress entry is still being created,
                            // an alert says so, but a view is still built. A null Properties list
                            // says the item isn't supported. A missing id or null value pushes
                            // nothing.
                            case "journey navigation":
                                if (TileAction.Properties != null)
                                {
                                    var idProperty = TileAction.Properties.FirstOrDefault(t => t.Ref == "id");
                                    if (idProperty == null || idProperty.Value == null) { break; }
                                    string id = idProperty.Value.ToString();
                                    try
                                    {
                                        var (isJourneyValid, journey) = await dataManager.api.CallApiAsync<UserJourney>("/v1/Journey/user/" + id);
                                        if (isJourneyValid && journey != null)
                                        {
                                            //Launch Journey
                                            ConfigurationExtended config = new ConfigurationExtended(journey.Configuration, journey.Progress);
                                            try
                                            {
                                                if (journey.Configuration == null && journey.Progress != null && journey.Progress.Count == 1)
                                                {
                                                    if (journey.Progress.Exists(x => x.Status == Bravatec.Core.Enums.TableStorage.Journeys.Status.Create_InProgress))
                                                    {
                                                        Device.BeginInvokeOnMainThread(() => {
                                                            Application.Current.MainPage.DisplayAlert("Creation in Progress", "Journey is being created, please try again in a couple of minutes.", "OK");
                                                        });
                                                    }
                                                }
                                            }
                                            catch { }



                                            // Matches the 'view' property case-insensitively on
                                            // both Ref and value. Only 'journey' selects the
                                            // journey view.
                                            if (config.Properties?.FirstOrDefault(f => f.Ref.ToLower() == "view" && f.Value.ToString().ToLower() == "journey") != null)
                                            {
                                                page = new LearningJourneyView(dataManager, journey, config);
                                            }
                                            else
                                            {
                                                // The grid view needs the id as an int. A
                                                // non-numeric id makes int.Parse throw, which the
                                                // catch below turns into the journey error alert.
                                                page = new LearningJourneyGridView(dataManager, int.Parse(id), config, journey.Configuration);
                                            }

                                        }
                                        else
                                        {
                                            Device.BeginInvokeOnMainThread(() => {
                                                Application.Current.MainPage.DisplayAlert("Oops", "Error retrieving journey data", "OK");
                                            });
                                        }
                                    }
                                    catch (Exception)
                                    {
                                        Device.BeginInvokeOnMainThread(() => {
                                            Application.Current.MainPage.DisplayAlert("Oops", "Error retrieving journey data", "OK");
                                        });
                                    }


                                }
                                else
                                {
                                    Device.BeginInvokeOnMainThread(() => {
                                        Application.Current.MainPage.DisplayAlert("Oops", "This item is not supported in the app", "OK");
                                    });
                                }
                                break;
                            // Unknown values containing 'account/': coffee chat opens when the API
                            // is enabled. Values mentioning insights open an interim login
                            // address, with an SSO token only when the value contains 'sso=true'.
                            // Any other account value, and any value without 'account/', says the
                            // item is coming soon.
                            default:
                                if (Action.Contains("account/"))
                                {
                                    if (Action.Contains("coffee chat"))
                                    {
                                        if (Bravatec.Xamarin.Shell.Menu.BaseMenuData.CheckIsApiEnabled(dataManager))
                                        {
                                            page = new CoffeeChat(dataManager);
                                        }
                                    }
                                    else
                                    {
                                        var s_url = "";
                                        if (Action.ToLower().Contains("insights"))
                                        {
                                            s_url = "https://reports.example/InterimLogin.aspx";
                                        }

                                        if (!String.IsNullOrWhiteSpace(s_url))
                                        {
                                            if (Action.ToLower().Contains("sso=true"))
                                            {
                                                var interimSSO = await dataManager.api.CallApiAsync<LookupResult>("/v1/account/user/sso?url=" + s_url, RequestMethod.GET);
                                                bool isInterim = interimSSO.Item1;
                                                LookupResult interimData = interimSSO.Item2;

                                                if (!isInterim || interimData == null)
                                                {
                                                    Device.BeginInvokeOnMainThread(() => {
                                                        Launcher.OpenAsync(new System.Uri(s_url));
                                                    });
                                                    break;
                                                }

                                                Device.BeginInvokeOnMainThread(() => {
                                                    Launcher.OpenAsync(new System.Uri(s_url + "?SSO=" + interimData.Description));
                                                });
                                            }
                                            else
                                            {
                                                Device.BeginInvokeOnMainThread(() => {
                                                    Launcher.OpenAsync(new System.Uri(s_url));
                                                });
                                            }
                                        }
                                        else
                                        {
                                            Device.BeginInvokeOnMainThread(() => {
                                                Application.Current.MainPage.DisplayAlert("Coming Soon", "This item is coming soon", "OK");
                                            });
                                        }
                                    }
                                }
                                else
                                {
                                    Device.BeginInvokeOnMainThread(() =>
                                    {
                                        Application.Current.MainPage.DisplayAlert("Coming Soon", "This item is coming soon", "OK");
                                    });
                                }

                                break;
                        }

                        // The single place where a page chosen by the navigate cases is pushed.
                        if (page != null)
                        {
                            await Application.Current.MainPage.Navigation.PushAsync(page);
                        }

                        #endregion //navigate
                        break;




                    // For a value containing 'campushomepage', the text after the first '/' names
                    // the channel, with '%20' turned into spaces. Because Action is lower-cased,
                    // 'CampusHomePage/Sales%20Team' switches to 'sales team'. Values containing
                    // 'account/' open coffee chat or insights, and those matching neither do
                    // nothing. Values without 'account/' say the item is coming soon.
                    case "relativeurl":
                        #region relativeurl

                        if (Action.ToLower().Contains("campushomepage"))
                        {
                            var chnl = Action.Split('/')[1];
                            ((Bravatec.Xamarin.Shell.Menu.MainMenuV3)dataManager.Options.MenuData).SwitchChannel(chnl.Replace("%20", " "));
                        }
                        else
                        {
                            if (Action.Contains("account/"))
                            {
                                if (Action.Contains("coffee chat"))
                                {
                                    if (!Bravatec.Xamarin.Shell.Menu.BaseMenuData.CheckIsApiEnabled(dataManager))
                                    {
                                        break;
                                    }

                                    await Application.Current.MainPage.Navigation.PushAsync(new CoffeeChat(dataManager));
                                }
                                else if (Action.Contains("insights"))
                                {
                                    var s_url = "https://reports.example/";

                                    // Blocks on an SSO request for the base reports address. On
                                    // success, the interim login page opens with the token;
                                    // otherwise the base address opens.
                                    var (success, result) = Task.Run(async () =>
                                    {
                                        return await dataManager.api.CallApiAsync<LookupResult>("/v1/account/user/sso?url=" + s_url, RequestMethod.GET);
                                    }).Result;
                                    bool isValid = success;
                                    LookupResult Data = result;

                                    if (!isValid || Data == null)
                                    {
                                        Device.BeginInvokeOnMainThread(() => {
                                            Launcher.OpenAsync(new System.Uri(s_url));
                                        });

                                        break;
                                    }

                                    Device.BeginInvokeOnMainThread(() => {
                                        Launcher.OpenAsync(new System.Uri(s_url + "InterimLogin.aspx?SSO=" + Data.Description));
                                    });
                                }
                            }
                            else
                            {
                                Device.BeginInvokeOnMainThread(() =>
                                {
                                    Application.Current.MainPage.DisplayAlert("Coming Soon", "This item is coming soon", "OK");
                                });
                            }
                        }

                        #endregion //relativeurl
                        break;





                    // All three Refs share this branch. When the value contains the outbound page
                    // marker, the stored API token is decrypted with the device id. It is appended
                    // with the device id and platform name as escaped parameters after '&' on the
                    // 'absoluteurl' action's URL. A missing 'absoluteurl' action or an invalid
                    // address throws and shows the URL error alert.
                    case "absoluteurl":
                    case "absoluteurlios":
                    case "absoluteurlandroid":
                        try
                        {
                            #region absoluteurl
                            if (Action.ToLower().Contains("outbound.aspx?"))
                            {
                                string Token = settings.DecryptToken(settings.Load("ApiAuthToken"), CrossDeviceInfo.Current.Id);
                                string DeviceId = CrossDeviceInfo.Current.Id;
                                string deviceType = Device.RuntimePlatform;

                                // Each value goes through Uri.EscapeDataString, so characters such
                                // as '+', '/' or '=' in the token can't split the query string.
                                var parameters = $"Token={Uri.EscapeDataString(Token)}&DeviceId={Uri.EscapeDataString(DeviceId)}&DeviceType={Uri.EscapeDataString(deviceType)}";

                                var Url = TileActions.First(f => f.Ref.ToLower() == "absoluteurl").Value.ToString();

                                await Launcher.OpenAsync(new System.Uri(Url + "&" + parameters));
                            }
                            else
                            {
                                string Url = "";

                                // Each platform prefers its own action: 'absoluteurlios' on iOS,
                                // 'absoluteurlandroid' on Android, falling back to 'absoluteurl'.
                                // Other platforms use only 'absoluteurl'. These lookups scan the
                                // whole action list, not just the first action.
                                if (Device.RuntimePlatform == Device.iOS)
                                {

                                    if (TileActions.Any(a => a.Ref.ToLower() == "absoluteurlios"))
                                    {
                                        Url = TileActions.First(f => f.Ref.ToLower() == "absoluteurlios").Value.ToString();
                                    }
                                    else
                                    {
                                        Url = TileActions.First(f => f.Ref.ToLower() == "absoluteurl").Value.ToString();
                                    }
                                }
                                else if (Device.RuntimePlatform == Device.Android)
                                {
                                    if (TileActions.Any(a => a.Ref.ToLower() == "absoluteurlandroid"))
                                    {
                                        Url = TileActions.First(f => f.Ref.ToLower() == "absoluteurlandroid").Value.ToString();
                                    }
                                    else
                                    {
                                        Url = TileActions.First(f => f.Ref.ToLower() == "absoluteurl").Value.ToString();
                                    }
                                }
                                else
                                {
                                    Url = TileActions.First(f => f.Ref.ToLower() == "absoluteurl").Value.ToString();
                                }
                                // A blank address is ignored without any alert.
                                if (!String.IsNullOrWhiteSpace(Url))
                                {
                                    await Launcher.OpenAsync(new System.Uri(Url));
                                }
                            }
                            #endregion //absoluteurl
                        }
                        catch (Exception)
                        {
                            errStage = 1;
                        }
                        if (errStage == 1)
                        {
                            await Application.Current.MainPage.DisplayAlert("Oops", "There appears to be an issue with this url.", "OK");
                        }
                        break;
                    default:
                        break;
                }
            }
        }

        /// <summary>
        /// Launch course in the default browser
        /// </summary>
        public static async void LaunchCourse(int ProductId, int CustomCourseId, string Title, bool Scorm, DataManager dataManager)
        {
            dataManager.RecordActivity(34, "Courses - Launch ProductId:" + ProductId.ToString());
            dataManager.CurrentCourseId = CustomCourseId;

            if (!Scorm)
            {
                if (ProductId > 0)
                {
                    dataManager.CurrentCourseId = ProductId;
                }
            }

            try
            {
                var ssoendpoint = "/v1/courses/launch/product/" + ProductId.ToString() + "?";

                if (CustomCourseId > 0)
                {
                    ssoendpoint = "/v1/courses/launch/custom/" + CustomCourseId.ToString() + "?";
                }
                ssoendpoint += "appendSSOToReturn=" + (Scorm ? "false" : "true");
                ssoendpoint += string.Format("&returnUrl=cplapps{0}://{1}", dataManager.Options.ApplicationId, DependencyService.Get<Bravatec.Xamarin.Forms.Classes.Interfaces.IDeviceInfo>().GetBundleIdentifier().ToLower());

                // Blocks on the API call. The returned Url opens in the browser only when the call
                // succeeds and the Url is non-blank; otherwise nothing happens.
                var sso = Task.Run(async () =>
                {
                    return await dataManager.api.CallApiAsync<Courses.returnURL>(ssoendpoint, RequestMethod.GET);
                }).Result;
                bool isValid = sso.Item1;
                Courses.returnURL validateSSO = sso.Item2;
                if (isValid && validateSSO != null && !String.IsNullOrWhiteSpace(validateSSO.Url))
                {
                    Device.BeginInvokeOnMainThread(() => {
                        Launcher.TryOpenAsync(new System.Uri(validateSSO.Url));
                    });

                }
            }
            catch (Exception ex)
            {
                // Exceptions are reported through the data manager. One whose message contains the
                // quoted server phrase gets an already-completed notice, and all others get the
                // generic course SSO fault.
                if (ex.Message.Contains("User has fake passed on this course"))
                {
                    dataManager.APIFaultMessage("You've already completed this course, so it is no longer accessible. If you need to retake it, please contact your manager.", "Unable to Navigate");
                }
                else
                {
                    dataManager.APIFaultMessage("Courses/SSO", null);
                }
            }
        }

        /// <summary>
        /// Fetches product tile data for the user's MultiId and the product id. The product
        /// launches as SCORM when the matching tile has a ScormLaunchUrl, otherwise as a plain
        /// course, with the tile's TitleFront passed along. An empty result does nothing. If no
        /// tile has that ProductId, First throws and the error is reported as the course SSO fault.
        /// </summary>
        public static async void checkIfScormandLaunch(int ProductId, DataManager dataManager)
        {
            try
            {
                var (success, result) = Task.Run(async () =>
                {
                    return await dataManager.api.CallApiAsync<List<ProductTiles>>("/v1/courses/ProductTiles?MultiId="+dataManager.MultiUser.MultiId+"&ProductId="+ProductId, RequestMethod.GET);
                }).Result;

                if (success && result.Count > 0)
                {
                    var hasMedia = result.First(t => t.ProductId == ProductId);
                    if (hasMedia != null && hasMedia.ProductId == ProductId && hasMedia.ScormLaunchUrl == null)
                    {
                        LaunchCourse(ProductId, 0, result.First(t => t.ProductId == ProductId).TitleFront, false, dataManager);
                    }
                    else if (hasMedia != null && hasMedia.ProductId == ProductId && hasMedia.ScormLaunchUrl != null)
                    {
                        LaunchCourse(ProductId, 0, result.First(t => t.ProductId == ProductId).TitleFront, true, dataManager);
                    }
                    else
                    {
                        LaunchCourse(ProductId, 0, "", false, dataManager);
                    }
                }
            }
            catch (Exception)
            {
                dataManager.APIFaultMessage("Courses/SSO", null);
            }
        }

        /// <summary>
        /// Opens a bookshelf resource by file type, after showing the loading overlay, marking the
        /// resource through the API and recording the selection. Images are shown as an HTML page
        /// in a pushed web view page. On Android, files that are neither video nor URL go to a
        /// helper or the browser. Everything else opens in a pushed web view on iOS, or the browser
        /// on Android. The overlay is hidden on every path.
        /// </summary>
        private static void OpenBookshelfItem(DataManager dataManager, int ResourceId, string Url, string Description, string resourceType = null)
        {
            // Show overlay loader if required
            ILoadingOverlayControl OverlayController = DependencyService.Get<ILoadingOverlayControl>();
            // The overlay is shown only if it isn't already visible, so an overlay that is already
            // showing is left as it is.
            if (OverlayController != null && !OverlayController.IsOverlayVisible())
            {
                OverlayController.ShowOverlay();
                OverlayController.ChangeOverlayText("Loading resource...");
            }

            // Blocks until the resource has been marked through the API, before anything is
            // opened.
            var (isValid, t) = Task.Run(async () =>
            {
                return await dataManager.api.CallApiAsync<bool>($"/v1/bookshelf/MarkResourceId?Id={ResourceId}", RequestMethod.POST);
            }).Result;

            dataManager.RecordActivity(34, "Bookshelf - Item Selected - ResourceId:" + ResourceId.ToString());
            // openPage holds a spinner that the image web view's Navigated handler removes once
            // loading finishes.
            Grid openPage = new Grid
            {
                BackgroundColor = Color.White,
            };
            ActivityIndicator pageLoader = new ActivityIndicator
            {
                Color = dataManager.Options.ActivityIndicatorColor,
                IsVisible = true,
                IsEnabled = true,
                IsRunning = true,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
            };
            openPage.Children.Add(pageLoader, 0, 0);

            // The file type is derived from the address and chooses among the three branches
            // below.
            var Type = FileTypeExtentions.GetFileType(Url);
            if (Type == FileType.Image)
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    // Wraps the image in a minimal HTML page at full width, so it scales to the
                    // screen width on a white background.
                    var source = "<html>" +
                                    "<head>" +
                                        "<style type=\"text/css\"> " +
                                            "html,body " +
                                            "{ " +
                                                "margin:0; " +
                                                "padding:0; " +
                                                "background: #FFFFFF; " +
                                                "color: #242424; " +
                                                "font-size:13px; " +
                                                "font-family: Verdana, Geneva, sans-serif; " +
                                            "} " +
                                        "</style>" +
                                    "</head>" +
                                    "<body>" +
                                        "<div style=\"width:100%;text-align:center;\">" +
                                            "<img style=\"width:100%;\" src=\"" + Bravatec.Xamarin.Forms.HelperMethods.GetUrl(Url) + "\" />" +
                                        "</div>" +
                                    "</body>" +
                                "</html>";

                    var popup = new ContentPage()
                    {
                        BackgroundColor = dataManager.Options.PageBackground,
                        Title = Description
                    };

                    var wv = new CustomWKWebView
                    {
                        BackgroundColor = dataManager.Options.PageBackground,
                        IsVisible = true
                    };
                    openPage.Children.Add(wv, 0, 0);
                    // Navigated may fire more than once. The guard removes the spinner on the
                    // first call and ignores later calls.
                    wv.Navigated += (sender, e) =>
                    {
                        // Hide overlay loader if required
                        Device.BeginInvokeOnMainThread(() =>
                        {
                            if (pageLoader == null || !openPage.Children.Contains(pageLoader))
                            {
                                return;
                            }

                            wv.IsVisible = true;
                            openPage.Children.Remove(pageLoader);
                        });
                    };

                    wv.Source = new HtmlWebViewSource()
                    {
                        Html = source
                    };

                    Application.Current.MainPage.Navigation.PushAsync(popup);

                    // The navigation bar follows the ShowNavBarMenu option, and the back button is
                    // shown only on iOS.
                    NavigationPage.SetHasNavigationBar(popup, dataManager.Options.ShowNavBarMenu);
                    NavigationPage.SetHasBackButton(popup, Device.RuntimePlatform == Device.iOS);

                    popup.Content = wv;

                    if (OverlayController != null && OverlayController.IsOverlayVisible())
                    {
                        OverlayController.HideOverlay();
                    }
                });
                return;
            }
            else if (Device.RuntimePlatform == Device.Android && (Type != FileType.Video && Type != FileType.Url))
            {

                // PDFs with the device service: on older API levels, storage permission is
                // checked, and the address opens in the browser if permission is granted;
                // otherwise an alert explains the need. On newer levels, the address, with
                // non-ASCII characters encoded and spaces turned into '%20', goes to a helper that
                // opens it in a new page.
                if (Type == FileType.Pdf)
                {
                    Bravatec.Xamarin.Forms.IDevice device = DependencyService.Get<Bravatec.Xamarin.Forms.IDevice>();
                    if (device != null)
                    {
                        if (device.OldAPILevel())
                        {
                            try
                            {
                                Device.BeginInvokeOnMainThread(async () =>
                                {
                                    var accepted = await CrossPermissions.Current.CheckPermissionStatusAsync(Permission.Storage) == Plugin.Permissions.Abstractions.PermissionStatus.Granted;
                                    if (!accepted)
                                    {
                                        await Application.Current.MainPage.DisplayAlert(HelperMethods.GetTranslationText("Need Access", dataManager), HelperMethods.GetTranslationText("This app requires access to storage in order to download files", dataManager), "OK");
                                    }
                                    else
                                    {
                                        Device.OpenUri(new System.Uri(Url));
                                    }
                                });
                            }
                            catch { }
                        }
                        else
                        {
                            Bravatec.Xamarin.Forms.HelperMethods.OpenLinkInNewPage(Url.EncodeNonAsciiCharacters().Replace(" ", "%20"));
                        }
                    }
                    else
                    {
                        if (!Url.Contains(":"))
                        {
                            Url = "http://" + Url;
                        }
                        Device.OpenUri(new System.Uri(Url));
                    }
                }
                else
                {
                    if (!Url.Contains(":"))
                    {
                        Url = "http://" + Url;
                    }
                    Device.OpenUri(new System.Uri(Url));
                }

                if (OverlayController != null && OverlayController.IsOverlayVisible())
                {
                    OverlayController.HideOverlay();
                }
            }
            else
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    var popup = new ContentPage
                    {
                        BackgroundColor = dataManager.Options.PageBackground,
                        Title = Description
                    };
                    NavigationPage.SetHasNavigationBar(popup, dataManager.Options.ShowNavBarMenu);

                    // Android hands the address to the system browser. Other platforms load it
                    // into a web view on a pushed popup page.
                    if (Device.RuntimePlatform == Device.Android)
                    {
                        Device.OpenUri(new System.Uri(Bravatec.Xamarin.Forms.HelperMethods.GetUrl(Url)));
                    }
                    else
                    {
                        var wv = new WebView
                        {
                            BackgroundColor = dataManager.Options.PageBackground,
                            Source = Bravatec.Xamarin.Forms.HelperMethods.GetUrl(Url)
                        };
                        popup.Content = wv;

                        Application.Current.MainPage.Navigation.PushAsync(popup);
                    }

                    if (OverlayController != null && OverlayController.IsOverlayVisible())
                    {
                        OverlayController.HideOverlay();
                    }
                });
            }
        }
    }
}
