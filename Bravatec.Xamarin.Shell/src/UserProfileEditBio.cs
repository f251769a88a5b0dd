/*
 * Shows a page for editing the profile bio: a label with a live characters-left counter, a
 * 300-character editor inside a bordered frame, and a Save button. Saving sends the bio as a PUT
 * to the generic configuration API. It inserts a new entry when the parent profile has no bio
 * configs and updates the existing one otherwise. On success the parent UserProfile's bio label
 * and ProfileBio are refreshed on the main thread, a notice is shown, and the page pops itself.
 */
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using Bravatec.Xamarin.Forms.Menu;
using System.Collections.Generic;
using Bravatec.Xamarin.Forms;

namespace Bravatec.Xamarin.Shell
{
    #region

    public class UserProfileEditBio : MenuContainerPage
	{
        /// <summary>
        /// Supplies theme options, translations, the API client and the current user, and is read
        /// throughout construction and saving.
        /// </summary>
        private DataManager DataManager { get; set; }
        EditorAutoHeight ed_Bio;
        Grid mainGrid;
        private object _parentPage;
        /// <summary>
        /// Set only after a save request reports success. The Save click handler reads it right
        /// after UpdateBio to lock the form.
        /// </summary>
        private bool bioSaved;


        private Xamarin.Forms.MultiUser MultiUser { get; set; }

        FormattedString fs_Bio = new FormattedString();
        /// <summary>
        /// Bio config entries taken from the parent page. Null or empty means no stored bio yet,
        /// which switches UpdateBio to insert mode.
        /// </summary>
        List<Generic_Configuration> config;

