/*
 * Shows the claim page for one prize and redeems it when a PIN typed on the device matches a
 * configured value. The prize arrives as a nested pair: the inner key is a parent id, the inner
 * value is a "cost;description" string, and the outer value is the prize image source. After a
 * match, the Redeem handler posts a league-point record to the API. When a positive id comes back,
 * it adds a negative entry to PointsHub's static breakdown list, lowers PointsHub's static total
 * by the cost, and pops the page. OnSizeAllocated shrinks the header row to 50 units in landscape
 * and restores the computed height in portrait.
 */
using System.Collections.Generic;
using System.Linq;
using Bravatec.Xamarin.Forms.Menu;
using Xamarin.Forms;
using Bravatec.Xamarin.Forms;
using System;

namespace Bravatec.Xamarin.Shell
{
    public class PointPrizes : MenuContainerPage
    {
        private DataManager dataManager;
        private Options Options;

        /// <summary>
        /// The prize cost, parsed from the text before the first ';' of the inner value.
        /// </summary>
        private int i_Prize;
        private KeyValuePair<KeyValuePair<int, string>, string> kvp_Clicked;

        private Grid g_main;
        private Grid g_header;

        /// <summary>
        /// Half of the main page height minus 120, computed once in the constructor; the
        /// orientation handler reuses it and does not recompute it.
        /// </summary>
        private double GridRowHeight;
        private double d_DeviceWidth;
        private double d_DeviceHeight;

        private string s_Prize = "";
        private bool b_Landscape;
        /// <summary>
        /// This field initializer runs before the constructor body, so Application.Current.MainPage
        /// must already be set and sized; for example, a height of 800 gives GridRowHeight (800 -
        /// 120) / 2 = 340.
        /// </summary>
        double d_ScreenHeight = Application.Current.MainPage.Height;

