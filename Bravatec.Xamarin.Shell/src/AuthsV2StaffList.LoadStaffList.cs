/*
 * Picks the entries for one folder level out of a caller's authorisation list and redraws the page
 * body around them. Entries are first gathered into l_Filteredlist, with group-0 entries moved to
 * the end and unauthorised entries given an AuthDisplayOrder, then handed to GetStatuses.
 * sl_Authorisations is then emptied and refilled in order: breadcrumbs from DrawBreadCrumbs, a
 * Folders heading, a Checklist heading with column headers, one row per entry from DrawAuthRow,
 * and a spacer. When a MosaicMode setting exists, a Tick all button is added to or removed from g.
 * Last, the filters are shown or hidden, the list fades in and the loading indicators are cleared.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FFImageLoading.Svg.Forms;
using Xamarin.Forms;
using Bravatec.Xamarin.Forms;
using Bravatec.Xamarin.Forms.Menu;

namespace Bravatec.Xamarin.Shell
{
    public partial class AuthsV2StaffList : MenuContainerPage
    {
        /// <summary>
        /// Rebuilds the list view for the current folder level: "Root" shows top-level groups, any
        /// other value is parsed as a parent group id and shows its child groups plus the items
        /// assigned directly to it. l_Filteredlist is emptied first, so it holds only this
        /// level's entries.
        /// </summary>
        private void LoadStaffList(List<AuthorisationAssignV2> l_AuthorisationsList)
        {
            // Cleared before any work starts; nothing else in this method reads it.
            b_StaffList = false;
            l_Filteredlist.Clear();
            // b_HasItems and b_HasChecklists make sure each heading is drawn only once, before the
            // first entry of its kind.
            var b_HasItems = false;
            var b_HasChecklists = false;
            sl_Authorisations.Children.Clear();
            // Kept invisible while the children are rebuilt; the FadeTo near the end brings it
            // back.
            sl_Authorisations.Opacity = 0;
            // Removes the first Grid child of g, if there is one, before the new view is built.
            if (g.Children.Where(c => c.GetType() == typeof(Grid)).Count() > 0)
            {
                g.Children.Remove(g.Children.Where(c => c.GetType() == typeof(Grid)).FirstOrDefault());
            }
            if (s_ParentGroupId == "Root")
            {
                // At root each entry ends up as, or is folded into, one folder per top-level
                // group.
                foreach (var a in l_AuthorisationsList)
                {
                    // A top-level group id that appears exactly once in l_MultiAuthGroups is listed
                    // under its own id; otherwise the chain is walked up to its top-level ancestor.
                    if (DataManager.l_MultiAuthGroups.Count(c => c.AuthorisationGroupId == a.AuthorisationGroupID) == 1
                        && DataManager.l_MultiAuthGroups.First(c => c.AuthorisationGroupId == a.AuthorisationGroupID).ParentGroupId == 0)
                    {
                        // Deduplicates by group id, so only the first entry of each top-level
                        // group represents that group.
                        if (l_Filteredlist.Count(c => c.AuthorisationGroupID == a.AuthorisationGroupID) == 0)
                        {
                            l_Filteredlist.Add(a);
                        }
                    }
                    else
                    {
                        // A group id missing from l_MultiAuthGroups gives null here, and that
                        // entry is skipped.
                        var ag_Root = DataManager.l_MultiAuthGroups.FirstOrDefault(c => c.AuthorisationGroupId == a.AuthorisationGroupID);
                        if (ag_Root != null)
                        {
                            while (ag_Root.ParentGroupId != 0)
                            {
                                // Walks up one parent at a time. Example: group 12 with parent 5
                                // and group 5 with parent 0 end on group 5. Single needs exactly
                                // one group per parent id; with none or several it throws
                                // InvalidOperationException, and this branch has no catch.
                                ag_Root = DataManager.l_MultiAuthGroups.Single(c => c.AuthorisationGroupId == ag_Root.ParentGroupId);
                            }
                            if (l_Filteredlist.Count(c => c.AuthorisationGroupID == ag_Root.AuthorisationGroupId) == 0)
                            {
                                // A made-up folder entry with assign id 0, taking the root group's
                                // description and display order and the MultiUserId of the first
                                // entry that reached it.
                                l_Filteredlist.Add(new AuthorisationAssignV2()
                                {
                                    AuthorisationAssignId = 0,
                                    AuthorisationGroupID = ag_Root.AuthorisationGroupId,
                                    AuthorisationGroup = ag_Root.Description,
                                    MultiUserId = a.MultiUserId,
                                    GroupDisplayOrder = ag_Root.DisplayOrder,
                                });
                            }
                        }
                    }

                }
            }
            else
            {
                // Throws FormatException for any non-numeric value other than "Root". The id is
                // compared as a decimal against group ids below.
                var d_ParentGroupId = decimal.Parse(s_ParentGroupId);
                // Any exception in this pass is caught below and ends only this loop; entries
                // added before it stay.
                try
                {
                    // Direct child groups of the current parent become folders, once each.
                    foreach (var ag in DataManager.l_MultiAuthGroups.Where(c => c.ParentGroupId == d_ParentGroupId))
                    {
                        if (l_Filteredlist.Count(c => c.AuthorisationGroupID == ag.AuthorisationGroupId) == 0)
                            if (l_AuthorisationsList.Count(c => c.AuthorisationGroupID == ag.AuthorisationGroupId) > 0 || DataManager.l_MultiAuthGroups.Count(c => c.ParentGroupId == ag.AuthorisationGroupId) > 0)
                            {
                                // MultiUserId is read from the first list entry, so an empty list
                                // with a non-empty child group throws ArgumentOutOfRangeException,
                                // which the catch absorbs.
                                l_Filteredlist.Add(new AuthorisationAssignV2
                                {
                                    AuthorisationAssignId = 0,
                                    AuthorisationGroupID = Convert.ToInt32(ag.AuthorisationGroupId),
                                    AuthorisationGroup = ag.Description,
                                    GroupDisplayOrder = ag.DisplayOrder,
                                    MultiUserId = l_AuthorisationsList[0].MultiUserId
                                });
                            }
                    }
                }
                catch (Exception ex)
                {
                    // The exception is swallowed and the method carries on with the second pass.
                    ex.ToString();
                }

                try
                {
                    // Runs after the folders were added, so item rows follow the folder entries
                    // found above.
                    foreach (var av in l_AuthorisationsList)
                    {
                        // The group id is converted to int and compared with the decimal parent id
                        // parsed above.
                        if (Convert.ToInt32(av.AuthorisationGroupID) == d_ParentGroupId)
                        {
                            // Entries of the current group are added as they are, with no dedupe
                            // check.
                            l_Filteredlist.Add(av);
                        }
                        else if (DataManager.l_MultiAuthGroups.Count(c => c.ParentGroupId == av.AuthorisationGroupID) == 1)
                        {
                            var ag = DataManager.l_MultiAuthGroups.FirstOrDefault(c => c.AuthorisationGroupId == av.AuthorisationGroupID);
                            if (ag != null)
                            {
                                // Only one folder per group id, even when several entries share
                                // it.
                                if (l_Filteredlist.Count(c => c.AuthorisationGroupID == av.AuthorisationGroupID) == 0)
                                {
                                    l_Filteredlist.Add(new AuthorisationAssignV2
                                    {
                                        AuthorisationAssignId = 0,
                                        AuthorisationGroupID = Convert.ToInt32(av.AuthorisationGroupID),
                                        AuthorisationGroup = av.AuthorisationGroup,
                                        GroupDisplayOrder = ag.DisplayOrder,
                                        MultiUserId = av.MultiUserId
                                    });
                                }
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    ex.ToString();
                }
            }

            // ToList takes a snapshot, since removing from l_Filteredlist while enumerating it
            // would throw. Each group-0 entry is moved to the end in turn, keeping their order:
            // [A0, B5, C0] becomes [B5, A0, C0].
            foreach (var av in l_Filteredlist.ToList().Where(c => c.AuthorisationGroupID == 0))
            {
                l_Filteredlist.Remove(av);
                l_Filteredlist.Insert(l_Filteredlist.Count, av);
            }


            if (s_ParentGroupId == "Root")
            {
                // Counted after the reorder, so it includes group-0 entries.
                i_FoldersInRoot = l_Filteredlist.Count;
            }


            // Added first, so the breadcrumb grid sits above every heading and row.
            var g_TopGrid = DrawBreadCrumbs(l_AuthorisationsList, sl_Authorisations);
            sl_Authorisations.Children.Add(g_TopGrid);

            // Example: if entries of group 7 with AuthorisationId 0 have AuthorisationDisplayOrder
            // 2 and 4, each unauthorised entry of group 7 gets AuthDisplayOrder 5. Groups with no
            // such entry are left unchanged.
            foreach (var av in l_Filteredlist.Where(c => !c.AuthorisedDate.HasValue))
            {
                if (l_Filteredlist.Any(c => c.AuthorisationGroupID == av.AuthorisationGroupID && c.AuthorisationId == 0))
                {
                    av.AuthDisplayOrder = l_Filteredlist.Where(c => c.AuthorisationGroupID == av.AuthorisationGroupID && c.AuthorisationId == 0).Max(c => c.AuthorisationDisplayOrder) + 1;
                }
            }

            // Called after the display order is set and before any row is drawn.
            GetStatuses(l_Filteredlist);

            foreach (var av in l_Filteredlist)
            {
                // At root every entry counts as a folder, whatever its AuthorisationId.
                if (av.AuthorisationId == 0 || s_ParentGroupId == "Root") //Folders
                {
                    if (!b_HasItems)
                    {
                        sl_Authorisations.Children.Add(new FontLabel()
                        {
                            Text = "Folders",
                            FontSize = DataManager.Options.LargeTextSize,
                            Margin = new Thickness(20, 15),
                            FontFamily = DataManager.Options.TextFamilyBold,
                            TextColor = Color.FromHex("3F3D56"),
                        });
                        b_HasItems = true;
                        // Reset when the Folders heading is drawn; the Checklist heading below may
                        // set it to a group id later in the loop.
                        i_TickAllAuthGroupId = 0;
                    }
                }
                // Outside root, the first entry with an AuthorisationId starts the Checklist
                // section. Entries later in the list are drawn under it whatever their kind.
                if (av.AuthorisationId > 0 && !b_HasChecklists && s_ParentGroupId != "Root")
                {          
                    var g_Checklist = new Grid();
                    // Auto, star and a 40-unit column; the label goes into column 0, row 0 by
                    // default.
                    g_Checklist.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Auto) });
                    g_Checklist.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
                    g_Checklist.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(40, GridUnitType.Absolute) });
                    g_Checklist.Children.Add(new FontLabel
                    {
                        Text = "Checklist",
                        FontSize = DataManager.Options.LargeTextSize,
                        Margin = new Thickness(20, 15),
                        FontFamily = DataManager.Options.TextFamilyBold,
                        TextColor = Color.FromHex("3F3D56"),
                    });
                    sl_Authorisations.Children.Add(g_Checklist);

                    b_HasChecklists = true;
                    // The group of the first checklist entry becomes the group that Tick all works
                    // on.
                    i_TickAllAuthGroupId = Convert.ToInt32(av.AuthorisationGroupID);

                    Grid g_Header = new Grid { BackgroundColor = Color.White };
                    g_Header.RowDefinitions.Add(new RowDefinition { Height = new GridLength(60, GridUnitType.Absolute) });
                    g_Header.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
                    // The second column, for the attachment icon, collapses to zero width when
                    // b_MultiViewResource is false.
                    g_Header.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(s_ParentPage.b_MultiViewResource ? 50 : 0, GridUnitType.Absolute) });
                    // The third column, for the comment icon, is always 50 wide.
                    g_Header.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(50, GridUnitType.Absolute) });
                    g_Header.Children.Add(new FontLabel
                    {
                        Text = "Description",
                        TextColor = Color.FromHex("A09EB2"),
                        FontFamily = DataManager.Options.TextFamilyBold,
                        FontSize = DataManager.Options.PrimaryTextSize,
                        Margin = new Thickness(60, 0),
                        VerticalTextAlignment = TextAlignment.Center
                    });
                    if (s_ParentPage.b_MultiViewResource)
                    {
                        // The attachment icon is placed only when b_MultiViewResource is true. The
                        // comment icon is always placed in column 2, which keeps its width.
                        g_Header.Children.Add(new SvgCachedImage
                    {
                        Source =
                            SvgImageSource.FromResource("Bravatec.Xamarin.Shell.Images.icon_attach.svg")
                        ,
                        HorizontalOptions = LayoutOptions.Center,
                        VerticalOptions = LayoutOptions.Center,
                        Margin = new Thickness(5, 5),
                        DownsampleToViewSize = true,
                        HeightRequest = 25,
                        WidthRequest = 25,
                    }, 1, 0);
                    }
                    g_Header.Children.Add(new SvgCachedImage
                    {
                        Source =
                            SvgImageSource.FromResource("Bravatec.Xamarin.Shell.Images.icon_comment.svg")
                        ,
                        HorizontalOptions = LayoutOptions.Center,
                        VerticalOptions = LayoutOptions.Center,
                        Margin = new Thickness(5, 5),
                        DownsampleToViewSize = true,
                        HeightRequest = 25,
                        WidthRequest = 25,
                    }, 2, 0);
                    sl_Authorisations.Children.Add(g_Header);

                }

                // Every entry, folder or item, gets a row built by DrawAuthRow, which is also
                // given the full list.
                var g_Grid = DrawAuthRow(av, l_AuthorisationsList);
                sl_Authorisations.Children.Add(g_Grid);

            }
                        // A 50-high transparent box at the bottom leaves empty space after the
                        // last row.
                        sl_Authorisations.Children.Add(new BoxView
            {
                HeightRequest = 50,
                Color = Color.Transparent
            });
            // The Tick all logic runs only if at least one GenericConfigMultiLevel entry is named
            // MosaicMode.
            if (DataManager.MultiUser.GenericConfigMultiLevel.Count(c => c.FieldName == "MosaicMode") > 0)
            {
                // Qualifying entries are in the tick-all group, not yet authorised,
                // self-authorised or manager-only, and do not have NA equal to 1. With
                // i_TickAllAuthGroupId 0, entries of group 0 are checked.
                if (l_AuthorisationsList.Count(c =>
                    c.AuthorisationGroupID == i_TickAllAuthGroupId && c.AuthorisedDate == null && (c.SelfAuthDate != null || c.Manager_Only) && (c.NA == null || c.NA != 1)) > 0)
                {
                    // Set only when the button is created; the else branch leaves it as it was.
                    AuthoriseGroupText = true;
                    var TickAll = new Button
                    {
                        VerticalOptions = LayoutOptions.End,
                        HorizontalOptions = LayoutOptions.FillAndExpand,
                        TextColor = DataManager.Options.ButtonText,
                        Text = "Tick all",
                        FontFamily = DataManager.Options.TextFamily,
                        BackgroundColor = DataManager.Options.ButtonBackground,
                        Margin = new Thickness(5),
                        ClassId = i_TickAllAuthGroupId.ToString(),
                        AutomationId = "ath_Stf_TickAllBtn",
                        FontSize = 14,
                    };
                    // ClassId holds the tick-all group id as text.
                    TickAll.Clicked += b_TickAllReroute;
                    // Placed in column 0, row 1 of g.
                    g.Children.Add(TickAll, 0, 1);
                }
                else if (g.Children.Where(c => c.GetType() == typeof(Button)).Count() > 0)
                {
                    // When no entry qualifies, the first Button child of g, if any, is removed.
                    g.Children.Remove(g.Children.Where(c => c.GetType() == typeof(Button)).FirstOrDefault());
                }
            }
            // Filters are shown only when a Checklist heading was drawn, so never at root.
            g_Filters.IsVisible = b_HasChecklists;
            // Fades from the opacity of 0 set at the start; the animation is not awaited.
            sl_Authorisations.FadeTo(1);

            // The loading indicator, isNavigating flag and overlay are reset only on this path,
            // after the view is built; an exception thrown earlier skips them.
            ai_Loading.IsVisible = false;
            ai_Loading.IsRunning = false;
            isNavigating = false;
            // The null-conditional call skips hiding when OverlayController is null.
            s_ParentPage.OverlayController?.HideOverlay();

        }
    }



}
