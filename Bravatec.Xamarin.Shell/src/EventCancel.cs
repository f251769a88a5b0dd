/*
 * Collects a user's reason for cancelling or not attending an event and sends it to the server.
 * The constructor builds a three-row grid with a prompt, an auto-height editor and a submit
 * button. The button's click handler checks the text, posts it as a NotAttending body, and awaits
 * the API call on a pool thread. If Item1 of the result is true, it sets the course's Cancelled
 * property to 1 and returns to the navigation root. If not, it shows an error and the user stays
 * on the page.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Bravatec.Core.Models.Api.Event;
using Bravatec.Xamarin.Forms;
using Bravatec.Xamarin.Forms.Menu;
using Xamarin.Forms;

namespace Bravatec.Xamarin.Shell
{
    public class EventCancel : MenuContainerPage
    {
        DataManager DataManager;
        /// <summary>
        /// Stays empty until a submit passes the blank-text check, then holds the text that was
        /// sent.
        /// </summary>
        internal string s_reason;
        Bravatec.Xamarin.Forms.EditorAutoHeight e_reason;
        /// <summary>
        /// Its Id is sent to the server, and its Cancelled property is changed in place after a
        /// successful submit.
        /// </summary>
        Course ev;

        /// <summary>
        /// A cancel type of 1 selects the booking-cancellation wording, and any other value selects
        /// the not-attending prompt.
        /// </summary>
        public EventCancel(DataManager dataManager, Course course, int i_CancelType)
            : base(false)
        {
            DataManager = dataManager;
            ev = course;
            s_reason = "";
            // The page's background is only replaced when an image is configured.
            if (DataManager.Options.BackgroundImage != null)
                this.BackgroundImageSource = DataManager.Options.BackgroundImage;
            NavigationPage.SetHasBackButton(this, DataManager.Options.ShowNavbarButtons);
            NavigationPage.SetHasNavigationBar(this, DataManager.Options.ShowNavBarMenu);

            // The rows are a fixed 70 units for the prompt, a star row that gives the editor all
            // leftover height, and an auto row sized to the button.
            Grid grid = new Grid
            {
                Padding = 5,
                RowDefinitions =
                {
                    new RowDefinition() { Height = new GridLength(70, GridUnitType.Absolute)},
                    new RowDefinition() { Height = new GridLength(1, GridUnitType.Star)},
                    new RowDefinition() { Height = new GridLength(1, GridUnitType.Auto)}
                }
            };
            //Add label to top row
            Frame topFrame = new Frame
            {
                Content = new Label
                {
                    FontSize = dataManager.Options.PrimaryTextSize,
                    FontFamily = dataManager.Options.TextFamily
                },
                Padding = new Thickness(5, 20, 5, 5),
                HasShadow = false
            };
            // For example, with type 1 and an event label of "Class", the prompt reads
            // "...cancelling your Class booking."
            if (i_CancelType == 1)
                ((Label)topFrame.Content).Text = "Please provide a reason for you cancelling your " + dataManager.Options.EventLabelText + " booking.";
            else
                ((Label)topFrame.Content).Text = "Please provide the reason you will not be attending:";
            grid.Children.Add(topFrame, 0, 0);

            //Add editor to middle row
            e_reason = new Bravatec.Xamarin.Forms.EditorAutoHeight
            {
                FontSize = 16,
                BackgroundColor = DataManager.Options.iOSEditorBackground,
                Keyboard = Keyboard.Create(KeyboardFlags.CapitalizeSentence),
                AutomationId = "evnts_cancel_ReasonEditor"
            };
            grid.Children.Add(e_reason, 0, 1);

            //Add submit to bottom row
            BackgroundButton btn_SubmitCancelEvent = new BackgroundButton
            {
                FontFamily = this.DataManager.Options.TextFamily,
                FontSize = this.DataManager.Options.LargeTextSize,
                BackgroundColor = this.DataManager.Options.MainButtonBackground,
                TextColor = this.DataManager.Options.MainButtonText,
                CornerRadius = this.DataManager.Options.MainButtonBorders,
                Text = "Submit Reason",
                AutomationId = "evnts_cancel_SubmitBtn"
            };
            btn_SubmitCancelEvent.Clicked += btn_SubmitCancelEvent_Clicked;
            grid.Children.Add(btn_SubmitCancelEvent, 0, 2);

            this.Content = grid;
        }

        async void btn_SubmitCancelEvent_Clicked(object sender, EventArgs e)
        {
            // The null-conditional also covers a missing editor, so null, empty and
            // whitespace-only text such as "   " all get an alert and send nothing.
            if (string.IsNullOrWhiteSpace(e_reason?.Text))
            {
                await DisplayAlert("No reason given", "Please give a reason for cancelling", "OK");
                return;
            }
            s_reason = e_reason.Text;
            try
            {
                var notAttending = new NotAttending
                {
                    EventCourseId = (int)ev.Id,
                    Reason = s_reason
                };

                // The call is run on a pool thread and awaited, so the UI thread stays responsive
                // while the server answers.
                var tplResponse = await Task.Run(async () =>
                {
                    // This posts the NotAttending object as the request body, and the returned
                    // tuple's Item1 decides success below.
                    return await DataManager.api.CallApiAsync<object>("/v1/events/NotAttendingEvent", Bravatec.Xamarin.Forms.RequestMethod.Post, notAttending, null, false);
                });
                // Item1 marks a successful call; when it is false nothing changes locally and an
                // error is shown.
                if (tplResponse.Item1)
                {
                    // The Exists check guarantees that FirstOrDefault finds a match, so the
                    // assignment never hits null. Only the first property named Cancelled is set,
                    // and none is added if absent.
                    if (ev.Properties.Exists(a => a.Name.ToString() == "Cancelled"))
                        ev.Properties.Where(c => c.Name.ToString() == "Cancelled").FirstOrDefault().Value = 1;
                    await DisplayAlert("Notice", "You have successfully submitted a reason for cancelling your " + DataManager.Options.EventLabelText + " booking", "OK");
                    // This runs only after the notice is dismissed, and it returns to the root
                    // page rather than the previous one.
                    await Navigation.PopToRootAsync();
                }
                else
                {
                    await DisplayAlert("Error", "Your reason could not be submitted. Please try again.", "OK");
                }
            }
            catch (Exception ex)
            {
                ex.ToString();
                return;
            }
        }
    }

    /// <summary>
    /// This is the request body for the not-attending call: the course id and the user's reason
    /// text.
    /// </summary>
    public class NotAttending
    {
        public int EventCourseId { get; set; }
        public string Reason { get; set; }
    }

}
