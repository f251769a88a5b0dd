/*
 * Builds and runs one survey-question page. The constructor reads the question's type id and its
 * semicolon-separated parameter string, prebuilds every kind of input control, and then places
 * only the control that matches the type in the main grid, prefilled from any earlier answer for
 * the same assignment. Input handlers keep per-question state, such as the chosen option, the
 * multi-select list and count, the yes/no flag, the slider value and the NPS score, and they
 * switch the submit button on or off through AllowSubmit and CancelSubmit. Btn_Submit_Clicked
 * turns that state into one answer string and applies the dependency and skip rules held on the
 * shared parent SurveyInfo. It then opens the next question, a section intro or the completion
 * page, and posts the answer through SubmitAnswer. Every page in the chain changes the parent's
 * question counter, answerable list and skipped ids, and each new page reads the counter in its
 * constructor.
 */
using System;
using System.Threading.Tasks;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using Bravatec.Xamarin.Forms;
using Position = Bravatec.Core.Models.Onboarding.ThirdParty.Position;

/// <summary>
/// This is the main page for answering a survey question.
/// This page is loaded when the users clicks to answer the first question as well as dynamically being loaded when they submit an answer to another question.
/// This dynamically loaded functionality was originally built for a "Driver's License" survey where a question was to display X amount of questions if they answered yes.
/// This functionality is replicated via the dependancies functionality, where the nested salient questions are drawn after the user has answered yes.
/// </summary>
namespace Bravatec.Xamarin.Shell
{
    /// <summary>
    /// Every forward or backward move builds a new instance of this page for the target question;
    /// an instance is never reused for a different question.
    /// </summary>
    public class SurveyQuestion : CorePage
    {
        /// <summary>
        /// Supplies styling options, the API client, the current user and the cached site list that
        /// the whole page reads.
        /// </summary>
        private DataManager DataManager;
        //*****SurveySingle and SurveyQuestion Variables
        //Previous survey info instance
        private SurveyInfo ss_parent;
        //Single question passed from survey question screen
        Generic_SurveyQuestion sq;
        //On screen views, all dynamically created if certain conditions are met.
        private global::Xamarin.Forms.Button btn_Answer1, btn_Answer2, btn_Rating1, btn_Rating2, btn_Rating3, btn_Rating4, btn_Rating5;
        //Decelerations for premade views for answer types
        private Editor e_freetype;
        private Entry e_NumberFreeType;
        //Survey instance passed from survey question screen
        Surveys surveys;
        //Single survey link instance passed from survey question screen
        Generic_Survey sl_survey;
        private Grid progressGrid;

        //SpecialStacks
        StackLayout sl_MCQ;

        //OptionButtons
        global::Xamarin.Forms.Button btn_Next, btn_Back, btn_Submit, btn_SaveQuit;
        DatePickerExtended dp_datePicker;
        Slider s_scale;
        PickerExtended p_DropDown;

