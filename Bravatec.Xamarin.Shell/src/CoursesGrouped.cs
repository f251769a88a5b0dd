/*
 * Builds a page that lists the child courses of one parent course. Each row has a status button
 * that either launches the course or opens a nested list. The constructor lays out overlapping
 * list, spinner and empty-state views, then calls DrawChildCourses. That method collects matching
 * entries from DataManager.l_ValidProducts in a fixed batch order and draws them, first removing
 * products referenced by pathway items when the options ask for it. Each row's tap handler checks
 * dependency courses, then CheckConnectionBeforeLaunch gates LaunchCourse on the connection type.
 * The shared _isNavigating flag makes repeat taps no-ops until the current launch or alert path
 * resets it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Bravatec.Xamarin.Forms;
using Bravatec.Xamarin.Forms.Classes.Interfaces;
using Xamarin.Forms;
using GenericLink = Bravatec.Xamarin.Forms.GenericLink;
using PathwayItem = Bravatec.Core.Models.Api.Pathway.PathwayItem;

namespace Bravatec.Xamarin.Shell
{
    public class CoursesGrouped : Bravatec.Xamarin.Forms.Menu.MenuContainerPage
    {
        #region Variable Declarations
        /// <summary>
        /// Shared source for options, product lists, pathway items, the API client and the current
        /// single or multi user; every method here reads or writes through it.
        /// </summary>
        private DataManager DataManager;
        private StackLayout sl_CourseList;
        private ActivityIndicator ai_Loading;
        private Label lbl_NoCourses;
        /// <summary>
        /// Stops GetValidCombinedProducts from starting a second reload while one is in flight; it
        /// is set before the API call and cleared by the two completion handlers.
        /// </summary>
        private bool b_GettingValidProds = false;
        /// <summary>
        /// Title handed to the CourseViewer built in LaunchCourse once the SSO call succeeds.
        /// </summary>
        private string s_LaunchedCourseTitle = "";
        /// <summary>
        /// Ordered child list rebuilt by DrawChildCourses; its order decides row order and, when
        /// grouping is on, where section headers appear.
        /// </summary>
        private List<ValidProduct> products;
        private List<Generic_Configuration> l_CoursesToOpenInBrowser = new List<Generic_Configuration>();
        private StackLayout sl_FilterList;

        /// <summary>
        /// Groups whose ReferenceId is matched against a product's GroupUnlockingOrder, both to
        /// batch products by group and to supply header text.
        /// </summary>
        private List<Generic_Configuration> l_UnlockingGroups = new List<Generic_Configuration>();
        /// <summary>
        /// Set at the start of a tap and cleared on every path that ends the tap (alert, cancel,
        /// push or launch completion); while set, further taps return at once.
        /// </summary>
        private bool _isNavigating;
        /// <summary>
        /// When true, DrawChildCourses batches products per unlocking group and
        /// LoopThroughAndDrawCourses inserts a header row whenever the group changes.
        /// </summary>
        private bool ShowUnlockingCategories;
        private bool _intial = true;

        private bool CoursesTab = true;

        private List<GenericLink> l_GroupedCourses = new List<GenericLink>();
        private ScrollView sv_CoursesScroller;

        /// <summary>
        /// Kept so the reload completion handlers can redraw the same parent's children without
        /// being passed it again.
        /// </summary>
        private ValidProduct parentProduct ;

        #endregion

        #region Constructor

        /// <summary>
        /// Builds the page chrome from DataManager.Options, titles the page from the parent's
        /// ProductsUsed entry and starts the first draw.
        /// </summary>
        public CoursesGrouped(DataManager dataManager, ValidProduct parent_Product) : base(false)
        {
            this.DataManager = dataManager;
            this.BackgroundColor = this.DataManager.Options.PageBackground;

            NavigationPage.SetHasBackButton(this, this.DataManager.Options.ShowNavbarButtons);
            NavigationPage.SetHasNavigationBar(this, this.DataManager.Options.ShowNavBarMenu);
            
          parentProduct = parent_Product;


          // A course is identified by the pair ProductId and CustomCourseId, so both must match; a
          // standard course has CustomCourseId 0.
          Bravatec.Xamarin.Forms.ProductsUsed parentCourse = this.DataManager.l_ProductsUsed.FirstOrDefault(f =>f.ProductId == parent_Product.ProductId && f.CustomCourseId == parent_Product.CustomCourseId);

          this.Title = parentCourse.Title;


          // Only one star-sized row is defined and no child sets a row, so the background,
          // scroller, spinner and empty label all share cell 0,0 and stack in the order added.
          Grid MainGrid = new Grid
            {
                Padding = 0,
                RowSpacing = 0,
            };

            MainGrid.RowDefinitions.Add(new RowDefinition
            {
                Height = new GridLength(1, GridUnitType.Star)
            });

            MainGrid.Children.Add(new BoxView
            {
                BackgroundColor = this.DataManager.Options.PageBackground
            });

            // Rows and group headers are appended here; the 5-unit spacing separates consecutive
            // rows.
            sl_CourseList = new StackLayout
            {
                Padding = 0,
                Spacing = 5
            };

            sv_CoursesScroller = new ScrollView
            {
                Padding = 0,
                Content = this.sl_CourseList
            };

            MainGrid.Children.Add(sv_CoursesScroller);

            // Spins centred over the list until LoopThroughAndDrawCourses finishes drawing and
            // hides it.
            ai_Loading = new ActivityIndicator
            {
                Color = this.DataManager.Options.ActivityIndicatorColor,
                IsVisible = true,
                IsRunning = true,
                WidthRequest = 30,
                HeightRequest = 30,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center
            };

            MainGrid.Children.Add(ai_Loading);

            // Hidden at first; shown only if the draw adds no children at all, headers included.
            lbl_NoCourses = new Label
            {
                Text = "No Courses",
                IsVisible = false,
                FontSize = dataManager.Options.SecondaryTextSize,
                FontFamily = dataManager.Options.TextFamily,
                TextColor = this.DataManager.Options.DarkText,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Start,
                Margin = new Thickness(0, 40, 0, 0)
            };

            MainGrid.Children.Add(lbl_NoCourses);

            this.Content = MainGrid;

            // Drawing is queued to the main thread, so rows can appear after the page is already
            // on screen.
            this.DrawChildCourses(parent_Product);

        }

        #endregion

        private void DrawChildCourses(ValidProduct  parentProduct)
        {
            // The list is emptied and made transparent so the new rows fade in together when
            // LoopThroughAndDrawCourses calls FadeTo(1).
            this.sl_CourseList.Children.Clear();
            this.sl_CourseList.Opacity = 0;

            this.products?.Clear();

            // After the Clear above the list is either null or empty, so this block runs on every
            // call and rebuilds the list from the current DataManager.l_ValidProducts.
            if (this.products == null || this.products.Count == 0)
            {
                this.products = new List<ValidProduct>();
                 


                // Groups are walked in ascending ReferenceId, and each group adds its three
                // batches before the next group starts, so products stay contiguous by group for
                // the header logic.
                if (ShowUnlockingCategories)
                {
                  foreach (var gc_Groups in l_UnlockingGroups.OrderBy(o => o.ReferenceId))
                  {

                    // First batch: standard courses (CustomCourseId 0) whose ParentCourseId is the
                    // parent's ProductId and whose status is none of Not Started, Complete or
                    // Fail. They are ordered by PercentageComplete descending, then ProductId, so
                    // a 70% course precedes a 20% one.
                    this.products.AddRange(DataManager.l_ValidProducts.Where(w => (w.ParentCourseId > 0 &&
                                          w.ParentCourseId == parentProduct.ProductId) &&
                                          (w.GroupUnlockingOrder == gc_Groups.ReferenceId) && w.CustomCourseId == 0  &&
                                          !(new[] {"Not Started", "Complete", "Fail"}).Contains(w.CurrentStatus))
                    .OrderByDescending(o => o.PercentageComplete).ThenBy(t => t.ProductId));

                    // Second batch: the same standard children whose status is Not Started,
                    // Complete or Fail. Descending string order puts Not Started first, then Fail,
                    // then Complete, with ProductId breaking ties.
                    this.products.AddRange(DataManager.l_ValidProducts.Where(w => (w.ParentCourseId > 0 &&
                                                                               w.ParentCourseId == parentProduct.ProductId) &&
                                                                              (w.GroupUnlockingOrder == gc_Groups.ReferenceId) && w.CustomCourseId == 0 &&
                                                                              (new[] {"Not Started", "Complete", "Fail"}).Contains(w.CurrentStatus))
                    .OrderByDescending(o => o.CurrentStatus).ThenBy(t => t.ProductId));

                    // Third batch: custom courses, matched on the parent's CustomCourseId rather
                    // than its ProductId, in any status. They are ordered by status text
                    // descending, then progress descending, then CustomCourseId.
                    this.products.AddRange(DataManager.l_ValidProducts.Where(w => (w.ParentCourseId > 0 &&
                                                                               w.ParentCourseId == parentProduct.CustomCourseId) &&
                                                                               (w.GroupUnlockingOrder == gc_Groups.ReferenceId) &&
                                                                              w.CustomCourseId > 0)
                    .OrderByDescending(o => o.CurrentStatus).ThenByDescending(t => t.PercentageComplete).ThenBy(t => t.CustomCourseId));



                  }
                }
                else
                {
                  // Ungrouped form of the same three batches, with the same filters and orderings;
                  // the ParentCourseId > 0 test keeps top-level products out in both forms.
                  this.products.AddRange(DataManager.l_ValidProducts.Where(w => (w.ParentCourseId > 0 &&
                                                                               w.ParentCourseId == parentProduct.ProductId) && w.CustomCourseId == 0 &&
                                                                              !(new[] {"Not Started", "Complete", "Fail"}).Contains(w.CurrentStatus))
                 .OrderByDescending(o => o.PercentageComplete).ThenBy(t => t.ProductId));

                  this.products.AddRange(DataManager.l_ValidProducts.Where(w => (w.ParentCourseId > 0 &&
                                                                             w.ParentCourseId == parentProduct.ProductId) && w.CustomCourseId == 0 &&
                                                                            (new[] {"Not Started", "Complete", "Fail"}).Contains(w.CurrentStatus))
                    .OrderByDescending(o => o.CurrentStatus).ThenBy(t => t.ProductId));

                  this.products.AddRange(DataManager.l_ValidProducts.Where(w => (w.ParentCourseId > 0 &&
                                                                             w.ParentCourseId == parentProduct.CustomCourseId) &&
                                                                            w.CustomCourseId > 0)
                    .OrderByDescending(o => o.CurrentStatus).ThenByDescending(t => t.PercentageComplete).ThenBy(t => t.CustomCourseId));
                }
              


              
                // The pathway variant fetches pathway items asynchronously before drawing, so its
                // rows arrive later than with the direct call.
                if (DataManager.Options.ExcludePathwayCourses)
                {
                    GetPathwayCoursesAndItems(products, sl_CourseList);
                }
                else
                {
                    LoopThroughAndDrawCourses(products, sl_CourseList);
                }
            }
        }

        /// <summary>
        /// Removes from the list any course that an e-learning pathway item points at, then draws
        /// the rest. Pathway items are fetched only when DataManager.l_PathwayItems is empty, and
        /// the result is cached there for later pages. Any exception from the fetch is swallowed,
        /// so a failed call leaves the cache as it was and the drawing goes ahead with whatever it
        /// holds.
        /// </summary>
        private async void GetPathwayCoursesAndItems(List<ValidProduct> l_products, StackLayout sl_Current)
        {

            if (DataManager.l_PathwayItems.Count == 0)
            {
                try
                {
                    var (ok, items_result) = await DataManager.api.CallApiAsync<List<PathwayItem>>(
                        $"/v1/pathway/Items?pathwayId={DataManager.Options.PathwayId}", RequestMethod.GET);
                    if (ok)
                    {
                        DataManager.l_PathwayItems = items_result;
                    }
                }
                catch
                { }
            }

            // ToLower makes the match case-insensitive, so actions such as "ELearning" or
            // "elearning_course" both count.
            var l_Items = DataManager.l_PathwayItems.Where(w => w.Action.ToLower().Contains("elearning"))
                .ToList();

            // Keeps one item per Action_Data value (the first seen), so duplicate references to
            // the same course collapse before matching.
            l_Items = l_Items.GroupBy(g => g.Action_Data)
                .Select(s => s.First())
                .ToList();

            // Removals go to a copy so the list being enumerated below is never modified during
            // the loop.
            var l_products_remove = products.ToList();

            foreach (var vp in l_products)
            {
                // A standard course matches when an item's Action_Data text equals its ProductId.
                // For example, ProductId 12 is removed by an item whose Action_Data reads "12".
                if (l_Items.Count(c => vp.CustomCourseId == 0 && c.Action_Data.ToString() == vp.ProductId.ToString()) > 0)
                {
                    l_products_remove.Remove(vp);
                }
                else if (l_Items.Count(c => vp.CustomCourseId > 0 && c.Action_Data.ToString() == vp.CustomCourseId.ToString()) > 0)
                {
                    l_products_remove.Remove(vp);
                }

            }

            LoopThroughAndDrawCourses(l_products_remove, sl_Current);
        }

        /// <summary>
        /// Draws one row per product that has a ProductsUsed entry, plus optional group headers,
        /// then reveals the list. The whole build is posted to the main thread because the UI
        /// elements are created and added inside it.
        /// </summary>
        private void LoopThroughAndDrawCourses(List<ValidProduct> l_products, StackLayout sl_Current)
        {
            //Dispatcher Needed to add categories
            Device.BeginInvokeOnMainThread(() =>
            {
                // Holds the GroupUnlockingOrder of the last header drawn; starting at -1 forces a
                // header before the first grouped product. For example, orders 1,1,2 produce
                // headers before the first and third rows.
                int CategoryGroup = -1;
                // Collects each distinct, non-blank category of the drawn rows, in first-seen
                // order.
                var assignedCategories = new List<string>();

                foreach (ValidProduct vp in l_products)
                {
                    if (ShowUnlockingCategories)
                    {
                        if (vp.GroupUnlockingOrder != null)
                        {
                            // A header is added only on a change of group, which is why the input
                            // must already be contiguous by group.
                            if (CategoryGroup != (int)vp.GroupUnlockingOrder)
                            {
                                CategoryGroup = (int)vp.GroupUnlockingOrder;

                                // If no unlocking group has this ReferenceId, the header is still
                                // drawn, with null text.
                                Generic_Configuration unlockGroup = l_UnlockingGroups.FirstOrDefault(f => f.ReferenceId == (int)vp.GroupUnlockingOrder);

                                Grid g_cat = new Grid()
                                {
                                    HeightRequest = 60,
                                    Padding = 0,
                                    ColumnSpacing = 5,
                                    RowSpacing = 0,
                                    BackgroundColor = this.DataManager.Options.DarkerGrey
                                };

                                g_cat.ColumnDefinitions.Add(new ColumnDefinition
                                {
                                    Width = new GridLength(1, GridUnitType.Star)
                                });

                                g_cat.RowDefinitions.Add(new RowDefinition
                                {
                                    Height = new GridLength(59)
                                });

                                g_cat.Children.Add(new Label
                                {
                                    Text = unlockGroup?.Value,
                                    TextColor = Color.White,
                                    HorizontalOptions = LayoutOptions.Start,
                                    VerticalOptions = LayoutOptions.Center,
                                    Margin = new Thickness(5, 0),
                                    FontSize = this.DataManager.Options.SecondaryTextSize,
                                    FontFamily = this.DataManager.Options.TextFamily
                                });

                                sl_Current.Children.Add(g_cat);
                            }
                        }
                    }

                    // The display data (title, images, launch URLs) comes from ProductsUsed; a
                    // product without a matching ProductId and CustomCourseId pair there gets no
                    // row.
                    ProductsUsed pu = DataManager.l_ProductsUsed.FirstOrDefault(f => f.ProductId == vp.ProductId &&
                                                                                      f.CustomCourseId ==
                                                                                      vp.CustomCourseId);

                    if (pu != null)
                    {
                        if (!string.IsNullOrWhiteSpace(pu.Category))
                        {
                            if (!assignedCategories.Contains(pu.Category))
                            {
                                assignedCategories.Add(pu.Category);
                            }
                        }

                        // The row has three columns: a 60-wide icon column, a title column filling
                        // the rest and a 60-wide status button column. Its 59-high content row
                        // plus a 1-high second row gives the 60 height request.
                        Grid g = new Grid
                        {
                            HeightRequest = 60,
                            Padding = 0,
                            ColumnSpacing = 5,
                            RowSpacing = 0,
                            BackgroundColor = Color.White,
                            AutomationId = "crs_crsGrouped_CourseNameButton"
                        };

                        g.ColumnDefinitions.Add(new ColumnDefinition
                        {
                            Width = new GridLength(60)
                        });

                        g.ColumnDefinitions.Add(new ColumnDefinition
                        {
                            Width = new GridLength(1, GridUnitType.Star)
                        });

                        g.ColumnDefinitions.Add(new ColumnDefinition
                        {
                            Width = new GridLength(60)
                        });

                        g.RowDefinitions.Add(new RowDefinition
                        {
                            Height = new GridLength(59)
                        });

                        g.RowDefinitions.Add(new RowDefinition
                        {
                            Height = new GridLength(1)
                        });

                        // Custom courses show ImageUrl and standard courses show IconUrl; the
                        // image goes into the default cell 0,0.
                        g.Children.Add(new Image
                        {
                            Source = HelperMethods.GetUrl(pu.CustomCourseId > 0 ? pu.ImageUrl : pu.IconUrl), 
                            WidthRequest = 100,
                            HeightRequest = 10.2
                        });

                        g.Children.Add(new Label
                        {
                            Text = pu.Title,
                            TextColor = this.DataManager.Options.DarkText,
                            HorizontalOptions = LayoutOptions.Start,
                            VerticalOptions = LayoutOptions.Center,
                            FontSize = DataManager.Options.PrimaryTextSize,
                            FontFamily = DataManager.Options.TextFamily
                        }, 1, 0);

                        Grid g_Btn = new Grid
                        {
                            ClassId = pu.ProductId.ToString() + "-" + pu.CustomCourseId.ToString(),
                            Padding = 0,
                            ColumnSpacing = 0,
                            RowSpacing = 0,
                            BackgroundColor = DataManager.Options.Primary,
                            AutomationId = "crs_crsGrouped_ImageButtonResumeCourse"
                        };

                        g_Btn.RowDefinitions.Add(new RowDefinition
                        {
                            Height = new GridLength(1, GridUnitType.Star)
                        });

                        // These defaults serve Not Started and any status the switch does not
                        // list.
                        var imageResource = "StartCourseIcon.png";
                        var imageTextResource = "Start";
                        switch (vp.CurrentStatus)
                        {
                            case "Not Started":
                                break;
                            // Finished states get a grey button; the colour comparison below
                            // relies on that exact value to choose the icon-plus-label layout.
                            case "Complete":
                            case "Pass":
                                imageResource = "PassedCourseIcon.png";
                                imageTextResource = "Pass";
                                g_Btn.BackgroundColor = Color.FromHex("#DFDFDF");
                                break;
                            case "Fail":
                                imageResource = "FailedCourseIcon.png";
                                imageTextResource = "Fail";
                                g_Btn.BackgroundColor = Color.FromHex("#DFDFDF");
                                break;
                            // The resume icon is picked by progress bands, starting from the 20
                            // icon. A value of 50 falls in the 45–55 band and gets the 50 icon,
                            // and 95 gets the 90 icon.
                            case "Part Complete":
                            case "Incomplete":
                                imageResource = "ResumeCourseIcon20.png";
                                if (vp.PercentageComplete > 15 && vp.PercentageComplete <= 30)
                                {
                                    imageResource = "ResumeCourseIcon20.png";
                                }

                                if (vp.PercentageComplete > 30 && vp.PercentageComplete <= 45)
                                {
                                    imageResource = "ResumeCourseIcon30.png";
                                }

                                if (vp.PercentageComplete > 45 && vp.PercentageComplete <= 55)
                                {
                                    imageResource = "ResumeCourseIcon50.png";
                                }

                                if (vp.PercentageComplete > 55 && vp.PercentageComplete <= 70)
                                {
                                    imageResource = "ResumeCourseIcon60.png";
                                }

                                if (vp.PercentageComplete > 80 && vp.PercentageComplete <= 90)
                                {
                                    imageResource = "ResumeCourseIcon80.png";
                                }

                                if (vp.PercentageComplete > 90)
                                {
                                    imageResource = "ResumeCourseIcon90.png";
                                }

                                imageTextResource = "Resume";
                                break;
                        }

                        // Grey means Complete, Pass or Fail. Those rows get a 24-unit icon above a
                        // text label in an added 25-high row; every other status gets a single
                        // centred 30-unit icon.
                        if (g_Btn.BackgroundColor == Color.FromHex("#DFDFDF"))
                        {
                            g_Btn.Children.Add(new Image
                            {
                                WidthRequest = 24,
                                HeightRequest = 24,
                                Aspect = Aspect.AspectFit,
                                Source = ImageSource.FromResource("Bravatec.Xamarin.Shell.Images." + imageResource),
                                HorizontalOptions = LayoutOptions.Center,
                                VerticalOptions = LayoutOptions.End
                            });

                            g_Btn.RowDefinitions.Add(new RowDefinition
                            {
                                Height = new GridLength(25)
                            });

                            g_Btn.Children.Add(new Label
                            {
                                Text = imageTextResource,
                                TextColor = DataManager.Options.DarkText,
                                FontSize = DataManager.Options.SmallTextSize,
                                HorizontalOptions = LayoutOptions.Center,
                                VerticalOptions = LayoutOptions.Center,
                                FontFamily = DataManager.Options.TextFamily
                            }, 0, 1);
                        }
                        else
                        {
                            g_Btn.Children.Add(new Image
                            {
                                WidthRequest = 30,
                                HeightRequest = 30,
                                Aspect = Aspect.AspectFit,
                                Source = ImageSource.FromResource("Bravatec.Xamarin.Shell.Images." + imageResource),
                                HorizontalOptions = LayoutOptions.Center,
                                VerticalOptions = LayoutOptions.Center
                            });
                        }

                        // One recognizer is shared by the button and the whole row, so a tap
                        // anywhere on the row runs the same command.
                        var tgr = new TapGestureRecognizer
                        {
                            Command = new Command((x) =>
                            {
                                // A second tap that arrives while a launch, alert or push is under
                                // way is dropped.
                                if (_isNavigating)
                                {
                                    return;
                                }
                                _isNavigating = true;
                                // Both the button and the row dim to half opacity and fade back as
                                // tap feedback.
                                g_Btn.Opacity = 0.5;
                                g_Btn.FadeTo(1);

                                g.Opacity = 0.5;
                                g.FadeTo(1);

                                // A parent course opens another instance of this page listing its
                                // own children. PushAsync is not awaited, so the flag is cleared
                                // straight away.
                                if (vp.ParentCourse)
                                {
                                    Navigation.PushAsync(new CoursesGrouped(DataManager, vp));
                                    _isNavigating = false;
                                }
                                else
                                {
                                    // Each dependency that exists in both lists must have a
                                    // Complete or Pass status; the first one that does not raises
                                    // an alert and ends the tap. Dependency ids found in neither
                                    // list are skipped.
                                    if (vp.DependencyCourseIds != null)
                                    {
                                        foreach (var i_ParentCourse in vp.DependencyCourseIds)
                                        {
                                            var vp_Prod = DataManager.l_ValidProducts.FirstOrDefault(t => t.ProductId == i_ParentCourse);
                                            var prod = DataManager.l_ProductsUsed.FirstOrDefault(t => t.ProductId == vp_Prod?.ProductId);

                                            if (vp_Prod != null && prod != null && !(new[] { "Complete", "Pass" }).Contains(vp_Prod.CurrentStatus))
                                            {
                                                DisplayAlert("Course Incomplete", prod?.Title + " must be completed first", "OK");

                                                _isNavigating = false;
                                                return;
                                            }
                                        }
                                    }

                                    // Custom-course dependencies follow the same rule, but are
                                    // looked up by CustomCourseId.
                                    if (vp.DependencyCustomCourseIds != null)
                                    {
                                        foreach (var i_ParentCustomCourse in vp.DependencyCustomCourseIds)
                                        {
                                            var vp_CC = DataManager.l_ValidProducts.FirstOrDefault(t => t.CustomCourseId == i_ParentCustomCourse);
                                            var cc = DataManager.l_ProductsUsed.FirstOrDefault(t => t.CustomCourseId == vp_CC?.CustomCourseId);

                                            if (vp_CC != null && cc != null && !(new[] { "Complete", "Pass" }).Contains(vp_CC.CurrentStatus))
                                            {
                                                DisplayAlert("Course Incomplete", cc?.Title + " must be completed first", "OK");

                                                _isNavigating = false;
                                                return;
                                            }
                                        }
                                    }

                                    // HTML5Live equal to 1 on an enabled course takes the normal
                                    // launch path; otherwise a non-blank ScormLaunchUrl takes the
                                    // SCORM path; otherwise the course cannot be launched here.
                                    if (pu.HTML5Live == 1 && pu.Enabled)
                                    {
                                        CheckConnectionBeforeLaunch(vp.ProductId, pu.CustomCourseId, pu.Title);

                                    }
                                    else if (!string.IsNullOrWhiteSpace(pu.ScormLaunchUrl))
                                    {
                                        CheckConnectionBeforeLaunch(vp.ProductId, pu.CustomCourseId, pu.Title, true);
                                    }
                                    else
                                    {
                                        // The failed attempt is logged with the product id before
                                        // the message is shown.
                                        DataManager.RecordActivity(34, "Courses - Attempted Launch ProductId:" + pu.ProductId);

                                        _isNavigating = false;

                                        // The course's own DisabledTitle and DisabledReason are
                                        // used when set, with fixed fallback text when they are
                                        // blank.
                                        string title = string.IsNullOrWhiteSpace(pu.DisabledTitle) ? "This course is not yet available on this platform." : pu.DisabledTitle;
                                        string description = string.IsNullOrWhiteSpace(pu.DisabledReason) ? "You need to take this course on a Silverlight enabled computer." : pu.DisabledReason;

                                        DisplayAlert(title, description, "OK");
                                    }
                                }
                            })
                        };
                        g_Btn.GestureRecognizers.Add(tgr);

                        // This property is set on the same recognizer already attached to both
                        // grids, so it applies to both.
                        tgr.NumberOfTapsRequired = 1;

                        g.Children.Add(g_Btn, 2, 0);

                        g.GestureRecognizers.Add(tgr);

                        sl_Current.Children.Add(g);
                    }
                }

                // Fades in the rows added by this pass. The empty label depends on the child
                // count, headers included, and the spinner is stopped and hidden once drawing is
                // done.
                sl_Current.FadeTo(1);
                lbl_NoCourses.IsVisible = sl_Current.Children.Count == 0;
                ai_Loading.IsRunning = false;
                ai_Loading.IsVisible = false;

            });
        }

        /// <summary>
        /// Reads the connection status string from the platform settings service. "no connection"
        /// refuses the launch, "cellular" warns or refuses, and any other value launches directly.
        /// Every alert is posted to the main thread, and every branch that does not launch clears
        /// _isNavigating.
        /// </summary>
        private void CheckConnectionBeforeLaunch(int ProductId, int CustomCourseId, string Title, bool Scorm = false)
        {
            if (DependencyService.Get<ISettingsManager>().InternetConnectionStatus() == "no connection")
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    DisplayAlert("No internet connection", "You must have an internet connection to use this app", "OK");
                    _isNavigating = false;
                });
            }
            else if (DependencyService.Get<ISettingsManager>().InternetConnectionStatus() == "cellular")
            {
                if (DataManager.MultiUser != null)
                {
                    // For a multi-user, a configuration entry with key id 1273 and value "1" turns
                    // the cellular warning into a refusal. Otherwise the user may continue or
                    // cancel.
                    if (DataManager.MultiUser.GenericConfigMultiLevel.Count(c => c.Generic_Configuration_Key_Id == 1273 && c.Value == "1") > 0)
                    {
                        Device.BeginInvokeOnMainThread(() =>
                        {
                            DisplayAlert("Warning", "Courses can only be taken on a WiFi connection as they use a large amount of data", "OK");
                            _isNavigating = false;
                        });
                    }
                    else
                    {
                        Device.BeginInvokeOnMainThread(async () =>
                        {
                            var answer = await DisplayAlert("Warning", "We recommend courses are taken on a WiFi connection as they may use a large amount of data", "Continue", "Cancel");
                            if (answer)
                            {
                                LaunchCourse(ProductId, CustomCourseId, Title, Scorm);
                            }
                            else
                            {
                                _isNavigating = false;
                            }
                        });
                    }
                }
                else
                {
                    // With no multi-user, for example a single user, the cellular case always asks
                    // rather than refusing.
                    Device.BeginInvokeOnMainThread(async () =>
                    {
                        var answer = await DisplayAlert("Warning", "We recommend courses are taken on a WiFi connection as they may use a large amount of data", "Continue", "Cancel");
                        if (answer)
                        {
                            LaunchCourse(ProductId, CustomCourseId, Title, Scorm);
                        }
                        else
                        {
                            _isNavigating = false;
                        }
                    });
                }
            }
            else
            {
                LaunchCourse(ProductId, CustomCourseId, Title, Scorm);
            }
        }

        /// <summary>
        /// Returning false leaves the platform's normal back behaviour in place, so the page pops
        /// as usual.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            return false;
        }

        /// <summary>
        /// Exchanges an SSO key for a launch token, then opens the course. SCORM courses go to the
        /// framed launch page in the external browser, custom courses go to an in-app CourseViewer
        /// and standard courses go to the external browser. _isNavigating is cleared after the call
        /// whether it succeeds, returns not ok or throws.
        /// </summary>
        private async void LaunchCourse(int ProductId, int CustomCourseId, string Title, bool Scorm = false)
        {
            DataManager.RecordActivity(34, "Courses - Launch ProductId:" + ProductId);

            this.DataManager.CurrentCourseId = CustomCourseId;

            // Default key: course id, single-user id and multi-user id joined by hyphens, with 0
            // for an absent user. Custom course 7 for single user 42 gives "7-42-0".
            string SSO_Query = (CustomCourseId > 0 ? CustomCourseId.ToString() : ProductId.ToString()) +
                               "-" + (this.DataManager.SingleUser != null ? this.DataManager.SingleUser.SingleId.ToString() : "0") +
                               "-" + (this.DataManager.MultiUser != null ? this.DataManager.MultiUser.MultiUserId.ToString() : "0");

            // For a non-SCORM launch with a ProductId, the key becomes tilde-separated. It carries
            // the product, the two user ids, a return scheme built from the application id and the
            // lower-cased bundle identifier, and "false". CurrentCourseId then holds the ProductId
            // rather than the custom id.
            if (ProductId > 0 && Scorm == false)
            {
                this.DataManager.CurrentCourseId = ProductId;
                
                SSO_Query = ProductId.ToString() +
                                     "~" + (this.DataManager.SingleUser != null ? this.DataManager.SingleUser.SingleId.ToString() : "0") +
                                     "~" + (this.DataManager.MultiUser != null ? this.DataManager.MultiUser.MultiUserId.ToString() : "0") +
                                     "~" + $"cplapps{DataManager.Options.ApplicationId}://{DependencyService.Get<IDeviceInfo>().GetBundleIdentifier().ToLower()}" +
                                     "~false";
            }

            s_LaunchedCourseTitle = Title;

            // ClientGuid labels the launch kind as Custom, then Scorm, then a branding-specific
            // label or nothing, and ends with the runtime platform name.
            string s_Query = "ClientGuid=Launch " + (CustomCourseId > 0 ? "Custom " : Scorm ? "Scorm " : DataManager.Options.BrandingName == "MIRIVOSystems" ? "MIRIVOSystems" : "")
                           + "Course inside app - " + Device.RuntimePlatform;
            s_Query += "&Key=" + SSO_Query;
            
            try
            {
                //Call the SSO method and run a course launch
                var (ok, result) = await DataManager.api.CallApiAsync<string>($"/v1/courses/SSO?" + s_Query, RequestMethod.POST);

                if (ok)
                {
                    CourseViewer courseViewer = new CourseViewer(DataManager, s_LaunchedCourseTitle);
                    
                    // The framed SCORM page is built from the console root with its "/5console"
                    // segment removed and the token as the SSO value.
                    if (Scorm)
                    {
                        Device.OpenUri(new Uri(DataManager.Options.ConsoleRootUrl.Replace("/5console", "") + "/ScormLaunchFramed.aspx?SSO=" + result));
                    }
                    else
                    {
                        // Custom courses, the test webservice and live standard courses each use
                        // their own course host, with the token appended to the query.
                        var url = CustomCourseId > 0
                            ? "https://customcourse.coursehost.example/?sso=" + result
                            : Options.UseTestWebservice
                                ? "https://coursedev.coursehost.example/?SSO=" + result
                                : "https://course.coursehost.example/?SSO=" + result;

                        courseViewer.wv_WebView.Source = url;

                        // Only custom courses are pushed as an in-app page; standard courses open
                        // externally, even though the viewer's source was set above.
                        if (CustomCourseId > 0)
                        {
                            Navigation.PushAsync(courseViewer);
                        }
                        else
                        {
                            Device.OpenUri(new Uri(url));
                        }
                    }
                }

                _isNavigating = false;
            }
            catch (Exception ex)
            {
                // Failures in the SSO call or the launch go to the shared fault handler, and the
                // flag is still cleared so the rows stay tappable.
                DataManager.GenericFaultHandling(ex);
                _isNavigating = false;
            }
        }

        /// <summary>
        /// Reloads DataManager.l_ValidProducts for whichever user type is signed in; a multi-user
        /// is checked first. The shared list is emptied before the request, so other readers see it
        /// empty until a completion handler refills it and redraws this page. An exception is
        /// reported through APIFaultMessage with the endpoint name.
        /// </summary>
        public async void GetValidCombinedProducts()
        {
            if (!b_GettingValidProds)
            {
                b_GettingValidProds = true;
                DataManager.l_ValidProducts.Clear();
               
                if (DataManager.MultiUser != null)
                {
                    try
                    {
                        var (ok, result) = await
                            DataManager.api.CallApiAsync<MultiUserAssignedCourses>(
                                "/v1/courses/MultiUserAssignedCourses", RequestMethod.GET);
                        if (ok)
                        {
                            GetMultiUserValidProductsCombinedCompleted(result.l_Products);
                        }
                    }
                    catch
                    {
                        DataManager.APIFaultMessage("Courses/MultiUserAssignedCourses", null);
                    }
                }
                else if (DataManager.SingleUser != null)
                {
                    try
                    {
                        var (ok, result) =
                            await DataManager.api.CallApiAsync<List<SingleUsersValidUsers_View>>(
                                "/v1/courses/SingleUserAssignedCourses", RequestMethod.GET);
                        if (ok)
                        {
                            GetSingleUserValidProductsCompleted(result);
                        }
                    }
                    catch
                    {
                        DataManager.APIFaultMessage("Courses/SingleUserAssignedCourses", null);
                    }


                }
              
            }
        }

        /// <summary>
        /// Rebuilds the shared list with new objects that copy only ProductId, CurrentStatus and
        /// CustomCourseId, so every other field keeps its default. It clears the reload guard, then
        /// redraws the stored parent's children.
        /// </summary>
        private void GetMultiUserValidProductsCombinedCompleted(List<ValidProduct> l_ValidProducts)
        {
            b_GettingValidProds = false;
            DataManager.l_ValidProducts.Clear();

            foreach (ValidProduct vp in l_ValidProducts)
            {
              DataManager.l_ValidProducts.Add(new ValidProduct()
              {
                ProductId = vp.ProductId,
                CurrentStatus = vp.CurrentStatus,
                CustomCourseId = vp.CustomCourseId,

              });
            }

            DrawChildCourses(parentProduct);
        }

        /// <summary>
        /// Rebuilds the shared list from single-user views, keeping the first entry per ProductId
        /// and marking every entry as a standard course with CustomCourseId 0. It clears the reload
        /// guard, then redraws.
        /// </summary>
        private void GetSingleUserValidProductsCompleted(List<SingleUsersValidUsers_View> l)
        {
            try
            {
                b_GettingValidProds = false;

                DataManager.l_ValidProducts.Clear();

                foreach (SingleUsersValidUsers_View vp in l)
                {
                    if (DataManager.l_ValidProducts.Where(t => vp.ProductId == t.ProductId).Count() == 0)
                    {
                        // Math.Round with no mode rounds halves to even before the integer parse,
                        // so 42.5 becomes 42 and 43.5 becomes 44.
                        DataManager.l_ValidProducts.Add(new ValidProduct()
                        {
                            ProductId = vp.ProductId,
                            CustomCourseId = 0,
                            CurrentStatus = vp.CurrentStatus,
                            PercentageComplete = int.Parse(Math.Round(vp.PercentageComplete, 0).ToString())
                        });
                    }
                }

                DrawChildCourses(parentProduct);
            }
            catch (Exception ex)
            {
                // A failed parse or a failed redraw goes to the shared fault handler instead of
                // escaping the handler.
                DataManager.GenericFaultHandling(ex);
            }
        }
    }
}
