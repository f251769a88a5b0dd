/*
 * Shows learning statistics for the descendants of a multi-user in a hierarchy: a horizontal strip
 * of summary cards, a search box with an optional failed-course filter, and a scrolling list where
 * each person has a stacked bar of failed, in-progress, complete and not-started course shares.
 * The constructor builds the layout and starts LoadDescStats, which waits for the shared product
 * list and then fetches the summary and the hierarchy. Loading runs as a chain: HierarchyInfo
 * fills the user list, empty site and position lists are fetched next, and then
 * CombinedStatsProductsQuery or its search variant requests course rows. The completion handlers
 * group those rows per user and pass them to DrawDescStats. Paging, search and drawn-item state
 * live in fields shared by the event handlers, and the page index, b_QueryRunning and the
 * spinner's visibility decide when a new request may start.
 */
using System;
using Xamarin.Forms;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Bravatec.Xamarin.Forms;
using Bravatec.Xamarin.Forms.Menu;
using FFImageLoading.Svg.Forms;
using Position = Bravatec.Core.Models.Onboarding.ThirdParty.Position;
namespace Bravatec.Xamarin.Shell{
	/// <summary>
	/// Every piece of loaded data, every paging counter and every view is an instance field, so one
	/// instance holds one on-screen list, and reloading for another user reuses it through
	/// LoadDescLoggedInUserStats.
	/// </summary>
	public class StatsDescendantsV2:MenuContainerPage{
		/// <summary>
		/// ParentPage is kept as object and is only used when it is a Stats page, to add the
		/// navigation buttons in row 0. DescStatsDrawn starts false and becomes true after each
		/// draw.
		/// </summary>
		public StatsDescendantsV2 (DataManager dataManager, object ParentPage):base(false){
			DataManager=dataManager;
			p_ParentPage=ParentPage;
			DescStatsDrawn=false;
			BackgroundColor=DataManager.Options.PageBackground;
			Padding=0;
			Title="Descendants Stats";
			// When the nav bar menu is shown, the back button is hidden.
			if(DataManager.Options.ShowNavBarMenu){	NavigationPage.SetHasBackButton(this,false);}
			if(DataManager.Options.BackgroundImage!=null){	this.BackgroundImageSource=DataManager.Options.BackgroundImage;}
			g_Main=new Grid{RowSpacing=0,ColumnSpacing=0,Padding=0,BackgroundColor=DataManager.Options.PageBackground};
			// Of the four rows, only the last takes the remaining height. Row 1 is collapsed to
			// zero height by the scroll handler.
			g_Main.RowDefinitions.Add(new RowDefinition(){Height=new GridLength(1,GridUnitType.Auto)});  //nav buttons; summary cards; search entry; list
			g_Main.RowDefinitions.Add(new RowDefinition(){Height=new GridLength(1,GridUnitType.Auto)});
			g_Main.RowDefinitions.Add(new RowDefinition(){Height=new GridLength(1,GridUnitType.Auto)});
			g_Main.RowDefinitions.Add(new RowDefinition(){Height=new GridLength(1,GridUnitType.Star)});
			// Nav buttons are added only for a Stats parent with a signed-in multi-user;
			// ScrollNavButtonIntoView and ChangeMyStatsLabel look for them as the first grid
			// child.
			if(p_ParentPage is Stats && DataManager.MultiUser!=null){
				g_Main.Children.Add(new StatsNavButtons(DataManager,(Stats)p_ParentPage,StatsPage.DescStats));
			}
			sl_Summary=new StackLayout{Orientation=StackOrientation.Horizontal,Spacing=20};
			// The fixed 150 height matches the 150-high cards built in CallDescendantsSummary.
			sv_SummaryScroller=new ScrollView{Content=sl_Summary,Orientation=ScrollOrientation.Horizontal,HorizontalScrollBarVisibility=ScrollBarVisibility.Always,HeightRequest=150,Padding=new Thickness(0,0,0,0),Margin=new Thickness(20,0,20,5),AutomationId="sts_dscv2_SummaryScroll"};
			g_Main.Children.Add(sv_SummaryScroller,0,1);
			// The opacity of this search-button content doubles as its enabled flag: 0.8 means
			// there is nothing to search, and 1 means the tap handler will run a search.
			Grid gr_Refresh=new Grid{Padding=0,Margin=0,Opacity=0.8};
			// Disabled until the first list draw finishes; DrawDescStats re-enables it.
			e_Search=new CustomEntry{BackgroundColor=Color.White,TextColor=DataManager.Options.DarkText,HeightRequest=40,IsEnabled=false,PlaceholderColor=DataManager.Options.PlaceholderTextColour,Placeholder=HelperMethods.GetTranslationText("Search (by name or position)", DataManager),VerticalOptions=LayoutOptions.CenterAndExpand,Keyboard=Keyboard.Create(KeyboardFlags.None),FontSize=dataManager.Options.PrimaryTextSize,AutomationId="sts_dscv2_EntrySearch"};
			// Any text makes the search button fully opaque, which makes it active.
			e_Search.TextChanged+=(sender,e) =>{
				gr_Refresh.Opacity=e.NewTextValue.Length>0?1:0.8;
				// Reset path: only after a search has run (b_CanResetSearch) does emptying the box
				// reload the unfiltered list from page 0 through CombinedStatsProductsQuery.
				// Typing and then deleting without searching just dims the button.
				if(e_Search.Text?.Length==0 && b_CanResetSearch==true){
					SearchTerm="";
					b_CanResetSearch=false;
					e_Search.IsEnabled=false;
					e_Search.Text="";								
					ai_Loading.IsVisible=true;
					ai_Loading.IsRunning=true;
					b_QueryRunning=true;
					i_CurrentPageIndex=0;
					sl_ListDescendants.Children.Clear();
					CombinedStatsProductsQuery();
				}
			};

			Frame fr_Entry=new Frame{BackgroundColor=Color.Transparent,HasShadow=false,Padding=new Thickness(10,0,0,0),Content=e_Search,HeightRequest=60,Margin=new Thickness(10,0,5,0)};



			// Clear button, overlaid on the entry in the same grid cell.
			Grid g_X=new Grid{Padding=0,Margin=new Thickness(15),HeightRequest=25,WidthRequest=25,IsClippedToBounds=true,VerticalOptions=LayoutOptions.Center,HorizontalOptions=LayoutOptions.End,BackgroundColor=Color.Transparent,AutomationId="sts_dscv2_Clear",GestureRecognizers={
					new TapGestureRecognizer{
						Command=new Command(x =>{
							// With b_CanResetSearch false, no search has run, so only the text is
							// cleared. Otherwise the fields are reset and setting Text to empty
							// fires TextChanged, whose reset path issues the reload; this handler
							// never queries itself.
							if(e_Search.Text?.Length>0){
								SearchTerm="";
								if(!b_CanResetSearch){e_Search.Text="";return;}
								e_Search.IsEnabled=false;
								e_Search.Text="";								
								ai_Loading.IsVisible=true;
								ai_Loading.IsRunning=true;
								b_QueryRunning=true;
								i_CurrentPageIndex=0;
							}
						})
					}
				},
				Children={
					new CachedImageExtended{Source=ImageSource.FromResource("Bravatec.Xamarin.Shell.Images.whiteOnGreyX.png"),HorizontalOptions=LayoutOptions.Fill,VerticalOptions=LayoutOptions.Fill,DownsampleToViewSize=true,HeightRequest=25,WidthRequest=25,Margin=0},
					new BoxView{BackgroundColor=Color.Transparent,HorizontalOptions=LayoutOptions.Fill,VerticalOptions=LayoutOptions.Fill,HeightRequest=25}
				}
			};

			gr_Refresh.Children.Add(new SvgCachedImage{Source=SvgImageSource.FromResource("Bravatec.Xamarin.Shell.Images.search.svg"),HorizontalOptions=LayoutOptions.Fill,VerticalOptions=LayoutOptions.Fill,DownsampleToViewSize=true,HeightRequest=30,Margin=5});
			gr_Refresh.Children.Add(new BoxView{BackgroundColor=Color.Transparent,HorizontalOptions=LayoutOptions.Fill,VerticalOptions=LayoutOptions.Fill,HeightRequest=30});
			Frame fr_Search=new Frame{HasShadow=false,HeightRequest=40,WidthRequest=40,IsClippedToBounds=true,BackgroundColor=dataManager.Options.Primary,Padding=0,HorizontalOptions=LayoutOptions.End,Margin=new Thickness(0,15,10,15),AutomationId="sts_dscv2_Search",Content=gr_Refresh};

			// The filter button is created here but is only inserted into g_Buttons after a draw,
			// when the configuration check in MobileHierarchyStatsQueryCompleted passes.
			fr_Filter=new Frame{HasShadow=false,HeightRequest=40,WidthRequest=40,IsClippedToBounds=true,BackgroundColor=dataManager.Options.Primary,Padding=0,HorizontalOptions=LayoutOptions.End,Margin=new Thickness(0,15,5,15),AutomationId="sts_dscv2_Filter",Content=
				             new SvgCachedImage{Source=SvgImageSource.FromResource("Bravatec.Xamarin.Shell.Images.filter.svg"),HorizontalOptions=LayoutOptions.Fill,VerticalOptions=LayoutOptions.Fill,DownsampleToViewSize=true,HeightRequest=30,Margin=5}
			             };
			fr_Filter.GestureRecognizers.Add(tap_Filter);

			tap_Filter.Tapped+=async(sender,e)=>{
				// DisplayActionSheet returns the chosen label, or "Cancel", or null when
				// dismissed; only "All" and "Failed" do anything.
				string s_option=await DisplayActionSheet("Filter", "Cancel", null, "All","Failed");
				// "All" makes no network call. It redraws, as a first call, from
				// l_AllParentRawData (every record fetched for this user so far) and re-enables
				// scroll paging.
				if(s_option=="All"){
					i_CurrentPageIndex=0;
					b_MoreDataToLoad=true;
					FailedCoursesFilter=false;
					ai_Loading.IsVisible=true;
					ai_Loading.IsRunning=true;
					b_ShowFailedCourses=false;
					b_ShowPartCourses=false;
					sl_ListDescendants.Children.Clear();
					DrawDescStats(l_AllParentRawData,true);
					// Scrolls to the last drawn row. Any exception thrown by the scroll call is
					// shown as an alert saying no one has courses.
					Device.BeginInvokeOnMainThread(()=>{
						try{
							sv_ListDescendants.ScrollToAsync(sl_ListDescendants.Children.LastOrDefault(),ScrollToPosition.End,false);
						}catch{
							DisplayAlert("Courses","No one with courses","OK");
						}


					});
				}else if(s_option=="Failed"){
					// "Failed" sets FailedCoursesFilter, which makes CombinedStatsProductsQuery
					// ask for failed courses in a single request and makes the scroll handler stop
					// paging.
					i_CurrentPageIndex=0;
					ai_Loading.IsVisible=true;
					ai_Loading.IsRunning=true;
					b_ShowFailedCourses=true;
					b_ShowPartCourses=false;
					FailedCoursesFilter=true;
					sl_ListDescendants.Children.Clear();
					CombinedStatsProductsQuery();
				}

			};

			// The entry and the clear button share column 0, and the search button sits in a
			// column one fifth as wide. A third column, fixed at 50 wide, is appended later for
			// the filter button.
			g_Buttons=new Grid{Padding=0,BackgroundColor=Color.Transparent,RowSpacing=2,ColumnDefinitions={
					new ColumnDefinition{Width=new GridLength(1,GridUnitType.Star)},																  
					new ColumnDefinition{Width=new GridLength(.2,GridUnitType.Star)}															  
				},Children={
					{fr_Entry               ,0,0},
					{g_X                    ,0,0},
					{fr_Search              ,1,0},       
				}
			};
			g_Main.Children.Add(g_Buttons,0,2);

			fr_Search.GestureRecognizers.Add(tap_Search);
			tap_Search.Tapped+=async(sender,e)=>{
				// Runs only when there is text (opacity 1). Dimming the button before the query
				// means a second tap does nothing until the text changes again.
				if(gr_Refresh.Opacity==1){
					// Setting b_CanResetSearch means that emptying the box later restores the full
					// list.
					b_CanResetSearch=true;
					l_ItemstoDraw=new List<DescStatsListItem>();
					sl_ListDescendants.Children.Clear();
					e_Search.IsEnabled=false;
					ai_Loading.IsVisible=true;
					ai_Loading.IsRunning=true;
					b_QueryRunning=true;
					gr_Refresh.Opacity=0.8;
					SearchTerm=e_Search.Text;
					SearchCombinedStatsProductsQuery(SearchTerm);
					// Press animation: shrink to 80% over 250 ms, pause 200 ms, then grow back.
					// The query has already been started and runs independently of it.
					await fr_Search.ScaleTo(0.8,250);
					await Task.Delay(200);
					await fr_Search.ScaleTo(1,250);
				}
			};


			// The list is a ScrollView over a StackLayout. DrawDescStats appends rows to it, and
			// its scroll position drives paging.
			g_Main.Children.Add(sv_ListDescendants=new ScrollView{BackgroundColor=dataManager.Options.PageBackground,AutomationId="sts_dscv2_Listview"},0,3);
			sv_ListDescendants.Content=sl_ListDescendants=new StackLayout{HorizontalOptions=LayoutOptions.Fill,VerticalOptions=LayoutOptions.FillAndExpand,BackgroundColor=dataManager.Options.PageBackground};
			sv_ListDescendants.Scrolled+=Lv_ListDescendants_Scrolled;

			// Overlay spanning all four rows; it starts hidden and fully transparent.
			g_Overlay=new Grid{IsVisible=false,BackgroundColor=Color.Black,Opacity=0,HorizontalOptions=LayoutOptions.FillAndExpand,VerticalOptions=LayoutOptions.FillAndExpand,
				Children={
					new Label{Text="Loading More Stats...",FontSize=DataManager.Options.SecondaryTextSize,FontFamily=dataManager.Options.TextFamily,TextColor=Color.White,HorizontalOptions=LayoutOptions.Center,HorizontalTextAlignment=TextAlignment.Center,VerticalOptions=LayoutOptions.Center}
				}
			};
			g_Main.Children.Add(g_Overlay,0,1,0,4);

			// The "No Stats" message and the spinner share the list row; the spinner starts
			// visible and running until the first draw.
			g_Main.Children.Add(lbl_NoStatsMsg=new Label{Text="No Stats",IsVisible=false,FontSize=dataManager.Options.SecondaryTextSize,FontFamily=dataManager.Options.TextFamily,TextColor=DataManager.Options.AlternativeTextOnDarkBackground,HorizontalOptions=LayoutOptions.Center,VerticalOptions=LayoutOptions.Center},0,3);
			g_Main.Children.Add(ai_Loading=new ActivityIndicator{Color=DataManager.Options.ActivityIndicatorColor,IsVisible=true,IsRunning=true,WidthRequest=30,HeightRequest=30, HorizontalOptions=LayoutOptions.Center,VerticalOptions=LayoutOptions.Center},0,3);

			// With a page background image, g_Main and the list are made transparent and layered
			// over the image in a wrapper grid, which becomes Content.
			if(dataManager.Options.PageBackgroundImageSource!=null){
				Grid g_BF=new Grid();
				g_Main.BackgroundColor=Color.Transparent;
				g_BF.Children.Add(new Image{Source=dataManager.Options.PageBackgroundImageSource,Aspect=Aspect.AspectFill});
				sv_ListDescendants.BackgroundColor=Color.Transparent;
				sl_ListDescendants.BackgroundColor=Color.Transparent;
				g_BF.Children.Add(g_Main);
				Content=g_BF;
			}else{
				Content=g_Main;
			}

			// tap_Course shows the tapped image's ClassId as an alert; no view in this page has it
			// attached.
			tap_Course.Tapped+=(sender,e) =>{
				CachedImageExtended image=(CachedImageExtended)sender;
				DisplayAlert("",image.ClassId,"OK");
			};
			// Loading starts only after the constructor has built every view the load chain
			// touches.
			LoadDescStats();
		}

