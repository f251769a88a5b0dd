/*
 * Runs one quiz question as a page. The constructor parses the question's parameter string into a
 * correct answer and up to three reordered answer buttons, and lays them out over an optional
 * background and image. It then either fetches feedback messages and duration settings or reuses
 * the ones handed on by the previous question. DrawTimerOrNextButton adds either a countdown bar
 * or a Next/Complete button and opens the page for answers. A click or a timeout goes through
 * ShowCorrectAnswer, which shows a random feedback message and posts the answer; the page then
 * pushes the next question in the same section with the same settings or, after the last one,
 * fetches league points and pushes the congratulations page. The flag b_AnswerChosen is shared by
 * the click handler, the exit icon and both timers, so clicks and ticks stop once an answer, a
 * timeout or an exit has happened.
 */
using Bravatec.Xamarin.Forms;
using Plugin.SimpleAudioPlayer;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Generic_SurveyAssign = Bravatec.Core.Models.Sql.Tables.Generic_SurveyAssign;

namespace Bravatec.Xamarin.Shell
{
    /// <summary>
    /// Each instance shows a single question. Moving on pushes a fresh instance built from this
    /// page's fields, so settings and feedback are carried forward rather than reloaded.
    /// </summary>
    public class QuizSurveyQuestion : ContentPage
    {
        /// <summary>
        /// Returning true consumes the hardware back button. Together with the hidden navigation
        /// back button, this means the page is left through the exit icon or the answer flow, not
        /// by going back.
        /// </summary>
        protected override bool OnBackButtonPressed() => true;

        /// <summary>
        /// Answer text that marks the matching button as correct, compared by exact string equality
        /// when the buttons are built.
        /// </summary>
        string CorrectAnswer = "";
        /// <summary>
        /// Image source cut from the parameter string for question type 28; it stays empty for
        /// other types.
        /// </summary>
        string ImageURL = "";
        /// <summary>
        /// Answer options parsed from the parameters; they are cut to three and reordered before
        /// buttons are created.
        /// </summary>
        List<string> QuestionAnswers = new List<string>();
        /// <summary>
        /// Seconds for the countdown. It is 15 unless the constructor gets a Length or the duration
        /// settings fetched in GetQuestionFeedbackCompleted replace it.
        /// </summary>
        public int LengthOfDuration = 15;
        /// <summary>
        /// Source of options, API access and the current user; passed on to every following page.
        /// </summary>
        DataManager dm;

        /// <summary>
        /// Created with the page; DrawTimerOrNextButton replaces both when it draws the timer. In
        /// untimed mode these first instances are never added to the grid, so ShowCorrectAnswer's
        /// colour and text changes on them are not seen.
        /// </summary>
        BoxView bv_Timer = new BoxView();
        /// <summary>
        /// Read once when the page is created, from the current main page; they drive the
        /// small-screen checks and the image circle size.
        /// </summary>
        double screenWidthSize = Application.Current.MainPage.Width;
        double screenHeight = Application.Current.MainPage.Height;
        Label lbl_Timer = new Label();

        Generic_Configuration yourTeam;
        Generic_SurveySection sl_CurrentRound;
        /// <summary>
        /// All questions of the round, used both for the count in the title and to find the next
        /// question in the same section.
        /// </summary>
        List<Generic_SurveyQuestion> l_Questions = new List<Generic_SurveyQuestion>();
        Generic_SurveyQuestion sq_CurrentQuestion;

        #region Colors
        /// <summary>
        /// Shared by the button highlights and the timer bar in ShowCorrectAnswer.
        /// </summary>
        Color correctGreen = Color.FromHex("2FC891");
        Color incorrectRed = Color.FromHex("FE5C6A");
        #endregion

        /// <summary>
        /// Feedback messages keyed by "Correct", "Incorrect" or "Time Run Out". ShowCorrectAnswer
        /// picks a random value for a key, so each key it uses needs at least one entry, or the
        /// list index throws.
        /// </summary>
        List<KeyValuePair<string, string>> l_Feedback = new List<KeyValuePair<string, string>>();
        /// <summary>
        /// Feedback categories returned by the feedback call; each category's Description becomes
        /// the key of its messages in l_Feedback.
        /// </summary>
        List<Generic_Configuration> l_Lookup = new List<Generic_Configuration>();
        /// <summary>
        /// Timer bar colour for each count of remaining half-second ticks, from key 10 down to 0,
        /// read by the warning timer in DrawTimerOrNextButton.
        /// </summary>
        List<KeyValuePair<int, Color>> l_RedWarning = new List<KeyValuePair<int, Color>>()
        {
            new KeyValuePair<int, Color>(10, Color.FromHex("D2D2D2")),
            new KeyValuePair<int, Color>(9, Color.FromHex("D6C6C7")),
            new KeyValuePair<int, Color>(8, Color.FromHex("DABABD")),
            new KeyValuePair<int, Color>(7, Color.FromHex("DFAEB2")),
            new KeyValuePair<int, Color>(6, Color.FromHex("E3A2A8")),
            new KeyValuePair<int, Color>(5, Color.FromHex("E8979E")),
            new KeyValuePair<int, Color>(4, Color.FromHex("EC8B93")),
            new KeyValuePair<int, Color>(3, Color.FromHex("F07F89")),
            new KeyValuePair<int, Color>(2, Color.FromHex("F5737E")),
            new KeyValuePair<int, Color>(1, Color.FromHex("F96774")),
            new KeyValuePair<int, Color>(0, Color.FromHex("FE5C6A")),
        };

