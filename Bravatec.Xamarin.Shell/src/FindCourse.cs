/*
 * Shows a search page listing courses that match a term, optionally narrowed to the products of a
 * linked multi. The constructor builds the layout and starts GetProductsListByMulti, which looks
 * up the application's linked multi id and its product tiles and then, on every path including
 * failure, calls GetProducts. GetProducts queries the search endpoint and hands results to
 * LoopThroughAndDrawCourses, which rebuilds the list on the main thread and ends the loading
 * state. The refresh button reruns GetProducts with the typed text, reusing the multi filter
 * loaded at startup. Tapping a row fetches its product tile and opens it, with isNavigating
 * blocking a second push until the page reappears.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Bravatec.Xamarin.Forms;
using Xamarin.Forms;
using ProductTiles = Bravatec.Core.Models.Sql.Tables.ProductTiles;

namespace Bravatec.Xamarin.Shell
{
	/// <summary>
	/// Subclass of Entry with no behaviour of its own; the search box is created as one.
	/// </summary>
	public class CustomEntry : Entry
	{
		public CustomEntry()
		{
		}
	}

	public class FindCourse: ContentPage
	{
		DataManager DataManager;
		StackLayout sl_CourseList;
		ActivityIndicator ai_Loading;
		List<ProductsUsed> l_SearchedProducts = new List<ProductsUsed>();
		TapGestureRecognizer tap_Search = new TapGestureRecognizer();
		Label lbl_NoCourses;
		StackLayout sl_FilterList;
		Entry e_Search;
		/// <summary>
		/// Taken from the first linked entry returned for the application; when above zero, drawn
		/// results are limited to products in l_ProductsByMulti.
		/// </summary>
		int LinkedMultiId;
		/// <summary>
		/// Blocks a second product page push from repeated taps; set on tap, cleared when no tile
		/// is found, on error, or when this page appears again.
		/// </summary>
		bool isNavigating = false;
		/// <summary>
		/// Tiles of the linked multi; stays empty if that fetch fails or never runs.
		/// </summary>
		List<ProductTiles> l_ProductsByMulti = new List<ProductTiles>();
		/// <summary>
		/// When above zero, the Learn More sheet also offers account registration.
		/// </summary>
		int MuIdAssigned;
		List<ValidProduct> l_PublicValidProducts = new List<ValidProduct>();

		protected override void OnAppearing()
		{
			base.OnAppearing();
			isNavigating = false;
		}
		public FindCourse(DataManager dataManager, string searchedProducts, int i_MuIdAssigned = 0)
		{
			DataManager = dataManager;
			Title = "Search Courses";
			MuIdAssigned = i_MuIdAssigned;
			BackgroundColor = DataManager.Options.PageBackground;
			NavigationPage.SetHasBackButton(this, true);
			NavigationPage.SetHasNavigationBar(this, DataManager.Options.ShowNavBarMenu);

			// Row 0 (star) holds the background, search box and refresh button in one cell; row 1
			// (auto) overlays the results, the spinner and the no-results label.
			Grid g_CourseList = new Grid { Padding = 0, RowSpacing = 0 };
			g_CourseList.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
			g_CourseList.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });

			g_CourseList.Children.Add(new BoxView { BackgroundColor = DataManager.Options.PageBackground });
			// Starts disabled and is enabled once results are drawn or the search fails, so the
			// text cannot be edited while loading.
			e_Search = new CustomEntry
			{
				BackgroundColor = Color.White,
				TextColor = DataManager.Options.DarkText,
				HeightRequest = 40,
				PlaceholderColor = DataManager.Options.PlaceholderTextColour,
				IsEnabled = false,
				Placeholder = HelperMethods.GetTranslationText("Search", DataManager),
				VerticalOptions = LayoutOptions.CenterAndExpand,
				Keyboard = Keyboard.Create(KeyboardFlags.None),
				AutomationId = "FndCrs_SearchEntry"
			};

			// The right margin of 50 leaves room for the 40-wide refresh button with its 10 right
			// margin at the end of the same cell.
			g_CourseList.Children.Add(new Frame
			{
				HasShadow = false,
				BackgroundColor = Color.Transparent,
				Padding = new Thickness(10, 0),
				Content = e_Search,
				HeightRequest = 60,
				Margin = new Thickness(0, 0, 50, 0)
			});

			#region refresh
			Frame fr_Refresh = new Frame
			{
				HeightRequest = 40,
				WidthRequest = 40,
				IsClippedToBounds = true,
				BackgroundColor = dataManager.Options.Primary,
				Padding = 0,
				HorizontalOptions = LayoutOptions.End,
				Margin = new Thickness(0, 15, 10, 15),
				AutomationId = "FndCrs_Refresh"
			};
			Grid g_RefreshClick = new Grid { Padding = 0, Margin = 0 };
			g_RefreshClick.Children.Add(new CachedImageExtended()
			{
				Source = ImageSource.FromResource("Bravatec.Xamarin.Shell.Images.RefreshWhite.png"),
				HorizontalOptions = LayoutOptions.Fill,
				VerticalOptions = LayoutOptions.Fill,
				DownsampleToViewSize = true,
				HeightRequest = 30,
				Margin = 0
			});
			g_RefreshClick.Children.Add(new BoxView { BackgroundColor = Color.Transparent, HorizontalOptions = LayoutOptions.Fill, VerticalOptions = LayoutOptions.Fill, HeightRequest = 30 });

			fr_Refresh.Content = g_RefreshClick;
			g_CourseList.Children.Add(fr_Refresh);
			fr_Refresh.GestureRecognizers.Add(new TapGestureRecognizer
			{
				Command = new Command(async () =>
				{
					// Blank or whitespace text shows an alert instead of searching.
					if (!String.IsNullOrWhiteSpace(e_Search.Text))
					{
						ai_Loading.IsVisible = true;
						ai_Loading.IsRunning = true;
						e_Search.IsEnabled = false;
						// GetProducts is async void and not awaited, so the press animation runs
						// while the request is in flight.
						GetProducts(e_Search.Text);
						await fr_Refresh.ScaleTo(0.8, 200, null);
						await Task.Delay(150);
						await fr_Refresh.ScaleTo(1, 200, null);
					}
					else
						await DisplayAlert("Search", "Please type before you search", "OK");
				})
			});
			#endregion

			sl_CourseList = new StackLayout { Padding = 0, Spacing = 5 };

			g_CourseList.Children.Add(new ScrollView { Padding = 0, Content = sl_CourseList }, 0, 1);
			ai_Loading = new ActivityIndicator { Color = dataManager.Options.ActivityIndicatorColor, IsVisible = true, IsRunning = true, HorizontalOptions = LayoutOptions.Center, VerticalOptions = LayoutOptions.Center };
			g_CourseList.Children.Add(ai_Loading, 0, 1);
			lbl_NoCourses = new Label { Text = "No Results", IsVisible = false, FontSize = 16, TextColor = DataManager.Options.AlternativeTextOnDarkBackground, HorizontalOptions = LayoutOptions.Center, VerticalOptions = LayoutOptions.Start, Margin = new Thickness(0, 40, 0, 0) };
			g_CourseList.Children.Add(lbl_NoCourses, 0, 1);
			Content = g_CourseList;


			// Started without awaiting; the spinner stays visible until the lookups and the search
			// finish.
			GetProductsListByMulti(searchedProducts);


		}


		private async void GetProductsListByMulti(string searchedProducts)
		{
			try
			{
				var getLinkedCourses = await DataManager.api.CallApiAsync<List<GenericLink>>($"/v1/AppLanding/LinkedMultiId?ApplicationId={DataManager.Options.ApplicationId}", RequestMethod.GET);
				bool success = getLinkedCourses.Result;
				var l_LinkedList = getLinkedCourses.Response;

				if (success)
				{
					if (l_LinkedList != null)
					{
						// Only the first returned link is used; an empty list throws here, and the
						// catch then searches with LinkedMultiId still 0, so results are not
						// filtered.
						LinkedMultiId = l_LinkedList[0].Link_Id;
						if (LinkedMultiId > 0)
						{
							var getProductTiles = await DataManager.api.CallApiAsync<List<ProductTiles>>($"/v1/AppLanding/ProductTiles?MultiId={LinkedMultiId}", RequestMethod.GET);
							bool productTilessuccess = getProductTiles.Result;
							var l_ProductTiles = getProductTiles.Response;


							// If fetching the tiles fails, the search still runs, so the page
							// leaves its loading state; with no tiles to match it shows no results.
							if (productTilessuccess)
							{
								l_ProductsByMulti = l_ProductTiles;
							}
							GetProducts(searchedProducts);
						}
						else
						{
							// A linked id of zero or less leaves results unfiltered when drawn.
							GetProducts(searchedProducts);

						}
					}
					else
					{
						GetProducts(searchedProducts);
					}
				}
				else
				{
					GetProducts(searchedProducts);
				}
			}
			catch (Exception e)
			{
				GetProducts(searchedProducts);
			}
		}

		private async void GetProducts(string SearchedProducts)
		{

			var products = await DataManager.api.CallApiAsync<List<ProductsUsed>>("/v1/AppLanding/SearchProducts?SearchTerm=" + SearchedProducts, RequestMethod.GET);
			bool productSuccess = products.Result;
			var l_SearchResults = products.Response;

			if (productSuccess)
			{
				// Results are kept in l_SearchedProducts and drawn at once.
				l_SearchedProducts = l_SearchResults;
				LoopThroughAndDrawCourses(l_SearchedProducts);
			}
			else
			{
				// On failure the page leaves its loading state but keeps any rows already drawn.
				Device.BeginInvokeOnMainThread(() =>
				{
					e_Search.IsEnabled = true;
					ai_Loading.IsRunning = false;
					ai_Loading.IsVisible = false;
				});
				DisplayAlert("Oops", "Something went wrong", "OK");
			}
		}

		private void LoopThroughAndDrawCourses(List<ProductsUsed> l_products)
		{
			Device.BeginInvokeOnMainThread(() =>
			{

				// Rows are rebuilt from scratch on every draw, so a refresh replaces earlier
				// results.
				sl_CourseList.Children.Clear();
				foreach (var pu in l_products)
				{
					// With a linked multi, a product is drawn only if a tile has the same
					// ProductId; for example results 5 and 7 with tiles for 7 yield one row.
					if (LinkedMultiId > 0)
					{
						if (!l_ProductsByMulti.Any(x => x.ProductId == pu.ProductId))
							continue;
					}

					// StyleId carries the product id for the tap handler and ClassId the title for
					// the action sheet heading.
					Grid g = new Grid { StyleId = pu.ProductId.ToString(), ClassId = pu.Title, HeightRequest = 60, Padding = 0, ColumnSpacing = 5, RowSpacing = 0, BackgroundColor = Color.White, AutomationId = "FndCrs_OpenCrs" };
					// Columns are a 60-wide image, a title sized to its content and a 70-wide
					// button; the 59-high row plus a 1-high strip below make up the 60 height.
					g.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(60, GridUnitType.Absolute) });
					g.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Auto) });
					g.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(70, GridUnitType.Absolute) });

					g.RowDefinitions.Add(new RowDefinition { Height = new GridLength(59, GridUnitType.Absolute) });
					g.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Absolute) });

					// Custom courses (CustomCourseId above zero) show ImageUrl, others IconUrl;
					// the image lands in cell 0,0 by default.
					g.Children.Add(new Image { Source = pu.CustomCourseId > 0 ? HelperMethods.GetUrl(pu.ImageUrl) : HelperMethods.GetUrl(pu.IconUrl), WidthRequest = 100, HeightRequest = 10.2 });
					g.Children.Add(new Label { Text = pu.Title, HorizontalOptions = LayoutOptions.Start, VerticalOptions = LayoutOptions.Center, FontSize = 14, TextColor = DataManager.Options.DarkText }, 1, 0);

					var btn_learn = new WrapButton { Text = "Learn\nMore", ClassId = pu.ProductId.ToString(), TextColor = DataManager.Options.ButtonText, HorizontalOptions = LayoutOptions.FillAndExpand, BackgroundColor = DataManager.Options.Primary, VerticalOptions = LayoutOptions.Center, FontSize = 11, Margin = new Thickness(0, 0, 5, 0), AutomationId = "FndCrs_LearnMore" };

					g.Children.Add(btn_learn, 2, 0);

					btn_learn.Clicked += async (s, e) =>
					{
						// Registration is offered only with MuIdAssigned above zero and calling
						// only on phones; email is always offered.
						var actionSheetOptions = new List<string>();
						if (MuIdAssigned > 0)
							actionSheetOptions.Add("Register account");
						if (Device.Idiom == TargetIdiom.Phone)
							actionSheetOptions.Add("Call Support for more details");
						actionSheetOptions.Add("Email Support for more details");

						var actionSheetType = await DisplayActionSheet($"Interested in our {g.ClassId} course?", "Cancel", null, actionSheetOptions.ToArray());

						// Any choice other than register, email or Cancel reaches the final
						// branch, which dials ContactNumber; that is how the call option is
						// handled.
						if (actionSheetType == "Register account")
						{
							await Navigation.PushAsync(new RegistrationPage(DataManager, DataManager.Options));
						}
						else if (actionSheetType == "Email Support for more details")
							Device.OpenUri(new Uri($"mailto:{DataManager.Options.ContactEmail}"));
						else if (actionSheetType == "Cancel")
						{

						}
						else
							Device.OpenUri(new Uri($"tel:{DataManager.Options.ContactNumber}"));

					};

					var tap = new TapGestureRecognizer { Command = new Command(async (x) =>
					{
						if (!isNavigating)
						{
							isNavigating = true;
							// Dims the row and fades it back over 250 ms as tap feedback, without
							// awaiting.
							g.Opacity = 0.5;
							g.FadeTo(1, 250);
							int productId = 0;
							// A StyleId that fails to parse leaves productId at 0.
							int.TryParse(g.StyleId, out productId);
							// The callback is marshalled to the main thread because it navigates
							// and changes page state.
							DataManager.DataAccess.CallProcedure(DataManager.SessionId, "GetProductTile", new List<Param> { new Param("ProductId", productId) }, res => Device.BeginInvokeOnMainThread(async () =>
							{
								try
								{
									List<ProductTiles> l_tile = DataManager.DataAccess.GetList<ProductTiles>(res, true);
									if (l_tile.Count > 0)
									{
										// isNavigating stays true after a successful push and is
										// cleared by OnAppearing when the user comes back.
										await Navigation.PushAsync(new ProductTile(DataManager, l_tile[0]));
									}
									else
									{
										isNavigating = false;
									}
								}
								catch (Exception e)
								{
									isNavigating = false;
									DataManager.GenericFaultHandling(e);
								}
							}));

						}
					})
					};
					g.GestureRecognizers.Add(tap);
					tap.NumberOfTapsRequired = 1;
					sl_CourseList.Children.Add(g);
				}

				e_Search.IsEnabled = true;
				sl_CourseList.FadeTo(1, 250);
				// The label shows when the search returned nothing or every product was filtered
				// out.
				lbl_NoCourses.IsVisible = sl_CourseList.Children.Count == 0;
				ai_Loading.IsRunning = false;
				ai_Loading.IsVisible = false;
			});
		}
	}
}