		/// <summary>
		/// Polls every 500 ms on the UI timer. Returning true keeps the timer running until
		/// DataManager.l_ProductsUsed has entries; then the summary and list loads start once and
		/// the timer stops. If products never arrive, polling continues.
		/// </summary>
		void LoadDescStats(){
			Device.StartTimer(TimeSpan.FromMilliseconds(500),()=>{
				if(DataManager.l_ProductsUsed.Count==0){
					return true;
				}
				CallDescendantsSummary(DataManager.MultiUser.MultiUserId);
				LoadDescLoggedInUserStats();
				return false;
			});
		}
		/// <summary>
		/// The summary row reappears near the top (offset under 5) and collapses to zero height
		/// past 170. Between those offsets it keeps its current state, so small scrolls do not
		/// toggle it.
		/// </summary>
		void Lv_ListDescendants_Scrolled (object sender, ScrolledEventArgs e)
		{			
			if(e.ScrollY<5){
				previousScrollPosition=e.ScrollY;
				sv_SummaryScroller.FadeTo(1,500);
				g_Main.RowDefinitions[1].Height=new GridLength(1,GridUnitType.Auto);
			}else if(e.ScrollY>170){
				previousScrollPosition=e.ScrollY;
				sv_SummaryScroller.FadeTo(0,500);
				g_Main.RowDefinitions[1].Height=new GridLength(0,GridUnitType.Absolute);
			}
			nl_Last=l_ItemstoDraw.LastOrDefault();
			// Search results and the failed filter arrive in a single request, so no further pages
			// are requested for them.
			if(FailedCoursesFilter==true || !string.IsNullOrWhiteSpace(SearchTerm)){return;}
			// Loads the next page when the bottom of the viewport is within 20 of the content
			// bottom. Example: ScrollY 900 plus view height 600 gives 1500, which is above content
			// 1510 minus 20 (1490), so page index goes up by one. The visible spinner acts as the
			// in-flight flag, so only one page fetch runs at a time.
			if(e.ScrollY+sv_ListDescendants.Height>sl_ListDescendants.Height-20 && b_MoreDataToLoad==true && ai_Loading.IsVisible==false){
				ai_Loading.IsVisible=true;
				ai_Loading.IsRunning=true;
				i_CurrentPageIndex++;
				CombinedStatsProductsQuery();
				GC.Collect();
			}
		}

