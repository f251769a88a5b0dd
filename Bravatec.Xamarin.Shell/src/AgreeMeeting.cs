    /*
     * Builds and runs a page where a meeting date, time and location are chosen for the appraisal
     * passed in as aav, then sent to the server. The constructor lays out a two-row grid: row 0
     * holds a scrollable form with the activity indicator stacked over it, and row 1 holds the
     * submit button. The button's click handler combines the picker values into dt_Meet and
     * requires a location. After confirmation it posts a new AppraisalAssignView with the meeting
     * details and a new status. On success it shows a summary and returns to the navigation root;
     * on failure it restores the form so the user can retry.
     */
    using System;
using System.Threading.Tasks;
using Bravatec.Xamarin.Forms;
using Xamarin.Forms;

namespace Bravatec.Xamarin.Shell
{
        public class AgreeMeeting : ContentPage
        {
        DatePickerExtended dp_Date;
        TimePickerExtended tmp_Time;
        Entry e_Location;
        DataManager data;
        /// <summary>
        /// Set by the click handler and read again for the success message, so the parsed time and
        /// the shown time always match.
        /// </summary>
        DateTime dt_Meet;
            ActivityIndicator ai_Loader;
            public AgreeMeeting(DataManager dm, AppraisalAssignView aav)
            {
            data = dm;

            // Starts hidden and stopped; it is shown only while the save request is pending.
            ai_Loader = new ActivityIndicator { HorizontalOptions = LayoutOptions.Center, VerticalOptions = LayoutOptions.Center, IsRunning = false, IsVisible = false, Color = dm.Options.ActivityIndicatorColor };

            // Row 0 takes all remaining height, and row 1 is a fixed 50 units to match the
            // button's HeightRequest.
            Grid mainGrid = new Grid
            {
                BackgroundColor = dm.Options.PageBackground,
                RowDefinitions =
                        {
                            new RowDefinition { Height = new GridLength (1, GridUnitType.Star) },
                            new RowDefinition { Height = new GridLength (50, GridUnitType.Absolute) },
                        }
            };

            ScrollView agreemeetingScroll = new ScrollView();
            StackLayout agreemeetingLayout = new StackLayout();
            agreemeetingScroll.Content = agreemeetingLayout;
            agreemeetingLayout.Children.Add(new Label { Text = "Agree Meeting with " + aav.Employee, FontSize = 26, FontAttributes = FontAttributes.Bold, TextColor = dm.Options.DarkText, HorizontalOptions = LayoutOptions.Center, VerticalOptions = LayoutOptions.Center, FontFamily = dm.Options.TextFamily, HorizontalTextAlignment = TextAlignment.Center, Margin = new Thickness(10, 10) });

            agreemeetingLayout.Children.Add(new Label { Text = "Date:", FontSize = 20, TextColor = dm.Options.DarkText, HorizontalOptions = LayoutOptions.Start, VerticalOptions = LayoutOptions.Center, FontFamily = dm.Options.TextFamily, Margin = new Thickness(10, 20, 0, 0) });

            // MinimumDate is today's date, so past days cannot be picked; the dd/MM/yyyy format
            // affects only what is displayed.
            dp_Date = new DatePickerExtended { HorizontalOptions = LayoutOptions.FillAndExpand, Format = "dd/MM/yyyy", HeightRequest = 45, MinimumDate = DateTime.Now.Date, Margin = new Thickness(10, 0), TextColor = dm.Options.DarkText, AutomationId = "apr_MeetingDatePicker"};
            agreemeetingLayout.Children.Add(dp_Date);

            agreemeetingLayout.Children.Add(new Label { Text = "Time:", FontSize = 20, TextColor = dm.Options.DarkText, HorizontalOptions = LayoutOptions.Start, VerticalOptions = LayoutOptions.Center, FontFamily = dm.Options.TextFamily, Margin = new Thickness(10, 20, 0, 0) });

            // Defaults to the current time of day, which may include seconds and fractions of a
            // second.
            tmp_Time = new TimePickerExtended() { Time = DateTime.Now.TimeOfDay, TextColor = dm.Options.DarkText, HeightRequest = 45, Margin = new Thickness(10, 0), AutomationId = "apr_MeetingTimePicker" };
            agreemeetingLayout.Children.Add(tmp_Time);

            agreemeetingLayout.Children.Add(new Label { Text = "Location:", FontSize = 20, TextColor = dm.Options.DarkText, HorizontalOptions = LayoutOptions.Start, VerticalOptions = LayoutOptions.Center, FontFamily = dm.Options.TextFamily, Margin = new Thickness(10, 20, 0, 0) });

            e_Location = new Entry { Placeholder = "Meeting place", BackgroundColor = Color.FromHex("f2f2f2"), TextColor = Color.FromRgb(64, 64, 64), PlaceholderColor = Color.FromRgb(125, 125, 125), Margin = new Thickness(10, 0), HeightRequest = 45, AutomationId = "apr_MeetingLocationEntry" };
            agreemeetingLayout.Children.Add(e_Location);

            mainGrid.Children.Add(agreemeetingScroll);
            // Added with no row given, so it shares row 0 with the scroll view; being added later,
            // it draws on top of the form.
            mainGrid.Children.Add(ai_Loader);

            Button btn = new Button()
            {
                BackgroundColor = dm.Options.ButtonBackground,
                TextColor = Color.White,
                Text = "Agree Meeting",
                CornerRadius = 0,
                HeightRequest = 50,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.Center,
                Margin = new Thickness(0, 0, 0, 0),
                AutomationId = "apr_AgreeMeetingBtn"
            };

            // Placed at column 0, row 1, below the form.
            mainGrid.Children.Add(btn, 0, 1);

            btn.Clicked += async (sender, e) =>
            {
               // TimeSpan.ToString gives hh:mm:ss, so a 14:30 pick yields the picked date as
               // yyyy-MM-dd followed by " 14:30:00"; putting the year first keeps the picker's
               // day/month display order out of the parsing.
               string str_MeetTime = dp_Date.Date.ToString("yyyy-MM-dd")  + " " + tmp_Time.Time.ToString();

                // Parsed before the location check, so dt_Meet is updated even when the submission
                // stops at the alert below.
                dt_Meet = DateTime.Parse(str_MeetTime);

                // Only the location is validated, since both pickers always hold a value.
                if(string.IsNullOrWhiteSpace(e_Location.Text))
                {
                    await DisplayAlert("Location", "Please fill in all fields", "OK");
                    return;
                }

                // The two-button DisplayAlert returns true only for "Yes"; Cancel leaves the page
                // unchanged.
                if(await DisplayAlert("Agree Meeting", "Are you sure?", "Yes", "Cancel"))
                {
                    ai_Loader.IsRunning = true;
                    ai_Loader.IsVisible = true;

                    // Disabling the button blocks a second tap from sending a duplicate request
                    // while this one is pending.
                    btn.IsEnabled = false;

                    // Copies only the identifiers and assign date from aav, then sets the fixed
                    // next status and the chosen meeting details.
                    AppraisalAssignView aav_Pass = new AppraisalAssignView
                    {
                        AppraisalId = aav.AppraisalId,
                        EmployeeMultiUserId = aav.EmployeeMultiUserId,
                        ManagerMultiUserId = aav.ManagerMultiUserId,
                        AssignDate = aav.AssignDate,
                        AppraisalStatus = "Awaiting Manager Final Comments",
                        MeetingDate = dt_Meet,
                        MeetingLocation = e_Location.Text,
                        AppraisalAssignId = aav.AppraisalAssignId,
                        LineManagerMultiUserId = aav.LineManagerMultiUserId
                    };

                    // The call is awaited so the UI thread stays free and the loader keeps
                    // animating. Item1 is the bool result from the server; a failed call counts
                    // as false.
                    var edit = (await dm.api.CallApiAsync<bool>("/v1/appraisals/ManagerMultiUserId", RequestMethod.POST, aav_Pass, null, false)).Item1;

                    // When the result is false, a message is shown and the button is enabled again.
                    if(edit)
                    {
                        // Formats as day/month and 24-hour time, e.g. 14:30; the year and seconds
                        // are not shown.
                        await DisplayAlert("Meeting Agreed", "Set for " + dt_Meet.ToString("dd/MM HH:mm") + " at " + e_Location.Text, "OK");
                        // The loader is left running here because the page is removed from the
                        // stack.
                        await Navigation.PopToRootAsync();
                    }
                    else
                    {
                        // Undoes the loader and button changes made before the request, so the
                        // form can be submitted again.
                        ai_Loader.IsRunning = false;
                        ai_Loader.IsVisible = false;
                        btn.IsEnabled = true;
                        await DisplayAlert("Agree Meeting", "The meeting could not be agreed. Please try again.", "OK");
                    }
                }
            };

            Content = mainGrid;
        }

    }
}
