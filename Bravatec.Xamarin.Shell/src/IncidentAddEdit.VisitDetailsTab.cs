/*
 * Builds the visit-details tab of the incident add/edit page. It clears sl_VisitDetails and fills
 * it from top to bottom with a label and an input for each question: visit type, visitor name,
 * telephone, email, what happened, issues raised, whether a report was issued, and two food
 * hygiene questions. The controls are stored in class fields rather than locals, so they stay
 * reachable after the method returns. The only interaction is the visit-type picker's handler,
 * which shows the "Other" box or the hygiene questions depending on the chosen item's text. Each
 * picker starts on its placeholder item at index 0.
 */
using System;

using Xamarin.Forms;

using Bravatec.Xamarin.Forms;


using PclStorage = PCLStorage;

using MediaPlugin = Plugin.Media;
using CrossSAP = Plugin.SimpleAudioPlayer.CrossSimpleAudioPlayer;








namespace Bravatec.Xamarin.Shell
{
public partial class IncidentAddEdit : CorePage
{
#region { VISIT DETAILS }

/// <summary>
/// Clearing first means a second call does not stack duplicate controls. Every field is reassigned
/// to a new control, so earlier input and selections are dropped and the hygiene questions go back
/// to hidden.
/// </summary>
void BuildVisitDetailsTab()
{
	sl_VisitDetails.Children.Clear();

	sl_VisitDetails.Children.Add(new FontLabel
	{
		FontFamily = DataManager.Options.TextFamily,
		Text = "Type of Visit:",
		FontSize = DataManager.Options.PrimaryTextSize,
		TextColor = DataManager.Options.DarkText,
	});

	cbo_Visit = new PickerExtended
	{
		HeightRequest = 45,
		IsEnabled = true,
		BackgroundColor = c_PickerBackground,
		TextColor = c_PickerText,
		PlaceholderTextColor = c_PickerText,
		AutomationId = "sts_IncidentAddEdit_VisitPicker",
		FontFamily = DataManager.Options.TextFamily,
		FontSize = DataManager.Options.PrimaryTextSize
	};

	// Index 0 is the placeholder. The handler below matches items by their exact text, so
	// rewording "Other (please specify)" or "Food Hygiene inspection" here without also changing
	// the handler would leave the extra controls hidden for good.
	cbo_Visit.Items.Add("-- Please Select --");
	cbo_Visit.Items.Add("Health & Safety inspection");
	cbo_Visit.Items.Add("Accident investigation");
	cbo_Visit.Items.Add("Food Hygiene inspection");
	cbo_Visit.Items.Add("Food complaint investigation");
	cbo_Visit.Items.Add("Fire safety inspection");
	cbo_Visit.Items.Add("Employee accommodation inspection");
	cbo_Visit.Items.Add("Noise/odour nuisance");
	cbo_Visit.Items.Add("Litter/waste");
	cbo_Visit.Items.Add("Police - Crime, disorder, drugs");
	cbo_Visit.Items.Add("Licensing officer");
	cbo_Visit.Items.Add("Underage sales");
	cbo_Visit.Items.Add("Trading Standards/Weights & Measures");
	cbo_Visit.Items.Add("Sampling");
	cbo_Visit.Items.Add("Other (please specify)");
		
	// Free-text box for the "Other" choice. It starts hidden and is added right after the picker,
	// so it appears just beneath it when shown.
	txt_VisitOther = new Entry
	{
		HeightRequest = 45,
		IsVisible = false,
		Placeholder = "Other",
		FontSize = DataManager.Options.PrimaryTextSize,
		BackgroundColor = c_PickerBackground,
		TextColor = c_PickerText,
		Keyboard = Keyboard.Create(KeyboardFlags.None),
		AutomationId = "sts_IncidentAddEdit_VisitOtherEntry",
		FontFamily = DataManager.Options.TextFamily
	};

	// Setting index 0 before attaching the handler keeps the handler from running during the
	// build. The handler touches the hygiene controls, which are only created further down this
	// method.
	cbo_Visit.SelectedIndex = 0;
	cbo_Visit.SelectedIndexChanged += (object sender, EventArgs e) =>
	{
		// Every flag is recomputed from the current item on each change. Picking "Food Hygiene
		// inspection" (index 3) shows the four hygiene controls, and picking anything else,
		// including the placeholder, hides them again. The Other box works the same way with index
		// 14.
		txt_VisitOther.IsVisible = (cbo_Visit.Items[cbo_Visit.SelectedIndex] == "Other (please specify)");

		lbl_HygieneScore.IsVisible = (cbo_Visit.Items[cbo_Visit.SelectedIndex] == "Food Hygiene inspection");
		rb_HygieneScore.IsVisible = (cbo_Visit.Items[cbo_Visit.SelectedIndex] == "Food Hygiene inspection");
		lbl_HygieneRating.IsVisible = (cbo_Visit.Items[cbo_Visit.SelectedIndex] == "Food Hygiene inspection");
		cbo_HygieneRating.IsVisible = (cbo_Visit.Items[cbo_Visit.SelectedIndex] == "Food Hygiene inspection");
	};
	
	sl_VisitDetails.Children.Add(cbo_Visit);
	sl_VisitDetails.Children.Add(txt_VisitOther);

	AddSpacer(sl_VisitDetails);

	sl_VisitDetails.Children.Add(new FontLabel
	{
		FontFamily = DataManager.Options.TextFamily,
		Text = "Name:",
		FontSize = DataManager.Options.PrimaryTextSize,
		TextColor = DataManager.Options.DarkText,
	});
	// The name, telephone and email entries share one style and all use an unflagged keyboard, so
	// none of them gets a phone or email layout.
	txt_VisitorName = new Entry
	{
		HeightRequest = 45,
		FontSize = DataManager.Options.PrimaryTextSize,
		BackgroundColor = c_PickerBackground,
		TextColor = c_PickerText,
		Keyboard = Keyboard.Create(KeyboardFlags.None),
		AutomationId = "sts_IncidentAddEdit_VisitorNameEntry",
		FontFamily = DataManager.Options.TextFamily
	};
	sl_VisitDetails.Children.Add(txt_VisitorName);

	AddSpacer(sl_VisitDetails);

	sl_VisitDetails.Children.Add(new FontLabel
	{
		FontFamily = DataManager.Options.TextFamily,
		Text = "Telephone:",
		FontSize = DataManager.Options.PrimaryTextSize,
		TextColor = DataManager.Options.DarkText,
	});
	txt_VisitorTelephone = new Entry
	{
		HeightRequest = 45,
		FontSize = DataManager.Options.PrimaryTextSize,
		BackgroundColor = c_PickerBackground,
		TextColor = c_PickerText,
		Keyboard = Keyboard.Create(KeyboardFlags.None),
		AutomationId = "sts_IncidentAddEdit_VisitorTelephoneEntry",
		FontFamily = DataManager.Options.TextFamily
	};
	sl_VisitDetails.Children.Add(txt_VisitorTelephone);

	AddSpacer(sl_VisitDetails);

	sl_VisitDetails.Children.Add(new FontLabel
	{
		FontFamily = DataManager.Options.TextFamily,
		Text = "Email:",
		FontSize = DataManager.Options.PrimaryTextSize,
		TextColor = DataManager.Options.DarkText,
	});
	txt_VisitorEmail = new Entry
	{
		HeightRequest = 45,
		FontSize = DataManager.Options.PrimaryTextSize,
		BackgroundColor = c_PickerBackground,
		TextColor = c_PickerText,
		Keyboard = Keyboard.Create(KeyboardFlags.None),
		AutomationId = "sts_IncidentAddEdit_VisitorEmailEntry",
		FontFamily = DataManager.Options.TextFamily
	};
	sl_VisitDetails.Children.Add(txt_VisitorEmail);

	AddSpacer(sl_VisitDetails);

	sl_VisitDetails.Children.Add(new FontLabel
	{
		FontFamily = DataManager.Options.TextFamily,
		Text = "Describe what happened:",
		FontSize = DataManager.Options.PrimaryTextSize,
		TextColor = DataManager.Options.DarkText,
	});
	txt_VisitorDesc = new EditorAutoHeight
	{
		Placeholder = "Type here...",
		PlaceholderColor = c_PickerText,
		FontSize = DataManager.Options.PrimaryTextSize,
		BackgroundColor = c_PickerBackground,
		TextColor = c_PickerText,
		Keyboard = Keyboard.Create(KeyboardFlags.None),
		AutomationId = "sts_IncidentAddEdit_VisitorDescEditor",
		FontFamily = DataManager.Options.TextFamily
	};
	sl_VisitDetails.Children.Add(txt_VisitorDesc);


	AddSpacer(sl_VisitDetails);

	sl_VisitDetails.Children.Add(new FontLabel
	{
		FontFamily = DataManager.Options.TextFamily,
		Text = "Issues raised:",
		FontSize = DataManager.Options.PrimaryTextSize,
		TextColor = DataManager.Options.DarkText,
	});
	txt_VisitorIssues = new EditorAutoHeight
	{
		Placeholder = "Type here...",
		PlaceholderColor = c_PickerText,
		FontSize = DataManager.Options.PrimaryTextSize,
		TextColor = c_PickerText,
		BackgroundColor = c_PickerBackground,
		Keyboard = Keyboard.Create(KeyboardFlags.None),
		AutomationId = "sts_IncidentAddEdit_VisitorIssuesEditor",
		FontFamily = DataManager.Options.TextFamily
	};
	sl_VisitDetails.Children.Add(txt_VisitorIssues);

	AddSpacer(sl_VisitDetails);

	// The CRLF puts the note about attaching a scanned copy on its own line under the question.
	sl_VisitDetails.Children.Add(new FontLabel
	{
		FontFamily = DataManager.Options.TextFamily,
		Text = "Report Issued:\r\n(If yes, please scan & attach a copy in Documents tab)",
		FontSize = DataManager.Options.PrimaryTextSize,
		TextColor = DataManager.Options.DarkText,
	});

	// Report-issued picker, where index 0 is the placeholder, 1 is Yes and 2 is No. No handler is
	// attached, so choosing Yes reveals nothing on this tab.
	rb_Issues = new PickerExtended
	{
		HeightRequest = 45,
		IsEnabled = true,
		BackgroundColor = c_PickerBackground,
		TextColor = c_PickerText,
		PlaceholderTextColor = c_PickerText,
		AutomationId = "sts_IncidentAddEdit_IssuesPicker",
		FontFamily = DataManager.Options.TextFamily,
		FontSize = DataManager.Options.PrimaryTextSize
	};
	rb_Issues.Items.Add("-- Please Select --");
	rb_Issues.Items.Add("Yes");
	rb_Issues.Items.Add("No");
	sl_VisitDetails.Children.Add(rb_Issues);
	rb_Issues.SelectedIndex = 0;

	AddSpacer(sl_VisitDetails);


	// Food Hygiene Score
	lbl_HygieneScore = new FontLabel
	{
		FontFamily = DataManager.Options.TextFamily,
		IsVisible = false,
		Text = "Was a food hygiene rating score given:",
		FontSize = DataManager.Options.PrimaryTextSize,
		TextColor = DataManager.Options.DarkText,
	};

	// Added now even though it is hidden, so its place in the stack below the report question is
	// fixed and only its visibility changes later.
	sl_VisitDetails.Children.Add(lbl_HygieneScore);

	// Hidden like its label until the visit type is changed to a hygiene inspection.
	rb_HygieneScore = new PickerExtended
	{
		HeightRequest = 45,
		IsVisible = false,
		IsEnabled = true,
		BackgroundColor = c_PickerBackground,
		TextColor = c_PickerText,
		PlaceholderTextColor = c_PickerText,
		AutomationId = "sts_IncidentAddEdit_HygeineScorePicker",
		FontFamily = DataManager.Options.TextFamily,
		FontSize = DataManager.Options.PrimaryTextSize
	};
	rb_HygieneScore.Items.Add("-- Please Select --");
	rb_HygieneScore.Items.Add("Yes");
	rb_HygieneScore.Items.Add("No");
	sl_VisitDetails.Children.Add(rb_HygieneScore);
	rb_HygieneScore.SelectedIndex = 0;

	// This spacer is not one of the controls the handler toggles, so it stays in the layout for
	// every visit type.
	AddSpacer(sl_VisitDetails);


	// Food Hygiene Rating
	lbl_HygieneRating = new FontLabel
	{
		FontFamily = DataManager.Options.TextFamily,
		IsVisible = false,
		Text = "What was the food hygiene rating score given?",
		FontSize = DataManager.Options.PrimaryTextSize,
		TextColor = DataManager.Options.DarkText,
	};

	sl_VisitDetails.Children.Add(lbl_HygieneRating);

	// Hidden at first like its label. After that it is shown or hidden only by the cbo_Visit handler.
	cbo_HygieneRating = new PickerExtended
	{
		HeightRequest = 45,
		IsVisible = false,
		IsEnabled = true,
		BackgroundColor = c_PickerBackground,
		TextColor = c_PickerText,
		PlaceholderTextColor = c_PickerText,
		AutomationId = "sts_IncidentAddEdit_HygieneRatingPicker",
		FontFamily = DataManager.Options.TextFamily,
		FontSize = DataManager.Options.PrimaryTextSize
	};
	// Ratings are listed from 5 down to 0, so the item index is not the score. Index 1 is "5 -
	// Very Good", index 2 is "4 - Good" and index 6 is "0 - Urgent Improvement Necessary"; for
	// indices 1 to 6 the score is 6 minus the index.
	cbo_HygieneRating.Items.Add("-- Please Select --");
	cbo_HygieneRating.Items.Add("5 - Very Good");
	cbo_HygieneRating.Items.Add("4 - Good");
	cbo_HygieneRating.Items.Add("3 - Generally Satisfactory");
	cbo_HygieneRating.Items.Add("2 - Improvement Necessary");
	cbo_HygieneRating.Items.Add("1 - Major Improvement Necessary");
	cbo_HygieneRating.Items.Add("0 - Urgent Improvement Necessary");

	sl_VisitDetails.Children.Add(cbo_HygieneRating);
	// Reset to the placeholder on every build. Because the picker starts hidden, a rating can only
	// be picked once the visit type has been set to a food hygiene inspection.
	cbo_HygieneRating.SelectedIndex = 0;
}
#endregion
}
}