		/// <summary>
		/// Handler shaped for a ListView item tap: it clears the selection so the same row can be
		/// tapped again, then opens that person's individual stats.
		/// </summary>
		void Lv_ListDescendants_ItemTapped(object sender, ItemTappedEventArgs e)
		{
			((ListView)sender).SelectedItem=null;
			DescStatsListItem nl_Tapped=e.Item as DescStatsListItem;
			Navigation.PushAsync(new StatsIndividual(DataManager,this,nl_Tapped.MultiUserId,nl_Tapped.Name,nl_Tapped.Position));
		}
		/// <summary>
		/// Called by the tap recognizer on each drawn row; pushes StatsIndividual for the row's
		/// user, with this page as its parent.
		/// </summary>
		void Sv_ListDescendants_ItemTapped(DescStatsListItem nl){
			Navigation.PushAsync(new StatsIndividual(DataManager,this,nl.MultiUserId,nl.Name,nl.Position));
		}
		/// <summary>
		/// Async callback: decodes a StringResult from the result and reports success on the UI
		/// thread. Exceptions go to the generic fault handler.
		/// </summary>
		void CourseResetCompleted(IAsyncResult result){
			try{
				StringResult ssr_Confirm=DataManager.DataAccess.GetObject<StringResult>(result);
				Device.BeginInvokeOnMainThread(()=>{DisplayAlert("Success","This course has been reset. NB. Stats can take approx 2 hours to update","OK");});						
			}catch(Exception ex){DataManager.GenericFaultHandling(ex);}
		}
		/// <summary>
		/// Loads the summary cards. The branding parameter is appended only when BrandingId has a
		/// value. Only the first summary in the response is used; a null or empty response leaves
		/// the strip as it is, and any exception is swallowed.
		/// </summary>
		internal async void CallDescendantsSummary(int MultiUserId){
			try{
				string s_Branding=DataManager.Options.BrandingId!=null?"?BrandingId="+DataManager.Options.BrandingId.Value.ToString():"";
				(bool requestSuccessful, List<MIRIVONextGenDescendantSummary> responseObject)=await DataManager.api.CallApiAsync<List<MIRIVONextGenDescendantSummary>>("/v1/stats/StatsSummary"+s_Branding); 
				if(responseObject?.Count>0){
					currentSummary=responseObject[0];
					// Waits again for l_ProductsUsed, because the course cards look up their icons
					// by product id in it.
					Device.StartTimer(TimeSpan.FromMilliseconds(500),()=>{
						if(DataManager.l_ProductsUsed.Count==0){
							return true;
						}
						Device.BeginInvokeOnMainThread(()=>{
							// Cards are rebuilt from scratch on each call, so repeated calls do
							// not duplicate them.
							sl_Summary.Children.Clear();
							List<string> l_DescendantSummary=new List<string>();
							l_DescendantSummary.Add("% descendants fully complete");
							l_DescendantSummary.Add("% not started any courses");
							l_DescendantSummary.Add("Total courses not started");
							l_DescendantSummary.Add("Most accessed course");
							l_DescendantSummary.Add("Least accessed course");
							foreach(string s_Title in l_DescendantSummary){          
								// Each card is a grid whose first row, 35 high, holds the title
								// over a thin divider; the switch below adds a second row for the
								// value.
								Grid g_Card=new Grid{
									Children={
										new FontLabel{Text=s_Title,TextColor=Color.Black,FontFamily=DataManager.Options.TextFamilyBold,VerticalOptions=LayoutOptions.Center,HorizontalOptions=LayoutOptions.Start,Margin=new Thickness(12,0,0,0),FontSize=DataManager.Options.PrimaryTextSize},
										new BoxView{BackgroundColor=Color.LightGray,VerticalOptions=LayoutOptions.End,HorizontalOptions=LayoutOptions.FillAndExpand,Margin=new Thickness(0,0,0,0),HeightRequest=1}												
									},
									RowDefinitions={ new RowDefinition{Height=new GridLength(35,GridUnitType.Absolute)} }
								};

								Frame fr_Card=new Frame{HasShadow=false,HeightRequest=150,WidthRequest=250,Padding=5,BackgroundColor=Color.White,HorizontalOptions=LayoutOptions.Center,VerticalOptions=LayoutOptions.Center,Content=g_Card};
								switch (s_Title) {
								case "% descendants fully complete":
								case "% not started any courses":
								case "Total courses not started":
								{
									// For the numeric cards, the two percentages get a "%" suffix
									// and the count does not.
									g_Card.RowDefinitions.Add(new RowDefinition());
									FontLabel fl_Completion=new FontLabel{TextColor=Color.Black,FontFamily=DataManager.Options.TextFamilyBold,VerticalOptions=LayoutOptions.Center,HorizontalOptions=LayoutOptions.Center,Margin=new Thickness(12,0,0,0),FontSize=DataManager.Options.PrimaryTextSize};
									if(s_Title=="% descendants fully complete"){
										fl_Completion.Text=currentSummary.PercentCompliant.ToString()+"%";
									}else if(s_Title=="% not started any courses"){
										fl_Completion.Text=currentSummary.PercentNotStarted.ToString()+"%";
									}else if(s_Title=="Total courses not started"){
										fl_Completion.Text=currentSummary.NotStarted.ToString();
									}

									g_Card.Children.Add(fl_Completion,0,1);							
								}break;
								case "Most accessed course":
								case "Least accessed course":
								{
									// Course cards put a 50x50 icon in a 70-wide column with the
									// course name beside it. The icon stays empty when the product
									// id is not in l_ProductsUsed.
									g_Card.RowDefinitions.Add(new RowDefinition());
									Grid gr_ProductAndCard=new Grid{VerticalOptions=LayoutOptions.FillAndExpand,ColumnDefinitions={
											new ColumnDefinition{Width=new GridLength(70,GridUnitType.Absolute)},
											new ColumnDefinition{Width=new GridLength(1,GridUnitType.Star)},
									}};

									FontLabel fl_Completion=new FontLabel{TextColor=Color.Black,FontFamily=DataManager.Options.TextFamilyBold,VerticalOptions=LayoutOptions.Center,HorizontalOptions=LayoutOptions.Start,Margin=new Thickness(12,0,0,0),FontSize=DataManager.Options.PrimaryTextSize};
									CachedImageExtended iv_Product=new CachedImageExtended{HorizontalOptions=LayoutOptions.Center,VerticalOptions=LayoutOptions.Center,DownsampleToViewSize=true,HeightRequest=50,WidthRequest=50};
									gr_ProductAndCard.Children.Add(iv_Product);
									if(s_Title=="Most accessed course"){
										fl_Completion.Text=currentSummary.MostAccessed;
										ProductsUsed pu_Course=DataManager.l_ProductsUsed.FirstOrDefault(f=> f.ProductId==currentSummary.MostAccessedProductId);
										if(pu_Course!=null){
											iv_Product.Source=HelperMethods.GetUrl(pu_Course.IconUrl);
										}
									}else if(s_Title=="Least accessed course"){
										fl_Completion.Text=currentSummary.LeastAccessed;
										ProductsUsed pu_Course=DataManager.l_ProductsUsed.FirstOrDefault(f=> f.ProductId==currentSummary.LeastAccessedProductId);
										if(pu_Course!=null){
											iv_Product.Source=HelperMethods.GetUrl(pu_Course.IconUrl);
										}
									}

									gr_ProductAndCard.Children.Add(fl_Completion,1,0);							
									g_Card.Children.Add(gr_ProductAndCard,0,1);							
								}break;
								}
								sl_Summary.Children.Add(fr_Card);
							}
						});
						return false;
					});
				}
			}catch{};
		}

