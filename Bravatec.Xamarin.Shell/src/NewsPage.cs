/*
 * Builds the news screen. The constructor makes two blocking API calls that set the viewer and
 * admin flags. It then lays out a two-row grid holding a DrawNews view, a dimming overlay and a
 * hidden tag popover, and passes references to the overlay, the popover, the grid and the page to
 * DrawNews. Tapping the overlay hides both modal elements. OnAppearing clears b_StopSpam, and the
 * back button drops the DrawNews reference and forces garbage collection.
 */
using System;
using System.Threading.Tasks;
using Bravatec.Xamarin.Forms;
using Bravatec.Xamarin.Forms.Menu;
using Bravatec.Xamarin.Shell.Controls;
using Newtonsoft.Json.Linq;
using Xamarin.Forms;

namespace Bravatec.Xamarin.Shell
{
	public class NewsPage : MenuContainerPage
	{
		#region Fields

		int Order = 1;

		DataManager DataManager;
		public DrawNews drawNews;

		ActivityIndicator ai_Loading, ai_LoadingTrends;

		int i_NewsIdToLoad;

		/// <summary>
		/// Cleared to false every time the page appears.
		/// </summary>
		internal bool b_StopSpam;
		VideoPlayer vp;

		StackLayout sl_FilterList;

		Grid g_Content;

		internal bool b_IsNewsViewer;
		internal bool NewsAdmin;

		bool b_AccessConfig;
		#endregion