        /// <summary>
        /// Sound players created per page and loaded at the end of the constructor.
        /// </summary>
        ISimpleAudioPlayer playerInCorrect = CrossSimpleAudioPlayer.CreateSimpleAudioPlayer();
        ISimpleAudioPlayer playerCorrect = CrossSimpleAudioPlayer.CreateSimpleAudioPlayer();
        ISimpleAudioPlayer playerTimeElapsed = CrossSimpleAudioPlayer.CreateSimpleAudioPlayer();
        ISimpleAudioPlayer playerCountdownTick = CrossSimpleAudioPlayer.CreateSimpleAudioPlayer();

        #region Properties
        /// <summary>
        /// QuizAssign
        /// </summary>
        Generic_SurveyAssign currentAssign;

        /// <summary>
        /// True draws a countdown that ends the question; false draws a Next/Complete button
        /// instead. The value is handed on to the next question.
        /// </summary>
        public bool b_AutomaticDuration = false;
        #endregion

        Grid g_main;
        /// <summary>
        /// Set for question type 28, which adds an image row at the top and moves every other row
        /// down by one.
        /// </summary>
        bool b_ImageQuestionType = false;
        /// <summary>
        /// One-way lock. It is set once an answer is clicked, the timer runs out or the page is
        /// quit, and the click handler and both timers stop when they see it.
        /// </summary>
        bool b_AnswerChosen = false;
        /// <summary>
        /// Stays false until DrawTimerOrNextButton has run, so clicks are ignored while buttons are
        /// still sliding in or while feedback settings are loading.
        /// </summary>
        bool ReadyToAnswer = false;

        /// <summary>
        /// Next question in the same section, or null on the last question, which sends the flow to
        /// the points call.
        /// </summary>
        Generic_SurveyQuestion sq_NextQuestion;

        /// <summary>
        /// Holds the answer buttons; ShowCorrectAnswer and OnSizeAllocated look through its
        /// children by type name.
        /// </summary>
        StackLayout sl_Questions;

