/*
 * Configures the app's branding through the base Options: colours, embedded images, footer items
 * and icons, page title overrides, and the main menu, which is built last from the finished
 * settings. It also holds a pathway routine. That routine filters pathway items down to an allowed
 * id list, stores them on the shared DataManager, and preloads the data each action type needs. It
 * then polls until every type has been counted, and only then hides the loading overlay and pushes
 * a PathwayCarousel.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Xamarin.Forms;
using Bravatec.Xamarin.Shell;
using Bravatec.Xamarin.Forms.Menu;
using Bravatec.Xamarin.Shell.Menu;
using Bravatec.Xamarin.Forms;
using System.Threading.Tasks;
using Bravatec.Core.Models.Api.Pathway;

namespace ObdeVo
{
	public class Settings : Bravatec.Xamarin.Shell.Options
	{
	    #region OVERLAY
	    private ILoadingOverlayControl _overlayController;

        /// <summary>
        /// Resolved on first use and cached. If the dependency service returns null, nothing is
        /// cached and the lookup runs again on the next access.
        /// </summary>
        public ILoadingOverlayControl OverlayController => _overlayController ?? (_overlayController = DependencyService.Get<ILoadingOverlayControl>());
        #endregion

        /// <summary>
        /// Casts the static Menu.DataManager to the shell type; an object of another type makes
        /// this throw InvalidCastException.
        /// </summary>
        private Bravatec.Xamarin.Shell.DataManager DataManagerShell => (Bravatec.Xamarin.Shell.DataManager)Bravatec.Xamarin.Forms.Menu.Menu.DataManager;

		public Settings()
		{
			base.ApplicationId=35;
			Bravatec.Xamarin.Forms.Options.ApplicationKey="00000000-0000-0000-0000-000000000000";
			base.VersionLabelText="Version 1.1.9";
			
			base.LoginPageType=typeof(Settings);

			base.BrandingName="ObdeVo";
			base.BrandingId=336;
			base.LandingPageLoginText="Learning Hub";

			base.DarkGrey=Color.FromHex("494949");
			base.LoginPageBackground=Color.FromHex("214A6E");
			
			// Each key matches a FooterTerm in l_FooterIcons below and is paired with a second
			// name; "Library" pairs with "Bookshelf".
			kvp_FooterItems=new List<KeyValuePair<string,string>>
			{
				new KeyValuePair<string,string>("Home","Home"),
				new KeyValuePair<string,string>("Courses","Courses"),
				new KeyValuePair<string,string>("Library","Bookshelf"),
				new KeyValuePair<string,string>("Activity","Activity"),
				new KeyValuePair<string,string>("Profile","Profile")
			};

			base.LoginLogoImageSource=ImageSource.FromResource("ObdeVo.Images.Revamp.image_logo.png");
			base.LandingHeaderBanner=ImageSource.FromResource("ObdeVo.Images.public.png");
			base.LandingHeaderLogo=FFImageLoading.Svg.Forms.SvgImageSource.FromResource("ObdeVo.Images.public.svg");
			base.ButtonBackground=Color.FromHex("#214A6E");
			base.SurveyButtonBackground=Color.FromHex("#214A6E");
			base.PrimaryAppColour=Color.FromHex("#DCCC81");
			base.Primary=Color.FromHex("#DCCC81");
			base.Secondary=Color.FromHex("#214A6E");
			base.MenuGridBG=Color.FromHex("#214A6E");
			base.BehindTileBackground=Color.FromHex("214A6E");
			base.MenuTilesDescColour=Color.White;
			base.MenuTilesTitleColour=Color.White;
			base.PathwayTextColour=Color.FromHex("#214A6E");
			base.LandingResourceCategoryId=34779;
			base.CDNMenuContainerHeaderImage="https://cdn.example/genericforumicons/AppSliderLogo.png";
			
			base.MenuBackgroundImage=ImageSource.FromResource("ObdeVo.Images.campusBG.jpg");
			base.CampusHeaderBackground=Color.FromHex("214A6E");
			base.CampusAltPrimary=Color.FromHex("D9CB86");
			base.CampusAltSecondary=Color.FromHex("7D8B7A");

			// Each selected icon uses a file ending in "2", and its unselected counterpart uses
			// the matching file ending in "1".
			base.SvgFooterHomeSelectedUrl=FFImageLoading.Svg.Forms.SvgImageSource.FromFile("home2.svg");
			base.SvgFooterProfileSelectedUrl=FFImageLoading.Svg.Forms.SvgImageSource.FromFile("profile2.svg");
			base.SvgFooterCoursesSelectedUrl=FFImageLoading.Svg.Forms.SvgImageSource.FromFile("courses2.svg");
			base.SvgFooterSignInSelectedUrl=FFImageLoading.Svg.Forms.SvgImageSource.FromFile("signin2.svg");
			base.SvgFooterFeatureSelectedsUrl=FFImageLoading.Svg.Forms.SvgImageSource.FromFile("features2.svg");
			base.SvgFooterStatsSelectedUrl=FFImageLoading.Svg.Forms.SvgImageSource.FromFile("stats2.svg");
			base.SvgFooterBookshelfSelectedUrl=FFImageLoading.Svg.Forms.SvgImageSource.FromFile("bookshelf2.svg");
			base.SvgFooterActivitySelectedUrl=FFImageLoading.Svg.Forms.SvgImageSource.FromFile("activity2.svg");
			base.SvgFooterActivityUrl=FFImageLoading.Svg.Forms.SvgImageSource.FromFile("activity1.svg");
			base.SvgFooterStatsUrl=FFImageLoading.Svg.Forms.SvgImageSource.FromFile("stats1.svg");
			base.SvgFooterHomeUrl=FFImageLoading.Svg.Forms.SvgImageSource.FromFile("home1.svg");
			base.SvgFooterCoursesUrl=FFImageLoading.Svg.Forms.SvgImageSource.FromFile("courses1.svg");
			base.SvgFooterBookshelfUrl=FFImageLoading.Svg.Forms.SvgImageSource.FromFile("bookshelf1.svg");
			base.SvgFooterProfileUrl=FFImageLoading.Svg.Forms.SvgImageSource.FromFile("profile1.svg");

			kvp_FooterItems = new List<KeyValuePair<string, string>>
			{
				new KeyValuePair<string,string>("Home","Home"),
				new KeyValuePair<string,string>("Courses","Courses"),
				new KeyValuePair<string,string>("Library","Bookshelf"),
				new KeyValuePair<string,string>("Activity","Activity"),
				new KeyValuePair<string,string>("Profile","Profile")
			};

			// These entries read the Svg properties assigned above, so this list must come after
			// them. LocalSource is the selected icon and UnselectedLocalSource the unselected one.
			l_FooterIcons = new List<FooterIcons>()
			{
				new FooterIcons{FooterTerm="Home",LocalSource=SvgFooterHomeSelectedUrl,UnselectedLocalSource=SvgFooterHomeUrl},
				new FooterIcons{FooterTerm="Courses",LocalSource=SvgFooterCoursesSelectedUrl,UnselectedLocalSource=SvgFooterCoursesUrl},
				new FooterIcons{FooterTerm="Library",LocalSource=SvgFooterBookshelfSelectedUrl,UnselectedLocalSource=SvgFooterBookshelfUrl},
				new FooterIcons{FooterTerm="Activity",LocalSource=SvgFooterActivitySelectedUrl,UnselectedLocalSource=SvgFooterActivityUrl},
				new FooterIcons{FooterTerm="Profile",LocalSource=SvgFooterProfileSelectedUrl,UnselectedLocalSource=SvgFooterProfileUrl},
			};

			// Maps a menu key to the title shown for it; "\n" splits a title over two lines.
			PageTitles=new Dictionary<string,string>
			{
				{
					"Appraisals",
					"Performance\nReviews"
				},
				{
					"Courses",
					"Online Courses"
				},
				{
					"Events",
					"Course Booking"
				},
				{
					"Checklists",
					"Learning\nChecklist"
				},
				{
					"Inbox",
					"Messages"
				},
                {
					"Library",
					"Bookshelf"
				},
                 {
					"Authorisations",
					"Learning Checklist"
				}
            };
			StaffTitles=new Dictionary<string,string>
			{
				{
					"Staff Appraisals",
					"Team Appraisals"
				},
				{
					"Staff Authorisations",
					"Team Authorisations"
				}
			};
			// Here "User Appraisals" is shown as "Staff Appraisals", while StaffTitles renames
			// "Staff Appraisals" to "Team Appraisals".
			UserTitles=new Dictionary<string,string>
			{
				{
					"User Appraisals",
					"Staff Appraisals"
				},
				{
					"User Authorisations",
					"Staff Authorisations"
				}
			};

			// Built last and given this instance, so the menu receives settings that are already
			// fully assigned.
			MainMenuV3 mainMenu=new MainMenuV3(this, true);
			base.MenuData=mainMenu;
		}

		private void DirectToPathway()
		{
			// Opens the pathway site in the device's browser, dispatched to the main thread.
			Device.BeginInvokeOnMainThread(delegate
			{
				Device.OpenUri(new Uri("https://pathway.example/"));
			});
		}

		/// <summary>
		/// Expects non-null l_Items and l_BronzeItems and a gridlayout with a DataManager. Items
		/// are kept only if their Action_Data parses to a positive id found in l_BronzeItems. For
		/// example, "12" with 12 in the list is kept, while "-3" and "abc" are dropped.
		/// </summary>
		private void GetPathwayItemsAndAllocation(MainMenuV2 gridlayout, List<PathwayItem> l_Items,List<int> l_BronzeItems,PathwayGroup pg_Group,PathwayFolder pf_Folder)
		{
			// The text changes only when the overlay is already showing.
			if(OverlayController != null && OverlayController.IsOverlayVisible()){
				OverlayController.ChangeOverlayText("Retrieving Items...");
			}
			List<PathwayItem> list =new List<PathwayItem>();
			foreach(PathwayItem item in l_Items)
			{
				int actionId=0;
				// Non-numeric Action_Data leaves actionId at 0, so the item is skipped and the
				// int.Parse below never sees bad input.
				int.TryParse(item.Action_Data,out actionId);

				if(actionId>0&&l_BronzeItems.Contains(int.Parse(item.Action_Data)))
				{
					list.Add(item);
				}
			}
			// ToList stores a separate copy on the shared DataManager for later pathway pages.
			gridlayout.DataManager.l_PathwayItems = list.ToList();
			foreach(PathwayItem pathwayItem in list)
			{
                // AlternativeAction starts as the item's own Action; only the three cases below
                // give it a different name.
                pathwayItem.AlternativeAction = pathwayItem.Action;
                switch (pathwayItem.Action)
                
				{
				case "Custom Elearning":
					pathwayItem.AlternativeAction="Elearning";
					break;
				case "AuthorisationGroups":
					pathwayItem.AlternativeAction = "Authorisations";
					break;
				case "Resource Non Mandatory":
					pathwayItem.AlternativeAction="Resource";
					break;
				
				}
			}

			List<string> l_ActionTypes;
			l_ActionTypes = new List<string>();
            // Distinct Action values in first-seen order. Grouping uses Action, not
            // AlternativeAction, so the switch below also sees names such as "Custom Elearning"
            // and "AuthorisationGroups".
            l_ActionTypes = list.GroupBy((PathwayItem g)=>g.Action).Select((IGrouping<string,PathwayItem> s)=>s.First().Action).ToList();

			// Defined here but run only when an authorisations action type is met.
			Func<Task<ValueTuple<bool,GroupsAuthsAndAssigns>>> function = new Func<Task<ValueTuple<bool, GroupsAuthsAndAssigns>>>(async delegate
			{
					return await gridlayout.DataManager.api.CallApiAsync<GroupsAuthsAndAssigns>("/v1/authorisations/GroupsAuthsAndAssigns", RequestMethod.GET, null, null, false);
			});


			Device.BeginInvokeOnMainThread(delegate
			{
				// i_TypesCalled counts action types whose data is ready; the timer below waits
				// until it reaches the number of action types. b_GettingProds marks that a product
				// fetch is already running.
				bool b_GettingProds=false;
				int i_TypesCalled=0;
				foreach(string actionType in l_ActionTypes)
				{
					switch(actionType)
					{
					case "Elearning":
					case "Custom Elearning":
						// For example, types ["Elearning", "Custom Elearning"] with an empty list:
						// the first starts the fetch, and the second sees b_GettingProds and is
						// counted at once. The fetch adds one more count when it finishes, giving
						// 2.
						if(gridlayout.DataManager.l_PathwayValidProducts==null||(gridlayout.DataManager.l_PathwayValidProducts.Count==0&&!b_GettingProds))
						{
							b_GettingProds=true;
							// Products are fetched first and custom courses second, inside the
							// first callback. The type is counted only in the second callback.
							gridlayout.DataManager.DataAccess.CallProcedure(gridlayout.DataManager.SessionId,"GetMultiUserValidProducts",new List<Param>
							{
								new Param("MultiUserId",gridlayout.DataManager.MultiUser.MultiUserId),
								new Param("TreatPreviousGenerationPassesAsCurrentGenerationPasses",true)
							},delegate(IAsyncResult productsResult)
							{
								using(List<MultiUsersValidUsers_Employees_View>.Enumerator productEnumerator=gridlayout.DataManager.DataAccess.GetList<MultiUsersValidUsers_Employees_View>(productsResult).GetEnumerator())
								{
									while(productEnumerator.MoveNext())
									{
										MultiUsersValidUsers_Employees_View product = productEnumerator.Current;
										// Skips products already present, compared by ProductId.
										if(Enumerable.Count(gridlayout.DataManager.l_PathwayValidProducts,(ValidProduct c)=>c.ProductId==product.ProductId)==0)
										{
											gridlayout.DataManager.l_PathwayValidProducts.Add(new ValidProduct
											{
												ProductId=product.ProductId,
												CustomCourseId=0,
												CurrentStatus=product.CurrentStatus,
												PercentageComplete=int.Parse(Math.Round(product.PercentageComplete).ToString())
											});
										}
									}
								}
								gridlayout.DataManager.DataAccess.CallProcedure(gridlayout.DataManager.SessionId,"GetMultiUsersValidCustomCourses",new List<Param>
								{
									new Param("MultiUserId",gridlayout.DataManager.MultiUser.MultiUserId)
								},delegate(IAsyncResult customCoursesResult)
								{
									b_GettingProds=false;
									using(List<MultiUsersValidCustomCourses_View>.Enumerator customCourseEnumerator=gridlayout.DataManager.DataAccess.GetList<MultiUsersValidCustomCourses_View>(customCoursesResult).GetEnumerator())
									{
										while(customCourseEnumerator.MoveNext())
										{
											MultiUsersValidCustomCourses_View customCourse = customCourseEnumerator.Current;
											// Skips custom courses already present, compared by
											// CustomCourseId.
											if(Enumerable.Count(gridlayout.DataManager.l_PathwayValidProducts,(ValidProduct c)=>c.CustomCourseId==customCourse.CustomCoursesId)==0)
											{
												gridlayout.DataManager.l_PathwayValidProducts.Add(new ValidProduct
												{
													ProductId=0,
													CustomCourseId=customCourse.CustomCoursesId,
													CurrentStatus=customCourse.CurrentStatus,
													PercentageComplete=int.Parse(Math.Round(customCourse.PercentageComplete.HasValue?customCourse.PercentageComplete.Value:0.0).ToString())
												});
											}
										}
									}
									i_TypesCalled++;
								});
							});
						}
						else
						{
							i_TypesCalled++;
						}
						break;
					case "Authorisations":
					case "AuthorisationGroups":
						try
						{
							// Blocks the main thread until the authorisations request finishes.
							// The type is counted whether or not the call reports success.
							ValueTuple<bool,GroupsAuthsAndAssigns> authsResult = Task.Run (function).Result;
							bool succeeded = authsResult.Item1;
							GroupsAuthsAndAssigns groupsAuthsAndAssigns = authsResult.Item2;
							if(succeeded)
							{
								// Only a successful call replaces l_UserAssigns; on failure the
								// previous value stays.
								gridlayout.DataManager.l_UserAssigns=groupsAuthsAndAssigns.l_AuthAssigns;
							}
						}
						catch(Exception ee)
						{
							ee.ToString();
						}
						i_TypesCalled++;
						break;
					// Other action types need no preloading and are counted immediately.
					default:
						i_TypesCalled++;
						break;
					}
				}
				try
				{
					// Polls every half second until every action type is counted, then hides the
					// overlay and pushes the carousel once; returning false stops the timer. If a
					// type is never counted, the timer keeps running and the carousel does not open.
					Device.StartTimer(TimeSpan.FromSeconds(0.5),delegate
						{
						if(i_TypesCalled>=l_ActionTypes.Count)
						{
							if(this.OverlayController != null && this.OverlayController.IsOverlayVisible()){
								this.OverlayController.HideOverlay();
								this.OverlayController.ChangeOverlayText("");
							}
							Page page=null;
							// Pathway_Group_Id becomes PathwayId, and Is_Member becomes
							// IsUserMember.
							PathwayGroups pathwayGroup = new PathwayGroups
							{
								Group_Id=pg_Group.Group_Id,
								IsUserMember=pg_Group.Is_Member,
								PathwayId=pg_Group.Pathway_Group_Id
							};
							page=new PathwayCarousel(gridlayout.DataManager,pf_Folder,pathwayGroup,-1,false, "");
							// Pushes onto the navigation of whatever page is MainPage when the
							// timer fires.
							Xamarin.Forms.Application.Current.MainPage.Navigation.PushAsync(page);
							return false;
						}
						return true;
						});
				}
				catch(Exception ex)
				{
					ex.ToString();
				}
				
			});
		}
	}
}
