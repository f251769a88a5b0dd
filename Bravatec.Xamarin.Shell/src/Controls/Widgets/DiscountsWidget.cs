/*
 * Shows a framed "My Discounts" card whose horizontal strip lists the current vouchers of the
 * provider named "acteol", and opens a detail page for the voucher the user touches. The
 * constructor builds the layout with a spinner over the strip and starts CallDiscounts, which
 * fetches providers in the background and then, on the main thread, drops the spinner and hands
 * the list to DrawItems. Each voucher tile and its button carry the voucher's identifier in
 * ClassId, so tapping the tile and clicking the button both reach TappedLogic with the same key.
 * TappedLogic resolves that key against l_Discounts and guards navigation with the b_Clicked flag.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Bravatec.Core.Models.Api.Campus.Benefit;
using Bravatec.Xamarin.Forms;
using Xamarin.Forms;

namespace Bravatec.Xamarin.Shell.Controls.Widgets
{
    public class DiscountsWidget : CustomFrame
    {
        /// <summary>
        /// Supplies the API client, the shared colours and fonts, and is passed on to DiscountCard.
        /// </summary>
        private DataManager dm;
        /// <summary>
        /// Page width read once at construction; DrawItems derives tile width from it.
        /// </summary>
        private double d_Width;
        /// <summary>
        /// One recognizer instance is added to every tile, so Tap_Item_Tapped receives whichever
        /// tile Grid was touched as sender.
        /// </summary>
        private TapGestureRecognizer tap_Item = new TapGestureRecognizer();

        private int TempId;

        private Grid g = new Grid();

        private StackLayout sl_Items = new StackLayout { Orientation = StackOrientation.Horizontal, Spacing = 10 };

        /// <summary>
        /// Starts empty, so DrawItems still runs and shows the empty note when the fetch fails.
        /// </summary>
        private List<Provider> l_Discounts = new List<Provider>();

        /// <summary>
        /// Set while a navigation is in progress so that repeated taps or clicks are ignored.
        /// </summary>
        private bool b_Clicked;
        public DiscountsWidget(DataManager data)
        {
            this.dm = data;
            this.d_Width = Application.Current.MainPage.Width;
            // Shadow is drawn only on Android; other platforms rely on the border colour.
            HasShadow = Device.RuntimePlatform == "Android";
            BorderColor = dm.Options.LightGrey;
            CornerRadius = 5;
            Margin = 5;
            Padding = new Thickness(0, 0);
            IsClippedToBounds = true;
            {
                g = new Grid
                {
                    RowSpacing = 15,
                    Padding = new Thickness(5, 15),
                };
                // Row 0 is a fixed 50-unit header; row 1 takes the remaining height for the strip.
                g.RowDefinitions.Add(new RowDefinition { Height = new GridLength(50, GridUnitType.Absolute) });
                g.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });

                g.Children.Add(new Label
                {
                    Text = "My Discounts",
                    TextColor = dm.Options.DarkText,
                    FontFamily = dm.Options.TextFamilyBold,
                    FontSize = dm.Options.LargeTextSize,
                    VerticalTextAlignment = TextAlignment.Center,
                    Margin = new Thickness(10, 0),
                });

                var _SL = new ScrollView
                {
                    Orientation = ScrollOrientation.Horizontal,
                    Content = sl_Items
                };
                // The scroll view and the spinner both sit in row 1, column 0, so the spinner
                // overlays the strip until CallDiscounts removes it.
                g.Children.Add(_SL, 0, 1);

                g.Children.Add(new ActivityIndicator { VerticalOptions = LayoutOptions.Center, HorizontalOptions = LayoutOptions.Center, IsRunning = true, IsVisible = true }, 0, 1);
                CallDiscounts();

                Content = g;
                tap_Item.Tapped += Tap_Item_Tapped;
            }
        }

        /// <summary>
        /// Fire-and-forget: nothing awaits this method, so any exception thrown inside escapes
        /// unobserved. On a failed call the spinner is removed and the empty-state note is shown.
        /// </summary>
        private async void CallDiscounts()
        {
            await Task.Run(async () =>
            {
                // Blocks the worker thread until the call returns; Item1 is the success flag and
                // Item2 the provider list.
                var i_Result = Task.Run(async () =>
                {
                    return await dm.api.CallApiAsync<List<Provider>>("/v1/benefits");
                }).Result;
                var b_Success = i_Result.Item1;
                var response = i_Result.Item2;
                if (b_Success)
                {
                    l_Discounts = response;
                }
                {
                    // The grid and strip are touched from a thread-pool thread here, so the UI
                    // changes are marshalled to the main thread.
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        // Removes the spinner before drawing; this is the only place it is
                        // removed.
                        var remove = (ActivityIndicator)g.Children.First(f => f is ActivityIndicator);
                        g.Children.Remove(remove);
                        DrawItems(l_Discounts);
                    });
                }
            });
        }

        private void Tap_Item_Tapped(object sender, EventArgs e)
        {
            Grid g = (Grid)sender;
            TappedLogic(g.ClassId);
        }

        private async void TappedLogic(string SenderClassId)
        {
            try
            {
                if(b_Clicked == true)
                {
                    return;
                }
                // Tiles are drawn only for this provider, so the identifier from ClassId is looked
                // up among its items alone.
                var arts = l_Discounts.FirstOrDefault(f => f.Name.ToLower() == "acteol");
                // A provider with no items ends the call here without setting b_Clicked.
                if(arts?.Items.Count == 0)
                {
                    return;
                }
                // Set before the await so that a second tap during the push returns at the check
                // above.
                b_Clicked = true;
                await Navigation.PushAsync(new DiscountCard(dm, (Voucher)arts.Items.First(f => f.UniqueIdentifier.ToString() == SenderClassId)));
                // The flag stays set for 1.5 seconds after the page is pushed, which absorbs a
                // quick second tap.
                await Task.Delay(1500);
                b_Clicked = false;
            }
            catch 
            {
                // Any exception from the lookup, the cast or the navigation is swallowed, and the
                // flag is cleared so later taps still work.
                b_Clicked = false;
            }
        }

        private void DrawItems(List<Provider> discounts)
        {
            // Tiles are 65% of the page width with a 180 minimum: a width of 400 gives 260, while
            // 250 gives 162.5 and is raised to 180.
            double w = d_Width * 0.65 < 180 ? 180 : (d_Width * 0.65);
            // Providers are filtered by name without regard to case and drawn in ascending Order.
            foreach (var discount in discounts.Where(p=>p.Name.ToLower() == "acteol").OrderBy(o=>o.Order))
            {
                foreach (Voucher item in discount.Items)
                {
                    // A voucher whose expiry is earlier than now is skipped; no expiry means it
                    // never expires.
                    if(item.Expires.HasValue)
                    {
                        if(item.Expires.Value < DateTime.Now)
                        {
                            continue;
                        }
                    }
                    // A voucher whose go-live time is later than now is skipped; no go-live time
                    // means it is live at once.
                    if(item.Live.HasValue)
                    {
                        if(item.Live.Value > DateTime.Now)
                        {
                            continue;
                        }
                    }
                    // ClassId holds the voucher identifier that Tap_Item_Tapped passes to
                    // TappedLogic.
                    Grid box = new Grid
                    {
                        HeightRequest = 160,
                        WidthRequest = w,
                        Margin = new Thickness(6, 0),
                        ClassId = item.UniqueIdentifier.ToString()
                    };
                    box.GestureRecognizers.Add(tap_Item);

                    // The grey box with the white box inset by 1 above it gives the tile a
                    // one-unit rounded grey border.
                    box.Children.Add(new BoxView
                    {
                        BackgroundColor = dm.Options.LightGrey,
                        CornerRadius = 10,
                        HorizontalOptions = LayoutOptions.Fill,
                        VerticalOptions = LayoutOptions.Fill,
                    });
                    box.Children.Add(new BoxView
                    {
                        BackgroundColor = Color.White,
                        CornerRadius = 10,
                        HorizontalOptions = LayoutOptions.Fill,
                        VerticalOptions = LayoutOptions.Fill,
                        Margin = 1
                    });

                    var stack = new StackLayout
                    {
                        HorizontalOptions = LayoutOptions.Center,
                        VerticalOptions = LayoutOptions.Center,
                        Children =
                    {
                         new Label
                    {
                        // Names longer than 100 characters get a font one point smaller, and the
                        // label is cut to three lines.
                        Text = item.Name,
                        TextColor = dm.Options.DarkText,
                        FontSize = item.Name.Length > 100 ? (dm.Options.PrimaryTextSize - 1) : dm.Options.PrimaryTextSize,
                        FontFamily = dm.Options.TextFamilyBold,
                        HorizontalTextAlignment = TextAlignment.Center,
                        MaxLines = 3,
                        Margin = new Thickness(10, 0)
                    },

                     new Label
                    {
                        Text = item.Category,
                        TextColor = dm.Options.DarkGrey,
                        FontSize = dm.Options.SmallTextSize,
                        FontFamily = dm.Options.TextFamilyBold,
                        HorizontalTextAlignment = TextAlignment.Center,
                        MaxLines = 2,
                        Margin = new Thickness(10, 5),
                    },

                     new BackgroundButton
                    {
                        Text = "Use code",
                        TextColor = dm.Options.DarkText,
                        FontFamily = dm.Options.TextFamilyBold,
                        FontSize = dm.Options.SmallTextSize,
                        BackgroundColor = Color.FromHex("EBEBEE"),
                        HorizontalOptions = LayoutOptions.Center,
                        WidthRequest = 110,
                        HeightRequest = 30,
                        ClassId = item.UniqueIdentifier.ToString()
                    }
                    }
                    };

                    // The stack holds exactly one BackgroundButton, so First finds that button and
                    // wires its click to the same path as a tile tap.
                    stack.Children.Where(v => v is BackgroundButton).Select(k => (BackgroundButton)k).First().Clicked += Btn_Clicked;
                    box.Children.Add(stack);
                    sl_Items.Children.Add(box);

                }
            }
            // The strip is filled only by this method, so a count of zero means every voucher was
            // filtered out or the fetch returned nothing.
            if (sl_Items.Children.Count == 0)
            {
                sl_Items.Children.Add(new Label
                {
                    Text = "No discounts to display",
                    TextColor = dm.Options.DarkGrey,
                    FontFamily = dm.Options.TextFamilyBold,
                    FontSize = dm.Options.SmallTextSize,
                    HorizontalTextAlignment = TextAlignment.Center,
                    VerticalTextAlignment = TextAlignment.Center,
                    HorizontalOptions = LayoutOptions.Center,
                    Margin = new Thickness(10, 0),
                });
            }
        }

        private void Btn_Clicked(object sender, EventArgs e)
        {
            // The button's ClassId was set to the same voucher identifier as its tile.
            BackgroundButton b = (BackgroundButton)sender;
            TappedLogic(b.ClassId);
        }
    }
}
