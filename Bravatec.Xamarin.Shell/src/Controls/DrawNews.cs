/*
 * Builds a paged, scrollable news feed. It fetches one page of posts for a date window, turns each
 * active post that matches the search text into a NewsListViewItem, and draws one card per item
 * with author, title, media, caption, likes, comments and menu actions. Data flows GetNews →
 * GetNewsCompleted → DrawNewsList → GetThumbnailUrls (only when thumbnails exist) → DrawNewsItems
 * → DrawNewsItem, and the drawing is posted to the main thread. l_ItemsToDraw holds the current
 * page's items, and the like, menu and card tap handlers look items up in it by a NewsId stored in
 * ClassId or AutomationId. A loading overlay is shown before a load and hidden when drawing
 * finishes or the request fails.
 */
using Bravatec.Core.Models.Api.News;
using Bravatec.Xamarin.Forms;
using FFImageLoading.Forms;
using FFImageLoading.Svg.Forms;
using HtmlAgilityPack;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Bravatec.Xamarin.Shell.Controls
{
	/// <summary>
	/// A ScrollView that hosts its own layout: sv_Content is set to this view, and g_Content is its
	/// only content.
	/// </summary>
	public class DrawNews : ScrollView
	{
		private DataManager DataManager;
		/// <summary>
		/// Holds one card Grid per drawn item. DrawNewsItems clears and refills it.
		/// </summary>
		internal StackLayout sl_News;
		/// <summary>
		/// View models for the current page. DrawNewsList rebuilds it on every load, and the tap
		/// handlers find items here by NewsId.
		/// </summary>
		public List<NewsListViewItem> l_ItemsToDraw = new List<NewsListViewItem>();
		private Grid g_Content;
		private StackLayout sl_FilterList;
		/// <summary>
		/// Set by the one-shot timer in the constructor from the ConfigAccess call. Only a true
		/// value adds the Start an Article button.
		/// </summary>
		private bool b_AccessConfig;
		private Frame f_AddNewsBorder;
		object parent;
		ActivityIndicator ai_LoadingTrends;
		double screenHeight;
		/// <summary>
		/// The raw page most recently returned by News/All, including inactive posts and posts that
		/// don't match the search.
		/// </summary>
		internal List<NewsWithReadFlag> l_News = new List<NewsWithReadFlag>();
		/// <summary>
		/// Gains every post that DrawNewsList draws. Only RefreshNews resets it, so it grows across
		/// page changes.
		/// </summary>
		internal List<NewsWithReadFlag> l_DrawnNews = new List<NewsWithReadFlag>();
		Entry e_Search;
		Label lbl_NoNews;
		/// <summary>
		/// When above zero, GetNewsCompleted opens this post after the first draw and then sets the
		/// field to 0, so later loads don't open it again.
		/// </summary>
		int i_NewsIdToLoad;
		int ScrollToId;
		/// <summary>
		/// Zero-based page index. The query sends i_PageNo + 1, and the label shows i_PageNo + 1.
		/// </summary>
		int i_PageNo;
		int i_PageSize = 10;
		/// <summary>
		/// The child order is 0 Previous, 1 page label, 2 Next. Other methods cast these children
		/// by index.
		/// </summary>
		Grid g_Navigate;
		ScrollView sv_Content;
		/// <summary>
		/// Maps a creator's id to a profile image url from Profile/Profile. It is replaced only
		/// when that call succeeds.
		/// </summary>
		Dictionary<int, string> d_userUrls;
		/// <summary>
		/// The distinct CreateIds of the last fetched page, collected by GetNewsCompleted for the
		/// profile lookup.
		/// </summary>
		List<int> l_multiUserIds = new List<int>();
		private ILoadingOverlayControl _overlayController;
		/// <summary>
		/// Resolved through DependencyService on first use and then cached. Every use checks it for
		/// null, because Get returns null when no implementation is registered.
		/// </summary>
		public ILoadingOverlayControl OverlayController => _overlayController ?? (_overlayController = DependencyService.Get<ILoadingOverlayControl>());


		public bool b_IsNewsViewer;
		/// <summary>
		/// Guards the Start an Article tap against repeated pushes. RefreshNews also clears it.
		/// </summary>
		bool b_StopSpam;
		/// <summary>
		/// The popover overlay and tag popover belong to the caller. They are hidden before opening
		/// NewsCreate and shown by ShowNewsTagPopover.
		/// </summary>
		BoxView bv_PopupOverlay;
		Grid g_TagPopover;

		//If current user is a news admin then allow news admin feautres
		bool NewsAdmin;
		bool ScrolledOnce;
		#region Constructor
		/// <summary>
		/// Builds the fixed layout, starts the first GetNews and schedules a check of
		/// article-creation rights. g_ParentContent receives the Start an Article button, not this
		/// view.
		/// </summary>
		public DrawNews(DataManager dataManager, Grid g_ParentContent, object parentpage, int NewsIdToLoad, BoxView popoverlay, Grid popover, int i_ScrollToId = 0)
		{
			this.parent = parentpage;
			DataManager = dataManager;

			//Get screen height
			screenHeight = Application.Current.MainPage.Height;
			i_NewsIdToLoad = NewsIdToLoad;
			ScrollToId = i_ScrollToId;

			bv_PopupOverlay = popoverlay;
			g_TagPopover = popover;

			// A NewsPage parent already carries the viewer and admin flags, so they are copied
			// from it rather than fetched again.
			if (parent != null && parent is NewsPage)
			{
				b_IsNewsViewer = ((NewsPage)parent).b_IsNewsViewer;

				NewsAdmin = ((NewsPage)parent).NewsAdmin;

			}
			else
			{
				//Check whether this user is a news viewer
				try
				{
					// Task.Run followed by .Result makes the constructor wait for the answer. Any
					// non-null Response counts as a viewer, and a call whose Result is false
					// leaves the flag false.
					var t = Task.Run(async () => await DataManager.api.CallApiAsync<IdObj>($"/v1/misc/GenericBit?ParentId={dataManager.MultiUser.MultiUserId}&TableId=2&KeyId=1129&Active=true", Bravatec.Xamarin.Forms.RequestMethod.POST));
					if (t.Result.Result) // If the api call was successful
					{
						b_IsNewsViewer = t.Result.Response != null;
					}
					//Check if this user is a news admin
					var News_Admin = Task.Run(async () => await DataManager.api.CallApiAsync<JValue>($"/v2/news/admin", Bravatec.Xamarin.Forms.RequestMethod.GET));
					if (News_Admin.Result.Result) // If the api call was successful
					{
						// Response.Value is cast straight to bool, so a null value throws and is
						// handled by the catch below.
						NewsAdmin = ((bool)News_Admin.Result.Response.Value);
					}
				}
				catch (Exception error)
				{
					DataManager.APIFaultMessage($"News/Admin");
				}
			}

			// This is the same view. DrawNewsItems scrolls it back to the top after each redraw.
			sv_Content = this;
			//Create g_Content
			g_Content = new Grid
			{
				RowSpacing = 0,
				BackgroundColor = DataManager.Options.PageBackground

			};

			// With a page background image the grid becomes transparent so the image shows
			// through. sl_News gets the same treatment below.
			if (dataManager.Options.PageBackgroundImageSource != null)
			{
				g_Content.BackgroundColor = Color.Transparent;
			}
			// g_Navigate goes in row 4, and sl_News and lbl_NoNews both go in row 3. Those indexes
			// must stay in step with these definitions.
			g_Content.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });   //News Navigate    
			g_Content.RowDefinitions.Add(new RowDefinition { Height = new GridLength(0, GridUnitType.Absolute) }); //Filter List    
			g_Content.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });   //Search Bar
			g_Content.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });   //News List
			g_Content.RowDefinitions.Add(new RowDefinition { Height = new GridLength(40, GridUnitType.Absolute) }); //News Navigate

			g_Navigate = new Grid
			{
				BackgroundColor = DataManager.Options.PageBackground

			};
			// Three equal star columns, so Previous, the page label and Next each take a third of
			// the width.
			g_Navigate.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });   //Empty Navigate    
			g_Navigate.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });   //Empty Navigate    
			g_Navigate.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });   //Empty Navigate    

			// Previous and Next start hidden. DrawNewsList shows them based on the page number and
			// the item count.
			Label lbl_Previous = new Label
			{ AutomationId = "nws_Previous", IsVisible = false, FontSize = dataManager.Options.SecondaryTextSize, BackgroundColor = DataManager.Options.PageBackground, TextColor = DataManager.Options.Primary, Text = "< " + HelperMethods.GetTranslationText("Previous", DataManager).ToUpper(), HorizontalTextAlignment = TextAlignment.Start, Margin = new Thickness(10, 0), FontFamily=dataManager.Options.TextFamily };
			Label lbl_Next = new Label
			{ AutomationId = "nws_Next", IsVisible = false, FontSize = dataManager.Options.SecondaryTextSize, BackgroundColor = DataManager.Options.PageBackground, TextColor = DataManager.Options.Primary, Text = HelperMethods.GetTranslationText("Next", DataManager).ToUpper() + " >", HorizontalTextAlignment = TextAlignment.End, Margin = new Thickness(10, 0), FontFamily = dataManager.Options.TextFamily };
			// Each tap moves i_PageNo by one in either direction. Previous is hidden on page 0, so
			// the UI can't step below the first page.
			lbl_Previous.GestureRecognizers.Add(new TapGestureRecognizer { Command = new Command(() => SwitchPage(-1)) });
			lbl_Next.GestureRecognizers.Add(new TapGestureRecognizer { Command = new Command(() => SwitchPage(+1)) });

			// The order of these Add calls fixes Children indexes 0, 1 and 2, which SwitchPage and
			// DrawNewsList read by position.
			g_Navigate.Children.Add(lbl_Previous, 0, 0);
			// Starts as "Page 1" because i_PageNo is 0 here. SwitchPage rewrites this text.
			g_Navigate.Children.Add(new Label { FontSize = dataManager.Options.SecondaryTextSize, BackgroundColor = DataManager.Options.PageBackground, TextColor = DataManager.Options.Primary, Text = HelperMethods.GetTranslationText("Page", DataManager) + $" {i_PageNo + 1}", HorizontalTextAlignment = TextAlignment.Center, FontFamily = dataManager.Options.TextFamily }, 1, 0);
			g_Navigate.Children.Add(lbl_Next, 2, 0);


			g_Content.Children.Add(g_Navigate, 0, 4);

			//Add Content to scrollview
			sv_Content.Content = g_Content;

			// Runs once after 250 ms, because the callback returns false. Device.StartTimer calls
			// back on the main thread, so the blocking .Result here holds the UI until
			// ConfigAccess answers.
			Device.StartTimer(TimeSpan.FromMilliseconds(250), () => //Get permission to edit and add news
			{
				//Try to get whether we have permission to access the configure access
				try
				{
					var t = Task.Run(async () => await DataManager.api.CallApiAsync<bool>("/v1/news/ConfigAccess", Bravatec.Xamarin.Forms.RequestMethod.GET));

					if (t.Result.Result) // If the api call was successful
					{
						// Only a true answer adds the button. A false answer, a failed call or any
						// exception adds nothing, and the empty catch below swallows exceptions.
						b_AccessConfig = t.Result.Response;
						if (b_AccessConfig)
						{
							//Add add new news button
							Grid g_BtnLayout = new Grid
							{
								IsClippedToBounds = true,
								Margin = new Thickness(5)
							};
							// The columns are 60, star and 60. Both images are added without a
							// position and so sit in column 0; only the label is placed, in column
							// 1.
							g_BtnLayout.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(60, GridUnitType.Absolute) });
							g_BtnLayout.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
							g_BtnLayout.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(60, GridUnitType.Absolute) });
							CachedImage img_Add = new CachedImage
							{
								Source = ImageSource.FromResource("Bravatec.Xamarin.Shell.Images.NewsArticle.png"),
								VerticalOptions = LayoutOptions.Fill,
								HorizontalOptions = LayoutOptions.Fill,
								Aspect = Aspect.AspectFit,
								DownsampleToViewSize = true,
								Margin = 5
							};
							g_BtnLayout.Children.Add(img_Add);
							FontLabel lbl_NewsBtn = new FontLabel
							{
								Text = HelperMethods.GetTranslationText("Start an Article", DataManager),
								TextColor = DataManager.Options.DarkText,
								FontFamily = DataManager.Options.TextFamilyLight,
								FontSize = dataManager.Options.SecondaryTextSize,
								HorizontalOptions = LayoutOptions.Start,
								VerticalOptions = LayoutOptions.Center,
								Margin = new Thickness(5, 0)
							};
							g_BtnLayout.Children.Add(lbl_NewsBtn, 1, 0);

							//Just some space
							CachedImage img_Arrow = new CachedImage
							{
								HeightRequest = 50,
								Source = ImageSource.FromResource(""),
								Aspect = Aspect.AspectFit,
								DownsampleToViewSize = true
							};
							g_BtnLayout.Children.Add(img_Arrow);




							f_AddNewsBorder = new Frame
							{
								AutomationId = "nws_StartArticle",
								HasShadow = false,
								HeightRequest = 55,
								BackgroundColor = Color.White,
								CornerRadius = 5,
								Padding = 0,
								Margin = 8,
								Content = g_BtnLayout,
								BorderColor = dataManager.Options.DarkGrey
							};

							// The button goes into the caller's grid, so it sits outside this
							// scroll view's content.
							g_ParentContent.Children.Add(f_AddNewsBorder);
							f_AddNewsBorder.GestureRecognizers.Add(new TapGestureRecognizer
							{
								Command = new Command(async () =>
								{
									if (parent != null)
									{
										// The tap does nothing unless the parent is a NewsPage or
										// a CampusChannel.
										if (parent is NewsPage || parent is CampusChannel)
										{
											// b_StopSpam is set before the push, so a second tap
											// while the page is opening is ignored.
											if (!b_StopSpam)
											{
												// The tag popover and its overlay are hidden before
												// leaving, so they aren't left open behind the
												// create page.
												this.bv_PopupOverlay.IsVisible = false;
												this.g_TagPopover.IsVisible = false;

												b_StopSpam = true;
												await Application.Current.MainPage.Navigation.PushAsync(new NewsCreate(DataManager, this));
												// The guard stays on until one second after
												// PushAsync completes, which ignores repeated taps
												// in that window.
												await Task.Delay(1000);

												b_StopSpam = false;
											}
										}
									}
								})

							});
						}

					}
				}
				catch (Exception error)
				{
				}


				// Returning false stops the timer after this single run.
				return false;
			});

			//Create Filter list
			sl_FilterList = new StackLayout
			{
				Orientation = StackOrientation.Horizontal,
				Margin = new Thickness(10, 10),
				Spacing = 15
			};

			// The first filter starts in the Primary colour and the others in Secondary. ClassId
			// keeps each label's text.
			List<string> l_Filters = new List<string> { "FEATURED NEWS", "TRENDING NEWS" };
			string s_FirstFilter = l_Filters.First();

			foreach (string s in l_Filters)
			{
				FontLabel fl_Filter = new FontLabel
				{
					Text = s,
					TextColor = s == s_FirstFilter ? DataManager.Options.Primary : DataManager.Options.Secondary,
					FontFamily = DataManager.Options.TextFamilyLight,
					FontSize = 15,
					HorizontalOptions = LayoutOptions.Center,
					VerticalOptions = LayoutOptions.Center,
					ClassId = s
				};
				sl_FilterList.Children.Add(fl_Filter);
				fl_Filter.GestureRecognizers.Add(new TapGestureRecognizer
				{
					Command = new Command(() =>
					{
						// Recolouring happens only while ai_LoadingTrends is not running. Every
						// FontLabel sibling turns Secondary and the tapped one turns Primary. The
						// tap starts no reload.
						if (!ai_LoadingTrends.IsRunning)
						{
							foreach (var fl in ((StackLayout)fl_Filter.Parent).Children.Where(w => w is FontLabel))
							{
								((FontLabel)fl).TextColor = DataManager.Options.Secondary;
							}

							fl_Filter.TextColor = DataManager.Options.Primary;
						}
					})
				});

				sl_FilterList.Children.Add(fl_Filter);
			}

			//Create News List
			sl_News = new StackLayout
			{
				BackgroundColor = DataManager.Options.PageBackground
			};
			if (dataManager.Options.PageBackgroundImageSource != null)
			{
				sl_News.BackgroundColor = Color.Transparent;
			}

			// Row 3 is the star-sized row, so the list takes the remaining height.
			g_Content.Children.Add(sl_News, 0, 3);
			// GetNews is async void. The constructor carries on once the request is awaited, and
			// the drawing that later reads lbl_NoNews is posted to the main thread.
			GetNews();

			// Created already running. The filter tap handlers read IsRunning from it.
			ai_LoadingTrends = new ActivityIndicator
			{
				Color = dataManager.Options.ActivityIndicatorColor,
				IsVisible = true,
				IsRunning = true,
				HorizontalOptions = LayoutOptions.Center,
				VerticalOptions = LayoutOptions.Center
			};

			// Shown only when not already visible, so an overlay the caller already shows keeps
			// its text. DrawNewsItems or a failed load hides it.
			if (OverlayController != null && !OverlayController.IsOverlayVisible())
			{
				OverlayController.ChangeOverlayText("Loading...");
				OverlayController.ShowOverlay();
			}


			// Hidden until DrawNewsItems finds nothing to draw. Its colour switches to the
			// text-on-dark colour when a background image is set.
			lbl_NoNews = new Label
			{
				IsVisible = false,
				Text = HelperMethods.GetTranslationText("No news", DataManager),
				FontSize = dataManager.Options.SecondaryTextSize,
				TextColor = this.DataManager.Options.PageBackgroundImageSource == null ? this.DataManager.Options.DarkText : this.DataManager.Options.AlternativeTextOnDarkBackground,
				HorizontalOptions = LayoutOptions.Center,
				VerticalOptions = LayoutOptions.Center,
				FontFamily = dataManager.Options.TextFamily
			};

			// Shares row 3 with sl_News and is added after it, so it draws over the list when
			// shown.
			g_Content.Children.Add(lbl_NoNews, 0, 3);
		}
		#endregion

		#region Methods

		/// <summary>
		/// Moves to another page and reloads it. +1 or -1 clears the cards at once, while 0 reloads
		/// the current page in place; the delete handler uses 0. Example: on page 0, +1 sets
		/// i_PageNo to 1, the label to "Page 2", and GetNews requests Page=2.
		/// </summary>
		private void SwitchPage(int increment)
		{
			if (increment != 0)
			{
				sl_News.Children.Clear();
			}

			if (OverlayController != null && !OverlayController.IsOverlayVisible())
			{
				OverlayController.ChangeOverlayText("Loading...");
				OverlayController.ShowOverlay();
			}

			// The page number and label change before the reload, so they show the new page while
			// the overlay is up.
			i_PageNo += increment;
			((Label)g_Navigate.Children[1]).Text = HelperMethods.GetTranslationText("Page", DataManager) + $" {i_PageNo + 1}";
			// GetNews is posted to the main thread rather than called inline.
			Device.BeginInvokeOnMainThread(async () =>
			{
				GetNews();
			});

		}
		/// <summary>
		/// This method is for updating the front end likes number
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private async void UpdateLikes(object sender, EventArgs e)
		{
			// The sender is g_LikedImg from DrawNewsItem. Its first child is the heart image, and
			// two Parent steps up is sl_Emotions, whose AutomationId holds the NewsId. Changing
			// that nesting in DrawNewsItem breaks this lookup.
			Grid g_LikedGrid = (Grid)sender;
			SvgCachedImage img_Liked = (SvgCachedImage)g_LikedGrid.Children.First();
			StackLayout sl_Icons = (StackLayout)img_Liked.Parent.Parent;

			// Returns quietly when the id is not among the current page's items.
			NewsListViewItem nlvi = l_ItemsToDraw.FirstOrDefault(t => t.NewsId.ToString() == sl_Icons.AutomationId);

			if (nlvi == null)
			{
				return;
			}

			// The count label is the first child of the sibling Grid whose ClassId is LikesNumber.
			Label lbl_Likes = (Label)((Grid)sl_Icons.Children.FirstOrDefault(t => t is Grid && t.ClassId == "LikesNumber")).Children.FirstOrDefault();

			//If it is unliked (0)
			if (nlvi.HasLiked == 0)
			{
				nlvi.Navigating = true;
				nlvi.HasLiked = 1;

				// The screen updates before the request. A null count becomes 1 on a like, while 4
				// becomes 5. The request's outcome does not change what is shown.
				nlvi.Likes = nlvi.Likes == null ? 1 : nlvi.Likes + 1;
				OnPropertyChanged("LikesNum");
				OnPropertyChanged("LikedIconURL");
				img_Liked.Source = nlvi.LikedIconURL;
				lbl_Likes.Text = nlvi.LikesNum;

				try
				{
					// Liking is a POST to this path, and unliking below is a DELETE to the same
					// path.
					var result = await DataManager.api.CallApiAsync<bool>($"/v1/news/Like?NewsId={nlvi.NewsItemId}&MultiUserId={DataManager.MultiUser.MultiUserId}", Bravatec.Xamarin.Forms.RequestMethod.POST);

					if (result.Result) // If the api call was successful
					{
						nlvi.Navigating = false;
					}
				}
				catch
				{
					DataManager.APIFaultMessage($"News/Like");
				}
				finally
				{
					// Cleared in finally, so Navigating ends false after success, failure or an
					// exception.
					nlvi.Navigating = false;
				}
			}
			else //If it is liked (Is 1)
			{
				nlvi.Navigating = true;
				nlvi.HasLiked = 0;
				// A null count becomes 0 on an unlike, while 5 becomes 4.
				nlvi.Likes = nlvi.Likes == null ? 0 : nlvi.Likes - 1;
				OnPropertyChanged("LikesNum");
				OnPropertyChanged("LikedIconURL");
				img_Liked.Source = nlvi.LikedIconURL;
				lbl_Likes.Text = nlvi.LikesNum;

				try
				{
					var result = await DataManager.api.CallApiAsync<bool>($"/v1/news/Like?NewsId={nlvi.NewsItemId}&MultiUserId={DataManager.MultiUser.MultiUserId}", Bravatec.Xamarin.Forms.RequestMethod.DELETE);

					if (result.Result) // If the api call was successful
					{
						nlvi.Navigating = false;
					}
				}
				catch
				{
					DataManager.APIFaultMessage($"News/Unlike");
				}
				finally
				{
					nlvi.Navigating = false;
				}
			}
		}

		/// <summary>
		/// Lets callers outside this class raise PropertyChanged on this view for any property
		/// name.
		/// </summary>
		internal void UpdateComments(string property)
		{
			OnPropertyChanged(property);
		}

		//Draws the newslist
		internal void DrawNewsList()
		{
			// First, profile image urls are fetched for the page's authors. For ids 12 and 40 the
			// query is "Id=12&Id=40&", with the trailing '&' left in place. The call blocks until
			// it answers. On failure d_userUrls keeps its previous contents, and cards without a
			// url show initials.
			if (l_multiUserIds.Count != 0)
			{
				try
				{
					string s_Query = "";
					for (int i = 0; i < l_multiUserIds.Count; i++)
					{
						s_Query += "Id=" + l_multiUserIds[i] + "&";
					}
					var t = Task.Run(async () => await DataManager.api.CallApiAsync<Dictionary<int, string>>($"/v1/profile/Profile?" + s_Query, Bravatec.Xamarin.Forms.RequestMethod.GET));

					if (t.Result.Result)
					{
						d_userUrls = t.Result.Response;
					}
				}
				catch(Exception error)
				{
					error.ToString();
					DataManager.APIFaultMessage($"Profile/Profile");
				}
			}

			try
			{
				// A null search box gives an empty string, which every text contains, so only the
				// Active check then filters.
				string s_SearchText = e_Search?.Text != null ? e_Search?.Text.ToLower() : "";

				// Cleared before the rebuild, so only this load's items remain for the tap
				// handlers.
				l_ItemsToDraw.Clear();

				//Sort messages by priority
				foreach (var news in l_News.Where(w => w.Active == 1 && (w.NewsTitle.ToLower().Contains(s_SearchText.ToLower()) || w.NewsContent.ToLower().Contains(s_SearchText.ToLower()) || w.Caption.ToLower().Contains(s_SearchText.ToLower()))).OrderBy(o => {
					// Sort key: posts without a Priority get int.MaxValue and go last. Example:
					// priorities 2, null, 1 draw in the order 1, 2, null. OrderBy keeps the API
					// order among equal keys.
					if (o.Priority == null)
					{
						return int.MaxValue;
					}
					else
					{
						return o.Priority ?? int.MaxValue;
					}
				}))
				{
					// Every post that passes the filter is appended here. Nothing in this method
					// clears the list.
					l_DrawnNews.Add(news);
					// Text is decoded first, then the entity sequences are replaced in a set
					// order. "&nbsp;??" goes before "&nbsp;" so the longer form is caught whole.
					// Title and caption also turn "<br>" into a newline, while content keeps it. A
					// null Priority becomes 0.
					NewsListViewItem nlvi = new NewsListViewItem(DataManager.Options)
					{
						Active = news.Active,
						AllowComments = news.AllowComments,
						Author = StringExtentions.DecodeEncodedNonAsciiCharacters(news.Author),
						Caption = StringExtentions.DecodeEncodedNonAsciiCharacters(news.Caption).Replace("<br>", "\n").Replace("&nbsp;??", " ").Replace("&nbsp;", " ").Replace("&amp;", "&").Replace("&gt;", ">").Replace("&lt;", "<"),
						CreateDate = news.CreateDate,
						CreateId = news.CreateId,
						GlobalNews = news.GlobalNews,
						HasRead = news.HasRead,
						MultiId = news.MultiId,
						NewsContent = StringExtentions.DecodeEncodedNonAsciiCharacters(news.NewsContent).Replace("&nbsp;??", " ").Replace("&nbsp;", " ").Replace("&amp;", "&").Replace("&gt;", ">").Replace("&lt;", "<"),
						NewsId = news.NewsId,
						NewsTitle = StringExtentions.DecodeEncodedNonAsciiCharacters(news.NewsTitle).Replace("<br>", "\n").Replace("&nbsp;??", " ").Replace("&nbsp;", " ").Replace("&amp;", "&").Replace("&gt;", ">").Replace("&lt;", "<"),
						NewsType = news.NewsType,
						NoOfComments = news.NoOfComments,
						NoOfLikes = news.NoOfLikes,
						ReadDate = news.ReadDate,
						DataManager = DataManager,
						HasLiked = news.HasLiked,
						ThumbnailUrl = news.ThumbnailUrl,
						ThumbnailResourceId = news.ThumbnailResourceId,
						ThumbnailFileName = news.ThumbnailFileName,
						ThumbnailContentURL = news.ThumbnailContentURL,
						ThumbnailHeight = 0,


						Priority = (news.Priority == null ? 0 : news.Priority),
						Live_Start_Date = news.Live_Start_Date,
						Live_End_Date = news.Live_End_Date,

						Position = news.Position,
						Site = news.Site,
						CanBeDeleted = DataManager.MultiUser.MultiUserId == news.CreateId || (NewsAdmin && DataManager.MultiUser.MultiId != 34147),
						CellHeight = screenHeight,
						BackgroundColour = DataManager.Options.PageBackground,
						NewsTypeText = "COMPANY NEWS",
						NewsTypeBackgroundColor = DataManager.Options.Primary,
						PlaceholderMuId = DataManager.MultiUser.MultiUserId == 2090299,
						newsClass = this,
						CommentsVisible = false,
						OnScreen = false,
						BodyBGColor = DataManager.Options.BodyBGColor,
						_api = DataManager.api
					};

					// Only NewsPage and CampusChannel parents get the likes, comments and menu
					// row. Elsewhere g_Actions stays hidden.
					if (parent != null)
					{
						if (parent is NewsPage || parent is CampusChannel)
						{
							nlvi.CommentsVisible = true;
						}
					}

					// Initials come from the first two space-separated words of Author, e.g. "Jane
					// Q Doe" gives "JQ". An Author that is empty or only spaces gives none.
					string[] author = news.Author.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);

					nlvi.UserInitials = author.Length > 0 ? author[0].Substring(0, 1) : "";
					if (author.Length > 1)
					{
						nlvi.UserInitials += author[1].Substring(0, 1);
					}
					
					news.Paged = 1;

					l_ItemsToDraw.Add(nlvi);
				}

				//Mark as read
				var l_IdResults = l_ItemsToDraw.Select(t => t.NewsId).ToList();
				// Every item built here is reported as read in one blocking call, before any card
				// is drawn.
				MarkNewsRead(l_IdResults);

				// Previous shows on every page after the first.
				if (i_PageNo == 0)
				{
					((Label)g_Navigate.Children[0]).IsVisible = false;
				}
				else
				{
					((Label)g_Navigate.Children[0]).IsVisible = true;
				}
				// Next shows only when a full 10 items were built. Inactive and non-matching posts
				// are dropped first, so 10 posts from the API with 2 inactive give 8 items and no
				// Next.
				if (l_ItemsToDraw.Count < 10)
				{
					((Label)g_Navigate.Children[2]).IsVisible = false;
				}
				else
				{
					((Label)g_Navigate.Children[2]).IsVisible = true;
				}

				//Get the thumbnail urls
				List<NewsListViewItem> l_ThumbnailRes = l_ItemsToDraw.Where(w => w.ThumbnailResourceId != null).ToList();
				// Items with a thumbnail resource go through GetThumbnailUrls, which draws once it
				// is done. Otherwise the cards are drawn now. Both paths end in DrawNewsItems.
				if (l_ThumbnailRes != null && l_ThumbnailRes.Count > 0)
				{
					GetThumbnailUrls(l_ThumbnailRes);
				}
				else //Draw the news items
				{
					DrawNewsItems();
				}

			}
			catch(Exception error)
			{
				// Any exception while building is reported here and the overlay is hidden; this
				// includes one thrown from GetThumbnailUrls.
				DataManager.GenericFaultHandling(error);
				if (OverlayController != null && OverlayController.IsOverlayVisible())
				{
					OverlayController.HideOverlay();
				}
			}
		}

		//Adds all the items that are pushed on to the list
		public void DrawNewsItems()
		{
			// Posted to the main thread because it rebuilds sl_News. The whole card list is
			// replaced each time.
			Device.BeginInvokeOnMainThread(() =>
			{
				sl_News.Children.Clear();

				if (l_ItemsToDraw.Count > 0)
				{
					foreach (NewsListViewItem nlvi in l_ItemsToDraw)
					{
						Grid g_Item = DrawNewsItem(nlvi);

						TapGestureRecognizer tgr = new TapGestureRecognizer();
						// Card taps go to NewsItemClicked, which reads the NewsId from the card's
						// ClassId.
						tgr.Tapped += NewsItemClicked;
						g_Item.GestureRecognizers.Add(tgr);
						sl_News.Children.Add(g_Item);
					}
				}
				else
				{
					// Only this path shows the label. RefreshNews hides it again, and a later
					// non-empty draw leaves it as it is.
					lbl_NoNews.IsVisible = true;
				}

				// Scrolls back to the top after each redraw. The returned task is not awaited.
				sv_Content.ScrollToAsync(0, 0, true);

				if (OverlayController != null && OverlayController.IsOverlayVisible())
				{
					OverlayController.HideOverlay();
				}
			});
		}

		/// <summary>
		/// Builds one card Grid. Rows are 0 for the pin marker (only when OverrideOrder_Priority is
		/// not 0), 1 author, 2 title, 3 media, 4 caption and 5 actions. ClassId carries the NewsId
		/// for NewsItemClicked.
		/// </summary>
		public Grid DrawNewsItem(NewsListViewItem newsItem)
		{
			// A tap on the media runs ViewFullScreenNewsItem directly, whatever the NewsType.
			ContentView cv = new ContentView
			{
				AutomationId = "nws_Item",
				Content = newsItem.MediaView,
				GestureRecognizers =
				{
					new TapGestureRecognizer
					{
						Command = newsItem.ViewFullScreenNewsItem
					}
				}
			};

			Grid g_Front = new Grid
			{
				Margin = new Thickness(0, 0, 0, 10),
				BackgroundColor = newsItem.BodyBGColor,
				ClassId = newsItem.NewsId.ToString()
			};
			g_Front.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });
			g_Front.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });
			g_Front.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });
			g_Front.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });
			g_Front.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });
			g_Front.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });

			// The columns are avatar 60, name star, type/description auto, archive 50 only when
			// deletable, then 5. The description below spans columns 2 and 3, which is auto plus
			// 50 when deletable and auto plus 5 otherwise.
			Grid g_Author = new Grid
			{
				Margin = new Thickness(0, 10)
			};
			g_Author.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(60, GridUnitType.Absolute) });
			g_Author.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
			g_Author.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Auto) });
			if (newsItem.CanBeDeleted)
			{
				g_Author.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(50, GridUnitType.Absolute) });
			}
			g_Author.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(5, GridUnitType.Absolute) });
			g_Author.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });
			g_Author.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });

			// Hidden unless CommentsVisible, which DrawNewsList sets for NewsPage and
			// CampusChannel parents. The columns hold likes, comments, archive (the star column)
			// and the menu.
			Grid g_Actions = new Grid
			{
				Padding = 5,
				IsVisible = newsItem.CommentsVisible,
				ClassId = "Buttons"
			};
			g_Actions.RowDefinitions.Add(new RowDefinition { Height = new GridLength(50, GridUnitType.Absolute) });
			g_Actions.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Auto) });
			g_Actions.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Auto) });
			g_Actions.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
			g_Actions.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Auto) });

			// Always built, but added to the card only when no profile url is found below.
			Button Author_Placholder = new Button
			{
				HorizontalOptions = LayoutOptions.Center,
				VerticalOptions = LayoutOptions.Start,
				HeightRequest = 44,
				WidthRequest = 44,
				CornerRadius = 22,
				BorderColor = Color.Transparent,
				BorderWidth = 0,
				BackgroundColor = Color.FromHex("C9005C"),
				TextColor = Color.White,
				FontSize = 11,
				Text = newsItem.UserInitials,
				IsVisible = true,
				Margin = new Thickness(5, 0, 5, 5)
			};

			// d_userUrls is only set when the profile call succeeds, so it is null if that call
			// failed or no authors were collected, and the url is then null. A missing CreateId
			// yields a default pair whose Value is null. Either falls back to the initials button.
			string url = d_userUrls?.Where(w => w.Key == newsItem.CreateId).FirstOrDefault().Value;
			if (!string.IsNullOrEmpty(url))
			{
				// The profile image spans both author rows in column 0, the same cell the initials
				// button would use.
				Bravatec.Xamarin.Forms.ImageCircle Author_Image = new Bravatec.Xamarin.Forms.ImageCircle
				{
					Source = ImageSource.FromUri(new Uri(url)),
					VerticalOptions = LayoutOptions.Center,
					HorizontalOptions = LayoutOptions.Center,
					Aspect = Aspect.AspectFill,
					ClassId = "unchanged",
					BorderColor = Color.White,
					BorderWidth = 2,
					WidthRequest = 44,
					HeightRequest = 44,
					DownsampleToViewSize = true
				};
				g_Author.Children.Add(Author_Image, 0, 1, 0, 2);
			}
			else
			{
				g_Author.Children.Add(Author_Placholder, 0, 1, 0, 2);
			}


			Label lbl_AuthorName = new Label
			{
				HorizontalOptions = LayoutOptions.FillAndExpand,
				FontSize = this.DataManager.Options.SecondaryTextSize,
				LineBreakMode = LineBreakMode.TailTruncation,
				VerticalTextAlignment = TextAlignment.End,
				VerticalOptions = LayoutOptions.End,
				Text = newsItem.NewsOwner,
				TextColor = newsItem.TextColour,
				FontFamily = this.DataManager.Options.TextFamilyBold
			};
			// The name sits in row 0 and the position in row 1, both in the star column.
			g_Author.Children.Add(lbl_AuthorName, 1, 0);
			Label lbl_Position = new Label
			{
				HorizontalOptions = LayoutOptions.FillAndExpand,
				FontSize = this.DataManager.Options.SmallTextSize,
				LineBreakMode = LineBreakMode.TailTruncation,
				VerticalTextAlignment = TextAlignment.Start,
				VerticalOptions = LayoutOptions.Start,
				Text = newsItem.PositionAtSite,
				TextColor = newsItem.TextColour,
				FontFamily = this.DataManager.Options.TextFamily
			};
			g_Author.Children.Add(lbl_Position, 1, 1);

			// The frame and its inner label both start hidden.
			Frame f_NewspostType = new Frame
			{
				Padding = 0,
				CornerRadius = 5,
				HeightRequest = 22,
				HasShadow = false,
				IsVisible = false,
				Content = new Label
				{
					HorizontalOptions = LayoutOptions.FillAndExpand,
					FontSize = this.DataManager.Options.PrimaryTextSize,
					VerticalOptions = LayoutOptions.Center,
					Margin = new Thickness(5, 0),
					IsVisible = false,
					Text = newsItem.NewsTypeText,
					TextColor = Color.White,
					HorizontalTextAlignment = TextAlignment.Center,
					FontFamily = this.DataManager.Options.TextFamilyLight
				}
			};
			g_Author.Children.Add(f_NewspostType, 2, 0);

			Label lbl_News_Description = new Label
			{
				Margin = new Thickness(5, 0),
				HorizontalOptions = LayoutOptions.FillAndExpand,
				FontSize = this.DataManager.Options.PrimaryTextSize,
				LineBreakMode = LineBreakMode.TailTruncation,
				HorizontalTextAlignment = TextAlignment.End,
				Text = newsItem.DescriptionText,
				TextColor = newsItem.TextColour,
				FontFamily = this.DataManager.Options.TextFamilyLight
			};

			// Spans columns 2 and 3 and both rows, to the right of the name and position.
			g_Author.Children.Add(lbl_News_Description, 2, 4, 0, 2);

			BoxView bx_AuthorLine = new BoxView
			{
				HeightRequest = 1,
				HorizontalOptions = LayoutOptions.FillAndExpand,
				VerticalOptions = LayoutOptions.End,
				BackgroundColor = newsItem.BackgroundColour
			};
			// A one-pixel line across columns 0 to 3 at the bottom of row 1, in the page
			// background colour.
			g_Author.Children.Add(bx_AuthorLine, 0, 4, 1, 2);

			#region Delete
			// The archive button appears only for deletable items: the post's creator, or a news
			// admin under the condition set in DrawNewsList.
			if (newsItem.CanBeDeleted)
			{
				Frame f_ArchiveBtnBorder = new Frame
				{
					ClassId = "Archive",
					HasShadow = false,
					HeightRequest = 40,
					WidthRequest = 40,
					IsClippedToBounds = true,
					BackgroundColor = this.DataManager.Options.Primary,
					Padding = 0,
					HorizontalOptions = LayoutOptions.End,
					Margin = 5,
					AutomationId = "nws_RemoveItemBtn",
					VerticalOptions = LayoutOptions.Center
				};

				var g_Archive = new Grid { Padding = 0, Margin = 0 };
				g_Archive.Children.Add(new SvgCachedImage
				{
					Source = SvgImageSource.FromResource($"Bravatec.Xamarin.Shell.Images.icon_archive.svg"),
					HorizontalOptions = LayoutOptions.Fill,
					VerticalOptions = LayoutOptions.Fill,
					DownsampleToViewSize = true,
					HeightRequest = 30,
					Margin = 0
				});
				g_Archive.Children.Add(new BoxView
				{
					BackgroundColor = Color.Transparent,
					HorizontalOptions = LayoutOptions.Fill,
					VerticalOptions = LayoutOptions.Fill,
					HeightRequest = 30
				});


				f_ArchiveBtnBorder.GestureRecognizers.Add(new TapGestureRecognizer
				{
					Command = new Command(() =>
					{
						Device.BeginInvokeOnMainThread(async () =>
						{
							// Stops unless the user confirms.
							if (!await Application.Current.MainPage.DisplayAlert(HelperMethods.GetTranslationText("Confirm", DataManager), HelperMethods.GetTranslationText("Are you sure that you want to delete", DataManager) + "?", HelperMethods.GetTranslationText("Yes", DataManager), HelperMethods.GetTranslationText("No", DataManager)))
							{
								return;
							}
							// The item leaves l_ItemsToDraw, and the current page is reloaded
							// through SwitchPage(0) before the archive request is sent.
							l_ItemsToDraw.Remove(newsItem);
							SwitchPage(0);
							// Archiving is a PATCH of the post with Active set to 0. When News/All
							// later returns the post with Active 0, DrawNewsList skips it.
							News_View nw = new News_View
							{
								NewsId = newsItem.NewsId,
								NewsTitle = newsItem.NewsTitle,
								NewsType = newsItem.NewsType,
								NewsContent = newsItem.NewsContent,
								Caption = newsItem.Caption,
								Active = 0,
								AllowComments = newsItem.AllowComments
							};

							// For media posts, NewsContent is cut to the part after the first '_'
							// up to the first '?'. Example: "abc_clip.mp4?x=1" becomes "clip.mp4".
							// Without a '?', Substring throws, the empty catch ignores it, and the
							// content is sent unchanged. Without an '_', the cut starts at index
							// 0.
							if ((new string[] { "Image", "Video", "Audio" }).Contains(nw.NewsType))
							{
								try
								{
									string s_FileName = nw.NewsContent.Substring(nw.NewsContent.IndexOf("_") + 1);
									s_FileName = s_FileName.Substring(0, s_FileName.IndexOf("?"));
									nw.NewsContent = s_FileName;
								}
								catch
								{

								}
							}

							try
							{
								// Blocks until the PATCH answers. The returned bool is not
								// checked.
								var t = Task.Run(async () => await DataManager.api.CallApiAsync<bool>($"/v1/news/NewsId", Bravatec.Xamarin.Forms.RequestMethod.PATCH, nw)).Result;
								try
								{
									// When the menu data is a MainMenuV2, its own news list is
									// reloaded too. Errors there are ignored.
									if (DataManager?.Options?.MenuData is Menu.MainMenuV2 V2)
									{
										V2.GetNews();
									}
									
								}
								catch
								{

								}
							}
							catch
							{
								DataManager.APIFaultMessage($"News/NewsId");
							}
						});
					})
				});

				f_ArchiveBtnBorder.Content = g_Archive;
				g_Actions.Children.Add(f_ArchiveBtnBorder, 2, 0);
			}
			#endregion

			// The pin marker is a 25-wide icon column followed by the "Pinned" label, 30 high.
			Grid g_PinnedNews = new Grid
			{
				Padding = 0
			};
			g_PinnedNews.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(25, GridUnitType.Absolute) });
			g_PinnedNews.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Auto) });
			g_PinnedNews.RowDefinitions.Add(new RowDefinition { Height = new GridLength(30, GridUnitType.Absolute) });
			SvgCachedImage pinImage = new SvgCachedImage
			{
				Source = SvgImageSource.FromResource($"Bravatec.Xamarin.Shell.Images.pin.svg"),
				Margin = new Thickness(10, 2, 0, 0)
			};

			g_PinnedNews.Children.Add(pinImage, 0, 0);

			g_PinnedNews.Children.Add(new Label
			{
				Text = "Pinned",
				FontFamily = this.DataManager.Options.TextFamilyBold,
				FontSize = this.DataManager.Options.PrimaryTextSize,
				TextColor = Color.Black,
				VerticalTextAlignment = TextAlignment.Center
			}, 1, 0);

			Grid g_NewsContent = new Grid
			{
				Padding = 8
			};
			g_NewsContent.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });

			#region Heading title
			Label lbl_Heading = new Label
			{
				TextColor = newsItem.TextColour,
				HorizontalTextAlignment = TextAlignment.Start,
				HorizontalOptions = LayoutOptions.FillAndExpand,
				FontSize = this.DataManager.Options.SecondaryTextSize,
				Text = newsItem.TitleText,
				FontFamily = this.DataManager.Options.TextFamilyBold
			};
			g_NewsContent.Children.Add(lbl_Heading, 0, 0);
			#endregion
			#region Caption and description
			// A tap on the caption runs the item's CaptionClick command.
			Grid g_Caption = new Grid();
			TapGestureRecognizer tgr_Caption = new TapGestureRecognizer();
			g_Caption.GestureRecognizers.Add(tgr_Caption);
			tgr_Caption.Command = newsItem.CaptionClick;

			Label lbl_NewsDescription_and_Caption = new Label
			{
				TextColor = newsItem.TextColour,
				HorizontalOptions = LayoutOptions.FillAndExpand,
				FormattedText = newsItem.NewsDescriptionStripped,
				Margin = newsItem.CaptionDescriptionMargin,
				FontSize = this.DataManager.Options.SmallTextSize,
				HorizontalTextAlignment = TextAlignment.Start
			};
			g_Caption.Children.Add(lbl_NewsDescription_and_Caption, 0, 0);


			// Placed in row 0 of g_Actions, spanning its first three columns, at the top.
			BoxView bx_BreakLine = new BoxView
			{
				HeightRequest = 1,
				HorizontalOptions = LayoutOptions.FillAndExpand,
				VerticalOptions = LayoutOptions.StartAndExpand,
				BackgroundColor = newsItem.BackgroundColour
			};
			Grid.SetRow(bx_BreakLine, 0);
			Grid.SetColumnSpan(bx_BreakLine, 3);
			g_Actions.Children.Add(bx_BreakLine);

			#endregion
			#region Emotions
			// AutomationId holds the NewsId so UpdateLikes can find the item from the tapped
			// heart. ClassId only names the group.
			StackLayout sl_Emotions = new StackLayout
			{
				Orientation = StackOrientation.Horizontal,
				Spacing = 5,
				Margin = new Thickness(0, 0, 10, 0),
				HorizontalOptions = LayoutOptions.StartAndExpand,
				ClassId = "Emotions",
				AutomationId = newsItem.NewsId.ToString()
			};

			Label lbl_LikeOrLiked = new Label
			{
				VerticalOptions = LayoutOptions.Center,
				HorizontalOptions = LayoutOptions.CenterAndExpand,
				FontSize = this.DataManager.Options.PrimaryTextSize,
				FontFamily = this.DataManager.Options.TextFamily,
				TextColor = newsItem.TextColour,
				Text = newsItem.LikeOrLiked,
				AutomationId = "nws_LikeLbl"
			};

			SvgCachedImage img_Liked = new SvgCachedImage
			{
				Aspect = Aspect.Fill,
				Margin = new Thickness(0, 5),
				WidthRequest = 40,
				Source = newsItem.LikedIconURL
			};

			// The like tap target. UpdateLikes expects the heart image to be this Grid's first
			// child.
			Grid g_LikedImg = new Grid { AutomationId = "nws_LikeImg", ClassId = "LikedImage" };
			g_LikedImg.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(40, GridUnitType.Absolute) });
			g_LikedImg.Children.Add(img_Liked);
			sl_Emotions.Children.Add(g_LikedImg);

			Label lbl_Likes = new Label
			{
				VerticalOptions = LayoutOptions.Center,
				HorizontalOptions = LayoutOptions.CenterAndExpand,
				FontSize = this.DataManager.Options.PrimaryTextSize,
				FontFamily = this.DataManager.Options.TextFamily,
				Text = newsItem.LikesNum,
				TextColor = newsItem.TextColour
			};

			// UpdateLikes finds the count label by the ClassId "LikesNumber".
			Grid LikesNumber = new Grid { AutomationId = "nws_NoOfLikes", ClassId = "LikesNumber" };
			LikesNumber.Children.Add(lbl_Likes);
			sl_Emotions.Children.Add(LikesNumber);

			g_Actions.Children.Add(sl_Emotions, 0, 0);
			#endregion
			#region Comments
			// Visible according to the item's ShowComments, and placed in column 1 next to the
			// likes.
			StackLayout sl_Comment = new StackLayout
			{
				AutomationId = "nws_Comment",
				Orientation = StackOrientation.Horizontal,
				Spacing = 5,
				HorizontalOptions = LayoutOptions.EndAndExpand,
				IsVisible = newsItem.ShowComments,
				ClassId = "Comments"
			};

			SvgCachedImage img_Comment = new SvgCachedImage
			{
				Source = SvgImageSource.FromResource($"Bravatec.Xamarin.Shell.Images.comment.svg"),
				Aspect = Aspect.Fill,
				Margin = new Thickness(0, 5),
				WidthRequest = 40
			};
			sl_Comment.Children.Add(img_Comment);

			Label lbl_NumberComments = new Label
			{
				VerticalOptions = LayoutOptions.Center,
				HorizontalOptions = LayoutOptions.CenterAndExpand,
				FontSize = 14,
				FontFamily = this.DataManager.Options.TextFamily,
				Text = newsItem.CommentsNum,
				TextColor = newsItem.TextColour
			};
			sl_Comment.Children.Add(lbl_NumberComments);
			g_Actions.Children.Add(sl_Comment, 1, 0);
			#endregion

			// The heart toggles the like. The count and the like text open the likes list. The
			// comment group opens NewsCommentsPage and passes the count label along.
			TapGestureRecognizer tgr_UpdateLikes = new TapGestureRecognizer();
			TapGestureRecognizer tgr_ViewLikes = new TapGestureRecognizer();
			TapGestureRecognizer tgr_ViewNewsComments = new TapGestureRecognizer();
			g_LikedImg.GestureRecognizers.Add(tgr_UpdateLikes);
			LikesNumber.GestureRecognizers.Add(tgr_ViewLikes);
			lbl_LikeOrLiked.GestureRecognizers.Add(tgr_ViewLikes);
			sl_Comment.GestureRecognizers.Add(tgr_ViewNewsComments);

			tgr_UpdateLikes.Tapped += UpdateLikes;
			tgr_ViewLikes.Command = newsItem.ViewLikesPage;
			tgr_ViewNewsComments.Command = new Command(async () => { await Application.Current.MainPage.Navigation.PushAsync(new NewsCommentsPage(DataManager, this, newsItem, lbl_NumberComments)); });

			//Ellipsis
			Frame f_More = new Frame
			{
				AutomationId = "nws_More",
				ClassId = newsItem.NewsId.ToString(),
				HasShadow = false,
				HeightRequest = 40,
				WidthRequest = 40,
				IsClippedToBounds = true,
				Padding = 0,
				HorizontalOptions = LayoutOptions.Center,
				Margin = 0,
				BackgroundColor = Color.Transparent
			};

			var g_More_Icon = new Grid { Padding = 0, Margin = 0, BackgroundColor = Color.Transparent };
			g_More_Icon.Children.Add(new CachedImage
			{
				Source = ImageSource.FromResource($"Bravatec.Xamarin.Shell.Images.MoreIcon.png"),
				HorizontalOptions = LayoutOptions.Fill,
				VerticalOptions = LayoutOptions.Fill,
				DownsampleToViewSize = true,
				WidthRequest = 15,
				HeightRequest = 15,
				Margin = 2,
			});
			TapGestureRecognizer tgr_More = new TapGestureRecognizer();
			f_More.Content = g_More_Icon;
			f_More.GestureRecognizers.Add(tgr_More);
			g_Actions.Children.Add(f_More, 3, 0);

			// The menu frame's ClassId holds the NewsId, which Tap_More_Tapped reads from the
			// sender.
			tgr_More.Tapped += Tap_More_Tapped;


			// Added without a position, so the pin marker lands in row 0.
			if (newsItem.OverrideOrder_Priority != 0)
			{
				g_Front.Children.Add(g_PinnedNews);
			}
			g_Front.Children.Add(g_Author, 0, 1);
			g_Front.Children.Add(g_NewsContent, 0, 2);
			g_Front.Children.Add(cv, 0, 3);
			g_Front.Children.Add(g_Caption, 0, 4);
			g_Front.Children.Add(g_Actions, 0, 5);



			#region ThankyouThings
			// The reaction bar is built hidden and spans rows 2 and 3, over the title and media.
			Frame f_ShowThanks = new Frame
			{
				IsVisible = false,
				Padding = 0,
				CornerRadius = 5,
				HeightRequest = 45,
				HasShadow = false,
				BorderColor = Color.LightGray,
				BackgroundColor = Color.White,
				HorizontalOptions = LayoutOptions.Start,
				VerticalOptions = LayoutOptions.End,
				Margin = new Thickness(10, 0, 0, 10)
			};

			StackLayout sl_Thanks = new StackLayout
			{
				Spacing = 5,
				Orientation = StackOrientation.Horizontal
			};

			// Each of the five reactions gets a two-row grid: an image on top and its name below.
			List<string> l_Reactions = new List<string> { "Like", "Love", "Haha", "Wow", "Sad" };
			foreach (string s_Reaction in l_Reactions)
			{
				Grid g_Reaction = new Grid
				{
					HeightRequest = 40
				};
				g_Reaction.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
				g_Reaction.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });
				g_Reaction.Children.Add(new CachedImage
				{
					DownsampleToViewSize = true,
					HeightRequest = 45,
					Source = new Uri("https://icons.cdn.example/genericforumicons/AppNews" + s_Reaction + ".png"),
					Aspect = Aspect.AspectFit
				});
				g_Reaction.Children.Add(new Label
				{
					Text = s_Reaction,
					VerticalOptions = LayoutOptions.Center,
					HorizontalOptions = LayoutOptions.CenterAndExpand,
					FontSize = this.DataManager.Options.SmallTextSize,
					FontFamily = this.DataManager.Options.TextFamily,
					TextColor = Color.LightGray
				}, 0, 1);
				sl_Thanks.Children.Add(g_Reaction);
			}

			f_ShowThanks.Content = sl_Thanks;
			// The arguments are left 0, right 1, top 2 and bottom 4, which covers column 0 and
			// rows 2 and 3.
			g_Front.Children.Add(f_ShowThanks, 0, 1, 2, 4);

			var bx_BreakLine2 = new BoxView
			{
				HeightRequest = 1,
				HorizontalOptions = LayoutOptions.FillAndExpand,
				VerticalOptions = LayoutOptions.End,
				BackgroundColor = newsItem.BackgroundColour
			};
			// A second line sits in row 5, at the bottom of the actions row.
			g_Front.Children.Add(bx_BreakLine2, 0, 5);

			#endregion

			return g_Front;
		}

		/// <summary>
		/// Finds the item from the frame's ClassId and offers a Report action.
		/// HelperMethods.ReportContent receives the post's id and a fixed type number, and its
		/// result picks which of two messages is shown.
		/// </summary>
		private void Tap_More_Tapped(object sender, EventArgs e)
		{
			Frame f_More = (Frame)sender;
			NewsListViewItem nlvi = l_ItemsToDraw.FirstOrDefault(t => t.NewsId.ToString() == f_More.ClassId);
			Device.BeginInvokeOnMainThread(async () =>
			{
				string selected = await Application.Current.MainPage.DisplayActionSheet("More Options", "Cancel", null, "Report");
				// Cancelling or dismissing the sheet gives a value other than "Report", so nothing
				// happens.
				if (selected == "Report")
				{
					bool status = HelperMethods.ReportContent(DataManager, nlvi.NewsId, 19);
					if (status)
					{
						await Application.Current.MainPage.DisplayAlert("News Post Reported", "This news post was successfully reported", "OK");
					}
					else
					{
						await Application.Current.MainPage.DisplayAlert("Reported", "This has been reported", "OK");
					}
				}
			});
		}
		/// <summary>
		/// Mark news as read
		/// </summary>
		/// <param name="NewsIds">List of news ids</param>
		private void MarkNewsRead(List<int> NewsIds)
		{
			// Query example: ids 3 and 7 give "&Id=3&Id=7" after the MultiUserId. An empty list
			// still posts, with no ids. The call blocks, its result is ignored, and an exception
			// is reported.
			string ids;
			try
			{
				ids = "";
				foreach (int i_id in NewsIds)
				{
					ids += $"&Id={i_id}";
				}
				var t = Task.Run(async () => await DataManager.api.CallApiAsync<bool>($"/v1/news/MarkAsRead?Multiuserid={DataManager.MultiUser.MultiUserId}{ids}", Bravatec.Xamarin.Forms.RequestMethod.POST)).Result;
			}
			catch
			{
				DataManager.APIFaultMessage($"News/MarkAsRead");
			}
		}

		/// <summary>
		/// Gets the thumbnail urls from news items that have thumbnails
		/// </summary>
		/// <param name="l_ThumbnailRes"></param>
		private void GetThumbnailUrls(List<NewsListViewItem> l_ThumbnailRes)
		{
			// Each name is ResourceId, then '_', then FileName. Resource 5 with file "cover" gives
			// "5_cover".
			List<string> Filenames = new List<string>();

			foreach (var news in l_ThumbnailRes)
			{
				Filenames.Add(news.ThumbnailResourceId + "_" + news.ThumbnailFileName);
			}

			// Each file name is sent as its own Filenames key, e.g. "Filenames=5_a.jpg&Filenames=9_b.jpg".
			var t = Task.Run(async () => await DataManager.api.CallApiAsync<List<KeyValueDatabaseObject>>($"/v1/news/AzureUrls?ContainerName=resources&Filenames={string.Join("&Filenames=", Filenames)}", Bravatec.Xamarin.Forms.RequestMethod.GET));
			if (t.Result.Result)
			{
				List<KeyValueDatabaseObject> l_Kvdos = t.Result.Response;
				foreach (var kvdo in l_Kvdos)
				{
					// Every ".jpg" is removed from a returned key before comparing, so the key
					// "5_cover.jpg" matches the item named "5_cover". Keys with no matching item
					// are skipped.
					NewsListViewItem nlvi = l_ThumbnailRes.FirstOrDefault(f => f.ThumbnailResourceId + "_" + f.ThumbnailFileName == kvdo.Key.Replace(".jpg", ""));
					if (nlvi != null)
					{
						// A post with empty NewsContent takes the url as its content. Otherwise
						// the url becomes the thumbnail, shown 100 high in place of the profile
						// icon.
						if (nlvi.NewsContent == "")
						{
							nlvi.NewsContent = kvdo.Value;
						}
						else
						{
							nlvi.ThumbnailContentURL = kvdo.Value;
							nlvi.ThumbnailHeight = 100;
							nlvi.ThumbnailContentShow = true;
							nlvi.ProfileIconShow = false;
						}
					}
				}

				// Draws whether or not the call succeeded. A thrown exception skips drawing and
				// reaches DrawNewsList's catch instead.
				DrawNewsItems();
			}
			else
			{
				//Something gone wrong
				DrawNewsItems();
			}
		}

		/// <summary>
		/// Reloads the current page from scratch. It keeps i_PageNo, resets l_DrawnNews and the
		/// items, hides the no-news label, and lets the Start an Article tap work again.
		/// </summary>
		internal void RefreshNews()
		{
			if (OverlayController != null && !OverlayController.IsOverlayVisible())
			{
				OverlayController.ChangeOverlayText("Loading...");
				OverlayController.ShowOverlay();
			}

			b_StopSpam = false;
			lbl_NoNews.IsVisible = false;
			l_DrawnNews = new List<NewsWithReadFlag>();
			l_ItemsToDraw.Clear();
			GetNews();
		}
		private async void GetNews() //Get list of news
		{
			// From is RollingNewsCutOffDays before now; 30 gives now minus 30 days. When the
			// option is null, From is two years before now.
			DateTime to = DateTime.Now;
			DateTime from = this.DataManager.Options.RollingNewsCutOffDays == null ? from = to.AddYears(-2): from = to - TimeSpan.FromDays((double)this.DataManager.Options.RollingNewsCutOffDays);

			// Always asks for 10 posts. Page is one-based, so i_PageNo 0 requests Page=1.
			string qstring = $"PageSize=10&Page={i_PageNo + 1}&StripCaptionHtml=false";
			// "HH" is the 24-hour clock; the quoted "%20" is written as it is, for the space in the URL.
			qstring += $"&From=" + from.ToString("yyyy-MM-dd'%20'HH-mm-ss");
			qstring += $"&To=" + to.ToString("yyyy-MM-dd'%20'HH-mm-ss");

			try
			{
				// Awaited, so the calling thread is free meanwhile. Both a false Result and an
				// exception report the fault and hide the overlay.
				var t = await DataManager.api.CallApiAsync<List<NewsWithReadFlag>>($"/v1/News/All?{qstring}", Bravatec.Xamarin.Forms.RequestMethod.GET);
				if (t.Result)
				{
					GetNewsCompleted(t.Response);
				}
				else
				{
					DataManager.APIFaultMessage($"News/All");
					if (OverlayController != null && OverlayController.IsOverlayVisible())
					{
						OverlayController.HideOverlay();
					}
				}
			}
			catch
			{
				DataManager.APIFaultMessage($"News/All");
				if (OverlayController != null && OverlayController.IsOverlayVisible())
				{
					OverlayController.HideOverlay();
				}
			}
		}

		private void GetNewsCompleted(List<NewsWithReadFlag> result)
		{
			try
			{
				// Replaces l_News with the new page. A null result makes the loop throw, and the
				// catch below handles it.
				l_News = result;

				l_multiUserIds.Clear();

				foreach (var news in l_News)
				{
					// Posts with no Live_Start_Date take their CreateDate instead.
					if (news.Live_Start_Date == null)
					{
						news.Live_Start_Date = news.CreateDate;
					}

					// Collects each creator id once, for the profile lookup in DrawNewsList.
					if (!l_multiUserIds.Contains(news.CreateId))
					{
						l_multiUserIds.Add(news.CreateId);
					}
				}

				// Drawing and opening the requested post both run on the main thread, in that
				// order.
				Device.BeginInvokeOnMainThread(() =>
				{
					DrawNewsList();

					if (i_NewsIdToLoad > 0)
					{
						// Looked up only in this page's l_News. If the post is not there, null is
						// passed on.
						NewsWithReadFlag news = l_News.FirstOrDefault(f => f.NewsId == i_NewsIdToLoad);
						i_NewsIdToLoad = 0;

						HelperMethods.OpenNewsItem(DataManager, news);
					}
				});
			}
			catch (Exception ex)
			{
				DataManager.GenericFaultHandling(ex);
			}
		}

		private void NewsItemClicked(object sender, EventArgs e)
		{
			// The sender is a card Grid whose ClassId is the NewsId. Only Text posts open full
			// screen from a card tap; media opens from its own media view.
			int i_Newsid = int.Parse(((Grid)sender).ClassId);
			NewsListViewItem nlvi = l_ItemsToDraw.FirstOrDefault(t => t.NewsId == i_Newsid);

			DataManager.RecordActivity(34, "News - Item Selected - NewsId:" + nlvi.NewsId.ToString());

			if (nlvi.NewsType == "Text")
			{
				nlvi.ViewFullScreenNewsItem.Execute(nlvi);
			}
		}

		/// <summary>
		/// Shows the popover for a person tagged in a post's HTML. The member id comes from
		/// data-muid on the node, or from its parent span when the node is text. Text under
		/// anything else, or a missing id, ends quietly.
		/// </summary>
		internal async void ShowNewsTagPopover(int NewsId, HtmlNode Tag)
		{
			try
			{
				string muid = "0";
				if (Tag.Name == "#text")
				{
					if (Tag.ParentNode != null && Tag.ParentNode.Name == "span")
					{
						muid = Tag.ParentNode.Attributes.FirstOrDefault(t => t.Name == "data-muid")?.Value;
					}
					else
					{
						return;
					}
				}
				else
				{
					muid = Tag.Attributes.FirstOrDefault(t => t.Name == "data-muid")?.Value;
				}

				if (string.IsNullOrWhiteSpace(muid))
				{
					return;
				}

				// Only a NewsPage parent loads tags and shows the popover.
				if (parent is NewsPage nP)
				{
					var t = await DataManager.api.CallApiAsync<List<News_Tag>>($"/v2/news/{NewsId}/tags?MultiId={DataManager.MultiUser.MultiId}&IncludeDescriptions=true", Bravatec.Xamarin.Forms.RequestMethod.GET);
					if (t.Result && t.Response.Count > 0)
					{
						// Picks the tag with Target_Type_Id 2 whose Target_Id, as text, equals the
						// member id. When none matches, the next line throws, the catch swallows
						// it, and no popover opens.
						var tag = t.Response.FirstOrDefault(f => f.Target_Type_Id == 2 && f.Target_Id.ToString() == muid);
						var names = tag.Name.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
						// Initials take the first and last words with a space between them. "Jane
						// Q Doe" gives "J D", "Jane" gives "J", and no words gives "".
						string initials = names.Count() > 1 ? names[0].Substring(0, 1) + " " + names[names.Count() - 1].Substring(0, 1) : names.Count() == 1 ? names[0].Substring(0, 1) : "";

						// The popover's Labels are filled in child order: initials, name,
						// position, site. The popover needs at least four Labels in that order.
						var labels = g_TagPopover.Children.Where(w => w is Label).ToList();

						((Label)labels[0]).Text = initials;
						((Label)labels[1]).Text = !string.IsNullOrWhiteSpace(tag.Name) ? tag.Name : "";
						((Label)labels[2]).Text = !string.IsNullOrWhiteSpace(tag.Position) ? tag.Position : "";
						((Label)labels[3]).Text = !string.IsNullOrWhiteSpace(tag.SiteName) ? tag.SiteName : "";

						// The overlay and the popover are shown together, as the reverse of the
						// hiding done before NewsCreate opens.
						this.bv_PopupOverlay.IsVisible = true;
						this.g_TagPopover.IsVisible = true;
					}
				}
			}
			catch(Exception error)
			{

			}
		}
		#endregion

		#region Reselector
		/// <summary>
		/// Picks AddContextTemplate for items that can be deleted and DefaultTemplate otherwise.
		/// The item must be a NewsListViewItem, or the cast throws.
		/// </summary>
		public class NewsDataTemplateSelector : DataTemplateSelector
		{
			public DataTemplate DefaultTemplate { get; set; }
			public DataTemplate AddContextTemplate { get; set; }

			protected override DataTemplate OnSelectTemplate(object item, BindableObject container)
			{
				if (!((NewsListViewItem)item).CanBeDeleted)
				{
					return DefaultTemplate;
				}
				else
				{
					return AddContextTemplate;
				}
			}
		}
		#endregion
	}
}
