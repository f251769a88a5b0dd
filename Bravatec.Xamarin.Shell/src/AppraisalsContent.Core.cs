/*
 * Builds and drives the appraisal form page. DrawIntro lays out the fixed frame and buttons,
 * GetAppraisalData fills the section, question, answer, objective and document lists, and
 * DrawAppraisalQuestions redraws one section through DrawQuestion, which picks the controls by
 * question type. Edits change answer and objective objects in memory and queue them with
 * AddToUpdateAppraisalAnswersList or AddToUpdateAppraisalObjectivesList. SaveNextAnswer drains
 * both queues in order, and only when it succeeds is CallUpdateAppraisalStatus called. FindAnswer
 * prefers a queued answer over a loaded one, so drawing and averages see unsaved edits.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using Bravatec.Xamarin.Forms;
using Bravatec.Xamarin.Forms.Menu;
using Bravatec.Xamarin.Shell.Classes;
using Bravatec.Xamarin.Shell.Controllers;
using Newtonsoft.Json;
using Xamarin.Forms;
using AppraisalAnswers = Bravatec.Core.Models.Sql.Tables.AppraisalAnswers;
using AppraisalQuestions = Bravatec.Core.Models.Sql.Tables.AppraisalQuestions;
using AppraisalSections = Bravatec.Core.Models.Sql.Tables.AppraisalSections;

namespace Bravatec.Xamarin.Shell
{
    /// <summary>
    /// The appraisal form's core: it draws the intro, loads the appraisal (sections, questions,
    /// answers, objectives, documents), draws one section's questions at a time and saves the
    /// queued answers and objectives before the status moves on. The handlers in the other
    /// pieces read the question they act on from the fields below, which the drawing code sets
    /// just before it calls them.
    /// </summary>
    public partial class AppraisalsContent : MenuContainerPage
    {
        AppraisalQuestions aq;
        /// <summary>
        /// Scratch answers for the per-event handlers; DrawAppraisalQuestions keeps each question's
        /// own answers in QuestionAnswers instead.
        /// </summary>
        AppraisalAnswers aa_Employee, aa_Manager;
        AppraisalSections as_Star;
        AppraisalObjectives ao;
        /// <summary>
        /// Id of the section on screen, set together with i_SectionClicked whenever a section is
        /// drawn.
        /// </summary>
        int i_Section;
        string[] sa_Parameters;
        Switch sw;
        Picker p_ObjStatus, p_CompletionType;
        Image img_Emp;
        DatePicker dp_Employee, dp_Manager;
        /// <summary>
        /// Embedded resource names of the empty and full star; a star at or below the answered
        /// count shows starPic2.
        /// </summary>
        string starPic1 = "Bravatec.Xamarin.Shell.Images.StarEmpty.png", starPic2 = "Bravatec.Xamarin.Shell.Images.StarFull.png";
        Label lbl_Documents;
        /// <summary>
        /// Keys are the question id plus "_Emp" or "_Man", e.g. "42_Man". The map is cleared on
        /// each section draw, so SetAverage only reaches labels of the section shown.
        /// </summary>
        Dictionary<string, Label> d_AverageLabels = new Dictionary<string, Label>();

        // The state the per-question handlers of AppraisalsContent.QuestionHandlers reach through: the page, the
        // question, its answers, then the comment prefixes or the answers alone.
        private sealed class PageRef { public AppraisalsContent page; }
        /// <summary>
        /// All questions of one section draw share a single PageRef; each question gets its own
        /// QuestionRef and QuestionAnswers.
        /// </summary>
        private sealed class QuestionRef { public PageRef pageRef; public AppraisalQuestions aq; }
        /// <summary>
        /// Holds the answers found when the section was drawn; the employee comment editor fills
        /// aa_Employee with a new answer the first time it is typed into if none existed.
        /// </summary>
        private sealed class QuestionAnswers { public QuestionRef questionRef; public AppraisalAnswers aa_Employee, aa_Manager, aa_LineManager; }
        private sealed class CommentPrefixes { public QuestionAnswers answers; public string s_ExistingManComments, s_ExistingComments; }
        private sealed class RatingAnswers { public QuestionAnswers answers; }
        private sealed partial class ManagerCommentHandler { public EditorAutoHeight ed; public CommentPrefixes comments; }

        /// <summary>
        /// Draws the title, the people, the introduction and sign-off process, the section tabs,
        /// and below them the scrolling questions, the documents and the Save and Submit buttons.
        /// </summary>
        private void DrawIntro(Grid g_Main)
        {
            // The spinner sits in grid row 1 over the questions until GetAppraisalData finishes,
            // and SaveNextAnswer shows it again while saving.
            ai_Loading = new ActivityIndicator { Color = DataManager.Options.Primary, IsVisible = true, IsRunning = true, HorizontalOptions = LayoutOptions.Center, VerticalOptions = LayoutOptions.Center };
            lbl_IntroTitle = TextLabel(aav_Assign.Title, true);
            StackLayout sl_Intro = new StackLayout { Padding = new Thickness(10, 10, 10, 0), Spacing = 4, Children = { lbl_IntroTitle, TextLabel(s_EmployeeLabel + aav_Assign.Employee), TextLabel(s_ManagerLabel + aav_Assign.Manager) } };
            // The line manager row appears only when the assignment has a line manager id, the
            // same test DrawQuestion uses before offering line manager comments.
            if (aav_Assign.LineManagerMultiUserId.HasValue)
                sl_Intro.Children.Add(TextLabel(s_LineManagerLabel + aav_Assign.LineManager));
            if (!string.IsNullOrWhiteSpace(aav_Assign.Introduction))
                sl_Intro.Children.Add(TextLabel(aav_Assign.Introduction));
            if (!string.IsNullOrWhiteSpace(gl_SignOffProcess.Link_Description))
                sl_Intro.Children.Add(TextLabel("Sign off process: " + gl_SignOffProcess.Link_Description));
            // The section tab buttons are added later by GetAppraisalData; the horizontal scroller
            // keeps a long row of tabs reachable.
            sl_AppraisalSections = new StackLayout { Orientation = StackOrientation.Horizontal, Spacing = 5 };
            sv_AppraialsScroller = new ScrollView { Orientation = ScrollOrientation.Horizontal, Content = sl_AppraisalSections };
            sl_Intro.Children.Add(sv_AppraialsScroller);
            // The intro takes row 0 and the question scroller row 1, which the spinner shares, so
            // the spinner is drawn on top of the questions.
            gr_Intro.Children.Add(sl_Intro);
            g_Main.Children.Add(gr_Intro, 0, 0);

            sl_AppraisalQuestions = new StackLayout { Spacing = 10 };
            // Starts at zero; UpdateDocumentsList rewrites the count once the documents have
            // loaded.
            lbl_Documents = TextLabel("Documents (0)", true);
            // sl holds the documents label first, then one row per document added by AddGridToSL.
            sl = new StackLayout { Spacing = 0, Children = { lbl_Documents } };
            // Edit rights of any of the three roles show the upload and Save buttons.
            bool b_Edit = b_EmployeeEdit || b_ManagerEdit || b_LineManagerEdit;
            btn_SenderUploading = NewButton("Add Document");
            btn_SenderUploading.IsVisible = b_Edit;
            // isUploading ignores a second click while UploadFileApi, which sets the flag, is
            // running.
            btn_SenderUploading.Clicked += (s, e) => { if (!isUploading) UploadButton(); };
            btn_Save = NewButton("Save");
            // Save starts disabled; SaveNextAnswer disables it again after a successful save.
            btn_Save.IsEnabled = false;
            // Save passes false, so SaveNextAnswer shows its Saved alert, and only when everything
            // queued was saved does it repost the assignment with its current status and keep the
            // page open.
            btn_Save.Clicked += async (s, e) => { if (await SaveNextAnswer(false)) CallUpdateAppraisalStatus(aav_Assign.AppraisalStatus, false); };
            btn_Submit = NewButton("Submit");
            btn_Submit.Clicked += Submit_Clicked;
            btn_Save.IsVisible = b_Edit;
            sv_AppQuestionsScroller = new AppraisalScroller { Content = new StackLayoutExtended { Padding = 10, Spacing = 10, Children = { sl_AppraisalQuestions, sl, btn_SenderUploading, btn_Save, btn_Submit } } };
            g_Main.Children.Add(sv_AppQuestionsScroller, 0, 1);
            g_Main.Children.Add(ai_Loading, 0, 1);

            // One tap recogniser serves every document row: the tapped view's ClassId, the
            // document id, picks the document, and an id not in l_AssignDocuments does nothing.
            tap_PastDocuments.Tapped += (s, e) =>
            {
                Documents d = l_AssignDocuments.Find(f => f.DocumentId.ToString() == ((View)s).ClassId);
                if (d != null)
                    Navigation.PushAsync(new ViewDocument(DataManager, d));
            };
            // Runs once btn_Submit exists; before that SubmitButtonText returns at once.
            SubmitButtonText();
        }

        /// <summary>
        /// Loads the sections, questions, answers and objectives of the assignment and its
        /// documents, draws the section tabs and shows the first section.
        /// </summary>
        private async void GetAppraisalData()
        {
            // A failed call or empty body hides the spinner, shows the fault and returns before
            // any list is replaced.
            var res = await DataManager.api.CallApiAsync<AppraisalData>($"/v1/appraisals/AppraisalData?AppraisalId={aav_Assign.AppraisalId}&AppraisalAssignId={aav_Assign.AppraisalAssignId}");
            if (!res.Result || res.Response == null)
            {
                ai_Loading.IsVisible = ai_Loading.IsRunning = false;
                DataManager.APIFaultMessage("Appraisals/AppraisalData");
                return;
            }
            // Null lists become empty so later queries never meet null; sorting by SectionOrder
            // makes the first tab and the first section drawn the lowest order.
            l_AppraisalSections = (res.Response.l_Sections ?? new List<AppraisalSections>()).OrderBy(f => f.SectionOrder).ToList();
            l_AppraisalQuestions = res.Response.l_Questions ?? new List<AppraisalQuestions>();
            // l_AllAnswers and l_AppraisalAnswers are set to the same list object, so an answer
            // SaveNextAnswer adds to one is in the other.
            l_AllAnswers = l_AppraisalAnswers = res.Response.l_Answers ?? new List<AppraisalAnswers>();
            l_AppraisalObjectives = res.Response.l_Objectives ?? new List<AppraisalObjectives>();

            // Only a null response is handled here: it becomes an empty list, so the form still
            // draws without documents.
            var docs = await DataManager.api.CallApiAsync<List<Documents>>($"/v1/misc/Documents?MultiUserId=-1&Container=Appraisal&ItemId={aav_Assign.AppraisalAssignId}");
            l_AssignDocuments = docs.Response ?? new List<Documents>();
            foreach (Documents d in l_AssignDocuments)
                AddGridToSL(sl, d);
            UpdateDocumentsList(l_AssignDocuments);

            // Each tab's ClassId holds its section id, which DrawAppraisalQuestions compares to
            // colour the current tab; the click handler captures the loop's own section.
            foreach (AppraisalSections s in l_AppraisalSections)
            {
                Button b = NewButton(s.Title);
                b.ClassId = s.AppraisalSectionId.ToString();
                b.Clicked += (x, e) => DrawAppraisalQuestions(s.AppraisalSectionId);
                sl_AppraisalSections.Children.Add(b);
            }
            // An appraisal with no sections draws no questions, only the intro, documents and
            // buttons.
            if (l_AppraisalSections.Count > 0)
                DrawAppraisalQuestions(l_AppraisalSections[0].AppraisalSectionId);
            ai_Loading.IsVisible = ai_Loading.IsRunning = false;
        }

        /// <summary>
        /// Shows the questions of one section, each in a Grid and StackLayout whose ClassId is the
        /// question id (the pieces find them that way).
        /// </summary>
        internal void DrawAppraisalQuestions(int SectionId)
        {
            i_Section = i_SectionClicked = SectionId;
            as_Star = l_AppraisalSections.FirstOrDefault(f => f.AppraisalSectionId == SectionId);
            // The tab whose ClassId matches the section gets the normal button colour and every
            // other tab the alternative one, marking the current section.
            foreach (Button b in sl_AppraisalSections.Children)
                b.BackgroundColor = b.ClassId == SectionId.ToString() ? DataManager.Options.ButtonBackground : DataManager.Options.ButtonAlternativeBackground;
            // Clearing the average labels with the questions stops SetAverage from writing to
            // labels of a section that is no longer shown.
            sl_AppraisalQuestions.Children.Clear();
            d_AverageLabels.Clear();
            if (!string.IsNullOrWhiteSpace(as_Star?.Introduction))
                sl_AppraisalQuestions.Children.Add(TextLabel(as_Star.Introduction));

            PageRef pageRef = new PageRef { page = this };
            foreach (AppraisalQuestions q in l_AppraisalQuestions.Where(f => f.AppraisalSectionId == SectionId).OrderBy(f => f.QuestionOrder))
            {
                // Answers are looked up without creating, so an unanswered side stays null here;
                // manager answers are keyed by ManagerAnswerMuid.
                QuestionAnswers answers = new QuestionAnswers
                {
                    questionRef = new QuestionRef { pageRef = pageRef, aq = q },
                    aa_Employee = FindAnswer(q, aav_Assign.EmployeeMultiUserId, false),
                    aa_Manager = FindAnswer(q, aav_Assign.ManagerAnswerMuid, false),
                    aa_LineManager = aav_Assign.LineManagerMultiUserId.HasValue ? FindAnswer(q, aav_Assign.LineManagerMultiUserId.Value, false) : null
                };
                StackLayout sl_Question = new StackLayout { ClassId = q.AppraisalQuestionId.ToString(), Spacing = 5 };
                sl_AppraisalQuestions.Children.Add(new Grid { ClassId = q.AppraisalQuestionId.ToString(), Padding = 10, BackgroundColor = Color.White, Children = { sl_Question } });
                // Mandatory questions get a trailing asterisk, e.g. "Goals *"; IsMandatory accepts
                // yes, true or 1 in any case.
                sl_Question.Children.Add(TextLabel(q.Title + (IsMandatory(q) ? " *" : ""), true));
                if (!string.IsNullOrWhiteSpace(q.Description))
                    sl_Question.Children.Add(TextLabel(q.Description));
                DrawQuestion(sl_Question, q, answers);
            }
            // Returns to the top of the questions without animation; the scroll task is not
            // awaited.
            sv_AppQuestionsScroller.ScrollToAsync(0, 0, false);
        }

        /// <summary>
        /// Draws the answer controls of one question for each side it targets, then the comments.
        /// </summary>
        private void DrawQuestion(StackLayout s, AppraisalQuestions q, QuestionAnswers answers)
        {
            // Both spellings of line manager are turned into "Line" first so that "Manager" below
            // matches only the manager, e.g. "Employee, Line Manager" becomes "Employee, Line",
            // giving b_Emp true and b_Man false.
            string t = q.QuestionType ?? "", s_Target = (q.Target ?? "").Replace("Line Manager", "Line").Replace("LineManager", "Line");
            bool b_Emp = s_Target.Contains("Employee"), b_Man = s_Target.Contains("Manager");
            // l_Sides lists false for the employee then true for the manager, so the loops below
            // draw the employee first.
            List<bool> l_Sides = new List<bool>();
            if (b_Emp) l_Sides.Add(false);
            if (b_Man) l_Sides.Add(true);

            // The type tests run in this order because names overlap: "SliderRatingAverage"
            // contains both "RatingAverage" and "SliderRating", so it is kept out of the
            // average-label branch and caught by the sum and average list before the slider
            // branch.
            if (t == "9 Box Grid")
            {
                DrawNineBox(s, q, answers);
                return;
            }
            if (t.Contains("Objective"))
            {
                DrawObjectives(s, q);
                return;
            }
            // Each targeted side shows its stored value in a label registered in d_AverageLabels,
            // so SetAverage can refresh it when the rated answers change.
            if (t.Contains("RatingAverage") && t != "SliderRatingAverage")
            {
                foreach (bool man in l_Sides)
                {
                    Label l = TextLabel((man ? answers.aa_Manager : answers.aa_Employee)?.AnswerValue ?? "");
                    d_AverageLabels[q.AppraisalQuestionId + (man ? "_Man" : "_Emp")] = l;
                    s.Children.Add(new StackLayout { Orientation = StackOrientation.Horizontal, Children = { Header(man), l } });
                }
                return;
            }
            // d_ValSlider and d_ManValSlider are page fields that GenericSumandAverageGrid reads;
            // an unparsable or missing answer leaves 0. Grids whose ClassId starts with "Man" show
            // only when the manager is targeted, the rest only for the employee.
            if (new[] { "SliderRatingAverage", "GenericAverage", "GenericAverageNoComments", "GenericSum", "GenericSumNoComments" }.Contains(t))
            {
                double.TryParse(answers.aa_Employee?.AnswerValue, out d_ValSlider);
                double.TryParse(answers.aa_Manager?.AnswerValue, out d_ManValSlider);
                foreach (Grid g in GenericSumandAverageGrid(q).Where(f => f.ClassId.StartsWith("Man") ? b_Man : b_Emp))
                    s.Children.Add(g);
            }
            else if (t.StartsWith("StarRating"))
            {
                foreach (bool man in l_Sides)
                    DrawStars(s, q, answers, man);
            }
            else if (t.StartsWith("NumberRating") && (q.AppraisalQuestionRatings?.Count ?? 0) > 0)
            {
                // Reached only when the question has at least one rating row; a NumberRating
                // question without any falls through to comments alone.
                DrawNumberRating(s, q, answers);
            }
            else if (t.StartsWith("SliderRating"))
            {
                // Parameters are "min-max", e.g. "1-10" gives 1 to 10; a bad max, or one not above
                // min, becomes min + 10, so empty parameters give 0 to 10.
                string[] sa_Range = (q.QuestionParameters ?? "").Split('-');
                double.TryParse(sa_Range[0], out double d_Min);
                if (!double.TryParse(sa_Range.Last(), out double d_Max) || d_Max <= d_Min) d_Max = d_Min + 10;
                foreach (bool man in l_Sides)
                {
                    double.TryParse((man ? answers.aa_Manager : answers.aa_Employee)?.AnswerValue, out double d_Value);
                    // The stored value is clamped into the range, e.g. 15 with range 1-10 shows
                    // "10 / 10".
                    d_Value = Math.Min(Math.Max(d_Value, d_Min), d_Max);
                    Label lbl_Value = TextLabel(d_Value + " / " + d_Max);
                    // Each slider is enabled only by its own side's edit right; the handler
                    // objects keep the value label so it follows the slider.
                    Slider sld = new Slider(d_Min, d_Max, d_Value) { IsEnabled = man ? b_ManagerEdit : b_EmployeeEdit };
                    RatingAnswers ratings = new RatingAnswers { answers = answers };
                    if (man) sld.ValueChanged += new ManagerSliderHandler { ratings = ratings, lbl_ManSliderValue = lbl_Value }.OnSliderChanged;
                    else sld.ValueChanged += new EmployeeSliderHandler { ratings = ratings, lbl_EmpSliderValue = lbl_Value }.OnSliderChanged;
                    s.Children.Add(new StackLayout { Children = { Header(man), sld, lbl_Value } });
                }
            }
            else if (t == "Date")
            {
                foreach (bool man in l_Sides)
                {
                    // Dates are stored and read as dd/MM/yyyy in the invariant culture; an answer
                    // that does not parse leaves the picker on its default date.
                    DatePicker dp = new DatePicker { Format = "dd/MM/yyyy", IsEnabled = man ? b_ManagerEdit : b_EmployeeEdit };
                    if (DateTime.TryParseExact((man ? answers.aa_Manager : answers.aa_Employee)?.AnswerValue, "dd/MM/yyyy", CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTime dt))
                        dp.Date = dt;
                    // The shared date handlers read aq and the picker field; both scratch answers
                    // are cleared so none from an earlier event is left in them.
                    dp.DateSelected += (x, e) =>
                    {
                        aq = q;
                        aa_Employee = aa_Manager = null;
                        if (man) { dp_Manager = dp; Dp_Manager_DateSelected(x, e); }
                        else { dp_Employee = dp; Dp_Employee_DateSelected(x, e); }
                    };
                    s.Children.Add(new StackLayout { Children = { Header(man), dp } });
                }
            }
            else if (t.Contains("SignOff"))
            {
                // Parameters are two texts split on ';'; with fewer than two the title is used for
                // both, and the first is shown beside the switch.
                string[] sa_Params = (q.QuestionParameters ?? "").Split(';');
                if (sa_Params.Length < 2) sa_Params = new[] { q.Title, q.Title };
                foreach (bool man in l_Sides)
                {
                    // A side whose answer is "Yes" shows a toggled, disabled switch, so a
                    // signature cannot be taken back here.
                    bool b_Signed = (man ? answers.aa_Manager : answers.aa_Employee)?.AnswerValue == "Yes";
                    Switch s_Sign = new Switch { IsToggled = b_Signed, IsEnabled = !b_Signed && (man ? b_ManagerEdit : b_EmployeeEdit) };
                    s_Sign.Toggled += (x, e) =>
                    {
                        aq = q;
                        sa_Parameters = sa_Params;
                        // The manager's switch calls Sw_Toggled on every change, the employee's
                        // calls Switch_Toggled only when turned on; both first get an answer
                        // FindAnswer creates if missing.
                        if (man) { sw = s_Sign; aa_Manager = FindAnswer(q, aav_Assign.ManagerAnswerMuid); Sw_Toggled(x, e); }
                        else if (s_Sign.IsToggled) { aa_Employee = FindAnswer(q, aav_Assign.EmployeeMultiUserId); Switch_Toggled(x, e); }
                    };
                    s.Children.Add(new StackLayout { Orientation = StackOrientation.Horizontal, Children = { Header(man), TextLabel(sa_Params[0]), s_Sign } });
                }
                // Sign-off questions return before the comment editors.
                return;
            }
            // Types ending in "NoComments" skip comments; line manager comments are offered only
            // when the target names the line manager and the assignment has one.
            if (!t.EndsWith("NoComments"))
                DrawComments(s, q, answers, b_Emp, b_Man, s_Target.Contains("Line") && aav_Assign.LineManagerMultiUserId.HasValue);
        }

        private void DrawStars(StackLayout s, AppraisalQuestions q, QuestionAnswers answers, bool man)
        {
            // The star count is the text after the first '-', e.g. "1-5" gives 5; with no dash the
            // whole text is read, so "4" gives 4, and anything unparsable or below 1 gives 5.
            string p = q.QuestionParameters ?? "";
            if (!int.TryParse(p.Substring(p.IndexOf('-') + 1), out int i_Stars) || i_Stars < 1) i_Stars = 5;
            // An unanswered side parses as 0, so no star is full.
            int.TryParse((man ? answers.aa_Manager : answers.aa_Employee)?.AnswerValue, out int i_Value);
            StackLayout row = new StackLayout { Orientation = StackOrientation.Horizontal };
            Label lbl_Desc = TextLabel(StarDescription(i_Value, i_Stars));
            for (int n = 1; n <= i_Stars; n++)
            {
                // Copies the loop counter so each tap command keeps its own star number.
                int i_Star = n;
                Image img = new Image { ClassId = "Star_" + n, Source = ImageSource.FromResource(n <= i_Value ? starPic2 : starPic1), HeightRequest = 30, WidthRequest = 30 };
                img.GestureRecognizers.Add(new TapGestureRecognizer
                {
                    Command = new Command(x =>
                    {
                        aq = q;
                        // Employee taps go to Tap_Emp_Tapped with the tapped image in img_Emp and
                        // the manager answer looked up without creating.
                        if (!man)
                        {
                            img_Emp = img;
                            aa_Employee = null;
                            aa_Manager = FindAnswer(q, aav_Assign.ManagerAnswerMuid, false);
                            Tap_Emp_Tapped(x);
                        }
                        else if (b_ManagerEdit)
                        {
                            // The star number is read back from ClassId after "Star_"; every star
                            // at or below the tapped one is filled, e.g. tapping 3 of 5 fills
                            // stars 1 to 3.
                            foreach (Image a in row.Children)
                                a.Source = ImageSource.FromResource(Convert.ToInt32(a.ClassId.Substring(5)) <= i_Star ? starPic2 : starPic1);
                            AppraisalAnswers am = FindAnswer(q, aav_Assign.ManagerAnswerMuid);
                            am.AnswerValue = i_Star.ToString();
                            // After queuing the answer, each star average question of the same
                            // section, the talent ratings and the nine box grid tied to this
                            // question are refreshed.
                            AddToUpdateAppraisalAnswersList(am);
                            foreach (AppraisalQuestions avg in l_AppraisalQuestions.Where(c => c.QuestionType.Contains("StarRatingAverage") && c.AppraisalSectionId == q.AppraisalSectionId).ToList())
                                UpdateStarRatingAverage(avg, null, am);
                            CheckTalentRatingParamsAndUpdate();
                            CheckNineBoxGrid(q.AppraisalQuestionId);
                        }
                        // The description is rebuilt from the stored answer rather than the tapped
                        // star, so it shows what the handler kept.
                        int.TryParse(FindAnswer(q, man ? aav_Assign.ManagerAnswerMuid : aav_Assign.EmployeeMultiUserId, false)?.AnswerValue, out int i_New);
                        lbl_Desc.Text = StarDescription(i_New, i_Stars);
                    })
                });
                row.Children.Add(img);
            }
            s.Children.Add(new StackLayout { Children = { Header(man), row, lbl_Desc } });
        }

        /// <summary>
        /// The employee's number buttons (handled by EmployeeNumberHandler) above the manager's (NummberRating), both
        /// coloured from the saved answers.
        /// </summary>
        private void DrawNumberRating(StackLayout s, AppraisalQuestions q, QuestionAnswers answers)
        {
            StackLayout row = new StackLayout { Orientation = StackOrientation.Horizontal, HorizontalOptions = LayoutOptions.FillAndExpand };
            RatingAnswers ratings = new RatingAnswers { answers = answers };
            // Each rating splits on "::::" into a count, a colour text and three descriptions; the
            // colour text picks red, yellow or, by default, green.
            foreach (string rating in q.AppraisalQuestionRatings.Select(f => f.Rating))
            {
                string[] p = rating.Split(new string[] { "::::" }, StringSplitOptions.RemoveEmptyEntries);
                string s_Bg = p[1].Contains("Red") ? "#e23d3d" : p[1].Contains("Yellow") ? "#f9d66a" : "#4cb95d", s_Desc = "";
                for (int num = 1; num <= Convert.ToInt32(p[0]); num++)
                {
                    s_Desc = num == 1 ? "1 - " + p[4] : num == 2 ? "2 - " + p[3] : num == 3 ? "3 - " + p[2] : s_Desc;
                    // Buttons count down: with a count of 3 the loop makes 3, 2, 1, pairing 3 with
                    // "1 - " plus the fifth part, 2 with "2 - " plus the fourth and 1 with "3 - "
                    // plus the third; from the fourth button on, the last description repeats.
                    int number = Convert.ToInt32(p[0]) - num + 1;
                    // The colour hex rides in AutomationId and the question id plus number in
                    // ClassId, e.g. "42_3".
                    EmployeeNumberHandler handler = new EmployeeNumberHandler { ratings = ratings, NumberBg = s_Bg, NumberDescription = s_Desc, btn_EmpNum = new Button { Text = number.ToString(), ClassId = q.AppraisalQuestionId + "_" + number, AutomationId = s_Bg, TextColor = Color.White, HorizontalOptions = LayoutOptions.FillAndExpand } };
                    handler.btn_EmpNum.Clicked += handler.OnNumberClicked;
                    row.Children.Add(handler.btn_EmpNum);
                }
            }
            lbl_EmpNumberDesc = TextLabel("");
            StackLayout sl_Man = new StackLayout();
            // NummberRating fills sl_Man; its second child is taken as the manager's description
            // label and its first as the manager's button row below.
            NummberRating(sl_Man, q, 0);
            lbl_ManNumberDesc = (Label)sl_Man.Children[1];
            s.Children.Add(Header(false));
            s.Children.Add(new StackLayout { Children = { row, lbl_EmpNumberDesc } });
            s.Children.Add(Header(true));
            s.Children.Add(sl_Man);
            // Colours both rows from the saved answers, with missing answers passed as empty
            // strings.
            SetNumberRatingSources(q, row, (StackLayout)sl_Man.Children[0], answers.aa_Employee?.AnswerValue ?? "", answers.aa_Manager?.AnswerValue ?? "", new List<string>());
        }

        /// <summary>
        /// The earlier dated comments of each side, and an editor for a new one: the employee's
        /// here, the manager's through ManagerCommentHandler and the line manager's through LineManagerCommentHandler.
        /// </summary>
        private void DrawComments(StackLayout s, AppraisalQuestions q, QuestionAnswers answers, bool b_Emp, bool b_Man, bool b_Line)
        {
            // Sides are 0 employee, 1 manager and 2 line manager, each drawn only when targeted.
            foreach (int i_Side in new[] { 0, 1, 2 }.Where(i => i == 0 ? b_Emp : i == 1 ? b_Man : b_Line))
            {
                // Comments are one string of entries each ended by '~'; the entries are shown one
                // per line, e.g. "a~b~" shows a and b on two lines.
                string s_Existing = (i_Side == 0 ? answers.aa_Employee : i_Side == 1 ? answers.aa_Manager : answers.aa_LineManager)?.Comments ?? "";
                s.Children.Add(TextLabel((i_Side == 0 ? s_EmployeeLabel : i_Side == 1 ? s_ManagerLabel : s_LineManagerLabel) + "comments", true));
                if (s_Existing.Length > 0)
                    s.Children.Add(TextLabel(string.Join("\n", s_Existing.Split(new[] { '~' }, StringSplitOptions.RemoveEmptyEntries))));
                // A side without edit rights sees only its earlier comments.
                if (!(i_Side == 0 ? b_EmployeeEdit : i_Side == 1 ? b_ManagerEdit : b_LineManagerEdit))
                    continue;
                EditorAutoHeight ed = new EditorAutoHeight { BackgroundColor = DataManager.Options.EditorBackgroundColor, TextColor = DataManager.Options.DarkText, FontSize = DataManager.Options.PrimaryTextSize };
                if (i_Side == 1)
                    ed.TextChanged += new ManagerCommentHandler { ed = ed, comments = new CommentPrefixes { answers = answers, s_ExistingManComments = s_Existing } }.OnCommentChanged;
                else if (i_Side == 2)
                    ed.TextChanged += new LineManagerCommentHandler { ed = ed, comments = new CommentPrefixes { answers = answers, s_ExistingComments = s_Existing } }.OnCommentChanged;
                else
                    ed.TextChanged += (x, e) =>
                    {
                        // The comment is rebuilt from the text present at draw time plus today's
                        // date and the editor text, so each keystroke replaces the pending entry,
                        // e.g. existing "x~" and text "ok" give "x~dd/MM/yyyy - ok~".
                        answers.aa_Employee = answers.aa_Employee ?? FindAnswer(q, aav_Assign.EmployeeMultiUserId);
                        answers.aa_Employee.Comments = s_Existing + DateTime.Now.ToString("dd/MM/yyyy") + " - " + ed.Text + "~";
                        AddToUpdateAppraisalAnswersList(answers.aa_Employee);
                    };
                s.Children.Add(ed);
            }
        }

        /// <summary>
        /// The 3 x 3 grid: columns left to right and rows bottom to top make the "column_row"
        /// positions ChangeNineBoxSelected colours; a tap picks a square unless the grid is
        /// automated.
        /// </summary>
        private void DrawNineBox(StackLayout s, AppraisalQuestions q, QuestionAnswers answers)
        {
            // Parameters are JSON with the axis titles and a title per "column_row" position; any
            // parameters containing "Automated" add the question to l_NineBoxReadOnly.
            NineBoxParams np = JsonConvert.DeserializeObject<NineBoxParams>(q.QuestionParameters);
            if (q.QuestionParameters.Contains("Automated"))
                l_NineBoxReadOnly.Add(q.AppraisalQuestionId);
            Grid g_Nine = new Grid { ClassId = "NineBoxGrid", RowSpacing = 2, ColumnSpacing = 2 };
            // Column c goes to grid column c - 1 and row r to grid row 3 - r, so "1_1" is bottom
            // left and "3_3" top right.
            for (int c = 1; c <= 3; c++)
                for (int r = 1; r <= 3; r++)
                {
                    string pos = c + "_" + r;
                    // Each square stacks a border box, an inner box inset by a margin of 2 and its
                    // title.
                    Grid g_Square = new Grid { ClassId = pos, HeightRequest = 70 };
                    g_Square.Children.Add(new BoxView { ClassId = "Border", BackgroundColor = Color.FromHex("F5F5F5") });
                    g_Square.Children.Add(new BoxView { ClassId = "Main", Margin = 2, BackgroundColor = Color.FromHex("F5F5F5") });
                    g_Square.Children.Add(new Label { Text = np.GridSettings?.FirstOrDefault(f => f.Position == pos)?.Title, FontSize = DataManager.Options.SmallTextSize, TextColor = DataManager.Options.DarkText, HorizontalTextAlignment = TextAlignment.Center, VerticalTextAlignment = TextAlignment.Center });
                    if (b_EmployeeEdit || b_ManagerEdit)
                        g_Square.GestureRecognizers.Add(new TapGestureRecognizer { Command = new Command(() => ChangeNineBoxSelected(pos, q.AppraisalQuestionId, true)) });
                    g_Nine.Children.Add(g_Square, c - 1, 3 - r);
                }
            s.Children.Add(TextLabel(np.VerticalAxis?.Title + " / " + np.HorizontalAxis?.Title));
            s.Children.Add(new Grid { ClassId = "NineBoxGridCtn", Children = { g_Nine } });
            // The answer's parts are split on '|' and the second to last is the position, e.g.
            // "a|2_3|b" selects "2_3". An employee editor reads their own answer, anyone else the
            // manager's, falling back to the employee's.
            string[] sa_Value = ((b_EmployeeEdit ? answers.aa_Employee : answers.aa_Manager ?? answers.aa_Employee)?.AnswerValue ?? "").Split('|');
            if (sa_Value.Length >= 2)
                ChangeNineBoxSelected(sa_Value[sa_Value.Length - 2].Trim(), q.AppraisalQuestionId, false, false);
        }

        /// <summary>
        /// The objectives of the question's type, each with its fields, status, completion type
        /// and dates, plus a button that adds one.
        /// </summary>
        private void DrawObjectives(StackLayout s, AppraisalQuestions q)
        {
            // Objectives match when ObjectiveType equals the question's parameters, and only those
            // with Active 1 show.
            bool b_Edit = b_EmployeeEdit || b_ManagerEdit;
            foreach (AppraisalObjectives o in l_AppraisalObjectives.Where(f => f.ObjectiveType == q.QuestionParameters && f.Active == 1))
            {
                string s_Id = o.AppraisalObjectiveId.ToString();
                StackLayout stl = new StackLayout { Spacing = 3, Padding = new Thickness(0, 5), Children = { TextLabel(o.ObjectiveTitle, true), TextLabel(o.ObjectiveDescription) } };
                // Each field writes straight into the objective and queues it, so changes to one
                // objective are saved together.
                stl.Children.Add(ObjectiveField("Measure", o.Measure, b_Edit, v => o.Measure = v, o));
                stl.Children.Add(ObjectiveField("Actions taken", o.ActionsPast, b_Edit, v => o.ActionsPast = v, o));
                stl.Children.Add(ObjectiveField("Actions to take", o.ActionsFuture, b_Edit, v => o.ActionsFuture = v, o));
                stl.Children.Add(ObjectiveField("Support required", o.SupportRequired, b_Edit, v => o.SupportRequired = v, o));

                Picker p_Status = NewPicker("Status_" + s_Id, new[] { "In Progress", "Met", "Not Met", "Exceeded", "Postponed" }, o.Status, b_Edit);
                // Both handlers set their scratch fields first; the status handler uses
                // ao_ObjectiveData while the completion type handler uses ao.
                p_Status.SelectedIndexChanged += (x, e) => { p_ObjStatus = p_Status; ao_ObjectiveData = o; P_ObjStatus_SelectedIndexChanged(x, e); };
                stl.Children.Add(new Grid { Children = { p_Status } });
                Picker p_Type = NewPicker("CompletionType_" + s_Id, new[] { "Set date", "Ongoing" }, o.CompletionType, b_Edit);
                p_Type.SelectedIndexChanged += (x, e) => { p_CompletionType = p_Type; ao = o; P_CompletionType_SelectedIndexChanged(x, e); };
                stl.Children.Add(new Grid { Children = { p_Type } });
                // false draws the target date and true the actual date; an unset date shows today
                // but is stored only once picked. Both rows are visible only for "Set date"
                // objectives.
                foreach (bool b_Actual in new[] { false, true })
                {
                    DatePicker dp = new DatePicker { Format = "dd/MM/yyyy", IsEnabled = b_Edit, Date = (b_Actual ? o.ActualCompletionDate : o.TargetCompletionDate) ?? DateTime.Today };
                    dp.DateSelected += (x, e) =>
                    {
                        if (b_Actual) o.ActualCompletionDate = dp.Date; else o.TargetCompletionDate = dp.Date;
                        AddToUpdateAppraisalObjectivesList(o);
                    };
                    stl.Children.Add(new Grid { ClassId = (b_Actual ? "ActualCompletionDate_" : "TargetCompletionDate_") + s_Id, IsVisible = o.CompletionType == "Set date", Children = { new StackLayout { Children = { TextLabel(b_Actual ? "Actual completion date" : "Target completion date"), dp } } } });
                }
                // The comment fields follow each side's own edit right, unlike the shared fields
                // above.
                stl.Children.Add(ObjectiveField(s_EmployeeLabel + "comments", o.EmployeeComments, b_EmployeeEdit, v => o.EmployeeComments = v, o));
                stl.Children.Add(ObjectiveField(s_ManagerLabel + "comments", o.ManagerComments, b_ManagerEdit, v => o.ManagerComments = v, o));
                s.Children.Add(stl);
            }
            if (b_Edit)
            {
                Button b = NewButton("Add Objective");
                // The new objective page is given this page as well as the assignment and
                // question.
                b.Clicked += (x, e) => Navigation.PushAsync(new AppraisalObjectiveNew(DataManager, aav_Assign, q, this));
                s.Children.Add(b);
            }
        }

        /// <summary>
        /// Each keystroke writes the text back through set and queues the objective.
        /// </summary>
        private View ObjectiveField(string s_Title, string s_Value, bool b_Edit, Action<string> set, AppraisalObjectives o)
        {
            EditorAutoHeight ed = new EditorAutoHeight { Text = s_Value, IsEnabled = b_Edit, BackgroundColor = DataManager.Options.EditorBackgroundColor, TextColor = DataManager.Options.DarkText, FontSize = DataManager.Options.PrimaryTextSize };
            ed.TextChanged += (x, e) => { set(ed.Text); AddToUpdateAppraisalObjectivesList(o); };
            return new StackLayout { Spacing = 0, Children = { TextLabel(s_Title), ed } };
        }

        private Picker NewPicker(string s_ClassId, string[] sa_Items, string s_Value, bool b_Edit)
        {
            Picker p = new Picker { ClassId = s_ClassId, IsEnabled = b_Edit, TextColor = DataManager.Options.DarkText };
            foreach (string s in sa_Items)
                p.Items.Add(s);
            // A value not among the items gives index -1, leaving nothing selected; the index is
            // set before callers attach their handlers, so drawing does not queue the objective.
            p.SelectedIndex = Array.IndexOf(sa_Items, s_Value);
            return p;
        }

        /// <summary>
        /// The employee and manager result grids of a sum or average question, from d_ValSlider and
        /// d_ManValSlider.
        /// </summary>
        private List<Grid> GenericSumandAverageGrid(AppraisalQuestions aq)
        {
            // Both sides are built every time; DrawQuestion keeps only those its target allows, by
            // the "Emp" or "Man" ClassId prefix.
            List<Grid> l_Grids = new List<Grid>();
            foreach (bool man in new[] { false, true })
            {
                Grid g = new Grid { ClassId = (man ? "Man" : "Emp") + aq.AppraisalQuestionId };
                g.Children.Add(Header(man), 0, 0);
                g.Children.Add(TextLabel((man ? d_ManValSlider : d_ValSlider).ToString(), true), 1, 0);
                l_Grids.Add(g);
            }
            return l_Grids;
        }

        /// <summary>
        /// The average star rating of each side over the star questions of the average question's
        /// section; a percentage question is worked out as a percentage instead.
        /// </summary>
        private void UpdateStarRatingAverage(AppraisalQuestions aq_Avg, AppraisalAnswers aa_Emp, AppraisalAnswers aa_Man)
        {
            if (aq_Avg.QuestionType.Contains("Percentage"))
            {
                UpdateStarRatingAveragePercentage(aq_Avg, aa_Emp, aa_Man);
                return;
            }
            foreach (bool man in new[] { false, true })
            {
                List<int[]> l = StarValues(aq_Avg.AppraisalSectionId, man);
                // Averages answered stars only, to one decimal, e.g. answers 4 and 5 give "4.5";
                // no answers give an empty text.
                SetAverage(aq_Avg, man, l.Count > 0 ? Math.Round(l.Average(v => v[0]), 1).ToString() : "", null);
            }
        }

        /// <summary>The stars given as a percentage of the stars available, per side.</summary>
        private void UpdateStarRatingAveragePercentage(AppraisalQuestions aq_Avg, AppraisalAnswers aa_Emp, AppraisalAnswers aa_Man)
        {
            foreach (bool man in new[] { false, true })
            {
                List<int[]> l = StarValues(aq_Avg.AppraisalSectionId, man);
                // Sums given and available stars across questions, e.g. 4 of 5 and 3 of 5 give 100
                // x 7 / 10 = "70%".
                SetAverage(aq_Avg, man, l.Count > 0 ? Math.Round(100d * l.Sum(v => v[0]) / l.Sum(v => v[1])) + "%" : "", null);
            }
        }

        /// <summary>The answered stars and the stars available of each star question in a section.</summary>
        private List<int[]> StarValues(int SectionId, bool man)
        {
            List<int[]> l = new List<int[]>();
            // Only StarRating questions of the section that are not averages count, and zero or
            // unparsable answers are left out.
            foreach (AppraisalQuestions q in l_AppraisalQuestions.Where(f => f.AppraisalSectionId == SectionId && f.QuestionType.StartsWith("StarRating") && !f.QuestionType.Contains("Average")))
            {
                string p = q.QuestionParameters ?? "";
                if (!int.TryParse(p.Substring(p.IndexOf('-') + 1), out int i_Stars) || i_Stars < 1) i_Stars = 5;
                if (int.TryParse(FindAnswer(q, man ? aav_Assign.ManagerAnswerMuid : aav_Assign.EmployeeMultiUserId, false)?.AnswerValue, out int v) && v > 0)
                    l.Add(new[] { v, i_Stars });
            }
            return l;
        }

        /// <summary>
        /// The average of each side's answers to the questions named in the average question's
        /// parameters; a side's given answer is the one written, when it may edit.
        /// </summary>
        private void UpdateNumberRatingAverage(AppraisalQuestions aq_Avg, AppraisalAnswers aa_Emp, AppraisalAnswers aa_Man)
        {
            // Parameters list question ids split on ',' or ';', e.g. "12,15;20"; ids are compared
            // as text.
            List<string> l_Ids = (aq_Avg.QuestionParameters ?? "").Split(new[] { ',', ';' }, StringSplitOptions.RemoveEmptyEntries).ToList();
            foreach (bool man in new[] { false, true })
            {
                List<int> l = new List<int>();
                foreach (AppraisalQuestions q in l_AppraisalQuestions.Where(f => l_Ids.Contains(f.AppraisalQuestionId.ToString())))
                    if (int.TryParse(FindAnswer(q, man ? aav_Assign.ManagerAnswerMuid : aav_Assign.EmployeeMultiUserId, false)?.AnswerValue, out int v))
                        l.Add(v);
                // The passed answer is the one stored when given; a null one is found or created
                // in SetAverage.
                SetAverage(aq_Avg, man, l.Count > 0 ? Math.Round(l.Average(), 1).ToString() : "", man ? aa_Man : aa_Emp);
            }
        }

        /// <summary>Shows a worked-out value and, when that side may edit, stores it as its answer.</summary>
        private void SetAverage(AppraisalQuestions q, bool man, string s_Value, AppraisalAnswers aa)
        {
            // The label is updated only if it was drawn in the section on screen.
            if (d_AverageLabels.TryGetValue(q.AppraisalQuestionId + (man ? "_Man" : "_Emp"), out Label l))
                l.Text = s_Value;
            if (!(man ? b_ManagerEdit : b_EmployeeEdit))
                return;
            aa = aa ?? FindAnswer(q, man ? aav_Assign.ManagerAnswerMuid : aav_Assign.EmployeeMultiUserId);
            // Queued only when the value changes, so recalculating with the same result queues
            // nothing.
            if (aa.AnswerValue != s_Value)
            {
                aa.AnswerValue = s_Value;
                AddToUpdateAppraisalAnswersList(aa);
            }
        }

        /// <summary>
        /// A talent rating question's parameters are "columnsxrows;X question id;Y question id";
        /// each is refreshed from the answers to its two questions.
        /// </summary>
        private void CheckTalentRatingParamsAndUpdate()
        {
            foreach (AppraisalQuestions q in l_AppraisalQuestions.Where(f => f.QuestionType == "TalentRating").ToList())
            {
                string[] p = (q.QuestionParameters ?? "").Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
                // Both ids must parse as numbers and fewer than three parts skip the question,
                // e.g. "3x3;12;15" calls UpdateTalentRating with 12 and 15.
                if (p.Length >= 3 && double.TryParse(p[1], out double x) && double.TryParse(p[2], out double y))
                    UpdateTalentRating(q, x, y);
            }
        }

        /// <summary>
        /// Saves the queued answers one after another, then the queued objectives; false when a
        /// call fails (what is left stays queued).
        /// </summary>
        private async Task<bool> SaveNextAnswer(bool b_Submitting)
        {
            ai_Loading.IsVisible = ai_Loading.IsRunning = true;
            bool b_Saved = true;
            // Answers go one at a time from the head of the queue; the first failure stops both
            // loops and leaves that item and the rest queued for the next save.
            while (b_Saved && l_UpdatedAppraisalAnswers.Count > 0)
            {
                AppraisalAnswers aa = l_UpdatedAppraisalAnswers[0];
                var res = await DataManager.api.CallApiAsync<IdObj>("/v1/appraisals/Answer", RequestMethod.POST, aa);
                b_Saved = res.Result;
                if (b_Saved)
                {
                    // A returned id is written onto the answer; a null response keeps its old id.
                    aa.AppraisalAnswerId = res.Response?.Id ?? aa.AppraisalAnswerId;
                    // A newly created answer joins the loaded list before leaving the queue, so
                    // FindAnswer still finds it.
                    if (!l_AppraisalAnswers.Contains(aa))
                        l_AppraisalAnswers.Add(aa);
                    l_UpdatedAppraisalAnswers.Remove(aa);
                }
            }
            while (b_Saved && l_UpdatedAppraisalObjectives.Count > 0)
            {
                // Objectives are posted singly; only the result flag is read, not the returned
                // list.
                b_Saved = (await DataManager.api.CallApiAsync<List<IdObj>>("/v1/appraisals/Objective", RequestMethod.POST, l_UpdatedAppraisalObjectives[0])).Result;
                if (b_Saved)
                    l_UpdatedAppraisalObjectives.RemoveAt(0);
            }
            ai_Loading.IsVisible = ai_Loading.IsRunning = false;
            // One fault message covers a failed answer and a failed objective alike.
            if (!b_Saved)
            {
                DataManager.APIFaultMessage("Appraisals/Answer");
                return false;
            }
            btn_Save.IsEnabled = false;
            // Submitting skips the Saved alert because CallUpdateAppraisalStatus shows its own on
            // closing.
            if (!b_Submitting)
                await DisplayAlert("Saved", "Your changes have been saved", "OK");
            return true;
        }

        /// <summary>Sends the assignment with its new status; when closing, the page then pops.</summary>
        private async void CallUpdateAppraisalStatus(string s_Status, bool b_Close)
        {
            // The status is set on the assignment before the call; s_AppraisalStatus and the
            // button change only after a successful response.
            aav_Assign.AppraisalStatus = s_Status;
            var res = await DataManager.api.CallApiAsync<bool>("/v1/appraisals/ManagerMultiUserId", RequestMethod.POST, aav_Assign);
            // Success needs both a good call and a true response.
            if (!res.Result || !res.Response)
            {
                DataManager.APIFaultMessage("Appraisals/ManagerMultiUserId");
                return;
            }
            s_AppraisalStatus = s_Status;
            SubmitButtonText();
            // Closing says "complete" only for the "Complete" status, otherwise "submitted", then
            // leaves the page.
            if (b_Close)
            {
                await DisplayAlert("Appraisal", s_Status == "Complete" ? "The appraisal is complete" : "The appraisal has been submitted", "OK");
                await Navigation.PopAsync();
            }
        }

        /// <summary>
        /// Checks the user's mandatory questions, saves, and passes the appraisal on: the
        /// employee's and line manager's to the manager, the manager's back to the employee (to
        /// sign off when the form has an employee sign-off).
        /// </summary>
        private async void Submit_Clicked(object sender, EventArgs e)
        {
            // The employee right wins over the manager's and the manager's over the line
            // manager's; a missing line manager id becomes 0.
            string s_Target = b_EmployeeEdit ? "Employee" : b_ManagerEdit ? "Manager" : "Line";
            int i_Muid = b_EmployeeEdit ? aav_Assign.EmployeeMultiUserId : b_ManagerEdit ? aav_Assign.ManagerAnswerMuid : aav_Assign.LineManagerMultiUserId ?? 0;
            // The first mandatory, non sign-off question for the user's target with neither an
            // answer value nor a comment stops the submit, and its section is drawn.
            AppraisalQuestions aq_Missing = l_AppraisalQuestions.FirstOrDefault(q => IsMandatory(q) && !q.QuestionType.Contains("SignOff") && (q.Target ?? "").Contains(s_Target)
                && string.IsNullOrWhiteSpace(FindAnswer(q, i_Muid, false)?.AnswerValue) && string.IsNullOrWhiteSpace(FindAnswer(q, i_Muid, false)?.Comments));
            if (aq_Missing != null)
            {
                await DisplayAlert("Mandatory", "Please answer: " + aq_Missing.Title, "OK");
                DrawAppraisalQuestions(aq_Missing.AppraisalSectionId);
                return;
            }
            if (!await DisplayAlert(btn_Submit.Text, "Are you sure?", "Yes", "Cancel"))
                return;
            // The button is disabled while saving and enabled again afterwards; the status call
            // itself is not awaited.
            btn_Submit.IsEnabled = false;
            if (await SaveNextAnswer(true))
                CallUpdateAppraisalStatus(b_ManagerEdit && !b_EmployeeEdit
                    ? (l_AppraisalQuestions.Any(q => q.QuestionType.Contains("SignOff") && (q.Target ?? "").Contains("Employee")) ? "Awaiting Employee Sign Off" : "Awaiting Employee")
                    : "Awaiting Manager", true);
            btn_Submit.IsEnabled = true;
        }

        /// <summary>Names the submit step for the user's role; hidden when there is none.</summary>
        private void SubmitButtonText()
        {
            // Called from DrawIntro once the button exists and after each status change.
            if (btn_Submit == null)
                return;
            btn_Submit.Text = b_ManagerEdit && !b_EmployeeEdit ? "Submit to Employee" : "Submit to Manager";
            // Hidden once complete or awaiting employee sign-off, and for users with no edit
            // right.
            btn_Submit.IsVisible = (b_EmployeeEdit || b_ManagerEdit || b_LineManagerEdit) && !new[] { "Complete", "Awaiting Employee Sign Off" }.Contains(aav_Assign.AppraisalStatus);
        }

        private async void UploadFileApi(FileUpload fileUpload)
        {
            // The flag and button text mark the upload in progress; OnDocumentUploaded gets the
            // result.
            isUploading = true;
            btn_SenderUploading.Text = "Uploading...";
            IdObj docid_result = await MediaController.UploadFileDocApi(DataManager, fileUpload, "documents", new Documents
            {
                MultiUserId = DataManager.MultiUser.MultiUserId,
                FileName = fileUpload.FileName,
                FileExtension = fileUpload.FileExtention,
                ItemId = aav_Assign.AppraisalAssignId,
                DocumentType = "Appraisal",
                CreateId = DataManager.MultiUser.MultiUserId,
                Active = 1
            });
            OnDocumentUploaded(docid_result, fileUpload);
        }

        /// <summary>A document row: its name opens it, the cross deletes it.</summary>
        private void AddGridToSL(StackLayout sl, Documents d)
        {
            // The row and its open overlay carry the document id as ClassId, which the shared tap
            // handler in DrawIntro looks up.
            Grid g = new Grid { ClassId = d.DocumentId.ToString() };
            g.RowDefinitions.Add(new RowDefinition { Height = new GridLength(40, GridUnitType.Absolute) });
            g.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            g.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(40, GridUnitType.Absolute) });
            // Shows the document name, falling back to the file name.
            g.Children.Add(TextLabel(d.DocumentName ?? d.FileName), 0, 0);
            // A transparent box over the name takes the taps.
            BoxView bv_Open = new BoxView { ClassId = d.DocumentId.ToString(), Color = Color.Transparent };
            bv_Open.GestureRecognizers.Add(tap_PastDocuments);
            g.Children.Add(bv_Open, 0, 0);
            // Delete crosses appear only for users with an edit right.
            if (b_EmployeeEdit || b_ManagerEdit || b_LineManagerEdit)
            {
                CachedImageExtended img_Remove = new CachedImageExtended { Source = ImageSource.FromResource("Bravatec.Xamarin.Shell.Images.CrossGrey.png"), HeightRequest = 20, Margin = 10 };
                img_Remove.GestureRecognizers.Add(new TapGestureRecognizer { Command = new Command(() => DeleteDocument(d)) });
                g.Children.Add(img_Remove, 1, 0);
            }
            sl.Children.Add(g);
        }

        private void UpdateDocumentsList(List<Documents> l_Documents)
        {
            lbl_Documents.Text = "Documents (" + l_Documents.Count + ")";
        }

        /// <summary>
        /// An answer of the user to the question: the queued one, else the loaded one, else (when
        /// create) a new one.
        /// </summary>
        private AppraisalAnswers FindAnswer(AppraisalQuestions q, int i_Muid, bool create = true)
        {
            // Queued answers are searched first so unsaved edits win over loaded ones; the new
            // answer, with id 0 and empty comments, is built only when create is true and is not
            // added to any list here.
            return l_UpdatedAppraisalAnswers.Find(c => c.AppraisalQuestionId == q.AppraisalQuestionId && c.MultiUserId == i_Muid)
                ?? l_AppraisalAnswers.Find(c => c.AppraisalQuestionId == q.AppraisalQuestionId && c.MultiUserId == i_Muid)
                ?? (create ? new AppraisalAnswers { AppraisalAnswerId = 0, AppraisalAssignId = aav_Assign.AppraisalAssignId, AppraisalQuestionId = q.AppraisalQuestionId, MultiUserId = i_Muid, Comments = "", AnswerOveridden = 0 } : null);
        }

        private static bool IsMandatory(AppraisalQuestions q)
        {
            // Case-insensitive "yes", "true" or "1"; a null Mandatory is not mandatory.
            return new[] { "yes", "true", "1" }.Contains(q.Mandatory?.ToLower());
        }

        private string StarDescription(int i_Value, int i_Stars)
        {
            // One MultiId value selects GetSpiritAppraisalStarDescription; every other account
            // uses GetPriteDexAppraisalStarDescription with the star count.
            return DataManager.MultiUser.MultiId == 39927 ? GetSpiritAppraisalStarDescription(i_Value) : GetPriteDexAppraisalStarDescription(i_Value, i_Stars);
        }

        private string GetPriteDex5HeartDesc(int Value)
        {
            // Values 1 to 5 map to the five texts in order; anything else gives an empty string.
            return Value >= 1 && Value <= 5 ? new[] { "Not Met", "Partially Met", "Met", "Exceeded", "Significantly Exceeded" }[Value - 1] : "";
        }

        /// <summary>Colleague reviews rate behaviour rather than targets.</summary>
        private string GetPriteDexColleague3HeartDesc(string Title, int Value)
        {
            // Values 1 to 3 map to the three texts; Title is not used.
            return Value >= 1 && Value <= 3 ? new[] { "Developing", "Performing", "Excelling" }[Value - 1] : "";
        }

        private Label Header(bool man)
        {
            // The header is the role label followed by that person's name from the assignment.
            return TextLabel(man ? s_ManagerLabel + aav_Assign.Manager : s_EmployeeLabel + aav_Assign.Employee);
        }

        private Label TextLabel(string s_Text, bool b_Bold = false)
        {
            // Bold labels also take the secondary text size.
            return new Label { Text = s_Text, TextColor = DataManager.Options.DarkText, FontSize = b_Bold ? DataManager.Options.SecondaryTextSize : DataManager.Options.PrimaryTextSize, FontFamily = b_Bold ? DataManager.Options.TextFamilyBold : DataManager.Options.TextFamily };
        }

        private Button NewButton(string s_Text)
        {
            return new Button { Text = s_Text, BackgroundColor = DataManager.Options.ButtonBackground, TextColor = DataManager.Options.ButtonText, FontFamily = DataManager.Options.TextFamily, FontSize = DataManager.Options.PrimaryTextSize };
        }
    }
}
