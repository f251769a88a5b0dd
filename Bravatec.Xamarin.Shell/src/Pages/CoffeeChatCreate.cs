/*
 * Builds and drives a form for requesting a coffee chat, with fields for date, start and end time,
 * topic, location, recipients and notes. Each input's change event copies its value into a
 * matching Selected* field and calls CheckCanSubmit, which enables the Submit button only when
 * every field is filled. Topics are fetched without awaiting when the page is constructed.
 * Recipients are searched through a 200 ms debounce once the typed text is longer than two
 * characters. Submitting shows an overlay, validates, POSTs the request, and on a conflict can
 * resend with forceExecute set. Once any field has changed, the back button asks for confirmation.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using Bravatec.Core.Models.Api.CoffeeChat;
using Bravatec.Xamarin.Forms;
using Bravatec.Xamarin.Forms.Controls;
using Bravatec.Xamarin.Shell.Classes;
using Xamarin.Forms;
using Application = Xamarin.Forms.Application;
using ImageSource = Xamarin.Forms.ImageSource;
using Point = Xamarin.Forms.Point;
using TabbedPage = Xamarin.Forms.TabbedPage;
using Thickness = Xamarin.Forms.Thickness;

namespace Bravatec.Xamarin.Shell.Pages
{
    public class CoffeeChatCreate : CorePage
    {
	    /// <summary>
	    /// Ten auto-height rows. Children go into rows 0–2 and 4–9, so row 3 holds nothing and has
	    /// no height.
	    /// </summary>
	    private Grid Form;
	    /// <summary>
	    /// Holds the free-text topic entry. It is shown only while the selected topic id equals
	    /// TopicOtherId.
	    /// </summary>
	    private Grid TopicOther;
	    /// <summary>
	    /// The pickers stay invisible. Tapping a row focuses its picker, and the matching *Value
	    /// label in the same cell shows the formatted choice.
	    /// </summary>
	    private WheelStyleDatePicker DatePicker;
	    private TimePickerExtended StartTimePicker;
	    private TimePickerExtended EndTimePicker;
	    private Picker TopicPicker;
	    private Entry LocationEntry;
	    private Entry TopicOtherEntry;
	    private Editor NotesEditor;
	    private AutoCompletePicker RecipientPicker;
	    private Label DateValue;
	    private Label StartTimeValue;
	    private Label EndTimeValue;
	    private Label TopicValue;
	    /// <summary>
	    /// Gets one small grid per chosen recipient, added by RecipientSelected and removed by that
	    /// grid's X image.
	    /// </summary>
	    private Grid RecipientValues;
	    private Button Submit;

        private DataManager DataManager;
	    private readonly Api Api;
	    private ActivityIndicator ActivityIndicator;
	    private ActivityIndicator ai_Topic;
	    private ActivityIndicator ai_Recipient;
	    
	    /// <summary>
	    /// TopicChanged reads Topics[TopicPicker.SelectedIndex], so TopicPicker.ItemsSource must
	    /// point at this same list whenever Topics is reassigned.
	    /// </summary>
	    private List<CoffeeChatTopic> Topics = new List<CoffeeChatTopic>();
	    /// <summary>
	    /// Ids of the chosen recipients, with no duplicates, sent as RecipientIds. At least one is
	    /// required before Submit is enabled.
	    /// </summary>
	    private List<int> SelectedRecipients = new List<int>();
	    /// <summary>
	    /// The last search result after removing entries with the same MultiUserId.
	    /// </summary>
	    private List<CoffeeChatValidRecipient> recipients;
	    
	    /// <summary>
	    /// These stay null until the user picks each value. CheckCanSubmit requires all of them to
	    /// be non-null.
	    /// </summary>
	    private DateTime? SelectedDate;
	    private TimeSpan? SelectedStartTime;
	    private TimeSpan? SelectedEndTime;
	    /// <summary>
	    /// Set from LocationEntry.Text on every change, so text typed and then cleared leaves an
	    /// empty string, which still passes the non-null check.
	    /// </summary>
	    private string SelectedLocation;
	    private long? SelectedTopic;
	    /// <summary>
	    /// Topic id that switches on the free-text "Other" field. It is compared in TopicChanged,
	    /// CheckMaxCharacters and SubmitForm.
	    /// </summary>
	    private readonly int TopicOtherId = 13764;
	    
	    /// <summary>
	    /// Read once at construction from the current main page. The constructor turns it into
	    /// smallScreen (below 325).
	    /// </summary>
	    private double screenWidth = Application.Current.MainPage.Width;
	    private bool smallScreen;
	    /// <summary>
	    /// Set to true the first time CheckCanSubmit runs, which happens on any field change. From
	    /// then on, a back press asks for confirmation.
	    /// </summary>
	    private bool CheckedSubmit = false;

	    private ILoadingOverlayControl _overlayController;
	    /// <summary>
	    /// Resolves the overlay service on first use and caches it. DependencyService.Get returns
	    /// null when no implementation is registered, which ShowOverlay and HideOverlay handle.
	    /// </summary>
	    public ILoadingOverlayControl OverlayController => 
		    _overlayController ?? (_overlayController = DependencyService.Get<ILoadingOverlayControl>()); 
	    
	    /// <summary>
	    /// Returning true consumes the back press, and the dialog then decides whether to pop.
	    /// Returning false lets normal back navigation happen, so an untouched form is left without
	    /// asking.
	    /// </summary>
	    protected override bool OnBackButtonPressed()
	    {
		    if (CheckedSubmit)
		    {
			    // DisplayAlert is asynchronous but this override must return at once, so the
			    // dialog is posted to the main thread and true is returned straight away.
			    Device.BeginInvokeOnMainThread(async () =>
			    {
				    if (await DisplayAlert("Warning", HintText, "Yes", "No"))
				    {
					    await Navigation.PopAsync();
				    }
			    });
			    return true;
		    }
		    return false;
	    }
	    
	    public CoffeeChatCreate(DataManager dataManager)
	    {
		    // Starts false and is switched on by CheckCanSubmit together with CheckedSubmit.
		    ShowHint = false;
		    HintText = "Leave without creating a chat?";
		    EnableBackButtonOverride = true;
		    // The navigation bar is shown only on iOS.
		    NavigationPage.SetHasNavigationBar(this, Device.RuntimePlatform == Device.iOS);
		    
		    DataManager = dataManager;
		    Api = new Api(DataManager, null);

		    // Started without awaiting. When the call finishes, it replaces the picker's items and
		    // hides ai_Topic.
		    GetAvailableTopics();
		    
		    smallScreen = screenWidth < 325;

		    // Starts running because topics are loading. It shares Form row 4 with the topic row,
		    // so it is drawn over it until GetAvailableTopics hides it.
		    ai_Topic = new ActivityIndicator  {
			    Color = dataManager.Options.ActivityIndicatorColor,
			    HorizontalOptions = LayoutOptions.Center,
			    VerticalOptions = LayoutOptions.Center,
			    IsVisible = true,
			    IsRunning = true
		    };
		    
		    // Hidden until GetValidRecipients starts a search.
		    ai_Recipient = new ActivityIndicator  {
			    Color = dataManager.Options.ActivityIndicatorColor,
			    HorizontalOptions = LayoutOptions.Center,
			    VerticalOptions = LayoutOptions.Center,
			    IsVisible = false,
			    IsRunning = false
		    };
		    
		    // Dates can be chosen from today up to two years ahead.
		    DatePicker = new WheelStyleDatePicker()
		    {
			    TextColor = this.DataManager.Options.CoffeeChatDarkText,
			    FontSize = 14,
			    IsVisible = false,
			    MaximumDate = DateTime.Now.AddYears(2),
			    MinimumDate = DateTime.Today,
			    AutomationId = "cch_New_DatePicker"
		    };
		    
		    StartTimePicker = new TimePickerExtended()
		    {
			    TextColor = this.DataManager.Options.CoffeeChatDarkText,
			    FontSize = 14,
			    IsVisible = false,
			    AutomationId = "cch_New_StartTimePicker"
		    };
		    
		    EndTimePicker = new TimePickerExtended()
		    {
			    TextColor = this.DataManager.Options.CoffeeChatDarkText,
			    FontSize = 14,
			    IsVisible = false,
			    AutomationId = "cch_New_EndTimePicker"
		    };
		    
		    // Hidden until the Location row is tapped. This entry is also the row's value display,
		    // so the row passes no separate picker.
		    LocationEntry = new BorderlessEntry
		    {
			    TextColor = this.DataManager.Options.CoffeeChatDarkText,
			    FontSize = 14,
			    IsVisible = false,
			    MaxLength = 255,
			    VerticalOptions = LayoutOptions.Center,
			    BackgroundColor = Color.White,
			    AutomationId = "cch_New_LocationEntry"
		    };
		    
		    // Each Picker item shows the topic's Label property.
		    TopicPicker = new Picker()
		    {
			    TextColor = this.DataManager.Options.CoffeeChatDarkText,
			    FontSize = 14,
			    ItemsSource = Topics,
			    ItemDisplayBinding = new Binding("Label"),
			    IsVisible = false,
			    AutomationId = "cch_New_TopicPicker"
		    };
		    
		    NotesEditor = new Editor
		    {
			    TextColor = this.DataManager.Options.CoffeeChatDarkText,
			    FontSize = 14,
			    HeightRequest = 150,
			    MaxLength = 255,
			    BackgroundColor = Color.White,
			    AutomationId = "cch_New_NotesEntry"
		    };
		    
		    // Notes are required, so each keystroke re-evaluates whether Submit can be enabled.
		    NotesEditor.TextChanged += (sender, e) => { CheckCanSubmit(); };
		    
		    TopicOtherEntry = new Entry
		    {
			    TextColor = this.DataManager.Options.CoffeeChatDarkText,
			    FontSize = 14,
			    Placeholder = "Other...",
			    MaxLength = 255,
			    BackgroundColor = Color.White,
			    AutomationId = "cch_New_TopicOtherEntry"
		    };
		    
		    Form = new Grid()
		    {
				RowDefinitions =
				{
					new RowDefinition {Height = new GridLength(1, GridUnitType.Auto)},
					new RowDefinition {Height = new GridLength(1, GridUnitType.Auto)},
					new RowDefinition {Height = new GridLength(1, GridUnitType.Auto)},
					new RowDefinition {Height = new GridLength(1, GridUnitType.Auto)},
					new RowDefinition {Height = new GridLength(1, GridUnitType.Auto)},
					new RowDefinition {Height = new GridLength(1, GridUnitType.Auto)},
					new RowDefinition {Height = new GridLength(1, GridUnitType.Auto)},
					new RowDefinition {Height = new GridLength(1, GridUnitType.Auto)},
					new RowDefinition {Height = new GridLength(1, GridUnitType.Auto)},
					new RowDefinition {Height = new GridLength(1, GridUnitType.Auto)}
				},
				RowSpacing = 1
		    };

		    RecipientPicker = new AutoCompletePicker()
		    {
			    IsVisible = false,
			    AutomationId = "cch_New_RecipPicker"
		    };
		    
		    // Searches start at three characters. s_SearchTerm keeps the latest text so older
		    // timers in GetValidRecipients can tell they are out of date. For example, "ann" then
		    // "anna" typed within 200 ms: the "ann" timer sees "anna" and only clears the
		    // suggestions. Text of two characters or fewer does not update s_SearchTerm.
		    RecipientPicker.TextChanged += (object sender, AutoCompleteTextChangedEventArgs e) =>
		    {
			    if (e.NewTextValue.Length > 2)
			    {
				    s_SearchTerm = e.NewTextValue;
				    GetValidRecipients(e.NewTextValue);
			    }
		    };
		    
		    // e.Id is the key of the suggestions dictionary built in GetValidRecipients. The "No
		    // match found" entry uses -1, which RecipientSelected ignores.
		    RecipientPicker.ItemSelected += (object sender, AutoCompleteItemSelectedEventArgs e) =>
		    {
			    RecipientSelected(e.Id, e.Text);
		    };

		    DatePicker.DateSelected += (object sender, DateChangedEventArgs e) => { DateChanged();};
		    
		    // On Android, the rounding handler added at the end of the constructor rewrites Time.
		    // That raises this event again, so the stored and shown value end up rounded. A
		    // bindable property does not raise a change when set to the same value, which ends the
		    // repeat.
		    StartTimePicker.PropertyChanged += (sender, e) => { if (e.PropertyName == "Time") {StartTimeChanged();}};
		    EndTimePicker.PropertyChanged += (sender, e) => { if (e.PropertyName == "Time") {EndTimeChanged();}};
		    TopicPicker.SelectedIndexChanged += (sender, e) => { TopicChanged();};
		    LocationEntry.TextChanged += (sender, e) => { LocationChanged();};

		    // Each label sits in the same grid cell as its hidden picker and is added after it, so
		    // it is drawn on top.
		    DateValue = BuildInputLabel();
		    StartTimeValue = BuildInputLabel();
		    EndTimeValue = BuildInputLabel();
		    TopicValue = BuildInputLabel();

		    RecipientValues = new Grid()
		    {
			    VerticalOptions = LayoutOptions.FillAndExpand,
		    };
		    
		    // Each row has an icon, a caption, the hidden picker plus its value label in column 2,
		    // and an arrow. A tap anywhere on the row runs FocusFormElement for that field.
		    var DateRow = BuildFormElementGrid(NewFormIconImage("Bravatec.Xamarin.Shell.Images.date.png"),
			    NewFormFieldLabel("Date:"), DatePicker, DateValue, NewArrowImage(),
			    new Command(() => { FocusFormElement(FormElement.Date);}));
		    
		    var StartTimeRow = BuildFormElementGrid(NewFormIconImage("Bravatec.Xamarin.Shell.Images.time.png"),
			    NewFormFieldLabel("Proposed Start Time:"), StartTimePicker, StartTimeValue, NewArrowImage(),
			    new Command(() => { FocusFormElement(FormElement.StartTime);}));
		    
		    var EndTimeRow = BuildFormElementGrid(NewFormIconImage("Bravatec.Xamarin.Shell.Images.time.png"),
			    NewFormFieldLabel("Proposed End Time:"), EndTimePicker, EndTimeValue, NewArrowImage(),
			    new Command(() => { FocusFormElement(FormElement.EndTime);}));
		    
		    var TopicRow = BuildFormElementGrid(NewFormIconImage("Bravatec.Xamarin.Shell.Images.info.png"),
			    NewFormFieldLabel("Topic:"), TopicPicker, TopicValue, NewArrowImage(),
			    new Command(() => { FocusFormElement(FormElement.Topic);}));

		    TopicOther = new Grid()
		    {
			    Children = { TopicOtherEntry },
			    BackgroundColor = Color.White,
			    Padding = new Thickness(50, 5, 10, 5),
			    IsVisible = false
		    };

		    var LocationRow = BuildFormElementGrid(NewFormIconImage("Bravatec.Xamarin.Shell.Images.location.png"),
			    NewFormFieldLabel("Location:"), null, LocationEntry, NewArrowImage(),
			    new Command(() => { FocusFormElement(FormElement.Location);}));
		    
		    // This icon is drawn at a quarter of full opacity.
		    var RecipientRow = BuildFormElementGrid(NewFormIconImage("Bravatec.Xamarin.Shell.Images.QuizLeaderboard1.png", 0.25),
			    NewFormFieldLabel("Recipient:"), null, RecipientValues, NewArrowImage(),
			    new Command(() => { FocusFormElement(FormElement.Recipients);}));

		    var NotesGrid = new Grid()
		    {
			    RowDefinitions =
			    {
				    new RowDefinition {Height = new GridLength(1, GridUnitType.Auto)},
				    new RowDefinition {Height = new GridLength(1, GridUnitType.Star)}
			    },
			    BackgroundColor = Color.White,
			    Padding = new Thickness(25),
			    GestureRecognizers =
			    {
				    new TapGestureRecognizer
				    {
					    // Tapping the notes area closes the recipient suggestion list.
					    Command = new Command(() => { RecipientPicker.IsVisible = false; })
				    },
			    }
		    };

		    NotesGrid.Children.Add(
			    new Label()
			    {
				    Text = "Notes:",
				    TextColor = this.DataManager.Options.CoffeeChatLightText,
				    FontSize = dataManager.Options.PrimaryTextSize,
				    FontFamily = dataManager.Options.TextFamily
			    }, 0, 0);
		    
		    NotesGrid.Children.Add(
			    new Frame() {Content = NotesEditor, Padding = 0, BorderColor = Color.FromHex("E6E6E6"), HasShadow = false},0, 1);
		    
		    ActivityIndicator = new ActivityIndicator()
		    {
			    Color = dataManager.Options.ActivityIndicatorColor,
			    Margin = new Thickness(0,20),
			    HorizontalOptions = LayoutOptions.Center,
			    IsRunning = false,
		    };

		    Submit = new Button() {
			    Text = "Send Request",
			    BackgroundColor = this.DataManager.Options.CoffeeChatButtonColour,
			    TextColor = Color.FromHex("FFFFFF"),
			    HorizontalOptions = LayoutOptions.FillAndExpand,
			    FontSize = 14,
			    AutomationId = "cch_New_SubmitBtn"
		    };
		    
		    Submit.IsEnabled = false;
		    Submit.Clicked += Submit_Clicked;

		    Form.Children.Add(DateRow, 0, 0);
		    Form.Children.Add(StartTimeRow, 0, 1);
		    Form.Children.Add(EndTimeRow, 0, 2);
		    // The Other panel is stacked directly under the topic row so it appears beneath it
		    // when shown.
		    Form.Children.Add(new StackLayout() { Children = { TopicRow, TopicOther }, Spacing = 0}, 0, 4);
		    Form.Children.Add(ai_Topic, 0, 4);
		    Form.Children.Add(LocationRow, 0, 5);
		    Form.Children.Add(RecipientRow, 0, 6);
		    // The suggestion list sits in the row below the recipient chips, with ai_Recipient in
		    // the same cell on top of it.
		    Form.Children.Add(RecipientPicker, 0, 7);
		    Form.Children.Add(ai_Recipient, 0, 7);
		    Form.Children.Add(NotesGrid, 0, 8);
		    Form.Children.Add(ActivityIndicator, 0, 9);

		    // The form scrolls in the star row. Submit stays fixed in a 50-unit row at the bottom.
		    var Grid = new Grid()
		    {
			    RowDefinitions =
			    {
				    new RowDefinition {Height = new GridLength(1, GridUnitType.Star)},
				    new RowDefinition {Height = new GridLength(50)}
			    },
			    Padding = new Thickness(0,10,0,0),
			    BackgroundColor = Color.FromHex("f2f2f2")
		    };

		    var ScrollView = new ScrollView()
		    {
			    Padding = 0,
			    Margin = 0
		    };

		    ScrollView.Content = Form;
		    
		    Grid.Children.Add(ScrollView, 0, 0);
		    Grid.Children.Add(Submit, 0, 1 );

		    Title = "REQUEST A COFFEE CHAT";

            // With a background image set, the image and the page grid share one cell. The page
            // grid is made transparent so the image shows through.
            if (dataManager.Options.PageBackgroundImageSource is not null)
            {
                var grid = new Grid
                {
                    Children = 
                    {
                        new Image()
                        {
                            Source = dataManager.Options.PageBackgroundImageSource,
                            Aspect = Aspect.AspectFill,
                        },
                        Grid
                    }
                };

                Grid.BackgroundColor = Color.Transparent;

                Content = grid;
            }
            else
            {
                Content = Grid;
            }
	    
	    // Android only: the same rounding handler is attached to both time pickers.
	    if (Device.RuntimePlatform == Device.Android)
	    {
		    StartTimePicker.PropertyChanged += StartTimePicker_PropertyChanged;
		    EndTimePicker.PropertyChanged += StartTimePicker_PropertyChanged;
	    }
	    }
	    
	    /// <summary>
	    /// Rounds a picked time up to the next quarter hour and caps it at 23:45 (1425 minutes), so
	    /// rounding never reaches midnight. For example, 10:07 is not on a quarter, so the flag is
	    /// set and minutes are added one at a time until 10:15. 23:52 is capped to 23:45 first. The
	    /// loop runs at most 14 times.
	    /// </summary>
	    private void StartTimePicker_PropertyChanged(object sender, PropertyChangedEventArgs e)
	    {
		    TimePickerExtended tp = (TimePickerExtended)sender;
            
		    List<int> Minutes = new List<int> { 0, 15, 30, 45 };
            
		    TimeSpan s = tp.Time;
            
		    if(!Minutes.Contains(s.Minutes))
		    {
			    b_TimePickedIntervalChanged = true;
		    }

		    if (s > TimeSpan.FromMinutes(1425))
		    {
			    s = TimeSpan.FromMinutes(1425);
		    }
		    
		    while(!Minutes.Contains(s.Minutes))
		    {
			    s = s + TimeSpan.FromMinutes(1);
		    }

		    // This assignment raises PropertyChanged again. The handler runs once more with a
		    // quarter-hour value and sets the same time, which raises nothing further.
		    tp.Time = s;
            
		    if (b_TimePickedIntervalChanged)
		    {
			    // The alert is not awaited, and the flag is cleared at once so the next rounding
			    // alerts again.
			    DisplayAlert("Time Change","Chats set at 15 minute intervals","OK");
			    b_TimePickedIntervalChanged=false;
		    }
	    }

	    private global::Xamarin.Forms.Image NewFormIconImage(string resourcePath, double iconOpacity = 1)
		    {
			    return new global::Xamarin.Forms.Image
			    {
				    Source = ImageSource.FromResource(resourcePath),
				    HeightRequest = 21,
				    WidthRequest = 21,
				    Opacity = iconOpacity
			    };
		    }

		    private Label NewFormFieldLabel(string text)
		    {
			    return   new Label()
			    {
				    Text = text,
				    TextColor = this.DataManager.Options.CoffeeChatDarkText,
				    Margin = new Thickness(0,15),
				    FontAttributes = global::Xamarin.Forms.FontAttributes.Bold,
				    FontSize = this.DataManager.Options.PrimaryTextSize,
				    VerticalOptions = LayoutOptions.Center,
				    FontFamily = this.DataManager.Options.TextFamily
			    };
		    }

		    private global::Xamarin.Forms.Image NewArrowImage()
		    {
			    return new global::Xamarin.Forms.Image()
			    {
				    Source = ImageSource.FromResource("Bravatec.Xamarin.Shell.Images.arrows_right.png"),
				    HeightRequest = 13
			    };
		    }
		    
		    private Label BuildInputLabel()
		    {
			    return new Label()
			    {
				    TextColor = this.DataManager.Options.CoffeeChatDarkText,
				    FontSize = this.DataManager.Options.PrimaryTextSize,
				    VerticalOptions = LayoutOptions.Center,
				    FontFamily = this.DataManager.Options.TextFamily
			    };
		    }

		    private Grid BuildFormElementGrid(global::Xamarin.Forms.Image icon, Label key, View valuePicker, View valueDisplay, global::Xamarin.Forms.Image arrow, Command onClick)
		    {
			    var FormItem = new Grid
			    {
				    ColumnDefinitions =
				    {
					    new ColumnDefinition {Width = new GridLength(1, GridUnitType.Auto)},
					    new ColumnDefinition {Width = new GridLength(0.4, GridUnitType.Star)},
					    new ColumnDefinition {Width = new GridLength(0.6, GridUnitType.Star)},
					    new ColumnDefinition {Width = new GridLength(1, GridUnitType.Auto)},
				    },
				    RowDefinitions =
				    {
					    new RowDefinition {Height = new GridLength(1, GridUnitType.Auto)},
				    },
			    };

			    FormItem.ColumnSpacing = 6;
			    FormItem.Padding = new Thickness(15,0);
			    FormItem.BackgroundColor = Color.FromHex("FFFFFF");
			    FormItem.Margin = new Thickness(0);
			    // The caption's colons are dropped, so "Date:" gives "cch_New_FocusElement Date".
			    FormItem.AutomationId = $"cch_New_FocusElement {key.Text.Replace(":", "")}";
			    
			    FormItem.Children.Add(icon,0,0);
			    FormItem.Children.Add(key, 1, 0);
			    
			    // A null picker, as for Location and Recipient, leaves the display view alone in
			    // column 2.
			    if (valuePicker is not null)
			    {
				    FormItem.Children.Add(valuePicker, 2, 0);
			    }
			    FormItem.Children.Add(valueDisplay, 2, 0);
			    FormItem.Children.Add(arrow, 3, 0);
			    
			    FormItem.GestureRecognizers.Add(new TapGestureRecognizer {Command = onClick});
			    return FormItem;
		    }
		    
	    /// <summary>
	    /// On success, topics sharing a Label are reduced to the first of each, and the picker is
	    /// pointed at that new list. The spinner is hidden on success and failure.
	    /// </summary>
	    private async void GetAvailableTopics()
	    {
		    var (success, data) = await Api.CallApiAsync<List<CoffeeChatTopic>>("/v1/coffeechat/topics");
		    Topics = data;
            
		    if (!success)
		    {
			    SomethingWentWrong();
		    }
		    else
		    {
			    Topics = Topics.GroupBy(t => t.Label).Select(s => s.First()).ToList();

			    // Reassigned because Topics now refers to a new list, and TopicChanged indexes
			    // Topics by the picker's SelectedIndex.
			    TopicPicker.ItemsSource = Topics;
		    }

		    ai_Topic.IsRunning = false;
		    ai_Topic.IsVisible = false;
	    }
	    
	    enum FormElement
	    {
		    Date,
		    StartTime,
		    EndTime,
		    Location,
		    Topic,
		    Recipients
	    }

	    /// <summary>
	    /// Closes the suggestion list first. Each case focuses the hidden native picker, which
	    /// opens its dialog.
	    /// </summary>
	    private async void FocusFormElement(FormElement element)
	    {
		    RecipientPicker.IsVisible = false;
		    switch (element)
		    {
			    case FormElement.Date:
				    DatePicker.Focus();
				    // The picker starts on today, and picking today again raises no DateSelected.
				    // Moving to tomorrow and back forces two change events, so SelectedDate ends
				    // up set to today.
				    if (DatePicker.Date == DateTime.Now.Date)
				    {
					    DatePicker.Date = DateTime.Now.AddDays(1);
					    DatePicker.Date = DateTime.Now;
				    }
				    break;
			    
			    case FormElement.StartTime:
				    StartTimePicker.Focus();
				    break;
			    case FormElement.EndTime:
				    EndTimePicker.Focus();
				    break;

			    case FormElement.Location:
				    LocationEntry.IsVisible = true;
				    LocationEntry.Focus();
				    break;
			    
			    case FormElement.Topic:
				    TopicPicker.Focus();
				    break;
			    
			    case FormElement.Recipients:
				    // The line above has just hidden the list, so this reopens it only while no
				    // recipient is chosen. After one is added, the list comes back only through a
				    // chip's X.
				    RecipientPicker.IsVisible |= SelectedRecipients == null || SelectedRecipients.Count == 0;
				    break;
		    }
	    }

	    /// <summary>
	    /// Besides returning whether all seven conditions hold and setting Submit.IsEnabled to
	    /// match, every call marks the form as touched, which turns on the back-press confirmation.
	    /// SubmitForm calls it first as its completeness gate.
	    /// </summary>
	    private bool CheckCanSubmit()
	    {
		    CheckedSubmit = true;
		    ShowHint = true;
		    if (SelectedDate.HasValue &&
		        SelectedStartTime.HasValue &&
		        SelectedEndTime.HasValue &&
		        SelectedTopic.HasValue &&
		        SelectedLocation != null &&
		        SelectedRecipients.Any() &&
		        !string.IsNullOrWhiteSpace(NotesEditor.Text))
		    {
			    Submit.IsEnabled = true;
			    return true;
		    }
		    else
		    {
			    Submit.IsEnabled = false;
			    return false;
		    }
	    }
	    
	    /// <summary>
	    /// Checks notes, then location, then the Other text against 255 characters. It stops at the
	    /// first one over the limit, showing its alert without waiting for it and returning false.
	    /// </summary>
	    private bool CheckMaxCharacters(long TopicId)
	    {
		    if ((LocationEntry?.Text != null) && NotesEditor.Text.Length > 255)
		    {
			    DisplayAlert("Character Limit", "'Notes' has reached the character limit (255 characters)", "OK");
			    return false;
		    }
		    
		    if ((LocationEntry?.Text != null) && LocationEntry.Text.Length > 255)
		    {
			    DisplayAlert("Character Limit", "'Location' has reached the character limit (255 characters)", "OK");
			    return false;
		    }

		    // The Other text only counts when the chosen topic is the Other topic.
		    if (TopicId == TopicOtherId)
		    {
			    if ((TopicOtherEntry?.Text != null) && TopicOtherEntry.Text.Length > 255)
			    {
				    DisplayAlert("Character Limit", "'Other' has reached the character limit (255 characters)", "OK");
				    return false;
			    }
		    }
		    
		    return true;
	    }

	    private void DateChanged()
	    {
		    // Shows the day, month and year, padded to two, two and four digits and separated by
		    // slashes. SelectedDate keeps only the date part.
		    DateValue.Text = DatePicker.Date.Date.ToString("dd/MM/yyyy");
		    SelectedDate = DatePicker.Date.Date;
		    CheckCanSubmit();
	    }

	    private void StartTimeChanged()
	    {
		    // D2 pads each part, so 9 hours 5 minutes displays as "09:05".
		    StartTimeValue.Text = $"{StartTimePicker.Time.Hours:D2}" + ":" + $"{StartTimePicker.Time.Minutes:D2}";
		    SelectedStartTime = StartTimePicker.Time;
		    CheckCanSubmit();
	    }
	    
	    private void EndTimeChanged()
	    {
		    EndTimeValue.Text = $"{EndTimePicker.Time.Hours:D2}" + ":" + $"{EndTimePicker.Time.Minutes:D2}";
		    SelectedEndTime = EndTimePicker.Time;
		    CheckCanSubmit();
	    }

	    private void TopicChanged()
	    {
		    TopicValue.Text = Topics[TopicPicker.SelectedIndex].Label;
		    SelectedTopic = Topics[TopicPicker.SelectedIndex].Id;
		    // The Other panel is visible only for the topic whose id matches TopicOtherId.
		    TopicOther.IsVisible = SelectedTopic == TopicOtherId;
		    
		    CheckCanSubmit();
	    }

	    private void LocationChanged()
	    {
		    SelectedLocation = LocationEntry.Text;
		    CheckCanSubmit();
		}

	    /// <summary>
	    /// Ignores ids already chosen and the -1 "No match found" entry. Otherwise it adds a chip
	    /// with the name and an X image, records the id, then hides and clears the suggestion list.
	    /// </summary>
	    private void RecipientSelected(int id, string text)
	    {
		    if (SelectedRecipients.Any(e => e == id) || id == -1) return;

		    var recipient = new Grid()
		    {
			    ColumnDefinitions =
			    {
				    new ColumnDefinition {Width = new GridLength(1, GridUnitType.Auto)},
				    new ColumnDefinition {Width = new GridLength(12)},
			    },
			    BackgroundColor = Color.White
		    };
		    
		    Label label = BuildInputLabel();
		    label.Text = text;

		    var cl = new global::Xamarin.Forms.Image()
		    {
			    HeightRequest = 20,
			    WidthRequest = 20,
			    Source = ImageSource.FromResource("Bravatec.Xamarin.Shell.Images.whiteOnGreyX.png"),
			    AutomationId = "cch_New_RemoveRecipText"
		    };
		    
		    recipient.Children.Add(label,0,0);
		    recipient.Children.Add(cl, 1,0);
		    RecipientValues.Children.Add(recipient);
		    SelectedRecipients.Add(id);
		    
		    // Tapping X drops the id, removes this chip and reopens the suggestion list so another
		    // recipient can be picked.
		    cl.GestureRecognizers.Add(new TapGestureRecognizer
		    {
			    Command = new Command(() =>
			    {
				    SelectedRecipients.RemoveAll(e => e == id);
				    RecipientValues.Children.Remove(recipient);
				    RecipientPicker.IsVisible = true;
			    })
		    });

		    RecipientPicker.IsVisible  = false;
		    RecipientPicker.Clear();
		    CheckCanSubmit();
	    }

	    #region HelperFuncs
	    /// <summary>
	    /// Shows nothing when no overlay service exists or an overlay is already up, so a second
	    /// submit does not stack overlays.
	    /// </summary>
	    private void ShowOverlay()
	    {
		    if (OverlayController == null || OverlayController.IsOverlayVisible()) return;
            
		    // display overlay
		    OverlayController.ShowOverlay();

		    // display message
		    OverlayController.ChangeOverlayText("Please wait...");
	    }

	    private void HideOverlay()
	    {
		    OverlayController?.HideOverlay();
	    }
	    #endregion
	    
	    /// <summary>
	    /// The latest search text longer than two characters, compared by each pending timer in
	    /// GetValidRecipients.
	    /// </summary>
	    string s_SearchTerm = "";
	    DateTime dt_SearchTime = DateTime.Now;

	    private void RemoveActivityLoader()
	    {
		    ai_Recipient.IsRunning = false;
		    ai_Recipient.IsVisible = false;
	    }
	    
	    /// <summary>
	    /// Shows the spinner, then waits 200 ms. If the query is still the latest text, it calls
	    /// the API on the main thread. Otherwise it clears the suggestions. Returning false from
	    /// the timer callback makes it run only once.
	    /// </summary>
	    private void GetValidRecipients(string query)
	    {
		    ai_Recipient.IsRunning = true;
		    ai_Recipient.IsVisible = true;

		    bool success; 
		    ValidRecipientResult data;
		    
		    Device.StartTimer(TimeSpan.FromMilliseconds(200), () =>
		    {
			    if (query == s_SearchTerm)
			    {
				    Device.BeginInvokeOnMainThread(async () =>
				    {
					    // A query made only of whitespace, such as three spaces, uses the endpoint
					    // without a search term.
					    if (string.IsNullOrWhiteSpace(query))
					    {
						    (success, data) = await Api.CallApiAsync<ValidRecipientResult>("/v1/coffeechat/validrecipients");
					    }
					    else
					    {
						    (success, data) = await Api.CallApiAsync<ValidRecipientResult>("/v1/coffeechat/validrecipients/" +  query);
					    }
					
					    if (!success)
					    {
						    SomethingWentWrong();
						    RemoveActivityLoader();
						    return; 
					    }
					
					    RemoveActivityLoader();

					    // Duplicates by MultiUserId are removed first because Dictionary.Add
					    // throws on a repeated key. At most the first 10 users become suggestions,
					    // keyed by id and showing first name and surname.
					    recipients = data.Users.GroupBy(g => g.MultiUserId).Select(s => s.First()).ToList();
					    Dictionary<int, string> suggestions = new Dictionary<int, string>();
					    
					    foreach (CoffeeChatValidRecipient user in recipients.Take(10))
					    {
						    suggestions.Add((int)user.MultiUserId, $"{user.Firstname} {user.Surname}");
					    }

					    // RemoveActivityLoader has just stopped the spinner, so the placeholder is
					    // added whenever the result is empty.
					    if (recipients.Count == 0 && !ai_Recipient.IsRunning){ suggestions.Add(-1, "No match found"); };
					    

					    RecipientPicker.ItemSource = suggestions;
				    });
			    }
			    else
			    {
				    RecipientPicker.ItemSource = null;
			    }
			    return false;
		    });
	    }
	    
	    /// <summary>
	    /// Shows the overlay, then runs SubmitForm once after 200 ms. Returning false stops the
	    /// timer.
	    /// </summary>
	    private void Submit_Clicked(object sender, EventArgs e)
	    {
		    ShowOverlay();
		    Device.StartTimer(TimeSpan.FromMilliseconds(200), () =>
		    {
			    SubmitForm();
			    return false;
		    });
	    }
	    
	    /// <summary>
	    /// Checks run in order: every field filled, start not in the past, start before end,
	    /// character limits, then Other text when needed. Each failure shows an alert and hides the
	    /// overlay. Start and end both add their picked time to the same selected date, so a start
	    /// at 16:00 with an end at 15:00 is rejected.
	    /// </summary>
	    async void SubmitForm(bool ForceExecute = false)
	    {
		    if (!CheckCanSubmit())
		    {
			    await DisplayAlert("Detail missing", "Some information was missing, please make sure the whole form is completed", "OK");
			    HideOverlay();
			    return;
		    }

		    var _StartTime = SelectedDate.Value.Add(SelectedStartTime.Value);
		    var _EndTime = SelectedDate.Value.Add(SelectedEndTime.Value);
       
		    if (_StartTime < DateTime.Now)
		    {
			    await DisplayAlert("Invalid Date/Time", "Pick a valid time", "OK");
			    HideOverlay();
			    return;
		    }

		    if (_StartTime >= _EndTime)
		    {
			    await DisplayAlert("Invalid Timeframe", "The start time must be before the end time", "OK");
			    HideOverlay();
			    return;
		    }

		    if (!CheckMaxCharacters(SelectedTopic.Value))
		    {
			    HideOverlay();
			    return;
		    }
		    
		    CoffeeChatRequest coffeeChatRequest = new CoffeeChatRequest()
		    {
			    TopicId=SelectedTopic.Value,
			    Location=SelectedLocation,
			    StartTime=_StartTime,
			    EndTime=_EndTime,
			    RecipientIds=SelectedRecipients,
			    Note=(string.IsNullOrWhiteSpace(NotesEditor.Text)) ? "" : NotesEditor.Text
		    };

		    if (coffeeChatRequest.TopicId == TopicOtherId)
		    {
			    if (string.IsNullOrWhiteSpace(TopicOtherEntry.Text))
			    {
				    await DisplayAlert("Detail missing","Please provide other topic name or select one of the defaults","OK");
				    HideOverlay();
				    return;
			    }

			    coffeeChatRequest.TopicOther = TopicOtherEntry.Text;
		    }

		    ActivityIndicator.IsRunning = true;

		    // A bool interpolates as "True" or "False", so the query reads forceExecute=False on
		    // the first attempt.
		    var (s,coffeeChat) = await Api.CallApiAsync<CoffeeChat>(
			                                          $"/v1/coffeechat?forceExecute={ForceExecute}",
			                                          RequestMethod.POST,
			                                          coffeeChatRequest);

		    if (!s)
		    {
			    await DisplayAlert("Something went wrong", "Coffee Chat creation failed", "OK");
			    HideOverlay();
			    return;
		    }
		    
		    // An id of -1 marks a booking conflict. "Send Anyway" is the cancel button, so it
		    // returns false and resubmits with forceExecute true. That repeats every check with
		    // the overlay still up. "Change Date/Time" hides the overlay and leaves the form as it
		    // is.
		    if (coffeeChat.Id == -1)
		    {
			    if (!await DisplayAlert("Conflict Found","Another coffee chat has been booked for this time.", "Change Date/Time","Send Anyway"))
			    {
				    SubmitForm(true);
			    }
			    else
			    {
				    HideOverlay();
				    ActivityIndicator.IsRunning = false;
			    }
		    }
		    else
		    {
			    HideOverlay();
			    ActivityIndicator.IsRunning = false;
			    
			    // After a successful create, this page is popped whatever the answer. On Yes, the
			    // chat's detail page is pushed, then the attachments page on top of it.
			    var uploadNow = await DisplayAlert("Upload an Attachment?", "Do you wish to upload an attachment for this chat?", "Yes", "Not Now");

			    Navigation.PopAsync();
			    
			    if (uploadNow == true)
			    {
				    CoffeeChatDetail coffeeChatDetail = new CoffeeChatDetail(DataManager, coffeeChat.Id);
				    Navigation.PushAsync(coffeeChatDetail);
				    Navigation.PushAsync(new Attachments(DataManager, coffeeChat.Id, coffeeChatDetail));
			    }
		    }
	    }
	    
	    /// <summary>
	    /// The alert is posted to the main thread because callers reach here after awaits or from
	    /// timer callbacks.
	    /// </summary>
	    private void SomethingWentWrong()
	    {
		    Device.BeginInvokeOnMainThread((() =>
		    {
			    DisplayAlert("Something went wrong", "An error occurred while trying to retrieve the requested data. Please check your connection and try again.", "OK");
		    }));
	    }
	    
	    bool b_TimePickedIntervalChanged = false;
	    
	    /// <summary>
	    /// The shape of the validrecipients response. Only Users is read here.
	    /// </summary>
	    private class ValidRecipientResult
	    {
		    public List<CoffeeChatValidRecipient> Users { get; set; }
		    public int RecordCount { get; set; }
	    }

    }
}
