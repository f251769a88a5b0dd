/*
 * Plays two intro videos in sequence and then opens the first quiz question page. The constructor
 * builds a platform-specific layout, shows a loading overlay, and loads the first URL after a
 * short delay. Playback progress events from the media view drive the rest. The first event past a
 * small threshold schedules CallNextVideo for the length of the first video. That method switches
 * to the second URL, and the second video's progress schedules NavigateToNextPage.
 * NavigateToNextPage fetches the questions, starts the round and pushes the question page. Flags
 * shared between the event handlers make each stage run once, and a four-second watchdog offers a
 * way back to the previous page if playback stalls.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

using Bravatec.Xamarin.Forms;

using Xamarin.Forms;

namespace Bravatec.Xamarin.Shell
{
    public class QuizIntroVideo : ContentPage
    {
        /// <summary>
        /// mediaView plays the first video and, except on iOS 10 or lower, the second one too;
        /// SecondMediaView is created only on that older iOS path.
        /// </summary>
        MediaView mediaView, SecondMediaView;
        /// <summary>
        /// URL of the first video, loaded into mediaView 500 ms after construction.
        /// </summary>
        string location;
        string s_Version;
        DataManager data;
        Grid androidView;
        /// <summary>
        /// One-shot guards shared by the TimeChanged handlers and CallNextVideo: SecondVideoPlaying
        /// selects which stage a progress event belongs to, and the other two stop a stage from
        /// being scheduled twice by repeated events.
        /// </summary>
        bool SecondVideoPlaying, NextVideoCalled, SecondVideoCalled;
        double d_DeviceWidth;
        bool b_Landscape;

        Bravatec.Xamarin.Forms.SurveyDescriptions currentSurvey;
        Bravatec.Xamarin.Forms.Generic_SurveySection currentSection;
        Bravatec.Core.Models.Sql.Tables.Generic_SurveyAssign currentAssign;
        Bravatec.Xamarin.Forms.Generic_Configuration YourTeam;
        Bravatec.Xamarin.Forms.Generic_SurveyQuestion resumeQuestion;

        Grid g_Content;
        /// <summary>
        /// Ios10orLower is set only on iOS and selects the separate second-player path; Navigated
        /// ensures NavigateToNextPage is scheduled at most once.
        /// </summary>
        bool Ios10orLower, Navigated;

        /// <summary>
        /// Written by OnSizeAllocated on Android only; it stays false on iOS.
        /// </summary>
        internal bool Landscape 
        {
            get 
            {
                return b_Landscape;
            }
            set 
            {
                b_Landscape = value;
            }
        }

        private ILoadingOverlayControl _overlayController;
        /// <summary>
        /// Resolved lazily through DependencyService and cached once found; every use checks for
        /// null, so the page still works when no overlay implementation is registered.
        /// </summary>
        public ILoadingOverlayControl OverlayController
        {
            get
            {
                return _overlayController ?? (_overlayController = DependencyService.Get<ILoadingOverlayControl>());
            }
        }

        /// <summary>
        /// On Android, re-proportions the three-by-three androidView grid whenever the size
        /// changes. Portrait gives the rows 1:5:1 and zero-width side columns. Landscape collapses
        /// the top and bottom rows and adds 50-unit black side margins. It relies on androidView
        /// having been built in the constructor.
        /// </summary>
        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height); //must be called

            d_DeviceWidth = width;

            if (Device.RuntimePlatform == "Android")
            {
                if ( width < height) 
                {
                    Landscape = false;

                    androidView.RowDefinitions [0].Height = new GridLength(1, GridUnitType.Star);
                    androidView.RowDefinitions [1].Height = new GridLength(5, GridUnitType.Star);
                    androidView.RowDefinitions [2].Height = new GridLength(1, GridUnitType.Star);

                    androidView.ColumnDefinitions [0].Width = new GridLength(0, GridUnitType.Absolute);
                    androidView.ColumnDefinitions [1].Width = new GridLength(1, GridUnitType.Star);
                    androidView.ColumnDefinitions [2].Width = new GridLength(0, GridUnitType.Absolute);
                } else 
                {
                    Landscape = true;

                    androidView.RowDefinitions [0].Height = new GridLength(0, GridUnitType.Absolute);
                    androidView.RowDefinitions [1].Height = new GridLength(2, GridUnitType.Star);
                    androidView.RowDefinitions [2].Height = new GridLength(0, GridUnitType.Absolute);

                    androidView.ColumnDefinitions [0].Width = new GridLength(50, GridUnitType.Absolute);
                    androidView.ColumnDefinitions [1].Width = new GridLength(2, GridUnitType.Star);
                    androidView.ColumnDefinitions [2].Width = new GridLength(50, GridUnitType.Absolute);
                }
            } 
        }

        /// <summary>
        /// Returning true consumes the hardware back button, so the page can only be left through
        /// the Continue button or the move to the question page.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            return true;
        }

        /// <summary>
        /// Shown only when the stall watchdog fires; its text tells the user playback failed rather
        /// than offering to continue.
        /// </summary>
        Button btn_Continue = new Button();
        /// <summary>
        /// URL of the second video, loaded by CallNextVideo once the first video's duration has
        /// elapsed.
        /// </summary>
        string s_SecondUrl = "";

        /// <summary>
        /// Stores the quiz context for later page navigation, builds the layout, and wires up the
        /// progress handler, the stall watchdog and the Continue button. Any exception thrown
        /// during construction is swallowed by the outer catch.
        /// </summary>
        public QuizIntroVideo(DataManager dm, string FirstURL, string SecondURL, Bravatec.Xamarin.Forms.SurveyDescriptions current_Survey, Bravatec.Xamarin.Forms.Generic_SurveySection ssl, Bravatec.Core.Models.Sql.Tables.Generic_SurveyAssign gs_CurrentAssign, Bravatec.Xamarin.Forms.Generic_Configuration gc_YourTeam, string v_Version, Bravatec.Xamarin.Forms.Generic_SurveyQuestion sq_resumeQuestion)
        {
            try
            {
                data = dm;

                location = FirstURL;
                s_SecondUrl = SecondURL;
     
                s_Version = v_Version;
               
                YourTeam = gc_YourTeam;
                currentSurvey = current_Survey;
                currentSection = ssl;
                currentAssign = gs_CurrentAssign;
                resumeQuestion = sq_resumeQuestion;

                NavigationPage.SetHasBackButton(this, false);
                NavigationPage.SetHasNavigationBar(this, Device.RuntimePlatform == Device.iOS);

                // Derives the iOS major version from the text before the first dot. For example,
                // "10.3" parses to 10 and "11.2" to 11. A version string with no dot, or one that
                // does not parse, leaves 0, so it also counts as 10 or lower.
                if (Device.RuntimePlatform == Device.iOS)
                {
                    decimal d_TempParse = 0;
                    if (s_Version.Contains("."))
                    {
                        decimal.TryParse(s_Version.Substring(0, s_Version.IndexOf(".")), out d_TempParse);
                    }

                    if (d_TempParse < 11)
                    {
                        Ios10orLower = true;
                    }
                }

                BackgroundColor = Color.Black;

                mediaView = new MediaView
                {
                    VerticalOptions = LayoutOptions.Center,
                    HorizontalOptions = LayoutOptions.Center,
                    BackgroundColor = Color.AliceBlue,
                    Message = "",
                    Padding = 0,
                    Margin = 0,
                    AutoPlay = true,
                    WidthRequest = Application.Current.MainPage.Width,
                    HeightRequest = Application.Current.MainPage.Height
                };

                // Initial URL only; the delayed timer below replaces it with the first video's URL
                // 500 ms later.
                mediaView.Url = "https://www.youtube.com/watch?v=1MTXlKrCs6w";

                btn_Continue = new Button
                {
                    Text = "Oops! Something went wrong",
                    TextColor = Color.White,
                    BackgroundColor = dm.Options.QuizPrimaryColor,
                    Margin = new Thickness(10, 10),
                    HeightRequest = 40,
                    VerticalOptions = LayoutOptions.End
                };

                // Captured by both the progress handler and the stall watchdog, so the watchdog
                // compares against the latest reported values.
                double i_Duration = 0;
                double i_RunningTime = 0;

                // Fires repeatedly during playback of whatever mediaView is currently showing,
                // first video and then second. Which stage an event belongs to is decided by
                // SecondVideoPlaying.
                mediaView.TimeChanged += (object sender, TimeChangedArgs e) =>
                {
                    i_Duration = e.Duration;
                    i_RunningTime = e.CurrentTime;

                    // A duration under 8, including 0 before the media reports one, hides the
                    // overlay even if playback has not yet started.
                    if (i_Duration < 8 && OverlayController != null && OverlayController.IsOverlayVisible()) 
                    {
                        OverlayController.HideOverlay();
                    }

                    // Waiting until the position passes 0.07 confirms playback has really begun
                    // before scheduling the next stage.
                    if (i_RunningTime > 0.07)
                    {
                        if (OverlayController != null && OverlayController.IsOverlayVisible())
                        {
                            OverlayController.HideOverlay();
                        }

                        // The code treats Android durations as milliseconds and other platforms'
                        // durations as seconds. For example, 30000 on Android becomes 30 seconds
                        // here.
                        if (Device.RuntimePlatform == Device.Android)
                        {
                            i_Duration = i_Duration / 1000;
                        }

                        // First-video stage: CallNextVideo is scheduled once, with a delay of the
                        // full duration, counted from roughly the start of playback.
                        if (!SecondVideoPlaying)
                        {
                            if (!NextVideoCalled)
                            {
                                NextVideoCalled = true;
                                CallNextVideo(i_Duration);
                            }
                        }
                        else if (!SecondVideoCalled)
                        {
                            // On iOS 10 or lower the second video plays in its own view, whose
                            // handler does the navigation, so this branch is skipped there.
                            if (!Ios10orLower)
                            {
                                SecondVideoCalled = true;

                                if (!Navigated)
                                {
                                    Navigated = true;
                                    // The extra second lets the second video finish before
                                    // leaving. For example, a 20-second video navigates about 21
                                    // seconds after its first progress event.
                                    NavigateToNextPage(i_Duration + 1);
                                }
                            }
                        }
                    }
                };

                // Position seen on the previous watchdog tick; it starts at 0, so the first tick
                // only records a sample.
                double FirstRunningTime = 0;

                Device.StartTimer(TimeSpan.FromSeconds(4), () =>
                {
                    // Playback counts as stalled when the position is past zero, has not reached
                    // the duration, and equals the value sampled four seconds earlier. Example:
                    // samples 3.2 then 3.2 with a duration of 30 stop the timer. The Continue
                    // button is then added into whichever content grid was built.
                    if (FirstRunningTime > 0 && FirstRunningTime != i_Duration && FirstRunningTime == i_RunningTime)
                    {
                        if (g_Content != null)
                        {
                            g_Content.Children.Add(btn_Continue);
                        }
                        else if (androidView != null)
                        {
                            androidView.Children.Add(btn_Continue, 1, 2, 1, 2);
                        }
                        return false;
                    }

                    // Keeps the timer running and remembers this tick's position for the next
                    // four-second comparison.
                    FirstRunningTime = i_RunningTime;

                    return true;
                });

                // iOS uses a single-cell grid, so SecondMediaView can later be stacked over
                // mediaView in the same cell.
                if (Device.RuntimePlatform == Device.iOS)
                {
                    //iOS Version
                    g_Content = new Grid
                    {
                        HorizontalOptions = LayoutOptions.FillAndExpand,
                        VerticalOptions = LayoutOptions.FillAndExpand,
                        Children =
                        {
                            mediaView
                        }
                    };

                    Content = g_Content;
                }
                else
                {
                    //ANDROID
                    androidView = new Grid
                    {
                        HorizontalOptions = LayoutOptions.FillAndExpand,
                        VerticalOptions = LayoutOptions.FillAndExpand
                    };

                    // Initial proportions only; OnSizeAllocated overwrites all row heights and
                    // column widths once the page has a size.
                    androidView.RowDefinitions.Add(new RowDefinition
                    {
                        Height = new GridLength(1, GridUnitType.Star)
                    });
                    androidView.RowDefinitions.Add(new RowDefinition
                    {
                        Height = new GridLength(2, GridUnitType.Star)
                    });
                    androidView.RowDefinitions.Add(new RowDefinition
                    {
                        Height = new GridLength(1, GridUnitType.Star)
                    });

                    androidView.ColumnDefinitions.Add(new ColumnDefinition
                    {
                        Width = new GridLength(1, GridUnitType.Absolute)
                    });
                    androidView.ColumnDefinitions.Add(new ColumnDefinition
                    {
                        Width = new GridLength(1, GridUnitType.Star)
                    });
                    androidView.ColumnDefinitions.Add(new ColumnDefinition
                    {
                        Width = new GridLength(1, GridUnitType.Absolute)
                    });

                    // Black boxes span all three columns above and below the video; mediaView sits
                    // alone in the centre cell, which is also where the Continue button is placed.
                    androidView.Children.Add(new BoxView { BackgroundColor = Color.Black }, 0, 3, 0, 1);
                    androidView.Children.Add(mediaView, 1, 2, 1, 2);
                    androidView.Children.Add(new BoxView { BackgroundColor = Color.Black }, 0, 3, 2, 3);

                    Content = androidView;
                }

                // The overlay stays up until the progress handler sees playback begin, or sees a
                // duration under 8.
                if (OverlayController != null && !OverlayController.IsOverlayVisible())
                {
                    OverlayController.ShowOverlay();
                    OverlayController.ChangeOverlayText("Please wait a moment...");
                }

                // Loads the first video one-off after 500 ms, marshalled to the main thread;
                // returning false stops the timer after a single run.
                Device.StartTimer(TimeSpan.FromMilliseconds(500), () =>
                {
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        mediaView.Url = location;
                        mediaView.AutoPlay = true;
                    });
                    return false;
                });

                //Handle Continue button
                btn_Continue.Clicked += async (object sender, EventArgs e) =>
                {
                    // Hidden first so it cannot be tapped again while the alert is open.
                    // Dismissing the alert pops back to the previous page.
                    btn_Continue.IsVisible = false;

                    await DisplayAlert("Video Buffering", "Please check your connection. Then come back and try again!", "OK");

                    await Navigation.PopAsync();
                };
            }
            catch (Exception ex)
            {

            }
        }

        /// <summary>
        /// Waits ii_Duration seconds, then shows a download overlay, and after a further 250 ms
        /// starts the second video. SecondVideoPlaying is set last, so the next progress events are
        /// handled as the second stage.
        /// </summary>
        private void CallNextVideo(double ii_Duration)
        {
            Device.StartTimer(TimeSpan.FromSeconds(ii_Duration), () =>
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    // The overlay is shown only if none is visible. It is hidden again by the next
                    // progress event from whichever view plays the second video.
                    if (OverlayController != null && !OverlayController.IsOverlayVisible())
                    {
                        OverlayController.ChangeOverlayText("Downloading Introduction Video...");
                        OverlayController.ShowOverlay();
                    }

                    Device.StartTimer(TimeSpan.FromMilliseconds(250), () =>
                    {
                            // Ios10orLower can only be true on iOS, where g_Content exists, so the
                            // new view is added over mediaView in that grid.
                            if (Ios10orLower)
                            {
                                SecondMediaView = new MediaView
                                {
                                    VerticalOptions = LayoutOptions.FillAndExpand,
                                    HorizontalOptions = LayoutOptions.FillAndExpand,
                                    BackgroundColor = Color.AliceBlue,
                                    Message = "",
                                    Padding = 0,
                                    Margin = 0,
                                    AutoPlay = true,
                                    WidthRequest = Application.Current.MainPage.Width,
                                    HeightRequest = Application.Current.MainPage.Height
                                };

                                g_Content.Children.Add(SecondMediaView);

                                SecondMediaView.Url = s_SecondUrl;
                                SecondMediaView.AutoPlay = true;

                                SecondMediaView.FadeTo(1, 250, Easing.CubicIn);

                                double i_SecondDuration = 0;

                                // Adds a two-second margin to the duration in the platform's
                                // units, then converts Android milliseconds to seconds. For
                                // example, Android 30000 gives 32000, then 32 seconds; iOS 30
                                // gives 32.
                                SecondMediaView.TimeChanged += (object sender, TimeChangedArgs e) =>
                                {
                                    i_SecondDuration = e.Duration;

                                    if (Device.RuntimePlatform == Device.Android)
                                    {
                                        i_SecondDuration = i_SecondDuration + 2000;
                                    }
                                    else
                                    {
                                        i_SecondDuration = i_SecondDuration + 2;
                                    }

                                    if (OverlayController != null && OverlayController.IsOverlayVisible())
                                    {
                                        OverlayController.HideOverlay();
                                    }

                                    if (Device.RuntimePlatform == Device.Android)
                                    {
                                        i_SecondDuration = i_SecondDuration / 1000;
                                    }

                                    // Repeated progress events do nothing after the first one;
                                    // SecondVideoCalled and Navigated together allow a single
                                    // navigation.
                                    if (!SecondVideoCalled)
                                    {
                                        SecondVideoCalled = true;

                                        if (!Navigated)
                                        {
                                            Navigated = true;
                                            NavigateToNextPage(i_SecondDuration);
                                        }
                                    }
                                };
                            }

                            else
                            {
                                // On other platforms the same view is reused by swapping its URL,
                                // and its existing handler then takes the second-stage branch.
                                mediaView.Url = s_SecondUrl;
                                mediaView.AutoPlay = true;
                            }

                        SecondVideoPlaying = true;
                        
                        return false;
                    });
                });
                return false;
            });
        }

        /// <summary>
        /// Takes a StringResult from a completed asynchronous data-access call and stores its Value
        /// as the second video URL.
        /// </summary>
        private void GetSecondAzureStorageUrlVideoCompleted(IAsyncResult result)
        {
            s_SecondUrl = data.DataAccess.GetObject<StringResult>(result).Value;
        }

        /// <summary>
        /// After ii_Duration seconds, fetches the round's questions: by survey when there is no
        /// section, otherwise by section. The timer callback waits on each API call's Result. A
        /// successful call hands off to GetGenericSurveyQuestionsCompleted; a thrown exception only
        /// shows the fault message and leaves the page where it is.
        /// </summary>
        private void NavigateToNextPage(double ii_Duration)
        {
            Device.StartTimer(TimeSpan.FromSeconds(ii_Duration), () =>
             {
                 if (currentSection == null)
                 {
                        try
                        {
                            var (success, questions) = Task.Run(async () =>
                            {
                                return await data.api.CallApiAsync<List<Bravatec.Xamarin.Forms.Generic_SurveyQuestion>>(String.Format("/v1/quiz/Questions?SurveyId={0}", currentSurvey.Id));
                            }).Result;

                            // An unsuccessful call shows the fault message and returns to the
                            // previous page.
                            if (success)
                            {
                                GetGenericSurveyQuestionsCompleted(questions);
                            }
                            else
                            {
                                Device.BeginInvokeOnMainThread(async () =>
                                {
                                    data.APIFaultMessage("Quiz/Questions");
                                    await Navigation.PopAsync();
                                });
                            }
                        }
                        catch (Exception ex)
                        {
                            data.APIFaultMessage("Quiz/Questions");
                        }
                 }
                 else 
                 {
                        try
                        {
                            // Same flow as the survey branch, but queries the current section's
                            // questions.
                            var (success, questions) = Task.Run(async () =>
                            {
                                return await data.api.CallApiAsync<List<Bravatec.Xamarin.Forms.Generic_SurveyQuestion>>(String.Format("/v1/quiz/Questions?SectionId={0}", currentSection.Id));
                            }).Result;

                            if (success)
                            {
                                GetGenericSurveyQuestionsCompleted(questions);
                            }
                            else
                            {
                                Device.BeginInvokeOnMainThread(async () =>
                                {
                                    data.APIFaultMessage("Quiz/Questions");
                                    await Navigation.PopAsync();
                                });
                            }
                        }
                        catch (Exception ex)
                        {
                            data.APIFaultMessage("Quiz/Questions");
                        }
                 }
                return false;
            });
        }

        /// <summary>
        /// An empty question list does nothing. Otherwise it POSTs the team to start the round. A
        /// first returned Id of -1 or lower, or an empty result, is treated as an existing round,
        /// so the user is told and resumes at resumeQuestion. A valid Id starts at the question
        /// with the lowest QuestionOrder. An unsuccessful call leaves the page unchanged.
        /// </summary>
        private void GetGenericSurveyQuestionsCompleted(List<Bravatec.Xamarin.Forms.Generic_SurveyQuestion> l_QuestionsForRound) 
        {
            if (l_QuestionsForRound.Count > 0) 
            {
                try
                {
                    var (success, ids) = Task.Run(async () =>
                    {
                        return await data.api.CallApiAsync<List<Bravatec.Xamarin.Forms.IdObj>>(String.Format("/v1/quiz/RoundStart?SectionId={0}", currentSection.Id), RequestMethod.POST, YourTeam);
                    }).Result;

                    if (success)
                    {
                        if (ids != null && ids.Count > 0 && ids[0].Id > -1)
                        {
                            Device.BeginInvokeOnMainThread(() =>
                            {
                                // Pushes on the main thread because this method runs from the
                                // navigation timer callback.
                                Navigation.PushAsync(new QuizSurveyQuestion(data, currentSection, l_QuestionsForRound, l_QuestionsForRound.OrderBy(o => o.QuestionOrder).First(), currentAssign, YourTeam));
                            });
                        }
                        else
                        {
                            Device.BeginInvokeOnMainThread(async () =>
                            {
                                await DisplayAlert("Resume", "The quiz will resume from when you last played this round.", "OK");
                                await Navigation.PushAsync(new QuizSurveyQuestion(data, currentSection, l_QuestionsForRound, resumeQuestion, currentAssign, YourTeam));
                            });
                        }
                    }
                }
                catch
                {
                    data.APIFaultMessage("Quiz/RoundStart");
                }
            }
        }
    }

    /// <summary>
    /// Payload of MediaView.TimeChanged; the code reads Duration as milliseconds on Android and as
    /// seconds elsewhere, and compares CurrentTime with 0.07.
    /// </summary>
    public class TimeChangedArgs : EventArgs
    {
        public double CurrentTime { get; set; }
        public double Duration { get; set; }
    }

    /// <summary>
    /// Groups a list of prize notes with a list of links.
    /// </summary>
    internal class PrizePlusMedia 
    {
        public List<Bravatec.Xamarin.Forms.GenericNotes> l_Prizes { get; set; }
        public List<Bravatec.Xamarin.Forms.GenericLink> l_Links { get; set; }
    }
}