		/// <summary>
		/// Each list query sets this to whether it is requesting page 0, and the load chain reads
		/// it so a first-page query is not sent twice.
		/// </summary>
		bool CalledFirstQuery=false;
		/// <summary>
		/// A MultiUserId of 0 means the signed-in multi-user. The method clears the drawn rows,
		/// fixes the current user, then runs the full reload on the main thread.
		/// </summary>
		internal void LoadDescLoggedInUserStats(int MultiUserId=0){
			// The first query is treated as already issued when the same user is reloaded while a
			// query is still running. The request chain below then skips CombinedStatsProductsQuery.
			CalledFirstQuery=(i_CurrentMultiUserId>0 && i_CurrentMultiUserId==MultiUserId && b_QueryRunning);
			sl_ListDescendants.Children.Clear();
			i_CurrentMultiUserId=MultiUserId;
			if(i_CurrentMultiUserId==0){
				i_CurrentMultiUserId=DataManager.MultiUser.MultiUserId;
			}
			Device.BeginInvokeOnMainThread(()=>{
				LoadDescStats(i_CurrentMultiUserId);
			});
		}
		/// <summary>
		/// Full reload for one user. With ClearSearch true, the search text is emptied and
		/// b_FirstLoadForUser is set. Paging, the cached raw data and the draw buffer are reset
		/// before HierarchyInfo is fetched; a zero id skips the fetch.
		/// </summary>
		internal async void LoadDescStats(int MultiUserId, bool ClearSearch=true){
			i_CurrentMultiUserId=MultiUserId;
			ai_Loading.IsVisible=true;
			ai_Loading.IsRunning=true;
			lbl_NoStatsMsg.IsVisible=false;
			if(ClearSearch){
				e_Search.Text="";
				b_FirstLoadForUser=true;
			}
			if(i_CurrentMultiUserId>0){
				i_CurrentPageIndex=0;
				b_MoreDataToLoad=true;
				l_AllParentRawData.Clear();
				l_ParentRawData.Clear();
				b_QueryRunning=true;
				try{
					(bool requestSuccessful, List<MultiUser> responseObject)=await DataManager.api.CallApiAsync<List<MultiUser>>($"/v1/stats/HierarchyInfo?CurrentMultiUserId={i_CurrentMultiUserId}"); 
					// On success, the hierarchy becomes l_Users, which resolves names and sizes
					// later requests. The chain then fetches whichever lookup list is empty, sites
					// first, then positions, and otherwise the first page. A null sites or
					// positions list does not match Count==0, so it is not fetched here.
					if(requestSuccessful){
						l_Users=responseObject;
						if(l_Users.Count>0){
							if(DataManager.l_Sites?.Count==0){
								CallSiteList();
							}else if(DataManager.l_Positions?.Count==0){
								CallPositionList();
							}else if(!CalledFirstQuery){
								CombinedStatsProductsQuery();
							}
						}
					}
				}catch{DataManager.APIFaultMessage("Stats/HierarchyInfo");}
			}
		}

		/// <summary>
		/// Fetches sites into DataManager.l_Sites and continues to CallPositionList. A failure is
		/// reported and ends the chain.
		/// </summary>
		private async void CallSiteList(){
			try{
				(bool requestSuccessful, List<Site_View> responseObject)=await DataManager.api.CallApiAsync<List<Site_View>>("/v1/misc/Sites"); 
				if(requestSuccessful){
					DataManager.l_Sites=responseObject;
					CallPositionList();
				}
			}catch{DataManager.APIFaultMessage("Misc/Sites");}
		}

		/// <summary>
		/// Fetches the positions list (DescendantsBased=false) into DataManager.l_Positions, then
		/// requests the first page unless one is already counted as issued.
		/// </summary>
		private async void CallPositionList(){
			try{
				(bool requestSuccessful, List<Position> responseObject)=await DataManager.api.CallApiAsync<List<Position>>("/v1/misc/Positions?DescendantsBased=false"); 
				if(requestSuccessful){
					DataManager.l_Positions=responseObject;
					if(!CalledFirstQuery){
						CombinedStatsProductsQuery();
					}
				}
			}catch{DataManager.APIFaultMessage("Misc/Positions");}
		}

