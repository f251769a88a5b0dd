/*
 * Builds a Help page with three tabs (About, FAQs, Contact) whose content comes from generic
 * configuration records fetched after construction. The constructor lays out a two-row grid: tab
 * labels go in the top row, and the lower row holds the About panel with a loading spinner over
 * it. The constructor then starts GetConfig. GetConfig calls the API off the UI thread and stores
 * the records in l_SupportConfig. Back on the main thread, DrawAboutUs, DrawContactUs and DrawFAQS
 * fill the three panels before the spinner is hidden. Tapping a tab swaps which panel sits in the
 * lower row, but taps are ignored while the spinner is running.
 */
using Bravatec.Xamarin.Forms;
using FFImageLoading.Forms;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Bravatec.Xamarin.Shell
{
    public class HelpFAQs : ContentPage
    {
        /// <summary>
        /// Supplies the options (colours, fonts, sizes, application id) and the api client that
        /// GetConfig calls.
        /// </summary>
        private DataManager DataManager;
        /// <summary>
        /// Holds the records returned by GetConfig. It starts empty and is replaced wholesale on
        /// success, then read by the three Draw methods, which pick entries by key id and
        /// Parent_Id.
        /// </summary>
        private List<Generic_Configuration> l_SupportConfig = new List<Generic_Configuration>();

        private Label lbl_NoCourses;
        private StackLayout sl_FilterList;

        private StackLayout sl_About;
        private StackLayout sl_FAQ;
        /// <summary>
        /// Besides showing progress, its IsRunning state gates the tab handlers, so tabs cannot
        /// switch panels until loading ends, either by drawing or by the error path.
        /// </summary>
        private ActivityIndicator ai_Loading;
        private Grid g_Contact;

        /// <summary>
        /// The three content panels are built once and moved in and out of row 1 of the body grid
        /// by the tab handlers rather than recreated.
        /// </summary>
        private ScrollView sv_AboutScroller;
        private ScrollView sv_FAQScroller;

        public HelpFAQs(DataManager dataManager)
        {
            DataManager = dataManager;
            Title = "Help";
            BackgroundColor = DataManager.Options.PageBackground;

            // The back button is shown only on iOS; the navigation bar follows the app option.
            NavigationPage.SetHasBackButton(this, Device.RuntimePlatform == Device.iOS);
            NavigationPage.SetHasNavigationBar(this, DataManager.Options.ShowNavBarMenu);

            var g_Body = new Grid()
            {
                Padding = 0,
                RowSpacing = 0,
                BackgroundColor = Color.Transparent
            };
            // Row 0 sizes to the tab strip; row 1 takes the rest of the page for whichever panel
            // is selected.
            g_Body.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });
            g_Body.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });

            sl_FilterList = new StackLayout()
            {
                Orientation = StackOrientation.Horizontal,
                Spacing = 15
            };
            // The tab strip sits in a horizontal scroller, so the labels can scroll sideways when
            // they do not fit the width.
            var sv_FilterScroll = new ScrollView()
            {
                Orientation = ScrollOrientation.Horizontal,
                Padding = new Thickness(15, 10, 10, 10),
                Content = sl_FilterList,
                BackgroundColor = Color.Transparent
            };
            g_Body.Children.Add(sv_FilterScroll);

            // Each name becomes both a label's text and its ClassId, and must match a case in the
            // tap handler's switch.
            var l_FilterItems = new List<string>
            {
                "About",
                "FAQs",
                "Contact"
            };

            foreach (var item in l_FilterItems)
            {
                // The initial colours mark About as selected, matching the panel placed in row 1
                // below; the other tabs start in Secondary.
                var fl_Filter = new FontLabel()
                {
                    Text = item,
                    TextColor = item == "About" ? DataManager.Options.Primary == DataManager.Options.AltPrimary ? DataManager.Options.Primary : DataManager.Options.AltPrimary : DataManager.Options.Secondary,
                    FontFamily = DataManager.Options.TextFamilyBold,
                    FontSize = dataManager.Options.LargeTextSize,
                    HorizontalOptions = LayoutOptions.Center,
                    VerticalOptions = LayoutOptions.Center,
                    ClassId = item
                };
                sl_FilterList.Children.Add(fl_Filter);
                fl_Filter.GestureRecognizers.Add(new TapGestureRecognizer()
                {
                    Command = new Command(() =>
                    {
                        // The handler reads ai_Loading when the tap happens, not when the handler
                        // is created, so the field is already assigned even though it is set later
                        // in the constructor.
                        if (!ai_Loading.IsRunning)
                        {
                            // Every FontLabel in the tab strip is reset to Secondary before the
                            // tapped one is highlighted, so only one tab looks selected.
                            foreach (var label in (((StackLayout)fl_Filter.Parent).Children).Where(w => w is FontLabel))
                            {
                                (label as FontLabel).TextColor = DataManager.Options.Secondary;
                            }
                            // Uses the same highlight colour the About tab is given at start-up.
                            fl_Filter.TextColor = DataManager.Options.Primary == DataManager.Options.AltPrimary ? DataManager.Options.Primary : DataManager.Options.AltPrimary;

                            // Each case places the chosen panel in column 0, row 1 and removes the
                            // other two panels from the body grid; the spinner is not touched
                            // here.
                            switch (fl_Filter.ClassId)
                            {
                                case "About":
                                    g_Body.Children.Add(sv_AboutScroller, 0, 1);
                                    g_Body.Children.Remove(g_Contact);
                                    g_Body.Children.Remove(sv_FAQScroller);
                                    break;
                                case "FAQs":
                                    g_Body.Children.Add(sv_FAQScroller, 0, 1);
                                    g_Body.Children.Remove(sv_AboutScroller);
                                    g_Body.Children.Remove(g_Contact);
                                    break;
                                case "Contact":
                                    g_Body.Children.Remove(sv_AboutScroller);
                                    g_Body.Children.Add(g_Contact, 0, 1);
                                    g_Body.Children.Remove(sv_FAQScroller);
                                    break;
                                default:
                                    break;
                            }
                        }
                    })
                });
                sl_FilterList.Children.Add(fl_Filter);
            }

            sl_About = new StackLayout()
            {
                Padding = 0,
                Spacing = 5
            };
            sv_AboutScroller = new ScrollView()
            {
                Padding = 0,
                Content = sl_About,
                BackgroundColor = Color.White,
            };
            // About is the default panel, so it goes into row 1 now; the FAQ and Contact panels
            // are built but not added until their tab is tapped.
            g_Body.Children.Add(sv_AboutScroller, 0, 1);

            sl_FAQ = new StackLayout()
            {
                Padding = 0,
                Spacing = 5
            };
            sv_FAQScroller = new ScrollView()
            {
                Padding = 0,
                Content = sl_FAQ,
                BackgroundColor = Color.White,
            };
            // The FAQ heading is the first child of sl_FAQ; DrawFAQS appends a divider and then
            // one grid per entry after it.
            sl_FAQ.Children.Add(new FontLabel()
            {
                Text = "FAQs",
                TextColor = DataManager.Options.Primary != DataManager.Options.AltPrimary ? DataManager.Options.DarkText : DataManager.Options.Secondary,
                FontFamily = DataManager.Options.TextFamilyBold,
                FontSize = 22,
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.Center,
                Margin = new Thickness(20, 15, 10, 20)
            });

            g_Contact = new Grid()
            {
                BackgroundColor = Color.White,
                Margin = new Thickness(0, 10, 0, 0),
                Padding = 10
            };
            // Five auto rows: the heading in row 0, then the rows DrawContactUs fills (two text
            // lines, the call row and the email row).
            g_Contact.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });
            g_Contact.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });
            g_Contact.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });
            g_Contact.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });
            g_Contact.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });
            g_Contact.Children.Add(new FontLabel()
            {
                Text = "Contact",
                TextColor = DataManager.Options.Primary != DataManager.Options.AltPrimary ? DataManager.Options.DarkText : DataManager.Options.Secondary,
                FontFamily = DataManager.Options.TextFamilyBold,
                FontSize = 22,
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.Center,
                Margin = new Thickness(10)
            });

            ai_Loading = new ActivityIndicator()
            {
                Color = DataManager.Options.ActivityIndicatorColor,
                IsVisible = true,
                IsRunning = true,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
            };
            // Added after the About scroller in the same cell, so the spinner draws over it until
            // loading ends; afterward it stays in the grid, only hidden.
            g_Body.Children.Add(ai_Loading, 0, 1);

            // GetConfig is async void, so the constructor does not wait for it; the panels fill in
            // later on the main thread.
            GetConfig();

            // With a background image, the image is the first child of a wrapper grid, so it
            // renders behind the body grid, whose own background is transparent.
            if (dataManager.Options.PageBackgroundImageSource != null)
            {
                var g_Master = new Grid();

                g_Master.Children.Add(new Image()
                {
                    Source = dataManager.Options.PageBackgroundImageSource,
                    Aspect = Aspect.AspectFill
                });

                g_Master.Children.Add(g_Body);

                Content = g_Master;
            }
            else
            {
                Content = g_Body;
            }
        }

        private async void GetConfig()
        {
            // The whole request runs on a pool thread; the inner Task.Run(...).Result blocks that
            // pool thread, not the UI thread.
            await Task.Run(async () =>
            {
                var s_Query = "";
                // Asks for parentIds -1 and this application's id together, so the result can hold
                // both default records and app-specific ones; the Draw methods choose between
                // them.
                s_Query += string.Format("&parentIds=-1&parentIds={0}", DataManager.Options.ApplicationId);
                // Keys 1434, 1435 and 1436 are the entries read by DrawAboutUs, DrawFAQS and
                // DrawContactUs respectively.
                s_Query += "&keys=1434&keys=1435&keys=1436";

                var config = Task.Run(async () =>
                {
                    return await DataManager.api.CallApiAsync<List<Generic_Configuration>>("/v1/misc/GenericConfig?TableId=79" + s_Query);
                }).Result;

                // CallApiAsync returns a pair: Item1 is the success flag and Item2 the parsed
                // record list.
                var success = config.Item1;
                var obj = config.Item2;

                // On failure nothing is drawn; the indicator is stopped and an error is shown, so
                // the tabs are unlocked.
                if (success)
                {
                    l_SupportConfig = obj;

                    // The Draw methods create and attach views, so they are marshalled to the main
                    // thread; the spinner is stopped only after all three panels are built.
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        DrawAboutUs();
                        DrawContactUs();
                        DrawFAQS();

                        ai_Loading.IsRunning = false;
                        ai_Loading.IsVisible = false;
                    });
                }
                else
                {
                    Device.BeginInvokeOnMainThread(ShowConfigError);
                }
            });
        }

        /// <summary>
        /// Runs on the main thread through BeginInvokeOnMainThread; the panels keep only what the
        /// constructor gave them, so About is empty while FAQs and Contact show just their
        /// headings.
        /// </summary>
        private void ShowConfigError()
        {
            ai_Loading.IsRunning = false;
            ai_Loading.IsVisible = false;
            DisplayAlert("Help", "Unable to load help content.", "OK");
        }

        private void DrawAboutUs()
        {
            // App-specific entries (Parent_Id other than -1) win; the default entries under
            // Parent_Id -1 are used only when no app-specific 1434 entry exists. Every matching
            // entry is drawn, in list order.
            var config = l_SupportConfig.Where(l => l.Generic_Configuration_Key_Id == 1434 && l.Parent_Id != -1).ToList();
            
            if(config.Count == 0)
            {
                config = l_SupportConfig.Where(l => l.Generic_Configuration_Key_Id == 1434 && l.Parent_Id == -1).ToList();
            }

            foreach (var item in config)
            {
                // Value is a pipe-separated record of title, image source and body text. Empty
                // fields are dropped before indexing, so "Title||Body" yields two parts and "Body"
                // lands in the image slot.
                var l_Value = item.Value.Split(new[] { '|' }, StringSplitOptions.RemoveEmptyEntries).ToList();

                var g_AboutUs = new Grid()
                {
                    HorizontalOptions = LayoutOptions.CenterAndExpand
                };
                g_AboutUs.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });
                g_AboutUs.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });
                g_AboutUs.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });

                // Row 0 holds the title, or empty text when the value has no parts.
                g_AboutUs.Children.Add(new FontLabel()
                {
                    Text = l_Value.Count > 0 ? l_Value[0] : "",
                    TextColor = DataManager.Options.Primary != DataManager.Options.AltPrimary ? DataManager.Options.DarkText : DataManager.Options.Secondary,
                    FontFamily = DataManager.Options.TextFamilyBold,
                    FontSize = 22,
                    HorizontalOptions = LayoutOptions.Center,
                    VerticalOptions = LayoutOptions.Center,
                    Margin = new Thickness(0, 20, 0, 10)
                }, 0, 0);

                // The bundled gradient fills row 1, and the optional picture is layered over the
                // same cell, aligned to its bottom edge.
                g_AboutUs.Children.Add(new CachedImage()
                {
                    Aspect = Aspect.AspectFill,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    Source = ImageSource.FromResource("Bravatec.Xamarin.Shell.Images.HelpGradient.png"),
                    Margin = new Thickness(0, 0, 0, 0),
                    HeightRequest = 220
                }, 0, 1);

                if (l_Value.Count > 1)
                {
                    // l_Value[1] is a string assigned to an ImageSource property, relying on the
                    // implicit string-to-ImageSource conversion.
                    g_AboutUs.Children.Add(new CachedImage()
                    {
                        Aspect = Aspect.AspectFit,
                        HorizontalOptions = LayoutOptions.Center,
                        VerticalOptions = LayoutOptions.End,
                        Source = l_Value[1],
                        Margin = new Thickness(0, 0, 0, 0),
                        HeightRequest = 220,
                        WidthRequest = 400
                    }, 0, 1);
                }

                // Body text goes in row 2 only when a third part exists; otherwise that auto row
                // collapses.
                if (l_Value.Count > 2)
                {
                    g_AboutUs.Children.Add(new FontLabel()
                    {
                        Text = l_Value[2],
                        TextColor = DataManager.Options.DarkText,
                        FontFamily = DataManager.Options.TextFamilyLight,
                        FontSize = 14,
                        HorizontalOptions = LayoutOptions.Center,
                        HorizontalTextAlignment = TextAlignment.Center,
                        VerticalOptions = LayoutOptions.Center,
                        Margin = new Thickness(10, 20)
                    }, 0, 2);
                }
                
                // Each entry becomes its own grid stacked in the About panel.
                sl_About.Children.Add(g_AboutUs);
            }
        }

        private void DrawContactUs()
        {
            // Only one contact block is drawn: LastOrDefault takes the last app-specific 1436
            // entry, falling back to the last default one.
            var config = l_SupportConfig.LastOrDefault(l => l.Generic_Configuration_Key_Id == 1436 && l.Parent_Id != -1);

            if (config == null)
            {
                config = l_SupportConfig.LastOrDefault(l => l.Generic_Configuration_Key_Id == 1436 && l.Parent_Id == -1);
            }

            // With no entry of either kind, the Contact panel keeps only its heading.
            if (config == null)
            {
                return;
            }

            // The parts map to [0] first line, [1] bold second line, [2] phone number and [3]
            // email address, and missing parts become empty text. Because empty fields are
            // removed, "A||B|C" gives A, B and C as the first three and an empty email.
            var l_Value = config.Value.Split(new[] { '|' }, StringSplitOptions.RemoveEmptyEntries).ToList();

            g_Contact.Children.Add(new FontLabel()
            {
                Text = l_Value.Count > 0 ? l_Value[0] : "",
                TextColor = DataManager.Options.DarkGrey,
                FontFamily = DataManager.Options.TextFamily,
                FontSize = 15,
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.Center,
                Margin = new Thickness(10, 5)
            }, 0, 1);

            g_Contact.Children.Add(new FontLabel()
            {
                Text = l_Value.Count > 1 ? l_Value[1] : "",
                TextColor = DataManager.Options.DarkerGrey,
                FontFamily = DataManager.Options.TextFamilyBold,
                FontSize = 15,
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.Center,
                Margin = new Thickness(10, 5, 10, 15)
            }, 0, 2);

            // This divider shares row 2 with the second line and sits at its bottom edge.
            g_Contact.Children.Add(new BoxView()
            {
                HeightRequest = 1,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.End,
                BackgroundColor = DataManager.Options.LightGrey,
                Margin = new Thickness(0, 0)
            }, 0, 2);

            g_Contact.Children.Add(new FontLabel()
            {
                Text = "Call",
                TextColor = DataManager.Options.DarkGrey,
                FontFamily = DataManager.Options.TextFamily,
                FontSize = 15,
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.Center,
                Margin = new Thickness(10)
            }, 0, 3);

            // Shares row 3 with the "Call" caption; the 60-unit left margin places the number
            // beside the caption instead of over it.
            var fl_Call = new FontLabel()
            {
                Text = l_Value.Count > 2 ? l_Value[2] : "",
                TextColor = DataManager.Options.Primary,
                FontFamily = DataManager.Options.TextFamilyBold,
                FontSize = 17,
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.Center,
                Margin = new Thickness(60, 10, 0, 10)
            };
            g_Contact.Children.Add(fl_Call, 0, 3);
            fl_Call.GestureRecognizers.Add(new TapGestureRecognizer()
            {
                Command = new Command(() =>
                {
                    // The label text is read at tap time and prefixed with the tel: scheme,
                    // handing it to the platform's dialer.
                    Device.OpenUri(new Uri("tel:" + fl_Call.Text));
                })
            });

            g_Contact.Children.Add(new FontLabel()
            {
                Text = "Email",
                TextColor = DataManager.Options.DarkGrey,
                FontFamily = DataManager.Options.TextFamily,
                FontSize = 15,
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.Center,
                Margin = new Thickness(10)
            }, 0, 4);

            // Shares row 4 with the "Email" caption, offset by the same 60-unit margin as the
            // phone number.
            var fl_Email = new FontLabel()
            {
                Text = l_Value.Count > 3 ? l_Value[3] : "",
                TextColor = DataManager.Options.Primary,
                FontFamily = DataManager.Options.TextFamilyBold,
                FontSize = 17,
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.Center,
                Margin = new Thickness(60, 10, 0, 10)
            };
            g_Contact.Children.Add(fl_Email, 0, 4);
            fl_Email.GestureRecognizers.Add(new TapGestureRecognizer()
            {
                Command = new Command(() =>
                {
                    // Builds a mailto: URI from the label's current text so the platform mail
                    // handler opens.
                    Device.OpenUri(new Uri("mailto:" + fl_Email.Text));
                })
            });
        }


        private void DrawFAQS()
        {
            // Uses the same selection as About, but for key 1435: app-specific entries first, then
            // the defaults only when none exist.
            var config = l_SupportConfig.Where(l => l.Generic_Configuration_Key_Id == 1435 && l.Parent_Id != -1).ToList();

            if (config.Count == 0)
            {
                config = l_SupportConfig.Where(l => l.Generic_Configuration_Key_Id == 1435 && l.Parent_Id == -1).ToList();
            }

            foreach (var item in config)
            {
                // The parts are [0] question and [1] answer; an empty question field shifts the
                // answer into the question slot, because empty parts are dropped.
                var l_Value = item.Value.Split(new[] { '|' }, StringSplitOptions.RemoveEmptyEntries).ToList();

                var g_FAQ = new Grid();
                g_FAQ.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });
                g_FAQ.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });

                // sl_FAQ holds only its heading label until the first entry grid is added, so this
                // draws a single top divider before the first question.
                if (sl_FAQ.Children.Count(c => c is Grid) == 0)
                {
                    sl_FAQ.Children.Add(new BoxView()
                    {
                        HeightRequest = 1,
                        HorizontalOptions = LayoutOptions.FillAndExpand,
                        VerticalOptions = LayoutOptions.Start,
                        BackgroundColor = DataManager.Options.LightGrey
                    });
                }

                // Added without a row or column, so the question and the arrow both go into row 0.
                g_FAQ.Children.Add(new FontLabel()
                {
                    Text = l_Value.Count > 0 ? l_Value[0] : "",
                    TextColor = DataManager.Options.DarkText,
                    FontFamily = DataManager.Options.TextFamilyBold,
                    FontSize = 18,
                    HorizontalOptions = LayoutOptions.Start,
                    VerticalOptions = LayoutOptions.Center,
                    Margin = new Thickness(20, 10, 50, 10)
                });

                // The arrow sits at the right of row 0; the question's 50-unit right margin keeps
                // the text from running under it.
                g_FAQ.Children.Add(new CachedImageExtended()
                {
                    Source = ImageSource.FromResource("Bravatec.Xamarin.Shell.Images.arrows_right.png"),
                    Aspect = Aspect.AspectFit,
                    HeightRequest = 30,
                    VerticalOptions = LayoutOptions.Center,
                    HorizontalOptions = LayoutOptions.End,
                    Margin = new Thickness(0, 0, 10, 0)
                });

                // The answer starts hidden. As the last FontLabel in the grid, it is the one the
                // tap handler toggles.
                g_FAQ.Children.Add(new FontLabel()
                {
                    IsVisible = false,
                    Text = l_Value.Count > 1 ? l_Value[1] : "",
                    TextColor = DataManager.Options.DarkText,
                    FontFamily = DataManager.Options.TextFamilyLight,
                    FontSize = 18,
                    HorizontalOptions = LayoutOptions.Start,
                    VerticalOptions = LayoutOptions.Center,
                    Margin = new Thickness(20, 10, 10, 10)
                }, 0, 1);

                // Bottom divider in row 1. With the answer hidden, the auto-sized row shrinks to
                // this one-unit line, so collapsed entries stay separated.
                g_FAQ.Children.Add(new BoxView()
                {
                    HeightRequest = 1,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.End,
                    BackgroundColor = DataManager.Options.LightGrey
                }, 0, 1);

                g_FAQ.GestureRecognizers.Add(new TapGestureRecognizer()
                {
                    Command = new Command(() =>
                    {
                        // Last matches the answer rather than the question, because the answer
                        // label was added after it.
                        var selected = (FontLabel)g_FAQ.Children.Last(l => l is FontLabel);
                        selected.IsVisible = !selected.IsVisible;

                        var image = (CachedImageExtended)g_FAQ.Children.Last(l => l is CachedImageExtended);

                        // The arrow's rotation tracks the expanded state: 90 while the answer
                        // shows and 0 while hidden, flipped on each tap.
                        if (image.Rotation == 0)
                        {
                            image.Rotation = 90;
                        }
                        else
                        {
                            image.Rotation = 0;
                        }
                    })
                });

                // Entries are appended after the heading and divider in list order.
                sl_FAQ.Children.Add(g_FAQ);
            }
        }
    }
}
