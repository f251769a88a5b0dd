/*
 * Shows the signed-in user's shifts for the next four weeks as a scrolling list of day headings,
 * each followed by that day's shifts. Each time the page appears it asks the API for the range
 * from today to 28 days later. On success it rebuilds the label stack from scratch. On failure it
 * returns early, so the labels shown before stay on screen.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Bravatec.Xamarin.Forms.Menu;
using Xamarin.Forms;

namespace Bravatec.Xamarin.Shell
{
    /// <summary>
    /// The user's rota: their shifts over the next four weeks (/v1/rota), grouped by day.
    /// </summary>
    public class RotaCalender : MenuContainerPage
    {
        /// <summary>
        /// One shift: when, where and in which role.
        /// </summary>
        public class RotaShift
        {
            public DateTime Start { get; set; }
            public DateTime End { get; set; }
            public string Location { get; set; }
            public string Role { get; set; }
        }

        readonly DataManager DataManager;
        readonly StackLayout sl_Days = new StackLayout { Padding = 15, Spacing = 10 };

        public RotaCalender(DataManager dataManager) : base(false)
        {
            DataManager = dataManager;
            Title = "Rotas";
            BackgroundColor = dataManager.Options.PageBackground;
            Content = new ScrollView { Content = sl_Days };
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();
            var from = DateTime.Today;
            var (ok, shifts) = await DataManager.api.CallApiAsync<List<RotaShift>>($"/v1/rota?From={from:yyyy-MM-dd}&To={from.AddDays(28):yyyy-MM-dd}");
            if (!ok)
            {
                DataManager.APIFaultMessage("Rota");
                return;
            }

            // Cleared only after a successful call, so a page that appears again does not stack a
            // second copy of the labels.
            sl_Days.Children.Clear();
            if (shifts.Count == 0)
            {
                sl_Days.Children.Add(new Label { Text = "You have no shifts in the next four weeks", TextColor = DataManager.Options.DarkText });
            }
            // Sorting before grouping keeps the days in date order and the shifts in start order
            // within each day. The key is Start.Date, so a shift that runs past midnight is listed
            // under the day it starts.
            foreach (var day in shifts.OrderBy(s => s.Start).GroupBy(s => s.Start.Date))
            {
                sl_Days.Children.Add(new Label { Text = day.Key.ToString("dddd dd MMMM"), FontAttributes = FontAttributes.Bold, TextColor = DataManager.Options.DarkText });
                foreach (var shift in day)
                {
                    sl_Days.Children.Add(new Label { Text = $"{shift.Start:HH:mm} - {shift.End:HH:mm}  {shift.Role} {shift.Location}", TextColor = DataManager.Options.DarkText });
                }
            }
        }
    }
}
