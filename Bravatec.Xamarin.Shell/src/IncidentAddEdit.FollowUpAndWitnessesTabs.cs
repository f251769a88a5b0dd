/*
 * Builds the controls of two tabs on the incident add/edit page by appending them, in display
 * order, to the stack layouts sl_FollowUp and sl_Witnesses. Each question is a label followed by a
 * PickerExtended holding a placeholder, Yes and No, and some questions also get an
 * EditorAutoHeight for free text. Styling comes from DataManager.Options and from the page's
 * shared c_PickerBackground and c_PickerText colours. Each picker and editor is stored in a page
 * field so other parts of the partial class can read the answers back. Both stack layouts must
 * exist before either method is called, and each call adds a fresh set of controls.
 */
using Bravatec.Xamarin.Forms;
using Xamarin.Forms;

namespace Bravatec.Xamarin.Shell
{
    public partial class IncidentAddEdit : CorePage
    {
        /// <summary>
        /// Fills sl_FollowUp from top to bottom, so the order of the Children.Add calls is the
        /// on-screen order. A second call appends a duplicate set of questions and points each rb_,
        /// txt_ and lbl_ field at the newest controls. The first set stays on screen but is no
        /// longer reachable through those fields.
        /// </summary>
        private void BuildFollowUpTab()
        {
            // The \r\n splits the label into a question line and a second line of guidance. This
            // label is not kept in a field, so its text and visibility cannot be changed later
            // through one.
            sl_FollowUp.Children.Add(new FontLabel { FontFamily = DataManager.Options.TextFamily, Text = "Was the incident captured on CCTV?\r\n(If Yes, arrange for a copy to be downloaded to CD)", FontSize = DataManager.Options.PrimaryTextSize, TextColor = DataManager.Options.DarkText });
            // AutomationId gives UI tests a stable handle on this picker. Tests look it up by the
            // exact string, so renaming it breaks them. Height, colours and font match every other
            // picker in both tabs.
            rb_IncidentCaptured = new PickerExtended { HeightRequest = 45, IsEnabled = true, BackgroundColor = c_PickerBackground, TextColor = c_PickerText, PlaceholderTextColor = c_PickerText, AutomationId = "sts_IncidentAddEdit_IncidentCapturedPicker", FontFamily = DataManager.Options.TextFamily, FontSize = DataManager.Options.PrimaryTextSize };
            // Index 0 is a placeholder, so index 1 means Yes and 2 means No. For example, a user
            // who picks No leaves SelectedIndex at 2, and an untouched picker reads 0, meaning
            // unanswered. Any code that maps answers must keep this item order.
            rb_IncidentCaptured.Items.Add("-- Please Select --");
            rb_IncidentCaptured.Items.Add("Yes");
            rb_IncidentCaptured.Items.Add("No");
            sl_FollowUp.Children.Add(rb_IncidentCaptured);
            // Selecting index 0 shows the placeholder text rather than an empty picker, so a new
            // report starts with no answer chosen. It runs after the picker is added, which is the
            // order used for every picker here.
            rb_IncidentCaptured.SelectedIndex = 0;

            // AddSpacer receives the layout, so the gap is appended after the picker and before
            // the next question.
            AddSpacer(sl_FollowUp);
            sl_FollowUp.Children.Add(new FontLabel { FontFamily = DataManager.Options.TextFamily, Text = "Have you taken photographs of the incident scene?\r\n(If Yes, please attach to the airs report)", FontSize = DataManager.Options.PrimaryTextSize, TextColor = DataManager.Options.DarkText });
            rb_Photographs = new PickerExtended { HeightRequest = 45, IsEnabled = true, BackgroundColor = c_PickerBackground, TextColor = c_PickerText, PlaceholderTextColor = c_PickerText, AutomationId = "sts_IncidentAddEdit_PhotographsPicker", FontFamily = DataManager.Options.TextFamily, FontSize = DataManager.Options.PrimaryTextSize };
            rb_Photographs.Items.Add("-- Please Select --");
            rb_Photographs.Items.Add("Yes");
            rb_Photographs.Items.Add("No");
            sl_FollowUp.Children.Add(rb_Photographs);
            rb_Photographs.SelectedIndex = 0;

            AddSpacer(sl_FollowUp);

            /// Sky Guard Activated
            lbl_SkyGuard = new FontLabel { FontFamily = DataManager.Options.TextFamily, Text = "Was the Sky Guard alarm activated?", FontSize = DataManager.Options.PrimaryTextSize, TextColor = DataManager.Options.DarkText };
            // Unlike most question labels, this one is stored in lbl_SkyGuard, so the page can
            // hide or relabel the Sky Guard question after the tab is built.
            sl_FollowUp.Children.Add(lbl_SkyGuard);
            rb_SkyGuard = new PickerExtended { HeightRequest = 45, IsEnabled = true, BackgroundColor = c_PickerBackground, TextColor = c_PickerText, PlaceholderTextColor = c_PickerText, AutomationId = "sts_IncidentAddEdit_SkyGuardPicker", FontFamily = DataManager.Options.TextFamily, FontSize = DataManager.Options.PrimaryTextSize };
            rb_SkyGuard.Items.Add("-- Please Select --");
            rb_SkyGuard.Items.Add("Yes");
            rb_SkyGuard.Items.Add("No");
            sl_FollowUp.Children.Add(rb_SkyGuard);
            rb_SkyGuard.SelectedIndex = 0;

            AddSpacer(sl_FollowUp);

            sl_FollowUp.Children.Add(new FontLabel { FontFamily = DataManager.Options.TextFamily, Text = "Describe action to make area safe/prevent a reoccurrence:", FontSize = DataManager.Options.PrimaryTextSize, TextColor = DataManager.Options.DarkText });
            // This is the free-text answer, and EditorAutoHeight is used for every multi-line
            // field in both tabs. No Keyboard is set here, unlike on the witness details editor.
            txt_FollowUpDescription = new EditorAutoHeight { Placeholder = "Type here...", PlaceholderColor = c_PickerText, FontSize = DataManager.Options.PrimaryTextSize, BackgroundColor = c_PickerBackground, TextColor = c_PickerText, AutomationId = "sts_IncidentAddEdit_FollowUpDescriptionEdiot", FontFamily = DataManager.Options.TextFamily };
            sl_FollowUp.Children.Add(txt_FollowUpDescription);

            AddSpacer(sl_FollowUp);

            /// Were there any witnesses
            sl_FollowUp.Children.Add(new FontLabel { FontFamily = DataManager.Options.TextFamily, Text = "Were there any witnesses to the incident?\r\n(If Yes, obtain a witness statement)", FontSize = DataManager.Options.PrimaryTextSize, TextColor = DataManager.Options.DarkText });
            // This follow-up picker asks the same witness question as rb_Witnesses on the
            // Witnesses tab. The two are separate controls in separate fields, and nothing here
            // keeps their selections in step.
            rb_WitnessStatement = new PickerExtended { HeightRequest = 45, IsEnabled = true, BackgroundColor = c_PickerBackground, TextColor = c_PickerText, PlaceholderTextColor = c_PickerText, AutomationId = "sts_IncidentAddEdit_WitnessStatementPicker", FontFamily = DataManager.Options.TextFamily, FontSize = DataManager.Options.PrimaryTextSize };
            rb_WitnessStatement.Items.Add("-- Please Select --");
            rb_WitnessStatement.Items.Add("Yes");
            rb_WitnessStatement.Items.Add("No");
            sl_FollowUp.Children.Add(rb_WitnessStatement);
            rb_WitnessStatement.SelectedIndex = 0;

            AddSpacer(sl_FollowUp);

            sl_FollowUp.Children.Add(new FontLabel { FontFamily = DataManager.Options.TextFamily, Text = "Have you reviewed the relevant risk assessment?", FontSize = DataManager.Options.PrimaryTextSize, TextColor = DataManager.Options.DarkText });
            rb_RiskAssessment = new PickerExtended { HeightRequest = 45, IsEnabled = true, BackgroundColor = c_PickerBackground, TextColor = c_PickerText, PlaceholderTextColor = c_PickerText, AutomationId = "sts_IncidentAddEdit_RiskAssessmentPicker", FontFamily = DataManager.Options.TextFamily, FontSize = DataManager.Options.PrimaryTextSize };
            rb_RiskAssessment.Items.Add("-- Please Select --");
            rb_RiskAssessment.Items.Add("Yes");
            rb_RiskAssessment.Items.Add("No");
            sl_FollowUp.Children.Add(rb_RiskAssessment);
            rb_RiskAssessment.SelectedIndex = 0;

            AddSpacer(sl_FollowUp);

            // This label starts hidden (IsVisible = false), as do the later samples-analysis,
            // results, EHO and NSF labels and the txt_Samples, txt_Results and txt_EHOLoungers
            // editors. Their pickers set no IsVisible and so start visible. Showing one of these
            // labels or editors means setting IsVisible on the field it is stored in.
            lbl_Samples = new FontLabel { FontFamily = DataManager.Options.TextFamily, IsVisible = false, Text = "Are samples available for examination or lab analysis?\r\n(If Yes, provide details)", FontSize = DataManager.Options.PrimaryTextSize, TextColor = DataManager.Options.DarkText };
            sl_FollowUp.Children.Add(lbl_Samples);
            rb_Samples = new PickerExtended { HeightRequest = 45, IsEnabled = true, BackgroundColor = c_PickerBackground, TextColor = c_PickerText, PlaceholderTextColor = c_PickerText, AutomationId = "sts_IncidentAddEdit_SamplesPicker", FontFamily = DataManager.Options.TextFamily, FontSize = DataManager.Options.PrimaryTextSize };
            rb_Samples.Items.Add("-- Please Select --");
            rb_Samples.Items.Add("Yes");
            rb_Samples.Items.Add("No");
            sl_FollowUp.Children.Add(rb_Samples);
            rb_Samples.SelectedIndex = 0;
            // This is the details box for a Yes answer to rb_Samples. It is added directly under
            // the picker, so it appears in place when made visible.
            txt_Samples = new EditorAutoHeight { Placeholder = "Type here...", PlaceholderColor = c_PickerText, IsVisible = false, FontSize = DataManager.Options.PrimaryTextSize, BackgroundColor = c_PickerBackground, TextColor = c_PickerText, AutomationId = "sts_IncidentAddEdit_SamplesEditor", FontFamily = DataManager.Options.TextFamily };
            sl_FollowUp.Children.Add(txt_Samples);

            AddSpacer(sl_FollowUp);

            lbl_SamplesAnalysis = new FontLabel { FontFamily = DataManager.Options.TextFamily, IsVisible = false, Text = "Have samples been taken away by anyone for analysis/assistance?", FontSize = DataManager.Options.PrimaryTextSize, TextColor = DataManager.Options.DarkText };
            sl_FollowUp.Children.Add(lbl_SamplesAnalysis);
            // No details editor follows this picker, unlike the samples, results and EHO
            // questions. Its answer is only the Yes/No selection.
            rb_SampleAnalysis = new PickerExtended { HeightRequest = 45, IsEnabled = true, BackgroundColor = c_PickerBackground, TextColor = c_PickerText, PlaceholderTextColor = c_PickerText, AutomationId = "sts_IncidentAddEdit_SampleAnalysisPicker", FontFamily = DataManager.Options.TextFamily, FontSize = DataManager.Options.PrimaryTextSize };
            rb_SampleAnalysis.Items.Add("-- Please Select --");
            rb_SampleAnalysis.Items.Add("Yes");
            rb_SampleAnalysis.Items.Add("No");
            sl_FollowUp.Children.Add(rb_SampleAnalysis);
            rb_SampleAnalysis.SelectedIndex = 0;

            AddSpacer(sl_FollowUp);

            lbl_Results = new FontLabel { FontFamily = DataManager.Options.TextFamily, IsVisible = false, Text = "Have any results been issued?\r\n(If Yes, provide details)", FontSize = DataManager.Options.PrimaryTextSize, TextColor = DataManager.Options.DarkText };
            sl_FollowUp.Children.Add(lbl_Results);
            rb_Results = new PickerExtended { HeightRequest = 45, IsEnabled = true, BackgroundColor = c_PickerBackground, TextColor = c_PickerText, PlaceholderTextColor = c_PickerText, AutomationId = "sts_IncidentAddEdit_ResultsPicker", FontFamily = DataManager.Options.TextFamily, FontSize = DataManager.Options.PrimaryTextSize };
            rb_Results.Items.Add("-- Please Select --");
            rb_Results.Items.Add("Yes");
            rb_Results.Items.Add("No");
            sl_FollowUp.Children.Add(rb_Results);
            rb_Results.SelectedIndex = 0;
            // Like txt_Samples, this details editor sits right under its picker and starts hidden.
            txt_Results = new EditorAutoHeight { Placeholder = "Type here...", PlaceholderColor = c_PickerText, IsVisible = false, FontSize = DataManager.Options.PrimaryTextSize, BackgroundColor = c_PickerBackground, TextColor = c_PickerText, AutomationId = "sts_IncidentAddEdit_ResultsEditor", FontFamily = DataManager.Options.TextFamily };
            sl_FollowUp.Children.Add(txt_Results);

            AddSpacer(sl_FollowUp);

            lbl_EHOLoungers = new FontLabel { FontFamily = DataManager.Options.TextFamily, IsVisible = false, Text = "Is the EHO involved?\r\n(If Yes, provide details)", FontSize = DataManager.Options.PrimaryTextSize, TextColor = DataManager.Options.DarkText };
            sl_FollowUp.Children.Add(lbl_EHOLoungers);
            rb_EHOLoungers = new PickerExtended { HeightRequest = 45, IsEnabled = true, BackgroundColor = c_PickerBackground, TextColor = c_PickerText, PlaceholderTextColor = c_PickerText, AutomationId = "sts_IncidentAddEdit_EHOLoungersPicker", FontFamily = DataManager.Options.TextFamily, FontSize = DataManager.Options.PrimaryTextSize };
            rb_EHOLoungers.Items.Add("-- Please Select --");
            rb_EHOLoungers.Items.Add("Yes");
            rb_EHOLoungers.Items.Add("No");
            sl_FollowUp.Children.Add(rb_EHOLoungers);
            rb_EHOLoungers.SelectedIndex = 0;
            txt_EHOLoungers = new EditorAutoHeight { Placeholder = "Type here...", PlaceholderColor = c_PickerText, IsVisible = false, FontSize = DataManager.Options.PrimaryTextSize, BackgroundColor = c_PickerBackground, TextColor = c_PickerText, AutomationId = "sts_IncidentAddEdit_EHOLoungersEditor", FontFamily = DataManager.Options.TextFamily };
            sl_FollowUp.Children.Add(txt_EHOLoungers);

            AddSpacer(sl_FollowUp);

            // This is the last question of the tab and has no spacer after it. A new question
            // added below should be preceded by AddSpacer(sl_FollowUp) to keep the same spacing.
            lbl_NSF = new FontLabel { FontFamily = DataManager.Options.TextFamily, IsVisible = false, Text = "Would you like NSF to visit the house to provide advice or support?", FontSize = DataManager.Options.PrimaryTextSize, TextColor = DataManager.Options.DarkText };
            sl_FollowUp.Children.Add(lbl_NSF);
            rb_NSF = new PickerExtended { HeightRequest = 45, IsEnabled = true, BackgroundColor = c_PickerBackground, TextColor = c_PickerText, PlaceholderTextColor = c_PickerText, AutomationId = "sts_IncidentAddEdit_NSFPicker", FontFamily = DataManager.Options.TextFamily, FontSize = DataManager.Options.PrimaryTextSize };
            rb_NSF.Items.Add("-- Please Select --");
            rb_NSF.Items.Add("Yes");
            rb_NSF.Items.Add("No");
            sl_FollowUp.Children.Add(rb_NSF);
            rb_NSF.SelectedIndex = 0;
        }

