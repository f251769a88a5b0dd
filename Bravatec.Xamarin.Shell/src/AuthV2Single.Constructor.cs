/*
 * Builds the detail page for one authorisation assignment and sets it as the page content. It
 * first decides whether the signed-in user is viewing their own assignment or someone else's. It
 * then collects timeline entries (self-authorisation, authorisation, not-applicable and evidence
 * uploads) into l_AuthActivities. After that it lays out a title card with a status badge, an
 * authorise checkbox, an optional not-applicable checkbox and an optional resources list, a hidden
 * activity card, and a bottom bar for comments and evidence uploads. Most of what appears depends
 * on ParentPage state: its evidence lists, descendant summaries, resource configuration and
 * feature flags. The status is set by changeStatus, unless resources are configured, in which case
 * CallResourceItems is called instead; GetComments runs only after every container it could fill
 * exists.
 */
using Bravatec.Xamarin.Forms;
using Bravatec.Xamarin.Forms.Menu;
using FFImageLoading.Svg.Forms;
using PCLStorage;
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;


namespace Bravatec.Xamarin.Shell
{
    public partial class AuthV2Single : MenuContainerPage
    {
        /// <summary>
        /// Stores the passed lists in fields as they are, including a null l_depend. _ManagerOnly
        /// is copied into ManagerOnly, but the checks in this constructor read aav.Manager_Only
        /// instead.
        /// </summary>
        public AuthV2Single(DataManager dm, AuthorisationAssignV2 aav, AuthsV2Main Parent, List<AuthorisationAssignV2> l_drawn, List<AuthorisationAssignComment> l_Comments, List<Bravatec.Xamarin.Forms.Generic_Dependency> l_depend = null, Boolean _ManagerOnly = false, Boolean _AuthorisedSinceCall = false)
            : base(false)
        {
            this.g_Activity = new Grid();
            ActivityIndicator activityIndicator = new ActivityIndicator
            {
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
                Color = global::Xamarin.Forms.Color.Black,
                IsVisible = false
            };
            // Starts hidden. When comments are allowed, it shares the comment entry's cell further
            // down, so it is drawn over the text box.
            this.ai_CommentSaving = activityIndicator;

            this._filesToRemoveOnAppearing = new List<IFile>();

            l_BytesToUpload = new List<Byte>();
            // 46080 bytes is 45 × 1024. The chunk size and the empty byte buffer are set here,
            // before any upload handler on the page can run.
            i_UploadChunkSize = 46080;


            dataManager = dm;
            currentAuthAssign = aav;
            // These two flags are exact complements, so exactly one is true. For example,
            // aav.MultiUserId 12 with signed-in user 12 gives employee view; user 7 gives manager
            // view. Because of this, every later "else if (b_ManagerView)" branch is reached
            // whenever employee view is false.
            b_ManagerView = aav.MultiUserId != dm.MultiUser.MultiUserId; //viewing someone elses - manager
            b_EmployeeView = aav.MultiUserId == dm.MultiUser.MultiUserId; // manager viewing their own
            b_AuthorisedSinceCall = _AuthorisedSinceCall;

            l_AllComments = l_Comments;
            ParentPage = Parent;

            // In manager view, the displayed name comes from the parent's descendant summaries. A
            // summary with this MultiUserId must be present, because its fields are read straight
            // from the FirstOrDefault result.
            if (b_ManagerView)
            {
                var curr_summary = ParentPage.l_Descendants.FirstOrDefault(o => o.MultiUserId == aav.MultiUserId);
                MultiUser = new AuthMU { MultiUserId = curr_summary.MultiUserId, Firstname = curr_summary.Firstname, Surname = curr_summary.Surname };
            }
            else
            {
                MultiUser = new AuthMU { MultiUserId = dm.MultiUser.MultiUserId, Firstname = dm.MultiUser.Firstname, Surname = dm.MultiUser.Surname };
            }

            // Configuration 10 says who may upload evidence: "1" means the employee only, "2" the
            // manager only, "3" both. For example, value "2" in manager view gives true and in
            // employee view gives false. If the feature flag is off or no such configuration
            // exists, b_UploadEvidence keeps whatever value the field already holds.
            Generic_Configuration gnc = ParentPage.l_ResourceNeedUpload.FirstOrDefault(x => x.Configuration_Id == 10);
            if (ParentPage.b_MultiUploadEvidence && gnc != null)
            {
                b_UploadEvidence = (b_EmployeeView && new String[2] { "1", "3" }.Contains(gnc.Value))
                                   || (b_ManagerView && new String[2] { "2", "3" }.Contains(gnc.Value));
            }


            l_DependencyItems = l_depend;
            l_DrawnAuthorisationsList = l_drawn;
            ism = DependencyService.Get<ISettingsManager>();

            ManagerOnly = _ManagerOnly;

            // A self-authorisation entry is added only when the assignee is not also the recorded
            // authoriser, the assignment is not manager-only, and Allowcomments is not 4. When the
            // assignee authorised themselves, only the authorisation entry below appears.
            if (aav.SelfAuthDate != null && aav.MultiUserId != aav.AuthorisedById && !aav.Manager_Only && aav.Allowcomments != 4)
            {
                // Null name parts become empty strings. "Ann" and "Lee" give the heading "Ann Lee
                // marked as authorised" and the initials "AL".
                var ActName = (MultiUser.Firstname != null ? MultiUser.Firstname : "") + " " + (MultiUser.Surname != null ? MultiUser.Surname : "");
                var ActInitials = (MultiUser.Firstname != null ? MultiUser.Firstname.Substring(0, 1) : "") + (MultiUser.Surname != null ? MultiUser.Surname.Substring(0, 1) : "");
                l_AuthActivities.Add(new AuthActivity
                {
                    EntryDate = aav.SelfAuthDate.Value,
                    Type = EntryType.Authorisation,
                    EntryContent = aav.MultiUserId.ToString(),
                    BGColour = Color.FromHex("FFDCAD"),
                    HeaderColour = Color.FromHex("FF9508"),
                    EntryHeading = ActName + " marked as authorised",
                    EntryInitials = ActInitials
                });
            }

            // When Allowcomments is 4, the initials and the id come from the assignee. Otherwise
            // they come from the recorded authoriser. In both cases the heading text uses
            // Authoriser_Full_Name.
            if (aav.AuthorisedDate != null)
            {
                string inits = "";
                decimal resolver_id = 0;
                if (aav.Allowcomments == 4)
                {
                    var fullname = MultiUser.Firstname + " " + MultiUser.Surname;
                    // A char plus a string yields a string, so "Ann" and "Lee" give "A L", with a
                    // space unlike the other branches.
                    inits = MultiUser.Firstname[0] + " " + MultiUser.Surname[0];
                    resolver_id = aav.MultiUserId;

                }
                else
                {
                    // One initial is taken per space-separated word. "Ann Marie Lee" gives "AML".
                    // Empty words from double, leading or trailing spaces are skipped.
                    String[] splits = aav.Authoriser_Full_Name.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                    var fullname = aav.Authoriser_Full_Name;

                    foreach (String first in splits)
                    {
                        inits += first[0].ToString().ToUpper();
                    }
                    // When AuthorisedById is null, this becomes 0, so EntryContent is the string
                    // "0".
                    resolver_id = aav.AuthorisedById.GetValueOrDefault();
                }


                l_AuthActivities.Add(new AuthActivity
                {
                    EntryDate = aav.AuthorisedDate.Value,
                    Type = EntryType.Authorisation,
                    EntryContent = resolver_id.ToString(),
                    BGColour = Color.FromHex("ADE3D0"),
                    HeaderColour = Color.FromHex("32B989"),
                    EntryHeading = aav.Authoriser_Full_Name + " marked as authorised",
                    EntryInitials = inits
                });
            }




            // If no NADate is stored, the entry takes the current time, so it gets a new timestamp
            // each time the page is built. Its initials come from the assignee, as for the
            // self-authorisation entry.
            if (aav.NA != null && aav.NA == 1)
            {
                var ActName = (MultiUser.Firstname != null ? MultiUser.Firstname : "") + " " + (MultiUser.Surname != null ? MultiUser.Surname : "");
                var ActInitials = (MultiUser.Firstname != null ? MultiUser.Firstname.Substring(0, 1) : "") + (MultiUser.Surname != null ? MultiUser.Surname.Substring(0, 1) : "");
                l_AuthActivities.Add(new AuthActivity
                {
                    EntryDate = aav.NADate != null ? aav.NADate.Value : DateTime.Now,
                    Type = EntryType.Authorisation,
                    EntryContent = aav.MultiUserId.ToString(),
                    BGColour = Color.FromHex("ECECF0"),
                    HeaderColour = Color.FromHex("3F3D56"),
                    EntryHeading = "Marked as not applicable",
                    EntryInitials = ActInitials
                });
            }


            #region Check Support Level and Resolved By

            // Evidence for this assignment comes from l_UserAuthEvidence in employee view and from
            // l_StaffAuthEvidence in manager view. Each matching link becomes one Evidence entry
            // that keeps its Link_Id and creator. A null Create_Id is stored as 0.
            if (b_EmployeeView && ParentPage.l_UserAuthEvidence.Where(e => e.Authorisation_Assign_Id == currentAuthAssign.AuthorisationAssignId).Count() > 0)
            {
                foreach (GenericLink gl in ParentPage.l_UserAuthEvidence.Where(e => e.Authorisation_Assign_Id == currentAuthAssign.AuthorisationAssignId))
                {
                    String evAddedBy = "";
                    String initials = "";
                    if (gl.Create_Id == dataManager.MultiUser.MultiUserId)
                    {
                        evAddedBy = dataManager.MultiUser.Firstname + " " + dataManager.MultiUser.Surname;
                        // The empty string forces string concatenation. Without it, char + char
                        // would add the character codes, so "Ann"/"Lee" would give the number 141
                        // instead of "AL".
                        initials = dataManager.MultiUser.Firstname[0] + "" + dataManager.MultiUser.Surname[0];

                    }
                    else
                    {
                        // Links created by anyone other than the viewer are labelled generically
                        // and get empty initials.
                        evAddedBy = "Your manager";
                    }
                    l_AuthActivities.Add(new AuthActivity
                    {
                        EntryDate = gl.Create_Date,
                        Type = EntryType.Evidence,
                        EntryContent = gl.Link_Description,
                        BGColour = Color.FromHex("FAFAFB"),
                        HeaderColour = dataManager.Options.DarkText,
                        EntryHeading = evAddedBy + " uploaded evidence",
                        EntryInitials = initials,
                        EntryId = gl.Link_Id,
                        Create_Id = gl.Create_Id ?? 0
                    });
                }

            }
            else if (b_ManagerView && ParentPage.l_StaffAuthEvidence.Where(e => e.Authorisation_Assign_Id == currentAuthAssign.AuthorisationAssignId).Count() > 0)
            {
                // Manager view tells apart three kinds of creator: the viewing manager, the
                // assignee shown on this page, and any other user.
                foreach (GenericLink gl in ParentPage.l_StaffAuthEvidence.Where(e => e.Authorisation_Assign_Id == currentAuthAssign.AuthorisationAssignId))
                {
                    String evAddedBy = "";
                    String initials = "";
                    if (gl.Create_Id == dataManager.MultiUser.MultiUserId)
                    {
                        evAddedBy = dataManager.MultiUser.Firstname + " " + dataManager.MultiUser.Surname;
                        initials = dataManager.MultiUser.Firstname[0] + "" + dataManager.MultiUser.Surname[0];
                    }
                    else if (gl.Create_Id == currentAuthAssign.MultiUserId)
                    {
                        evAddedBy = MultiUser.Firstname + " " + MultiUser.Surname;
                        initials = MultiUser.Firstname[0] + "" + MultiUser.Surname[0];
                    }
                    else
                    {
                        evAddedBy = "A manager";
                    }
                    l_AuthActivities.Add(new AuthActivity
                    {
                        EntryDate = gl.Create_Date,
                        Type = EntryType.Evidence,
                        EntryContent = gl.Link_Description,
                        BGColour = Color.FromHex("FAFAFB"),
                        HeaderColour = dataManager.Options.DarkText,
                        EntryHeading = evAddedBy + " uploaded evidence",
                        EntryInitials = initials,
                        EntryId = gl.Link_Id,
                        Create_Id = gl.Create_Id ?? 0
                    });
                }
            }

            #endregion




            #region ROW 0 - Title / Subheading (Type of resource)
            // g_Main has two auto rows. Row 0 holds the title card and row 1 holds the activity
            // card, which starts hidden.
            Grid g_Header = new Grid { BackgroundColor = dm.Options.PageBackground };
            g_Main = g_Header;

            g_Main.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });

            g_Main.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });

            //ROW 0
            Grid g_Inner_Header = new Grid { Margin = new Thickness(10), BackgroundColor = global::Xamarin.Forms.Color.White };
            Grid g_TitleWrapper = g_Inner_Header;
            Grid g_ActivityWrapper = new Grid { IsVisible = false, Margin = new Thickness(10), BackgroundColor = global::Xamarin.Forms.Color.White };
            g_Activity = g_ActivityWrapper;
            

            g_Main.Children.Add(g_TitleWrapper, 0, 0);
            g_Main.Children.Add(g_Activity, 0, 1);
            #endregion



            #region ROW 0 

            // Row 0 is the title and row 1 is the 40-unit status badge. Row 2 is the authorise
            // bar; rows 3 and 4 are added later for the resources heading and list.
            g_Inner_Header.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });
            g_Inner_Header.RowDefinitions.Add(new RowDefinition { Height = new GridLength(40, GridUnitType.Absolute) });
            g_Inner_Header.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });

            lbl_Title = new global::Xamarin.Forms.Label { Text = aav.Description.ConvertUnicode(), FontSize = dataManager.Options.LargeTextSize, FontFamily = dm.Options.TextFamilyBold, Margin = new Thickness(20, 15) };
            lbl_Title.TextColor = global::Xamarin.Forms.Color.FromHex("3F3D56");

            Grid g_AuthStatusWrapper = new Grid { Margin = new Thickness(20, 0) };



            // The badge column is a fixed 140 wide so the 132-wide outline fits inside it.
            g_AuthStatusWrapper.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(140, GridUnitType.Absolute) });

            lbl_Status = new global::Xamarin.Forms.Label
            {
                // Initial text shown until the status is set.
                Text = "Not Started",
                BackgroundColor = global::Xamarin.Forms.Color.Transparent,
                TextColor = global::Xamarin.Forms.Color.Gray,
                Margin = new Thickness(0, 0),
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalTextAlignment = TextAlignment.Center,
                FontSize = dataManager.Options.PrimaryTextSize,
                FontFamily = dataManager.Options.TextFamily,
                AutomationId = "ath_AuthStatusLbl"
            };




            // The 132×32 grey box sits behind the 130×30 white box in the same cell, which leaves
            // a thin grey outline. Children added later draw on top, so the label at the end is
            // visible above both boxes.
            bv_Outer = new BoxView
            {
                CornerRadius = 5,
                HeightRequest = 32,
                WidthRequest = 132,
                Color = global::Xamarin.Forms.Color.Gray,
                VerticalOptions = LayoutOptions.Center,
                Margin = new Thickness(0, 0)
            };


            bv_Inner = new BoxView
            {
                CornerRadius = 5,
                HeightRequest = 30,
                WidthRequest = 130,
                Color = global::Xamarin.Forms.Color.White,
                VerticalOptions = LayoutOptions.Center,
                Margin = new Thickness(2, 0)
            };



            g_TitleWrapper.Children.Add(lbl_Title, 0, 0);
            g_AuthStatusWrapper.Children.Add(bv_Outer, 0, 0);
            g_AuthStatusWrapper.Children.Add(bv_Inner, 0, 0);
            g_AuthStatusWrapper.Children.Add(lbl_Status, 0, 0);
            g_TitleWrapper.Children.Add(g_AuthStatusWrapper, 0, 1);

            #endregion

            #region ROW 1

            // Column 0 is the checkbox, column 1 is the "Authorise" text, and column 2 is the
            // optional not-applicable control.
            Grid g_Bottom = new Grid { Margin = new Thickness(20, 12, 10, 12), RowSpacing = 0 };

            g_Bottom.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(45, GridUnitType.Absolute) }); // For the tickbox.
            g_Bottom.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(90, GridUnitType.Absolute) });
            g_Bottom.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });

            g_Bottom.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });
            g_Bottom.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });


            Grid.IGridList<View> children = g_Bottom.Children;
            BoxView item = new BoxView
            {
                Color = ((currentAuthAssign.AuthorisedDate != null) ? global::Xamarin.Forms.Color.FromHex("00A96C") : global::Xamarin.Forms.Color.FromHex("3F3D56")),
                CornerRadius = 5.0,
                ClassId = "Background"
            };
            // The coloured background spans columns 0 to 1 of row 0. It is green when authorised
            // and dark otherwise, and the white label is drawn on it.
            children.Add(item, 0, 2, 0, 1);

            // The checkbox always starts unchecked. Its ClassId carries the assignment id as text.
            sw_SelfAuth = new Bravatec.Xamarin.Forms.Controls.Checkbox { ClassId = aav.AuthorisationAssignId.ToString(), VerticalOptions = LayoutOptions.Center, HorizontalOptions = LayoutOptions.Center, WidthRequest = 36, HeightRequest = 36, IsChecked = false, AutomationId = "ath_AuthCheckBox" };
            #endregion



            // Exactly one handler is attached because the two view flags are complementary. The
            // assignee's own toggle goes to SelfAuthToggled; another person's goes to
            // ManagerAuthToggled.
            if (b_EmployeeView)
            {
                sw_SelfAuth.OnCheckChanged += SelfAuthToggled;
            }
            else if (b_ManagerView)
            {
                sw_SelfAuth.OnCheckChanged += ManagerAuthToggled;
            }

            // This box and the checkbox have no position, so both land in column 0, row 0. The
            // 24×24 white square sits behind the 36×36 checkbox over the coloured background.
            g_Bottom.Children.Add(new BoxView
            {
                Color = global::Xamarin.Forms.Color.White,
                HeightRequest = 24,
                WidthRequest = 24,
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Center
            });

            g_Bottom.Children.Add(sw_SelfAuth);


           

            g_Bottom.Children.Add(new FontLabel
            {
                Text = aav.AuthorisedDate != null ? "Authorised" : "Authorise",
                TextColor = global::Xamarin.Forms.Color.White,
                BackgroundColor = global::Xamarin.Forms.Color.Transparent,
                FontFamily = dm.Options.TextFamilyBold,
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalTextAlignment = TextAlignment.Start,
                Margin = new Thickness(2, 0, 0, 0),
                FontSize = dataManager.Options.PrimaryTextSize,
            }, 1, 0);

            // The not-applicable option appears only when it is enabled for the assignment and the
            // viewer matches the manager-only flag. That means the employee on an ordinary
            // assignment, or a manager on a manager-only one.
            if (aav.ShowNAOption != null && aav.ShowNAOption == 1)
            {
                if (((b_EmployeeView && !currentAuthAssign.Manager_Only) || (b_ManagerView && currentAuthAssign.Manager_Only)))
                {


                    Grid na_grid = new Grid { RowSpacing = 0 };

                    na_grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(45, GridUnitType.Absolute) }); // For the tickbox.
                    na_grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
                    sw_NAAuth = new Bravatec.Xamarin.Forms.Controls.Checkbox { ClassId = aav.AuthorisationAssignId.ToString(), VerticalOptions = LayoutOptions.Center, WidthRequest = 35, IsChecked = false, AutomationId = "ath_NACheckBox" };
                    // The checked state is set before NAToggled is subscribed, so this initial
                    // assignment happens without the handler attached.
                    sw_NAAuth.IsChecked = (aav.NA != null && aav.NA == 1);
                    // Once the assignment is authorised, not-applicable can no longer be changed,
                    // except when Allowcomments is 4.
                    if (aav.AuthorisedDate != null && (aav.Allowcomments == null || aav.Allowcomments != 4))
                    {
                        sw_NAAuth.IsEnabled = false;
                    }
                    sw_NAAuth.OnCheckChanged += NAToggled;
                    na_grid.Children.Add(sw_NAAuth, 0, 0);

                    na_grid.Children.Add(new FontLabel
                    {
                        Text = "Not Applicable",
                        TextColor = global::Xamarin.Forms.Color.FromHex("3F3D56"),
                        BackgroundColor = global::Xamarin.Forms.Color.Transparent,
                        FontFamily = dm.Options.TextFamilyBold,
                        VerticalTextAlignment = TextAlignment.Center,
                        HorizontalTextAlignment = TextAlignment.Start,
                        Margin = new Thickness(2, 0, 0, 0),
                        FontSize = dataManager.Options.PrimaryTextSize,
                    }, 1, 0);


                    g_Bottom.Children.Add(na_grid, 2, 0);

                }
            }



            g_Inner_Header.Children.Add(g_Bottom, 0, 2);

            g_Inner_Header.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });
            g_Inner_Header.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });

            // This one-unit line shares row 2 with the authorise bar and is aligned to its bottom
            // edge.
            g_Inner_Header.Children.Add(new BoxView { HeightRequest = 1, HorizontalOptions = LayoutOptions.FillAndExpand, VerticalOptions = LayoutOptions.End, Color = global::Xamarin.Forms.Color.FromHex("E5E5E5") }, 0, 2);

            // When the resources view is off, the status is set straight away.
            if (ParentPage.b_MultiViewResource)
            {
                g_Inner_Header.Children.Add(new global::Xamarin.Forms.Label { Text = "Resources", FontSize = dataManager.Options.LargeTextSize, FontFamily = dm.Options.TextFamilyBold, Margin = new Thickness(10, 20), TextColor = dm.Options.DarkText }, 0, 3);

                sl_Resources = new StackLayout { Orientation = StackOrientation.Vertical, Spacing = 0 };
                g_Inner_Header.Children.Add(sl_Resources, 0, 4);

                // Each configuration-1 value is parsed as a resource id. A value that is not
                // numeric makes Int32.Parse throw, which stops construction.
                l_ResourceIds = dataManager.l_MultiAuthResourceConfig.Where(r => r.Configuration_Id == 1).Select(s => { return Int32.Parse(s.Value); }).ToList();
                i_ResourceCount = l_ResourceIds.Count;
                // Check which resources are to be shown
                if (i_ResourceCount > 0)
                {
                    // A header row ("Type", "Name") is added before CallResourceItems, so that
                    // loaded items appear beneath it.
                    Grid g_Item = new Grid { HeightRequest = 40 };
                    g_Item.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(50, GridUnitType.Absolute) });
                    g_Item.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });

                    g_Item.Children.Add(new FontLabel { Text = "Type", HorizontalTextAlignment = TextAlignment.Center, FontSize = dataManager.Options.PrimaryTextSize, FontFamily = dm.Options.TextFamilyBold, TextColor = dm.Options.DarkGrey }, 0, 0);
                    g_Item.Children.Add(new FontLabel { Text = "Name", Margin = new Thickness(6, 0), FontSize = dataManager.Options.PrimaryTextSize, FontFamily = dm.Options.TextFamilyBold, TextColor = dm.Options.DarkGrey }, 1, 0);

                    sl_Resources.Children.Add(g_Item);

                    CallResourceItems();
                }
                else
                {
                    // With no configured resources there is nothing left to view, so the flag is
                    // set before changeStatus runs.
                    b_AllResourcesViewed = true;
                    sl_Resources.Children.Add(new global::Xamarin.Forms.Label { Text = "No Related Resources", FontSize = dataManager.Options.SecondaryTextSize, FontFamily = dataManager.Options.TextFamily, TextColor = dataManager.Options.DarkGrey, HorizontalTextAlignment = TextAlignment.Center, VerticalTextAlignment = TextAlignment.Center, Margin = new Thickness(0, 10) });
                    changeStatus(currentAuthAssign);
                }
            }
            else
            {
                changeStatus(currentAuthAssign);
            }

            // The activity card has an "Activity" heading in row 0 and sl_Activity in row 1.
            g_Activity.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });
            g_Activity.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });

            g_Activity.Children.Add(new global::Xamarin.Forms.Label { Text = "Activity", FontSize = dataManager.Options.LargeTextSize, FontFamily = dm.Options.TextFamilyBold, Margin = new Thickness(10, 20), TextColor = dm.Options.DarkText });





            sl_Activity = new StackLayout { BackgroundColor = global::Xamarin.Forms.Color.Transparent, HorizontalOptions = LayoutOptions.FillAndExpand, Margin = 10 };
            g_Activity.Children.Add(sl_Activity, 0, 1);


            // Allowcomments 1 lets only a manager comment, 2 only the assignee, and 3 either.
            // Because one view flag is always true, 3 always allows comments. Any other value,
            // including 4, 99 and null, leaves commenting off.
            bool b_Comment = false;
            if (aav.Allowcomments != null)
            {
                switch (aav.Allowcomments.Value)
                {
                    case 99: b_Comment = false; break;
                    case 1: b_Comment = b_ManagerView; break;
                    case 2: b_Comment = b_EmployeeView; break;
                    case 3: b_Comment = (b_EmployeeView || b_ManagerView); break;
                    default:
                        break;
                }
            }



            Grid g_Comment = new Grid { BackgroundColor = global::Xamarin.Forms.Color.White };

            g_Comment.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
            g_Comment.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });
            // The whole bottom bar is hidden once the assignment is authorised. That hides
            // commenting and uploading even when they are allowed.
            StackLayout sl_CommentLayout = new StackLayout { IsVisible = (aav.AuthorisedDate == null) };
            IList<View> CommentRowChildren = sl_CommentLayout.Children;
            BoxView bv_Separator = new BoxView
            {
                HeightRequest = 1.0,
                Color = global::Xamarin.Forms.Color.Gray,
                VerticalOptions = LayoutOptions.Start
            };
            CommentRowChildren.Add(bv_Separator);


            if (b_Comment)
            {
                Grid g_CommentEntry = new Grid { BackgroundColor = global::Xamarin.Forms.Color.White, Margin = new Thickness(5) };

                g_CommentEntry.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
                g_CommentEntry.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(100, GridUnitType.Absolute) });
                global::Xamarin.Forms.Entry e_PostComment = new global::Xamarin.Forms.Entry { Placeholder = "Type Comment...", FontSize = 16, BackgroundColor = global::Xamarin.Forms.Color.White, PlaceholderColor = global::Xamarin.Forms.Color.Gray, TextColor = dataManager.Options.DarkText, AutomationId = "ath_TypeCommentEntry" };


                g_CommentEntry.Children.Add(e_PostComment, 0, 0);
                g_CommentEntry.Children.Add(ai_CommentSaving, 0, 0);

                global::Xamarin.Forms.Button btn_Comment = new global::Xamarin.Forms.Button { Text = "Comment", BackgroundColor = dataManager.Options.Primary, TextColor = global::Xamarin.Forms.Color.White, VerticalOptions = LayoutOptions.CenterAndExpand, CornerRadius = 4, Margin = new Thickness(0, 2), AutomationId = "ath_PostCommentBtn" };
                // The button passes itself and the current entry text to AddAACActivity. The
                // lambda awaits that call.
                btn_Comment.Clicked += async (btn_sender, btn_ev) =>
                {
                    await AddAACActivity((global::Xamarin.Forms.Button)btn_sender, e_PostComment.Text);
                };
                g_CommentEntry.Children.Add(btn_Comment, 1, 0);

                sl_CommentLayout.Children.Add(g_CommentEntry);
            }


            if (b_UploadEvidence)
            {
                Grid g_UploadEvidence = new Grid { BackgroundColor = global::Xamarin.Forms.Color.White, Margin = new Thickness(0, 0, 0, 12), AutomationId = "ath_UploadEvBtn" };

                g_UploadEvidence.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(50, GridUnitType.Absolute) });
                g_UploadEvidence.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
                g_UploadEvidence.Children.Add(new SvgCachedImage { Source = SvgImageSource.FromResource("Bravatec.Xamarin.Shell.Images.icon_attach.svg"), HorizontalOptions = LayoutOptions.Center, VerticalOptions = LayoutOptions.Center, Margin = new Thickness(5, 5), DownsampleToViewSize = true, HeightRequest = 25, WidthRequest = 25 });
                g_UploadEvidence.Children.Add(new global::Xamarin.Forms.Label { Text = "Upload Evidence", TextColor = dataManager.Options.DarkText, BackgroundColor = global::Xamarin.Forms.Color.White, VerticalTextAlignment = TextAlignment.Center, FontFamily = dataManager.Options.TextFamily, FontSize = dataManager.Options.PrimaryTextSize }, 1, 0);
                sl_CommentLayout.Children.Add(g_UploadEvidence);
                // True when no evidence exists yet for this assignment in the list that matches
                // the current view.
                b_EvidenceStillNeeded = (b_EmployeeView) ? ParentPage.l_UserAuthEvidence.Where(x => x.Authorisation_Assign_Id == currentAuthAssign.AuthorisationAssignId).Count() == 0 : (b_ManagerView) ? ParentPage.l_StaffAuthEvidence.Where(x => x.Authorisation_Assign_Id == currentAuthAssign.AuthorisationAssignId).Count() == 0 : false;
                // Tapping anywhere on the row starts UploadEvidence.
                g_UploadEvidence.GestureRecognizers.Add(new TapGestureRecognizer { Command = new Command(() => UploadEvidence()) });


            }

            // Runs after sl_Activity and the comment controls exist, so anything GetComments adds
            // has somewhere to go.
            GetComments();

            // g_Main scrolls in the star row, while the comment bar takes the auto row below it
            // and stays fixed at the bottom.
            ScrollView sv_Main = new ScrollView { Content = g_Main };
            g_Comment.Children.Add(sv_Main);
            g_Comment.Children.Add(sl_CommentLayout, 0, 1);

            // The image and g_Comment share one cell, with the image behind. Both page grids are
            // made transparent so the image shows through, while the white cards stay opaque.
            if (dm.Options.PageBackgroundImageSource != null)
            {
                Grid g_img = new Grid();
                g_img.Children.Add(new Image { Source = dataManager.Options.PageBackgroundImageSource, Aspect = Aspect.AspectFill });
                g_img.Children.Add(g_Comment);

                g_Comment.BackgroundColor = global::Xamarin.Forms.Color.Transparent;
                g_Main.BackgroundColor = global::Xamarin.Forms.Color.Transparent;

                base.Content = g_img;

            }
            else
            {
                base.Content = g_Comment;
            }
        }
    }
}