		#region Modal Items
		/// <summary>
		/// The overlay and popover are shown by code outside this file, since DrawNews receives
		/// both references; this page only hides them when the overlay is tapped.
		/// </summary>
		internal BoxView bv_PopupOverlay;
		internal Grid g_TagPopover;
		#endregion
		public NewsPage(DataManager dataManager, int NewsIdToLoad = 0, int ScrollToId = 0) : base(false)
		{
			DataManager = dataManager;
			BackgroundColor = DataManager.Options.PageBackground;
			Title = DataManager.Options.PageTitles != null && DataManager.Options.PageTitles.Keys.Contains("News") ? DataManager.Options.PageTitles["News"] : "News";

			NavigationPage.SetHasBackButton(this, DataManager.Options.ShowNavbarButtons);
			NavigationPage.SetHasNavigationBar(this, DataManager.Options.ShowNavBarMenu);

			i_NewsIdToLoad = NewsIdToLoad;
			#region Administrator Checkings
			try
			{
				// Task.Run(...).Result blocks the constructor until the call finishes, and a
				// thrown exception reaches the catch below wrapped in an AggregateException.
				var res = Task.Run(async () =>
				{
					return await DataManager.api.CallApiAsync<IdObj>("/v1/misc/GenericBit?ParentId=" + dataManager.MultiUser.MultiUserId + "&TableId=2&KeyId=1129&Active=true", RequestMethod.POST);
				}).Result;

				// Item1 gates reading Item2, so a failed call leaves b_IsNewsViewer at its default
				// false; a successful call sets it true only when Item2 is non-null.
				if (res.Item1)
					b_IsNewsViewer = res.Item2 != null ? true : false;

				var adminRq = Task.Run(async () =>
				{
					return await DataManager.api.CallApiAsync<JValue>("/v2/news/admin", RequestMethod.GET);
				}).Result;

				// The cast throws if Item2's value is null or not a bool, and the catch below
				// handles that case.
				if (adminRq.Item1)
					NewsAdmin = (bool)adminRq.Item2.Value;
			}
			catch (Exception ex)
			{
				// A failure in the first call skips the admin request, leaving NewsAdmin false,
				// and either failure reports the same single message.
				DataManager.APIFaultMessage("News/Admin");
			}
			#endregion

			#region Content

			Grid grid = new Grid()
			{
				RowSpacing = 0,
				ColumnSpacing = 0,
				BackgroundColor = DataManager.Options.PageBackground
			};
			// Row 0 takes the remaining height and row 1 sizes to its content.
			grid.RowDefinitions.Add(new RowDefinition
			{
				Height = new GridLength(1, GridUnitType.Star)
			});
			grid.RowDefinitions.Add(new RowDefinition
			{
				Height = new GridLength(1, GridUnitType.Auto)
			});

			//Popover

			g_TagPopover = new Grid()
			{
				HeightRequest = 100,
				WidthRequest = 260,
				BackgroundColor = Color.Transparent,
				HorizontalOptions = LayoutOptions.Center,
				VerticalOptions = LayoutOptions.Center,
				IsVisible = false
			};
			bv_PopupOverlay = new BoxView
			{
				HorizontalOptions = LayoutOptions.FillAndExpand,
				VerticalOptions = LayoutOptions.FillAndExpand,
				BackgroundColor = Color.FromRgba(0,0,0,.5),
				IsVisible = false
			};
	
			bv_PopupOverlay.GestureRecognizers.Add(new TapGestureRecognizer
			{
				Command = new Command(() => {
					g_TagPopover.IsVisible = false;
					bv_PopupOverlay.IsVisible = false;
				})
			});
			//Assemble Grid - Anchor
			g_TagPopover.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(100)});
			g_TagPopover.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(160) });
			g_TagPopover.RowDefinitions.Add(new RowDefinition { Height = new GridLength(5, GridUnitType.Auto) });
			g_TagPopover.RowDefinitions.Add(new RowDefinition { Height = new GridLength(2, GridUnitType.Auto) });
			g_TagPopover.RowDefinitions.Add(new RowDefinition { Height = new GridLength(3, GridUnitType.Auto) });

			// Placed at left 0, right 2, top 0, bottom 3, this white rounded card spans both
			// columns and all three rows.
			g_TagPopover.Children.Add(new BoxView()
			{
				VerticalOptions = LayoutOptions.FillAndExpand,
				HorizontalOptions = LayoutOptions.Fill,
				BackgroundColor = Color.White,
				CornerRadius = 4
			}, 0, 2, 0, 3);
			// A CornerRadius of 40 on an 80 by 80 box draws a circle in the left column.
			g_TagPopover.Children.Add(new BoxView
			{
				VerticalOptions = LayoutOptions.Center,
				HorizontalOptions = LayoutOptions.Center,
				BackgroundColor = Color.FromHex("152835"),
				CornerRadius = 40,
				HeightRequest = 80,
				WidthRequest = 80,
				Margin = new Thickness(10)
			}, 0, 1, 0, 3);
			// Shares the circle's cell and is created without text, so it shows nothing until
			// other code sets it.
			g_TagPopover.Children.Add(new Label()
			{
				VerticalOptions = LayoutOptions.CenterAndExpand,
				VerticalTextAlignment = TextAlignment.Center,
				FontFamily = DataManager.Options.TextFamilyBold,
				FontSize = DataManager.Options.LargeTextSize,
				HorizontalOptions = LayoutOptions.Fill,
				HorizontalTextAlignment = TextAlignment.Center,
				Margin = new Thickness(10),
				TextColor = Color.White
			}, 0, 1, 0, 3);
			// The three right-column labels fill rows 0, 1 and 2, allowing two, one and one lines
			// of text.
			g_TagPopover.Children.Add(new Label
			{
				VerticalOptions = LayoutOptions.CenterAndExpand,
				VerticalTextAlignment = TextAlignment.Center,
				FontFamily = DataManager.Options.TextFamilyBold,
				FontSize = DataManager.Options.PrimaryTextSize,
				HorizontalOptions = LayoutOptions.Fill,
				Margin = new Thickness(5,5,5,0),
				MaxLines = 2
			}, 1, 0);
			g_TagPopover.Children.Add(new Label
			{
				VerticalOptions = LayoutOptions.CenterAndExpand,
				VerticalTextAlignment = TextAlignment.Start,
				FontFamily = DataManager.Options.TextFamily,
				FontSize = DataManager.Options.PrimaryTextSize,
				HorizontalOptions = LayoutOptions.Fill,
				Margin = new Thickness(5,0),
				MaxLines = 1
			}, 1, 1);
			g_TagPopover.Children.Add(new Label
			{
				VerticalOptions = LayoutOptions.CenterAndExpand,
				VerticalTextAlignment = TextAlignment.Start,
				FontFamily = DataManager.Options.TextFamily,
				FontSize = DataManager.Options.PrimaryTextSize,
				HorizontalOptions = LayoutOptions.Fill,
				Margin = new Thickness(5,0,5,5),
				MaxLines = 1
			}, 1, 2);

			drawNews = new DrawNews(dataManager, grid, this, NewsIdToLoad, bv_PopupOverlay, g_TagPopover, ScrollToId);

			// DrawNews goes in column 0, row 1, which is the Auto-height row.
			grid.Children.Add(drawNews, 0, 1);
			// Left 0, right 1, top 0, bottom RowDefinitions.Count (2) make both modal elements
			// cover every row. The popover is added after the overlay, so it is drawn above it.
			grid.Children.Add(bv_PopupOverlay, 0, 1, 0, grid.RowDefinitions.Count);
			grid.Children.Add(g_TagPopover, 0, 1, 0, grid.RowDefinitions.Count);

			if (dataManager.Options.PageBackgroundImageSource != null)
			{
				// The image and grid share the single cell of backStack. The image is added first
				// so it sits underneath, and the grid turns transparent so the image shows
				// through.
				var backStack = new Grid();
				backStack.Children.Add(new Image { Source = dataManager.Options.PageBackgroundImageSource, Aspect = Aspect.AspectFill });
				backStack.Children.Add(grid);
				grid.BackgroundColor = Color.Transparent;
				Content = backStack;
			}
			else
			{
				Content = grid;
			}

			#endregion

		}

		protected override void OnAppearing()
		{
			b_StopSpam = false;
			base.OnAppearing();
		}

        protected override bool OnBackButtonPressed()
        {
            // Collects once, clears the drawNews reference, waits for finalizers, then collects
            // again so objects reachable only through drawNews can be reclaimed before navigating
            // back.
            GC.Collect();
            drawNews = null;
            GC.WaitForPendingFinalizers();
            GC.Collect();
            return base.OnBackButtonPressed();
        }
    }
}
