/*
 * Shows benefit tiles from the API as a two-column grid of images and lets the user enter folders,
 * open a bookshelf page, open a resource link or read a tile's HTML content. The constructor lays
 * out a grid with a spinner and calls LoadTiles, which blocks on the API call and passes the
 * result to drawtiles; drawtiles rebuilds the grid on the main thread and wires each tile's tap to
 * one of those actions. l_ParentFolders is the shared stack of entered folder ids behind the Back
 * label. BenefitsContent renders one tile's HTML in a web view and opens bookshelf links outside
 * the app.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Forms;
using Bravatec.Xamarin.Forms;
using System.Linq;
using PCLStorage;
using Resources = Bravatec.Core.Models.Sql.Tables.Resources;


namespace Bravatec.Xamarin.Shell
{
    /// <summary>
    /// Entering a folder replaces this page's grid in place through LoadTiles; only bookshelf and
    /// content tiles push a new page.
    /// </summary>
    public class BenefitsMenu : Bravatec.Xamarin.Forms.Menu.MenuContainerPage
    {
        #region Fields

        /// <summary>
        /// Supplies the theme colours, the api client and the MultiUser id used throughout the
        /// page.
        /// </summary>
        DataManager dataManager;

        /// <summary>
        /// Stack of folder ids entered on this page, with the shown folder last and the top level
        /// as an empty list; drawtiles pushes onto it and the Back tap pops from it.
        /// </summary>
        List<int> l_ParentFolders = new List<int>();
        List<string> l_TileContent = new List<string>();
        List<LinkIdDescriptions> l_TileLinks = new List<LinkIdDescriptions>();
        List<LinkIdDescriptions> l_Images = new List<LinkIdDescriptions>();

        Grid g_Body;
        ActivityIndicator ai_Loading;

        /// <summary>
        /// Tile size is half the main page width, rounded down, so a 375-wide page gives 187. It is
        /// read once when the page is created, and each tile row uses it as an absolute height.
        /// </summary>
        int i_Tileheight = (int)System.Math.Floor(Application.Current.MainPage.Width / 2);

        /// <summary>
        /// Holds the last resource fetched by a tap on a tile whose link table is 15.
        /// </summary>
        Resources ResourceToOpen;
        List<IFile> _filesToRemoveOnAppearing = new List<IFile>();
        #endregion

        #region Constructor(s)
        /// <summary>
        /// A Parent_Id of 0 opens the top level, and a positive id opens that folder directly.
        /// Tiles are loaded before Content is set, and LoadTiles blocks on the network, so
        /// construction waits for the first API call.
        /// </summary>
        public BenefitsMenu(DataManager dm, int Parent_Id = 0)
            : base(false)
        {
            dataManager = dm;
            // The back button is shown on iOS only.
            NavigationPage.SetHasBackButton(this, Device.RuntimePlatform == Device.iOS);
            NavigationPage.SetHasNavigationBar(this, true);
            BackgroundColor = dataManager.Options.PageBackground;

            ScrollView sv = new ScrollView();

            g_Body = new Grid() { Margin = 10, RowSpacing = 5, ColumnSpacing = 5 };
            // Two equal star columns split the width left after the 10 margin and 5 spacing.
            g_Body.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            g_Body.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });

            ai_Loading = new ActivityIndicator()
            {
                IsVisible = true,
                IsRunning = true,
                WidthRequest = 30,
                HeightRequest = 30,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
                Color = dataManager.Options.ActivityIndicatorColor
            };
            // The spinner spans both columns of row 0 until drawtiles clears the grid.
            g_Body.Children.Add(ai_Loading, 0, 2, 0, 1);

            sv.Content = g_Body;

            LoadTiles(Parent_Id);
            Content = sv;
        }
        #endregion

        #region Methods (Private)
        /// <summary>
        /// A Parent_Id of 0 or less falls back to the user's MultiId, which selects the unfiltered
        /// top-level request. Any other id asks for that folder's children. drawtiles receives the
        /// original Parent_Id, so the top level passes 0 and is never pushed onto the folder stack.
        /// If the result is unsuccessful, nothing is redrawn and the current grid stays.
        /// </summary>
        void LoadTiles(int Parent_Id = 0, BenefitTileData parentTile = null)
        {
            try
            {
                int i_parentid = Parent_Id > 0 ? Parent_Id : dataManager.MultiUser.MultiId;
                if (i_parentid == dataManager.MultiUser.MultiId)
                {
                    var resultCall = Task.Run(async () => await dataManager.api.CallApiAsync<List<BenefitTileData>>("/v1/misc/LoadTiles")).Result;
                    var success = resultCall.Result; var l_Tiles = resultCall.Response;
                    if (success)
                    {
                        drawtiles(l_Tiles, Parent_Id);
                    }
                }
                else
                {
                    // For folder 42 this requests LoadTiles?Parent_Id=42&App=true.
                    // Task.Run(...).Result blocks the calling thread until the response arrives.
                    var resultCall = Task.Run(async () => await dataManager.api.CallApiAsync<List<BenefitTileData>>($"/v1/misc/LoadTiles?Parent_Id={i_parentid}&App=true")).Result;
                    var success = resultCall.Result; var l_Tiles = resultCall.Response;
                    if (success)
                    {
                        drawtiles(l_Tiles, Parent_Id);
                    }
                }
            }
            catch (Exception ex)
            {
                // A failed load of a subfolder shows the parent tile's alternative content
                // instead. parentTile is null on the initial load, so nothing is shown then.
                if (parentTile != null)
                    Navigation.PushAsync(new BenefitsContent(dataManager, parentTile.l_AlternativeTileContent.FirstOrDefault(), parentTile.l_Images));
                return;
            }
        }

        /// <summary>
        /// The folder id is pushed before the UI work is queued, and only if it is not already the
        /// last entry, so redrawing the folder that is already shown adds no duplicate. Every
        /// change to the grid runs inside BeginInvokeOnMainThread.
        /// </summary>
        void drawtiles(List<BenefitTileData> l_Tiles, int Parent_Id)
        {
            // Starts at -1 and is incremented before each new row is filled, so the first row used
            // is 0.
            int i_Row = -1;
            if (Parent_Id > 0 && l_ParentFolders.LastOrDefault() != Parent_Id)
            {
                l_ParentFolders.Add(Parent_Id);
            }
            // Counts placed tiles: an even count opens a new row in column 0, and an odd count
            // fills column 1 of the current row.
            int i = 0;
            Device.BeginInvokeOnMainThread(() =>
            {
                g_Body.Children.Clear();
                g_Body.RowDefinitions.Clear();

                {
                    // A Back row exists only while at least one folder is on the stack.
                    if (l_ParentFolders.Count > 0)
                    {
                        g_Body.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });
                        i_Row++;
                        Label l_Back = new Label()
                        {
                            Text = "< Back",
                            Margin = new Thickness(10),
                            FontSize = 18,
                            HorizontalOptions = LayoutOptions.Start,
                            TextColor = dataManager.Options.AlternativeTextOnDarkBackground
                        };
                        l_Back.GestureRecognizers.Add(new TapGestureRecognizer()
                        {
                            Command = new Command(() =>
                            {
                                Device.BeginInvokeOnMainThread(() =>
                                {
                                    g_Body.Children.Clear();
                                    g_Body.RowDefinitions.Clear();
                                    // This pops the folder the view was drawn for and reloads the
                                    // new last entry. With a stack of [5, 9] drawn for 9, it
                                    // removes 9 and loads 5, which is already last and is not
                                    // pushed again. An empty stack gives 0, which loads the top
                                    // level.
                                    if (Parent_Id > 0)
                                    {
                                        l_ParentFolders.Remove(Parent_Id);
                                    }
                                    try
                                    {
                                        LoadTiles(l_ParentFolders.LastOrDefault());
                                    }
                                    catch
                                    {
                                        Navigation.PopAsync();
                                    }
                                });
                            })
                        });
                        // For MultiId 136353 the Back row is still reserved and counted but stays
                        // empty.
                        if (dataManager.MultiUser.MultiId != 136353)
                            g_Body.Children.Add(l_Back, 0, 0);
                    }

                    foreach (var benefit in l_Tiles)
                    {
                        if (benefit != null)
                        {
                            // Only tiles with an image whose KeyId is 1426 are drawn, using that
                            // image as the tile face. Skipped tiles do not advance i, so they
                            // leave no gap.
                            var i_IconIndex = benefit.l_Images.FirstOrDefault(t => t.KeyId.HasValue && t.KeyId.Value == 1426);
                            if (i_IconIndex != null)
                            {
                                // ClassId carries the benefit Id as text, which is parsed back
                                // when the tile is opened as a folder.
                                Grid mt_Tile = new Grid
                                {
                                    ClassId = benefit.Id.ToString(),
                                    Margin = 0
                                };
                                // The image name joins the image Id and Description with an
                                // underscore, so Id 7 with "a.png" ends in "7_a.png".
                                var path = "https://storage.example/media/" + i_IconIndex.Id.ToString() + "_" + i_IconIndex.Description;
                                mt_Tile.Children.Add(new FFImageLoading.Forms.CachedImage
                                {
                                    Source = ImageSource.FromUri(new Uri(path)),
                                    Aspect = Aspect.AspectFit,
                                    DownsampleToViewSize = true,
                                    DownsampleWidth = i_Tileheight - 10,
                                    HorizontalOptions = LayoutOptions.Fill
                                });
                                // This flag is captured per tile by the tap closure and makes the
                                // tile ignore further taps until the 250 ms timer below clears it.
                                bool b_StopSpam= false;
                                path = "";
                                mt_Tile.GestureRecognizers.Add(new TapGestureRecognizer()
                                {
                                    Command = new Command(() =>
                                    {
                                        if (!b_StopSpam)
                                        {
                                            b_StopSpam = true;
                                            // The first link's LinkTableId picks the action: 90
                                            // opens a Bookshelf page for the link id, 15 fetches
                                            // the resource and opens its AzureUrl, and any other
                                            // value does nothing.
                                            if (benefit.l_TileLinks.Count() > 0)
                                            {
                                                if (benefit.l_TileLinks.FirstOrDefault().LinkTableId == 90)
                                                {
                                                    Navigation.PushAsync(new Bookshelf(dataManager, benefit.l_TileLinks.FirstOrDefault().Id));
                                                }
                                                else if (benefit.l_TileLinks.FirstOrDefault().LinkTableId == 15)
                                                {
                                                    // The resource request blocks the UI thread. Any
                                                    // failure is swallowed, and the tap then does
                                                    // nothing.
                                                    try
                                                    {
                                                        var resultCall = Task.Run(async () => await dataManager.api.CallApiAsync<Resources>($"/v1/bookshelf/ResourceId?Id={benefit.l_TileLinks.FirstOrDefault().Id}&GetAzureUrl=true")).Result;
                                                        var success = resultCall.Result; var resource = resultCall.Response;
                                                        if (success && resource != null)
                                                        {
                                                            ResourceToOpen = resource;
                                                            // Spaces in the resource URL are encoded as %20
                                                            // before it is opened.
                                                            HelperMethods.OpenLinkInNewPage(resource.AzureUrl.Replace(" ", "%20"));
                                                        }
                                                    }
                                                    catch
                                                    {

                                                    }
                                                }
                                            }
                                            else
                                            {
                                                // A tile without links shows the first alternative
                                                // entry that contains its Description, using a
                                                // case-sensitive substring match. If no entry
                                                // matches, the tile is treated as a folder, and
                                                // benefit is passed along so that a failed load
                                                // falls back to its first alternative entry.
                                                if(benefit.l_AlternativeTileContent != null && benefit.l_TileLinks.Count() == 0)
                                                {
                                                    var description = benefit.l_AlternativeTileContent.FirstOrDefault(w => w.Contains(benefit.Description));
                                                    if (description != null)
                                                    {
                                                        Navigation.PushAsync(new BenefitsContent(dataManager, description, benefit.l_Images));
                                                    }
                                                    else
                                                    {
                                                        Device.BeginInvokeOnMainThread(() =>
                                                        {
                                                            LoadTiles(int.Parse(mt_Tile.ClassId), benefit);
                                                        });
                                                    }
                                                }
                                                else
                                                {
                                                    // With no alternative content at all, the tile is
                                                    // always loaded as a folder.
                                                    Device.BeginInvokeOnMainThread(() =>
                                                    {
                                                        LoadTiles(int.Parse(mt_Tile.ClassId), benefit);
                                                    });
                                                }
                                            }
                                            // Returning false makes the timer fire once. The lock
                                            // clears 250 ms after the tap whatever the action did.
                                            Device.StartTimer(TimeSpan.FromMilliseconds(250), () =>
                                            {
                                                b_StopSpam = false;
                                                return false;
                                            });
                                        }
                                    })
                                });
                                // With no Back row, tiles 0 to 3 land at (0,0), (1,0), (0,1),
                                // (1,1). With a Back row, i_Row is already 0, so the first tile
                                // row is 1.
                                if (i % 2 == 0)
                                {
                                    g_Body.RowDefinitions.Add(new RowDefinition { Height = new GridLength(i_Tileheight, GridUnitType.Absolute) });
                                    i_Row++;
                                    g_Body.Children.Add(mt_Tile, 0, i_Row);
                                    i++;
                                }
                                else
                                {
                                    g_Body.Children.Add(mt_Tile, 1, i_Row);
                                    i++;
                                }
                            }
                        }
                    }
                }
            });
        }

        /// <summary>
        /// Null arguments and downloads still in progress are ignored. A failed download's file is
        /// deleted without awaiting, and both finished and failed files are queued in
        /// _filesToRemoveOnAppearing.
        /// </summary>
        void IntentHandler(DownloadEventArgs downloadArgs)
        {
            if (downloadArgs == null || (!downloadArgs.Complete && downloadArgs.Exception == null))
            {
                return;
            }

            if (downloadArgs.Exception != null)
            {
                downloadArgs.File.DeleteAsync();
            }

            // mark for removal on appearing
            _filesToRemoveOnAppearing.Add(downloadArgs.File);
        }

        /// <summary>
        /// Tile record read from the LoadTiles response: l_Images supplies the face and header
        /// images, l_TileLinks decides the tap action, and l_AlternativeTileContent holds HTML for
        /// content tiles.
        /// </summary>
        public class BenefitTileData : Generic_Lookup
        {
            public List<string> l_TileContent { get; set; }
            public List<string> l_AlternativeTileContent { get; set; }
            public List<LinkIdDescriptions> l_Images { get; set; }
            public List<LinkIdDescriptions> l_TileLinks { get; set; }
        }

        /// <summary>
        /// KeyId is matched against 1426 for tile faces and 1430 for headers, LinkTableId against
        /// 90 and 15. Id and Description form media file names or link targets.
        /// </summary>
        public class LinkIdDescriptions
        {
            public int? KeyId { get; set; }
            public int LinkTableId { get; set; }
            public int Id { get; set; }
            public string Description { get; set; }
        }
        #endregion
    }

    public class BenefitsContent : SlideOverKit.MenuContainerPage
    {
        DataManager dataManager;

        /// <summary>
        /// TileContent is wrapped in an HTML page coloured from the options. An image whose KeyId
        /// is 1430 is placed above it as a header, made 20 wider with a -10 margin to cover the
        /// div's side margins.
        /// </summary>
        public BenefitsContent(DataManager dm, string TileContent, List<BenefitsMenu.LinkIdDescriptions> l_Images)
        {
            dataManager = dm;
            NavigationPage.SetHasBackButton(this, Device.RuntimePlatform == Device.iOS);
            NavigationPage.SetHasNavigationBar(this, true);
            BackgroundColor = dataManager.Options.PageBackground;

            // Color.ToHex yields "#AARRGGBB", and Remove(0, 3) drops the hash and alpha, so
            // "#FF1A2B3C" becomes "1A2B3C" for CSS.
            var htmlSource = "<html><head><style type=\"text/css\"> html,body { margin:0; padding:0; background: #" + dataManager.Options.PageBackground.ToHex().Remove(0, 3) + "; color: #" + dataManager.Options.AlternativeTextOnDarkBackground.ToHex().Remove(0, 3) + "; font-family: Verdana, Geneva, sans-serif; } </style></head><body><div style=\"width:calc(100% - 20px);text-align:left;margin-left:10px;margin-right:10px;\">";
            
            if(l_Images != null)
            {
                var tileheader = l_Images.FirstOrDefault(t => t.KeyId.HasValue && t.KeyId.Value == 1430);
                if (tileheader != null)
                {
                    htmlSource += "<img style=\"width:calc(100% + 20px);margin-left:-10px;\" src=\"https://storage.example/media/" + tileheader.Id.ToString() + "_" + tileheader.Description + "\" />";
                }
            }
            htmlSource += TileContent.DecodeEncodedNonAsciiCharacters();
            htmlSource += "</div></body></html>";
            if (TileContent != null)
            {
                // Content holding a bookshelf link gets a stock WebView with Navigating hooked so
                // those links can be intercepted; other content gets the custom views.
                if(Device.RuntimePlatform == Device.iOS)
                {
                    if (TileContent.Contains("Bookshelf.aspx?id"))
                    {
                        var nativeWebView = new WebView
                        {
                            Source = new HtmlWebViewSource { Html = htmlSource }
                        };
                        Content = nativeWebView;
                        nativeWebView.Navigating += Mwv_Navigating;
                    }
                    else
                    {
                        Bravatec.Xamarin.Forms.CustomWKWebView mwv = new Bravatec.Xamarin.Forms.CustomWKWebView
                        {
                            Source = new HtmlWebViewSource { Html = htmlSource }
                        };
                        Content = mwv;
                    }
                }
                else
                {
                    // Off iOS, target="_blank" attributes are stripped from the HTML before it is
                    // loaded.
                    if (TileContent.Contains("Bookshelf.aspx?id"))
                    {
                        var mwv = new WebView
                        {
                            Source = new HtmlWebViewSource { Html = htmlSource.Replace("target=\"_blank\"", "") }
                        };
                        Content = mwv;
                        mwv.Navigating += Mwv_Navigating;
                    }
                    else
                    {
                        Bravatec.Xamarin.Forms.MyWebView mwv = new Bravatec.Xamarin.Forms.MyWebView
                        {
                            Source = new HtmlWebViewSource { Html = htmlSource.Replace("target=\"_blank\"", "") },
                            OpenLinksInNewTab  = true
                        };
                        Content = mwv;
                    }
                }
            }

        }

        /// <summary>
        /// This cancels in-view navigation to a bookshelf link and takes the text after the first
        /// '=' as the file name. For "...Bookshelf.aspx?id=abc", the split gives two parts and
        /// s_split[1] is "abc".
        /// </summary>
        private void Mwv_Navigating(object sender, WebNavigatingEventArgs e)
        {
            if (e.Url.StartsWith("https://portal.example/Bookshelf.aspx?id="))
            {
                e.Cancel = true;
                var s_split = e.Url.Split(new char[] { '=' }, StringSplitOptions.RemoveEmptyEntries).ToArray();
                if(s_split.Length > 1)
                {
                    // Blocks the UI thread on the API call; a failed call with a null Response
                    // opens nothing.
                    var getResults = Task.Run(async () => await dataManager.api.CallApiAsync<Dictionary<string, string>>("/v1/news/AzureUrl?ContainerName=resources&Filename=" + s_split[1])).Result.Response;
                    if (getResults != null)
                        GetAzureStorageUrlCompleted(getResults.Values.ToList());
                }
            }
        }

        /// <summary>
        /// Only the first URL is used. An empty list or a blank URL opens nothing. Other exceptions
        /// are passed to GenericFaultHandling.
        /// </summary>
        void GetAzureStorageUrlCompleted(List<string> l_Urls)
        {
            try
            {
                string s_Url = l_Urls.Count > 0 ? l_Urls[0] : "";
                if (!string.IsNullOrWhiteSpace(s_Url))
                {
                    s_Url = s_Url.Replace(" ", "%20");

                    // The async lambda lets the alert be awaited when OpenUri throws.
                    Device.BeginInvokeOnMainThread(async () =>
                    {
                        try
                        {
                            Device.OpenUri(new Uri(s_Url));
                        }
                        catch (Exception ex)
                        {
                            await DisplayAlert("Oops", "File has failed to download. Please wait and try again or contact uploader", "OK");
                        }
                    });
                }
            }
            catch (Exception ex)
            {
                dataManager.GenericFaultHandling(ex);
            }

        }
    }
}