		/// <summary>
		/// Main list request. In failed mode it sends a single request for page 0, with PageSize
		/// equal to the hierarchy's user count, and FailedStatsQueryCompleted handles the result.
		/// Otherwise it requests a page of 50 at i_CurrentPageIndex, and
		/// MobileHierarchyStatsQueryCompleted handles the result.
		/// </summary>
		private async void CombinedStatsProductsQuery(){
			CalledFirstQuery=(i_CurrentPageIndex==0);
			i_PageSize=FailedCoursesFilter==true?l_Users.Count+1:50;
			string s_Branding=DataManager.Options.BrandingId!=null?"&BrandingId="+DataManager.Options.BrandingId.Value.ToString():"";
			if(FailedCoursesFilter){
				if(l_Users==null){return;}
				(bool requestSuccessful, List<MIRIVOCombinedDescendantsQuery> responseObject)=await DataManager.api.CallApiAsync<List<MIRIVOCombinedDescendantsQuery>>($"/v1/stats/CombinedStatsProductsQuery?CurrentMultiUserId={i_CurrentMultiUserId}&CurrentPageIndex={0}&PageSize={l_Users.Count}&FailedCourses=true"+s_Branding);
				FailedStatsQueryCompleted(responseObject);
			}else{
				(bool requestSuccessful, List<MIRIVOCombinedDescendantsQuery> responseObject)=await DataManager.api.CallApiAsync<List<MIRIVOCombinedDescendantsQuery>>($"/v1/stats/CombinedStatsProductsQuery?CurrentMultiUserId={i_CurrentMultiUserId}&CurrentPageIndex={i_CurrentPageIndex}&PageSize={i_PageSize}&FailedCourses=false"+s_Branding);
				MobileHierarchyStatsQueryCompleted(responseObject);
			}
		}
		/// <summary>
		/// Search request. It always asks for page 0 under the signed-in multi-user
		/// (DataManager.MultiUser) rather than i_CurrentMultiUserId, with the term URI-escaped and
		/// null sent as empty. The unfiltered variant uses a page size one above the user count.
		/// The request runs on a pool thread via Task.Run and is awaited before its result is
		/// handled.
		/// </summary>
		private async void SearchCombinedStatsProductsQuery(string s_SearchTerm){
			CalledFirstQuery=(i_CurrentPageIndex==0);
			i_PageSize=l_Users.Count+1;
			string s_EscapedSearchTerm=Uri.EscapeDataString(s_SearchTerm??"");

			string s_Branding=DataManager.Options.BrandingId!=null?"&BrandingId="+DataManager.Options.BrandingId.Value.ToString():"";
			if(FailedCoursesFilter){
				var task=Task.Run(async ()=> {return await DataManager.api.CallApiAsync<List<MIRIVOCombinedDescendantsQuery>>($"/v1/stats/CombinedStatsProductsQuery?CurrentMultiUserId={DataManager.MultiUser.MultiUserId}&CurrentPageIndex={0}&PageSize={l_Users.Count}&FailedCourses=true&SearchTerm={s_EscapedSearchTerm}"+s_Branding);});
				(bool requestSuccessful, List<MIRIVOCombinedDescendantsQuery> responseObject)=await task;
				FailedStatsQueryCompleted(responseObject);			
			}else{
				var task=Task.Run(async ()=> {return await DataManager.api.CallApiAsync<List<MIRIVOCombinedDescendantsQuery>>($"/v1/stats/CombinedStatsProductsQuery?CurrentMultiUserId={DataManager.MultiUser.MultiUserId}&CurrentPageIndex={0}&PageSize={i_PageSize}&FailedCourses=false&SearchTerm={s_EscapedSearchTerm}"+s_Branding);});
				(bool requestSuccessful, List<MIRIVOCombinedDescendantsQuery> responseObject)=await task;
				MobileHierarchyStatsQueryCompleted(responseObject);
			}

		}
		/// <summary>
		/// Handles the failed-courses response: groups rows per user, builds one record per user,
		/// replaces l_FailedRawData and redraws as a first call. These records are not added to
		/// l_AllParentRawData, so "All" restores the unfiltered data.
		/// </summary>
		private void FailedStatsQueryCompleted(List<MIRIVOCombinedDescendantsQuery> l){
			try{
				if(l==null){l=new List<MIRIVOCombinedDescendantsQuery>();}
				// Both branches below build the same list of (user id, rows) pairs, in order of
				// each user's first appearance in the response.
				var hccd_ByUser=l.GroupBy(g=>g.MultiUserId).ToList();
				List<KeyValuePair<int,List<MIRIVOCombinedDescendantsQuery>>> l_hccdBreakUp=new List<KeyValuePair<int,List<MIRIVOCombinedDescendantsQuery>>>();
				List<KeyValuePair<int,List<MIRIVOCombinedDescendantsQuery>>> l_hccdBreakUpFont=new List<KeyValuePair<int,List<MIRIVOCombinedDescendantsQuery>>>();
				List<KeyValuePair<int,List<MIRIVOCombinedDescendantsQuery>>> l_hccdBreakUpSearch=new List<KeyValuePair<int,List<MIRIVOCombinedDescendantsQuery>>>();
				for(int i=0;i<hccd_ByUser.Count;i++){
					if(!string.IsNullOrWhiteSpace(SearchTerm)){
						l_hccdBreakUpSearch.Add(new KeyValuePair<int, List<MIRIVOCombinedDescendantsQuery>>(hccd_ByUser[i].Key,hccd_ByUser[i].ToList()));
						l_hccdBreakUp=l_hccdBreakUpSearch.ToList();
					}else{
						l_hccdBreakUpFont.Add(new KeyValuePair<int, List<MIRIVOCombinedDescendantsQuery>>(hccd_ByUser[i].Key,hccd_ByUser[i].ToList()));
						l_hccdBreakUp=l_hccdBreakUpFont.ToList();
					}
				}

				l_FailedRawData.Clear();                
				foreach(var hcdq in l_hccdBreakUp){
					// Users are matched back to the hierarchy, the sites and the positions by id.
					// A user missing from the hierarchy still gets a record, with null surname,
					// position and site.
					MultiUser mu=l_Users.FirstOrDefault(f=>f.MultiUserId==hcdq.Value.First().MultiUserId);
					Site_View site=DataManager.l_Sites.FirstOrDefault(f=>f.SiteId==mu?.SiteId);
					Position pos=DataManager.l_Positions.FirstOrDefault(f=>f.PositionId==mu?.PositionId);
					// Users whose first name is "virtual", in any letter case, are left out.
					if(!(mu?.Firstname.ToLower()=="virtual")){
						// NoOfFailedCourses counts this user's rows with status "-2".
						ParentMIRIVOCombinedDescendants phpcc=new ParentMIRIVOCombinedDescendants{
							l_ProductStatuses=l.Where(w=>w.MultiUserId==hcdq.Value.First().MultiUserId).ToList(),
							NameText=mu?.Firstname + " "+ mu?.Surname,
							Surname=mu?.Surname,
							Position=pos?.Description,
							Site=site?.SiteName,
							l_MultiProducts=DataManager.l_ProductsUsed,
							MultiUserId=hcdq.Value.First().MultiUserId,
							NoOfFailedCourses=l.Count(c=>c.MultiUserId==hcdq.Value.First().MultiUserId && c.CurrentStatus=="-2")
						};
						l_FailedRawData.Add(phpcc);
					}
				}

				DrawDescStats(l_FailedRawData,true);
				b_QueryRunning=false;
				DescStatsDrawn=true;
			}catch(Exception ex){DataManager.GenericFaultHandling(ex);}

		}