        /// <summary>
        /// QuizSurveyQuestion
        /// </summary>
        /// <param name="l_FB">Feedback for each answer, Key=Incorrect|Correct, Value=Message to be displayed</param>
        public QuizSurveyQuestion(DataManager data, Generic_SurveySection sl_Round, List<Generic_SurveyQuestion> l_Q, Generic_SurveyQuestion sq_Question, Generic_SurveyAssign gs_CurrentAssign, Generic_Configuration gc_yourTeam, bool b_AutomateTimer = false, int? Length = null, List<KeyValuePair<string,string>> l_FB = null)
        {
            // Any exception while the page is built falls to the catch below, which sends the user
            // to the quiz home page.
            try
            {
                dm = data;
                yourTeam = gc_yourTeam;
                sl_CurrentRound = sl_Round;
                sq_CurrentQuestion = sq_Question;
                currentAssign = gs_CurrentAssign;
                if(l_FB != null)
                {
                    // Copied into a new list, so this page can add its own messages without
                    // changing the caller's list.
                    l_Feedback = l_FB.ToList();
                }
                l_Questions = l_Q.ToList();
                b_AutomaticDuration = b_AutomateTimer;
                // A Length means this page follows another question whose settings are reused.
                // Without one, the constructor later fetches feedback and durations.
                if (Length != null)
                {
                    LengthOfDuration = Length.Value;
                }
                NavigationPage.SetHasNavigationBar(this, true);
                NavigationPage.SetHasBackButton(this, false);
                // For the third of ten questions the title reads "(Q 3 / 10) " followed by the
                // round title.
                Title = "(Q " + sq_Question.QuestionOrder + " / " + l_Q.Count + ") " + sl_Round.Title;

                // A screen narrower than 325 or shorter than 570 counts as small and gets one
                // point smaller text. Only the height check decides the 70-unit bottom row.
                bool b_Mini = screenWidthSize < 325 || screenHeight < 570;
                bool b_LowHeight = screenHeight < 570;

                #region Variables
                b_ImageQuestionType = sq_CurrentQuestion.QuestionTypeId == 28;
                #endregion

                #region Main Grid
                g_main = new Grid()
                {
                    Padding = 0,
                    BackgroundColor = data.Options.QuizPrimaryBGColor,
                    RowSpacing = 20
                };

                // Rows from the top are an image row (type 28 only), the question text, the
                // answers, and a fixed-height row for the timer or Next button. With type 28 the
                // indexes are 0 to 3, otherwise 0 to 2, hence the repeated ternaries below.
                if (b_ImageQuestionType) { g_main.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) }); }
                g_main.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });
                g_main.RowDefinitions.Add(new RowDefinition { Height = new GridLength(b_ImageQuestionType ? 4 : 2, GridUnitType.Auto) });
                g_main.RowDefinitions.Add(new RowDefinition { Height = new GridLength(b_LowHeight ? 70 : 80, GridUnitType.Absolute) });
                #endregion

                #region Backgroud Image
                //Image
                if(data.Options.QuizQuestionBG != null || data.Options.BackgroundImage != null)
                {
                    // The question background wins over the general background. It is the grid's
                    // first child, so it sits under everything added later.
                    var backgroundImage = new CachedImageExtended()
                    {
                        Source = data.Options.QuizQuestionBG != null ? data.Options.QuizQuestionBG : data.Options.BackgroundImage,
                        Aspect = Aspect.AspectFill,
                        HorizontalOptions = LayoutOptions.Fill,
                        DownsampleToViewSize = true
                    };
                    // Spans column 0 and every row defined above.
                    g_main.Children.Add(backgroundImage, 0, 1, 0, g_main.RowDefinitions.Count);
                }
                #endregion

                #region Exit Icon
                var img_ExitIcon = new Image()
                {
                    Source = data.Options.QuizExitIcon,
                    HorizontalOptions = LayoutOptions.Start,
                    VerticalOptions = LayoutOptions.Start,
                    Margin = new Thickness(4, 8, 0, 0),
                    HeightRequest = 32,
                    Aspect = Aspect.AspectFit,
                };
                // Added without row arguments, so it lands in row 0, the top-left corner above the
                // question or image.
                g_main.Children.Add(img_ExitIcon);

                var tapImage = new TapGestureRecognizer();

                // Quitting sets b_AnswerChosen before the pop, so the countdown and warning timers
                // stop on their next tick and no late answer or timeout is recorded.
                tapImage.Tapped += async (object sender, EventArgs e) =>
                {
                    bool answer = await DisplayAlert("Quit", "Are you sure? You can to continue this round at a later date", "Yes", "Cancel");

                    if (answer)
                    {
                        // The pop runs on the main thread after the alert has been answered.
                        Device.BeginInvokeOnMainThread(() =>
                        {
                            b_AnswerChosen = true;
                            Navigation.PopToRootAsync();
                        });
                    }
                };
                img_ExitIcon.GestureRecognizers.Add(tapImage);
                #endregion

                int questionFontSize = 28;

                // Longer text gets smaller type. The checks run in order, so the last match wins:
                // 120 characters gives 18, or 17 on a small screen.
                if (sq_CurrentQuestion.QuestionDescription.ConvertUnicode().Length > 60) { questionFontSize = 24; }
                if (sq_CurrentQuestion.QuestionDescription.ConvertUnicode().Length > 100) { questionFontSize = 18; }
                if (sq_CurrentQuestion.QuestionDescription.ConvertUnicode().Length > 180) { questionFontSize = 16; }
                if (sq_CurrentQuestion.QuestionDescription.ConvertUnicode().Length > 220) { questionFontSize = 13; }

                if (b_Mini)
                {
                    questionFontSize -= 1;
                }

                // Image questions ignore the length rules and use 15, or 13 on a small screen.
                if (b_ImageQuestionType) { if (b_Mini) { questionFontSize = 13; } else { questionFontSize = 15; } }

                // The question text sits in row 1 under the image for type 28, otherwise in row 0.
                g_main.Children.Add(new Label
                {
                    Text = sq_CurrentQuestion.QuestionDescription.ConvertUnicode(),
                    FontSize = questionFontSize,
                    Margin = new Thickness(b_ImageQuestionType ? 5 : 32, b_ImageQuestionType ? 0 : 10, b_ImageQuestionType ? 5 : 32, 0),
                    TextColor = dm.Options.QuizPrimaryText,
                    HorizontalTextAlignment = TextAlignment.Center,
                    VerticalOptions = LayoutOptions.Center,
                    FontFamily = dm.Options.QuizFontFamily,
                }, 0, b_ImageQuestionType ? 1 : 0);

                #region Questions
                sl_Questions = new StackLayout()
                {
                    Spacing = 10
                };
                // Answers go into the row under the question: 2 for image questions, 1 otherwise.
                g_main.Children.Add(sl_Questions, 0, b_ImageQuestionType ? 2 : 1);
                #endregion

                // The swoosh gets its own player. Its timer callback returns false, so the sound
                // plays once.
                Device.BeginInvokeOnMainThread(() =>
                {
                    ISimpleAudioPlayer playerSwoosh = CrossSimpleAudioPlayer.CreateSimpleAudioPlayer();
                    playerSwoosh.Load("swoosh.wav");
                    //Give some time for view to load before playing audio
                    Device.StartTimer(TimeSpan.FromSeconds(1), () =>
                    {
                        playerSwoosh.Play();
                        return false;
                    });
                });

                #region Buttons
                // Only types 12 and 28 are parsed. For any other type, or for parameters without a
                // "~", QuestionAnswers stays empty and QuestionAnswers.Last() below throws into
                // the catch.
                switch (sq_CurrentQuestion.QuestionTypeId)
                {
                    //Multiple
                    case 12:
                        //Structure of QuestionParameters
                        //Answer~Answer2;Answer2;Answer3
                        string QuestionParameters = sq_CurrentQuestion.QuestionParameters;
                        // Example "Paris~London;Paris;Rome" gives CorrectAnswer "Paris" and the
                        // options London, Paris and Rome; empty pieces between semicolons are
                        // dropped.
                        if (QuestionParameters.Contains("~"))
                        {
                            //Correct Answer
                            CorrectAnswer = QuestionParameters.Substring(0, QuestionParameters.IndexOf("~", StringComparison.Ordinal));

                            string QuestionAnswerString = QuestionParameters.Substring(QuestionParameters.IndexOf("~", StringComparison.Ordinal) + 1);
                            QuestionAnswers = QuestionAnswerString.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries).ToList();
                        }
                        break;
                    case 28:
                        QuestionParameters = sq_CurrentQuestion.QuestionParameters;
                        if (QuestionParameters.Contains("~"))
                        {
                            // The image part runs up to the first ';' and its first four
                            // characters are dropped. For example,
                            // "abcdpic.png;Paris~London;Paris" gives ImageURL "pic.png".
                            ImageURL = QuestionParameters.Substring(0, QuestionParameters.IndexOf(";", StringComparison.Ordinal));
                            ImageURL = ImageURL.Substring(4);

                            // The correct answer sits between that ';' and the first '~' ("Paris"
                            // in the example). The options are everything after the first '~' in
                            // the full string (London and Paris).
                            string QuestionString = QuestionParameters.Substring(QuestionParameters.IndexOf(";", StringComparison.Ordinal) + 1);
                            CorrectAnswer = QuestionString.Substring(0, QuestionString.IndexOf("~", StringComparison.Ordinal));

                            string QuestionAnswerString = QuestionParameters.Substring(QuestionParameters.IndexOf("~", StringComparison.Ordinal) + 1);
                            QuestionAnswers = QuestionAnswerString.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries).ToList();

                            // Added at row 0 by default, the star row kept for the image. Its size
                            // is the screen width divided by 2.5, e.g. 150 on a 375-wide screen.
                            g_main.Children.Add(new Bravatec.Xamarin.Forms.ImageCircle()
                            {
                                Margin = new Thickness(0, 10, 0, 0),
                                Source = ImageURL,
                                VerticalOptions = LayoutOptions.Center,
                                HorizontalOptions = LayoutOptions.Center,
                                Aspect = Aspect.AspectFill,
                                BorderColor = Color.White,
                                BorderWidth = 4,
                                WidthRequest = screenWidthSize / 2.5,
                                HeightRequest = screenWidthSize / 2.5,
                                DownsampleToViewSize = true,//downsample image to circle size
                            });
                        }
                        break;
                }

                //Order the answer options, so that they aren't always in the same place
                if (QuestionAnswers.Count > 2) { QuestionAnswers = QuestionAnswers.Take(3).ToList(); }  //Only allow a max of 3 options
                // Multiplier for the slide-in delay, 1 for the first button.
                int BtnCallbackCounter = 1;
                var rLast = new Random();
                // Only the last option moves: it is removed and reinserted at a random index from
                // 0 to Count-2, since Random.Next excludes its upper bound. For [A, B, C] this
                // gives [C, A, B] or [A, C, B], so the last option never stays last. Remove drops
                // the first equal string, so with a duplicate the earlier copy is the one moved.
                string last = QuestionAnswers.Last();
                int lastIndex = rLast.Next(0, QuestionAnswers.Count - 1);
                QuestionAnswers.Remove(last);
                QuestionAnswers.Insert(lastIndex, last);

                foreach (string answer in QuestionAnswers)
                {
                    // Text longer than 25, 50 and 75 characters steps the font down. On Android,
                    // over 50 gives 14 instead of 15, and over 75 gives a taller 70-unit button.
                    // Small screens take one more point off, and small image questions a further 4
                    // points and 8 units of height.
                    int fontSize = 18;
                    int heightSize = 60;
                    if (answer.Length > 25) { fontSize = 16; }
                    if (answer.Length > 50) { fontSize = 15; if (Device.RuntimePlatform == Device.Android) { fontSize = 14; } }
                    if (answer.Length > 75) { fontSize = 13; if (Device.RuntimePlatform == Device.Android) { heightSize = 70; } }
                    if (b_Mini)
                    {
                        fontSize -= 1;
                    }
                    if (b_Mini && b_ImageQuestionType) { fontSize -= 4; heightSize -= 8; }

                    // ClassId carries "true" or "false", so the click handler and
                    // ShowCorrectAnswer can tell the correct button without keeping a reference.
                    // Each button starts a page-width off to the right.
                    WrapButton btn = new WrapButton
                    {
                        ClassId = answer == CorrectAnswer ? "true" : "false",
                        Text = answer,
                        TextColor = dm.Options.DarkText,
                        FontSize = fontSize,
                        FontFamily = dm.Options.TextFamily,
                        BackgroundColor = Color.White,
                        HorizontalOptions = LayoutOptions.FillAndExpand,
                        Margin = new Thickness(30, 0),
                        CornerRadius = 5,
                        BorderColor = dm.Options.DarkGrey,
                        BorderWidth = 1,
                        HeightRequest = heightSize, //Calculate HeightRequest based on text length
                        TranslationX = Application.Current.MainPage.Width,
                    };

                    //Stacklayout above
                    sl_Questions.Children.Add(btn);

                    // Staggered slide-in: button n starts moving after 450·n + 700 ms, i.e. at
                    // 1150, 1600 and 2050 ms for three buttons. Returning false runs each timer
                    // only once.
                    Device.StartTimer(TimeSpan.FromMilliseconds(BtnCallbackCounter * 450 + 700), () =>
                    {
                        btn.TranslateTo(0, 0, 500, Easing.SpringOut);
                        return false;
                    });
                    BtnCallbackCounter++;

                    btn.Clicked += Btn_Clicked;
                }
                #endregion

                Content = g_main;

                #region Find next question
                // Picks the smallest QuestionOrder above the current one within the same section.
                // With orders 1, 2 and 4 and current 2 this picks 4; after the highest order it is
                // null.
                sq_NextQuestion = l_Questions
                    .Where(w => w.SectionId == sq_CurrentQuestion.SectionId && w.QuestionOrder > sq_CurrentQuestion.QuestionOrder)
                    .OrderBy(o => o.QuestionOrder)
                    .FirstOrDefault();
                #endregion

                // Only a page opened without a Length fetches feedback and durations. Following
                // pages get both from the previous page and draw the timer or button at once.
                if (!Length.HasValue)
                {
                    CallFeedback();
                }
                else
                {
                    DrawTimerOrNextButton();
                }

                //Load Audio
                playerTimeElapsed.Load("TimeElapsed.mp3");
                playerCorrect.Load("Correct.mp3");
                playerInCorrect.Load("Incorrect.mp3");
                playerCountdownTick.Load("Tick.wav");
            }
            catch (Exception)
            {
                // The alert is not awaited, so home is pushed straight away.
                DisplayAlert("Oops", "Something went wrong.", "OK");
                Application.Current.MainPage.Navigation.PushAsync(new QuizHome(dm));
                // Snapshot of the stack after the push. Every page of the four listed quiz types
                // except the snapshot's last entry is removed.
                var l_NVStack = Application.Current.MainPage.Navigation.NavigationStack.ToList();
                foreach(var page in l_NVStack)
                {
                    if(page is QuizSurveyQuestion || page is QuizIntroVideo || page is QuizHome || page is Congratulations)
                    {
                        if(page != l_NVStack.Last())
                        {
                            Application.Current.MainPage.Navigation.RemovePage(page);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Started from the constructor without waiting. Whether the call succeeds, fails or
        /// throws, GetQuestionFeedbackCompleted runs; given an empty list and null, it falls back
        /// to default messages and keeps the current duration settings.
        /// </summary>
        private async void CallFeedback()
        {
            try
            {
                var (b_Success, Obj) = await dm.api.CallApiAsync<QuizFeedbackkRoundDuration>("/v1/quiz/" + "QuestionFeedbackPlusRoundDuration");

                if (b_Success)
                {
                    l_Lookup = Obj.l_Lookup;
                    GetQuestionFeedbackCompleted(Obj.l_AllFeedback, Obj.l_ConfigDuration);
                }
                else
                {
                    GetQuestionFeedbackCompleted(new List<Generic_Configuration>(), null);
                }
            }
            catch
            {
                dm.APIFaultMessage("Quiz/QuestionFeedbackPlusRoundDuration");
                GetQuestionFeedbackCompleted(new List<Generic_Configuration>(), null);
            }
        }

        /// <summary>
        /// Fills l_Feedback and may switch on the timer, then draws the bottom row. It is the path
        /// from CallFeedback to DrawTimerOrNextButton.
        /// </summary>
        private void GetQuestionFeedbackCompleted(List<Generic_Configuration> l_AllFeedback, List<Generic_Configuration> l_ConfigDuration)
        {
            #region Flavour Text
            // Each lookup category contributes every feedback row whose Parent_Id is its Id, keyed
            // by its Description. When either list is empty, three default messages are added
            // whose text equals their key.
            if (l_Lookup.Count > 0 && l_AllFeedback.Count > 0)
            {
                foreach (var item in l_Lookup)
                {
                    foreach (var row in l_AllFeedback.Where(w => w.Parent_Id == item.Id))
                    {
                        l_Feedback.Add(new KeyValuePair<string, string>(item.Description, row.Value));
                    }
                }
            }
            else
            {
                l_Feedback.Add(new KeyValuePair<string, string>("Correct", "Correct"));
                l_Feedback.Add(new KeyValuePair<string, string>("Incorrect", "Incorrect"));
                l_Feedback.Add(new KeyValuePair<string, string>("Time Run Out", "Time Run Out"));
            }
            #endregion

            #region Get Duration Time Limit
            // Both levels are checked in order, so a site-level value, checked second, replaces a
            // round-level one. A level counts only if it has an entry whose Value is not "0"; the
            // number then comes from the last matching entry. If that value does not parse,
            // TryParse sets LengthOfDuration to 0.
            if (l_ConfigDuration != null && l_ConfigDuration.Count > 0)
            {
                //Select the last one as they are routed at what is most appropriate.
                //Round level duration
                if (l_ConfigDuration
                    .Where(c => c.Generic_Configuration_Table_Id == 75
                            && c.Parent_Id == sl_CurrentRound.SurveyId
                            && c.Value != "0").Count() > 0)
                {
                    b_AutomaticDuration = true;
                    Int32.TryParse(l_ConfigDuration.LastOrDefault(l => l.Generic_Configuration_Table_Id == 75
                            && l.Parent_Id == sl_CurrentRound.SurveyId).Value, out LengthOfDuration);
                }

                //Site level
                if (l_ConfigDuration
                    .Where(c => c.Generic_Configuration_Table_Id == 1
                        && c.Parent_Id == dm.MultiUser.MultiId
                        && c.Value != "0").Count() > 0)
                {
                    b_AutomaticDuration = true;
                    Int32.TryParse(l_ConfigDuration.LastOrDefault(l => l.Generic_Configuration_Table_Id == 1
                            && l.Parent_Id == dm.MultiUser.MultiId).Value, out LengthOfDuration);
                }
            }
            #endregion

            DrawTimerOrNextButton();
        }

        /// <summary>
        /// Runs its body on the main thread because it is reached both from the constructor and
        /// from the async feedback call. It ends by setting ReadyToAnswer, which opens the answer
        /// buttons.
        /// </summary>
        private void DrawTimerOrNextButton()
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                // Untimed mode puts a Next or Complete button in the bottom row.
                if (!b_AutomaticDuration)
                {
                    //Add Next button
                    Button btn_Next = new Button
                    {
                        BackgroundColor = dm.Options.QuizPrimaryColor,
                        TextColor = dm.Options.ButtonText,
                        Text = sq_NextQuestion != null ? "NEXT" : "COMPLETE",
                        CornerRadius = 5,
                        HeightRequest = 40,
                        HorizontalOptions = LayoutOptions.FillAndExpand,
                        VerticalOptions = LayoutOptions.Center,
                        Margin = new Thickness(25, 10, 25, 0),
                    };
                    g_main.Children.Add(btn_Next, 0, b_ImageQuestionType ? 3 : 2);
                    btn_Next.Clicked += (object sender, EventArgs e) =>
                    {
                        btn_Next.IsEnabled = true;
                        // The label decides the path: "NEXT" pushes the next question with the
                        // current settings, and "COMPLETE" goes to the points call. This button
                        // records no answer.
                        if (btn_Next.Text.ToLower() == "next")
                        {
                            Navigation.PushAsync(new QuizSurveyQuestion(dm, sl_CurrentRound, l_Questions, sq_NextQuestion, currentAssign, yourTeam, b_AutomaticDuration, LengthOfDuration, l_Feedback));
                        }
                        else
                        {
                            GetPointsforRound();
                        }
                    };
                }
                else
                {
                    //Cancel out the Timer
                    g_main.Children.Add(new BoxView()
                    {
                        HorizontalOptions = LayoutOptions.FillAndExpand,
                        VerticalOptions = LayoutOptions.FillAndExpand,
                        BackgroundColor = dm.Options.QuizPrimaryBGColor,
                        Opacity = 0.5,
                    }, 0, b_ImageQuestionType ? 3 : 2);

                    // The half-opaque box added just before covers the bottom row. This bar starts
                    // a full screen width to the left and slides in over LengthOfDuration seconds,
                    // filling the row as time runs out.
                    bv_Timer = new BoxView
                    {
                        HorizontalOptions = LayoutOptions.FillAndExpand,
                        VerticalOptions = LayoutOptions.FillAndExpand,
                        BackgroundColor = dm.Options.LightGrey,
                        TranslationX = 0 - screenWidthSize,
                        Opacity = 0.7,
                    };
                    g_main.Children.Add(bv_Timer, 0, b_ImageQuestionType ? 3 : 2);

                    lbl_Timer = new Label
                    {
                        Text = LengthOfDuration.ToString(),
                        FontSize = 36,
                        FontFamily = dm.Options.TextFamily,
                        FontAttributes = FontAttributes.Bold,
                        TextColor = dm.Options.QuizPrimaryColor,
                        HorizontalOptions = LayoutOptions.Center,
                        VerticalOptions = LayoutOptions.Center,
                        Margin = new Thickness(0, 0, 0, 0),
                    };
                    g_main.Children.Add(lbl_Timer, 0, b_ImageQuestionType ? 3 : 2);

                    // Ticks once a second. With 15, the label shows 14 after one second and 0
                    // after fifteen; the tick after that, at about 16 seconds, sets b_AnswerChosen
                    // and reports a timeout. In the last five seconds the label turns white and
                    // pulses up to 1.5 and back within half a second.
                    int i_Countdown = LengthOfDuration;
                    Device.StartTimer(TimeSpan.FromSeconds(1), () =>
                    {
                        if (b_AnswerChosen) { return false; }
                        if (i_Countdown != 0)
                        {
                            i_Countdown--;
                            playerCountdownTick.Play();
                            lbl_Timer.Text = i_Countdown.ToString();
                            if (i_Countdown <= 5)
                            {
                                lbl_Timer.TextColor = Color.White;
                                lbl_Timer.ScaleTo(1.5, 250, Easing.CubicIn);
                                Device.StartTimer(TimeSpan.FromMilliseconds(250), () =>
                                {
                                    lbl_Timer.ScaleTo(1, 250, Easing.CubicOut);
                                    return false;
                                });
                            }
                            return true;
                        }
                        else
                        {
                            b_AnswerChosen = true;
                            ShowCorrectAnswer(false, "Out of Time", true);
                            playerTimeElapsed.Play();
                            return false;
                        }
                    });

                    // Counts half-seconds. Once ten or fewer remain, it recolours the bar from
                    // l_RedWarning using the remaining count as key, and it stops after ten such
                    // steps. With 15 seconds the count starts at 30 and recolouring begins about
                    // ten seconds in.
                    int i_WarningCountdown = LengthOfDuration * 2;
                    int i_Warning = 10;
                    Device.StartTimer(TimeSpan.FromMilliseconds(500), () =>
                    {
                        i_WarningCountdown--;
                        if (i_WarningCountdown <= 10)
                        {
                            if (b_AnswerChosen) { return false; }
                            bv_Timer.BackgroundColor = l_RedWarning.FirstOrDefault(f => f.Key == i_WarningCountdown).Value;
                            i_Warning--;
                            if (i_Warning == 0) { return false; }
                            return true;
                        }
                        return true;
                    });

                    // Milliseconds for the slide: 15 seconds gives 15000.
                    var i_Duration = LengthOfDuration * 1000;
                    bv_Timer.TranslateTo(0, 0, (uint)i_Duration);
                }

                ReadyToAnswer = true;
            });
        }

        /// <summary>
        /// Ignored until ReadyToAnswer is set and after the first answer. The button is coloured by
        /// its ClassId, and ShowCorrectAnswer records the choice and starts navigation.
        /// </summary>
        private void Btn_Clicked(object sender, EventArgs e)
        {
            Button btn = (Button)sender;
            if (!ReadyToAnswer) { return; }
            //Has the answer been chosen
            if (!b_AnswerChosen)
            {
                if (btn.ClassId == "true")
                {
                    btn.BackgroundColor = correctGreen;
                    btn.TextColor = Color.White;
                    ShowCorrectAnswer(true, btn.Text);
                    playerCorrect.Play();
                }
                else
                {
                    btn.BackgroundColor = incorrectRed;
                    btn.TextColor = Color.White;
                    ShowCorrectAnswer(false, btn.Text);
                    playerInCorrect.Play();
                }
                // Locks out further clicks and stops both timers on their next tick.
                b_AnswerChosen = true;
            }
        }

        /// <summary>
        /// Show the correct answer
        /// </summary>
        /// <param name="Correct">If the answer was correct (show feedback messages imediately)</param>
        /// <param name="s_Answer">Search key</param>
        /// <param name="RanOutOfTime">Ran out of time</param>
        private void ShowCorrectAnswer(bool Correct, string s_Answer, bool RanOutOfTime = false)
        {
            // Wrong answers and timeouts share this branch. The correct button is found by ClassId
            // among children whose type name ends in "Button", which includes WrapButton.
            if (!Correct)
            {
                Button btn = (Button)sl_Questions.Children.FirstOrDefault(f => f.GetType().ToString().EndsWith("Button") && f.ClassId == "true");
                if (btn != null)
                {
                    btn.BackgroundColor = correctGreen;
                    btn.TextColor = Color.White;
                }

                bv_Timer.BackgroundColor = incorrectRed;
                lbl_Timer.TextColor = Color.White;

                //Get random message from key
                var r = new Random();
                // The message replaces the countdown number in lbl_Timer. Random.Next(0, n) gives
                // 0 to n-1, so with three "Incorrect" messages any of them can appear; with none,
                // indexing the empty list throws.
                if (RanOutOfTime)
                {
                    // On timeout, the answer stored below is the text the countdown passed in.
                    int i_ListTotal = l_Feedback.Count(c => c.Key == "Time Run Out");
                    var i_ListGenerated = r.Next(0, i_ListTotal);
                    lbl_Timer.Text = l_Feedback.Where(w => w.Key == "Time Run Out").ToList()[i_ListGenerated].Value;
                }
                else
                {
                    int i_ListTotal = l_Feedback.Count(c => c.Key == "Incorrect");
                    var i_ListGenerated = r.Next(0, i_ListTotal);
                    lbl_Timer.Text = l_Feedback.Where(w => w.Key == "Incorrect").ToList()[i_ListGenerated].Value;
                }

                //Game Data
                InsertSurveyAnswer(s_Answer, Correct);
            }
            else
            {
                bv_Timer.BackgroundColor = correctGreen;
                lbl_Timer.TextColor = Color.White;

                //Get random message from key
                var r = new Random();
                int i_ListTotal = l_Feedback.Count(c => c.Key == "Correct");
                var i_ListGenerated = r.Next(0, i_ListTotal);
                lbl_Timer.Text = l_Feedback.Where(w => w.Key == "Correct").ToList()[i_ListGenerated].Value;

                //Game Data
                InsertSurveyAnswer(s_Answer, Correct);
            }

            bv_Timer.TranslateTo(0, 0, 0); //Cancel the translation of the timer
        }

        /// <summary>
        /// Insert a users answer
        /// </summary>
        /// <param name="Answer"></param>
        /// <param name="Correct"></param>
        private void InsertSurveyAnswer(string Answer, bool Correct)
        {
            // Creator and amender are both the current user.
            var gsa = new Generic_SurveyAnswer
            {
                Active = true,
                AmendId = dm.MultiUser.MultiUserId,
                CreateId = dm.MultiUser.MultiUserId,
                Answer = Answer,
                SurveyAssignId = currentAssign.Id,
                Id = 0, //System Runs Id
                SurveyQuestionId = sq_CurrentQuestion.Id
            };

            // Body posted to InsertQuizAnswer. Without a round, RoundId is 0 and the title empty;
            // TeamId is null when there is no team.
            var passIn = new QuizAnswer()
            {
                SurveyQuestionId = sq_CurrentQuestion.Id,
                SurveyId = currentAssign.SurveyId,
                MultiId = dm.MultiUser.MultiId,
                RoundId = sl_CurrentRound != null ? sl_CurrentRound.Id : 0,
                RoundTitle = sl_CurrentRound != null ? sl_CurrentRound.Title : "",
                SiteId = dm.MultiUser.SiteId != null ? dm.MultiUser.SiteId : null,
                TeamId = yourTeam?.Id,
                Correct = Correct,
                gsa = gsa,
            };

            try
            {
                // The post runs on a worker thread. Success and failure both go on to the next
                // page, failure after an alert, and each path returns to the main thread before
                // touching the UI.
                Task.Run(async () =>
                {
                    var (b_Success, Obj) = await dm.api.CallApiAsync<IdObj>("/v1/quiz/" + "InsertQuizAnswer", RequestMethod.POST, passIn);

                    if (b_Success)
                    {
                        Device.BeginInvokeOnMainThread(() =>
                        {
                            NavigateToNextPage();
                        });
                    }
                    else
                    {
                        Device.BeginInvokeOnMainThread(() =>
                        {
                            DisplayAlert("Oops!", "Something went wrong, please try again", "OK");
                            NavigateToNextPage();
                        });
                    }
                });
            }
            catch
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    dm.APIFaultMessage("Quiz/InsertQuizAnswer");
                });
            }
        }

        /// <summary>
        /// Waits TimeSeconds, 1 by default, so the feedback stays visible. It then pushes the next
        /// question with the same settings or, after the last question, starts the points call.
        /// </summary>
        private void NavigateToNextPage(int TimeSeconds = 1)
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                Device.StartTimer(TimeSpan.FromSeconds(TimeSeconds), () =>
                {
                    //Show feedback, not all UI tasks occur in this background task (Xamarin.Forms isn't thread safe)
                    if (sq_NextQuestion != null)
                    {
                        Navigation.PushAsync(new QuizSurveyQuestion(dm, sl_CurrentRound, l_Questions, sq_NextQuestion, currentAssign, yourTeam, b_AutomaticDuration, LengthOfDuration, l_Feedback), true);
                    }
                    else
                    {
                        GetPointsforRound();
                    }
                    return false;
                });
            });
        }

        /// <summary>
        /// Builds e.g. "MuId=5&amp;ParentId=12&amp;TableId=118" when a round is set; otherwise it
        /// uses the question's SurveyId with TableId 75. Only a successful call moves on to the
        /// congratulations page, and an exception shows the API fault message.
        /// </summary>
        private async void GetPointsforRound()
        {
            var l_Users = new List<MultiUserExtended>();
            l_Users.Add(dm.MultiUser);
            string uri = string.Format("MuId={0}", dm.MultiUser.MultiUserId);
            uri += string.Format("&ParentId={0}", sl_CurrentRound != null ? sl_CurrentRound.Id : sq_CurrentQuestion.SurveyId);
            uri += string.Format("&TableId={0}", sl_CurrentRound != null ? 118 : 75);

            try
            {
                //Calculate if availible
                var (b_Success, Obj) = await dm.api.CallApiAsync<List<GenericLeaguePointTable>>("/v1/quiz/" + "LeaguePoints?" + uri);

                if (b_Success)
                {
                    ReturnQuizPoints(Obj);
                }
            }
            catch
            {
                dm.APIFaultMessage("Quiz/LeaguePoints");
            }
        }

        /// <summary>
        /// The total is the sum of Value over all rows, or "0" when the list is empty; e.g. rows of
        /// 10 and 5 give "15".
        /// </summary>
        private void ReturnQuizPoints(List<GenericLeaguePointTable> l_UsersPointsBreakdown)
        {
            string s_Total = "0";
            if (l_UsersPointsBreakdown.Count > 0)
            {
                int i_Total = l_UsersPointsBreakdown.Sum(s => s.Value);
                s_Total = i_Total.ToString();
            }

            //Start this away from a threaded promise
            Device.BeginInvokeOnMainThread(() =>
            {
                Navigation.PushAsync(new Congratulations(dm, s_Total, true, l_Questions.Count, yourTeam), true);
            });
        }

        /// <summary>
        /// Runs on each layout pass, including rotation; width below height counts as portrait.
        /// Portrait uses an 80-unit bottom row and 10 spacing between answers, while landscape
        /// shrinks the bottom row to 50 and the spacing to 2. Exceptions are caught so a layout
        /// pass cannot end the page.
        /// </summary>
        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);
            try
            {
                if (width < height)
                {
                    //Portrait
                    if (b_ImageQuestionType) { g_main.RowDefinitions[0].Height = new GridLength(1, GridUnitType.Star); }
                    g_main.RowDefinitions[b_ImageQuestionType ? 1 : 0].Height = new GridLength(1, GridUnitType.Auto);
                    g_main.RowDefinitions[b_ImageQuestionType ? 2 : 1].Height = new GridLength(b_ImageQuestionType ? 4 : 2, GridUnitType.Auto);
                    g_main.RowDefinitions[b_ImageQuestionType ? 3 : 2].Height = new GridLength(80, GridUnitType.Absolute);

                    //StackLayout
                    if (sl_Questions != null)
                    {
                        sl_Questions.Spacing = 10;
                        foreach (StackLayout item in sl_Questions.Children.Where(w => w.GetType().ToString().EndsWith("Button", StringComparison.Ordinal)))
                        {
                            item.HeightRequest = 60;
                        }
                    }
                }
                else
                {
                    //Landscape
                    if (b_ImageQuestionType)
                    {
                        g_main.RowDefinitions[0].Height = new GridLength(1, GridUnitType.Star);
                    }
                    g_main.RowDefinitions[b_ImageQuestionType ? 1 : 0].Height = new GridLength(1, GridUnitType.Auto);
                    g_main.RowDefinitions[b_ImageQuestionType ? 2 : 1].Height = new GridLength(b_ImageQuestionType ? 4 : 2, GridUnitType.Auto);
                    g_main.RowDefinitions[b_ImageQuestionType ? 3 : 2].Height = new GridLength(50, GridUnitType.Absolute);

                    if (sl_Questions != null)
                    {
                        sl_Questions.Spacing = 2;
                        foreach (StackLayout item in sl_Questions.Children.Where(w => w.GetType().ToString().EndsWith("Button", StringComparison.Ordinal)))
                        {
                            item.HeightRequest = 40;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                ex.ToString();
            }
        }
    }
}