        public UserProfileEditBio(DataManager dataManager, string Bio, object parentPage=null) : base(false)
        {
            DataManager = dataManager;
            _parentPage = parentPage;
            // parentPage must be a UserProfile, because the cast here and in the save paths
            // depends on it.
            config = ((UserProfile)_parentPage).bioConfigs;
            NavigationPage.SetHasBackButton(this, DataManager.Options.ShowNavbarButtons);
            NavigationPage.SetHasNavigationBar(this, DataManager.Options.ShowNavBarMenu);
            base.BackgroundColor = dataManager.Options.PageBackground;

            Title = HelperMethods.GetTranslationText("Edit Profile", DataManager);

            var sv_MainGrid = new ScrollView();
            mainGrid = new Grid
            {
                Margin = new Thickness(5, 15, 5, 5),
                BackgroundColor = Color.Transparent,
                RowSpacing = 0,
                ColumnSpacing = 0
            };

            mainGrid.RowDefinitions.Add (new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });
            mainGrid.RowDefinitions.Add (new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
            // Rows are the counter label sized to content, the editor taking the remaining height,
            // and a fixed 60-unit row for the Save button.
            mainGrid.RowDefinitions.Add (new RowDefinition { Height = new GridLength(60) });


            fs_Bio = new FormattedString();
            fs_Bio.Spans.Add(new Span { Text = HelperMethods.GetTranslationText ("Bio", DataManager) + " ", FontFamily = dataManager.Options.TextFamilyBold, FontSize = dataManager.Options.SecondaryTextSize });
            // This second span is the counter. Both the constructor and Ed_Bio_TextChanged rewrite
            // Spans[1], so the order must stay label first, counter second.
            fs_Bio.Spans.Add(new Span {
                Text = "(300/300 " + HelperMethods.GetTranslationText ("characters left", DataManager) + ")",
                FontFamily = dataManager.Options.TextFamilyLight,
                TextColor = dataManager.Options.DarkGrey,
                FontSize = dataManager.Options.PrimaryTextSize
            });

            mainGrid.Children.Add(new FontLabel
            {
                Margin = new Thickness(10, 10, 0, 0),
                FontFamily = dataManager.Options.TextFamilyBold,
                TextColor = Color.Black,
                HorizontalTextAlignment = TextAlignment.Start,
                FontSize = dataManager.Options.PrimaryTextSize,
                FormattedText = fs_Bio
            });

            //Text box (Editor)) 
            ed_Bio = new EditorAutoHeight
            {
                Text = Bio != null ? Bio.ConvertUnicode() : "",
                FontFamily = dataManager.Options.TextFamily,
                TextColor = Color.Black,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                FontSize = dataManager.Options.PrimaryTextSize,
                BackgroundColor = Color.White,
                Margin = new Thickness(5),
                MaxLength = 300,
                AutomationId = "prf_prfEdit_Editor"
            };

            // Counts the converted text, the same string placed in the editor, and clamps at 0.
            // For example, a 120-character bio shows (180/300 characters left).
            if (Bio != null)
            {
                int charsLeft = 300 - Bio.ConvertUnicode().Length;
                if (charsLeft < 0 ) { charsLeft = 0; }
                fs_Bio.Spans[1].Text = "(" + charsLeft.ToString() + "/300 " + HelperMethods.GetTranslationText("characters left", DataManager) + ")";
            }
            
            ed_Bio.Focused += (sender, e2) =>
            {
                // Scrolls back to the top without animation whenever the editor gains focus.
                sv_MainGrid.ScrollToAsync(0, 0, false);
            };

            ed_Bio.TextChanged += Ed_Bio_TextChanged;

            // Add textbox border using a frame
            Frame borderFrame = new Frame
            {
                HasShadow = false,
                BorderColor = Color.LightGray,
                BackgroundColor = Color.White,
                Content = ed_Bio,
                Margin = 5,
                CornerRadius = 5,
                Padding = new Thickness(0, 10, 0, 10)
            };

            mainGrid.Children.Add(borderFrame, 0, 1);

            // Save button
            Button btn_SaveChanges = new Button 
            {
                Text = HelperMethods.GetTranslationText ("Save", DataManager),
                TextColor = dataManager.Options.ButtonText,
                BackgroundColor = dataManager.Options.ButtonBackground,
                CornerRadius = 5,
                Margin = new Thickness(10, 5, 10, 5),
                AutomationId = "prf_prfEdit_SaveButton"
            };

            // UpdateBio blocks until the request returns. The editor and button are disabled only
            // after that call succeeds, then the button text switches to "Saving".
            btn_SaveChanges.Clicked += (object sender, EventArgs e) =>
            {
                UpdateBio();

                if (bioSaved)
                {
                    ed_Bio.IsEnabled = false;
                    btn_SaveChanges.IsEnabled = false;
                    btn_SaveChanges.Text = HelperMethods.GetTranslationText("Saving", DataManager);
                }
            };
            mainGrid.Children.Add(btn_SaveChanges, 0, 2);

            sv_MainGrid.Content = mainGrid;
            Content = sv_MainGrid;
		}