		internal  List<DescStatsListItem> l_ItemstoDraw=new List<DescStatsListItem>();
		/// <summary>
		/// Handles a list or search page. Rows are grouped per user and turned into records, which
		/// are appended both to l_AllParentRawData (all data, used by "All") and to l_ParentRawData
		/// (the batch waiting to be drawn).
		/// </summary>
		private void MobileHierarchyStatsQueryCompleted(List<MIRIVOCombinedDescendantsQuery> l){
			try{
				if(l==null){l=new List<MIRIVOCombinedDescendantsQuery>();}
				var hccd_ByUser=l.GroupBy(g=>g.MultiUserId).ToList();
				List<KeyValuePair<int,List<MIRIVOCombinedDescendantsQuery>>> l_hccdBreakUp=new List<KeyValuePair<int,List<MIRIVOCombinedDescendantsQuery>>>();
				List<KeyValuePair<int,List<MIRIVOCombinedDescendantsQuery>>> l_hccdBreakUpFont=new List<KeyValuePair<int,List<MIRIVOCombinedDescendantsQuery>>>();
				List<KeyValuePair<int,List<MIRIVOCombinedDescendantsQuery>>> l_hccdBreakUpSearch=new List<KeyValuePair<int,List<MIRIVOCombinedDescendantsQuery>>>();
				for(int i=0;i<hccd_ByUser.Count;i++){
					if(!string.IsNullOrWhiteSpace(SearchTerm)){
						l_hccdBreakUpSearch.Add(new KeyValuePair<int, List<MIRIVOCombinedDescendantsQuery>>(hccd_ByUser[i].Key,hccd_ByUser[i].ToList()));
						l_hccdBreakUp=l_hccdBreakUpSearch.ToList();
					}else{
						l_hccdBreakUpFont.Add(new KeyValuePair<int, List<MIRIVOCombinedDescendantsQuery>>(hccd_ByUser[i].Key,hccd_ByUser[i].ToList()));
						l_hccdBreakUp=l_hccdBreakUpFont.ToList();
					}
				}
				// Page 0 starts a fresh list. This matters for search, because DrawDescStats is
				// then not called as a first call and would otherwise skip users already drawn.
				if(i_CurrentPageIndex==0){
					l_ItemstoDraw.Clear();
				}
				try{        
					// For a search, hierarchy users whose first name or surname equals the term,
					// ignoring case, but who have no rows get a placeholder entry. Example: the
					// term "smith" adds a user with surname "Smith" and no courses. That user is
					// drawn with an all-grey bar, because their l_ProductStatuses comes from the
					// response and is empty.
					if(!string.IsNullOrWhiteSpace(SearchTerm)){	
						var matches=l_Users.Where(w=>w.Firstname.ToLower()==SearchTerm.ToLower() || w.Surname.ToLower()==SearchTerm.ToLower()).ToList();							
						foreach(var mu in matches){
							if(!l_hccdBreakUp.Any(a=>a.Key==mu.MultiUserId)){
								l_hccdBreakUp.Add(new KeyValuePair<int, List<MIRIVOCombinedDescendantsQuery>>(mu.MultiUserId, new List<MIRIVOCombinedDescendantsQuery>{new MIRIVOCombinedDescendantsQuery{MultiUserId=mu.MultiUserId,MultiId=mu.MultiId}}));
							}								
						}
					}										
				}catch{}

				foreach(var hcdq in l_hccdBreakUp){
					MultiUser mu=l_Users.FirstOrDefault(f=>f.MultiUserId==hcdq.Value.First().MultiUserId);
					Site_View site=DataManager.l_Sites.FirstOrDefault(f=>f.SiteId==mu?.SiteId);
					Position pos=DataManager.l_Positions.FirstOrDefault(f=>f.PositionId==mu?.PositionId);
					if(!(mu?.Firstname.ToLower()=="virtual")){
						ParentMIRIVOCombinedDescendants phpcc=new ParentMIRIVOCombinedDescendants{
							l_ProductStatuses=l.Where(w=>w.MultiUserId==hcdq.Value.First().MultiUserId).ToList(),
							NameText=mu?.Firstname + " "+ mu?.Surname,
							Surname=mu?.Surname,
							Position=pos?.Description,
							Site=site?.SiteName,
							l_MultiProducts=DataManager.l_ProductsUsed,
							MultiUserId=hcdq.Value.First().MultiUserId,
							NoOfFailedCourses=l.Count(c=>c.MultiUserId==hcdq.Value.First().MultiUserId && c.CurrentStatus=="-2")
						};
						l_AllParentRawData.Add(phpcc);
						l_ParentRawData.Add(phpcc);
					}
				}
				// More pages are assumed while the batch holds at least a page of users.
				// l_ParentRawData carries over between chained requests, so this count covers the
				// whole batch.
				b_MoreDataToLoad=l_ParentRawData.Count>=i_PageSize;
				if(b_FirstLoadForUser){
					b_FirstLoadForUser=false;
					// Recorded only on a user's first load: whether the first response returned
					// exactly a page size of rows.
					b_MoreThanOnePageOfData=l.Count==i_PageSize;
				}
				// A short, non-empty, non-search page is not drawn yet; the next page is
				// requested, and its users join the same batch. Example with page size 50: page 0
				// yields 20 users and page 1 yields 35, a total of 55, so all 55 are drawn
				// together. If page 1 were empty instead, the 20 would be drawn.
				if(!b_MoreDataToLoad && l_hccdBreakUp.Count>0 && string.IsNullOrWhiteSpace(SearchTerm)){ i_CurrentPageIndex++;CombinedStatsProductsQuery();}
				else{						
					// Counts as a first call only when nothing is drawn yet and no search is
					// active, so the current user's own row goes on top only in that case.
					DrawDescStats(l_ParentRawData,l_ItemstoDraw.Count==0 && string.IsNullOrWhiteSpace(SearchTerm)); //first time FirstCall=true
					// Clearing the batch after drawing makes the next scroll page start a new
					// count.
					l_ParentRawData.Clear();
					b_QueryRunning=false;
					DescStatsDrawn=true;

					// The filter button is added when the multi-level configuration has key 1606
					// set to "1". The column-count check stops later draws from adding it again.
					Device.BeginInvokeOnMainThread(()=>{
						if(DataManager.MultiUser.GenericConfigMultiLevel.Any(c=>c.Generic_Configuration_Key_Id==1606 && c.Value=="1")){
							if(g_Buttons.ColumnDefinitions.Count==2){
								g_Buttons.ColumnDefinitions.Add(new ColumnDefinition{Width=new GridLength(50,GridUnitType.Absolute)});															  
								g_Buttons.Children.Add(fr_Filter,2,0); 
							}	
						}
					});
				}
			}catch(Exception ex){DataManager.GenericFaultHandling(ex);}
		}
		/// <summary>
		/// Set to true after each draw completes.
		/// </summary>
		internal bool DescStatsDrawn;
		/// <summary>
		/// Rows with any failed share and rows with any in-progress share. Both lists are reset on
		/// a first call and filled while drawing.
		/// </summary>
		List<DescStatsListItem> l_FailedCourses;
		List<DescStatsListItem> l_PartCompleteCourses;
		internal bool FailedCoursesFilter;
		DescStatsListItem nl_Last;

