/*
 * Shows a "How To Play" page for the quiz. The constructor puts a spinner inside a padded scroll
 * view and starts GetGuidelines without waiting for it. GetGuidelines posts to the guidelines
 * endpoint on a background task, stores the returned note and document list, and then calls
 * DrawPage. DrawPage switches to the main thread, turns each '~'-separated section of the note
 * into a label, places the next help image before each header section, and replaces the spinner
 * with the finished stack. If the call reports failure, the spinner stays. An exception is
 * reported through APIFaultMessage.
 */
using System;
using System.Threading.Tasks;
using Bravatec.Xamarin.Forms;
using Bravatec.Xamarin.Forms.Menu;
using FFImageLoading.Forms;
using Xamarin.Forms;
using System.Collections.Generic;
using System.Linq;

namespace Bravatec.Xamarin.Shell
{
    public class QuizGuidelines : MenuContainerPage
    {
        private DataManager dataManager;
        private Options Options;
        GenericNotes gn_Current;
        StackLayout sl_HowToPlay;
        ActivityIndicator ai_Loader;
        List<Documents> l_HelpImages = new List<Documents>();
        private ScrollView g_main = new ScrollView();

        public QuizGuidelines(DataManager dm) : base(false)
        {
            dataManager = dm;
            this.Options = dm.Options;
            BackgroundColor = dm.Options.QuizPrimaryBGColor;
            Title = "How To Play";
            // The navigation bar is shown only when running on iOS.
            NavigationPage.SetHasNavigationBar(this, Device.RuntimePlatform == "iOS" ? true : false);
            g_main = new ScrollView { Padding = 20 };
            sl_HowToPlay = new StackLayout { Orientation = StackOrientation.Vertical, Spacing = 25 };
            ai_Loader = new ActivityIndicator
            {
                IsVisible = true,
                IsRunning = true,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
                Margin = new Thickness(0, 20),
                Color = dm.Options.ActivityIndicatorColor
            };
            g_main.Content = ai_Loader;
            // GetGuidelines is async void, so the constructor goes on and sets the spinner as page
            // content before any data arrives.
            GetGuidelines();
            Content = g_main;
        }

        private async void GetGuidelines()
        {
            try
            {
                // The request and the parsing run on the thread pool. An exception thrown inside
                // comes back through the await and is caught below.
                await Task.Run(async () =>
                {
                    (bool success, Quiz_Guidelines r_return) = Task.Run<(bool success, Quiz_Guidelines r_return)>(async () =>
                      {

                          return await dataManager.api.CallApiAsync<Quiz_Guidelines>("/v1/Quiz/Guidelines", RequestMethod.POST, null, null);
                      }).Result;

                    if (success)
                    {
                        r_return.gn_Current.Note.Replace("\\n", "\n");
                        // The fields are assigned before DrawPage is called, because DrawPage
                        // reads them rather than taking parameters.
                        this.gn_Current = r_return.gn_Current;
                        // The images are kept in the order the response lists them, since DrawPage
                        // matches them to headers by position.
                        this.l_HelpImages = r_return.l_Documents.ToList();
                        DrawPage();
                    }
                });
            }
            catch (Exception)
            {
                dataManager.APIFaultMessage("Guidelines");
            }
        }

        private void DrawPage()
        {
            // DrawPage is reached from a background task, so every change to the views is posted
            // to the main thread.
            Device.BeginInvokeOnMainThread(() =>
            {
                // Splitting on '~' drops empty pieces. For example, "header-Rules~Be
                // quick~~header-Scoring" gives three sections.
                var arr_HowToPlayText = gn_Current.Note.Split(new[] { '~' }, StringSplitOptions.RemoveEmptyEntries).ToList();
                int i = 0;
                foreach (var text in arr_HowToPlayText)
                {
                    Documents doc = null;
                    // The counter i advances only on header sections, so image n goes with header
                    // n. With two images and three headers, the third header gets no image.
                    if (l_HelpImages.Count > i)
                    {
                        doc = l_HelpImages[i];
                    }
                    // The header test ignores case, so "Header-" and "HEADER-" both count.
                    var isHeader = text.ToLower().StartsWith("header");

                    var formattedText = text;
                    if (isHeader)
                    {
                        if (doc != null)
                        {
                            sl_HowToPlay.Children.Add(new CachedImage
                            {
                                Source = doc.AzureUrl,
                                VerticalOptions = LayoutOptions.Center,
                                HorizontalOptions = LayoutOptions.Center,
                                Margin = new Thickness(0,10)
                            });
                        }
                        i++;
                        // The text after "header-", which is 7 characters, is kept. "Header-Rules"
                        // becomes "Rules", keeping its original case, because only the search uses
                        // the lowered copy.
                        formattedText = text.Substring(text.ToLower().IndexOf("header-") + 7);
                    }

                    sl_HowToPlay.Children.Add(new Label
                    {
                        Text = formattedText.Replace("\\n", "\n"),
                        FontSize = isHeader ? 22 : 16,
                        TextColor = dataManager.Options.QuizPrimaryColor,
                        HorizontalOptions = LayoutOptions.Center,
                        FontAttributes = isHeader ? FontAttributes.Bold : FontAttributes.None,
                        HorizontalTextAlignment = TextAlignment.Center
                    });
                }
                // Swapping the scroll view's content removes the spinner and shows all sections at
                // once.
                g_main.Content = sl_HowToPlay;
            });
        }
    }
}
