/*
 * Builds the Injuries tab of the incident add/edit page by emptying the sl_Injuries layout and
 * refilling it top to bottom with groups of label, input control and spacer. Each picker gets a
 * fixed item list whose first entry is a "-- Please Select --" placeholder, and is set to index 0
 * after its items are added. Two free-text "Other" entries start hidden directly beneath their
 * pickers: the body-part one is toggled by an inline handler, and the injury one is wired to
 * cbo_InjuryOccurred_SelectionChanged. The control fields are reassigned to new instances on every
 * call, so code reading them afterwards sees only the latest build.
 */
using System;

using Xamarin.Forms;

using Bravatec.Xamarin.Forms;

namespace Bravatec.Xamarin.Shell
{
	public partial class IncidentAddEdit : CorePage
	{

		/// <summary>
		/// All controls share the same height, colours and font settings, so a styling change has
		/// to be repeated in each initializer.
		/// </summary>
		private void BuildInjuriesTab()
		{
			// Clearing first means a repeated build replaces the tab's contents instead of
			// appending a second copy of every control.
			sl_Injuries.Children.Clear();

			sl_Injuries.Children.Add(new FontLabel() { FontFamily = DataManager.Options.TextFamily, Text = "What injury occurred:", FontSize = DataManager.Options.PrimaryTextSize, TextColor = DataManager.Options.DarkText });
			cbo_InjuryOccurred = new Bravatec.Xamarin.Forms.PickerExtended()
			{
				HeightRequest = 45,
				IsEnabled = true,
				BackgroundColor = c_PickerBackground,
				TextColor = c_PickerText,
				PlaceholderTextColor = c_PickerText,
				AutomationId = "sts_IncidentAddEdit_InjuryOccuredPicker",
				FontFamily = DataManager.Options.TextFamily,
				FontSize = DataManager.Options.PrimaryTextSize
			};
			// An item's position is its SelectedIndex, so inserting an entry anywhere but the end
			// shifts the index of every later item; index 0 is the placeholder selected below.
			cbo_InjuryOccurred.Items.Add("-- Please Select --");
			cbo_InjuryOccurred.Items.Add("Abrasion/bruise");
			cbo_InjuryOccurred.Items.Add("Allergic reaction/Dermatitis");
			cbo_InjuryOccurred.Items.Add("Amputation");
			cbo_InjuryOccurred.Items.Add("Burn/scald");
			cbo_InjuryOccurred.Items.Add("Concussion");
			cbo_InjuryOccurred.Items.Add("Sprain/strain");
			cbo_InjuryOccurred.Items.Add("Dislocation");
			cbo_InjuryOccurred.Items.Add("Electric shock");
			cbo_InjuryOccurred.Items.Add("Eye injury");
			cbo_InjuryOccurred.Items.Add("Fracture");
			cbo_InjuryOccurred.Items.Add("Suffocation");
			cbo_InjuryOccurred.Items.Add("Insect sting/animal bite");
			cbo_InjuryOccurred.Items.Add("Cut/puncture/laceration");
			cbo_InjuryOccurred.Items.Add("Not specified");
			cbo_InjuryOccurred.Items.Add("Medical condition");
			cbo_InjuryOccurred.Items.Add("None");
			// The last entry sits at index 17; the entry field added next exists to capture free
			// text for this choice.
			cbo_InjuryOccurred.Items.Add("Other (please specify)");
			sl_Injuries.Children.Add(cbo_InjuryOccurred);
			// Hidden at creation and added straight after its picker, so when shown it appears
			// directly under the injury picker.
			txt_InjuryOccurredOther = new Entry()
			{
				HeightRequest = 45,
				IsVisible = false,
				Placeholder = "Other",
				FontSize = DataManager.Options.PrimaryTextSize,
				BackgroundColor = c_PickerBackground,
				TextColor = c_PickerText,
				Keyboard = Keyboard.Create(new KeyboardFlags()),
				AutomationId = "sts_IncidentAddEdit_InjuryOccurredOtherEntry",
				FontFamily = DataManager.Options.TextFamily,
			};
			sl_Injuries.Children.Add(txt_InjuryOccurredOther);
			// The placeholder is selected before the handler is attached, so this initial
			// assignment does not run cbo_InjuryOccurred_SelectionChanged during construction.
			cbo_InjuryOccurred.SelectedIndex = 0;
			this.cbo_InjuryOccurred.SelectedIndexChanged += new System.EventHandler(cbo_InjuryOccurred_SelectionChanged);

			AddSpacer(sl_Injuries);
			sl_Injuries.Children.Add(new FontLabel() { FontFamily = DataManager.Options.TextFamily, Text = "Body part injured:", FontSize = DataManager.Options.PrimaryTextSize, TextColor = DataManager.Options.DarkText });
			acb_BodyPartInjured = new Bravatec.Xamarin.Forms.PickerExtended()
			{
				HeightRequest = 45,
				IsEnabled = true,
				BackgroundColor = c_PickerBackground,
				TextColor = c_PickerText,
				PlaceholderTextColor = c_PickerText,
				AutomationId = "sts_IncidentAddEdit_BodyPartInjuredPicker",
				FontFamily = DataManager.Options.TextFamily,
				FontSize = DataManager.Options.PrimaryTextSize
			};
			acb_BodyPartInjured.Items.Add("-- Please Select --");
			acb_BodyPartInjured.Items.Add("None");
			acb_BodyPartInjured.Items.Add("Abdomen");
			acb_BodyPartInjured.Items.Add("Back");
			acb_BodyPartInjured.Items.Add("Chest");
			acb_BodyPartInjured.Items.Add("Face");
			acb_BodyPartInjured.Items.Add("Head");
			acb_BodyPartInjured.Items.Add("Groin");
			acb_BodyPartInjured.Items.Add("Torso");
			acb_BodyPartInjured.Items.Add("Multiple");
			acb_BodyPartInjured.Items.Add("Left Ankle");
			acb_BodyPartInjured.Items.Add("Right Ankle");
			acb_BodyPartInjured.Items.Add("Left Arm");
			acb_BodyPartInjured.Items.Add("Right Arm");
			acb_BodyPartInjured.Items.Add("Left Ear");
			acb_BodyPartInjured.Items.Add("Right Ear");
			acb_BodyPartInjured.Items.Add("Left Eye");
			acb_BodyPartInjured.Items.Add("Right Eye");
			acb_BodyPartInjured.Items.Add("Left Foot");
			acb_BodyPartInjured.Items.Add("Right Foot");
			acb_BodyPartInjured.Items.Add("Left Hand");
			acb_BodyPartInjured.Items.Add("Right Hand");
			acb_BodyPartInjured.Items.Add("Left Wrist");
			acb_BodyPartInjured.Items.Add("Right Wrist");
			acb_BodyPartInjured.Items.Add("Left Leg");
			acb_BodyPartInjured.Items.Add("Right Leg");
			// This entry is at index 26, and its exact text is what the handler below compares
			// against, so both strings must stay identical.
			acb_BodyPartInjured.Items.Add("Other (please specify)");
			sl_Injuries.Children.Add(acb_BodyPartInjured);
			txt_BodyPartInjuredOther = new Entry()
			{
				HeightRequest = 45,
				IsVisible = false,
				Placeholder = "Other",
				FontSize = DataManager.Options.PrimaryTextSize,
				BackgroundColor = c_PickerBackground,
				TextColor = c_PickerText,
				Keyboard = Keyboard.Create(new KeyboardFlags()),
				AutomationId = "sts_IncidentAddEdit_BPInjuredOtherEntry",
				FontFamily = DataManager.Options.TextFamily,
			};
			sl_Injuries.Children.Add(txt_BodyPartInjuredOther);
			// As with the injury picker, index 0 is set before subscribing, so the visibility
			// handler does not run for the initial selection.
			acb_BodyPartInjured.SelectedIndex = 0;
			this.acb_BodyPartInjured.SelectedIndexChanged += new System.EventHandler((object sender, EventArgs e) =>
			{
				// Visibility follows the selected item's text, not its index: choosing index 26
				// shows the entry, and choosing index 25, "Right Leg", hides it again. Hiding does
				// not clear text already typed into the entry.
				txt_BodyPartInjuredOther.IsVisible = acb_BodyPartInjured.Items[acb_BodyPartInjured.SelectedIndex] == "Other (please specify)";
			});

			AddSpacer(sl_Injuries);
			sl_Injuries.Children.Add(new FontLabel() { FontFamily = DataManager.Options.TextFamily, Text = "Treatment given:", FontSize = DataManager.Options.PrimaryTextSize, TextColor = DataManager.Options.DarkText });
			cbo_TreatmentGiven = new Bravatec.Xamarin.Forms.PickerExtended()
			{
				HeightRequest = 45,
				IsEnabled = true,
				BackgroundColor = c_PickerBackground,
				TextColor = c_PickerText,
				PlaceholderTextColor = c_PickerText,
				AutomationId = "sts_IncidentAddEdit_TreatmentGivenPicker",
				FontFamily = DataManager.Options.TextFamily,
				FontSize = DataManager.Options.PrimaryTextSize
			};
			// The treatment picker has no "Other" entry and no selection handler, so its choice
			// changes nothing else on the tab.
			cbo_TreatmentGiven.Items.Add("-- Please Select --");
			cbo_TreatmentGiven.Items.Add("None");
			cbo_TreatmentGiven.Items.Add("First aid on site");
			cbo_TreatmentGiven.Items.Add("Sent to hospital for treatment");
			cbo_TreatmentGiven.Items.Add("NHS walk-in centre");
			cbo_TreatmentGiven.Items.Add("GP");
			sl_Injuries.Children.Add(cbo_TreatmentGiven);
			cbo_TreatmentGiven.SelectedIndex = 0;

			AddSpacer(sl_Injuries);
			sl_Injuries.Children.Add(new FontLabel() { FontFamily = DataManager.Options.TextFamily, Text = "Treatment details:", FontSize = DataManager.Options.PrimaryTextSize, TextColor = DataManager.Options.DarkText });
			// Unlike the two "Other" entries, this free-text field is always visible and does not
			// depend on any picker.
			txt_TreatmentDetails = new Entry()
			{
				HeightRequest = 45,
				FontSize = DataManager.Options.PrimaryTextSize,
				BackgroundColor = c_PickerBackground,
				TextColor = c_PickerText,
				Keyboard = Keyboard.Create(new KeyboardFlags()),
				AutomationId = "sts_IncidentAddEdit_TreatmentDetailsEntry",
				FontFamily = DataManager.Options.TextFamily,
			};
			sl_Injuries.Children.Add(txt_TreatmentDetails);

			AddSpacer(sl_Injuries);
			sl_Injuries.Children.Add(new FontLabel() { FontFamily = DataManager.Options.TextFamily, Text = "Did the injured party become unconscious:", FontSize = DataManager.Options.PrimaryTextSize, TextColor = DataManager.Options.DarkText });
			rb_IPUnconscious = new Bravatec.Xamarin.Forms.PickerExtended()
			{
				HeightRequest = 45,
				IsEnabled = true,
				BackgroundColor = c_PickerBackground,
				TextColor = c_PickerText,
				PlaceholderTextColor = c_PickerText,
				AutomationId = "sts_IncidentAddEdit_IPUnconsciousPicker",
				FontFamily = DataManager.Options.TextFamily,
				FontSize = DataManager.Options.PrimaryTextSize
			};
			// Each of the three yes/no pickers uses the same layout: index 0 is the placeholder, 1
			// is "Yes" and 2 is "No".
			rb_IPUnconscious.Items.Add("-- Please Select --");
			rb_IPUnconscious.Items.Add("Yes");
			rb_IPUnconscious.Items.Add("No");
			sl_Injuries.Children.Add(rb_IPUnconscious);
			// Setting index 0 leaves the question showing the placeholder until the user picks an
			// answer.
			rb_IPUnconscious.SelectedIndex = 0;

			AddSpacer(sl_Injuries);
			sl_Injuries.Children.Add(new FontLabel() { FontFamily = DataManager.Options.TextFamily, Text = "Did the injured party need resuscitation:", FontSize = DataManager.Options.PrimaryTextSize, TextColor = DataManager.Options.DarkText });
			rb_IPResuscitation = new Bravatec.Xamarin.Forms.PickerExtended()
			{
				HeightRequest = 45,
				IsEnabled = true,
				BackgroundColor = c_PickerBackground,
				TextColor = c_PickerText,
				PlaceholderTextColor = c_PickerText,
				AutomationId = "sts_IncidentAddEdit_IPResuscitationPicker",
				FontFamily = DataManager.Options.TextFamily,
				FontSize = DataManager.Options.PrimaryTextSize
			};
			rb_IPResuscitation.Items.Add("-- Please Select --");
			rb_IPResuscitation.Items.Add("Yes");
			rb_IPResuscitation.Items.Add("No");
			sl_Injuries.Children.Add(rb_IPResuscitation);
			// No handler is attached to this or the other yes/no pickers, so their answers only
			// live in the picker fields.
			rb_IPResuscitation.SelectedIndex = 0;

			AddSpacer(sl_Injuries);
			sl_Injuries.Children.Add(new FontLabel() { FontFamily = DataManager.Options.TextFamily, Text = "Did the injured party remain in hospital for more than 24hrs:", FontSize = DataManager.Options.PrimaryTextSize, TextColor = DataManager.Options.DarkText });
			rb_IPHospital24 = new Bravatec.Xamarin.Forms.PickerExtended()
			{
				HeightRequest = 45,
				IsEnabled = true,
				BackgroundColor = c_PickerBackground,
				TextColor = c_PickerText,
				PlaceholderTextColor = c_PickerText,
				AutomationId = "sts_IncidentAddEdit_IPHospital24Picker",
				FontFamily = DataManager.Options.TextFamily,
				FontSize = DataManager.Options.PrimaryTextSize
			};
			rb_IPHospital24.Items.Add("-- Please Select --");
			rb_IPHospital24.Items.Add("Yes");
			rb_IPHospital24.Items.Add("No");
			sl_Injuries.Children.Add(rb_IPHospital24);
			// This is the last control added, so it ends the tab without a trailing spacer after
			// it.
			rb_IPHospital24.SelectedIndex = 0;
		}

	}
}