        //*****SurveyQuestion Specific Variables
        bool b_MultiSelect = false;
        /// <summary>
        /// Rounded slider value, kept up to date by the slider's ValueChanged handler and submitted
        /// as the answer for types 8 and 9; it stays 0 until that handler runs.
        /// </summary>
        double d_SliderValue;
        /// <summary>
        /// Raw QuestionParameters string; the constructor splits it on ';' into the option list, or
        /// for type 19 into a type id and a loader name.
        /// </summary>
        string s_Answer;
        //If star rating or slider, this is the min value
        int i_Slider_Min;
        //If star rating this is the max value
        int i_Slider_Max;
        //Multiple choice
        int i_MCQ_NumberOfAnswersAllowed;
        /// <summary>
        /// Count of the multi-choice options that are selected now. It starts at the number of
        /// prefilled selections and the tap handlers move it in step with l_MCQ_Answers.
        /// </summary>
        int i_MCQ_NumberOfAnswersSelected;
        bool b_Answered = false;
        /// <summary>
        /// True when the first multi-choice option is a "Max" entry; the selection cap then comes
        /// from that entry instead of from the number of options.
        /// </summary>
        bool b_NumberedSelection;
        int i_DropDownSelectedAnswer;
        /// <summary>
        /// True when the first of the two boolean buttons is chosen. Btn_Submit_Clicked maps it to
        /// Yes/No or True/False, so a page where neither button was pressed submits the negative
        /// word.
        /// </summary>
        bool b_TrueYes = false;
        /// <summary>
        /// Label text of the tapped option for types 2, 4 and 12. Prefill can set it to null when
        /// there is no earlier answer, and submit turns null into "".
        /// </summary>
        string SingleSelectedAnswer = "";
        //***Other
        string SubmittedAnswer = "";
        //***Display/Hiding
        int i_DisplayedQuestionNumber;        
        //Required for driver's license mission of needing to display intro slides once a section need is shiftted to new
        Generic_SurveySection s_ssl;
        //Required to prefil form
        public List<string> l_MCQ_Answers = new List<string>();
        //Multiple Dependancies
        List<SkippedAnswers> l_SkippedAnswers = new List<SkippedAnswers>();
        //RatingDescriptions
        List<KeyValuePair<int, string>> kvp_RatingDescriptions = new List<KeyValuePair<int, string>>();
        //CurrentSection
        int CurrentSectionId;
        //Gestures
        TapGestureRecognizer tap_MutliChoice = new TapGestureRecognizer();
        //ExistingAnswers
        List<Generic_SurveyAnswer> l_ExistingAnswers = new List<Generic_SurveyAnswer>();
        //HTML
        HtmlView hv_QuestionText;
        Label lbl_QuestionText;
        /// <summary>
        /// Height requested for the HTML question view. The constructor recomputes it from the text
        /// length, and the editor focus handlers swap between 0 and this value.
        /// </summary>
        double i_HTMLHeight = 35;
        /// <summary>
        /// Chooses between the HtmlView and plain labels for the question text; it also decides
        /// whether the input scroll view goes into row 3 before the type switch runs.
        /// </summary>
        bool ShowHTMLView;
        //NPS
        string NPSValue = "";
        //GuestUser
        int i_GuestUser = 1145975;
        /// <summary>
        /// Answers questions
        /// </summary>
        /// <param name="dataManager"></param>
        /// <param name="parent">Previous survey info instance</param>
        /// <param name="question">Single question passed from survey question screen</param>
        /// <param name="s_survey">Survey instance passed from survey question screen</param>
        /// <param name="sl">Single survey link instance passed from survey question screen</param>
        /// <param name="ssl">Required for driver's license mission of needing to display intro slides once a section need is shiftted to new</param>
        //*****SurveyQuestion
        public SurveyQuestion(DataManager dataManager, SurveyInfo parent, Generic_SurveyQuestion question, Surveys s_survey, Generic_Survey sl, Generic_SurveySection ssl, List<Generic_SurveyAnswer> l_Ex_Answers)
        {
            // All of these references are kept as given, not copied; the parent SurveyInfo in
            // particular is shared with every other question page and is changed by them.
            this.DataManager = dataManager;
            ss_parent = parent;
            sq = question;
            surveys = s_survey;
            sl_survey = sl;
            s_ssl = ssl;
            l_ExistingAnswers = l_Ex_Answers;
            // Records the section of the question this page shows; the navigation code compares
            // the question's section with it before deciding to show a section intro.
            CurrentSectionId = sq.SectionId;
            s_Answer = sq.QuestionParameters;
            // Snapshot of the parent's counter at construction time; later changes to the parent
            // counter do not update this field.
            i_DisplayedQuestionNumber = parent.i_questionnumber;
            //***Layout***
            //Content layout and sizing
            NavigationPage.SetHasNavigationBar(this, Device.RuntimePlatform == Device.iOS);
            NavigationPage.SetHasBackButton(this, false);
            if (dataManager.Options.BackgroundImage != null)
            {
                BackgroundImageSource = dataManager.Options.BackgroundImage;
            }
            Title = "";
            // Rows, top to bottom: 0 banner (125), 1 section title (auto), 2 question text (auto),
            // 3 answer input (fills the rest), 4 Back/Next footer (40), 5 spacer (5), 6 Save and
            // Quit (40), 7 bottom spacer (8). The row indexes used in the Children.Add calls below
            // refer to this layout.
            Grid grid_Main = new Grid { Padding = new Thickness(0, 0, 0, 0), RowSpacing = 0, BackgroundColor = Color.White, Margin = 0 };
            grid_Main.RowDefinitions.Add(new RowDefinition { Height = new GridLength(125, GridUnitType.Absolute) });
            grid_Main.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });
            grid_Main.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });
            grid_Main.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
            grid_Main.RowDefinitions.Add(new RowDefinition { Height = new GridLength(40, GridUnitType.Absolute) });
            grid_Main.RowDefinitions.Add(new RowDefinition { Height = new GridLength(5, GridUnitType.Absolute) });
            grid_Main.RowDefinitions.Add(new RowDefinition { Height = new GridLength(40, GridUnitType.Absolute) });
            grid_Main.RowDefinitions.Add(new RowDefinition { Height = new GridLength(8, GridUnitType.Absolute) });
            // The banner image and the survey title share the header's one cell, so the title is
            // drawn on top of the image; the title has its HTML stripped first.
            Grid grid_Header = new Grid { RowDefinitions = { new RowDefinition { Height = new GridLength(125, GridUnitType.Absolute) } }, ColumnDefinitions = { new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) } }, Padding = new Thickness(0, 0), Margin = new Thickness(0, 0) };
            grid_Header.Children.Add(new FFImageLoading.Forms.CachedImage { HeightRequest = 125, HorizontalOptions = LayoutOptions.FillAndExpand, VerticalOptions = LayoutOptions.CenterAndExpand, DownsampleToViewSize = true, Source = dataManager.Options.SurveyBanner });
            grid_Header.Children.Add(new FontLabel { Text = HelperMethods.StripHtmlFromString(sl.Title), FontSize = dataManager.Options.PrimaryTextSize, FontFamily = dataManager.Options.TextFamilyBold, VerticalOptions = LayoutOptions.Center, HorizontalOptions = LayoutOptions.Center, TextColor = dataManager.Options.SurveyBannerPrimaryText, Margin = new Thickness(0, 0, 0, 0), HorizontalTextAlignment = TextAlignment.Center });
            grid_Main.Children.Add(grid_Header);
            // The section title comes from the section passed in, so a question from another
            // section shows that section's heading.
            Frame frame_Content = new Frame() { Content = new FontLabel { Text = ssl.Title, TextColor = DataManager.Options.DarkText, FontFamily = dataManager.Options.TextFamilyBold, FontSize = DataManager.Options.LargeTextSize }, Padding = new Thickness(10, 10, 10, 5), HasShadow = false, BackgroundColor = Color.Transparent };
            grid_Main.Children.Add(frame_Content, 0, 1);
            //Manage Possibility to have HTML question
            i_HTMLHeight = 35;
            var num_QuestionLength = 0.0;
            var num_AnswersPerLine = 40.0;
            if (sq.QuestionDescription != null)
            {
                num_QuestionLength = sq.QuestionDescription.ConvertUnicode().Length;
            }
            if (sq.Information != null)
            {
                num_QuestionLength += 30;
                num_QuestionLength += sq.Information.ConvertUnicode().Length;
            }
            i_HTMLHeight += (num_QuestionLength / num_AnswersPerLine) * 20;
            var num_MainPageHeight = Application.Current.MainPage.Height;
            if (i_HTMLHeight > (num_MainPageHeight / 2) - 100)
            {
                i_HTMLHeight = (num_MainPageHeight / 2) - 100;
            }
            // && binds tighter than ||, so the HTML view is used when either the description or
            // the information starts with "<html>", in any case of letters.
            ShowHTMLView = sq.QuestionDescription != null && sq.QuestionDescription.ToLower().StartsWith("<html>") || sq.Information != null && sq.Information.ToLower().StartsWith("<html>");
            if (ShowHTMLView)
            {
                // Puts both texts into one HtmlView, with the description in one div and the
                // information in a second div after a line break; only the description goes
                // through ConvertUnicode here.
                hv_QuestionText = new HtmlView() { Text = "<div>" + sq.QuestionDescription.ConvertUnicode() + "</div><br /><div>" + sq.Information + "</div>", HeightRequest = i_HTMLHeight, Margin = new Thickness(0,0,0,10)};
                grid_Main.Children.Add(hv_QuestionText, 0, 2);
            }
            else
            {
                // Plain-text path: two labels, the description in the regular font and the
                // information in the light font.
                StackLayout sl_QuestionContent = new StackLayout { Children = { new Label { Text = sq.QuestionDescription.ConvertUnicode(), TextColor = DataManager.Options.DarkText, FontSize = DataManager.Options.SecondaryTextSize, Margin = new Thickness(10, 5), FontFamily = dataManager.Options.TextFamily}, new Label { Text = sq.Information.ConvertUnicode(), TextColor = DataManager.Options.DarkText, FontSize = DataManager.Options.SecondaryTextSize, Margin = new Thickness(10, 5), FontFamily = dataManager.Options.TextFamilyLight } } };
                grid_Main.Children.Add(sl_QuestionContent, 0, 2);
            }
            // The scroll view and the option stack are shared by the choice and NPS types; the
            // case code sets the scroll view's Content.
            ScrollView scrollView_Content = new ScrollView();
            sl_MCQ = new StackLayout() { Orientation = StackOrientation.Vertical };
            // The two boolean buttons start as outlined white buttons; case 5 sets their text and
            // the click handlers fill in the chosen one.
            btn_Answer1 = new global::Xamarin.Forms.Button() { HeightRequest = 45, FontFamily = DataManager.Options.TextFamily, FontSize = DataManager.Options.PrimaryTextSize, BackgroundColor = Color.White, TextColor = DataManager.Options.SurveyButtonBackground, CornerRadius = 0, BorderWidth = 2, BorderColor = DataManager.Options.SurveyButtonBackground, AutomationId = "srvys_SurveyQuestion_TrueBtn" };
            btn_Answer2 = new global::Xamarin.Forms.Button() { HeightRequest = 45, FontFamily = DataManager.Options.TextFamily, FontSize = DataManager.Options.PrimaryTextSize, BackgroundColor = Color.White, TextColor = DataManager.Options.SurveyButtonBackground, CornerRadius = 0, BorderWidth = 2, BorderColor = DataManager.Options.SurveyButtonBackground, AutomationId = "srvys_SurveyQuestion_FalseBtn" };
            btn_Answer1.Clicked += TrueYes_Clicked;
            btn_Answer2.Clicked += FalseNo_Clicked;
            Grid grid_BoolSel = new Grid { VerticalOptions = LayoutOptions.End, Padding = new Thickness(0, 0, 0, 10), Margin = new Thickness(10, 0) };
            grid_BoolSel.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            grid_BoolSel.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            grid_BoolSel.Children.Add(btn_Answer1, 0, 0);
            grid_BoolSel.Children.Add(btn_Answer2, 1, 0);
            // The editor has no real placeholder: it holds the literal text "Type here...". The
            // focus handler clears that text, and submit removes it with Replace if it is still
            // there.
            e_freetype = new Editor { TextColor = DataManager.Options.DarkText, BackgroundColor = DataManager.Options.iOSEditorBackground, Keyboard = Keyboard.Default, Text = "Type here...", Margin = new Thickness(10, 0), AutomationId = "srvys_SurveyQuestion_FreeTypeEditor", FontSize = DataManager.Options.PrimaryTextSize };
            // While the editor has focus the HTML question view collapses to height 0, and on
            // unfocus it gets back the computed i_HTMLHeight.
            e_freetype.Focused += (object sender, FocusEventArgs e) => { if (hv_QuestionText != null) { hv_QuestionText.HeightRequest = 0; } if (e_freetype.Text == "Type here...") { e_freetype.Text = ""; } ; }; e_freetype.Unfocused += (object sender, FocusEventArgs e) => { if (hv_QuestionText != null) { hv_QuestionText.HeightRequest = i_HTMLHeight; } ; };
            // Each text change runs on the main thread. It enables submit and then applies any
            // "Max" character limit from the question parameters.
            e_freetype.TextChanged += (object sender, TextChangedEventArgs e) => {
                Device.BeginInvokeOnMainThread(() =>
                {
                    AllowSubmit();
            // Validate Max Character Length
            if (!String.IsNullOrWhiteSpace(sq.QuestionParameters) && sq.QuestionParameters.Contains("Max"))
                    {
                        // Example: the parameters "Max:200;" split on ':' into "Max" and "200;".
                        // Dropping the last character leaves "200", which becomes the limit.
                        List<string> l_Parameters = sq.QuestionParameters.Split(':').ToList();
                        if (l_Parameters.Count > 1
                    && l_Parameters[1].Length > 1)
                        {
                            var i_Max = 0;
                            // When the part after ':' does not parse once its last character is
                            // removed, for example "300;20" giving "300;2", i_Max stays 0 and the
                            // else branch reads the limit another way.
                            int.TryParse(l_Parameters[1].Substring(0, l_Parameters[1].Length - 1), out i_Max);
                            if (i_Max > 0)
                            {
                                if (e_freetype.Text.Length > i_Max)
                                {
                                    // Cutting the text raises TextChanged again; that second pass
                                    // finds the length equal to the limit and changes nothing, so
                                    // the warning shows once.
                                    e_freetype.Text = e_freetype.Text.Substring(0, i_Max);
                                    DisplayAlert("Warning!", "You have hit the max character length", "OK");
                                }
                            }
                            else
                            {
                                // If Value Is Null, Try To See If Min And Max Values Are Listed
                                if (l_Parameters[1].Contains(";"))
                                {
                                    // Fallback for a "first;second" value: the number before ';'
                                    // is used as the limit, so "300;20" limits the text to 300
                                    // characters.
                                    List<string> l_MinMax = l_Parameters[1].Split(';').ToList();
                                    var i_MaxVal = 0;
                                    int.TryParse(l_MinMax[0].ToString(), out i_MaxVal);
                                    if (i_MaxVal > 0
                                && e_freetype.Text.Length > i_MaxVal)
                                    {
                                        e_freetype.Text = e_freetype.Text.Substring(0, i_MaxVal);
                                        DisplayAlert("Warning!", "You have hit the max character length", "OK");
                                    }
                                }
                            }
                        }
                    }
                });
            };
            // The numeric entry uses a real Placeholder, so its Text is empty until the user types
            // and the Replace at submit normally finds nothing to remove.
            e_NumberFreeType = new Entry { TextColor = DataManager.Options.DarkText, BackgroundColor = DataManager.Options.iOSEditorBackground, Keyboard = Keyboard.Numeric, HeightRequest = 40, VerticalOptions = LayoutOptions.Start, Placeholder = "Type here...", PlaceholderColor = DataManager.Options.DarkText, Margin = new Thickness(10, 0), AutomationId = "srvys_SurveyQuestion_FreeTypeNumEditor", FontSize = DataManager.Options.PrimaryTextSize };
            e_NumberFreeType.Focused += (object sender, FocusEventArgs e) => { if (hv_QuestionText != null) { hv_QuestionText.HeightRequest = 0; } }; e_NumberFreeType.Unfocused += (object sender, FocusEventArgs e) => { if (hv_QuestionText != null) { hv_QuestionText.HeightRequest = i_HTMLHeight; } };
            e_NumberFreeType.TextChanged += (object sender, TextChangedEventArgs e) => {
                Device.BeginInvokeOnMainThread(() =>
                {
                    // Any change, including one that empties the entry, enables submit.
                    AllowSubmit();
                });
            };
            // Holds the value label above the slider; types 8 and 9 both use it, with different
            // min/max parsing.
            StackLayout sl_Slider = new StackLayout { Orientation = StackOrientation.Vertical, VerticalOptions = LayoutOptions.Center, Padding = 20 };
            double d = 0;
            Label lbl_scale = new Label { Text = "Slide to select value", VerticalTextAlignment = TextAlignment.Center, HorizontalTextAlignment = TextAlignment.Center, FontSize = DataManager.Options.SecondaryTextSize, TextColor = DataManager.Options.DarkText };
            s_scale = new Slider { Value = d, MaximumTrackColor = Color.Gray, MinimumTrackColor = Color.Black, AutomationId = "srvys_SurveyQuestion_RatingSlider" };
            s_scale.ValueChanged += (sender, e) =>
            {
                 Device.BeginInvokeOnMainThread(() =>
                 {
                     // The slider moves continuously, so its value is rounded to a whole number.
                     // For type 9 the label shows the description stored for that number if there
                     // is one: with a (3, "Good") entry, a value of 2.6 rounds to 3 and shows
                     // "Good".
                     d_SliderValue = Math.Round(s_scale.Value);
                     if (sq.QuestionTypeId == 9)
                     {
                         // FirstOrDefault on KeyValuePair returns the default pair, whose Value is
                         // null, when no key matches; that is why the check below tests Value for
                         // null.
                         var descriptionRating = kvp_RatingDescriptions.Where(f => f.Key == d_SliderValue).FirstOrDefault();
                         if (descriptionRating.Value != null)
                         {
                             lbl_scale.Text = descriptionRating.Value;
                         }
                         else
                         {
                             lbl_scale.Text = d_SliderValue.ToString();
                         }
                     }
                     else
                     {
                        lbl_scale.Text = d_SliderValue.ToString();
                     }
                     AllowSubmit();
                 });
             };
            sl_Slider.Children.Add(lbl_scale);
            sl_Slider.Children.Add(s_scale);
            p_DropDown = new PickerExtended { HeightRequest = 40, Title = "Select", Margin = new Thickness(10, 0), AutomationId = "srvys_SurveyQuestion_DropDownPicker", FontSize = DataManager.Options.SecondaryTextSize };
            if (Device.RuntimePlatform == Device.Android)
            {
                p_DropDown.BackgroundColor = DataManager.Options.SurveyButtonBackground;
            }
            // A change of selection in the picker enables submit.
            p_DropDown.SelectedIndexChanged += (object sender, EventArgs e) =>
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    AllowSubmit();
                });
            };
            // Five equal columns, one per rating button, all in a single 50-high row.
            Grid grid_Rating = new Grid() { Padding = 20, ColumnSpacing = 5, VerticalOptions = LayoutOptions.End , ColumnDefinitions = { new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) }, new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) }, new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) }, new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) }, new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) } }, RowDefinitions = { new RowDefinition { Height = new GridLength(50, GridUnitType.Absolute) } } };
            btn_Rating1 = new global::Xamarin.Forms.Button() { Text = "1", BackgroundColor = Color.White, BorderWidth = 2, BorderColor = DataManager.Options.SurveyButtonBackground, TextColor = DataManager.Options.SurveyButtonBackground, AutomationId = "srvys_SurveyQuestion_Rating1Btn", FontSize = DataManager.Options.SecondaryTextSize };
            btn_Rating2 = new global::Xamarin.Forms.Button() { Text = "2", BackgroundColor = Color.White, BorderWidth = 2, BorderColor = DataManager.Options.SurveyButtonBackground, TextColor = DataManager.Options.SurveyButtonBackground, AutomationId = "srvys_SurveyQuestion_Rating2Btn", FontSize = DataManager.Options.SecondaryTextSize };
            btn_Rating3 = new global::Xamarin.Forms.Button() { Text = "3", BackgroundColor = Color.White, BorderWidth = 2, BorderColor = DataManager.Options.SurveyButtonBackground, TextColor = DataManager.Options.SurveyButtonBackground, AutomationId = "srvys_SurveyQuestion_Rating3Btn", FontSize = DataManager.Options.SecondaryTextSize };
            btn_Rating4 = new global::Xamarin.Forms.Button() { Text = "4", BackgroundColor = Color.White, BorderWidth = 2, BorderColor = DataManager.Options.SurveyButtonBackground, TextColor = DataManager.Options.SurveyButtonBackground, AutomationId = "srvys_SurveyQuestion_Rating4Btn", FontSize = DataManager.Options.SecondaryTextSize };
            btn_Rating5 = new global::Xamarin.Forms.Button() { Text = "5", BackgroundColor = Color.White, BorderWidth = 2, BorderColor = DataManager.Options.SurveyButtonBackground, TextColor = DataManager.Options.SurveyButtonBackground, AutomationId = "srvys_SurveyQuestion_Rating5Btn", FontSize = DataManager.Options.SecondaryTextSize };
            // All five buttons share Rating_Clicked, which clears the others and fills the tapped
            // one.
            btn_Rating1.Clicked += Rating_Clicked;
            btn_Rating2.Clicked += Rating_Clicked;
            btn_Rating3.Clicked += Rating_Clicked;
            btn_Rating4.Clicked += Rating_Clicked;
            btn_Rating5.Clicked += Rating_Clicked;
            grid_Rating.Children.Add(btn_Rating1, 0, 0);
            grid_Rating.Children.Add(btn_Rating2, 1, 0);
            grid_Rating.Children.Add(btn_Rating3, 2, 0);
            grid_Rating.Children.Add(btn_Rating4, 3, 0);
            grid_Rating.Children.Add(btn_Rating5, 4, 0);
            Grid grid_DropDown = new Grid { Padding = 10, VerticalOptions = LayoutOptions.Start };
            // Adds a second 50-high row and a sixth column to the rating grid after the buttons
            // have been placed.
            grid_Rating.RowDefinitions.Add(new RowDefinition { Height = new GridLength(50, GridUnitType.Absolute) });
            grid_Rating.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            // Shows the date as the full month name, day and year; the submitted answer uses a
            // different pattern that adds a comma after the day.
            dp_datePicker = new DatePickerExtended { VerticalOptions = LayoutOptions.Center, HorizontalOptions = LayoutOptions.FillAndExpand, Format = "MMMM dd yyyy", AutomationId = "srvys_SurveyQuestion_DatePicker", FontSize = DataManager.Options.SecondaryTextSize };
            if (Device.RuntimePlatform == Device.Android)
            {
                dp_datePicker.BackgroundColor = DataManager.Options.ButtonBackground;
            }
            grid_DropDown.Children.Add(dp_datePicker, 0, 0);
            dp_datePicker.DateSelected += (object sender, DateChangedEventArgs e) =>
            {
            };
            // The button reads "Next" only when Mandatory is exactly the string "false". Any other
            // value, including null, makes it "Submit" and disables it until an input handler
            // calls AllowSubmit.
            btn_Submit = new global::Xamarin.Forms.Button { CornerRadius = 0, BorderWidth = 2, FontFamily = DataManager.Options.TextFamily, FontSize = DataManager.Options.SecondaryTextSize, Text = sq.Mandatory == "false" ? "Next" : "Submit", BackgroundColor = DataManager.Options.ButtonBackground, TextColor = DataManager.Options.ButtonText, HeightRequest = 45, BorderColor = Color.Transparent, AutomationId = "srvys_SurveyQuestion_SubmitBtn" };
            btn_Submit.Clicked += Btn_Submit_Clicked;
            if (btn_Submit.Text != "Next")
            {
                btn_Submit.IsEnabled = false;
            }
            Grid grid_Footer = new Grid { Margin = new Thickness(10, 0) };
            grid_Footer.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            grid_Footer.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            btn_Back = new global::Xamarin.Forms.Button { CornerRadius = 0, BorderWidth = 2, FontFamily = DataManager.Options.TextFamily, FontSize = DataManager.Options.SecondaryTextSize, Text = "Back", BackgroundColor = DataManager.Options.ButtonBackground, TextColor = DataManager.Options.ButtonText, HeightRequest = 45, BorderColor = Color.Transparent, AutomationId = "srvys_SurveyQuestion_BackBtn" };
            btn_Back.Clicked += Btn_Back_Clicked;
            grid_Footer.Children.Add(btn_Back, 0, 0);
            grid_Footer.Children.Add(btn_Submit, 1, 0);
            // Footer row 4: Back on the left half, Next/Submit on the right half.
            grid_Main.Children.Add(grid_Footer, 0, 4);
            // With the HTML view on, the scroll view takes row 3 here, and the boolean, date and
            // slider cases put their control inside it instead of adding it to the grid.
            if (ShowHTMLView)
            {
                grid_Main.Children.Add(scrollView_Content, 0, 3);
            }
            btn_SaveQuit = new global::Xamarin.Forms.Button { CornerRadius = 0, BorderWidth = 2, FontFamily = DataManager.Options.TextFamily, FontSize = DataManager.Options.SecondaryTextSize, Text = "Save and Quit", BackgroundColor = DataManager.Options.ButtonBackground, TextColor = DataManager.Options.ButtonText, HeightRequest = 45, BorderColor = Color.Transparent, Margin = new Thickness(10, 0), AutomationId = "srvys_SurveyQuestion_SaveQuitBtn" };
            grid_Main.Children.Add(btn_SaveQuit, 0, 6);
            // Asks for confirmation, then runs the normal submit path with this button as sender,
            // so Btn_Submit_Clicked sees the "Save and Quit" text and goes to the save-and-quit
            // branches. On WPF and UWP the main page is then replaced with a new navigation page
            // rooted at the menu.
            btn_SaveQuit.Clicked += async (object sender, EventArgs e) => { 
                if (await DisplayAlert("Save and Quit", "This will save your progress and quit to the main menu, click ok to proceed or cancel to stay on the survey", "OK", "CANCEL"))
                {
                    Btn_Submit_Clicked(btn_SaveQuit, null);
                    if (Device.RuntimePlatform == Device.WPF || Device.RuntimePlatform == Device.UWP)
                    {
                        Application.Current.MainPage = new NavigationPage(Bravatec.Xamarin.Forms.Menu.Menu.Instance);
                    }
                }
            };
            SubmittedAnswer = "";
            var l_Answers = new List<string>();
            if (sq.QuestionTypeId != 19)
            {
                // Splits the options on ';' and drops empty entries: "Red;Green;;Blue;" gives
                // three options.
                l_Answers = s_Answer.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries).ToList();
            }
            else
            {
                // Dynamic view
                List<string> l_Question = s_Answer.Split(new char[] { ':', ';' }, StringSplitOptions.RemoveEmptyEntries).ToList();
                string s_DynamicFunciton = l_Question.Last();
                // Writes the new type id into the shared question object, so the switch below and
                // Btn_Submit_Clicked treat the question as that type; Convert.ToInt32 throws if
                // the first part is not a number.
                this.sq.QuestionTypeId = Convert.ToInt32(l_Question.First());
                switch (s_DynamicFunciton)
                {
                    case "GetSites":
                        // .Result waits for the API call before the constructor goes on, so the
                        // options are in place before the page is built.
                        var t1 = Task.Run(async () =>
                        {
                            return await DataManager.api.CallApiAsync<List<Site_View>>("/v1/misc/Sites");
                        }).Result;
                        bool b_SitesSuccessful = t1.Item1;
                        List<Site_View> l_Sites = t1.Item2;
                        if (b_SitesSuccessful)
                        {
                            // Caches the site list on DataManager. The options are the site names
                            // in alphabetical order; on failure the list stays empty and no
                            // options are drawn.
                            this.DataManager.l_Sites = l_Sites;
                            l_Answers.Clear();
                            foreach (Site_View o in this.DataManager.l_Sites.OrderBy(o => o.SiteName))
                            {
                                l_Answers.Add(o.SiteName);
                            }
                        }
                        break;
                    case "GetMultiUsers":
                        var t2 = Task.Run(async () =>
                        {
                            // Lists the users of the current user's site and offers them as
                            // "Firstname Surname", ordered by first name.
                            return await DataManager.api.CallApiAsync<List<MultiUser>>("/v1/misc/Users?DescendantsBased=false&SiteId=" + this.DataManager.MultiUser.SiteId);
                        }).Result;
                        bool b_MultiUserSuccessful = t2.Item1;
                        List<MultiUser> l_MultiUsers = t2.Item2;
                        if (b_MultiUserSuccessful)
                        {
                            l_Answers.Clear();
                            foreach (MultiUser o in l_MultiUsers.OrderBy(o => o.Firstname))
                            {
                                l_Answers.Add(o.Firstname + " " + o.Surname);
                            }
                        }
                        break;
                    case "GetPositionsUsedAtMulti":
                        var t3 = Task.Run(async () =>
                        {
                            // Offers the position descriptions in alphabetical order.
                            return await DataManager.api.CallApiAsync<List<Position>>("/v1/misc/Positions?DescendantsBased=false");
                        }).Result;
                        bool b_PositionSuccessful = t3.Item1;
                        List<Position> l_Positions = t3.Item2;
                        if (b_PositionSuccessful)
                        {
                            l_Answers.Clear();
                            foreach (Position o in l_Positions.OrderBy(o => o.Description))
                            {
                                l_Answers.Add(o.Description);
                            }
                        }
                        break;
                }
            }
            //MultipleDependancies
            l_SkippedAnswers.Clear();
            // Collects the skip rules that this question drives: one entry for each question to
            // draw whose Dependancy_Id is this question's id. Type 12 never builds skip rules. The
            // loop variable hides the field, so this.sq is the current question.
            if (sq.QuestionTypeId != 12)
            {
                foreach (var sq in parent.l_SurveyQuestionToDraw)
                {
                    if (sq.Dependancy_Id != null && sq.Dependancy_Id == this.sq.Id)
                    {
                        // Each entry stores the trigger value, its alternative values and the
                        // dependent question's id; Btn_Submit_Clicked matches the submitted answer
                        // against them.
                        l_SkippedAnswers.Add(new SkippedAnswers { QuestionId = (int)sq.Dependancy_Id, ChosenAnswer = sq.Dependancy_Value, SkippedQuestionId = sq.Id, OtherAnswers = sq.AlternativeDependancies.ToList() });
                    }
                }
            }
            Generic_SurveyAnswer gsa = null;
            if (l_ExistingAnswers != null)
            {
                // Takes the most recent stored answer for this assignment and question; with no
                // match, or no list at all, gsa stays null and the page opens empty.
                gsa = l_ExistingAnswers.LastOrDefault(l => l.SurveyAssignId == sl_survey.SurveyAssignId && l.SurveyQuestionId == sq.Id);
            }
            string s_SelectedAnswer = gsa != null ? gsa.Answer : null;
            //***Type Switch***
            //Adding views dependant on what the question type is
            switch (sq.QuestionTypeId)
            {
                case 1:
                case 11:
                    //Add freetype
                    grid_Main.Children.Add(e_freetype, 0, 3);
                    // Replaces the "Type here..." text with the earlier answer.
                    if (gsa != null)
                    {
                        e_freetype.Text = s_SelectedAnswer;
                    }
                    break;
                case 2:
                case 4:
                case 12:
                    //Add singlechoice
                    if (s_SelectedAnswer != null || sq.Mandatory != "true")
                    {
                        SingleSelectedAnswer = s_SelectedAnswer;
                        AllowSubmit();
                    }
                    else
                    {
                        CancelSubmit();
                    }
                    foreach (var s in l_Answers)
                    {
                        Grid grid_ActiveOption = new Grid() { BackgroundColor = DataManager.Options.SurveyButtonBackground, RowSpacing = 0, ColumnSpacing = 0, Padding = 2, Margin = new Thickness(10, 0), AutomationId = "srvys_SurveyQuestion_MultiChoiceAnsBtn" };
                        // An option starts filled when its raw text equals the earlier answer.
                        Label lbl_label = new Label { FontFamily = DataManager.Options.TextFamily, FontSize = DataManager.Options.PrimaryTextSize, Text = s.ConvertUnicode(), TextColor = s_SelectedAnswer != null && s_SelectedAnswer == s ? Color.White : DataManager.Options.SurveyButtonBackground, BackgroundColor = s_SelectedAnswer != null && s_SelectedAnswer == s ? DataManager.Options.SurveyButtonBackground : Color.White, HorizontalOptions = LayoutOptions.FillAndExpand, VerticalOptions = LayoutOptions.FillAndExpand, HorizontalTextAlignment = TextAlignment.Center, VerticalTextAlignment = TextAlignment.Center };
                        BoxView bx_ClickArea = new BoxView { BackgroundColor = Color.Transparent };
                        grid_ActiveOption.Children.Add(lbl_label);
                        grid_ActiveOption.Children.Add(bx_ClickArea);
                        // One tap recognizer is shared by every option's transparent BoxView; the
                        // tap handler finds the tapped option through the BoxView's parent grid.
                        bx_ClickArea.GestureRecognizers.Add(tap_MutliChoice);
                        sl_MCQ.Children.Add(grid_ActiveOption);
                        // Options can be written as "text~other". Type 12 shows the part after '~'
                        // and the other types show the part before it; for "Yes~5", type 2 shows
                        // "Yes" and type 12 shows "5". The highlight is then checked again against
                        // the shown text, because a tap stores the label text, not the raw option.
                        if (s.Contains("~"))
                        {
                            if (sq.QuestionTypeId == 12)
                            {
                                lbl_label.Text = s.Substring(s.IndexOf("~") + 1);
                            }
                            else
                            {
                                lbl_label.Text = s.Substring(0, s.IndexOf("~")).ConvertUnicode();
                            }
                            lbl_label.TextColor = s_SelectedAnswer != null && s_SelectedAnswer == lbl_label.Text ? Color.White : DataManager.Options.SurveyButtonBackground;
                            lbl_label.BackgroundColor = s_SelectedAnswer != null && s_SelectedAnswer == lbl_label.Text ? DataManager.Options.SurveyButtonBackground : Color.White;
                        }
                    }
                    // Subscribes once after the loop, so each tap raises the handler once however
                    // many options share the recognizer.
                    tap_MutliChoice.Tapped += Tap_MutliChoice_Tapped;
                    scrollView_Content.Content = sl_MCQ;
                    if (!ShowHTMLView)
                    {
                        grid_Main.Children.Add(scrollView_Content, 0, 3);
                    }
                    break;
                case 3:
                    //Add multichoice
                    List<string> l_SelectedAnswers = s_SelectedAnswer?.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries).ToList();
                    // Submit starts enabled for a non-mandatory question or when more than one
                    // earlier selection was stored; otherwise it starts disabled.
                    if (l_SelectedAnswers != null
                && l_SelectedAnswers.Count > 1
                || sq.Mandatory != "true")
                    {
                        AllowSubmit();
                    }
                    else
                    {
                        CancelSubmit();
                    }
                    if (l_SelectedAnswers != null)
                    {
                        foreach (var sa in l_SelectedAnswers)
                        {
                            l_MCQ_Answers.Add(sa);
                        }
                    }
                    i_MCQ_NumberOfAnswersSelected = l_MCQ_Answers.Count;
                    // A first option such as "Max:2" sets the cap to 2 and is removed so that it
                    // is not drawn; without it, the cap is the number of options, so any number
                    // can be chosen.
                    if (l_Answers[0].Contains("Max"))
                    {
                        i_MCQ_NumberOfAnswersAllowed = int.Parse(l_Answers[0].Split(new char[] { ':' }, StringSplitOptions.RemoveEmptyEntries).Last());
                        l_Answers.Remove(l_Answers[0]);
                        b_NumberedSelection = true;
                    }
                    else
                    {
                        i_MCQ_NumberOfAnswersAllowed = l_Answers.Count;
                        b_NumberedSelection = false;
                    }
                    foreach (var s in l_Answers)
                    {
                        Grid grid_ActiveOption = new Grid() { BackgroundColor = DataManager.Options.SurveyButtonBackground, RowSpacing = 0, ColumnSpacing = 0, Padding = 2, Margin = new Thickness(10, 0), AutomationId = "srvys_SurveyQuestion_MultiChoiceMultiple" };
                        // Options are shown as they are, without ConvertUnicode, and an option
                        // starts filled when the earlier selection list contains it.
                        Label lbl_label = new Label { FontFamily = DataManager.Options.TextFamily, FontSize = DataManager.Options.PrimaryTextSize, Text = s, TextColor = l_SelectedAnswers != null && l_SelectedAnswers.Contains(s) ? Color.White : DataManager.Options.SurveyButtonBackground, BackgroundColor = l_SelectedAnswers != null && l_SelectedAnswers.Contains(s) ? DataManager.Options.SurveyButtonBackground : Color.White, HorizontalOptions = LayoutOptions.FillAndExpand, VerticalOptions = LayoutOptions.FillAndExpand, HorizontalTextAlignment = TextAlignment.Center, VerticalTextAlignment = TextAlignment.Center };
                        BoxView bx_ClickArea = new BoxView { BackgroundColor = Color.Transparent };
                        grid_ActiveOption.Children.Add(lbl_label);
                        grid_ActiveOption.Children.Add(bx_ClickArea);
                        bx_ClickArea.GestureRecognizers.Add(tap_MutliChoice);
                        sl_MCQ.Children.Add(grid_ActiveOption);
                        if (s.Contains("~"))
                        {
                            lbl_label.Text = s.Substring(0, s.IndexOf("~"));
                            lbl_label.TextColor = l_SelectedAnswers != null && l_SelectedAnswers.Contains(lbl_label.Text) ? Color.White : DataManager.Options.SurveyButtonBackground;
                            lbl_label.BackgroundColor = l_SelectedAnswers != null && l_SelectedAnswers.Contains(lbl_label.Text) ? DataManager.Options.SurveyButtonBackground : Color.White;
                        }
                    }
                    tap_MutliChoice.Tapped += Tap_MutliChoice_Tapped;
                    scrollView_Content.Content = sl_MCQ;
                    if (!ShowHTMLView)
                    {
                        grid_Main.Children.Add(scrollView_Content, 0, 3);
                    }
                    // Makes the shared tap handler toggle options instead of replacing the
                    // selection.
                    b_MultiSelect = true;
                    break;
                case 5:
                    //Add true/false
                    btn_Answer1.Text = l_Answers[0].Split(new char[] { ':' }, StringSplitOptions.RemoveEmptyEntries).Last();
                    if (btn_Answer1.Text.Contains("~"))
                    {
                        btn_Answer1.Text = btn_Answer1.Text.Substring(0, btn_Answer1.Text.IndexOf("~"));
                    }
                    btn_Answer2.Text = l_Answers[1].Split(new char[] { ':' }, StringSplitOptions.RemoveEmptyEntries).Last();
                    if (btn_Answer2.Text.Contains("~"))
                    {
                        btn_Answer2.Text = btn_Answer2.Text.Substring(0, btn_Answer2.Text.IndexOf("~"));
                    }
                    // An earlier answer that matches the first button's text selects it; any other
                    // earlier answer fills the second button. Either way submit becomes an enabled
                    // "Next".
                    if (gsa != null)
                    {
                        if (s_SelectedAnswer == btn_Answer1.Text)
                        {
                            b_TrueYes = true;
                            btn_Answer1.BackgroundColor = DataManager.Options.SurveyButtonBackground;
                            btn_Answer1.TextColor = Color.White;
                        }
                        else
                        {
                            btn_Answer2.BackgroundColor = DataManager.Options.SurveyButtonBackground;
                            btn_Answer2.TextColor = Color.White;
                        }
                        btn_Submit.Text = "Next";
                        btn_Submit.IsEnabled = true;
                    }
                    if (ShowHTMLView)
                    {
                        scrollView_Content.Content = grid_BoolSel;
                    }
                    else
                    {
                        grid_Main.Children.Add(grid_BoolSel, 0, 3);
                    }
                    break;
                case 6:
                    //Add freetype Number Only
                    grid_Main.Children.Add(e_NumberFreeType, 0, 3);
                    if (gsa != null)
                    {
                        e_NumberFreeType.Text = s_SelectedAnswer;
                    }
                    break;
                case 7:
                    //Add datepicker
                    AllowSubmit();
                    if (ShowHTMLView)
                    {
                        scrollView_Content.Content = grid_DropDown;
                    }
                    else
                    {
                        grid_Main.Children.Add(grid_DropDown, 0, 3);
                    }
                    if (gsa != null)
                    {
                        DateTime dt = DateTime.Now;
                        // DateTime.TryParse leaves dt at DateTime.MinValue when the stored text
                        // does not parse, and that value is given to the picker.
                        var d_Date = DateTime.TryParse(s_SelectedAnswer, out dt);
                        dp_datePicker.Date = dt;
                    }
                    break;
                case 8:
                    //Add slider
                    try
                    {
                        // Reads the minimum from the first option and the maximum from the second,
                        // each after its last ':'; a missing or non-numeric part switches to 1 to
                        // 10.
                        i_Slider_Min = int.Parse(l_Answers[0].Split(new char[] { ':' }, StringSplitOptions.RemoveEmptyEntries).Last());
                        i_Slider_Max = int.Parse(l_Answers[1].Split(new char[] { ':' }, StringSplitOptions.RemoveEmptyEntries).Last());
                    }
                    catch
                    {
                        i_Slider_Min = 1;
                        i_Slider_Max = 10;
                    }
                    // The maximum is set before the minimum, because a Slider rejects a Minimum
                    // greater than its current Maximum, which is 1 by default.
                    s_scale.Maximum = i_Slider_Max;
                    // A minimum not below the maximum is reset to 1; for example, min 10 and max 5
                    // give a range of 1 to 5.
                    if (i_Slider_Min >= i_Slider_Max)
                    {
                        i_Slider_Min = 1;
                    }
                    s_scale.Minimum = i_Slider_Min;
                    if (ShowHTMLView)
                    {
                        scrollView_Content.Content = sl_Slider;
                    }
                    else
                    {
                        grid_Main.Children.Add(sl_Slider, 0, 3);
                    }
                    if (gsa != null)
                    {
                        double d_ExistingAnswer = 0;
                        var number = double.TryParse(s_SelectedAnswer, out d_ExistingAnswer);
                        s_scale.Value = d_ExistingAnswer;
                    }
                    break;
                case 9:
                    //Add rating
                    i_Slider_Min = int.Parse(l_Answers[1].Split(new char[] { ':' }, StringSplitOptions.RemoveEmptyEntries).Last());
                    i_Slider_Max = int.Parse(l_Answers[0].Split(new char[] { ':' }, StringSplitOptions.RemoveEmptyEntries).Last());
                    // A maximum of 0 becomes 1, and a minimum not below the maximum becomes 0.
                    s_scale.Maximum = i_Slider_Max != 0 ? i_Slider_Max : 1;
                    if (i_Slider_Min < i_Slider_Max)
                    {
                        s_scale.Minimum = i_Slider_Min;
                    }
                    else
                    {
                        s_scale.Minimum = 0;
                    }
                    if (ShowHTMLView)
                    {
                        scrollView_Content.Content = sl_Slider;
                    }
                    else
                    {
                        grid_Main.Children.Add(sl_Slider, 0, 3);
                    }
                    foreach (var l in l_Answers)
                    {
                        // Every option except the two range entries, compared by text, can give a
                        // description. Only its first character is parsed as the key, so the keys
                        // run from 1 to 9: "3:Good" stores (3, "Good").
                        if (l != l_Answers[0] && l != l_Answers[1])
                        {
                            var key = 0;
                            var number = int.TryParse(l.Substring(0, 1), out key);
                            if (key > 0)
                            {
                                string value = l.Split(new char[] { ':' }, StringSplitOptions.RemoveEmptyEntries).Last();
                                kvp_RatingDescriptions.Add(new KeyValuePair<int, string>(key, value));
                            }
                        }
                    }
                    if (gsa != null)
                    {
                        int i_val = 0;
                        // A stored value that does not parse becomes 0.
                        int.TryParse(s_SelectedAnswer, out i_val);
                        s_scale.Value = i_val;
                    }
                    break;
                case 30:
                    //NPS View
                    StackLayout sl_NPSFirstContent = new StackLayout();
                    if (gsa != null && s_SelectedAnswer != null)
                    {
                        NPSValue = s_SelectedAnswer;
                    }
                    StackLayout sl_NPSFirst = new StackLayout { Orientation = StackOrientation.Horizontal, VerticalOptions = LayoutOptions.Center, Padding = 20, BackgroundColor = Color.White, Spacing = 5, ClassId = "NPS", HorizontalOptions = LayoutOptions.Center };
                    // Icon size is one fifth of the page width minus 30, capped at 60: a width of
                    // 360 gives 66, so 60 is used, and a width of 280 gives 50.
                    var num_SizeOfImage = ((Application.Current.MainPage.Width - 30) / 5);
                    var num_SizeOfImageCapped = num_SizeOfImage < 60 ? num_SizeOfImage : 60;
                    // First row: scores 1 to 5, each a grid with an image in row 0 and its number
                    // in row 1.
                    for (int i = 1; i <= 5; i++)
                    {
                        Grid g_NPSIcon = new Grid { BackgroundColor = Color.White, ClassId = i.ToString(), Padding = 5 };
                        g_NPSIcon.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });
                        g_NPSIcon.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });
                        CachedImageExtended cachedImage = new CachedImageExtended { HorizontalOptions = LayoutOptions.Center, VerticalOptions = LayoutOptions.Center, HeightRequest = num_SizeOfImageCapped, WidthRequest = num_SizeOfImageCapped, AutomationId = "srvys_SurveyQuestion_NPSFirst" };
                        cachedImage.Source = string.Format("https://cdn.example/genericforumicons/Survey_NPS{0}.png", i);
                        g_NPSIcon.Children.Add(cachedImage);
                        Label l_title = new Label { Text = i.ToString(), VerticalTextAlignment = TextAlignment.Center, HorizontalTextAlignment = TextAlignment.Center, FontSize = DataManager.Options.SecondaryTextSize, TextColor = DataManager.Options.DarkText };
                        g_NPSIcon.Children.Add(l_title, 0, 1);
                        sl_NPSFirst.Children.Add(g_NPSIcon);
                        // g_NPSIcon is declared inside the loop, so each command captures its own
                        // icon. A tap clears every other score grid in both rows, fills this one,
                        // stores its number in NPSValue and enables submit as "Next".
                        var tap_NPSFirst = new TapGestureRecognizer { Command = new Command((x) => {
                            foreach (var g_NPS in sl_NPSFirstContent.Children.Where(w => w.ClassId == "NPS"))
                            {
                                foreach (var g_Nps in ((StackLayout)g_NPS).Children.Where(w => w is Grid))
                                {
                                    if (g_Nps != g_NPSIcon)
                                    {
                                        g_Nps.BackgroundColor = Color.White;
                                        ((Label)((Grid)g_Nps).Children.First(f => f is Label)).FontAttributes = FontAttributes.None;
                                    }
                                    else
                                    {
                                        g_Nps.BackgroundColor = DataManager.Options.PageBackground;
                                        Label l_thisLabel = (Label)((Grid)g_Nps).Children.First(f => f is Label);
                                        l_thisLabel.FontAttributes = FontAttributes.Bold;
                                        NPSValue = l_thisLabel.Text;
                                        btn_Submit.Text = "Next";
                                        btn_Submit.IsEnabled = true;
                                    }
                                }
                            }
                       }) };
                        cachedImage.GestureRecognizers.Add(tap_NPSFirst);
                        // The earlier score is highlighted and kept in NPSValue until a new tap
                        // replaces it.
                        if (gsa != null && s_SelectedAnswer != null)
                        {
                            l_title.FontAttributes = s_SelectedAnswer == l_title.Text ? FontAttributes.Bold : FontAttributes.None;
                            g_NPSIcon.BackgroundColor = s_SelectedAnswer == l_title.Text ? DataManager.Options.PageBackground : Color.White;
                        }
                    }
                    sl_NPSFirstContent.Children.Add(sl_NPSFirst);
                    // The ClassId "NPS" marks both row stacks so the tap handlers can find them
                    // among the outer container's children.
                    StackLayout sl_NPSSecond = new StackLayout { Orientation = StackOrientation.Horizontal, VerticalOptions = LayoutOptions.Center, Padding = 20, BackgroundColor = Color.White, Spacing = 5, ClassId = "NPS", HorizontalOptions = LayoutOptions.Center };
                    // Second row: scores 6 to 10, built and wired like the first row.
                    for (int i = 6; i <= 10; i++)
                    {
                        Grid g_NPSIcon = new Grid { BackgroundColor = Color.White, ClassId = i.ToString(), Padding = 5 };
                        g_NPSIcon.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });
                        g_NPSIcon.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });
                        CachedImageExtended cachedImage = new CachedImageExtended { HorizontalOptions = LayoutOptions.Center, VerticalOptions = LayoutOptions.Center, HeightRequest = num_SizeOfImageCapped, WidthRequest = num_SizeOfImageCapped, AutomationId = "srvys_SurveyQuestion_NPSSecond" };
                        cachedImage.Source = string.Format("https://cdn.example/genericforumicons/Survey_NPS{0}.png", i);
                        g_NPSIcon.Children.Add(cachedImage);
                        Label l_title = new Label { Text = i.ToString(), VerticalTextAlignment = TextAlignment.Center, HorizontalTextAlignment = TextAlignment.Center, FontSize = DataManager.Options.SecondaryTextSize, TextColor = DataManager.Options.DarkText };
                        g_NPSIcon.Children.Add(l_title, 0, 1);
                        sl_NPSSecond.Children.Add(g_NPSIcon);
                        // Walks both rows, not just this one, so only one score across all ten
                        // stays highlighted.
                        var tap_NPSSecond = new TapGestureRecognizer { Command = new Command((x) => { 
                            foreach (var g_NPS in sl_NPSFirstContent.Children.Where(w => w.ClassId == "NPS"))
                            {
                                foreach (var g_Nps in ((StackLayout)g_NPS).Children.Where(w => w is Grid))
                                {
                                    if (g_Nps != g_NPSIcon)
                                    {
                                        g_Nps.BackgroundColor = Color.White;
                                        ((Label)((Grid)g_Nps).Children.First(f => f is Label)).FontAttributes = FontAttributes.None;
                                    }
                                    else
                                    {
                                        g_Nps.BackgroundColor = DataManager.Options.PageBackground;
                                        Label l_thisLabel = (Label)((Grid)g_Nps).Children.First(f => f is Label);
                                        l_thisLabel.FontAttributes = FontAttributes.Bold;
                                        NPSValue = l_thisLabel.Text;
                                        btn_Submit.Text = "Next";
                                        btn_Submit.IsEnabled = true;
                                    }
                                }
                            }
                        }) };
                        cachedImage.GestureRecognizers.Add(tap_NPSSecond);
                        if (gsa != null && s_SelectedAnswer != null)
                        {
                            l_title.FontAttributes = s_SelectedAnswer == l_title.Text ? FontAttributes.Bold : FontAttributes.None;
                            g_NPSIcon.BackgroundColor = s_SelectedAnswer == l_title.Text ? DataManager.Options.PageBackground : Color.White;
                        }
                    }
                    sl_NPSFirstContent.Children.Add(sl_NPSSecond);
                    scrollView_Content.Content = sl_NPSFirstContent;
                    grid_Main.Children.Add(scrollView_Content, 0, 3);
                    break;
                // These types use the free-text editor; submit reads their answer through the
                // default branch.
                case 10:
                    grid_Main.Children.Add(e_freetype, 0, 3);
                    break;
                case 13: //Gauge view
                    grid_Main.Children.Add(e_freetype, 0, 3);
                    break;
                case 14: // Thumbs up/down view
                    grid_Main.Children.Add(e_freetype, 0, 3);
                    break;
                case 15: // Heart view
                    grid_Main.Children.Add(e_freetype, 0, 3);
                    break;
                case 16: // Likes question view
                    grid_Main.Children.Add(e_freetype, 0, 3);
                    break;
                case 17: // Occurences view
                    grid_Main.Children.Add(e_freetype, 0, 3);
                    break;
                case 18: // Phrase view
                    grid_Main.Children.Add(e_freetype, 0, 3);
                    break;
                // Type 21 adds no input control to row 3.
                case 21:
                    break;
                default:
                    grid_Main.Children.Add(e_freetype, 0, 3);
                    break;
            };
            // Set only after every row is filled, so the page appears fully built.
            this.Content = grid_Main;
        }
        //Previous button handling, will push the previous survey question instance, if it is the first question, it will pop to previous page that called it.
        private void Btn_Back_Clicked(object sender, EventArgs e)
        {
            // On the first question, by display order or the parent's starting question, the
            // counter goes back by one and the page pops to whatever opened the survey.
            if (sq.DisplayOrder == 1 || sq.Id == ss_parent.i_StartingQuestion)
            {
                ss_parent.i_questionnumber--;
                Navigation.PopAsync();
            }
            else
            {
                // Otherwise looks for the nearest earlier answerable question. For example, with
                // the counter at 5 and question 4 marked skipped, 4 is removed from the skipped
                // list and the loop goes on to 3, which is then opened.
                foreach (var sq in ss_parent.l_AnswerableQuestions.OrderByDescending(o => o.DisplayOrder))
                {
                    if (sq.DisplayOrder < ss_parent.i_questionnumber)
                    {
                        if (ss_parent.l_SkippedQuestionIds.Contains(sq.Id))
                        {
                            ss_parent.l_SkippedQuestionIds.Remove(sq.Id);
                            // Rebuilds the skipped list without duplicate ids after the removal.
                            ss_parent.l_SkippedQuestionIds = ss_parent.l_SkippedQuestionIds.Distinct().ToList();
                        }
                        else
                        {
                            // The counter is set before the new page is built, because its
                            // constructor copies it.
                            ss_parent.i_questionnumber = sq.DisplayOrder.Value;
                            Generic_SurveySection ssl = ss_parent.l_SurveySectionsToDraw.Single(s => s.Id == sq.SectionId);
                            Navigation.PushAsync(new SurveyQuestion(DataManager, ss_parent, sq, surveys, sl_survey, ssl, l_ExistingAnswers));
                            // Removes the other question pages from the menu's navigation stack;
                            // the topmost page is never removed.
                            ClearNavigationQuestions();
                            break;
                        }
                    }
                }
            }
        }
        //Next/Submit button handling, posts answer, handles dependancies and gets next survey question.
        private void Btn_Submit_Clicked(object sender, EventArgs e)
        {
            // The sender decides the mode: the Save and Quit button sends itself, and its text
            // makes b_SaveAndQuit true.
            global::Xamarin.Forms.Button btn = (global::Xamarin.Forms.Button)sender;
            bool b_SaveAndQuit = btn.Text == "Save and Quit" ? true : false;
            if (btn_Submit.Text == "Submit" || btn_Submit.Text == "Next")
            {
                switch (sq.QuestionTypeId)
                {
                    case 1:
                    case 11:
                        // Removes the "Type here..." text so an untouched editor submits an empty
                        // answer.
                        SubmittedAnswer = e_freetype.Text != null ? e_freetype.Text.Replace("Type here...", "") : "";
                        break;
                    case 2:
                    case 4:
                    // Type 12 shows the single-choice options, so it reads the selection here.
                    case 12:
                        SubmittedAnswer = SingleSelectedAnswer != null ? SingleSelectedAnswer : "";
                        break;
                    case 3:
                        foreach (var a in l_MCQ_Answers)
                        {
                            // Joins the selections with a trailing ';': A and B give "A;B;", the
                            // same form that prefill splits back apart.
                            SubmittedAnswer += a + ";";
                        }
                        break;
                    case 5:
                        // Words are chosen by the first button's text: "yes" in any case gives
                        // Yes/No, and any other text gives True/False.
                        if (btn_Answer1.Text.ToLower() == "yes")
                        {
                            SubmittedAnswer = b_TrueYes ? "Yes" : "No";
                        }
                        else
                        {
                            SubmittedAnswer = b_TrueYes ? "True" : "False";
                        }
                        break;
                    case 6:
                        SubmittedAnswer = e_NumberFreeType.Text != null ? e_NumberFreeType.Text.Replace("Type here...", "") : "";
                        break;
                    case 7:
                        var dt = dp_datePicker.Date;
                        // Submitted with the full month name, the day, a comma and the year, which
                        // is a different text from the one the picker shows.
                        SubmittedAnswer = dp_datePicker.Date.ToString("MMMM dd, yyyy");
                        break;
                    case 8:
                        //GetValue from slider and Rating
                        SubmittedAnswer = d_SliderValue.ToString();
                        break;
                    case 9:
                        SubmittedAnswer = d_SliderValue.ToString();
                        break;
                    case 30:
                        SubmittedAnswer = NPSValue;
                        break;
                    default:
                        SubmittedAnswer = e_freetype.Text != null ? e_freetype.Text.Replace("Type here...", "") : "";
                        break;
                }
                // Save and quit with an empty or "0" answer returns to the root page without
                // posting anything.
                if (b_SaveAndQuit && (SubmittedAnswer == "0" || SubmittedAnswer == ""))
                {
                    Navigation.PopToRootAsync();
                    return;
                }
                // A mandatory question with an empty answer also returns to the root without
                // posting.
                if (sq.Mandatory == "true" && SubmittedAnswer == "")
                {
                    Navigation.PopToRootAsync();
                    return;
                }
            }
            // Dependent questions whose trigger value or one of whose alternative values equals
            // the submitted answer become answerable, so both the forward search and Back can
            // reach them.
            var sq_DependancyQuestion = ss_parent.l_SurveyQuestionToDraw.Where(w => w.Dependancy_Id != null && (int)w.Dependancy_Id == sq.Id && (w.Dependancy_Value == SubmittedAnswer || w.AlternativeDependancies.Contains(SubmittedAnswer))).ToList();
            ss_parent.l_AnswerableQuestions.AddRange(sq_DependancyQuestion);
            // Runs while the counter is below the number of questions to draw; otherwise the
            // survey goes straight to completion.
            if (ss_parent.l_SurveyQuestionToDraw.Count > ss_parent.i_questionnumber)
            {
                if (l_SkippedAnswers.Count > 0)
                {
                    int i_Val = 0;
                    // A skip rule matches with the same test as the dependency list above, so its
                    // target was just added to the answerable list and the First call below finds
                    // it.
                    SkippedAnswers l_Question = l_SkippedAnswers.FirstOrDefault(f => f.QuestionId == sq.Id && (f.ChosenAnswer == SubmittedAnswer || f.OtherAnswers.Contains(SubmittedAnswer)));
                    if (l_Question != null)
                    {
                        i_Val = l_Question.SkippedQuestionId;
                        Generic_SurveyQuestion sq_SkipNext = ss_parent.l_AnswerableQuestions.First(f => f.Id == i_Val);
                        Generic_SurveySection ssl = ss_parent.l_SurveySectionsToDraw.Single(s => s.Id == sq_SkipNext.SectionId);
                        // Jumps the counter to the target, and marks the question's other skip
                        // targets as skipped so that Back steps over them.
                        ss_parent.i_questionnumber = (int)sq_SkipNext.DisplayOrder;
                        //Adding each skipped question at a time so that dependant questions will show under answer questions instead of all at end.
                        ss_parent.l_SkippedQuestionIds.AddRange(l_SkippedAnswers.Where(t => t.SkippedQuestionId != i_Val).Select(i => i.SkippedQuestionId));
                        // A section with a description opens its intro page before the question;
                        // save-and-quit returns to the root instead.
                        if (ssl != null && !String.IsNullOrWhiteSpace(ssl.Description) && sq.SectionId != CurrentSectionId)
                        {
                            if (!b_SaveAndQuit)
                            {
                                Navigation.PushAsync(new SurveySectionIntro(DataManager, surveys, sl_survey, ssl, sq_SkipNext, ss_parent, false));
                            }
                            else
                            {
                                Navigation.PopToRootAsync();
                            }
                        }
                        else
                        {
                            if (sender != null)
                            {
                                if (!b_SaveAndQuit)
                                {
                                    // Opens the target question, then clears older pages from the
                                    // navigation stack and removes older question pages.
                                    Navigation.PushAsync(new SurveyQuestion(DataManager, ss_parent, sq_SkipNext, surveys, sl_survey, ssl, l_ExistingAnswers));
                                    ClearNavigationStack();
                                    ClearNavigationQuestions();
                                }
                                else
                                {
                                    Navigation.PopToRootAsync();
                                }
                            }
                        }
                        // The answer is posted after navigation starts; posting is asynchronous
                        // and its result does not affect where the user goes.
                        SubmitAnswer(false);
                        return;
                    }
                }
                // Normal forward move: the answerable question with the smallest display order
                // above the counter.
                foreach (var sq in ss_parent.l_AnswerableQuestions.OrderBy(o => o.DisplayOrder))
                {
                    if (sq.DisplayOrder > ss_parent.i_questionnumber)
                    {
                        Generic_SurveySection ssl = ss_parent.l_SurveySectionsToDraw.Single(s => s.Id == sq.SectionId);
                        ss_parent.i_questionnumber = sq.DisplayOrder.Value;
                        if (ssl != null && !String.IsNullOrWhiteSpace(ssl.Description) && sq.SectionId != CurrentSectionId)
                        {
                            if (!b_SaveAndQuit)
                            {
                                Navigation.PushAsync(new SurveySectionIntro(DataManager, surveys, sl_survey, ssl, sq, ss_parent, false));
                            }
                            else
                            {
                                Navigation.PopToRootAsync();
                            }
                        }
                        else
                        {
                            if (sender != null)
                            {
                                if (!b_SaveAndQuit)
                                {
                                    Navigation.PushAsync(new SurveyQuestion(DataManager, ss_parent, sq, surveys, sl_survey, ssl, l_ExistingAnswers));
                                    ClearNavigationQuestions();
                                }
                                else
                                {
                                    Navigation.PopToRootAsync();
                                }
                            }
                        }
                        // Posts with Completed false, so the assignment stays open.
                        SubmitAnswer(false);
                        return;
                    }
                }
                // No later answerable question: the counter moves past the end and
                // SubmitAnswer(true) also submits the assignment.
                ss_parent.i_questionnumber++;
                SubmitAnswer(true);
                if (sender != null)
                {
                    // Navigation runs on the main thread; save-and-quit first shows a completion
                    // notice, then the completion page replaces the survey pages.
                    Device.BeginInvokeOnMainThread(async () =>
                    {
                        if (b_SaveAndQuit)
                        {
                            await DisplayAlert("Complete", "You have completed this survey", "OK");
                        }
                        await Navigation.PushAsync(new SurveyComplete(DataManager, sl_survey.SurveyId));
                        ClearNavigationStack();
                    });
                }
            }
            else
            {
                // Same completion path when the button text is neither Submit nor Next; no answer
                // is read from the controls here.
                ss_parent.i_questionnumber++;
                SubmitAnswer(true);
                Device.BeginInvokeOnMainThread(async () => {
                    if (b_SaveAndQuit)
                    {
                        await DisplayAlert("Complete", "You have completed this survey", "OK");
                    }
                    await Navigation.PushAsync(new SurveyComplete(DataManager, sl_survey.SurveyId));
                    ClearNavigationStack();
                });
            }
        }
        //Posts the answer and records it locally; when the survey is completed the assignment is submitted too.
        private async void SubmitAnswer(bool Completed)
        {
            // Guest submissions use the fixed id held in i_GuestUser when no user is signed in.
            var i_UserId = DataManager.MultiUser != null ? DataManager.MultiUser.MultiUserId : i_GuestUser;
            Generic_SurveyAnswer gsaAnswerInput = new Generic_SurveyAnswer { SurveyAssignId = sl_survey.SurveyAssignId, SurveyQuestionId = sq.Id, Answer = SubmittedAnswer, Active = true, AmendId = i_UserId};
            var t1 = await DataManager.api.CallApiAsync<IdObj>("/v1/survey/answers/submit", RequestMethod.POST, gsaAnswerInput);
            bool b = t1.Item1;
            IdObj o = t1.Item2;
            // The answer counts as saved only when the call succeeds and returns a positive id;
            // otherwise nothing local changes.
            if (b && o.Id > 0)
            {
                // Adds the first answer for this question and assignment to the local list, or
                // updates the last one so that a later prefill shows the new answer.
                if (l_ExistingAnswers == null || l_ExistingAnswers.Count(c => c.SurveyQuestionId == sq.Id && c.SurveyAssignId == sl_survey.SurveyAssignId) == 0)
                {
                    if (l_ExistingAnswers == null)
                    {
                        // A list created here is new and is not shared with any page that was
                        // given the null reference.
                        l_ExistingAnswers = new List<Generic_SurveyAnswer>();
                    }
                    l_ExistingAnswers.Add(new Generic_SurveyAnswer { SurveyAssignId = sl_survey.SurveyAssignId, SurveyQuestionId = sq.Id, CreateId = i_UserId, CreateDate = DateTime.Now, Answer = SubmittedAnswer, AmendId = i_UserId, AmendDate = DateTime.Now, Id = o.Id });
                }
                else
                {
                    Generic_SurveyAnswer lgsa = l_ExistingAnswers.LastOrDefault(l => l.SurveyQuestionId == sq.Id && l.SurveyAssignId == sl_survey.SurveyAssignId);
                    if (lgsa != null)
                    {
                        lgsa.Answer = SubmittedAnswer;
                    }
                }
                if (Completed)
                {
                    // The assignment is marked submitted only after the final answer is accepted.
                    // The call is awaited, so the UI thread is not blocked while it runs.
                    var t2 = await Task.Run(async () =>
                    {
                        return await DataManager.api.CallApiAsync<bool>(string.Format("/v1/survey/SubmitAssign?AssignId={0}", sl_survey.SurveyAssignId), RequestMethod.PUT, null);
                    });
                }
                // Also records the answer on the shared parent.
                ss_parent.l_SurveyAnswers.Add(new Generic_SurveyAnswer { SurveyAssignId = sl_survey.SurveyAssignId, SurveyQuestionId = sq.Id, Answer = SubmittedAnswer, Id = o.Id });
            }
        }
        private void ClearNavigationQuestions()
        {
            try
            {
                if (Bravatec.Xamarin.Forms.Menu.Menu.Instance != null)
                {
                    // Walks the menu's stack from the top, skipping the topmost page, and removes
                    // every other SurveyQuestion page; any error goes to the shared fault handler
                    // instead of escaping.
                    foreach (Page p in Bravatec.Xamarin.Forms.Menu.Menu.Instance.Navigation.NavigationStack.Reverse().Skip(1))
                    {
                        if (p is SurveyQuestion)
                            Bravatec.Xamarin.Forms.Menu.Menu.Instance.Navigation.RemovePage(p);
                    }
                }
            }
            catch (Exception ex)
            {
                DataManager.GenericFaultHandling(ex);
            }
        }
        private void ClearNavigationStack()
        {
            try
            {
                if (Bravatec.Xamarin.Forms.Menu.Menu.Instance != null)
                {
                    // Chooses the page at index 2, or the last page when the stack is shorter: a
                    // stack of 5 removes index 2, and a stack of 2 removes index 1.
                    Page p = Bravatec.Xamarin.Forms.Menu.Menu.Instance.Navigation.NavigationStack[Bravatec.Xamarin.Forms.Menu.Menu.Instance.Navigation.NavigationStack.Count - 1 < 2 ? Bravatec.Xamarin.Forms.Menu.Menu.Instance.Navigation.NavigationStack.Count - 1 : 2];
                    // The menu page itself is never removed.
                    if (p == null || p is Bravatec.Xamarin.Forms.Menu.Menu)
                        return;
                    Bravatec.Xamarin.Forms.Menu.Menu.Instance.Navigation.RemovePage(p);
                    p = null;
                    GC.Collect();
                }
            }
            catch (Exception ex)
            {
                DataManager.GenericFaultHandling(ex);
            }
        }
        private void AllowSubmit()
        {
            // The last question by display order says "Submit" and every other says "Next": with
            // 10 questions, display order 10 gets "Submit".
            if (ss_parent.l_SurveyQuestionToDraw.Count == sq.DisplayOrder)
            {
                btn_Submit.Text = "Submit";
            }
            else
            {
                btn_Submit.Text = "Next";
            }
            btn_Submit.IsEnabled = true;
        }
        private void CancelSubmit()
        {
            // Disabled, but labelled "Next" so that OnBackButtonPressed still lets the system back
            // button leave.
            btn_Submit.Text = "Next";
            btn_Submit.IsEnabled = false;
        }
        private void ResetMCQ() {
            // Each option is a grid whose first Label child is cleared to the unselected colours.
            foreach (var view in sl_MCQ.Children)
            {
                var l = (Label)((Grid)view).Children.FirstOrDefault(f => f is Label);
                if (l != null)
                {
                    l.BackgroundColor = Color.White;
                    l.TextColor = DataManager.Options.SurveyButtonBackground;
                }
            }
        }
        /// <summary>
        /// Button version of the option toggle. With a "Max" cap it enables submit only when the
        /// count equals the cap exactly, where the tap handler accepts any count from 1 to the cap.
        /// </summary>
        private void btn_MultiAnswerClicked(object sender, EventArgs e)
        {
            global::Xamarin.Forms.Button d = sender as global::Xamarin.Forms.Button;
            d.FontSize = DataManager.Options.PrimaryTextSize;
            if (!b_MultiSelect)
            {
                ResetMCQ();
                d.BackgroundColor = DataManager.Options.SurveyButtonBackground;
                d.TextColor = Color.White;
                AllowSubmit();
                SingleSelectedAnswer = d.Text.ToString();
            }
            else
            {
                // A filled background means selected, so this press clears it.
                if (d.BackgroundColor != Color.White)
                {
                    d.BackgroundColor = Color.White;
                    d.TextColor = DataManager.Options.SurveyButtonBackground;
                    i_MCQ_NumberOfAnswersSelected -= 1;
                    l_MCQ_Answers.Remove(d.Text.ToString());
                }
                else
                {
                    // A new selection is accepted only while below the cap; at the cap the press
                    // is ignored.
                    if (i_MCQ_NumberOfAnswersAllowed > i_MCQ_NumberOfAnswersSelected)
                    {
                        d.BackgroundColor = DataManager.Options.SurveyButtonBackground;
                        d.TextColor = Color.White;
                        i_MCQ_NumberOfAnswersSelected += 1;
                        l_MCQ_Answers.Add(d.Text.ToString());
                    }
                }
                if (b_NumberedSelection)
                {
                    if (i_MCQ_NumberOfAnswersSelected == i_MCQ_NumberOfAnswersAllowed)
                    {
                        AllowSubmit();
                    }
                    else
                    {
                        CancelSubmit();
                    }
                }
                else
                {
                    if (i_MCQ_NumberOfAnswersSelected > 0)
                    {
                        AllowSubmit();
                    }
                    else
                    {
                        CancelSubmit();
                    }
                }
            }
        }
        private void Tap_MutliChoice_Tapped(object sender, EventArgs e)
        {
            BoxView box = (BoxView)sender;
            // The tapped BoxView shares its grid with the option label, and all selection state is
            // read from and written to that label.
            Label d = (Label)((Grid)box.Parent).Children.First(f => f is Label);
            d.FontSize = DataManager.Options.PrimaryTextSize;
            if (!b_MultiSelect)
            {
                // Single choice: clears all options, fills this one and stores its shown text as
                // the answer.
                ResetMCQ();
                d.BackgroundColor = DataManager.Options.SurveyButtonBackground;
                d.TextColor = Color.White;
                AllowSubmit();
                SingleSelectedAnswer = d.Text.ToString();
            }
            else
            {
                // Multi choice uses the label's colour as its selected flag: a filled label is
                // cleared and its text removed from l_MCQ_Answers.
                if (d.BackgroundColor != Color.White)
                {
                    d.BackgroundColor = Color.White;
                    d.TextColor = DataManager.Options.SurveyButtonBackground;
                    i_MCQ_NumberOfAnswersSelected -= 1;
                    l_MCQ_Answers.Remove(d.Text.ToString());
                }
                else
                {
                    // Example with cap 2: selecting A gives 1, selecting B gives 2, and C is then
                    // ignored until one of them is cleared.
                    if (i_MCQ_NumberOfAnswersAllowed > i_MCQ_NumberOfAnswersSelected)
                    {
                        d.BackgroundColor = DataManager.Options.SurveyButtonBackground;
                        d.TextColor = Color.White;
                        i_MCQ_NumberOfAnswersSelected += 1;
                        l_MCQ_Answers.Add(d.Text.ToString());
                    }
                }
                if (b_NumberedSelection)
                {
                    // With a cap, any count from 1 to the cap enables submit; without one, any
                    // count above 0 does.
                    if (i_MCQ_NumberOfAnswersSelected > 0 && i_MCQ_NumberOfAnswersSelected <= i_MCQ_NumberOfAnswersAllowed)
                    {
                        AllowSubmit();
                    }
                    else
                    {
                        CancelSubmit();
                    }
                }
                else
                {
                    if (i_MCQ_NumberOfAnswersSelected > 0)
                    {
                        AllowSubmit();
                    }
                    else
                    {
                        CancelSubmit();
                    }
                }
            }
        }
        protected override bool OnBackButtonPressed()
        {
            // While the button reads "Submit" the system back button is blocked with a notice;
            // with "Next", even when it is disabled, back navigation goes ahead.
            if (btn_Submit.Text != "Next")
            {
                DisplayAlert("Notice", "Please save and quit to return to the main menu", "Close");
                return true;
            }
            else
            {
                return false;
            }
        }
        private void TrueYes_Clicked(object sender, EventArgs e)
        {
            AllowSubmit();
            // Selects the first button only when it is not already filled, so pressing it again
            // changes nothing, and clears the second button if it was filled.
            if (btn_Answer1.BackgroundColor == Color.White)
            {
                b_TrueYes = true;
                btn_Answer1.BackgroundColor = DataManager.Options.SurveyButtonBackground;
                btn_Answer1.TextColor = Color.White;
                if (btn_Answer2.BackgroundColor == DataManager.Options.SurveyButtonBackground)
                {
                    btn_Answer2.BackgroundColor = Color.White;
                    btn_Answer2.TextColor = DataManager.Options.SurveyButtonBackground;
                }
            }
        }
        private void FalseNo_Clicked(object sender, EventArgs e)
        {
            AllowSubmit();
            // Mirror of TrueYes_Clicked: fills the second button, sets b_TrueYes false and clears
            // the first.
            if(btn_Answer2.BackgroundColor == Color.White)
            {
                b_TrueYes = false;
                btn_Answer2.BackgroundColor = DataManager.Options.SurveyButtonBackground;
                btn_Answer2.TextColor = Color.White;
                if (btn_Answer1.BackgroundColor == DataManager.Options.SurveyButtonBackground)
                {
                    btn_Answer1.BackgroundColor = Color.White;
                    btn_Answer1.TextColor = DataManager.Options.SurveyButtonBackground;
                }
            }
        }
        private void ResetRating()
        {
            // Puts all five rating buttons back in the outlined white state before one is filled.
            btn_Rating1.BackgroundColor = Color.White;
            btn_Rating1.TextColor = DataManager.Options.SurveyButtonBackground;
            btn_Rating2.BackgroundColor = Color.White;
            btn_Rating2.TextColor = DataManager.Options.SurveyButtonBackground;
            btn_Rating3.BackgroundColor = Color.White;
            btn_Rating3.TextColor = DataManager.Options.SurveyButtonBackground;
            btn_Rating4.BackgroundColor = Color.White;
            btn_Rating4.TextColor = DataManager.Options.SurveyButtonBackground;
            btn_Rating5.BackgroundColor = Color.White;
            btn_Rating5.TextColor = DataManager.Options.SurveyButtonBackground;
        }
        private void Rating_Clicked(object sender, EventArgs e)
        {
            // Enables submit, clears all ratings and fills only the tapped button; no rating value
            // is stored for submit.
            AllowSubmit();
            ResetRating();
            global::Xamarin.Forms.Button senderButton = sender as global::Xamarin.Forms.Button;
            senderButton.BackgroundColor = DataManager.Options.SurveyButtonBackground;
            senderButton.TextColor = Color.White;
        }
    }
}
