/*
 * Shows a document fetched by URL, collects a missing email address, and checks whether the
 * current user has agreed to the latest terms. ViewDocument asks the API for a document URL, then
 * shows jpg, png and jpeg files in a cached image view (opening them externally on Android) and
 * hands other types to the system launcher before popping itself. PersonalDetails is a modal form
 * whose Save path asks for confirmation, validates the email, calls a stored procedure and then
 * pops the modal, running an optional forced callback. TermsManager chains up to three API calls,
 * waiting on each one synchronously, and reports outcomes through its TermsCompleted or
 * TermsAgreedCompleted handlers. The remaining types are small reusable views and data holders
 * used by these pages.
 */
using Bravatec.Xamarin.Forms;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
namespace Bravatec.Xamarin.Shell
{
    public class ViewDocument : ContentPage
    {
        IDevice _IDevice;
        /// <summary>
        /// Resolved from DependencyService on first access and cached in _IDevice, so later reads
        /// reuse the same instance.
        /// </summary>
        public IDevice IDevice { get { return _IDevice == null ? _IDevice = DependencyService.Get<IDevice>() : _IDevice; } }
        DataManager DataManager;
        Documents _document;
        string _azureUrl;
        string s_PublicBackNavImageUrl;
        Grid mainGrid;
        Grid backNavigationGrid;
        ActivityIndicator indicator;
        /// <summary>
        /// The page starts with only a running spinner; GetUrl is started without being awaited, so
        /// the constructor returns before any content exists and Render fills the grid later.
        /// </summary>
        public ViewDocument(DataManager dataManager, Documents document)
        {
            DataManager = dataManager;
            _document = document;
            BackgroundColor = dataManager.Options.PageBackground;
            Title = document.FileName;
            // The navigation back button is shown only on iOS; on the other paths the page leaves
            // through Return or the error alert.
            NavigationPage.SetHasBackButton(this, Device.RuntimePlatform == Device.iOS);
            NavigationPage.SetHasNavigationBar(this, true);
            mainGrid = new Grid { RowSpacing = 0, ColumnSpacing = 0 };
            indicator = new ActivityIndicator { IsRunning = true, IsEnabled = true, IsVisible = true, Color = dataManager.Options.ActivityIndicatorColor, VerticalOptions = LayoutOptions.Center, HorizontalOptions = LayoutOptions.Center };
            mainGrid.Children.Add(indicator);
            Content = mainGrid;
            GetUrl();
        }
        async void GetUrl()
        {
            // The Filename argument joins the document id and file name with an underscore, e.g.
            // id 42 and "report.pdf" give "42_report.pdf". Item2 of the result holds the returned
            // dictionary.
            var t_result = await DataManager.api.CallApiAsync<Dictionary<string, string>>("/v1/news/AzureUrl?ContainerName=documents&Filename=" + _document.DocumentId.ToString() + "_" + _document.FileName);
            var urlUpdated = t_result.Item2;
            // Only the first entry's value is used; an empty dictionary yields "", which
            // GetUrlComplete treats as nothing to show.
            var result = urlUpdated.Count > 0 ? urlUpdated.First().Value : "";
            GetUrlComplete(result);
        }
        void GetUrlComplete(string urlResult)
        {
            try
            {
                // A blank URL, or a page that Return has already popped, just hides the spinner
                // and stops without rendering.
                if (string.IsNullOrWhiteSpace(urlResult) || _returned)
                {
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        indicator.IsVisible = false;
                    });
                    return;
                }
                // Only spaces are escaped, and only on iOS, e.g. "a b.pdf" becomes "a%20b.pdf";
                // all other characters pass through unchanged.
                if (Device.RuntimePlatform == Device.iOS)
                {
                    _azureUrl = urlResult.Replace(" ", "%20");
                }
                else
                {
                    _azureUrl = urlResult;
                }
                Device.BeginInvokeOnMainThread(Render);
            }
            catch
            {
            }
        }
        /// <summary>
        /// Returns the text after the last dot, e.g. "photo.backup.JPG" gives "JPG", which Render
        /// lowercases to "jpg". A blank name or one without a dot gives "", and a name ending in a
        /// dot also gives "".
        /// </summary>
        string GetFileType()
        {
            if (!string.IsNullOrWhiteSpace(_document.FileName) && _document.FileName.Contains("."))
                return _document.FileName.Split('.').LastOrDefault();
            return "";
        }
        void Render()
        {
            Device.BeginInvokeOnMainThread(async () =>
            {
                var fileType = GetFileType().ToLower();
                // Only these three extensions are shown in the app; every other value, including
                // "", goes to the launcher branch below.
                if (fileType == "jpg" || fileType == "png" || fileType == "jpeg")
                {
                    // With no stored URL the user is told the image failed and the page is popped
                    // before any view is built.
                    if (_azureUrl == null)
                    {
                        await DisplayAlert("Error", "Unable to load image", "Back");
                        await Navigation.PopAsync();
                        return;
                    }
                    // On Android the image is handed to the OS to open outside the app, and the
                    // page pops itself one second later through Return.
                    if (Device.RuntimePlatform == Device.Android)
                    {
                        Device.OpenUri(new Uri(_azureUrl));
                        // Returning false from the timer callback makes it run once only.
                        Device.StartTimer(TimeSpan.FromMilliseconds(1000), () =>
                        {
                            Return();
                            return false;
                        });
                    }
                    else
                    {
                        CachedImageExtended image = new CachedImageExtended
                        {
                            HorizontalOptions = LayoutOptions.Center,
                            VerticalOptions = LayoutOptions.Center,
                            Source = ImageSource.FromUri(new Uri(_azureUrl))
                        };
                        // A long press offers a single "Save to gallery" action; any other choice,
                        // including Cancel, does nothing. The image is saved by building a fresh
                        // source from the same URL, and any exception is shown as an alert.
                        image.LongPress += (sender, e) =>
                        {
                            Device.BeginInvokeOnMainThread(async () =>
                            {
                                var choice = await DisplayActionSheet("Options", "Cancel", null, "Save to gallery");
                                if (choice != "Save to gallery")
                                    return;
                                try
                                {
                                    IDevice.SaveImageSourceToDevice(ImageSource.FromUri(new Uri(_azureUrl)));
                                }
                                catch
                                {
                                    await DisplayAlert("Notice", "Unable to save image to gallery.", "Close");
                                }
                            });
                        };
                        mainGrid.Children.Add(image);
                        // The spinner is removed one second after the image view is added, whether
                        // or not the image has finished loading by then.
                        Device.StartTimer(TimeSpan.FromMilliseconds(1000), () =>
                        {
                            mainGrid.Children.Remove(indicator);
                            return false;
                        });
                    }
                }
                else
                {
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        // The launcher task is not awaited and its result is ignored; the page is
                        // popped one second later whether or not the document opened.
                        global::Xamarin.Essentials.Launcher.TryOpenAsync(new Uri(_azureUrl, UriKind.Absolute));
                    });
                    Device.StartTimer(TimeSpan.FromMilliseconds(1000), () =>
                    {
                        Return();
                        return false;
                    });
                }
            });
        }
        /// <summary>
        /// Set once by Return, so the page is popped at most once; GetUrlComplete also reads it so
        /// a URL that arrives after the page was left does not render.
        /// </summary>
        bool _returned;
        void Return()
        {
            if (_returned)
                return;
            _returned = true;
            Device.BeginInvokeOnMainThread(() =>
            {
                Navigation.PopAsync();
            });
        }
    }
    /// <summary>
    /// Plain holder pairing a name and input view with a required flag; Name starts as "" and
    /// nothing is validated.
    /// </summary>
    public class EntryItem
    {
        string _name = "";
        View _input;
        bool _required;
        public EntryItem()
        {
        }
        public string Name { get => _name; set { _name = value; } }
        public View Input { get => _input; set { _input = value; } }
        public bool Required { get => _required; set { _required = value; } }
    }
    /// <summary>
    /// Builds its own 40-unit header row from a coloured bar, a centred title, and a back arrow
    /// that calls Hide, above a scrolling form in the remaining space.
    /// </summary>
    public class PersonalDetails : Bravatec.Xamarin.Forms.Menu.MenuContainerPage
    {
        DataManager DataManager;
        Grid _mainGrid;
        StackLayout _layout;
        DescriptionEntry _emailEntry;
        Details _details;
        Button _save;
        /// <summary>
        /// True only when a callback was passed in; Hide then invokes it after requesting the modal
        /// pop.
        /// </summary>
        bool Forced { get { return _forcedCallback != null; } }
        Delegate<Object> _forcedCallback;
        public PersonalDetails(DataManager dataManager, Details details = null, Delegate<Object> forcedCallback = null) : base(false)
        {
            DataManager = dataManager;
            _forcedCallback = forcedCallback;
            // Null details become a new Details whose Email is unset, so the email field below is
            // shown.
            _details = details ?? new Details();
            Title = "Personal details";
            BackgroundColor = dataManager.Options.PageBackground;
            if (dataManager.Options.BackgroundImage != null)
                BackgroundImageSource = dataManager.Options.BackgroundImage;
            _mainGrid = new Grid
            {
                BackgroundColor = dataManager.Options.PageBackground,
                RowDefinitions =
                {
                    new RowDefinition{Height=new GridLength(40) },
                    new RowDefinition{ Height=new GridLength(1, GridUnitType.Star) }
                },
                RowSpacing = 0
            };
            _mainGrid.Children.Add(new BoxView { BackgroundColor = DataManager.Options.NavBarBackground }, 0, 0);
            _mainGrid.Children.Add(new Label { Text = Title, TextColor = DataManager.Options.NavBarText, VerticalOptions = LayoutOptions.Center, VerticalTextAlignment = TextAlignment.Center, HorizontalOptions = LayoutOptions.Center, HorizontalTextAlignment = TextAlignment.Center }, 0, 0);
            var toTap = new TapGestureRecognizer { Command = new Command((obj) => { Hide(); }) };
            _mainGrid.Children.Add(new Image
            {
                Source = ImageSource.FromResource("Bravatec.Xamarin.Shell.Images.BackArrow.png"),
                HorizontalOptions = LayoutOptions.Start,
                HeightRequest = 40,
                WidthRequest = 40,
                BackgroundColor = Color.Transparent,
                Aspect = Aspect.AspectFit,
                GestureRecognizers = { toTap }
            }, 0, 0);
            // This transparent 40x40 box sits over the arrow in the same cell and shares its tap
            // recognizer, so taps on it also call Hide.
            _mainGrid.Children.Add(new BoxView
            {
                HeightRequest = 40,
                WidthRequest = 40,
                HorizontalOptions = LayoutOptions.Start,
                BackgroundColor = Color.Transparent,
                GestureRecognizers = { toTap }
            }, 0, 0);
            _layout = new StackLayout
            {
                Padding = 10
            };
            var notCompleted = new Label { Text = "Your account does not appear to be complete. Please provide us with the information below to access all of the features of our app!", TextColor = dataManager.Options.DarkText, Margin = new Thickness(0, 5) };
            _layout.Children.Add(notCompleted);
            // The email field exists only when the details have no email; otherwise _emailEntry
            // stays null and Save does nothing.
            if (string.IsNullOrWhiteSpace(_details.Email))
            {
                _emailEntry = new DescriptionEntry(DataManager) { Entry = new Entry { TextColor = dataManager.Options.DarkText }, Description = "Email", Required = true };
                _layout.Children.Add(_emailEntry);
            }
            _save = new Button { Text = HelperMethods.GetTranslationText("Save", DataManager), BackgroundColor = DataManager.Options.ButtonBackground, TextColor = DataManager.Options.ButtonText, BorderRadius = 0, HeightRequest = 40 };
            _save.Clicked += SaveClicked;
            _layout.Children.Add(_save);
            _mainGrid.Children.Add(new ScrollView { Content = _layout }, 0, 1);
            Content = _mainGrid;
        }
        /// <summary>
        /// Asks for confirmation first; choosing Cancel returns without saving.
        /// </summary>
        void SaveClicked(object sender, EventArgs e)
        {
            Device.BeginInvokeOnMainThread(async () =>
            {
                if (!await DisplayAlert("Notice", "Are you sure you want to save these details?", "Yes", "Cancel"))
                    return;
                Save();
            });
        }
        void Save()
        {
            // Saving goes ahead only when the email field exists and its text passes IsValidEmail;
            // otherwise the method returns with no message and the page stays open.
            if (_emailEntry != null && _emailEntry.Entry.Text.IsValidEmail())
                SaveEmail();
        }
        void SaveEmail()
        {
            // Sends the current user's id and the AsEmail form of the typed text; the callback
            // runs when the call completes.
            DataManager.DataAccess.CallProcedure(DataManager.SessionId, "Set_MultiUsers_Notification_Email_Address",
                    new List<Param>
                    {
                        new Param("MultiUserId", DataManager.MultiUser.MultiUserId),
                        new Param("Email_Address", _emailEntry.Entry.Text.AsEmail())
                    },
                    (ar) =>
                    {
                        try
                        {
                            var o = DataManager.DataAccess.GetObject<JObject>(ar);
                            // A null result leaves the page open and the local NotificationEmail
                            // unchanged; only a non-null result updates local state and closes the
                            // page.
                            if (o == null)
                            {
                                return;
                            }
                            DataManager.MultiUser.NotificationEmail = _emailEntry.Entry.Text.AsEmail();
                            Hide();
                        }
                        catch (Exception e)
                        {
                            DataManager.GenericFaultHandling(e);
                        }
                    }
                );
        }
        /// <summary>
        /// The modal pop is not awaited, so when Forced the callback runs right after the pop is
        /// requested, not after it finishes.
        /// </summary>
        void Hide()
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                Navigation.PopModalAsync();
                if (Forced)
                    _forcedCallback();
            });
        }
    }
    /// <summary>
    /// Invalidating the measure on every text change makes the parent layout re-measure, so the
    /// editor's size can follow its content.
    /// </summary>
    public class ExpandableEditor : Editor
    {
        public ExpandableEditor()
        {
            this.TextChanged += (sender, e) => this.InvalidateMeasure();
        }
    }
    /// <summary>
    /// LongPress is raised only when OnLongPress is called; the class does not detect the gesture
    /// itself.
    /// </summary>
    public class CachedImageExtended : FFImageLoading.Forms.CachedImage
    {
        bool _invalidateOnSourceChange;

        public event EventHandler LongPress;
        /// <summary>
        /// Custom Invoking method
        /// </summary>
        public void OnLongPress(object sender, EventArgs e)
        {
            LongPress?.Invoke(sender, e);
        }
        public bool InvalidateOnSourceChange
        {
            get { return _invalidateOnSourceChange; }
            set { _invalidateOnSourceChange = value; }
        }
        public CachedImageExtended()
            : base()
        {
            // With InvalidateOnSourceChange set (it is false by default), each Source change
            // forces a re-measure so layout can adapt to the new image size.
            this.PropertyChanged += (sender, e) =>
            {
                if (InvalidateOnSourceChange
                    && e.PropertyName == FFImageLoading.Forms.CachedImage.SourceProperty.PropertyName)
                {
                    this.InvalidateMeasure();
                }
            };
        }
    }
    /// <summary>
    /// Two auto-height rows in a single star column: the description label in row 0 and the Entry
    /// in row 1.
    /// </summary>
    public class DescriptionEntry : ContentView
    {
        string _description = "";
        Grid _container;
        Entry _entry;
        bool _required;
        Label _descriptionLabel;
        DataManager _dataManager;
        public DescriptionEntry(DataManager dataManager)
        {
            _dataManager = dataManager;
            _container = new Grid { ColumnSpacing = 0, ColumnDefinitions = { new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) } }, RowDefinitions = { new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) }, new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) } } };
            _descriptionLabel = new Label { TextColor = _dataManager.Options.DarkText };
            _container.Children.Add(_descriptionLabel, 0, 0);
            Content = _container;
        }
        void UpdateDescriptionInView()
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                // Required adds a "* " prefix, e.g. Description "Email" with Required true shows
                // "* Email:". Because the update is queued, it reads Required when it runs, not
                // when it was queued.
                _descriptionLabel.Text = string.IsNullOrWhiteSpace(Description) ? "" : Required ? "* " + Description : Description;
            });
        }
        /// <summary>
        /// Appends a colon unless the trimmed text already ends with one: "Email" and "Email " both
        /// give "Email:", "Name: " is returned untrimmed as "Name: ", and blank text gives "".
        /// </summary>
        public string Description { get { return string.IsNullOrWhiteSpace(_description) ? "" : _description.Trim().EndsWith(":") ? _description : _description.Trim() + ":"; } set { _description = value; UpdateDescriptionInView(); } }
        public Entry Entry
        {
            get { return _entry; }
            set
            {
                // The previous entry is removed before the new one is added at column 0, row 1, so
                // only one entry occupies that cell.
                if (_container != null && _entry != null && _container.Children.Contains(_entry))
                    _container.Children.Remove(_entry);
                _entry = value;
                _container.Children.Add(_entry, 0, 1);
            }
        }
        /// <summary>
        /// Setting Required does not refresh the label by itself; the star appears only when
        /// UpdateDescriptionInView next runs.
        /// </summary>
        public bool Required { get => _required; set { _required = value; } }
    }
    public class Details
    {
        /// <summary>
        /// Newtonsoft maps the JSON property "Email_Address" onto this private field when
        /// deserialising.
        /// </summary>
        [Newtonsoft.Json.JsonProperty("Email_Address")]
        string _email;
        public string Email { get => _email; set { _email = value; } }
    }
    public static class TextConfig
    {
        /// <summary>
        /// Builds a new dictionary on each call, so callers can modify their copy without affecting
        /// later calls.
        /// </summary>
        public static Dictionary<string, string> Defaults()
        {
            return new Dictionary<string, string>
            {
                { "authorisations.displayName","Authorisations" },
                { "authorisations.staff.noStaffAuthorisations","No Staff Authorisat000000000000000000000000ions" },

            };
        }
    }
    public class TermsManager
    {
        public DataManager DataManager;
        List<Generic_Configuration> _terms;
        Generic_Configuration _latestTerms;
        public bool TermsAgreed { get; set; }
        public EventHandler<TermEventArgs> TermsCompleted;
        public EventHandler<TermEventArgs> TermsAgreedCompleted;
        public TermsManager(DataManager dataManager)
        {
            DataManager = dataManager;
        }
        /// <summary>
        /// Blocks the calling thread until the API call finishes by waiting on
        /// Task.Run(...).Result. It requests table 1 for the user's MultiId parent with key 218;
        /// when success is false no event is raised.
        /// </summary>
        public void GetTerms()
        {
            var t_result = Task.Run(async () => { return await DataManager.api.CallApiAsync<List<Generic_Configuration>>(String.Format("/v1/misc/GenericConfig?TableId={0}&parentIds={1}&keys={2}", 1, DataManager.MultiUser.MultiId, 218)); }).Result;
            var success = t_result.Item1;
            var result = t_result.Item2;
            if (success)
                GetTermsCompleted(result);
        }
        void GetTermsCompleted(List<Generic_Configuration> _terms)
        {
            try
            {
                //get attached configurations
                if (_terms == null || _terms.Count == 0)
                    return;
                // The last entry with key 218 is taken as the current terms; if there is none,
                // _latestTerms is null.
                _latestTerms = _terms.LastOrDefault(term => term.Generic_Configuration_Key_Id == 218);
                // Second call: table 17 for the user's MultiUserId with key 219, which holds the
                // user's agreement records.
                var t_result = Task.Run(async () => { return await DataManager.api.CallApiAsync<List<Generic_Configuration>>(String.Format("/v1/misc/GenericConfig?TableId={0}&parentIds={1}&keys={2}", 17, DataManager.MultiUser.MultiUserId, 219)); }).Result;
                var success = t_result.Item1;
                var result = t_result.Item2;
                if (success)
                    GetUserTermsCompleted(result);
            }
            catch (Exception e)
            {
                // An exception anywhere in this chain is reported as Error true and Agreed false,
                // and is then passed to GenericFaultHandling.
                OnTermsCompleted(new TermEventArgs
                {
                    Instance = this,
                    DataManager = DataManager,
                    User = DataManager.MultiUser,
                    Terms = _terms,
                    CurrentTerm = _latestTerms,
                    Agreed = false,
                    Error = true,
                    ResourceId = 0
                });
                DataManager.GenericFaultHandling(e);
            }
        }
        void GetUserTermsCompleted(List<Generic_Configuration> userTerms)
        {
            try
            {
                if (userTerms == null)
                {
                    OnTermsCompleted(new TermEventArgs
                    {
                        Instance = this,
                        DataManager = DataManager,
                        User = DataManager.MultiUser,
                        Terms = _terms,
                        CurrentTerm = _latestTerms,
                        Agreed = false,
                        Error = true,
                        ResourceId = 0
                    });
                    return;
                }
                foreach (var term in userTerms)
                {
                    // A record matches when its Value equals the current terms Id as text, e.g. Id
                    // 57 matches Value "57". TermsAgreed is combined with OR and never reset here,
                    // so once true on this instance it stays true.
                    TermsAgreed = TermsAgreed || term.Value == _latestTerms.Id.ToString();
                    if (TermsAgreed)
                        break;
                }
                // Third call: links with key 1032 for the current terms object. The first link's
                // Link_Id becomes ResourceId, or 0 when there are no links; a failed call raises
                // no event.
                var t_result2 = Task.Run(async () => { return await DataManager.api.CallApiAsync<List<GenericLink>>(String.Format("/v1/misc/GenericLink?keyId={0}&linkTableId=15&objectTableId=17&objectIds={1}", 1032, _latestTerms.Id)); }).Result;
                var success = t_result2.Item1;
                var result = t_result2.Item2;
                if (success)
                {
                    OnTermsCompleted(new TermEventArgs
                    {
                        Instance = this,
                        DataManager = DataManager,
                        User = DataManager.MultiUser,
                        Terms = _terms,
                        CurrentTerm = _latestTerms,
                        Agreed = TermsAgreed,
                        ResourceId = result.Count > 0 ? result[0].Link_Id : 0
                    });
                }
            }
            catch (Exception e)
            {
                OnTermsCompleted(new TermEventArgs
                {
                    Instance = this,
                    DataManager = DataManager,
                    User = DataManager.MultiUser,
                    Terms = _terms,
                    CurrentTerm = _latestTerms,
                    Agreed = false,
                    Error = true
                });
                DataManager.GenericFaultHandling(e);
            }
        }

        public void AgreeTerms(MultiUser user, Generic_Configuration term)
        {
            // A missing user or term is reported as Error true with Agreed false, and no API call
            // is made.
            if (user == null || term == null)
            {
                OnTermsAcceptedCompleted(new TermEventArgs
                {
                    Instance = this,
                    DataManager = DataManager,
                    User = user,
                    Terms = _terms,
                    CurrentTerm = term,
                    Agreed = false,
                    Error = true
                });
                return;
            }
            // For user 12 and term 57 the full query is
            // "parentId=12&keyId=219&tableId=17&value=57&createId=12", sent as a POST to
            // GenericConfig.
            string s_Query = String.Format("parentId={0}&keyId={1}&tableId=17&",user.MultiUserId, 219);
            s_Query += String.Format("value={0}", term.Id);
            s_Query += String.Format("&createId={0}", user.MultiUserId);
            try
            {
                var t_result = Task.Run(async () => { return await DataManager.api.CallApiAsync<int>("/v1/misc/GenericConfig?" + s_Query, Bravatec.Xamarin.Forms.RequestMethod.POST); }).Result;
                var success = t_result.Item1;
                var result = t_result.Item2;
                // Agreed is true only when the call succeeded and returned a positive number; an
                // unsuccessful call raises no event.
                if (success)
                    OnTermsAcceptedCompleted(new TermEventArgs
                    {
                        Instance = this,
                        DataManager = DataManager,
                        User = user,
                        Terms = _terms,
                        CurrentTerm = term,
                        Agreed = success && result > 0
                    });
            }
            catch (Exception e)
            {
                // An exception is reported as Agreed false and then passed to
                // GenericFaultHandling.
                OnTermsAcceptedCompleted(new TermEventArgs
                {
                    Instance = this,
                    DataManager = DataManager,
                    User = user,
                    Terms = _terms,
                    CurrentTerm = term,
                    Agreed = false,
                    Error = false
                });
                DataManager.GenericFaultHandling(e);
            }
        }
        /// <summary>
        /// Virtual so subclasses can intercept; handlers run on whichever thread called the
        /// manager.
        /// </summary>
        public virtual void OnTermsCompleted(TermEventArgs e)
        {
            TermsCompleted?.Invoke(this, e);
        }
        public virtual void OnTermsAcceptedCompleted(TermEventArgs e)
        {
            TermsAgreedCompleted?.Invoke(this, e);
        }
    }
    /// <summary>
    /// Result carrier shared by both TermsManager events. ResourceId is the first linked resource
    /// id, or 0 when there is none or it was not set.
    /// </summary>
    public class TermEventArgs
    {
        public TermsManager Instance { get; set; }
        public MultiUser User { get; set; }
        public DataManager DataManager { get; set; }
        public List<Generic_Configuration> Terms { get; set; }
        public Generic_Configuration CurrentTerm { get; set; }
        public bool Agreed { get; set; }
        public bool Error { get; set; }
        public int ResourceId { get; set; }
    }
}