        /// <summary>
        /// Builds the Witnesses tab in sl_Witnesses with one Yes/No picker and a details editor. As
        /// with BuildFollowUpTab, each call appends another pair and points rb_Witnesses and
        /// txt_WitnessDetails at the newest controls.
        /// </summary>
        void BuildWitnessesTab()
        {
            /// Were there any witnesses
            sl_Witnesses.Children.Add(new FontLabel { FontFamily = DataManager.Options.TextFamily, Text = "Were there any witnesses to the incident?\r\nIf \"Yes\", obtain a witness statement", FontSize = DataManager.Options.PrimaryTextSize, TextColor = DataManager.Options.DarkText });
            // This picker has the same three items and index meaning as the follow-up pickers: 0
            // is the placeholder, 1 is Yes and 2 is No.
            rb_Witnesses = new PickerExtended { HeightRequest = 45, IsEnabled = true, BackgroundColor = c_PickerBackground, TextColor = c_PickerText, PlaceholderTextColor = c_PickerText, AutomationId = "sts_IncidentAddEdit_WitnessesPicker", FontFamily = DataManager.Options.TextFamily, FontSize = DataManager.Options.PrimaryTextSize };
            rb_Witnesses.Items.Add("-- Please Select --");
            rb_Witnesses.Items.Add("Yes");
            rb_Witnesses.Items.Add("No");
            sl_Witnesses.Children.Add(rb_Witnesses);
            rb_Witnesses.SelectedIndex = 0;

            AddSpacer(sl_Witnesses);
            /// Where the witnesses details
            sl_Witnesses.Children.Add(new FontLabel { FontFamily = DataManager.Options.TextFamily, Text = "Witness names and contact details:", FontSize = DataManager.Options.PrimaryTextSize, TextColor = DataManager.Options.DarkText });
            // CapitalizeSentence asks the soft keyboard to capitalize the first letter of each
            // sentence, which suits names typed into the details. It is the only editor in these
            // tabs with a Keyboard set. It sets no IsVisible, so it is shown whatever rb_Witnesses
            // holds.
            txt_WitnessDetails = new EditorAutoHeight { Placeholder = "Type here...", PlaceholderColor = c_PickerText, FontSize = DataManager.Options.PrimaryTextSize, BackgroundColor = c_PickerBackground, TextColor = c_PickerText, Keyboard = Keyboard.Create(KeyboardFlags.CapitalizeSentence), AutomationId = "sts_IncidentAddEdit_WitnessDetailsEditor", FontFamily = DataManager.Options.TextFamily };
            sl_Witnesses.Children.Add(txt_WitnessDetails);
        }
    }
}
