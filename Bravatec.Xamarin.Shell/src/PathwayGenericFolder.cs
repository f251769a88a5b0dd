/*
 * Builds one level of a learning pathway as a two-column grid of folder tiles, each with a
 * progress bar worked out from the user's completion data, plus a five-item footer bar and an
 * optional welcome video button. When the hosting menu appears, the handler fetches folder
 * dependencies. CreateTiles then loads data for each action type through GetDataActionTypes into
 * shared DataManager lists, and only after that lays out the tiles and rebuilds the menu. Tapping
 * a tile first checks its dependency folders with CalculateDependencyFolders, then loads pathway
 * items and categories, and pushes either a new instance for child folders or a category menu or
 * carousel for a leaf folder. Counters and flags such as i_TypesCalled, pg_ClickedGroup and the
 * percentage totals are instance fields shared by these steps.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Bravatec.Xamarin.Forms;
using Bravatec.Xamarin.Forms.Menu;
using System.Threading.Tasks;
using SlideOverKit;
using Xamarin.Forms;
using FFImageLoading.Forms;
using FFImageLoading.Svg.Forms;
using Xamarin.Forms.Maps;
using Pathway = Bravatec.Core.Models.Api.Pathway.Pathway;
using PathwayFolder = Bravatec.Core.Models.Api.Pathway.PathwayFolder;
using PathwayItem = Bravatec.Core.Models.Api.Pathway.PathwayItem;
using Resources = Bravatec.Core.Models.Sql.Tables.Resources;
using PathwayGroup = Bravatec.Core.Models.Api.Pathway.PathwayGroup;
namespace Bravatec.Xamarin.Shell
{
	/// <summary>
	/// Menu data read by the shared Menu page. RenderOnCreation is false, so the layout is only
	/// built once CreateTiles hands this instance back to the menu.
	/// </summary>
	public class PathwayGenericFolder : MenuData
	{
		/// <summary>
		/// Action names that GetDataActionTypes loads data for; the tile timer waits until
		/// i_TypesCalled reaches this count. GetActionsAndNavigate replaces it with the distinct
		/// actions of dm.l_PathwayItems.
		/// </summary>
		public List<string> l_ActionTypes = new List<string> ();
		public DataManager dm;
		/// <summary>
		/// Menu that last raised the appear event; CreateTiles does nothing until it is set.
		/// </summary>
		Bravatec.Xamarin.Forms.Menu.Menu _currentMenu;
		Pathway gpr_Current;
		List<PathwayGroup> l_Groups = new List<PathwayGroup> ();
		/// <summary>
		/// Dependencies returned for the root folders. A tile whose folder id appears as Object_Id
		/// here is locked until each dependency folder reaches 100 percent.
		/// </summary>
		List<Generic_Dependency> l_Dependencies = new List<Generic_Dependency> ();
		ActivityIndicator ai_Loader;
		Grid g_BackNav;
		/// <summary>
		/// Group of the folder handled last. The tile loop overwrites it for every folder, so click
		/// handlers look it up again from the tapped folder before navigating with it.
		/// </summary>
		PathwayGroup pg_ClickedGroup;
		/// <summary>
		/// Event configs kept on this instance and used by the Event filters when counting items
		/// per tile and per dependency.
		/// </summary>
		List<EventConfig> l_CurrentEventConfig = new List<EventConfig> ();
		/// <summary>
		/// Set only when MultiId is 692. It adds a taller progress row with a percentage label and
		/// a different colour for full bars.
		/// </summary>
		bool AddPercentage;
		List<PathwayFolder> l_RootFolders = new List<PathwayFolder> ();
		/// <summary>
		/// Set by CreateTileContent whenever a tile's progress is under 100 percent. While it stays
		/// false, CreateTiles may open the fixed resource for MultiId 692.
		/// </summary>
		bool b_PrilevioOutroVideoHidden;
		/// <summary>
		/// Set when no tiles are produced, so the progression popup timer gives up instead of
		/// pushing over the empty-state message.
		/// </summary>
		bool DontShowProgression;
		global::Xamarin.Forms.Button btn_WelcomeVideo = new global::Xamarin.Forms.Button ();
		/// <summary>
		/// Static, so it holds the grid from the most recent GenerateFooter call across all
		/// instances.
		/// </summary>
		public static Grid footerGrid;

		/// <summary>
		/// Returns the top of the main page's navigation stack, or the main page itself when the
		/// stack is empty. Returns null when there is no main page or it has no Navigation. Used to
		/// disable and dim the visible page while tile data loads.
		/// </summary>
		public static Page CurrentPage {
			get  {
				Page modalRoot = global::Xamarin.Forms.Application.Current.MainPage;
				if (modalRoot != null && modalRoot.Navigation != null) {
					if (modalRoot.Navigation.NavigationStack == null || modalRoot.Navigation.NavigationStack.Count == 0) {
						return modalRoot;
					} else {
						return modalRoot.Navigation.NavigationStack.LastOrDefault ();
					}
				}
				return null;
			}
		}
		/// <summary>
		/// Copies the folder, group and action lists with ToList, so later edits here don't change
		/// the caller's lists. WelcomeVideo, when given, supplies the video value for a fixed
		/// footer button.
		/// </summary>
		public PathwayGenericFolder (DataManager dataManager, Pathway pathway, List<PathwayFolder> l_Root_Folders, List<PathwayGroup> l_PathGroups, List<string> l_Actions, Generic_Configuration WelcomeVideo = null)
		{
			dm = dataManager;
			gpr_Current = pathway;
			l_Groups = l_PathGroups.ToList ();
			l_ActionTypes = l_Actions.ToList ();
			l_RootFolders = l_Root_Folders.ToList ();
			Title = "";
			if (dm.MultiUser.MultiId == 692) {
				AddPercentage = true;
			}
			HasNavigationBar = true;
			ai_Loader = new ActivityIndicator () {
				HeightRequest = 25,
				WidthRequest = 25,
				IsRunning = true,
				IsVisible = false,
				HorizontalOptions = LayoutOptions.Center,
				VerticalOptions = LayoutOptions.Center,
				Color = dataManager.Options.ActivityIndicatorColor
			};
			BackgroundColor = dm.Options.PathwayBackgroundColor;
			//Columns
			decimal iterator = Math.Round (((decimal)l_RootFolders.Count / 2), 0, MidpointRounding.AwayFromZero);
			Columns.Add (new ColumnDefinition () { Width = new GridLength (1, GridUnitType.Star) });
			Columns.Add (new ColumnDefinition () { Width = new GridLength (1, GridUnitType.Star) });
			for (decimal i = 0; i < iterator; i++) {
				Rows.Add (new RowDefinition () { Height = new GridLength (1, GridUnitType.Star) });
			}
			RowTemplate = new RowDefinition () {
				Height = new GridLength (dataManager.Options.PathwayGroupTemplateHeight, GridUnitType.Absolute)
			};
			Margin = 0;
			Padding = 10;
			ColumnSpacing = 10;
			RowSpacing = 10;
			// Layout is deferred; CreateTiles calls SetupPage and CreateMenuLayout once the tiles
			// exist.
			RenderOnCreation = false;
			if (dataManager.Options.PathwayBackgroundImage != null) {
				BackgroundImage = dataManager.Options.PathwayBackgroundImage;
			}

			// Header with the pathway icon in a star row and the title in an auto row. CreateTiles
			// adds a third row for the empty-state message.
			g_BackNav = new Grid ();
			g_BackNav.RowDefinitions.Add (new RowDefinition () {
				Height = new GridLength (1, GridUnitType.Star)
			});
			g_BackNav.RowDefinitions.Add (new RowDefinition () {
				Height = new GridLength (1, GridUnitType.Auto)
			});
			g_BackNav.Children.Add (new Image () {
				Source = dataManager.Options.PathwayIcon,
				HorizontalOptions = LayoutOptions.Fill,
				VerticalOptions = LayoutOptions.CenterAndExpand,
				Aspect = Aspect.AspectFit,
				Margin = new Thickness (100, 15, 100, 0),
				HeightRequest = 60
			}, 0, 0);

			// Title is the pathway description with a fixed prefix removed, drawn four points
			// larger than the large text size.
			g_BackNav.Children.Add (new Label () {
				Text = pathway.Description.Replace ("Prilevio - ", ""),
				Margin = new Thickness (20, 0, 20, 0),
				FontSize = dataManager.Options.LargeTextSize + 4,
				TextColor = dataManager.Options.PathwayBackNavColour,
				HorizontalOptions = LayoutOptions.Center,
				HorizontalTextAlignment = TextAlignment.Center,
				VerticalOptions = LayoutOptions.Center,
				FontFamily = dataManager.Options.TextFamily,
			}, 0, 1);
			HasHeader = true;
			HeaderRow = new RowDefinition () {
				Height = dm.Options.PathwayFolderHeaderRow
			};
			FixedHeader = true;
			Header = g_BackNav;
			HasPageFooter = true;
			PageFooterRow = new RowDefinition () {
				Height = new GridLength (1, GridUnitType.Auto)
			};
			// The footer comes from a delegate, so each menu setup gets a freshly built footer
			// from GenerateFooter.
			PageFooterContentGenerator = new Delegate<View> (() => {
				return GenerateFooter (dataManager);
			});
			if (WelcomeVideo != null) {
				HasFooter = true;
				FooterRow = new RowDefinition () {
					Height = new GridLength (55, GridUnitType.Absolute)
				};
				FixedFooter = true;
				btn_WelcomeVideo = new global::Xamarin.Forms.Button () {
					Text = "Watch Video",
					BackgroundColor = dataManager.Options.PathwayNavBarColor ?? dataManager.Options.Primary,
					TextColor = dataManager.Options.PathwayBackNavColour,
					FontSize = 15,
					HeightRequest = 55,
					Margin = 0,
					HorizontalOptions = LayoutOptions.FillAndExpand
				};
				// The button is disabled for one second after a tap so repeated taps don't start
				// the video twice. The timer callback returns false, so it runs once.
				btn_WelcomeVideo.Clicked += (object sender, EventArgs e) => {
					btn_WelcomeVideo.IsEnabled = false;
					dataManager.PlayVideo (pathway.Description, WelcomeVideo.Value, 0, 0);
					Device.StartTimer (TimeSpan.FromSeconds (1), () => {
						btn_WelcomeVideo.IsEnabled = true;
						return false;
					});
				};
				Footer = btn_WelcomeVideo;
			} else {
				HasFooter = false;
			}

			// Runs each time the menu appears. It keeps the menu for CreateTiles, resets the
			// counter the tile timer compares against, asks the server for dependencies of every
			// root folder, then builds the tiles. With no root folders nothing is fetched or
			// built.
			AppearEventHandlers.Add (async (sender, e) => {
				_currentMenu = e.Menu;
				i_TypesCalled = 0;
				if (l_RootFolders != null && l_RootFolders.Count > 0) {
					// Each pair is a folder id with the PathwayFolder table id; this is the body
					// sent to the dependency endpoint.
					List<KeyValuePair<int, int>> list_pairs = new List<KeyValuePair<int, int>> ();
					for (int i = 0; i < l_RootFolders.Count; i++) {
						list_pairs.Add (new KeyValuePair<int, int> ((int)l_RootFolders [i].Id, (int)ConfigTable.PathwayFolder));
					}
					try {
						var result = await dm.api.CallApiAsync<List<Generic_Dependency>> ("/v1/pathway/Dependency", RequestMethod.POST, list_pairs);
						var list = result.Item2;
						//If return list is fine, continue to build the tiles
						if (result.Item1 && list != null) {
							l_Dependencies = list;
						}
						// Tiles are built even when the dependency call fails; in that case the
						// dependencies from an earlier appearance, or none, stay in place.
						CreateTiles (l_RootFolders, l_Groups);
					} catch (Exception ex) {
						Device.BeginInvokeOnMainThread (() => {
							global::Xamarin.Forms.Application.Current.MainPage.DisplayAlert ("Error whilst appearing", ex.Message + "\nst: " + ex.StackTrace, "Close");
						});
					}
				}
			});
		}
		/// <summary>
		/// Builds the bottom bar of five equal columns, each with an icon and a label. It
		/// highlights the entry matching Options.FooterFocus and, on tap, pops back to the nearest
		/// Menu page before pushing the chosen section.
		/// </summary>
		Frame GenerateFooter (DataManager da_datamanager)
		{
			Frame f_shellContainer = new Frame () {
				BackgroundColor = Color.FromHex ("9A9A9A"),
				Padding = new Thickness (0, 1, 0, 0)
			};
			// Android gets a 1 pixel top padding; inside the grey outer frame added below, this
			// shows as a divider line.
			Frame f_ActualFooter = new Frame () {
				Margin = new Thickness (0, 1, 0, 0),
				Padding = Device.RuntimePlatform == "Android" ? new Thickness (0, 1, 0, 0) : new Thickness (0),
			    BackgroundColor = Color.White,
			};
			//Create footer grid
			footerGrid = new Grid () {
				RowSpacing = 0,
				Padding = new Thickness (0),
				Margin = new Thickness (20, 0),
				ColumnSpacing = 0,
				BackgroundColor = Color.White,
				HeightRequest = Device.RuntimePlatform == "Android" ? 70 : 80
			};
			//Create column definitions
			footerGrid.ColumnDefinitions.Add (new ColumnDefinition () { Width = new GridLength (1, GridUnitType.Star) });
			footerGrid.ColumnDefinitions.Add (new ColumnDefinition () { Width = new GridLength (1, GridUnitType.Star) });
			footerGrid.ColumnDefinitions.Add (new ColumnDefinition () { Width = new GridLength (1, GridUnitType.Star) });
			footerGrid.ColumnDefinitions.Add (new ColumnDefinition () { Width = new GridLength (1, GridUnitType.Star) });
			footerGrid.ColumnDefinitions.Add (new ColumnDefinition () { Width = new GridLength (1, GridUnitType.Star) });
			//Create a list that will contain details of each item in the bottom menu
			//Key = Table Name
			//Value = Friendly Name
			List<KeyValuePair<string, string>> list_footerItems = new List<KeyValuePair<string, string>> ();
			// Each key is the fixed section name used for ClassId and routing. The value is the
			// PageTitles override when present, otherwise the key itself, and is used for the
			// label, the AutomationId and focus matching.
			list_footerItems.Add (new KeyValuePair<string, string> ("Home", da_datamanager.Options.PageTitles != null && da_datamanager.Options.PageTitles.Keys.Contains ("Home") ? da_datamanager.Options.PageTitles ["Home"] : "Home"));
			list_footerItems.Add (new KeyValuePair<string, string> ("Courses", da_datamanager.Options.PageTitles != null && da_datamanager.Options.PageTitles.Keys.Contains ("Courses") ? da_datamanager.Options.PageTitles ["Courses"] : "Courses"));
			list_footerItems.Add (new KeyValuePair<string, string> ("Bookshelf", da_datamanager.Options.PageTitles != null && da_datamanager.Options.PageTitles.Keys.Contains ("Bookshelf") ? da_datamanager.Options.PageTitles ["Bookshelf"] : "Bookshelf"));
			list_footerItems.Add (new KeyValuePair<string, string> ("Stats", da_datamanager.Options.PageTitles != null && da_datamanager.Options.PageTitles.Keys.Contains ("Stats") ? da_datamanager.Options.PageTitles ["Stats"] : "Stats"));
			list_footerItems.Add (new KeyValuePair<string, string> ("Profile", da_datamanager.Options.PageTitles != null && da_datamanager.Options.PageTitles.Keys.Contains ("Profile") ? da_datamanager.Options.PageTitles ["Profile"] : "Profile"));
			// One flag is shared by all five columns through the single tap recognizer, so it
			// debounces taps across the whole bar.
			bool b_StopSpam = false;
			var b_taps = new TapGestureRecognizer ();
			for (int i = 0; i < 5; i++) {
				Grid g_column = new Grid () {
					ClassId = list_footerItems [i].Key,
					AutomationId = list_footerItems [i].Value,
					BackgroundColor = Color.White,
					Margin = new Thickness (0, 5),
					VerticalOptions = Device.RuntimePlatform == "iOS" ? LayoutOptions.Start : LayoutOptions.Center
				};
				g_column.RowDefinitions.Add (new RowDefinition () { Height = new GridLength (30, GridUnitType.Absolute) });
				g_column.RowDefinitions.Add (new RowDefinition () { Height = new GridLength (1, GridUnitType.Star) });
				SvgCachedImage img = new SvgCachedImage () {
					VerticalOptions=LayoutOptions.Fill
				};
				Label lbl = new FontLabel () {
					Text = list_footerItems [i].Value,
					TextColor = Color.Black,
					FontFamily = da_datamanager.Options.TextFamilyLight,
					FontSize = 8,
					HorizontalOptions = LayoutOptions.Center
				};
				//Compare to the default focus and set the footer images accordingly
				if (list_footerItems [i].Value == da_datamanager.Options.FooterFocus) {
					// Focus is compared against the display value, not the key. Selected entries
					// get the selected icon and the primary label colour.
					RenderFooterIcons (true, list_footerItems [i].Value, img, da_datamanager.Options);
					lbl.TextColor = da_datamanager.Options.PrimaryAppColour;
				} else {
					RenderFooterIcons (false, list_footerItems [i].Value, img, da_datamanager.Options);
				}
				g_column.Children.Add (img, 0, 0);
				g_column.Children.Add (lbl, 0, 1);

				footerGrid.Children.Add (g_column, i, 0);
				g_column.GestureRecognizers.Add (b_taps);
			}

			// The handler reads the tapped column's label colour to detect the already focused
			// entry and returns early, so tapping the current section does nothing.
			b_taps.Tapped += async (sender, e) => {
				// handle the tap
				Label lbl = (Label)((Grid)sender).Children.FirstOrDefault (f => f is Label);
				if (lbl != null) {
					if (lbl.TextColor == da_datamanager.Options.PrimaryAppColour) {
						return;
					}
				}
				// Only the first tap within 250 ms is handled; the timer at the end clears the
				// flag.
				if (!b_StopSpam) {
					b_StopSpam = true;

					var modalRoot = global::Xamarin.Forms.Application.Current.MainPage;
					// Walks the stack from the top down until the first Menu page. iOS removes
					// pages directly, while other platforms pop them one at a time.
					foreach (var page in modalRoot.Navigation.NavigationStack.Reverse ()) {
						if (page is Bravatec.Xamarin.Forms.Menu.Menu) {

							break;
						} else if (Device.RuntimePlatform == "iOS") {
							modalRoot.Navigation.RemovePage (page);
						} else {
							await global::Xamarin.Forms.Application.Current.MainPage.Navigation.PopAsync ();
						}
					}

					Grid g_Column = (Grid)sender;
					// Stored before navigating, so the next footer built marks this entry as
					// focused.
					da_datamanager.Options.FooterFocus = g_Column.AutomationId;
					//Check the grid class id to determine what has been pressed
					switch (g_Column.ClassId) {
					case "Courses":
						await global::Xamarin.Forms.Application.Current.MainPage.Navigation.PushAsync (new Courses (da_datamanager));
						break;
					case "Bookshelf":
						await global::Xamarin.Forms.Application.Current.MainPage.Navigation.PushAsync (new Bookshelf (da_datamanager, 0));
						break;
					case "Stats":
						await global::Xamarin.Forms.Application.Current.MainPage.Navigation.PushAsync (new Stats (da_datamanager));
						break;
					case "Profile":
						await global::Xamarin.Forms.Application.Current.MainPage.Navigation.PushAsync (new UserProfile (da_datamanager, da_datamanager.MultiUser.MultiUserId));
						break;
					// Home only pops back to the menu and pushes nothing.
					case "Home":
					default:
						break;
					}

					//Stop spammage!
					Device.StartTimer (TimeSpan.FromMilliseconds (250), () => {
						b_StopSpam = false;
						return false;
					});
				}
			};
			// For one fixed MultiUserId the footer frame is returned empty. Otherwise it holds the
			// grid, and on Android it is wrapped in the grey shell frame.
			if (da_datamanager.MultiUser?.MultiUserId != 2090299) {
				f_ActualFooter.Content = footerGrid;
				if (Device.RuntimePlatform == "Android") {
					f_shellContainer.Content = f_ActualFooter;
					return f_shellContainer;
				}
			}
			return f_ActualFooter;
		}
		/// <summary>
		/// Type is lowercased and matched against the five section names; any other text leaves
		/// img.Source as it was. Selected picks the highlighted variant from Options.
		/// </summary>
		static void RenderFooterIcons (bool Selected, string Type, SvgCachedImage img, Options o_options)
		{
			switch (Type.ToLower ()) {
			case "home":
				img.Source = Selected ? o_options.SvgFooterHomeSelectedUrl : o_options.SvgFooterHomeUrl;
				break;
			case "courses":
				img.Source = Selected ? o_options.SvgFooterCoursesSelectedUrl : o_options.SvgFooterCoursesUrl;
				break;
			case "bookshelf":
				img.Source = Selected ? o_options.SvgFooterBookshelfSelectedUrl : o_options.SvgFooterBookshelfUrl;
				break;
			case "stats":
                img.Source = Selected ? o_options.SvgFooterStatsSelectedUrl : o_options.SvgFooterStatsUrl;
				break;
			case "profile":
                img.Source = Selected ? o_options.SvgFooterProfileSelectedUrl : o_options.SvgFooterProfileUrl;
				break;
			default:
				break;
			}
		}

		/// <summary>
		/// Loads per-type data synchronously, then polls every half second until every action type
		/// has been counted before building tiles, because tile progress reads the DataManager
		/// lists those loads fill. Returns at once if the menu has not appeared yet.
		/// </summary>
		void CreateTiles (List<PathwayFolder> l_Folders, List<PathwayGroup> l_Groups)
		{
			if (_currentMenu == null) {
				return;
			}

			GetDataActionTypes (l_ActionTypes);

			Device.StartTimer (TimeSpan.FromSeconds (0.5), () => {
				// Polls every half second until every action type has bumped i_TypesCalled.
				if (i_TypesCalled != l_ActionTypes.Count) {
					return true;
				}
				var list_tiles = new List<MenuTile> ();
				foreach (var pf in l_Folders) {
					//I dont like the logic that goes behind this, but it gets around the 'shared' menu problem
					//If Pathway Groups change order, will cause problems! 
					pg_ClickedGroup = l_Groups.FirstOrDefault (f => f.Id == pf.Pathway_Group_Id);
					if (pg_ClickedGroup != null) {
						// A folder becomes a tile when the brand has no BrandHideNotMembers
						// setting with value "1", or when the user belongs to its group. Folders
						// whose group is missing from l_Groups are skipped.
						if (dm.MultiUser.GenericConfigMultiLevel.Count (c => c.Generic_Configuration_Key_Id == (int)ApplicationKeysV2.BrandHideNotMembers && c.Value == "1") <= 0 ||
						   pg_ClickedGroup.IsUserMember) {
							list_tiles.Add (LayoutTile (this, pf, pg_ClickedGroup != null ? pg_ClickedGroup.IsUserMember : false));
						}
					}
				}

				// PercentageTriggered is only set once some tile with a parent folder has been
				// built. dm.b_ShowProgressPathwayStatus makes this check run once per DataManager,
				// not once per page. The averaged i_FinalPercent is sent with the request.
				if (!dm.b_ShowProgressPathwayStatus && PercentageTriggered) {
					var l_LocalProgression = Task.Run (async () => {
						return await dm.api.CallApiAsync<List<PathwayProgression>>($"/v1/pathway/Progression?ObjectId={gpr_Current.Id}&TableId={(int)ConfigTable.Pathway}&FinalPercentage={i_FinalPercent}");
					}).Result.Item2;

					dm.b_ShowProgressPathwayStatus = true;
					// The last active progression entry supplies the popup title, text and
					// optional icon.
					if (l_LocalProgression.Count (c => c.Active) > 0) {
						var pp = l_LocalProgression.LastOrDefault (l => l.Active);
						if (pp != null) {
							Device.BeginInvokeOnMainThread (() => {
								var iconImage = dm.l_PathwayIcons.FirstOrDefault (f => pp.Icon_Id.HasValue && f.Id == pp.Icon_Id.Value);
								var page = new CustomisedPopUp (dm, pp.Title, pp.Information, iconImage?.CDN_Address);
								// Checks every 0.25 seconds and pushes the popup once more than
								// one page is on the stack. It stops if this page turned out to
								// have no tiles.
								Device.StartTimer (TimeSpan.FromSeconds (0.25), () => {
									if (DontShowProgression)
										return false;
									if (global::Xamarin.Forms.Application.Current.MainPage.Navigation?.NavigationStack?.Count > 1) {
										global::Xamarin.Forms.Application.Current.MainPage.Navigation.PushAsync (page);
										return false;
									}
									return true;
								});
							});
						}
					}
				}
				// Tiles are assigned before the empty check, so an empty list still replaces any
				// previous tiles.
				this.Tiles = list_tiles;
				// With no tiles, the header grows to 300 and gains a message row showing the
				// support number, and the welcome video button is disabled.
				if (list_tiles.Count == 0) {
					DontShowProgression = true;
                    HeaderRow = new RowDefinition() {
                        Height = 300
                    };
                    g_BackNav.RowDefinitions.Add(new RowDefinition() {
                        Height = new GridLength(2, GridUnitType.Star)
                    });
                    g_BackNav.Children.Add(new Label() {
                        Text = "No groups have been assigned to you. Please contact your manager/support if you feel this is incorrect. Tel: " + dm.Options.LandingPageSupportNumber,
                        Margin = new Thickness(20, 0, 20, 0),
                        FontSize = 16,
                        TextColor = dm.Options.PathwayBackNavColour,
                        HorizontalOptions = LayoutOptions.Center,
                        VerticalOptions = LayoutOptions.Center,
                        FontFamily = dm.Options.TextFamily
                    }, 0, 2);
					btn_WelcomeVideo.IsEnabled = false;
				}
				//Prilevio - Outro Video Shenanigans
				if ((dm.MultiUser.MultiId == 692) && !b_PrilevioOutroVideoHidden && list_tiles.Count > 0) {
					List<GetMultiUserResourcesViewedResult> r_ViewedResources = Task.Run (async () => {
						return await dm.api.CallApiAsync<List<GetMultiUserResourcesViewedResult>> ("/v1/bookshelf/MultiUserResourcesViewed");
					}).Result.Item2;
					int i_ResourceId = 207389;
					// A failed call leaves the previous viewed list in place.
					if (r_ViewedResources != null) {
						dm.l_ResourceIdsViewed = r_ViewedResources;
					}
					//Check if the resource has been viewed or not
					if (dm.l_ResourceIdsViewed.Count (c => c.ResourceId == i_ResourceId) == 0) {
						//Get resource url
						var list = Task.Run (async () => {
							return await dm.api.CallApiAsync<Resources> ($"/v1/bookshelf/ResourceId?Id={i_ResourceId}&GetAzureUrl=true");
						}).Result.Item2;
						if (list != null) {
							OpenBookshelfItem (i_ResourceId, list.AzureUrl, list.Description);
						} else {
							global::Xamarin.Forms.Application.Current.MainPage.DisplayAlert ("Error", "Unable to retrieve resource", "OK");
						}
					}
				}

				//Reset the entire page
				_currentMenu.MenuData = this;
				// The menu is pointed at this instance and rebuilt, because the constructor
				// deferred the layout.
				Bravatec.Xamarin.Forms.Menu.MenuContainerPage.SetupPage (_currentMenu, dm.Options, this, dm);
				_currentMenu.CreateMenuLayout ();

				// Returning false ends the polling timer after a single build.
				return false;
			});
		}

		/// <summary>
		/// Gets the data action types.
		/// </summary>
		/// <param name="l_ActionTypes">L action types.</param>
		void GetDataActionTypes (List<string> l_ActionTypes)
		{
			// Each action type blocks on its API call and increments i_TypesCalled once whatever
			// the result, so after the loop the counter equals the list length that CreateTiles
			// waits for. An exception from a call ends the loop early and reaches the appear
			// handler's catch.
			foreach (var action in l_ActionTypes) {
				switch (action) {
					#region Resource
				case "Resource":
				case "Resource Category":
				case "Resource Non Mandatory":
					var result = Task.Run (async () => {
						return await dm.api.CallApiAsync<List<GetMultiUserResourcesViewedResult>> ("/v1/bookshelf/MultiUserResourcesViewed");
					}).Result;
					var success = result.Item1;
					var list = result.Item2;
					if (success) {
						dm.l_ResourceIdsViewed = list;
					}
					i_TypesCalled++;
					continue;
					#endregion
					#region Event
				case "Elearning":
				case "Custom Elearning":
					// Courses are fetched only when the product list is missing, or when it is
					// empty and no fetch is marked as in progress; otherwise the cached list is
					// reused.
					if (dm.l_PathwayValidProducts == null || (dm.l_PathwayValidProducts.Count == 0 && !b_GettingProds)) {
						b_GettingProds = true;
						if (dm.l_PathwayValidProducts == null) {
							dm.l_PathwayValidProducts = new List<ValidProduct> ();
						}
						var coursesResult = Task.Run (async () => {
							return await dm.api.CallApiAsync<ParentMultiUsersCourses> ("/v1/courses/CoursesAndCustomCourseAssigned");
						}).Result;
						var coursesSuccess = coursesResult.Item1;
						var product_and_custom = coursesResult.Item2;
						if (coursesSuccess) {
							//GOTCHA!!!
							//Whilst retrieving courses from the server, it was observed that duplicates were present. 
							//Have no idea why, but we will stop that abuse right now
							foreach (var vp in product_and_custom.l_Products) {
								// A product is added once per ProductId, with its percentage
								// rounded to a whole number, so 66.6 becomes 67. Custom courses
								// below are added the same way, keyed on CustomCourseId with
								// ProductId 0, and a missing percentage counts as 0.
								if (dm.l_PathwayValidProducts.Count (c => c.ProductId == vp.ProductId) == 0) {
									dm.l_PathwayValidProducts.Add (new ValidProduct () {
										ProductId = vp.ProductId,
										CustomCourseId = 0,
										CurrentStatus = vp.CurrentStatus,
										PercentageComplete = int.Parse (Math.Round (vp.PercentageComplete, 0).ToString ())
									});
								}
							}
							b_GettingProds = false;

							foreach (var vp in product_and_custom.l_CustomCourses) {
								if (dm.l_PathwayValidProducts.Count (c => c.CustomCourseId == vp.CustomCoursesId) == 0) {
									dm.l_PathwayValidProducts.Add (new ValidProduct () {
										ProductId = 0,
										CustomCourseId = vp.CustomCoursesId,
										CurrentStatus = vp.CurrentStatus,
										PercentageComplete = int.Parse (Math.Round (vp.PercentageComplete.HasValue ? vp.PercentageComplete.Value : 0, 0).ToString ())
									});
								}
							}
						} else {
							b_GettingProds = false;
						}
						i_TypesCalled++;
					} else {
						i_TypesCalled++;
						b_GettingProds = false;
					}
					continue;
				#endregion
					#region Event
				// The counter advances whether or not the event calls succeed, so the tile
				// timer in CreateTiles can finish.
				case "Event":
					// Passed events are only requested when the config call succeeds.
					var eventConfigResult = Task.Run (async () => {
						return await dm.api.CallApiAsync<List<EventConfig>> ("/v1/events/Config");
					}).Result;
					var eventConfigSuccess = eventConfigResult.Item1;
					var eventConfigs = eventConfigResult.Item2;
					if (eventConfigSuccess) {
						l_CurrentEventConfig = eventConfigs;
						var passedEventsResult = Task.Run (async () => {
							return await dm.api.CallApiAsync<List<CreateEventCoursesNamesResult>> ("/v1/events/EventsPassed");
						}).Result;
						var passedEventsSuccess = passedEventsResult.Item1;
						var passedEvents = passedEventsResult.Item2;
						if (passedEventsSuccess) {
							dm.l_EventCourseNamesPassed = passedEvents;
						}
					}
					i_TypesCalled++;
					continue;
				#endregion
					#region Authorisation
				case "Authorisations":
					// Assignments are cached on the DataManager and fetched only when the cache is
					// empty.
					if (dm.l_UserAssigns == null || dm.l_UserAssigns.Count == 0) {
						GroupsAuthsAndAssigns data = Task.Run (async () => {
							return await dm.api.CallApiAsync<GroupsAuthsAndAssigns> ("/v1/authorisations/GroupsAuthsAndAssigns");
						}).Result.Item2;
						if (data != null) {
							dm.l_UserAssigns = data.l_AuthAssigns;
						}
					}
					i_TypesCalled++;
					continue;
					#endregion
					#region Appraisals
				case "Appraisals":
					var appraisalsResult = Task.Run (async () => {
						return await dm.api.CallApiAsync<AppraisalAssignData> ("/v1/appraisals/assign");
					}).Result;
					var appraisalsSuccess = appraisalsResult.Item1;
					var appraisalAssignData = appraisalsResult.Item2;
					if (appraisalsSuccess) {
						// A successful call that returns no data sets the cached assigns to null.
						dm.l_UserAppraisalAssigns = appraisalAssignData == null ? null : appraisalAssignData.l_Assigns;
					}
					i_TypesCalled++;
					continue;
				#endregion
				// These types need no data load but must still be counted so the tile timer can
				// finish.
				case "AuthorisationGroups":
					i_TypesCalled++;
					continue;
				case "Label":
					i_TypesCalled++;
					continue;
				case "Generic Survey":
					var surveysResult = Task.Run (async () => {
						return await dm.api.CallApiAsync<List<Generic_Survey>> ("/v1/survey/LatestStatusSurveys");
					}).Result;
					var surveysSuccess = surveysResult.Item1;
					var surveys = surveysResult.Item2;
					if (surveysSuccess) {
						//Check each survey and bring back the current status of that survey
						dm.l_CurrentSurveys = surveys;
					}
					i_TypesCalled++;
					continue;
				case "Navigate":
				case "Navigate New Window":
				case "NavigateNewWindowWithSSO":
					i_TypesCalled++;
					continue;
				default:
					i_TypesCalled++;
					continue;
				}
			}
		}

		/// <summary>
		/// Counts action types handled by GetDataActionTypes; the appear handler resets it to 0.
		/// </summary>
		int i_TypesCalled;
		/// <summary>
		/// Number of tiles that have added a percentage to the running average.
		/// </summary>
		int i_LocalGroupCount;
		int i_AddEachPercentage;
		double i_FinalPercent;
		bool PercentageTriggered;
		/// <summary>
		/// Marks a product fetch in progress; it is cleared after the fetch whatever the outcome.
		/// </summary>
		bool b_GettingProds;

		/// <summary>
		/// Wraps one folder as a clickable MenuTile keyed by its description. Click handling comes
		/// from GenerateButtonClicks and content from CreateTileContent.
		/// </summary>
		public MenuTile LayoutTile (PathwayGenericFolder layout, PathwayFolder tileName, bool IsMember)
		{
			Color color = Color.White;
			MenuTile tile = new MenuTile () {
				IsButton = true,
				Token = tileName.Description,
				ButtonClickEvents = GenerateButtonClicks (tileName, layout),
				CanScroll = false,
				IsVisible = true,

			};
			tile.Content = CreateTileContent (tile, tileName, color, tileName.Description, IsMember, dm.Options);
			return tile;
		}

		/// <summary>
		/// Makes sure the pathway items and categories for the current pathway are cached on the
		/// DataManager, fetching whichever is empty, then hands over to GetActionsAndNavigate. Any
		/// failed call re-enables the page that the click handler disabled, so the user is not left
		/// on a dimmed page.
		/// </summary>
		async void GetPathwayItems (PathwayFolder tileName)
		{
			if (dm.l_PathwayItems.Count == 0) {
				var result = await dm.api.CallApiAsync<List<PathwayItem>> ($"/v1/pathway/Items?pathwayId={gpr_Current.Id}");

				var success = result.Item1;
				var items_list = result.Item2;
				//If we didn't hit the catch error handler and success = true, continue
				if (success) {
					//Clear the list and set it equal to the newly updated list
					dm.l_PathwayItems.Clear ();
					// The list is replaced wholesale, so alternative actions are filled in right
					// after on the new objects.
					dm.l_PathwayItems = items_list;
					AddAlterntivateActions ();
					var categoriesResult = await dm.api.CallApiAsync<List<PathwayCategory>> ($"/v1/pathway/Categories?pathwayId={gpr_Current.Id}");
					var categoriesSuccess = categoriesResult.Item1;
					var categories = categoriesResult.Item2;
					if (categoriesSuccess) {
						dm.l_PathwayCategories = categories;
						GetActionsAndNavigate (tileName);
					} else {
						EnableCurrentPage ();
					}
				} else {
					EnableCurrentPage ();
				}
			} else {
				// Alternative actions are set again on the cached items before they are used.
				AddAlterntivateActions ();
				//If categories list = 0, get categories in a separate call
				if (dm.l_PathwayCategories.Count == 0) {
					var result = await dm.api.CallApiAsync<List<PathwayCategory>> ($"/v1/pathway/Categories?pathwayId={gpr_Current.Id}");
					var success = result.Item1;
					var items_list = result.Item2;
					if (success) {
						dm.l_PathwayCategories = items_list;
						GetActionsAndNavigate (tileName);
					} else {
						EnableCurrentPage ();
					}
				} else {
					GetActionsAndNavigate (tileName);
				}
			}
		}

		/// <summary>
		/// Undoes, on the main thread, the disabling done when a tile is clicked.
		/// </summary>
		private void EnableCurrentPage ()
		{
			Device.BeginInvokeOnMainThread (() => {
				CurrentPage.IsEnabled = true;
				CurrentPage.Opacity = 1;
			});
		}

		/// <summary>
		/// Returns one handler per tile. The page's IsEnabled state acts as a guard: a click while
		/// an earlier one is still loading is ignored, because loading disables the page.
		/// </summary>
		public List<EventHandler> GenerateButtonClicks (PathwayFolder tileName, PathwayGenericFolder layout)
		{
			var list = new List<EventHandler> ();
			list.Add (
				(object sender, EventArgs e) => {
					Device.BeginInvokeOnMainThread (() => {
						if (CurrentPage.IsEnabled) {
							var l_DependentOnFolders = l_Dependencies.Where (w => w.Object_Id == tileName.Id).ToList ();

							// The dependency walk runs when any PathwayFolder dependency was
							// returned for this page, even if this folder has none. With an empty
							// list, LoopThroughDependencies goes straight to loading.
							if (l_Dependencies.Count (c => c.Dependency_Generic_Configuration_Table_Id == (int)ConfigTable.PathwayFolder) > 0) {
								LoopThroughDependencies (l_DependentOnFolders, tileName);
							} else {
								pg_ClickedGroup = l_Groups.FirstOrDefault (f => f.Id == tileName.Pathway_Group_Id);
								dm.RecordActivity ((int)ConfigTable.Menu_Button, "Menu Button - " + tileName.Description);
								CurrentPage.IsEnabled = false;
								CurrentPage.Opacity = 0.7;
								GetPathwayItems (tileName);
							}
						}
					});
				});
			return list;
		}
		/// <summary>
		/// Checks the first dependency, drops it when its folder is complete, and recurses on the
		/// rest. Once the list is empty it records the click, dims the page and loads items. An
		/// incomplete dependency whose folder is in dm.l_PathwayFolders shows a Locked alert naming
		/// that folder; one not found there ends with no alert and no navigation.
		/// </summary>
		void LoopThroughDependencies (List<Generic_Dependency> l_DependentOnFolders, PathwayFolder tileName)
		{
			if (l_DependentOnFolders.Count > 0) {
				var result = CalculateDependencyFolders (l_DependentOnFolders [0].Dependency_Value, tileName.Pathway_Group_Id);
				if (!result) {
					var folder = dm.l_PathwayFolders.FirstOrDefault (f => f.Id == l_DependentOnFolders [0].Dependency_Value);
					if (folder != null) {
						global::Xamarin.Forms.Application.Current.MainPage.DisplayAlert ("Locked", "This item is dependent on you completing the " + folder.Description + " item", "OK");
						return;
					}
				} else {
					l_DependentOnFolders.RemoveAt (0);
					LoopThroughDependencies (l_DependentOnFolders, tileName);
				}
			} else {
				pg_ClickedGroup = l_Groups.FirstOrDefault (f => f.Id == tileName.Pathway_Group_Id);
				dm.RecordActivity ((int)ConfigTable.Menu_Button, "Menu Button - " + tileName.Description);
				CurrentPage.IsEnabled = false;
				CurrentPage.Opacity = 0.7;
				GetPathwayItems (tileName);
			}
		}



		/// <summary>
		/// Loads data for each distinct action type of the cached items, then navigates. A folder
		/// with child folders, ignoring those described ".", opens a new PathwayGenericFolder for
		/// them; a leaf folder opens a category menu for its categorised items, or a carousel when
		/// it has none.
		/// </summary>
		async void GetActionsAndNavigate (PathwayFolder tileName)
		{
			l_ActionTypes = dm.l_PathwayItems.GroupBy (g => g.Action).Select (s => s.First ().Action).ToList ();
			int i_ChildCount = dm.l_PathwayFolders.Count (c => c.Parent_Id == tileName.Id && c.Description != ".");
			if (i_ChildCount == 0) {
				// Only items with a category count, so Category_Id.Value below always has a value.
				var l_PathwayItems = dm.l_PathwayItems.Where (w => w.Parent_Id == tileName.Id && w.Category_Id.HasValue).ToList ();
				bool success;
				var b_GettingProds = false;
				var list = new List<GetMultiUserResourcesViewedResult> ();
				// Local counter, separate from the field. Every call below is awaited, so the loop
				// has finished before the timer starts.
				int i_TypesCalled = 0;
				// The cases mirror GetDataActionTypes but await their calls, except Generic
				// Survey, which blocks on Task.Run.
				foreach (var action in l_ActionTypes) {
					switch (action) {
						#region Resource
					case "Resource":
					case "Resource Category":
					case "Resource Non Mandatory":
						var result = await dm.api.CallApiAsync<List<GetMultiUserResourcesViewedResult>> ("/v1/bookshelf/MultiUserResourcesViewed");
						success = result.Item1;
						list = result.Item2;
						//If return list is fine, continue to build the tiles
						if (success) {
							dm.l_ResourceIdsViewed = list;
						}
						i_TypesCalled++;
						continue;
						#endregion
						#region Event
					case "Elearning":
					case "Custom Elearning":
						if (dm.l_PathwayValidProducts == null || (dm.l_PathwayValidProducts.Count == 0 && !b_GettingProds)) {
							b_GettingProds = true;
							if (dm.l_PathwayValidProducts == null) {
								dm.l_PathwayValidProducts = new List<ValidProduct> ();
							}
							var coursesResult = await dm.api.CallApiAsync<ParentMultiUsersCourses> ("/v1/courses/CoursesAndCustomCourseAssigned");
							success = coursesResult.Item1;
							var product_and_custom = coursesResult.Item2;
							if (success) {
								b_GettingProds = false;
								foreach (var vp in product_and_custom.l_Products) {
									if (dm.l_PathwayValidProducts.Count (c => c.ProductId == vp.ProductId) == 0) {
										dm.l_PathwayValidProducts.Add (new ValidProduct () {
											ProductId = vp.ProductId,
											CustomCourseId = 0,
											CurrentStatus = vp.CurrentStatus,
											PercentageComplete = int.Parse (Math.Round (vp.PercentageComplete, 0).ToString ())
										});
									}
								}

								foreach (var vp in product_and_custom.l_CustomCourses) {
									if (dm.l_PathwayValidProducts.Count (c => c.CustomCourseId == vp.CustomCoursesId) == 0) {
										dm.l_PathwayValidProducts.Add (new ValidProduct () {
											ProductId = 0,
											CustomCourseId = vp.CustomCoursesId,
											CurrentStatus = vp.CurrentStatus,
											PercentageComplete = int.Parse (Math.Round (vp.PercentageComplete.HasValue ? vp.PercentageComplete.Value : 0, 0).ToString ())
										});
									}
								}
							}
							i_TypesCalled++;
						} else {
							i_TypesCalled++;
						}
						continue;
						#endregion
						#region Event
					case "Event":
						var eventConfigResult = await dm.api.CallApiAsync<List<EventConfig>> ("/v1/events/Config");
						success = eventConfigResult.Item1;
						var eventConfigs = eventConfigResult.Item2;
						if (success) {
							l_CurrentEventConfig = eventConfigs;
							var passedEventsResult = await dm.api.CallApiAsync<List<CreateEventCoursesNamesResult>> ("/v1/events/EventsPassed");
							success = passedEventsResult.Item1;
							var passedEvents = passedEventsResult.Item2;
							if (success) {
								dm.l_EventCourseNamesPassed = passedEvents;
							}
						}
						i_TypesCalled++;
						continue;
					#endregion
						#region Authorisation
					case "Authorisations":
						if (dm.l_UserAssigns == null || dm.l_UserAssigns.Count == 0) {
							var authorisationsResult = await dm.api.CallApiAsync<GroupsAuthsAndAssigns> ("/v1/authorisations/GroupsAuthsAndAssigns");
							GroupsAuthsAndAssigns data = authorisationsResult.Item2;
							// Only a successful call replaces the cached assigns.
							if (authorisationsResult.Item1) {
								dm.l_UserAssigns = data.l_AuthAssigns;
							}
						}
						i_TypesCalled++;
						continue;
					#endregion
						#region Appraisals
					case "Appraisals":
						var appraisalsResult = await dm.api.CallApiAsync<AppraisalAssignData> ("/v1/appraisals/assign");
						success = appraisalsResult.Item1;
						var appraisalAssignData = appraisalsResult.Item2;
						if (success) {
							dm.l_UserAppraisalAssigns = appraisalAssignData == null ? null : appraisalAssignData.l_Assigns;
						}
						i_TypesCalled++;
						continue;
					#endregion
					case "AuthorisationGroups":
						//get authorisation groups
						i_TypesCalled++;
						continue;
					case "Label":
						i_TypesCalled++;
						continue;
					case "Navigate":
					case "Navigate New Window":
					case "NavigateNewWindowWithSSO":
						i_TypesCalled++;
						continue;
					case "Generic Survey":
						var surveysResult = Task.Run (async () => {
							return await dm.api.CallApiAsync<List<Generic_Survey>> ("/v1/survey/LatestStatusSurveys");
						}).Result;
						var surveysSuccess = surveysResult.Item1;
						var surveys = surveysResult.Item2;
						if (surveysSuccess) {
							//Check each survey and bring back the current status of that survey
							dm.l_CurrentSurveys = surveys;
						}
						i_TypesCalled++;
						continue;
					default:
						i_TypesCalled++;
						continue;
					}
				}

				//If there are any categories to display
				Device.StartTimer (TimeSpan.FromSeconds (0.5), () => {
					// Once the counter covers every action type, the page is re-enabled and the
					// next page pushed; the timer then stops.
					if (i_TypesCalled >= l_ActionTypes.Count) {
						//Re-enable the current page
						CurrentPage.IsEnabled = true;
						CurrentPage.Opacity = 1;
						if (l_PathwayItems.Count > 0) {
							// Takes the distinct category ids of the folder's items; for example,
							// items in categories 3, 3 and 7 give 3 and 7. Only those categories
							// go to the category menu, together with the clicked group.
							List<int> l_PCIds = l_PathwayItems.GroupBy (g => g.Category_Id).Select (s => s.First ().Category_Id.Value).ToList ();
							var list_Categories = dm.l_PathwayCategories.Where (w => l_PCIds.Contains (w.Id)).ToList ();
							global::Xamarin.Forms.Application.Current.MainPage.Navigation.PushAsync (new Bravatec.Xamarin.Forms.Menu.Menu (new PathwayCategoryMenu (dm, list_Categories, tileName, pg_ClickedGroup), dm));
						} else {
							Page page = null;
							page = new PathwayCarousel (dm, tileName, pg_ClickedGroup, -1, false, "");
							global::Xamarin.Forms.Application.Current.MainPage.Navigation.PushAsync (page);
						}
						return false;
					} else
						return true;
				});
			} else {
				// Child folders open as a new instance limited to the clicked group and carrying
				// the action types just computed. The new instance fetches its own dependencies
				// when it appears.
				Device.BeginInvokeOnMainThread (() => {
					//Re-enable the current page
					CurrentPage.IsEnabled = true;
					CurrentPage.Opacity = 1;
					var child_folders = dm.l_PathwayFolders.Where (w => w.Parent_Id == tileName.Id && w.Description != ".").ToList ();
					//Navigate to the menu
					global::Xamarin.Forms.Application.Current.MainPage.Navigation.PushAsync (
						new Bravatec.Xamarin.Forms.Menu.Menu (
							new PathwayGenericFolder (dm, gpr_Current, child_folders, new List<PathwayGroup> () { pg_ClickedGroup }, l_ActionTypes),
							dm
						)
					);
					dm.RecordActivity (EventHub.ButtonClickId, "Menu Button - Pathway Folder");
				});
			}
		}

		/// <summary>
		/// Builds a tile's visual: a background image, or a disabled transparent button, across the
		/// first two rows, then the folder icon, the title and a corner image. Only folders with a
		/// Parent_Id get a progress bar. Progress counts the items directly in the folder for the
		/// tile's group or, when there are none, the items one level down in its child folders.
		/// </summary>
		public Frame CreateTileContent (MenuTile tile, PathwayFolder tileName, Color color, string id, bool IsMember, Options options)
		{
			//Outer tile grid
			Grid g_Tile = new Grid () {
				Margin = new Thickness (0),
				BackgroundColor = options.MainPathwayBGColor,
				RowSpacing = 2
			};
			g_Tile.RowDefinitions.Add (new RowDefinition () {
				Height = new GridLength (6, GridUnitType.Star)
			});
			//Actual tile
			g_Tile.RowDefinitions.Add (new RowDefinition () {
				Height = new GridLength (3, GridUnitType.Star)
			});
			//Percentage graph bar
			if (tileName.Parent_Id.HasValue) g_Tile.RowDefinitions.Add (new RowDefinition () {
				Height = new GridLength (AddPercentage ? 20 : 8, GridUnitType.Absolute)
			});
			g_Tile.ColumnDefinitions.Add (new ColumnDefinition () {
				Width = new GridLength (1, GridUnitType.Star)
			});
			PathwayIcon pis = null;
			if (options.PathwayFolderIconBackground != null) {
				g_Tile.Children.Add (new CachedImage () {
					Source = options.PathwayFolderIconBackground,
					HeightRequest = options.PathwayGroupTemplateHeight,
					WidthRequest = options.PathwayGroupTemplateHeight,
					HorizontalOptions = LayoutOptions.Center,
					VerticalOptions = LayoutOptions.Center,
					Aspect = Aspect.Fill,
				}
						  , 0, 1, 0, 2);
			} else {
				g_Tile.Children.Add (new global::Xamarin.Forms.Button () {
					BackgroundColor = Color.Transparent,
					ClassId = "colorView",
					CornerRadius = 0,
					IsEnabled = false,
					FontFamily = options.TextFamily,
					HorizontalOptions = LayoutOptions.CenterAndExpand,
					VerticalOptions = LayoutOptions.CenterAndExpand
				}, 0, 1, 0, 2);
			}

			// Without a brand-wide tile icon, the tile uses the folder's own icon, looked up
			// through dm.l_PathwayFolders and dm.l_PathwayIcons; if none is found the source is
			// null.
			if (options.PathwayGroupTileIcon == null) {
				var pf = dm.l_PathwayFolders.FirstOrDefault (f => f.Id == tileName.Id);
				pis = dm.l_PathwayIcons.FirstOrDefault (f => f.Id == pf?.Icon_Id);
			}

			g_Tile.Children.Add (new CachedImage () {
				Source = options.PathwayGroupTileIcon != null ? options.PathwayGroupTileIcon : pis != null ? pis.CDN_Address : null,
				HeightRequest = options.PathwayGroupTemplateHeight,
				WidthRequest = options.PathwayGroupTemplateHeight,
				HorizontalOptions = LayoutOptions.Center,
				VerticalOptions = LayoutOptions.Center,
			});

			// Tiles for groups the user doesn't belong to are drawn at half opacity.
			if (!IsMember) {
				g_Tile.Opacity = 0.5;
			}

			// BrandingName is removed from the title before it is uppercased.
			g_Tile.Children.Add (new Label () {
				Text = tileName.Description.Replace (options.BrandingName, "").ToUpper (),
				Margin = new Thickness (2, 5, 2, 0),
				ClassId = id,
				HorizontalTextAlignment = TextAlignment.Center,
				VerticalTextAlignment = TextAlignment.Center,
				VerticalOptions = LayoutOptions.Center,
				HorizontalOptions = LayoutOptions.Center,
				TextColor = options.DarkText,
				FontSize = options.PrimaryTextSize,
				FontFamily = options.TextFamily,
                LineBreakMode = LineBreakMode.WordWrap
			}, 0, 1);

			// Placeholder in the top right corner; it receives the completion image when the
			// folder's progress is full.
			CachedImage img_blank = new CachedImage () {
				Source = "",
				HeightRequest = 25,
				WidthRequest = 25,
				HorizontalOptions = LayoutOptions.End,
				VerticalOptions = LayoutOptions.Start,
				Margin = new Thickness (0, 8, 8, 0),
				Aspect = Aspect.AspectFit
			};

			g_Tile.Children.Add (img_blank);

			if (!IsMember) {
				g_Tile.Opacity = 0.5;
			}

			if (tileName.Parent_Id.HasValue) {
				List<PathwayItem> l_PathwayItems = dm.l_PathwayItems.Where (w => w.Parent_Id == tileName.Id && w.Pathway_Group_Id == tileName?.Pathway_Group_Id).ToList ();
				int i_ItemCount = l_PathwayItems.Count;
				// An empty folder falls back to the items one level down.
				if (i_ItemCount == 0) {
					foreach (var pf in dm.l_PathwayFolders.Where (w => w.Parent_Id == tileName.Id && w.Pathway_Group_Id == tileName?.Pathway_Group_Id).ToList ()) {
						l_PathwayItems.AddRange (dm.l_PathwayItems.Where (w => w.Parent_Id == pf.Id && w.Pathway_Group_Id == tileName?.Pathway_Group_Id).ToList ());
					}
					i_ItemCount = l_PathwayItems.Count;
				}
				// The first pass shrinks the denominator. Elearning items with no matching valid
				// product, and Event items with no config for the user's site, position and
				// division, are not counted; 0 in a config field matches any value. Label and the
				// two optional resource types are never counted.
				foreach (var items in l_PathwayItems) {
					switch (items.Action) {
					case "Elearning":
					case "Custom Elearning":
						if (dm.l_PathwayValidProducts.Count (c => ((c.CustomCourseId == 0 && c.ProductId.ToString () == items.Action_Data.ToString ()) || (c.ProductId == 0 && c.CustomCourseId.ToString () == items.Action_Data))) == 0) {
							i_ItemCount--;
						}
						break;
					case "Event":
						if (l_CurrentEventConfig.Count (c => (c.EventCourseNameId.ToString () == items.Action_Data.ToString () && (c.SiteId == 0 || (dm.MultiUser.SiteId.HasValue && c.SiteId == dm.MultiUser.SiteId.Value)) && (c.PositionId == 0 || (dm.MultiUser.PositionId.HasValue && c.PositionId == dm.MultiUser.PositionId.Value)) && (c.DivisionId == 0 || (dm.MultiUser.DivisionId.HasValue && c.DivisionId == dm.MultiUser.DivisionId.Value)))) == 0) {
							i_ItemCount--;
						}
						break;
					case "Label":
					case "Resource Non Mandatory":
					case "Resource Category":
						i_ItemCount--;
						break;
					}
				}
				//i_ItemCount is the count of all available items
				//i_AssignedCountCount is the count of what the user has done
				double i_AssignedCount = 0;

				// The second pass counts completed items: viewed resources, products with status
				// Complete or custom courses with Pass, authorisations both self-authorised and
				// authorised, groups with no unfinished authorisation, passed events, complete
				// appraisals, and surveys that are Complete or Submitted.
				foreach (var items in l_PathwayItems) {
					switch (items.Action) {
					case "Resource":
						if (dm.l_ResourceIdsViewed.FirstOrDefault (f => f.ResourceId.ToString () == items.Action_Data) != null) {
							i_AssignedCount++;
						}

						break;
					case "Elearning":
					case "Custom Elearning":
						var valid = dm.l_PathwayValidProducts.FirstOrDefault (f => items.Action == "Custom Elearning" ? (f.ProductId == 0 && f.CustomCourseId.ToString () == items.Action_Data) : (f.CustomCourseId == 0 && f.ProductId.ToString () == items.Action_Data));
						if (valid != null) {
							if (valid.CustomCourseId == 0 && valid.CurrentStatus == "Complete") {
								i_AssignedCount++;
							} else if (valid.CustomCourseId > 0 && valid.CurrentStatus == "Pass") {
								i_AssignedCount++;
							}
						}
						break;
					case "Authorisations":
						if (dm.l_UserAssigns.FirstOrDefault (f => (f.AuthorisationId.ToString () == items.Action_Data && f.SelfAuthDate.HasValue && f.AuthorisedDate.HasValue)) != null) {
							i_AssignedCount++;
						}
						break;
					case "AuthorisationGroups":
						//Show CountOf(AuthsInGroup.SelfAuthDate && AuthsInGroup.Authorised == Authorisation group)
						if (dm.l_UserAssigns.Where (f => f.AuthorisationGroupID.ToString () == items.Action_Data).ToList ().Count (c => !c.SelfAuthDate.HasValue || !c.AuthorisedDate.HasValue) == 0) {
							i_AssignedCount++;
						}
						break;
					case "Event":
						if (dm.l_EventCourseNamesPassed.FirstOrDefault (f => f.EventCourseNamesId.ToString () == items.Action_Data) != null) {
							i_AssignedCount++;
						}
						break;
					case "Appraisals":
						var userAppraisalAssigns = dm.l_UserAppraisalAssigns.FirstOrDefault (f => f.AppraisalId.ToString () == items.Action_Data);
						if (userAppraisalAssigns != null && userAppraisalAssigns.AppraisalStatus == "Complete") {
							i_AssignedCount++;
						}
						break;
					case "Generic Survey":
						var userSurveys = dm.l_CurrentSurveys.FirstOrDefault (f => f.SurveyId.ToString () == items.Action_Data);
						if (userSurveys != null && (new string [] { "Complete", "Submitted" }.Contains (userSurveys.Status))) {
							i_AssignedCount++;
						}
						break;
					}
				}

				//Convert the two to a percentage
				double d_PercentageComplete = 0;
				// For example, 4 items where one is a Label and two of the other three are done
				// give 2 / 3, about 66.7 percent. With no countable items the percentage stays 0.
				if (i_ItemCount > 0) {
					d_PercentageComplete = i_AssignedCount / i_ItemCount;
					//If percent greater than 0, convert from fraction to percentage
					if (d_PercentageComplete > 0) {
						d_PercentageComplete = d_PercentageComplete * 100;
					}
					// Any tile short of 100 percent blocks the fixed resource step in CreateTiles.
					if (d_PercentageComplete != 100) {
						b_PrilevioOutroVideoHidden = true;
					}
				}

				// Each tile with a progress bar feeds the running pathway average.
				i_LocalGroupCount++;
				WorkOutTotalPathwayPercentage (d_PercentageComplete);

				Grid g_Percentages = new Grid () {
					Padding = 0,
					RowSpacing = 0,
					ColumnSpacing = 0,
					Margin = new Thickness (0),
					HorizontalOptions = LayoutOptions.FillAndExpand,
					HeightRequest = 10
				};
				Grid g_PercentCalc = new Grid () {
					Padding = 0,
					RowSpacing = 0,
					ColumnSpacing = 0,
					BackgroundColor = options.LightGrey
				};
				g_PercentCalc.ColumnDefinitions.Add (new ColumnDefinition ());
				g_PercentCalc.ColumnDefinitions.Add (new ColumnDefinition ());
				// Full bars get a distinct colour only when AddPercentage is set.
				g_PercentCalc.Children.Add (new BoxView () { BackgroundColor = AddPercentage && d_PercentageComplete == 100 ? Color.FromHex("52EAC1") : options.Primary });
				g_PercentCalc.Children.Add (new BoxView () { BackgroundColor = options.LightGrey }, 1, 0);
				g_Percentages.Children.Add (g_PercentCalc);
				g_Tile.Children.Add (g_Percentages, 0, 2);
				// The bar is two star columns, done against remaining. With 2 of 3 done the widths
				// are 2* and 1*, so two thirds is filled; no progress gives a zero-width done
				// column.
				if (i_AssignedCount == 0 || i_ItemCount == 0) {
					g_PercentCalc.ColumnDefinitions [0].Width = new GridLength (0, GridUnitType.Absolute);
					g_PercentCalc.ColumnDefinitions [1].Width = new GridLength (100, GridUnitType.Star);
				} else {
					g_PercentCalc.ColumnDefinitions [0].Width = new GridLength (i_AssignedCount, GridUnitType.Star);
					// When the assigned count reaches the item count, the bar fills and the
					// completion image shows; one branding name uses a fixed image instead.
					if (i_AssignedCount >= i_ItemCount) {
						g_PercentCalc.ColumnDefinitions [1].Width = new GridLength (0, GridUnitType.Absolute);
						img_blank.Source = dm.Options.PathwayCompleteImage;
						if (new [] { "Calsavex" }.Contains (dm.Options.BrandingName)) {
							img_blank.Source = "https://cdn.learning-portal.example/apps/shell/tick.png";
						}
					} else {
						g_PercentCalc.ColumnDefinitions [1].Width = new GridLength (i_ItemCount - i_AssignedCount, GridUnitType.Star);
					}
				}

				// The label shows the rounded percentage in the same row as the bar, for example
				// 66.7 as "67 %".
				if (AddPercentage) {
					Grid g_PercentageText = new Grid { Margin = 0, Padding = 0 };
					g_PercentageText.Children.Add (new Label () {
						Margin = new Thickness (0),
						//Used the class id as the key of the tile.
						//If we want this to navigate to a category, change this
						Text = Math.Round (d_PercentageComplete, 0).ToString () + " %",
						ClassId = id,
						HorizontalTextAlignment = TextAlignment.Center,
						VerticalTextAlignment = TextAlignment.Center,
						VerticalOptions = LayoutOptions.Center,
						HorizontalOptions = LayoutOptions.Center,
						TextColor = options.DarkText,
						FontSize = options.PrimaryTextSize + 1,
						FontFamily = options.TextFamily,
					});

					g_Tile.Children.Add (g_PercentageText, 0, 2);
				}
			}

			Frame f_Container = new Frame () {
				Margin = 6,
				BackgroundColor = Color.FromHex ("FAFAFA"),
				Padding = new Thickness (0),
				HasShadow = dm.Options.PathwayGroupMenuTileShadow,
				Content = g_Tile
			};
			return f_Container;
		}

		/// <summary>
		/// Keeps a running average of tile percentages in whole numbers. For example, 50.0 and 75.9
		/// sum to 125 after truncation, and 125 / 2 gives 62 because both operands are ints. Also
		/// marks that a percentage exists for the progression check in CreateTiles.
		/// </summary>
		public void WorkOutTotalPathwayPercentage (double _progress)
		{
			i_AddEachPercentage += (int)_progress;
			i_FinalPercent = i_AddEachPercentage / i_LocalGroupCount;
			PercentageTriggered = true;
		}

		/// <summary>
		/// Pops every page above the root, from the top down and without animation, until
		/// MenuInstance is reached, then pushes the page with animation. A null page does nothing.
		/// </summary>
		public void NavigatePage (Page page)
		{
			Device.BeginInvokeOnMainThread (() => {
				//Get the root page and check that pages are popuate, pop them off and then navigate to the instructed page
				if (page != null) {
					var navPages = CurrentPage.Navigation.NavigationStack.ToList ();
					if (navPages.Count > 1) {
						navPages.RemoveAt (0);
						navPages.Reverse ();
						foreach (var p in navPages) {
							if (MenuInstance != null && p == MenuInstance) {
								break;
							}
							p.Navigation.PopAsync (false);
						}
					}
					CurrentPage.Navigation.PushAsync (page, true);
				}
			});
		}
		/// <summary>
		/// Fills AlternativeAction on every cached item. Some action names map to another name, for
		/// example "Custom Elearning" to "Elearning"; the rest keep their own action.
		/// </summary>
		void AddAlterntivateActions ()
		{
			foreach (var pathwayItem in dm.l_PathwayItems) {
				pathwayItem.AlternativeAction = pathwayItem.Action;
				switch (pathwayItem.Action) {
				case "Custom Elearning":
					pathwayItem.AlternativeAction = "Elearning";
					break;
				case "AuthorisationGroups":
					pathwayItem.AlternativeAction = "Authorisations";
					break;
				case "Resource Non Mandatory":
					pathwayItem.AlternativeAction = "Resource";
					break;
				case "Label":
					pathwayItem.AlternativeAction = "Read Only";
					break;
				case "Generic Survey":
					pathwayItem.AlternativeAction = "Survey";
					break;
				case "NavigateNewWindowWithSSO":
					pathwayItem.AlternativeAction = "External Links";
					break;
				default:
					break;
				}
			}
		}
		/// <summary>
		/// Returns whether a dependency folder counts as finished for a group, using the same item
		/// selection and counting as CreateTileContent. It returns true at 100 percent or more, or
		/// when the countable item count is zero or below.
		/// </summary>
		bool CalculateDependencyFolders (int i_DependencyFolderId, int i_PathwayGroupId)
		{
			List<PathwayItem> l_PathwayItems = dm.l_PathwayItems.Where (w => w.Parent_Id == i_DependencyFolderId && w.Pathway_Group_Id == i_PathwayGroupId).ToList ();
			int i_ItemCount = l_PathwayItems.Count;
			if (i_ItemCount == 0) {
				foreach (var pf in dm.l_PathwayFolders.Where (w => (w.Parent_Id == i_DependencyFolderId) && (w.Pathway_Group_Id == i_PathwayGroupId)).ToList ()) {
					l_PathwayItems.AddRange (dm.l_PathwayItems.Where (w => w.Parent_Id == pf.Id && w.Pathway_Group_Id == i_PathwayGroupId).ToList ());
				}
				i_ItemCount = l_PathwayItems.Count;
			}
			foreach (var items in l_PathwayItems) {
				switch (items.Action) {
				case "Elearning":
				case "Custom Elearning":
					if (dm.l_PathwayValidProducts.Count (c => (c.CustomCourseId == 0 && c.ProductId.ToString () == items.Action_Data.ToString ()) || (c.ProductId == 0 && c.CustomCourseId.ToString () == items.Action_Data)) == 0) {
						i_ItemCount--;
					}
					break;
				case "Event":
					if (l_CurrentEventConfig.Count (c => (c.EventCourseNameId.ToString () == items.Action_Data.ToString () && (c.SiteId == 0 || (dm.MultiUser.SiteId.HasValue && c.SiteId == dm.MultiUser.SiteId.Value)) && (c.PositionId == 0 || (dm.MultiUser.PositionId.HasValue && c.PositionId == dm.MultiUser.PositionId.Value)) && (c.DivisionId == 0 || (dm.MultiUser.DivisionId.HasValue && c.DivisionId == dm.MultiUser.DivisionId.Value)))) == 0) {
						i_ItemCount--;
					}
					break;
				case "Label":
				case "Resource Non Mandatory":
				case "Resource Category":
					i_ItemCount--;
					break;
				}
			}

			//i_ItemCount is the count of all available items
			//i_AssignedCountCount is the count of what the user has done
			double i_AssignedCount = 0;

			foreach (var items in l_PathwayItems) {
				switch (items.Action) {
				case "Resource":
					if (dm.l_ResourceIdsViewed.FirstOrDefault (f => f.ResourceId.ToString () == items.Action_Data) != null) {
						i_AssignedCount++;
					}
					break;
				case "Elearning":
				case "Custom Elearning":
					// Matches the product id for Elearning items and the custom course id for
					// Custom Elearning items.
					var valid = dm.l_PathwayValidProducts.FirstOrDefault (f => items.Action == "Custom Elearning" ? (f.ProductId == 0 && f.CustomCourseId.ToString () == items.Action_Data) : (f.CustomCourseId == 0 && f.ProductId.ToString () == items.Action_Data));
					if (valid != null) {
						if (valid.CustomCourseId == 0 && valid.CurrentStatus == "Complete") {
							i_AssignedCount++;
						} else if (valid.CustomCourseId > 0 && valid.CurrentStatus == "Pass") {
							i_AssignedCount++;
						}
					}
					break;
				case "Authorisations":
					if (dm.l_UserAssigns.FirstOrDefault (f => (f.AuthorisationId.ToString () == items.Action_Data && f.SelfAuthDate.HasValue && f.AuthorisedDate.HasValue)) != null) {
						i_AssignedCount++;
					}
					break;
				case "AuthorisationGroups":
					//Show CountOf(AuthsInGroup.SelfAuthDate && AuthsInGroup.Authorised == Authorisation group)
					if (dm.l_UserAssigns.Where (f => f.AuthorisationGroupID.ToString () == items.Action_Data).ToList ().Count (c => !c.SelfAuthDate.HasValue || !c.AuthorisedDate.HasValue) == 0) {
						i_AssignedCount++;
					}
					break;
				case "Event":
					if (dm.l_EventCourseNamesPassed.FirstOrDefault (f => f.EventCourseNamesId.ToString () == items.Action_Data) != null) {
						i_AssignedCount++;
					}
					break;
				case "Appraisals":
					var userAppraisalAssigns = dm.l_UserAppraisalAssigns.FirstOrDefault (f => f.AppraisalId.ToString () == items.Action_Data);
					if (userAppraisalAssigns != null && userAppraisalAssigns.AppraisalStatus == "Complete") {
						i_AssignedCount++;
					}
					break;
				case "Generic Survey":
						var userSurveys = dm.l_CurrentSurveys.FirstOrDefault(f => f.SurveyId.ToString() == items.Action_Data);
					if (userSurveys != null && (new string[] {"Complete", "Submitted"}.Contains(userSurveys.Status))) {
						i_AssignedCount++;
					}
					break;
				}
			}

			//Convert the two to a percentage
			double d_PercentageComplete = 0;
			if (i_ItemCount > 0) {
				d_PercentageComplete = i_AssignedCount / i_ItemCount;
				//If percent greater than 0, convert from fraction to percentage
				if (d_PercentageComplete > 0) {
					d_PercentageComplete = d_PercentageComplete * 100;
				}

				if (d_PercentageComplete >= 100) {
					return true;
				} else {
					return false;
				}
			} else {
                return true;
            }
		}

		void OpenBookshelfItem (int ResourceId, string Url, string Description)
		{
            // Marks the resource as viewed on the server, blocking until the call ends. A failure
            // is reported through APIFaultMessage and the page still opens.
            try {
                _ = Task.Run(async () => {
                    return await dm.api.CallApiAsync<bool>($"/v1/bookshelf/MarkResource?Id={ResourceId}&MultiuserId={dm.MultiUser.MultiUserId}", RequestMethod.GET);
                }).Result;
            } catch {
                dm.APIFaultMessage("Bookshelf/MarkResource");
            }
			// The local viewed list is updated too, so CreateTiles won't open this resource again
			// on the next appearance.
			if (dm.l_ResourceIdsViewed.Count (c => c.ResourceId == ResourceId) == 0) {
				dm.l_ResourceIdsViewed.Add (new GetMultiUserResourcesViewedResult () { ResourceId = ResourceId });
			}
			Device.BeginInvokeOnMainThread (() => {
				var pandc = new ContentPage () { Title = Description, BackgroundColor = dm.Options.PageBackground };
				// Only iOS and Android get the WebView page; on other platforms nothing is shown.
				if (Device.RuntimePlatform == "iOS" || Device.RuntimePlatform == "Android") {
					var wv_Container = new WebView () {
						BackgroundColor = dm.Options.PageBackground
					};
					pandc.Content = wv_Container;
					CurrentPage.Navigation.PushAsync (pandc);
					// The source is set after the page has been pushed.
					wv_Container.Source = HelperMethods.GetUrl (Url);
				}
			});
		}
	}
}
