/*
 * Self-registration page that collects first name, surname, email and date of birth and creates an
 * account through a stored procedure call. The constructor starts an employee prompt that can pop
 * the page, builds a three-row grid (header images, scrolling form, Register button) and wires the
 * email check and the Register handler. The form controls are read back by child index, and a
 * RegisterPressed flag blocks repeat submissions while a call is in flight. The procedure's
 * callback posts its alerts and navigation to the main thread, popping the page on success and
 * re-enabling Register on failure.
 */
using System;

using Xamarin.Forms;
using Bravatec.Xamarin.Forms;

namespace Bravatec.Xamarin.Shell
{
    public class RegistrationPage : ContentPage
    {
        /// <summary>
        /// Set when a registration call is sent; it is cleared only on failure, because on success
        /// the page is popped.
        /// </summary>
        private bool RegisterPressed;
        private readonly Options options;

        /// <summary>
        /// The DataManager supplies the session id and data access used by the Register handler;
        /// the options supply colours, sizes, images and the application id.
        /// </summary>
        public RegistrationPage(DataManager dm, Options o_options)
        {
            options = o_options;

            // Not awaited, so the employee prompt runs while the rest of the constructor goes on
            // building the page.
            EmployeeCheck();

            Grid grid = new Grid();
            grid.RowSpacing = 0;
            grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });
            grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
            // Row 0 sizes to the header images, row 1 takes the remaining height for the form, and
            // row 2 is fixed at 55 to match the button's HeightRequest.
            grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(55, GridUnitType.Absolute) });

            // Shared top margin that spaces each field heading from the control above it.
            Thickness labeltopMargin = new Thickness(0, 20, 0, 5);

            // Banner and logo are both added to cell (0,0), so the SVG logo is drawn centred over
            // the stretched banner.
            grid.Children.Add(new FFImageLoading.Forms.CachedImage
            {
                Source = options.LandingHeaderBanner,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                HeightRequest = options.LandingLogoHeight,
                Aspect = Aspect.Fill,
                Margin = 0
            }, 0, 0);

            grid.Children.Add(new FFImageLoading.Svg.Forms.SvgCachedImage
            {
                Source = options.LandingHeaderLogo,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
                HeightRequest = options.LandingLogoHeight,
                Aspect = Aspect.AspectFit,
                Margin = options.LandingLogoMargin
                
            }, 0, 0);

            // Child order here is relied on below: 0 intro, 1 and 2 first name, 3 and 4 surname, 5
            // and 6 email, 7 and 8 date of birth.
            StackLayout stackLayout = new StackLayout()
            {
                Padding = new Thickness(20),
                Spacing = 5,
                Children =
                {
                    new Label
                    {
                        Text = "To register, please fill out the details below:",
                        TextColor = options.DarkText,
                        FontSize = options.LargeTextSize,
                        HorizontalTextAlignment = TextAlignment.Start
                    },
                    new Label
                    {
                        Margin = labeltopMargin,
                        Text = "First Name",
                        TextColor = options.DarkText,
                        FontSize = options.LargeTextSize,
                        HorizontalTextAlignment = TextAlignment.Start,
                        VerticalTextAlignment = TextAlignment.End,
                        FontAttributes = FontAttributes.Bold
                    },
                    new Entry
                    {
                        HeightRequest = 40,
                        MaxLength = 50,
                        BackgroundColor = options.InputBackgroundColor
                    },
                    new Label
                    {
                        Margin = labeltopMargin,
                        Text = "Surname",
                        TextColor = options.DarkText,
                        FontSize = options.LargeTextSize,
                        HorizontalTextAlignment = TextAlignment.Start,
                        VerticalTextAlignment = TextAlignment.End,
                        FontAttributes = FontAttributes.Bold
                    },
                    new Entry
                    {
                        HeightRequest = 40,
                        MaxLength = 50,
                        BackgroundColor = options.InputBackgroundColor
                    },
                    new StackLayout
                    {
                        Margin = labeltopMargin,
                        Orientation = StackOrientation.Horizontal,
                        Spacing = 10,
                        Children =
                        {
                            new Label
                            {
                                Text = "Email",
                                TextColor = options.DarkText,
                                FontSize = options.LargeTextSize,
                                HorizontalTextAlignment = TextAlignment.Start,
                                VerticalTextAlignment = TextAlignment.End,
                                FontAttributes = FontAttributes.Bold
                            },
                            new Label
                            {
                                Text = "This will be your username",
                                Margin = new Thickness(0,0,0,2),
                                TextColor = options.DarkText,
                                FontSize = options.SmallTextSize,
                                HorizontalTextAlignment = TextAlignment.Start,
                                VerticalTextAlignment = TextAlignment.End,
                                FontAttributes = FontAttributes.Italic
                            }
                        }
                    },
                    new Entry
                    {
                        HeightRequest = 40,
                        BackgroundColor = options.InputBackgroundColor
                    },
                    new StackLayout
                    {
                        Margin = labeltopMargin,
                        Orientation = StackOrientation.Horizontal,
                        Spacing = 10,
                        Children =
                        {
                            new Label
                            {
                                // The hint beside this heading matches the password the Register
                                // handler builds from the picked date.
                                Text = "Date of Birth",
                                TextColor = options.DarkText,
                                FontSize = options.LargeTextSize,
                                HorizontalTextAlignment = TextAlignment.Start,
                                VerticalTextAlignment = TextAlignment.End,
                                FontAttributes = FontAttributes.Bold
                            },
                            new Label
                            {
                                Text = "This will be your password",
                                Margin = new Thickness(0,0,0,2),
                                TextColor = options.DarkText,
                                FontSize = options.SmallTextSize,
                                HorizontalTextAlignment = TextAlignment.Start,
                                VerticalTextAlignment = TextAlignment.End,
                                FontAttributes = FontAttributes.Italic
                            }
                        }
                    },
                    new DatePicker
                    {
                        HeightRequest = 40,
                        Format = "dd / MM / yyyy",
                        MaximumDate = DateTime.Today.AddYears(-16),
                        MinimumDate = DateTime.Today.AddYears(-150),
                        BackgroundColor = options.InputBackgroundColor
                    }
                }
            };
            // Casts by position, so inserting or reordering children above shifts these indices
            // and breaks the casts or reads the wrong field.
            Entry e_Email = ((Entry)stackLayout.Children[6]);
            Entry e_FirstName = ((Entry)stackLayout.Children[2]);
            Entry e_Surname = ((Entry)stackLayout.Children[4]);
            // The picker only allows dates between 150 and 16 years before today, so someone under
            // 16 cannot enter their own birth date.
            DatePicker dp_DoB = ((DatePicker)stackLayout.Children[8]);
            // Only warns on leaving the field; it does not block input, and the Register handler
            // repeats the email check itself.
            e_Email.Unfocused += (object sender, FocusEventArgs e) =>
            {
                if (!e_Email.Text.IsValidEmail())
                    DisplayAlert("Invalid", "The Email is not valid. Please enter a valid email to continue.", "Ok");
            };

            // Only the form scrolls; the header row and the button row stay in place.
            ScrollView scrollView = new ScrollView { Content = stackLayout };

            // EndAndExpand together with the fixed 55 height keeps the button filling the bottom
            // row.
            Button btn_Register = new Button
            {
                Text = "Register",
                TextColor = options.ButtonText,
                BackgroundColor = options.ButtonBackground,
                VerticalOptions = LayoutOptions.EndAndExpand,
                CornerRadius = 0,
                HeightRequest = 55,
                FontSize = options.LargeTextSize,
            };
            // Pressed rather than Clicked, so the handler runs as soon as the button goes down.
            btn_Register.Pressed += (object sender, EventArgs e) =>
            {
                // Ignores further presses while a registration call is outstanding, preventing
                // duplicate accounts from repeated taps.
                if (RegisterPressed == true)
                    return;

                // The date of birth is not checked because the picker always holds a date within
                // its range; only the email and the two names are validated.
                if (e_Email.Text.IsValidEmail() && !string.IsNullOrWhiteSpace(e_FirstName.Text) && !string.IsNullOrWhiteSpace(e_Surname.Text))
                {
                    // Set before the call so a second press during the request is rejected by the
                    // guard above.
                    RegisterPressed = true;

                    // Names and email are trimmed before sending; the password is the birth date
                    // as two-digit day, two-digit month and four-digit year with no separators,
                    // matching the picker's display minus the spaces and slashes.
                    dm.DataAccess.CallProcedure(dm.SessionId, "Create_Multiusers", new System.Collections.Generic.List<Param>()
                    {
                        new Param("Firstname", e_FirstName.Text.Trim()),
                        new Param("Surname", e_Surname.Text.Trim()),
                        new Param("UserName", e_Email.Text.Trim()),
                        new Param("Password", dp_DoB.Date.ToString("ddMMyyyy")),
                        new Param("Active", 1),
                        new Param("StartDate", "DateTime", DateTime.Now, "Input"),
                        new Param("CreateId", "int", options.ApplicationId, "Input"),
                        new Param("MultiId", "int", 125867, "Input"),
                        new Param("MultiUserId", "int", null, "Input")
                    }, result =>
                    {
                        // Any exception while reading the result falls through to the catch, which
                        // reports failure and re-enables Register.
                        try
                        {
                            // Reading the result as a StringResult is what decides success here;
                            // its value is not used afterwards.
                            StringResult objResult = dm.DataAccess.GetObject<StringResult>(result);
                            // Alerts and navigation are posted to the main thread so they don't
                            // depend on the thread the callback runs on.
                            Device.BeginInvokeOnMainThread(() =>
                            {
                                // Repeats the exact username and password strings that were sent
                                // so the user can log in with them.
                                DisplayAlert("Success!", "You have successfully created an account. Please log in with Username: " + e_Email.Text.Trim() + " and Password: " + dp_DoB.Date.ToString("ddMMyyyy"), "OK");
                                // Leaves the page on success, which is why RegisterPressed is not
                                // reset on this path.
                                Navigation.PopAsync();
                            });
                        }
                        catch
                        {
                            Device.BeginInvokeOnMainThread(() =>
                            {
                                DisplayAlert("Sorry", "There was an error registering.", "OK");
                                // Reset on the main thread alongside the alert so the user can
                                // correct details and try again.
                                RegisterPressed = false;
                            });
                        }
                    });
                }
                else
                    DisplayAlert("Warning", "Please make sure all fields are completed and that your email is valid.", "Ok");
            };

            // Form goes in the star-sized middle row and the button in the fixed bottom row.
            grid.Children.Add(scrollView, 0, 1);
            grid.Children.Add(btn_Register, 0, 2);

            Content = grid;
        }

        /// <summary>
        /// Asks whether the user is an employee; answering Yes explains that an account already
        /// exists and pops this page, while No leaves registration open.
        /// </summary>
        private async void EmployeeCheck()
        {
            // Shown through the application's main page rather than this page, since it starts
            // from the constructor before this page's content is set.
            if (await Application.Current.MainPage.DisplayAlert("Employee?", "Are you an employee of " + options.BrandingName + "?", "Yes", "No"))
            {
                await DisplayAlert("Account Exists", "You already have an account if you don't know your login please speak to your manager.", "Ok");
                // Awaited after the explanation alert, so the page closes only once the user
                // dismisses it.
                await Navigation.PopAsync();
            }
        }
    }
}
