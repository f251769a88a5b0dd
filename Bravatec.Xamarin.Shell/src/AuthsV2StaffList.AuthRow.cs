/*
 * Builds one tappable row of the staff authorisation list. At the root level, or when the
 * assignment has no authorisation id, the row is a group header; otherwise it shows a single
 * authorisation item. Item rows work out a status from the assignment's N/A flag, dates, comments
 * and evidence, and show it as a coloured dot, alongside resource and comment counts and a manager
 * checkbox wired to ManagerAuthToggled. Group rows walk every nested group to count items awaiting
 * the manager, and show that count or a tick. Tapping a group drills into it and reloads through
 * GetStaffGroupsAndAssignsAndHitLinks; tapping an item pushes AuthV2Single.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Bravatec.Xamarin.Forms;
using Bravatec.Xamarin.Forms.Controls;
using Bravatec.Xamarin.Forms.Menu;
using FFImageLoading.Forms;
using ImageCircle.Forms.Plugin.Abstractions;
using Xamarin.Forms;

namespace Bravatec.Xamarin.Shell
{
    public partial class AuthsV2StaffList : MenuContainerPage
    {
        /// <summary>
        /// aav is the assignment being drawn. l_AuthorisationsList is the full assignment list; it
        /// feeds the group badge counts and is handed on to the detail page.
        /// </summary>
        private Grid DrawAuthRow(AuthorisationAssignV2 aav, List<AuthorisationAssignV2> l_AuthorisationsList)
        {
            // Header rows start visible and item rows start hidden, so an item only appears if the
            // status filter check further down turns it on. ClassId is overwritten in both
            // branches below.
            Grid g_App = new Grid()
            {
                BackgroundColor = Color.White,
                ColumnSpacing = 10,
                ClassId = aav.AuthorisationAssignId.ToString(),
                IsVisible = this.s_ParentGroupId == "Root" || aav.AuthorisationId == 0,
                Padding = 0,
                RowSpacing = 0
            };

            // Every child spans both rows (row span 0 to 2), so the fixed 60-unit row sets a
            // minimum height and the Auto row lets wrapped titles grow the row.
            g_App.RowDefinitions.Add(new RowDefinition { Height = new GridLength(60) });
            g_App.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });

            if (this.s_ParentGroupId == "Root" || aav.AuthorisationId == 0)
            {
                // Header rows use "AG" plus the group id as ClassId, while item rows use the bare
                // assignment id, so the two kinds of row can be told apart.
                g_App.ClassId = @"AG" + aav.AuthorisationGroupID;
                // Header layout is a 10-unit spacer and a star title column. A 38-unit arrow
                // column is appended further down.
                g_App.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(10) });
                g_App.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });

                g_App.AutomationId = @"ath_Stf_Group";
            }
            else
            {
                g_App.Padding = new Thickness(0, 5);
                // i_Resources counts resource configs whose Parent_Id is this authorisation.
                // intComments counts comments on this assignment; it drives both the "Started"
                // status and the comment label.
                int i_Resources = this.DataManager.l_MultiAuthResourceConfig.Count(c => c.Parent_Id == aav.AuthorisationId);
                int intComments = this.s_ParentPage.l_StaffAuthComments.Count(c => c.AuthorisationAssignId == aav.AuthorisationAssignId);

                g_App.ClassId = aav.AuthorisationAssignId.ToString();
                g_App.AutomationId = @"ath_Stf_Item";

                // Item columns are the checkbox (50), the title (star) and the status dot (20).
                // The resource column (50, or 0 when resources are hidden) and the comments column
                // (50) are appended after the checkbox is built. Children go into columns 3 and 4
                // before those columns are defined.
                g_App.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(50) });
                g_App.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
                g_App.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(20) });

                Button b_Status = new Button()
                {
                    BorderWidth = 0,
                    HeightRequest = 14,
                    WidthRequest = 14,
                    CornerRadius = 7,
                    VerticalOptions = LayoutOptions.Center,
                    HorizontalOptions = LayoutOptions.Center
                };

                // Status checks run in priority order: N/A (only when ShowNAOption has a value),
                // then authorised, then self-authorised, then any comment or any evidence created
                // by the assigned user for this assignment. For example, an item with both
                // AuthorisedDate and SelfAuthDate set is "Authorised".
                string s = "Not Started";
                if (aav.ShowNAOption.HasValue && aav.NA.HasValue && aav.NA.Value == 1)
                {
                    s = "Not Applicable";
                }
                else if (aav.AuthorisedDate.HasValue)
                {
                    s = "Authorised";
                }else if (aav.SelfAuthDate.HasValue)
                {
                    s = "Awaiting Manager";
                }else if (intComments > 0 ||
                          this.s_ParentPage.l_StaffAuthEvidence.Count(c => c.Create_Id == aav.MultiUserId && c.Object_Id == aav.AuthorisationAssignId) > 0)
                {
                    s = "Started";
                }

                // An empty filter list shows every item; otherwise an item is shown only when its
                // status string is in l_AuthFilters, and it stays hidden otherwise.
                if (l_AuthFilters.Count == 0 || l_AuthFilters.Count > 0 && l_AuthFilters.Contains(s))
                {
                    g_App.IsVisible = true;
                }
                
                // Authorised, Awaiting Manager and Not Applicable get a filled dot. Started and
                // Not Started get a white dot with a 1-unit coloured outline.
                switch (s)
                {
                    case "Authorised":
                        b_Status.BackgroundColor = Color.FromHex(@"00A96C");
                        b_Status.BorderColor = Color.FromHex(@"00A96C");
                        break;
                        case "Awaiting Manager":
                            b_Status.BackgroundColor = Color.FromHex(@"FF9200");
                            b_Status.BorderColor = Color.FromHex(@"FF9200");
                            break;
                    case "Started":
                        b_Status.BackgroundColor = Color.White;
                        b_Status.BorderColor = Color.FromHex(@"00A96C");
                        b_Status.BorderWidth = 1;
                        break;
                    case "Not Applicable":
                        b_Status.BackgroundColor = Color.FromHex(@"D2CED9");
                        b_Status.BorderColor = Color.FromHex(@"D2CED9");
                        break;
                    default:
                        b_Status.BackgroundColor = Color.White;
                        b_Status.BorderColor = Color.FromHex(@"D2CED9");
                        b_Status.BorderWidth = 1;
                        break;
                }

                g_App.Children.Add(b_Status, 2, 3, 0, 2);

                // The resource count label is added only in multi-view resource mode, matching the
                // resource column's width of 50 or 0.
                if (this.s_ParentPage.b_MultiViewResource)
                {
                    g_App.Children.Add(new Label()
                    {
                        Text = i_Resources.ToString(),
                        FontSize = this.DataManager.Options.PrimaryTextSize,
                        TextColor = Color.FromHex(@"A09EB2"),
                        HorizontalTextAlignment = TextAlignment.Center,
                        VerticalTextAlignment = TextAlignment.Center,
                        FontFamily = this.DataManager.Options.TextFamily
                    }, 3, 4, 0, 2);
                }

                g_App.Children.Add(new Label()
                {
                    Text = intComments.ToString(),
                    FontSize = this.DataManager.Options.PrimaryTextSize,
                    TextColor = Color.FromHex(@"A09EB2"),
                    HorizontalTextAlignment = TextAlignment.Center,
                    VerticalTextAlignment = TextAlignment.Center,
                    FontFamily = this.DataManager.Options.TextFamily
                }, 4, 5, 0, 2);
            }

            // ag_Route is non-null only when the assignment's group is marked Expired == 1, and
            // that disables the checkbox.
            AuthorisationGroups ag_Route = this.DataManager?.l_MultiAuthGroups?.FirstOrDefault(f => f.AuthorisationGroupId == aav.AuthorisationGroupID && f.Expired == 1);
            if (this.s_ParentGroupId != "Root" && aav.AuthorisationId != 0)
            {
                Checkbox cb_Check = new Checkbox()
                {
                    ClassId = aav.AuthorisationAssignId.ToString(),
                    VerticalOptions = LayoutOptions.Center,
                    WidthRequest = 35,
                    AutomationId = @"ath_Stf_Authorise"
                };

                // && binds tighter than ||, so the checkbox is disabled when the item is neither
                // self-authorised nor manager-only, when its group is expired, or when it is
                // marked N/A.
                if (aav.SelfAuthDate == null && !aav.Manager_Only ||
                    ag_Route != null || (aav.NA.HasValue && aav.NA.Value == 1))
                {
                    cb_Check.IsEnabled = false;
                }
                
                // An already authorised item is shown checked and stays enabled only if it was
                // authorised after dt_DataCall. This overrides any disabling above.
                if (aav.AuthorisedDate != null)
                {
                    cb_Check.IsChecked = true;
                    cb_Check.IsEnabled = aav.AuthorisedDate != null && aav.AuthorisedDate > this.dt_DataCall;
                }

                // The handler is attached after the initial IsChecked is set, so that setup
                // happens before ManagerAuthToggled is listening.
                cb_Check.OnCheckChanged += this.ManagerAuthToggled;

                g_App.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(this.s_ParentPage.b_MultiViewResource ? 50: 0) });
                g_App.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(50) });

                g_App.Children.Add(cb_Check, 0, 1, 0, 2);

                // A half-transparent white BoxView over a disabled checkbox makes it look faded.
                if (!cb_Check.IsEnabled)
                {
                    g_App.Children.Add(new BoxView()
                    {
                        Color = Color.FromRgba(255, 255, 255, 0.5)
                    }, 0, 1, 0, 2);
                
                }
            }
            

            // intNotstarted counts items waiting on the manager. showNotStarted records whether
            // any item is still unauthorised and not N/A at all.
            int intNotstarted = 0;
            bool showNotStarted = false;


            AuthorisationGroups ag_CurrentGroup = this.DataManager.l_MultiAuthGroups.FirstOrDefault(f => f.AuthorisationGroupId == aav.AuthorisationGroupID);

            if (this.s_ParentGroupId == "Root" || aav.AuthorisationId == 0)
            {
                if (ag_CurrentGroup != null)
                {
                    // The gate counts items that are unauthorised and not N/A; the badge count
                    // also requires a self-authorisation or Manager_Only. For example, a group
                    // with one authorised item, one self-authorised item and one untouched normal
                    // item sets showNotStarted and gives a count of 1.
                    if (l_AuthorisationsList.Count(c => c.AuthorisationGroupID == ag_CurrentGroup.AuthorisationGroupId &&
                                                        !c.AuthorisedDate.HasValue &&
                                                        (!c.NA.HasValue || (c.NA.HasValue && c.NA.Value != 1))) > 0)
                    {
                        //Local Items awaiting manager step.
                        showNotStarted = true;
                        intNotstarted = l_AuthorisationsList.Where(c => c.AuthorisationGroupID == ag_CurrentGroup.AuthorisationGroupId &&
                                                                        !c.AuthorisedDate.HasValue &&
                                                                        (c.SelfAuthDate.HasValue || c.Manager_Only) && (!c.NA.HasValue || (c.NA.HasValue && c.NA.Value != 1))).ToList().Count;
                    }

                    // l_Nested starts as the ids of this group's direct child groups; each pass of
                    // the loop moves it one level deeper.
                    List<decimal> l_Nested = this.DataManager.l_MultiAuthGroups.Where(w => w.ParentGroupId == ag_CurrentGroup.AuthorisationGroupId).Select(t => t.AuthorisationGroupId).ToList();

                    // The loop continues while the current level has child groups or assignments.
                    // Each pass adds that level's counts and then replaces l_Nested with the next
                    // level's ids. Once a level has neither, both counts are zero and the loop
                    // ends.
                    while (this.DataManager.l_MultiAuthGroups.Count(c => l_Nested.Contains(c.ParentGroupId)) > 0 ||
                           l_AuthorisationsList.Count(c => l_Nested.Contains(c.AuthorisationGroupID)) > 0)
                    {
                        foreach (decimal ag_Nest in l_Nested)
                        {
                            if (l_AuthorisationsList.Count(c => c.AuthorisationGroupID == ag_Nest &&
                                                                !c.AuthorisedDate.HasValue &&
                                                                (!c.NA.HasValue || (c.NA.HasValue && c.NA.Value != 1))) > 0)
                            {
                                intNotstarted += l_AuthorisationsList.Count(c => c.AuthorisationGroupID == ag_Nest &&
                                                                                 !c.AuthorisedDate.HasValue &&
                                                                                 (c.SelfAuthDate.HasValue || c.Manager_Only) && (!c.NA.HasValue || (c.NA.HasValue && c.NA.Value != 1)));
                                showNotStarted = true;
                            }
                        }

                        l_Nested = this.DataManager.l_MultiAuthGroups.Where(c => l_Nested.Contains(c.ParentGroupId)).Select(t => t.AuthorisationGroupId).ToList();
                    }

                    // g_Col is a fixed NotificationSize square that holds the badge, aligned to
                    // the end of the title column.
                    Grid g_Col = new Grid()
                    {
                        ColumnDefinitions = { new ColumnDefinition { Width = this.DataManager.Options.NotificationSize } },
                        RowDefinitions = { new RowDefinition { Height = this.DataManager.Options.NotificationSize } },
                        VerticalOptions = LayoutOptions.Center,
                        HorizontalOptions = LayoutOptions.End,
                        Margin = new Thickness(10, 0)
                    };

                    Label l_Count = new Label()
                    {
                        VerticalTextAlignment = TextAlignment.Center,
                        HorizontalTextAlignment = TextAlignment.Center,
                        VerticalOptions = LayoutOptions.Center,
                        HorizontalOptions = LayoutOptions.Center,
                        FontSize = this.DataManager.Options.NotificationTextSize,
                        TextColor = Color.White,
                        Text = intNotstarted.ToString(),
                        FontFamily = this.DataManager.Options.TextFamily
                    };

                    CircleImage ci_Circle = new CircleImage
                    {
                        BackgroundColor = Color.Transparent,
                        WidthRequest = this.DataManager.Options.NotificationSize,
                        HeightRequest = this.DataManager.Options.NotificationSize,
                        Aspect = Aspect.AspectFill,
                        BorderColor = Color.FromHex(@"00A98F"),
                        FillColor = Color.FromHex(@"00A98F"),
                        BorderThickness = 0,
                        HorizontalOptions = LayoutOptions.Center
                    };

                    // At this point only two columns exist, so the badge spans column 1 only and
                    // sits over the right side of the title.
                    g_App.Children.Add(g_Col, 1, g_App.ColumnDefinitions.Count, 0, 2);

                    // There are three outcomes: a green circle with the count when items await the
                    // manager; a tick when nothing is outstanding; and an empty badge when items
                    // are outstanding but none is self-authorised or manager-only.
                    if (intNotstarted > 0 & showNotStarted)
                    {
                        g_Col.Children.Add(ci_Circle);
                        g_Col.Children.Add(l_Count);
                    }
                    else if (!showNotStarted)
                    {
                        ci_Circle.FillColor = Color.White;
                        g_Col.Children.Add(new CachedImage
                        {
                            BackgroundColor = Color.Transparent,
                            WidthRequest = this.DataManager.Options.NotificationSize,
                            HeightRequest = this.DataManager.Options.NotificationSize,
                            Aspect = Aspect.AspectFill,
                            HorizontalOptions = LayoutOptions.Center,
                            Source = ImageSource.FromResource(@"Bravatec.Xamarin.Shell.Images.Tick.png")
                        });
                    }

                    // The 38-unit column holds a primary-coloured block with the navigation arrow
                    // rotated 180 degrees on top of it.
                    g_App.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(38) });
                    g_App.Children.Add(new BoxView()
                    {
                        HorizontalOptions = LayoutOptions.FillAndExpand,
                        VerticalOptions = LayoutOptions.FillAndExpand,
                        Color = this.DataManager.Options.Primary,
                    }, 2, 3, 0, 2);

                    g_App.Children.Add(new CachedImage()
                    {
                        Source = ImageSource.FromResource(@"Bravatec.Xamarin.Shell.Images.navigation_arrow.png"),
                        Rotation = 180,
                        Margin = 10,
                        DownsampleToViewSize = true
                    }, 2, 3, 0, 2);
                }
            }

            StackLayoutExtended sl_TitleStack = new StackLayoutExtended
            {
                Padding = new Thickness(0, 15),
                Orientation = StackOrientation.Vertical,
                VerticalOptions = LayoutOptions.Center
            };

            // Item rows with an AuthorisedById but no AuthorisedDate get tighter vertical padding
            // than the default 15.
            if (this.s_ParentGroupId != "Root" && aav.AuthorisationId != 0 &&
                aav.AuthorisedById.HasValue && aav.AuthorisedDate == null)
            {
                sl_TitleStack.Padding = new Thickness(0, 10);
            }

            Label l_Title = new Label()
            {
                AutomationId = "ShowAll",
                FontSize = this.DataManager.Options.PrimaryTextSize,
                TextColor = Color.FromHex(@"3F3D56"),
                HorizontalOptions = LayoutOptions.Start,
                VerticalTextAlignment = TextAlignment.Center,
                VerticalOptions = LayoutOptions.Center,
                LineBreakMode = LineBreakMode.WordWrap,
                FontFamily = this.DataManager.Options.TextFamily,
                Margin = new Thickness(0, 0, 0, 0)
            };

            if (this.s_ParentGroupId == "Root" || aav.AuthorisationId == 0)
            {
                // Header titles keep a right margin of NotificationSize plus 80, so the text does
                // not run under the badge and arrow.
                l_Title.Margin = new Thickness(0, 0, this.DataManager.Options.NotificationSize + 80, 0);
                // Headers show the group name and items show their description, both passed
                // through ConvertUnicode.
                l_Title.Text = aav.AuthorisationGroup.ConvertUnicode();
            }
            else
            {
                l_Title.Text = aav.Description.ConvertUnicode();
            }

            g_App.Children.Add(l_Title, 1, 2, 0, 2);

            g_App.GestureRecognizers.Add(new TapGestureRecognizer()
            {
                Command = new Command(x => {
                    // isNavigating stops repeated taps from firing twice; it is set here and not
                    // cleared anywhere in this method.
                    if (!this.isNavigating)
                    {
                        this.isNavigating = true;

                        // Dropping the opacity and fading it back gives brief visual feedback for
                        // the tap.
                        g_App.Opacity = 0.5;
                        g_App.FadeTo(1);

                        // Taps do nothing while the loading indicator is visible.
                        if (!this.ai_Loading.IsVisible)
                        {
                            if (this.s_ParentGroupId == "Root" || aav.AuthorisationId == 0)
                            {
                                // Drilling into a group makes it the new parent, appends it to the
                                // breadcrumbs, clears the status filters and reloads the list, all
                                // only when the group is found.
                                this.s_ParentGroupId = aav.AuthorisationGroupID.ToString();
                                AuthorisationGroups ag_Selected = this.DataManager.l_MultiAuthGroups.FirstOrDefault(t => t.AuthorisationGroupId == aav.AuthorisationGroupID);
                                if (ag_Selected != null)
                                {
                                    this.l_Breadcrumbs.Add(ag_Selected);

                                    this.l_AuthFilters.Clear();

                                    this.GetStaffGroupsAndAssignsAndHitLinks(false);
                                }
                            }
                            else
                            {
                                // b_SkipOnAppearing is reset before AuthV2Single is pushed.
                                // _ManagerOnly is true when any l_ManagerOnlyAuths entry has this
                                // authorisation as its parent, and _AuthorisedSinceCall uses the
                                // same dt_DataCall test as the checkbox.
                                this.b_SkipOnAppearing = false;

                                //As the assignment was taken from a specific location it needs to be taken back to that same place.
                                this.Navigation.PushAsync(new AuthV2Single(this.DataManager,
                                                                            aav,
                                                                            this.s_ParentPage,
                                                                            l_AuthorisationsList,
                                                                            this.s_ParentPage.l_StaffAuthComments,
                                                                           l_depend: null,
                                                                           _ManagerOnly: this.l_ManagerOnlyAuths.Count( t=> t.Parent_Id == aav.AuthorisationId) > 0,
                                                                           _AuthorisedSinceCall: aav.AuthorisedDate != null && aav.AuthorisedDate > this.dt_DataCall));
                            }
                        }
                    }
                }),
            });



            // The caller receives the finished row, with its tap handler already attached.
            return g_App;
        }
    }
}
