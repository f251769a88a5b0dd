/*
 * Builds the incident page's details tab in code and fills the shared fields that the other
 * partial parts of the page read. A premises picker and its "Other" entry come first, followed by
 * three groups for closure, fire and crime, each a StackLayout created hidden and appended to
 * sl_Details in that order. Every picker starts on its "-- Please Select --" entry at index 0.
 * Three "Other" pickers reveal a free-text entry through SelectedIndexChanged by comparing the
 * selected text with "Other (please specify)", and the occurrence picker also reveals the
 * fire-cause subgroup. Three hidden description editors go into sl_Description instead, so
 * sl_Details and sl_Description must already exist before this runs.
 */
#region Using Directives

using System;

using Bravatec.Xamarin.Forms;


using Xamarin.Forms;

using Color = Xamarin.Forms.Color;
using Label = Xamarin.Forms.Label;



#endregion

namespace Bravatec.Xamarin.Shell
{
	public partial class IncidentAddEdit : CorePage
	{
		#region Page Building

		/// <summary>
		/// Creates each details-tab control and assigns it to a page field. Controls appear in the
		/// order they are added to their parent layout, so moving an Add call moves that control on
		/// screen. Calling the method a second time would build a second set of controls and
		/// replace the field references.
		/// </summary>
		private void BuildDetailsTab()
		{
			// Fonts and colours come from DataManager.Options, so every label on this tab follows
			// the same configured style.
			lbl_WherePremises = new FontLabel()
			{
				FontFamily = DataManager.Options.TextFamily,
				Text = "Where in the premises:",
				FontSize = DataManager.Options.PrimaryTextSize,
				TextColor = DataManager.Options.DarkText
			};
			sl_Details.Children.Add(lbl_WherePremises);

			// The order of the items added below fixes their indexes, and index 0 is the
			// placeholder that is selected before the handler is attached.
			cbo_ClosurePremises = new PickerExtended
			{
				HeightRequest = 45,
				IsEnabled = true,
				BackgroundColor = c_PickerBackground,
				TextColor = c_PickerText,
				PlaceholderTextColor = c_PickerText,
				AutomationId = "sts_IncidentAddEdit_ClosurePremisesPicker",
				FontFamily = DataManager.Options.TextFamily,
				FontSize = DataManager.Options.PrimaryTextSize
			};
			cbo_ClosurePremises.Items.Add("-- Please Select --");
			cbo_ClosurePremises.Items.Add("Kitchen");
			cbo_ClosurePremises.Items.Add("Toilets");
			cbo_ClosurePremises.Items.Add("Front of House");
			cbo_ClosurePremises.Items.Add("Back of House");
			cbo_ClosurePremises.Items.Add("Cellar");
			cbo_ClosurePremises.Items.Add("Garden");
			cbo_ClosurePremises.Items.Add("Yard");
			cbo_ClosurePremises.Items.Add("Internal Play");
			cbo_ClosurePremises.Items.Add("External Play");
			cbo_ClosurePremises.Items.Add("Hotel");
			cbo_ClosurePremises.Items.Add("Accommodation");
			// This text must match the literal compared in the SelectedIndexChanged handler
			// exactly, or the "Other" entry will never appear.
			cbo_ClosurePremises.Items.Add("Other (please specify)");
			sl_Details.Children.Add(cbo_ClosurePremises);

			// Starts hidden and becomes visible only while "Other (please specify)" (index 12
			// here) is the selected premises.
			txt_ClosurePremisesOther = new Entry()
			{
				HeightRequest = 45,
				IsVisible = false,
				Placeholder = "Other",
				FontSize = DataManager.Options.PrimaryTextSize,
				BackgroundColor = c_PickerBackground,
				TextColor = c_PickerText,
				Keyboard = Keyboard.Create(KeyboardFlags.None),
				AutomationId = "sts_IncidentAddEdit_ClosurePremisesOtherEntry",
				FontFamily = DataManager.Options.TextFamily
			};
			sl_Details.Children.Add(txt_ClosurePremisesOther);

			// The index is set before the handler is subscribed, so this initial selection does
			// not run the handler and the "Other" entry stays hidden.
			cbo_ClosurePremises.SelectedIndex = 0;
			cbo_ClosurePremises.SelectedIndexChanged += delegate (object sender, EventArgs e)
			{
				// Checks the selected item's text, not its index. Choosing index 12 shows the
				// entry, and going back to "Kitchen" (index 1) hides it again, although any text
				// already typed remains. This relies on SelectedIndex being a valid position in
				// Items.
				txt_ClosurePremisesOther.IsVisible = cbo_ClosurePremises.Items[cbo_ClosurePremises.SelectedIndex] == "Other (please specify)";
			};

			// The closure group is created hidden, and nothing in this method makes it visible, so
			// its visibility is controlled elsewhere on the page.
			sl_Closure = new StackLayout
			{
				IsVisible = false,
				Padding = 0
			};
			// Each question in the closure group begins with a spacer, which separates it from the
			// control above.
			AddSpacer(sl_Closure);

			sl_Closure.Children.Add(new FontLabel()
			{
				FontFamily = DataManager.Options.TextFamily,
				Text = "Reason for closure:",
				FontSize = DataManager.Options.PrimaryTextSize,
				TextColor = DataManager.Options.DarkText
			});

			// No handler is attached to the reason picker, so choosing a reason does not show or
			// hide anything.
			cbo_ClosureReason = new PickerExtended
			{
				HeightRequest = 45,
				IsEnabled = true,
				BackgroundColor = c_PickerBackground,
				TextColor = c_PickerText,
				PlaceholderTextColor = c_PickerText,
				AutomationId = "sts_IncidentAddEdit_ClosureReasonPicker",
				FontFamily = DataManager.Options.TextFamily,
				FontSize = DataManager.Options.PrimaryTextSize
			};
			cbo_ClosureReason.Items.Add("-- Please Select --");
			cbo_ClosureReason.Items.Add("EHO");
			cbo_ClosureReason.Items.Add("Flood");
			cbo_ClosureReason.Items.Add("Police");
			cbo_ClosureReason.Items.Add("Licensing");
			cbo_ClosureReason.Items.Add("Utilities");
			cbo_ClosureReason.Items.Add("Voluntarily");
			cbo_ClosureReason.SelectedIndex = 0;
			sl_Closure.Children.Add(cbo_ClosureReason);
			AddSpacer(sl_Closure);

			sl_Closure.Children.Add(new FontLabel()
			{
				FontFamily = DataManager.Options.TextFamily,
				Text = "Expected duration:",
				FontSize = DataManager.Options.PrimaryTextSize,
				TextColor = DataManager.Options.DarkText
			});

			// Expected duration is typed as free text with no keyboard restriction, so it is not
			// limited to a number or a date.
			txt_ExpectedClosure = new Entry()
			{
				HeightRequest = 45,
				FontSize = DataManager.Options.PrimaryTextSize,
				BackgroundColor = c_PickerBackground,
				TextColor = c_PickerText,
				Keyboard = Keyboard.Create(KeyboardFlags.None),
				AutomationId = "sts_IncidentAddEdit_ExpectedClosureEntry",
				FontFamily = DataManager.Options.TextFamily
			};
			sl_Closure.Children.Add(txt_ExpectedClosure);
			AddSpacer(sl_Closure);

			sl_Closure.Children.Add(new FontLabel()
			{
				FontFamily = DataManager.Options.TextFamily,
				Text = "Describe in detail what happened incuding what caused the incident:",
				FontSize = DataManager.Options.PrimaryTextSize,
				TextColor = DataManager.Options.DarkText
			});

			// An auto-growing editor that sits inside the closure group and is therefore shown or
			// hidden along with it.
			txt_IncidentDetail = new EditorAutoHeight
			{
				Placeholder = "Type here...",
				PlaceholderColor = c_PickerText,
				FontSize = DataManager.Options.PrimaryTextSize,
				BackgroundColor = c_PickerBackground,
				TextColor = c_PickerText,
				Keyboard = Keyboard.Create(KeyboardFlags.None),
				AutomationId = "sts_IncidentAddEdit_IncidentDetailEditor",
				FontFamily = DataManager.Options.TextFamily
			};
			sl_Closure.Children.Add(txt_IncidentDetail);


			// Unlike the editors around it, this one is added to sl_Description rather than
			// sl_Closure and starts hidden itself. Its visibility therefore does not depend on the
			// closure group.
			txt_ClosureDescription = new EditorAutoHeight
			{
				Placeholder = "Type here...",
				PlaceholderColor = c_PickerText,
				IsVisible = false,
				FontSize = DataManager.Options.PrimaryTextSize,
				BackgroundColor = c_PickerBackground,
				TextColor = c_PickerText,
				Keyboard = Keyboard.Create(KeyboardFlags.CapitalizeSentence),
				AutomationId = "sts_IncidentAddEdit_ClosureDescriptionEditor",
				FontFamily = DataManager.Options.TextFamily
			};
			sl_Description.Children.Add(txt_ClosureDescription);

			// Also placed in sl_Description and hidden. It sits below the closure description in
			// that layout.
			txt_FoodPoisoningDescription = new EditorAutoHeight
			{
				Placeholder = "Type here...",
				PlaceholderColor = c_PickerText,
				IsVisible = false,
				FontSize = DataManager.Options.PrimaryTextSize,
				BackgroundColor = c_PickerBackground,
				TextColor = c_PickerText,
				Keyboard = Keyboard.Create(KeyboardFlags.CapitalizeSentence),
				AutomationId = "sts_IncidentAddEdit_FoodPoisoningDescripitonEditor",
				FontFamily = DataManager.Options.TextFamily
			};
			sl_Description.Children.Add(txt_FoodPoisoningDescription);

			// The third hidden editor in sl_Description. All three use sentence capitalisation,
			// while the closure editors use KeyboardFlags.None.
			txt_ForeignBodyComplaint = new EditorAutoHeight
			{
				Placeholder = "Type here...",
				PlaceholderColor = c_PickerText,
				IsVisible = false,
				FontSize = DataManager.Options.PrimaryTextSize,
				BackgroundColor = c_PickerBackground,
				TextColor = c_PickerText,
				Keyboard = Keyboard.Create(KeyboardFlags.CapitalizeSentence),
				AutomationId = "sts_IncidentAddEdit_ForeignBodyComplaintEditor",
				FontFamily = DataManager.Options.TextFamily
			};
			sl_Description.Children.Add(txt_ForeignBodyComplaint);
			// This spacer belongs to sl_Closure, so it follows txt_IncidentDetail there even
			// though the editors just above went to another layout.
			AddSpacer(sl_Closure);

			sl_Closure.Children.Add(new FontLabel()
			{
				FontFamily = DataManager.Options.TextFamily,
				Text = "What was done/needs to be done to get the premises open again?",
				FontSize = DataManager.Options.PrimaryTextSize,
				TextColor = DataManager.Options.DarkText
			});

			// Free-text answer in the closure group about reopening the premises.
			txt_PremisesOpen = new EditorAutoHeight
			{
				Placeholder = "Type here...",
				PlaceholderColor = c_PickerText,
				FontSize = DataManager.Options.PrimaryTextSize,
				BackgroundColor = c_PickerBackground,
				TextColor = c_PickerText,
				Keyboard = Keyboard.Create(KeyboardFlags.None),
				AutomationId = "sts_IncidentAddEdit_PremisesOpenEditor",
				FontFamily = DataManager.Options.TextFamily
			};
			sl_Closure.Children.Add(txt_PremisesOpen);
			AddSpacer(sl_Closure);

			sl_Closure.Children.Add(new FontLabel()
			{
				FontFamily = DataManager.Options.TextFamily,
				Text = "What was done/needs to be done to prevent the incident from happening again?",
				FontSize = DataManager.Options.PrimaryTextSize,
				TextColor = DataManager.Options.DarkText
			});

			// The last control in the closure group.
			txt_PreventAgain = new EditorAutoHeight
			{
				Placeholder = "Type here...",
				PlaceholderColor = c_PickerText,
				FontSize = DataManager.Options.PrimaryTextSize,
				BackgroundColor = c_PickerBackground,
				TextColor = c_PickerText,
				Keyboard = Keyboard.Create(KeyboardFlags.None),
				AutomationId = "sts_IncidentAddEdit_PreventAgainEditor",
				FontFamily = DataManager.Options.TextFamily
			};
			sl_Closure.Children.Add(txt_PreventAgain);

			// The closure group is added after the premises controls, so it appears beneath them
			// when it is shown.
			sl_Details.Children.Add(sl_Closure);

			// The fire group is created hidden like the closure group, and it contains the nested
			// cause subgroup built below.
			sl_Fire = new StackLayout
			{
				IsVisible = false,
				Padding = 0
			};
			AddSpacer(sl_Fire);


			sl_Fire.Children.Add(new FontLabel()
			{
				FontFamily = DataManager.Options.TextFamily,
				Text = "Type of Occurrence:",
				FontSize = DataManager.Options.PrimaryTextSize,
				TextColor = DataManager.Options.DarkText
			});

			cbo_IncidentOccurrence = new PickerExtended
			{
				HeightRequest = 45,
				IsEnabled = true,
				BackgroundColor = c_PickerBackground,
				TextColor = c_PickerText,
				PlaceholderTextColor = c_PickerText,
				AutomationId = "sts_IncidentAddEdit_IncidentOccurrencePicker",
				FontFamily = DataManager.Options.TextFamily,
				FontSize = DataManager.Options.PrimaryTextSize
			};
			cbo_IncidentOccurrence.Items.Add("-- Please Select --");
			cbo_IncidentOccurrence.Items.Add("Fire");
			cbo_IncidentOccurrence.Items.Add("Damage to Property");
			cbo_IncidentOccurrence.Items.Add("Collapse of building/structure");
			cbo_IncidentOccurrence.Items.Add("Explosion");
			cbo_IncidentOccurrence.Items.Add("Collapse of scaffolding");
			cbo_IncidentOccurrence.Items.Add("Release of substances/gas");
			cbo_IncidentOccurrence.Items.Add("Other (please specify)");
			// Setting the index before subscribing keeps the fire-cause subgroup hidden at start.
			cbo_IncidentOccurrence.SelectedIndex = 0;
			sl_Fire.Children.Add(cbo_IncidentOccurrence);

			txt_IncidentOccurrenceOther = new Entry()
			{
				HeightRequest = 45,
				IsVisible = false,
				Placeholder = "Other",
				FontSize = DataManager.Options.PrimaryTextSize,
				BackgroundColor = c_PickerBackground,
				TextColor = c_PickerText,
				Keyboard = Keyboard.Create(KeyboardFlags.None),
				AutomationId = "sts_IncidentAddEdit_IncidentOccurrenceOtherEntry",
				FontFamily = DataManager.Options.TextFamily
			};

			// Any later selection change, including a change back to the placeholder, makes
			// sl_FireCause visible. This handler never hides it again. The "Other" entry follows
			// the same text comparison used for premises.
			cbo_IncidentOccurrence.SelectedIndexChanged += delegate (object sender, EventArgs e)
			{
				txt_IncidentOccurrenceOther.IsVisible = cbo_IncidentOccurrence.Items[cbo_IncidentOccurrence.SelectedIndex] == "Other (please specify)";
				sl_FireCause.IsVisible = true;
			};
			// Adding the entry after subscribing makes no difference, because the handler runs
			// only on later selection changes.
			sl_Fire.Children.Add(txt_IncidentOccurrenceOther);

			// Nested inside sl_Fire, so it is visible on screen only when sl_Fire is visible as
			// well as this flag being true.
			sl_FireCause = new StackLayout
			{
				IsVisible = false,
				Padding = 0
			};
			AddSpacer(sl_FireCause);

			sl_FireCause.Children.Add(new FontLabel()
			{
				FontFamily = DataManager.Options.TextFamily,
				Text = "What is the likely cause?",
				FontSize = DataManager.Options.PrimaryTextSize,
				TextColor = DataManager.Options.DarkText
			});

			// The cause list has its own "Other (please specify)" at index 8, which reveals the
			// entry below.
			cbo_FireCause = new PickerExtended
			{
				HeightRequest = 45,
				IsEnabled = true,
				BackgroundColor = c_PickerBackground,
				TextColor = c_PickerText,
				PlaceholderTextColor = c_PickerText,
				AutomationId = "sts_IncidentAddEdit_FireCausePicker",
				FontFamily = DataManager.Options.TextFamily,
				FontSize = DataManager.Options.PrimaryTextSize
			};
			cbo_FireCause.Items.Add("-- Please Select --");
			cbo_FireCause.Items.Add("Arson");
			cbo_FireCause.Items.Add("Electrical");
			cbo_FireCause.Items.Add("Kitchen Equipment");
			cbo_FireCause.Items.Add("Chimney/Hot Ashes");
			cbo_FireCause.Items.Add("Cigarettes/Matches");
			cbo_FireCause.Items.Add("Candles");
			cbo_FireCause.Items.Add("Not Known");
			cbo_FireCause.Items.Add("Other (please specify)");
			cbo_FireCause.SelectedIndex = 0;
			sl_FireCause.Children.Add(cbo_FireCause);

			txt_IncidentFireCauseOther = new Entry()
			{
				HeightRequest = 45,
				IsVisible = false,
				Placeholder = "Other",
				FontSize = DataManager.Options.PrimaryTextSize,
				BackgroundColor = c_PickerBackground,
				TextColor = c_PickerText,
				Keyboard = Keyboard.Create(KeyboardFlags.None),
				AutomationId = "sts_IncidentAddEdit_IncidentFireCauseOtherEntry",
				FontFamily = DataManager.Options.TextFamily
			};

			// Same pattern as the other "Other" pickers: the entry is visible exactly while the
			// selected text is "Other (please specify)".
			cbo_FireCause.SelectedIndexChanged += delegate (object sender, EventArgs e)
			{
				txt_IncidentFireCauseOther.IsVisible = cbo_FireCause.Items[cbo_FireCause.SelectedIndex] == "Other (please specify)";
			};
			sl_FireCause.Children.Add(txt_IncidentFireCauseOther);

			AddSpacer(sl_FireCause);

			sl_FireCause.Children.Add(new FontLabel()
			{
				FontFamily = DataManager.Options.TextFamily,
				Text = "Did the fire brigade attend?",
				FontSize = DataManager.Options.PrimaryTextSize,
				TextColor = DataManager.Options.DarkText
			});

			// Despite its prefix, this is a three-item picker (placeholder, Yes, No), not a radio
			// button.
			rb_FireBrigade = new PickerExtended
			{
				HeightRequest = 45,
				IsEnabled = true,
				BackgroundColor = c_PickerBackground,
				TextColor = c_PickerText,
				PlaceholderTextColor = c_PickerText,
				AutomationId = "sts_IncidentAddEdit_FireBrigadePicker",
				FontFamily = DataManager.Options.TextFamily,
				FontSize = DataManager.Options.PrimaryTextSize
			};
			rb_FireBrigade.Items.Add("-- Please Select --");
			rb_FireBrigade.Items.Add("Yes");
			rb_FireBrigade.Items.Add("No");
			rb_FireBrigade.SelectedIndex = 0;
			sl_FireCause.Children.Add(rb_FireBrigade);

			AddSpacer(sl_FireCause);

			sl_FireCause.Children.Add(new FontLabel()
			{
				FontFamily = DataManager.Options.TextFamily,
				Text = "Was the pub closed?",
				FontSize = DataManager.Options.PrimaryTextSize,
				TextColor = DataManager.Options.DarkText
			});

			// Again a picker with placeholder, Yes and No. No handler is attached, so answering
			// does not change what is shown.
			rb_PubClosed = new PickerExtended
			{
				HeightRequest = 45,
				IsEnabled = true,
				BackgroundColor = c_PickerBackground,
				TextColor = c_PickerText,
				PlaceholderTextColor = c_PickerText,
				AutomationId = "sts_IncidentAddEdit_PubClosedPicker",
				FontFamily = DataManager.Options.TextFamily,
				FontSize = DataManager.Options.PrimaryTextSize
			};
			rb_PubClosed.Items.Add("-- Please Select --");
			rb_PubClosed.Items.Add("Yes");
			rb_PubClosed.Items.Add("No");
			rb_PubClosed.SelectedIndex = 0;
			sl_FireCause.Children.Add(rb_PubClosed);
			AddSpacer(sl_FireCause);

			sl_FireCause.Children.Add(new FontLabel()
			{
				FontFamily = DataManager.Options.TextFamily,
				Text = "If Yes, how long?",
				FontSize = DataManager.Options.PrimaryTextSize,
				TextColor = DataManager.Options.DarkText
			});

			// The duration entry is always visible inside the cause subgroup, whatever answer
			// rb_PubClosed holds.
			txt_FireExpectedClosure = new Entry()
			{
				HeightRequest = 45,
				FontSize = DataManager.Options.PrimaryTextSize,
				BackgroundColor = c_PickerBackground,
				TextColor = c_PickerText,
				Keyboard = Keyboard.Create(KeyboardFlags.None),
				AutomationId = "sts_IncidentAddEdit_FireExpectedClosureEntry",
				FontFamily = DataManager.Options.TextFamily
			};
			sl_FireCause.Children.Add(txt_FireExpectedClosure);
			// The cause subgroup is appended last inside sl_Fire, after the occurrence picker and
			// its "Other" entry, and only then is sl_Fire added to the tab.
			sl_Fire.Children.Add(sl_FireCause);
			sl_Details.Children.Add(sl_Fire);

			// The crime group is created hidden and, unlike the closure and fire groups, gets no
			// leading spacer before its first label.
			sl_Crime = new StackLayout
			{
				IsVisible = false,
				Padding = 0
			};
			sl_Crime.Children.Add(new FontLabel()
			{
				FontFamily = DataManager.Options.TextFamily,
				Text = "Incident Type:",
				FontSize = DataManager.Options.PrimaryTextSize,
				TextColor = DataManager.Options.DarkText
			});

			// The security type list has no "Other" option and no handler. Its "Accommodation"
			// item is unrelated to the premises picker's item of the same name.
			cbo_IncidentSecurityType = new PickerExtended
			{
				HeightRequest = 45,
				IsEnabled = true,
				BackgroundColor = c_PickerBackground,
				TextColor = c_PickerText,
				PlaceholderTextColor = c_PickerText,
				AutomationId = "sts_IncidentAddEdit_IncidentSecurityPicker",
				FontFamily = DataManager.Options.TextFamily,
				FontSize = DataManager.Options.PrimaryTextSize
			};
			cbo_IncidentSecurityType.Items.Add("-- Please Select --");
			cbo_IncidentSecurityType.Items.Add("Criminal Damage");
			cbo_IncidentSecurityType.Items.Add("Hoax");
			cbo_IncidentSecurityType.Items.Add("Indecency/Harassment");
			cbo_IncidentSecurityType.Items.Add("Attempted Burglary");
			cbo_IncidentSecurityType.Items.Add("Fraud");
			cbo_IncidentSecurityType.Items.Add("Theft/Loss");
			cbo_IncidentSecurityType.Items.Add("Drugs");
			cbo_IncidentSecurityType.Items.Add("Armed Robbery");
			cbo_IncidentSecurityType.Items.Add("Violence/Verbal Abuse");
			cbo_IncidentSecurityType.Items.Add("Accommodation");
			cbo_IncidentSecurityType.SelectedIndex = 0;
			sl_Crime.Children.Add(cbo_IncidentSecurityType);
			AddSpacer(sl_Crime);

			sl_Crime.Children.Add(new FontLabel()
			{
				FontFamily = DataManager.Options.TextFamily,
				Text = "Did the police attend?",
				FontSize = DataManager.Options.PrimaryTextSize,
				TextColor = DataManager.Options.DarkText
			});

			// Same placeholder/Yes/No picker as the fire questions, with no handler attached.
			rb_Police = new PickerExtended
			{
				HeightRequest = 45,
				IsEnabled = true,
				BackgroundColor = c_PickerBackground,
				TextColor = c_PickerText,
				PlaceholderTextColor = c_PickerText,
				AutomationId = "sts_IncidentAddEdit_PolicePicker",
				FontFamily = DataManager.Options.TextFamily,
				FontSize = DataManager.Options.PrimaryTextSize
			};
			rb_Police.Items.Add("-- Please Select --");
			rb_Police.Items.Add("Yes");
			rb_Police.Items.Add("No");
			rb_Police.SelectedIndex = 0;
			sl_Crime.Children.Add(rb_Police);
			AddSpacer(sl_Crime);

			sl_Crime.Children.Add(new FontLabel()
			{
				FontFamily = DataManager.Options.TextFamily,
				Text = "Crime reference number:",
				FontSize = DataManager.Options.PrimaryTextSize,
				TextColor = DataManager.Options.DarkText
			});

			// The crime reference is stored as free text with no format check here.
			txt_CrimeRef = new Entry()
			{
				HeightRequest = 45,
				FontSize = DataManager.Options.PrimaryTextSize,
				BackgroundColor = c_PickerBackground,
				TextColor = c_PickerText,
				Keyboard = Keyboard.Create(KeyboardFlags.None),
				AutomationId = "sts_IncidentAddEdit_CrimeRefEntry",
				FontFamily = DataManager.Options.TextFamily
			};
			sl_Crime.Children.Add(txt_CrimeRef);
			// The crime group is added last, so sl_Details ends up as premises label, premises
			// picker, "Other" entry, closure group, fire group, crime group.
			sl_Details.Children.Add(sl_Crime);
		}
        #endregion
    }
}
