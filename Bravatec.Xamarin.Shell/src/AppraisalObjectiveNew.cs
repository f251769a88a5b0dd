/*
 * Builds a page where the user enters a title and a type for a new appraisal objective under one
 * appraisal question, then posts it to the appraisal objectives API. The constructor lays out the
 * question title, two editors and a save button in a grid, and wires focus handlers that clear
 * placeholder text plus the save handler. When the call succeeds, SaveAppraisalObjectiveCompleted
 * receives the returned ids. If there is exactly one, it adds a matching local objective to the
 * parent content's list, redraws that question's section and pops the page.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

using Xamarin.Forms;

using Bravatec.Xamarin.Forms;
using Bravatec.Xamarin.Forms.Menu;
using AppraisalQuestions = Bravatec.Core.Models.Sql.Tables.AppraisalQuestions;

namespace Bravatec.Xamarin.Shell
{
    public class AppraisalObjectiveNew : MenuContainerPage
    {
        /// <summary>
        /// Supplies theme options, the signed-in user and the API client used throughout the page.
        /// </summary>
        private DataManager DataManager;

        /// <summary>
        /// Kept so the completion step can fill in the assign id, the question's type and section,
        /// and the parent's objective list.
        /// </summary>
        private AppraisalAssignView aav;
        private AppraisalQuestions aq_Question;
        private AppraisalsContent ac_Parent;

        private Editor ed_NewObjective;
        private Editor ed_ObjectiveType;

        public AppraisalObjectiveNew(DataManager dataManager, AppraisalAssignView aa_View, AppraisalQuestions app_q, AppraisalsContent ac) : base(false)
        {
            ac_Parent = ac;

            DataManager = dataManager;
            aav = aa_View;
            aq_Question = app_q;

            Title = "Add New Objective";
            BackgroundColor = DataManager.Options.PageBackground;
            if (DataManager.Options.BackgroundImage != null)
            {
                BackgroundImageSource = DataManager.Options.BackgroundImage;
            }

            NavigationPage.SetHasBackButton(this, DataManager.Options.ShowNavbarButtons);
            NavigationPage.SetHasNavigationBar(this, DataManager.Options.ShowNavBarMenu);

            Grid g_MainGrid = new Grid
            {
                BackgroundColor = DataManager.Options.PageBackground
            };
            Grid g_Layout = new Grid
            {
                Padding = new Thickness(5, 10, 5, 10),
            };
            // Editors sit in the Auto rows 1 and 3 and size to their content, while the question
            // label, type label and button in rows 0, 2 and 4 share the remaining height equally.
            g_Layout.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
            g_Layout.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });
            g_Layout.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
            g_Layout.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });
            g_Layout.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });

            Label l_QTitle = new Label
            {
                Text = aq_Question.Title,
                TextColor = DataManager.Options.DarkText,
                HorizontalOptions = LayoutOptions.Center,
                VerticalTextAlignment = TextAlignment.Center,
                FontFamily = dataManager.Options.TextFamilyBold,
                FontSize = DataManager.Options.SecondaryTextSize
            };

            // The placeholder is real italic text, not a hint. The focus and save handlers compare
            // against this exact string, so a change here must be matched there.
            ed_NewObjective = new Editor
            {
                Text = "Add Title here...",
                FontAttributes = FontAttributes.Italic,
                TextColor = DataManager.Options.DarkText,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                BackgroundColor = DataManager.Options.SearchBar,
                AutomationId = "aprobj_ObjTextEditor"
            };

            Label l_OType = new Label
            {
                Text = "Type",
                TextColor = DataManager.Options.DarkText,
                HorizontalOptions = LayoutOptions.Center,
                VerticalTextAlignment = TextAlignment.Center,
                FontFamily = dataManager.Options.TextFamilyBold,
                FontSize = DataManager.Options.SecondaryTextSize

            };
            ed_ObjectiveType = new Editor
            {
                Text = "Add Type here...",
                FontAttributes = FontAttributes.Italic,
                TextColor = DataManager.Options.DarkText,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                BackgroundColor = DataManager.Options.SearchBar,
                AutomationId = "aprobj_TypeEditor"
            };

            Button btn_SaveObjective = new Button()
            {
                Text = "Save Objective",
                FontSize = DataManager.Options.PrimaryTextSize,
                HeightRequest = 40,
                FontFamily = DataManager.Options.TextFamily,
                BackgroundColor = DataManager.Options.ButtonBackground,
                TextColor = DataManager.Options.ButtonText,
                FontAttributes = FontAttributes.Bold,
                BorderRadius = 0,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                AutomationId = "aprobj_SaveObjBtn"
            };
            // Clears the text only while it still equals the placeholder, so text the user typed
            // survives later refocusing. Italics are dropped either way.
            ed_NewObjective.Focused += (sender, e) =>
            {
                if (ed_NewObjective.Text == "Add Title here...")
                {
                    ed_NewObjective.Text = "";
                }
                ed_NewObjective.FontAttributes = FontAttributes.None; ;
            };

            ed_ObjectiveType.Focused += (sender, e) =>
            {
                if (ed_ObjectiveType.Text == "Add Type here...")
                {
                    ed_ObjectiveType.Text = "";
                }
                ed_ObjectiveType.FontAttributes = FontAttributes.None; ;
            };
            btn_SaveObjective.Clicked += (object sender, EventArgs e) =>
            {
                // Disabled at once so a second tap cannot send a duplicate POST. Only the
                // missing-title branch below turns it back on.
                btn_SaveObjective.IsEnabled = false;
                // An untouched type placeholder is blanked so it is not stored as the description.
                if (ed_ObjectiveType.Text == "Add Type here...")
                {
                    ed_ObjectiveType.Text = "";
                }

                // Only the untouched placeholder counts as a missing title. An editor the user
                // cleared to empty passes this check and is saved.
                if (ed_NewObjective.Text != "Add Title here...")
                {
                    // Id 0 marks a new record. AmendId is the signed-in user and MultiUserId is
                    // the appraised employee. The question's parameters become the objective type,
                    // and the typed type text goes into the description.
                    AppraisalObjectives dao = new AppraisalObjectives
                    {
                        AmendId = DataManager.MultiUser.MultiUserId,
                        AppraisalObjectiveId = 0,
                        MultiUserId = aa_View.EmployeeMultiUserId,
                        CreatedOnAppraisalAssignId = aa_View.AppraisalAssignId,
                        ObjectiveTitle = ed_NewObjective.Text.ConvertUnicode(),
                        ObjectiveDescription = ed_ObjectiveType.Text.ConvertUnicode(),
                        ObjectiveType = app_q.QuestionParameters,
                        Active = 1,
                        ActionsFuture = "",
                        ActionsPast = "",
                        Measure = "",
                        SupportRequired = ""
                    };

                    (bool apiSuccess, List<IdObj> result) = Task.Run(async () =>
                    {
                        // Runs the async POST on a thread-pool task and blocks on Result, so the
                        // handler sees the success flag and id list synchronously.
                        return await DataManager.api.CallApiAsync<List<IdObj>>("/v1/appraisals/Objective", RequestMethod.POST,
                            payload: dao);
                    }).Result;

                    // On failure nothing else happens here.
                    if (apiSuccess)
                    {
                        SaveAppraisalObjectiveCompleted(result);
                    }
                }
                else
                {
                    btn_SaveObjective.IsEnabled = true;
                    DisplayAlert("Title", "Please enter a title for the objective.", "Ok");
                }

            };

            g_Layout.Children.Add(l_QTitle);
            g_Layout.Children.Add(ed_NewObjective, 0, 1);
            g_Layout.Children.Add(l_OType, 0, 2);
            g_Layout.Children.Add(ed_ObjectiveType, 0, 3);
            g_Layout.Children.Add(btn_SaveObjective, 0, 4);

            g_MainGrid.Children.Add(g_Layout);
            Content = g_MainGrid;
        }

        private void SaveAppraisalObjectiveCompleted(List<IdObj> result)
        {
            int i_Ans;
            try
            {
                // Any count other than one leaves the page open with no message. A null list
                // throws at Count and is caught below.
                if (result.Count == 1)
                {
                    i_Ans = result[0].Id;
                    // The list change, redraw, alert and navigation all touch the UI, so they are
                    // posted to the main thread.
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        // Unlike the POST payload, this copy takes the editor text without
                        // ConvertUnicode and sets MultiUserId to the signed-in user.
                        AppraisalObjectives ao = new AppraisalObjectives
                        {
                            AppraisalObjectiveId = i_Ans,
                            CreatedOnAppraisalAssignId = aav.AppraisalAssignId,
                            ActualCompletionDate = null,
                            ObjectiveTitle = ed_NewObjective.Text,
                            ObjectiveDescription = ed_ObjectiveType.Text,
                            ObjectiveType = aq_Question.QuestionParameters,
                            Measure = "",
                            Active = 1,
                            Status = null,
                            ActionsFuture = "",
                            ActionsPast = "",
                            SupportRequired = "",
                            EmployeeRating = null,
                            ManagerRating = null,
                            EmployeeComments = null,
                            ManagerComments = null,
                            CompletionType = null,
                            TargetCompletionDate = null,
                            MultiUserId = DataManager.MultiUser.MultiUserId
                        };
                        // Appending first and then redrawing the section by id makes the new
                        // objective appear without reloading from the server.
                        ac_Parent.l_AppraisalObjectives.Add(ao);
                        ac_Parent.DrawAppraisalQuestions(aq_Question.AppraisalSectionId);
                        DisplayAlert("Success", "Objective Created", "OK");
                        Navigation.PopAsync();
                    });
                }
            }
            catch (Exception ex)
            {
                // Any exception from reading the result or queuing the UI work goes to the shared
                // fault handler.
                DataManager.GenericFaultHandling(ex);
            }
        }
    }
}