        public PointPrizes(DataManager dm, Options options, PointsHub ph_Home,   KeyValuePair<KeyValuePair<int, string>, string> kvp) : base(false)
        {
            Title = "Claim your Prize";
            dataManager = dm;
            Options = options;
            kvp_Clicked = kvp;
            GridRowHeight = (d_ScreenHeight - 120) / 2;

            ScrollView sv = new ScrollView();

            g_main = new Grid() { RowSpacing = 0 };
            // Rows: the header at the computed fixed height, the details taking the remaining
            // space, and a fixed 50-unit row for the Redeem button.
            g_main.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(GridRowHeight, GridUnitType.Absolute) });
            g_main.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(1, GridUnitType.Star) });
            g_main.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(50, GridUnitType.Absolute) });

            g_header = new Grid();
            g_header.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(GridRowHeight, GridUnitType.Absolute) });
            g_header.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(1, GridUnitType.Star) });

            Image img = new Image
            {
                Source = ImageSource.FromResource("Bravatec.Xamarin.Shell.Images.PointsSystem.giftbacking.png"),
                Aspect = Aspect.AspectFill
            };

            // The prize image comes from the outer Value, and its height is half the header row,
            // for example 170 when the row is 340.
            Image img_LarogPrize = new Image()
            {
                VerticalOptions = LayoutOptions.CenterAndExpand,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                Source = kvp_Clicked.Value,
                Aspect = Aspect.AspectFit,
                HeightRequest = GridRowHeight / 2
            };

            // Both images sit in the same default cell, so the prize image overlays the backing
            // picture.
            g_header.Children.Add(img);
            g_header.Children.Add(img_LarogPrize);

            #region Inner Grid
            Grid g_inner = new Grid() { RowSpacing = 10,  Margin = new Thickness(0,10,0,0)  };
            g_inner.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(1, GridUnitType.Auto) });
            g_inner.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(1, GridUnitType.Auto) });
            g_inner.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(1, GridUnitType.Auto) });
            g_inner.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(1, GridUnitType.Auto) });

            Label lbl_Title = new Label
            {
                Text = "CONGRATULATIONS",
                TextColor = Color.Black,
                FontSize = 25,
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Center,
            };

            // Splits the inner value at the first ';'. For "250;Free coffee", s_Prize becomes
            // "Free coffee" and i_Prize becomes 250. With no ';', IndexOf returns -1 and the
            // Substring(0, -1) below throws in the constructor; a non-numeric prefix makes
            // Convert.ToInt32 throw a FormatException.
            s_Prize = kvp_Clicked.Key.Value.Substring(kvp_Clicked.Key.Value.IndexOf(';') + 1);
            i_Prize = Convert.ToInt32(kvp_Clicked.Key.Value.Substring(0,kvp_Clicked.Key.Value.IndexOf(';')));

            Label lbl_TypeOfPrize = new Label
            {
                Text = s_Prize,
                TextColor = Color.Black,
                FontSize = 18,
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Center,
            };

            Label lbl_Information = new Label
            {
                Margin = new Thickness(20, 0),
                Text = "Show this to your manager so they can enter a PIN below for you to redeem your prize",
                TextColor = Color.Gray,
                FontSize = 12,
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Center,
            };

            Entry e_PIN = new Entry
            {
                FontFamily = this.Options.TextFamily,
                TextColor = Color.Gray,
                BackgroundColor = Color.White,
                Placeholder = "Enter PIN...",
                Margin = new Thickness(20, 0),
                HeightRequest = 50,
                Keyboard = Keyboard.Numeric
            };

            Button btn_Redeem = new Button
            {
                FontFamily = this.Options.TextFamily,
                TextColor = this.Options.ButtonText,
                BackgroundColor = options.ButtonBackground,
                Margin = 0,
                Text = "REDEEM",
                IsEnabled = false,
                FontSize = 18,
                CornerRadius = 0,
                HeightRequest = 50
            };

            // Any text change, including clearing the field, enables the button; the PIN itself is
            // checked only on click.
            e_PIN.TextChanged += (object sender, TextChangedEventArgs e) =>
            {
                btn_Redeem.IsEnabled = true;
            };

            btn_Redeem.Clicked += async (sender, e) =>
            {
                // Looks up the configuration entry with key id 874 in the user's
                // GenericConfigMultiLevel list; if there is none, the click does nothing.
                var TPIN = dataManager.MultiUser.GenericConfigMultiLevel.FirstOrDefault(f => f.Generic_Configuration_Key_Id == 874);
                if (TPIN == null) { return; }

                // An exact string comparison against the stored value; on a match the button is
                // disabled so a second tap cannot submit again while the request runs.
                if (e_PIN.Text != TPIN.Value) { DisplayAlert("Oops!", "Incorrect Code", "OK"); return; } else { btn_Redeem.IsEnabled = false; }

                try
                {
                    // Runs the POST on the thread pool and blocks on .Result; it sends the cost as
                    // Value, the inner key as ParentId and the whole inner string as Note, and any
                    // failure surfaces in the catch below.
                    var response = System.Threading.Tasks.Task.Run(async () => await dataManager.api.CallApiAsync<Bravatec.Xamarin.Forms.IdObj>(string.Format("/v1/points/CreateLeaguePoint?Value={0}&ParentId={1}&Note={2}", i_Prize, kvp_Clicked.Key.Key, kvp_Clicked.Key.Value)
                        , RequestMethod.Post, null, null, false)).Result;

                    bool success = response.Item1;
                    Bravatec.Xamarin.Forms.IdObj idObj = response.Item2;
                    // The redemption counts only when the call succeeds and returns a positive id;
                    // otherwise the button is re-enabled for another try.
                    if (success && idObj.Id > 0)
                    {
                        // A local copy of the created record with Value negated, so a cost of 250
                        // is stored as -250 and appears as a deduction.
                        Bravatec.Xamarin.Forms.GenericLeaguePointTable glpt = new Bravatec.Xamarin.Forms.GenericLeaguePointTable
                        {
                            Id = idObj.Id,
                            Create_Date = DateTime.Now,
                            MultiUserId = dataManager.MultiUser.MultiUserId,
                            Generic_Configuration_Table_Id = 17,
                            Parent_Id = kvp_Clicked.Key.Key,
                            MultiId = dataManager.MultiUser.MultiId,
                            Notes = kvp_Clicked.Key.Value,
                            Value = -i_Prize,
                            Create_Id = dataManager.MultiUser.MultiUserId
                        };

                        // Updates state that is static on PointsHub and so shared with that page;
                        // for example, a total of 1000 drops to 750 for a 250 prize.
                        PointsHub.l_MyBreakdown.Add(glpt);
                        PointsHub.i_TotalPoints += -i_Prize;

                        await DisplayAlert("Success", "Prize has been redeemed", "OK");
                        await Navigation.PopAsync();
                    }
                    else
                    {
                        await DisplayAlert("Oops!", "Something went wrong, please try again", "OK");
                        btn_Redeem.IsEnabled = true;
                    }
                }
                catch {
                    // Any exception from the call or the record building shows the same message
                    // and re-enables the button.
                    await DisplayAlert("Oops!", "Something went wrong, please try again", "OK");
                    btn_Redeem.IsEnabled = true;
                };
            };

            // The header goes to row 0, the details to row 1 and the button to row 2 of g_main.
            g_main.Children.Add(g_header);
            g_inner.Children.Add(lbl_Title);

            g_inner.Children.Add(lbl_TypeOfPrize, 0, 1);
            g_inner.Children.Add(lbl_Information, 0, 2);
            g_inner.Children.Add(e_PIN, 0, 3);

            g_main.Children.Add(btn_Redeem, 0, 2);
            g_main.Children.Add(g_inner, 0, 1);
 

            #endregion

            sv.Content = g_main;

            Content = sv;
        }
        /// <summary>
        /// Width &gt;= height counts as landscape, so a square size counts too; landscape fixes
        /// both header rows at 50, and portrait restores GridRowHeight from construction.
        /// </summary>
        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);

            d_DeviceWidth = width;
            d_DeviceHeight = height;

            if (width < height) { b_Landscape = false; } else { b_Landscape = true; }

            if (!b_Landscape)
            {
                g_main.RowDefinitions[0].Height = new GridLength(GridRowHeight, GridUnitType.Absolute);
                g_header.RowDefinitions[0].Height = new GridLength(GridRowHeight, GridUnitType.Absolute);
            }
            else
            {
                g_main.RowDefinitions[0].Height = new GridLength(50, GridUnitType.Absolute);
                g_header.RowDefinitions[0].Height = new GridLength(50, GridUnitType.Absolute);
            }
        }
    }
}