		/// <summary>
		/// Turns per-user records into list rows. On a first call it resets the drawn list and puts
		/// the current user's own record first. The other records follow, sorted by surname,
		/// skipping the current user, empty names, position "Site" and anyone already drawn. New
		/// rows are appended to l_ItemstoDraw and added to the view on the main thread.
		/// </summary>
		private void DrawDescStats(List<ParentMIRIVOCombinedDescendants> l_RawData,bool FirstCall=false){
			List<DescStatsListItem> l_TempToDraw=new List<DescStatsListItem>();
			if(FirstCall){
				l_ItemstoDraw.Clear();
				l_FailedCourses=new List<DescStatsListItem>();
				l_PartCompleteCourses=new List<DescStatsListItem>();

				ParentMIRIVOCombinedDescendants phpccd_Logged=l_RawData.FirstOrDefault(f=>f.MultiUserId==i_CurrentMultiUserId);
				if(phpccd_Logged!=null){
					DescStatsListItem nl=new DescStatsListItem
					{
						NameText				 =phpccd_Logged.NameText,
						Position				 =phpccd_Logged.Position,
						Site					 =phpccd_Logged.Site,
						FontFamily				 =DataManager.Options.TextFamily,
						FontFamilyBold			 =DataManager.Options.TextFamilyBold,
						FontFamilyLight			 =DataManager.Options.TextFamilyLight,
						FontSize				 =DataManager.Options.PrimaryTextSize,
						MultiUserId				 =phpccd_Logged.MultiUserId,
					};
					// Each share is the fraction rounded to two decimals, then multiplied by 100.
					// Example: 3 failed of 7 gives 0.4286, which rounds to 0.43 and becomes 43.
					// The values are used as star widths of the bar columns, so only their ratios
					// matter.
					double d_FailedPercentage =Math.Round((double)phpccd_Logged.l_ProductStatuses.Count(c=>c.CurrentStatus=="-2")/phpccd_Logged.l_ProductStatuses.Count,2)*100;
					nl.FailedCourseWidth=d_FailedPercentage>0?new GridLength(d_FailedPercentage,GridUnitType.Star):new GridLength(0,GridUnitType.Absolute);
					nl.ShowFailedCourses=d_FailedPercentage>0;
					List<string> CalcStatuses=new List<string>{"-1","-2","-3"};
					//Not Started
					double d_NotStartedPercentage=Math.Round((double)phpccd_Logged.l_ProductStatuses.Count(c=>c.CurrentStatus=="-3")/phpccd_Logged.l_ProductStatuses.Count,2)*100;
					// In progress counts every status other than "-1", "-2" and "-3".
					double d_InProgressPercentage=Math.Round((double)phpccd_Logged.l_ProductStatuses.Count(c=>!CalcStatuses.Contains(c.CurrentStatus))/phpccd_Logged.l_ProductStatuses.Count,2)*100;
					nl.ShowInProgressCourses =d_InProgressPercentage>0;
					nl.InProgressCourseWidth=d_InProgressPercentage>0?new GridLength(d_InProgressPercentage,GridUnitType.Star):new GridLength(0,GridUnitType.Absolute);

					//Failed
					double d_Failed =Math.Round((double)phpccd_Logged.l_ProductStatuses.Count(c=>c.CurrentStatus=="-2")/phpccd_Logged.l_ProductStatuses.Count,2)*100;
					// d_Failed is the failed share plus the in-progress share, which is where the
					// in-progress segment ends; it decides whether that segment reaches the right
					// edge.
					d_Failed+=Math.Round((double)phpccd_Logged.l_ProductStatuses.Count(c=>!CalcStatuses.Contains(c.CurrentStatus))/phpccd_Logged.l_ProductStatuses.Count,2)*100;
					//Complete
					double d_CompletePercentage=Math.Round((double)phpccd_Logged.l_ProductStatuses.Count(c=>c.CurrentStatus=="-1")/phpccd_Logged.l_ProductStatuses.Count,2)*100;
					nl.ShowCompleteCourses=d_CompletePercentage>0;
					nl.CompleteCourseWidth=d_CompletePercentage>0?new GridLength(d_CompletePercentage,GridUnitType.Star):new GridLength(0,GridUnitType.Absolute);

					// CornerRadius values run top-left, top-right, bottom-left, bottom-right, so
					// (3,0,3,0) rounds the left end and (0,3,0,3) the right end. Failed is the
					// leftmost segment, so it is rounded on the left, or on all corners at 100.
					nl.FailedCoursesCornerRadius=d_FailedPercentage==100?new CornerRadius(3):new CornerRadius(3,0,3,0);
					// In progress is rounded on the right when failed plus in progress is 100 and
					// is square otherwise; with no failed part it also takes the left rounding.
					// Example: 1 failed and 1 in progress out of 2 gives 50 plus 50, so the
					// in-progress segment gets the right rounding.
					nl.InProgressCoursesCornerRadius=nl.ShowFailedCourses?d_Failed==100?new CornerRadius(0,3,0,3):new CornerRadius(0):d_Failed==100?3:new CornerRadius(3,0,3,0);
					// Complete on its own is rounded on the left, or on all corners at 100. After
					// other segments it is square if not-started follows it, and otherwise rounded
					// on the right.
					nl.CompleteCoursesCornerRadius=(!nl.ShowFailedCourses && !nl.ShowInProgressCourses)?d_CompletePercentage==100?new CornerRadius(3):new CornerRadius(3,0,3,0) : d_NotStartedPercentage>0?new CornerRadius(0):new CornerRadius(0,3,0,3);
					// Not started has no coloured segment; its column width leaves the grey track
					// showing on the right.
					nl.NotStartedCourseWidth=d_NotStartedPercentage>0?new GridLength(d_NotStartedPercentage,GridUnitType.Star):new GridLength(0,GridUnitType.Absolute);
					
					l_TempToDraw.Add(nl);
					if(nl.ShowFailedCourses){l_FailedCourses.Add(nl);}
					if(nl.ShowInProgressCourses){l_PartCompleteCourses.Add(nl);}
				}
			}
			foreach (ParentMIRIVOCombinedDescendants phpccd in l_RawData.Where(w=>w.MultiUserId!=i_CurrentMultiUserId && w.NameText!="" && w.Position!="Site").OrderBy(o=>o.Surname)){
				// Skips users already on screen or already queued in this call, so overlapping
				// pages or repeated groups give one row each.
				if(!l_ItemstoDraw.Any(a=>a.MultiUserId==phpccd.MultiUserId) && !l_TempToDraw.Any(a=>a.MultiUserId==phpccd.MultiUserId)){
					DescStatsListItem nl=new DescStatsListItem
					{
						NameText				 =phpccd.NameText,
						Position				 =phpccd.Position,
						Site					 =phpccd.Site,
						FontFamily				 =DataManager.Options.TextFamily,
						FontFamilyBold			 =DataManager.Options.TextFamilyBold,
						FontFamilyLight			 =DataManager.Options.TextFamilyLight,
						FontSize				 =DataManager.Options.PrimaryTextSize,
						MultiUserId				 =phpccd.MultiUserId,
					};
					// A user with no course rows gets an all-grey bar: the coloured parts are
					// hidden and not started takes the full width.
					if(phpccd.l_ProductStatuses.Count>0){
						double d_FailedPercentage =Math.Round((double)phpccd.l_ProductStatuses.Count(c=>c.CurrentStatus=="-2")/phpccd.l_ProductStatuses.Count,2)*100;
						nl.FailedCourseWidth=d_FailedPercentage>0?new GridLength(d_FailedPercentage,GridUnitType.Star):new GridLength(0,GridUnitType.Absolute);
						nl.ShowFailedCourses=d_FailedPercentage>0;
						List<string> CalcStatuses=new List<string>{"-1","-2","-3"};
						//Not Started
						double d_NotStartedPercentage=Math.Round((double)phpccd.l_ProductStatuses.Count(c=>c.CurrentStatus=="-3")/phpccd.l_ProductStatuses.Count,2)*100;
						double d_InProgressPercentage=Math.Round((double)phpccd.l_ProductStatuses.Count(c=>!CalcStatuses.Contains(c.CurrentStatus))/phpccd.l_ProductStatuses.Count,2)*100;
						nl.ShowInProgressCourses=d_InProgressPercentage>0;
						nl.InProgressCourseWidth=d_InProgressPercentage>0?new GridLength(d_InProgressPercentage,GridUnitType.Star):new GridLength(0,GridUnitType.Absolute);

						//Failed
						double d_Failed =Math.Round((double)phpccd.l_ProductStatuses.Count(c=>c.CurrentStatus=="-2")/phpccd.l_ProductStatuses.Count,2)*100;
						d_Failed+=Math.Round((double)phpccd.l_ProductStatuses.Count(c=>!CalcStatuses.Contains(c.CurrentStatus))/phpccd.l_ProductStatuses.Count,2)*100;
						//Complete
						double d_CompletePercentage=Math.Round((double)phpccd.l_ProductStatuses.Count(c=>c.CurrentStatus=="-1")/phpccd.l_ProductStatuses.Count,2)*100;
						nl.ShowCompleteCourses=d_CompletePercentage>0;
						nl.CompleteCourseWidth=d_CompletePercentage>0?new GridLength(d_CompletePercentage,GridUnitType.Star):new GridLength(0,GridUnitType.Absolute);

						nl.FailedCoursesCornerRadius=d_FailedPercentage==100?new CornerRadius(3):new CornerRadius(3,0,3,0);
						nl.InProgressCoursesCornerRadius=nl.ShowFailedCourses?d_Failed==100?new CornerRadius(0,3,0,3):new CornerRadius(0):d_Failed==100?3:new CornerRadius(3,0,3,0);
						nl.CompleteCoursesCornerRadius=(!nl.ShowFailedCourses && !nl.ShowInProgressCourses)?d_CompletePercentage==100?new CornerRadius(3):new CornerRadius(3,0,3,0) : d_NotStartedPercentage>0?new CornerRadius(0):new CornerRadius(0,3,0,3);
						nl.NotStartedCourseWidth=d_NotStartedPercentage>0?new GridLength(d_NotStartedPercentage,GridUnitType.Star):new GridLength(0,GridUnitType.Absolute);
					}else{
						nl.ShowCompleteCourses=false;
						nl.ShowFailedCourses=false;
						nl.ShowInProgressCourses=false;
						nl.NotStartedCourseWidth=new GridLength(1,GridUnitType.Star);
					}
					l_TempToDraw.Add(nl);
					if(nl.ShowFailedCourses){l_FailedCourses.Add(nl);}
					if(nl.ShowInProgressCourses){l_PartCompleteCourses.Add(nl);}
				}
			}
			l_ItemstoDraw.AddRange(l_TempToDraw);
			// View work happens on the main thread. It ends the loading state, re-enables search,
			// and shows "No Stats" only when nothing at all has been drawn.
			Device.BeginInvokeOnMainThread(()=>{
				foreach(DescStatsListItem nl in l_TempToDraw){
					Grid gr_DescRow=BuiltDescRow(nl);
					sl_ListDescendants.Children.Add(gr_DescRow);
				}
				DescStatsDrawn=true;
				ai_Loading.IsVisible=false;
				ai_Loading.IsRunning=false;
				e_Search.IsEnabled=true;
				e_Search.Unfocus();
				lbl_NoStatsMsg.IsVisible=l_ItemstoDraw.Count<1;
			});
		}

