/*
 * Builds the pub section of the incident form by appending controls to the sl_Pub container, top
 * to bottom, in the order they are added. Each question is a FontLabel followed by its input. Four
 * questions pair a Yes/No picker with a free-text editor, and three ask for a number in an Entry.
 * AddSpacer separates the groups. Every input is stored in an instance field rather than a local,
 * so other code in the partial class can reach the controls after this method has run.
 */
using Xamarin.Forms;
using Bravatec.Xamarin.Forms;


namespace Bravatec.Xamarin.Shell
{
    public partial class IncidentAddEdit : CorePage
    {
        /// <summary>
        /// This method only creates and adds controls; it wires no events and reads no saved
        /// values. Calling it twice on the same page would add a second copy of every control to
        /// sl_Pub and repoint the fields at the new copies.
        /// </summary>
        void BuildPubTab()
        {
            // The question labels all share the same font family, size and dark text colour from
            // DataManager.Options. A label that uses other values would stand out from the rest of
            // the tab.
            sl_Pub.Children.Add(new FontLabel()
            {
                FontFamily = DataManager.Options.TextFamily,
                Text = "Has there been any illness (diarrhoea or vomiting) amongst the pub team in the past week?",
                FontSize = DataManager.Options.PrimaryTextSize,
                TextColor = DataManager.Options.DarkText
            });

            // The pickers, entries and editors share c_PickerBackground and c_PickerText, so
            // changing those values restyles every input on this tab together. Pickers and entries
            // get a fixed HeightRequest of 45, while editors set no height.
            rb_Illness = new PickerExtended()
            {
                HeightRequest = 45,
                IsEnabled = true,
                BackgroundColor = c_PickerBackground,
                TextColor = c_PickerText,
                PlaceholderTextColor = c_PickerText,
                AutomationId = "sts_IncidentAddEdit_IllnessPicker",
                FontFamily = DataManager.Options.TextFamily,
                FontSize = DataManager.Options.PrimaryTextSize
            };

            // The items are read by position: 0 is the prompt, 1 is Yes and 2 is No. Inserting or
            // reordering items shifts what each SelectedIndex means for any code that reads it.
            rb_Illness.Items.Add("-- Please Select --");
            rb_Illness.Items.Add("Yes");
            rb_Illness.Items.Add("No");

            sl_Pub.Children.Add(rb_Illness);
            // Selecting index 0 makes the picker open on the prompt row instead of the unselected
            // state of -1. A SelectedIndex of 0 therefore means the question has not been
            // answered. For example, a user who picks No moves the index from 0 to 2.
            rb_Illness.SelectedIndex = 0;

            // The free-text editor sits directly under its picker as the place for details.
            // KeyboardFlags.None asks for a keyboard with no auto-capitalisation, spellcheck or
            // suggestion flags. Nothing here links the editor to the picker, so it stays editable
            // whatever answer is chosen.
            txt_Illness = new EditorAutoHeight()
            {
                Placeholder = "Type here...",
                PlaceholderColor = c_PickerText,
                FontSize = DataManager.Options.PrimaryTextSize,
                BackgroundColor = c_PickerBackground,
                TextColor = c_PickerText,
                Keyboard = Keyboard.Create(KeyboardFlags.None),
                AutomationId = "sts_IncidentAddEdit_IllnessEditor",
                FontFamily = DataManager.Options.TextFamily
            };

            sl_Pub.Children.Add(txt_Illness);

            // AddSpacer is called between groups but not after the last one, so the tab ends
            // directly on the final entry.
            AddSpacer(sl_Pub);

            sl_Pub.Children.Add(new FontLabel()
            {
                FontFamily = DataManager.Options.TextFamily,
                Text = "Number of similar meals sold the same day as the guest's visit:",
                FontSize = DataManager.Options.PrimaryTextSize,
                TextColor = DataManager.Options.DarkText
            });

            // Keyboard.Numeric only changes the on-screen keyboard. Text is still a string and is
            // empty until the user types.
            txt_SimilarMeals = new Entry()
            {
                HeightRequest = 45,
                FontSize = DataManager.Options.PrimaryTextSize,
                BackgroundColor = c_PickerBackground,
                TextColor = c_PickerText,
                Keyboard = Keyboard.Numeric,
                AutomationId = "sts_IncidentAddEdit_SimilarMealsEntry",
                FontFamily = DataManager.Options.TextFamily
            };

            sl_Pub.Children.Add(txt_SimilarMeals);

            AddSpacer(sl_Pub);

            sl_Pub.Children.Add(new FontLabel()
            {
                FontFamily = DataManager.Options.TextFamily,
                Text = "Has there been any environmental health involvement?",
                FontSize = DataManager.Options.PrimaryTextSize,
                TextColor = DataManager.Options.DarkText
            });

            // The AutomationId strings give UI tests a fixed name for each control. They must stay
            // unique within the page, and renaming one breaks any test that looks it up.
            rb_EHO = new PickerExtended()
            {
                HeightRequest = 45,
                IsEnabled = true,
                BackgroundColor = c_PickerBackground,
                TextColor = c_PickerText,
                PlaceholderTextColor = c_PickerText,
                AutomationId = "sts_IncidentAddEdit_EHOPicker",
                FontFamily = DataManager.Options.TextFamily,
                FontSize = DataManager.Options.PrimaryTextSize
            };

            rb_EHO.Items.Add("-- Please Select --");
            rb_EHO.Items.Add("Yes");
            rb_EHO.Items.Add("No");

            sl_Pub.Children.Add(rb_EHO);
            rb_EHO.SelectedIndex = 0;

            txt_EHO = new EditorAutoHeight()
            {
                Placeholder = "Type here...",
                PlaceholderColor = c_PickerText,
                FontSize = DataManager.Options.PrimaryTextSize,
                BackgroundColor = c_PickerBackground,
                TextColor = c_PickerText,
                Keyboard = Keyboard.Create(KeyboardFlags.None),
                AutomationId = "sts_IncidentAddEdit_EHOEditor",
                FontFamily = DataManager.Options.TextFamily
            };

            sl_Pub.Children.Add(txt_EHO);

            AddSpacer(sl_Pub);

            sl_Pub.Children.Add(new FontLabel()
            {
                FontFamily = DataManager.Options.TextFamily,
                Text = "Is anyone in hospital? If so, which one?",
                FontSize = DataManager.Options.PrimaryTextSize,
                TextColor = DataManager.Options.DarkText
            });

            // The hospital question follows the same pattern as the illness one: a three-item
            // picker set to the prompt, then an editor where the user can name the hospital.
            rb_Hospitalised = new PickerExtended()
            {
                HeightRequest = 45,
                IsEnabled = true,
                BackgroundColor = c_PickerBackground,
                TextColor = c_PickerText,
                PlaceholderTextColor = c_PickerText,
                AutomationId = "sts_IncidentAddEdit_HospitalisedPicker",
                FontFamily = DataManager.Options.TextFamily,
                FontSize = DataManager.Options.PrimaryTextSize
            };

            rb_Hospitalised.Items.Add("-- Please Select --");
            rb_Hospitalised.Items.Add("Yes");
            rb_Hospitalised.Items.Add("No");

            sl_Pub.Children.Add(rb_Hospitalised);
            rb_Hospitalised.SelectedIndex = 0;

            txt_Hospitalised = new EditorAutoHeight()
            {
                Placeholder = "Type here...",
                PlaceholderColor = c_PickerText,
                FontSize = DataManager.Options.PrimaryTextSize,
                BackgroundColor = c_PickerBackground,
                TextColor = c_PickerText,
                Keyboard = Keyboard.Create(KeyboardFlags.None),
                AutomationId = "sts_IncidentAddEdit_HospitalisedEditor",
                FontFamily = DataManager.Options.TextFamily
            };

            sl_Pub.Children.Add(txt_Hospitalised);

            AddSpacer(sl_Pub);

            sl_Pub.Children.Add(new FontLabel()
            {
                FontFamily = DataManager.Options.TextFamily,
                Text = "Is anyone under medical treatment? Where?",
                FontSize = DataManager.Options.PrimaryTextSize,
                TextColor = DataManager.Options.DarkText
            });

            // The medical treatment question uses the same three-item picker layout. Its editor is
            // where the place of treatment can be typed.
            rb_MedicalTreatment = new PickerExtended()
            {
                HeightRequest = 45,
                IsEnabled = true,
                BackgroundColor = c_PickerBackground,
                TextColor = c_PickerText,
                PlaceholderTextColor = c_PickerText,
                AutomationId = "sts_IncidentAddEdit_MedicalTreatmentPicker",
                FontFamily = DataManager.Options.TextFamily,
                FontSize = DataManager.Options.PrimaryTextSize
            };

            rb_MedicalTreatment.Items.Add("-- Please Select --");
            rb_MedicalTreatment.Items.Add("Yes");
            rb_MedicalTreatment.Items.Add("No");

            sl_Pub.Children.Add(rb_MedicalTreatment);
            rb_MedicalTreatment.SelectedIndex = 0;

            txt_MedicalTreatment = new EditorAutoHeight()
            {
                Placeholder = "Type here...",
                PlaceholderColor = c_PickerText,
                FontSize = DataManager.Options.PrimaryTextSize,
                BackgroundColor = c_PickerBackground,
                TextColor = c_PickerText,
                Keyboard = Keyboard.Create(KeyboardFlags.None),
                AutomationId = "sts_IncidentAddEdit_MedicalTreatmentEditor",
                FontFamily = DataManager.Options.TextFamily
            };

            sl_Pub.Children.Add(txt_MedicalTreatment);

            AddSpacer(sl_Pub);

            sl_Pub.Children.Add(new FontLabel()
            {
                FontFamily = DataManager.Options.TextFamily,
                Text = "Number of similar meals sold the previous day:",
                FontSize = DataManager.Options.PrimaryTextSize,
                TextColor = DataManager.Options.DarkText
            });

            // The previous-day and following-day counts use the same numeric Entry setup as the
            // same-day count above, including the fixed height. Only the field and the
            // AutomationId differ.
            txt_MealsSoldPrevious = new Entry()
            {
                HeightRequest = 45,
                FontSize = DataManager.Options.PrimaryTextSize,
                BackgroundColor = c_PickerBackground,
                TextColor = c_PickerText,
                Keyboard = Keyboard.Numeric,
                AutomationId = "sts_IncidentAddEdit_MealsSoldPrevEntry",
                FontFamily = DataManager.Options.TextFamily
            };

            sl_Pub.Children.Add(txt_MealsSoldPrevious);

            AddSpacer(sl_Pub);

            sl_Pub.Children.Add(new FontLabel()
            {
                FontFamily = DataManager.Options.TextFamily,
                Text = "Number of similar meals sold the following day:",
                FontSize = DataManager.Options.PrimaryTextSize,
                TextColor = DataManager.Options.DarkText
            });

            // The AutomationId here uses the shortened form MealsSoldFollEntry rather than
            // spelling out the full field name. Tests must use this exact string.
            txt_MealsSoldFollowing = new Entry()
            {
                HeightRequest = 45,
                FontSize = DataManager.Options.PrimaryTextSize,
                BackgroundColor = c_PickerBackground,
                TextColor = c_PickerText,
                Keyboard = Keyboard.Numeric,
                AutomationId = "sts_IncidentAddEdit_MealsSoldFollEntry",
                FontFamily = DataManager.Options.TextFamily
            };

            // This entry is the last child added to sl_Pub, so it appears at the bottom of the
            // tab.
            sl_Pub.Children.Add(txt_MealsSoldFollowing);
        }
    }
}
