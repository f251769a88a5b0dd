/*
 * Shows a completion screen after a survey and returns the user to the navigation root when they
 * tap its button. Each time the page appears, OnAppearing fetches the survey's configuration and,
 * when any entry's value is "1", posts a request to assign the survey again to the current
 * multi-user. The shared flag b_ReAssign links that check to OnBackButtonPressed: the hardware
 * back key pops to root only once the flag is true.
 */
using Bravatec.Xamarin.Forms;
using Bravatec.Xamarin.Forms.Menu;
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;

namespace Bravatec.Xamarin.Shell
{
    public class SurveyComplete : MenuContainerPage
    {
        DataManager DataManager;

        int i_SurveyId;
        /// <summary>
        /// Stays false until OnAppearing finishes its calls, so the back key does nothing while
        /// they are running.
        /// </summary>
        bool b_ReAssign = false;

        public SurveyComplete(DataManager dataManager, int SurveyId) : base(false)
        {
            DataManager = dataManager;
            i_SurveyId = SurveyId;

            // With no back arrow and the back key held by OnBackButtonPressed, the button is the
            // only way off the page until the flag is set.
            NavigationPage.SetHasBackButton(this, false);
            NavigationPage.SetHasNavigationBar(this, this.DataManager.Options.ShowNavBarMenu);

            if (this.DataManager.Options.BackgroundImage != null)
            {
                this.BackgroundImageSource = this.DataManager.Options.BackgroundImage;
            }

            Grid gridMain = new Grid
            {
                Padding = (10),
                BackgroundColor = Color.White
            };

            gridMain.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
            gridMain.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });

            Label lblAssistSigned = new Label
            {
                Text = "Survey complete!",
                TextColor = DataManager.Options.DarkText,
                HorizontalTextAlignment = TextAlignment.Center,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                FontFamily = DataManager.Options.TextFamilyBold,
                FontSize = DataManager.Options.LargeTextSize
            };

            Button btnSignout = new Button
            {
                Text = "Back to Menu",
                HeightRequest = (Device.OS == TargetPlatform.iOS) ? 40 : 46,
                FontFamily = DataManager.Options.TextFamily,
                FontSize = DataManager.Options.SecondaryTextSize,
                BackgroundColor = DataManager.Options.MainButtonBackground,
                TextColor = Color.White,
                BorderRadius = 0,
                BorderWidth = 2,
                BorderColor = Color.Transparent,
                AutomationId = "srvys_Complete_BackBtn"
            };

            btnSignout.Clicked += (sender, e) =>
            {
                GoBack();
            };

            gridMain.Children.Add(lblAssistSigned, 0, 0);
            gridMain.Children.Add(btnSignout, 0, 1);

            this.Content = gridMain;
        }


        protected override bool OnBackButtonPressed()
        {
            // Returning true consumes the back press in every case, so the page is never popped by
            // the default behaviour.
            if (!b_ReAssign)
                return true;

            GoBack();
            return true;
        }

        public async void GoBack()
        {
            await Navigation.PopToRootAsync();
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();

            // Reset on each appearance; if the configuration call fails, the flag stays false and
            // the back key stays inactive.
            b_ReAssign = false;

            (bool success, List<Generic_Configuration> configSurvey) = await System.Threading.Tasks.Task.Run<(bool, List<Generic_Configuration>)>(async () =>
            {
                return await DataManager.api.CallApiAsync<List<Generic_Configuration>>($"/v1/misc/GenericConfig?TableId=75&parentIds={i_SurveyId}&keys=675");
            });

            if (success)
            {
                // An entry of exactly "1" triggers the new assignment; if no entry matches, back
                // navigation is allowed at once.
                if (configSurvey.Count(c => c.Value == "1") > 0)
                {
                    try
                    {
                        (bool reassignSucessful, IdObj iObj) = await System.Threading.Tasks.Task.Run<(bool, IdObj)>(async () =>
                        {
                            return await DataManager.api.CallApiAsync<IdObj>($"/v1/survey/NewAssign?MultiUserId={DataManager.MultiUser.MultiUserId}&SurveyId={i_SurveyId}",RequestMethod.POST);
                        });

                        if (reassignSucessful)
                            b_ReAssign = true;
                        else
                            b_ReAssign = false;
                    }
                    catch
                    {
                        // A failed assignment call leaves the back key inactive, though the button
                        // still works.
                        b_ReAssign = false;
                    }
                }
                else
                {
                    b_ReAssign = true;
                }
            }
        }
    }
}