		/// <summary>
		/// Builds one row: the name above the position and site on the left, the status bar
		/// spanning both rows on the right, a divider along the bottom, and a tap that opens the
		/// person's stats. ClassId holds the user id.
		/// </summary>
		Grid BuiltDescRow(DescStatsListItem DescItem){
			Grid gr=new Grid{Padding=new Thickness(0,0,0,0),RowSpacing=5,ColumnSpacing=5,HeightRequest=55,BackgroundColor=Color.White,AutomationId="sts_dsc_Entry",ClassId=DescItem.MultiUserId.ToString()};
			gr.ColumnDefinitions.Add(new ColumnDefinition{Width=new GridLength(5,GridUnitType.Star)});
			gr.ColumnDefinitions.Add(new ColumnDefinition{Width=new GridLength(4,GridUnitType.Star)});
			gr.RowDefinitions.Add(new RowDefinition{Height=new GridLength(5,GridUnitType.Star)});
			gr.RowDefinitions.Add(new RowDefinition{Height=new GridLength(4,GridUnitType.Star)});
			Grid gr_Bar=new Grid{HeightRequest=12,VerticalOptions=LayoutOptions.Center,HorizontalOptions=LayoutOptions.FillAndExpand,RowSpacing=0,ColumnSpacing=0,Margin=new Thickness(5,0,10,0)};
			// Four columns are added first so that the index assignments below can replace them
			// with the item's widths.
			gr_Bar.ColumnDefinitions.Add(new ColumnDefinition());
			gr_Bar.ColumnDefinitions.Add(new ColumnDefinition());
			gr_Bar.ColumnDefinitions.Add(new ColumnDefinition());
			gr_Bar.ColumnDefinitions.Add(new ColumnDefinition());
			gr_Bar.ColumnDefinitions[0]=new ColumnDefinition{Width=DescItem.FailedCourseWidth};
			gr_Bar.ColumnDefinitions[1]=new ColumnDefinition{Width=DescItem.InProgressCourseWidth};
			gr_Bar.ColumnDefinitions[2]=new ColumnDefinition{Width=DescItem.CompleteCourseWidth};
			gr_Bar.ColumnDefinitions[3]=new ColumnDefinition{Width=DescItem.NotStartedCourseWidth};

			// The grey track spans all four columns, so whatever the coloured segments leave
			// uncovered reads as not started.
			gr_Bar.Children.Add(new BoxView{HorizontalOptions=LayoutOptions.FillAndExpand,HeightRequest=6,BackgroundColor=Color.FromHex("F0F0F0"),CornerRadius=3},0,4,0,1);//not started full width
			BoxView bv_Failed=new BoxView{HorizontalOptions=LayoutOptions.FillAndExpand,HeightRequest=6,BackgroundColor=Color.FromHex("FE5C6A"),IsVisible=DescItem.ShowFailedCourses};
			BoxView bv_InProgress=new BoxView{HorizontalOptions=LayoutOptions.FillAndExpand,HeightRequest=6,BackgroundColor=Color.FromHex("9F85F5"),IsVisible=DescItem.ShowInProgressCourses};
			BoxView bv_Complete=new BoxView{HorizontalOptions=LayoutOptions.FillAndExpand,HeightRequest=6,BackgroundColor=Color.FromHex("45C7B3"),IsVisible=DescItem.ShowCompleteCourses};
			// Corner radii are applied only on iOS; on other platforms the segments keep the
			// default square corners.
			if(Device.RuntimePlatform==Device.iOS){
				bv_Failed.CornerRadius=DescItem.FailedCoursesCornerRadius;
				bv_InProgress.CornerRadius=DescItem.InProgressCoursesCornerRadius;
				bv_Complete.CornerRadius=DescItem.CompleteCoursesCornerRadius;
			}
			gr_Bar.Children.Add(bv_Failed,0,0);
			gr_Bar.Children.Add(bv_InProgress,1,0);
			gr_Bar.Children.Add(bv_Complete,2,0);

			gr.Children.Add(gr_Bar,1,2,0,2);
			gr.Children.Add(new BoxView{HeightRequest=1,VerticalOptions=LayoutOptions.End,BackgroundColor=Color.FromHex("F0F0F0"),HorizontalOptions=LayoutOptions.FillAndExpand},0,2,1,2);

			gr.Children.Add(new Label{Text=DescItem.Name,TextColor=Color.FromHex("606060"),Margin=new Thickness(10,0,0,0),VerticalOptions=LayoutOptions.End,MaxLines=1,LineBreakMode=LineBreakMode.TailTruncation,VerticalTextAlignment=TextAlignment.End,FontFamily=DescItem.FontFamily,FontSize=DescItem.FontSize},0,0);
			Label lbl_PosSite=new Label{Text=DescItem.PositionAndSite,TextColor=Color.FromHex("989898"),FontAttributes=FontAttributes.Italic,Margin=new Thickness(10,0,0,0),VerticalOptions=LayoutOptions.Start,MaxLines=1,LineBreakMode=LineBreakMode.TailTruncation,VerticalTextAlignment	=TextAlignment.Start,FontFamily=DescItem.FontFamilyLight,FontSize=DescItem.FontSize};
			gr.Children.Add(lbl_PosSite,0,1);
			gr.GestureRecognizers.Add(new TapGestureRecognizer{Command=new Command(()=>{Sv_ListDescendants_ItemTapped(DescItem);})});
			return gr;
		}


		/// <summary>
		/// Forwards to the nav buttons only when the content grid's first child is a
		/// StatsNavButtons; otherwise it does nothing.
		/// </summary>
		internal void ScrollNavButtonIntoView(double deviceWidth){
			if(((Grid)Content).Children[0] is StatsNavButtons){
				((StatsNavButtons)((Grid)Content).Children[0]).DelayedScrollIntoView(deviceWidth);
			}
		}
		/// <summary>
		/// Uses the same lookup to rename the "MY STATS" label.
		/// </summary>
		internal void ChangeMyStatsLabel(string Name="MY STATS"){
			if(((Grid)Content).Children[0] is StatsNavButtons){
				((StatsNavButtons)((Grid)Content).Children[0]).ChangeMyStatsLabel(Name);
			}
		}

		#region variables 

		/// <summary>
		/// Every record fetched for the current user across pages. It is cleared on reload and used
		/// by the "All" filter to redraw without a request.
		/// </summary>
		List<ParentMIRIVOCombinedDescendants> l_AllParentRawData = new List<ParentMIRIVOCombinedDescendants>();
		/// <summary>
		/// Records waiting to be drawn. A batch can span several chained page requests and is
		/// cleared after each draw.
		/// </summary>
		List<ParentMIRIVOCombinedDescendants> l_ParentRawData = new List<ParentMIRIVOCombinedDescendants>();
		/// <summary>
		/// Records from the latest failed-courses response, replaced on each response.
		/// </summary>
		List<ParentMIRIVOCombinedDescendants> l_FailedRawData = new List<ParentMIRIVOCombinedDescendants>();
		object p_ParentPage;
		DataManager DataManager;
		/// <summary>
		/// Page size for list requests: 50, or one above the user count for failed and search
		/// requests.
		/// </summary>
		int i_PageSize=50;
		bool b_FirstLoadForUser=true;
		bool b_MoreDataToLoad=true;
		bool b_MoreThanOnePageOfData;
		/// <summary>
		/// True from the start of a load until a response has been drawn; LoadDescLoggedInUserStats
		/// reads it to detect a reload while a query is still running.
		/// </summary>
		bool b_QueryRunning;
		bool DrawingMoreProducts=false;
		/// <summary>
		/// Hierarchy for the current load, from HierarchyInfo. It resolves names and sizes the
		/// failed and search requests, and is null until the first response.
		/// </summary>
		List<MultiUser> l_Users;
		string s_Mode="";
		/// <summary>
		/// Zero-based page to request next. It is reset to 0 by every fresh load, search reset or
		/// filter change.
		/// </summary>
		int i_CurrentPageIndex=0;
		int i_Skip;
		/// <summary>
		/// User whose descendants are listed; that user's own row is drawn first.
		/// </summary>
		int i_CurrentMultiUserId;
		MIRIVONextGenDescendantSummary currentSummary=new MIRIVONextGenDescendantSummary();

		Grid g_Main;
		Grid g_Overlay;
		Grid g_Buttons;
		Frame fr_Filter;
		ActivityIndicator ai_Loading;
		Label lbl_NoStatsMsg;
		CustomEntry e_Search;
		/// <summary>
		/// True once a search has run, so that emptying the box reloads the full list.
		/// </summary>
		bool b_CanResetSearch;
		StackLayout sl_Summary;
		TapGestureRecognizer tap_Course=new TapGestureRecognizer();
		/// <summary>
		/// Active search text. While it is non-empty, scroll paging stops and rows are not drawn as
		/// a first call.
		/// </summary>
		string SearchTerm="";
		TapGestureRecognizer tap_Search=new TapGestureRecognizer();
		TapGestureRecognizer tap_Filter=new TapGestureRecognizer();
		ScrollView sv_ListDescendants;
		StackLayout sl_ListDescendants;
		ScrollView  sv_SummaryScroller;
		bool b_ShowFailedCourses;
		bool b_ShowPartCourses;
		double previousScrollPosition=0;

		#endregion
	}
}