        private void Ed_Bio_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Recomputed from the editor's whole text on every change, with the same formula and
            // clamp as the constructor.
            int charsLeft = 300 - ed_Bio.Text.Length;
            if (charsLeft < 0) { charsLeft = 0; }
            fs_Bio.Spans[1].Text = "(" + charsLeft.ToString() + "/300 " + HelperMethods.GetTranslationText("characters left", DataManager) + ")";
        }
        /// <summary>
        /// The request runs inside Task.Run, and .Result waits for it, so the calling thread is
        /// held until the API answers. Success leads to bioSaved and the main-thread refresh. A
        /// false result shows a generic alert, and an exception is passed to APIFaultMessage.
        /// </summary>
        private void UpdateBio()
        {
            // parentId, keyId, tableId, value, createId
            string s_Query = string.Format("parentId={0}&keyId={1}&tableId=2&", DataManager.MultiUser.MultiUserId, 221);
            // Non-ASCII characters are encoded before URL-escaping. A blank or whitespace-only bio
            // sends the translated Not set text instead of an empty value.
            s_Query += "value=" + Uri.EscapeDataString(!string.IsNullOrWhiteSpace(ed_Bio.Text) ? ed_Bio.Text.EncodeNonAsciiCharacters() : HelperMethods.GetTranslationText("Not set", DataManager));
            // createId prefers the user attached to the parent profile and falls back to the
            // DataManager user.
            s_Query += String.Format("&createId={0}", ((UserProfile)_parentPage)?.MultiUser != null ?  ((UserProfile)_parentPage).MultiUser.MultiUserId : DataManager.MultiUser.MultiUserId);

            if (config == null || config.Count == 0)
            {
                try
                {
                    // Insert path: the returned int goes to InsertBioComplete, which decides
                    // whether the save counts as successful.
                    var apiResult = Task.Run(async () => { return await DataManager.api.CallApiAsync<int>("/v1/misc/GenericConfig?" + s_Query, RequestMethod.PUT); }).Result;
                    if (apiResult.Item1)
                    {
                        InsertBioComplete(apiResult.Item2);
                    }
                    else
                    {
                        DisplayAlert("Oops", "Something went wrong", "OK");
                    }
                }
                catch
                {
                    DataManager.APIFaultMessage("misc/GenericConfig");
                }
            }
            else
            {
                // Update path: the same query plus updateExisting=true, where success is taken
                // from Item1 alone.
                s_Query += "&updateExisting=true";
                try
                {
                    var apiResult = Task.Run(async () => { return await DataManager.api.CallApiAsync<int>("/v1/misc/GenericConfig?" + s_Query, RequestMethod.PUT); }).Result;
                    if (apiResult.Item1)
                    {
                        bioSaved = true;
                        // UI changes are marshalled to the main thread. The editor text is passed
                        // through ConvertUnicode before it is shown on the parent.
                        Device.BeginInvokeOnMainThread(async () =>
                        {
                            ((UserProfile)_parentPage).lbl_Bio.Text = ed_Bio.Text.ConvertUnicode();
                            ((UserProfile)_parentPage).ProfileBio = ed_Bio.Text.ConvertUnicode();
                            await DisplayAlert(HelperMethods.GetTranslationText("Notice", DataManager), HelperMethods.GetTranslationText("Saved bio successfully", DataManager) + "!", HelperMethods.GetTranslationText("Close", DataManager));
                            await Navigation.PopAsync();
                        });
                    }
                    else
                    {
                        DisplayAlert("Oops", "Something went wrong", "OK");
                    }
                }
                catch
                {
                    DataManager.APIFaultMessage("misc/GeneticConfig");
                }
            }
        }

        /// <summary>
        /// Only a non-null positive id counts as a successful insert. Zero, negative or null leave
        /// bioSaved false, so the form stays enabled and no notice appears.
        /// </summary>
        void InsertBioComplete(int? result)
        {
            try
            {
                if (result != null && result > 0)
                {
                    bioSaved = true;
                    Device.BeginInvokeOnMainThread(async () =>
                    {
                        ((UserProfile)_parentPage).lbl_Bio.Text = ed_Bio.Text.ConvertUnicode();
                        ((UserProfile)_parentPage).ProfileBio = ed_Bio.Text.ConvertUnicode();
                        await DisplayAlert(HelperMethods.GetTranslationText("Notice", DataManager), HelperMethods.GetTranslationText("Saved bio successfully", DataManager) + "!", HelperMethods.GetTranslationText("Close", DataManager));
                        await Navigation.PopAsync();
                    });
                }
            }
            catch (Exception te)
            {
                DataManager.GenericFaultHandling(te);
            }
        }

        /// <summary>
        /// Performs the same main-thread refresh, notice and pop as the update path, without
        /// looking at its argument.
        /// </summary>
        void UpdateBioComplete(IAsyncResult result)
        {
            try
            {
                Device.BeginInvokeOnMainThread(async () =>
                {
                    ((UserProfile)_parentPage).lbl_Bio.Text = ed_Bio.Text.ConvertUnicode();
                    ((UserProfile)_parentPage).ProfileBio = ed_Bio.Text.ConvertUnicode();
                    await DisplayAlert(HelperMethods.GetTranslationText("Notice", DataManager), HelperMethods.GetTranslationText("Saved bio successfully", DataManager) + "!", HelperMethods.GetTranslationText("Close", DataManager));
                    await Navigation.PopAsync();
                });
            }
            catch (Exception te)
            {
                DataManager.GenericFaultHandling(te);
            }
        }
	}

    #endregion
}
