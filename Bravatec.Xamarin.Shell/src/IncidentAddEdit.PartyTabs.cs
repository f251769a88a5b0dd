/*
 * Builds the controls for two tabs of the incident form, one for the injured party and one for the
 * offending party. Each builder clears its tab's container and fills it with labelled inputs
 * styled from DataManager.Options and the page's picker colours. Every input is stored in a field
 * of the partial class, so other code on the page can read or fill it after the build. Each picker
 * starts on a "-- Please Select --" entry at index 0, and each relationship picker gets its change
 * handler only after its first selection is set. The job title, off-work and Other controls are
 * created hidden.
 */
using System;
using Xamarin.Forms;
using Bravatec.Xamarin.Forms;

namespace Bravatec.Xamarin.Shell
{
    public partial class IncidentAddEdit : CorePage
    {
        /// <summary>
        /// Rebuilds the injured-party tab from scratch by appending each label, input and spacer to
        /// sl_InjuredParty in turn, so the order of the Add calls is the order of the container's
        /// Children. Every input is assigned to a field, which replaces any control made by an
        /// earlier call.
        /// </summary>
        private void BuildInjuredPartyTab()
        {
            // Clearing first lets the method run more than once without doubling the controls. The
            // old controls leave the tab, and the fields that point at them are overwritten below.
            sl_InjuredParty.Children.Clear();
            sl_InjuredParty.Children.Add(new FontLabel() { FontFamily = this.DataManager.Options.TextFamily, Text = "Full Name of Injured Party:", FontSize = this.DataManager.Options.PrimaryTextSize, TextColor = this.DataManager.Options.DarkText });
            // KeyboardFlags.None asks for a keyboard with no auto-capitalisation, spellcheck or
            // suggestions. The AutomationId gives UI automation a fixed handle, so it should stay
            // unique and unchanged.
            txt_IPName = new Entry() { HeightRequest = 45, AutomationId = "sts_IncidentAddEdit_IPNameEntry", FontSize = this.DataManager.Options.PrimaryTextSize, BackgroundColor = c_PickerBackground, TextColor = c_PickerText, Keyboard = Keyboard.Create(KeyboardFlags.None), FontFamily = this.DataManager.Options.TextFamily };
            sl_InjuredParty.Children.Add(txt_IPName);
            AddSpacer(sl_InjuredParty);

            // Built as three spans so the bracketed hint uses SmallTextSize, while the other two
            // spans take the label's PrimaryTextSize.
            sl_InjuredParty.Children.Add(new Label() { FormattedText = new FormattedString() { Spans = { new Span { Text = "Address " }, new Span() { Text = "(inc postcode and telephone)", FontSize = this.DataManager.Options.SmallTextSize }, new Span { Text = ":" } } }, FontSize = this.DataManager.Options.PrimaryTextSize, FontFamily = this.DataManager.Options.TextFamily, TextColor = this.DataManager.Options.DarkText });
            txt_IPAddress = new EditorAutoHeight() { Placeholder = "Type here...", PlaceholderColor = c_PickerText, FontSize = this.DataManager.Options.PrimaryTextSize, BackgroundColor = c_PickerBackground, TextColor = c_PickerText, Keyboard = Keyboard.Create(KeyboardFlags.None), AutomationId = "sts_IncidentAddEdit_IPAddressEditor", FontFamily = this.DataManager.Options.TextFamily };
            sl_InjuredParty.Children.Add(txt_IPAddress);
            AddSpacer(sl_InjuredParty);
            // Unlike most labels here, the Sex, Age and relationship labels are kept in fields, so
            // other page code can reach them after the build. The offending-party tab keeps no
            // such label references.
            lbl_Sex = new FontLabel() { FontFamily = this.DataManager.Options.TextFamily, Text = "Sex:", FontSize = this.DataManager.Options.PrimaryTextSize, TextColor = this.DataManager.Options.DarkText };
            sl_InjuredParty.Children.Add(lbl_Sex);
            rb_IPSex = new PickerExtended() { HeightRequest = 45, IsEnabled = true, BackgroundColor = c_PickerBackground, TextColor = c_PickerText, PlaceholderTextColor = c_PickerText, AutomationId = "sts_IncidentAddEdit_IPSexPicker", FontFamily = this.DataManager.Options.TextFamily, FontSize = this.DataManager.Options.PrimaryTextSize };
            // Item order fixes the index values: 0 is the placeholder, 1 is Male and 2 is Female.
            // Code that reads SelectedIndex must treat 0 as no answer.
            rb_IPSex.Items.Add("-- Please Select --");
            rb_IPSex.Items.Add("Male");
            rb_IPSex.Items.Add("Female");
            sl_InjuredParty.Children.Add(rb_IPSex);
            // Set after the items exist, so index 0 is valid and the picker shows the placeholder
            // instead of an empty selection at -1.
            rb_IPSex.SelectedIndex = 0;
            AddSpacer(sl_InjuredParty);
            lbl_Age = new FontLabel() { FontFamily = this.DataManager.Options.TextFamily, Text = "Age:", FontSize = this.DataManager.Options.PrimaryTextSize, TextColor = this.DataManager.Options.DarkText };
            sl_InjuredParty.Children.Add(lbl_Age);
            // Keyboard.Numeric only chooses the on-screen layout. Text is still a string and is
            // neither parsed nor checked here.
            txt_IPAge = new Entry() { HeightRequest = 45, AutomationId = "sts_IncidentAddEdit_IPAgeEntry", FontSize = this.DataManager.Options.PrimaryTextSize, BackgroundColor = c_PickerBackground, TextColor = c_PickerText, Keyboard = Keyboard.Numeric, FontFamily = this.DataManager.Options.TextFamily };
            sl_InjuredParty.Children.Add(txt_IPAge);
            AddSpacer(sl_InjuredParty);

            lbl_InjParty = new FontLabel() { FontFamily = this.DataManager.Options.TextFamily, Text = "Was the injured party:", FontSize = this.DataManager.Options.PrimaryTextSize, TextColor = this.DataManager.Options.DarkText };
            sl_InjuredParty.Children.Add(lbl_InjParty);
            cbo_IPRelationship = new PickerExtended() { HeightRequest = 45, IsEnabled = true, BackgroundColor = c_PickerBackground, TextColor = c_PickerText, PlaceholderTextColor = c_PickerText, AutomationId = "sts_IncidentAddEdit_IPRelationshipPicker", FontFamily = this.DataManager.Options.TextFamily, FontSize = this.DataManager.Options.PrimaryTextSize };
            // The indices are 0 placeholder, 1 Employee, 2 Guest, 3 Contractor/Security and 4
            // Other. Inserting an item shifts every later one; for example, Other would move from
            // 4 to 5. Any code that compares SelectedIndex would have to change with it.
            cbo_IPRelationship.Items.Add("-- Please Select --");
            cbo_IPRelationship.Items.Add("Employee");
            cbo_IPRelationship.Items.Add("Guest");
            cbo_IPRelationship.Items.Add("Contractor/Security");
            cbo_IPRelationship.Items.Add("Other (please specify)");
            sl_InjuredParty.Children.Add(cbo_IPRelationship);

            // The free-text box for Other sits directly under the picker and starts hidden.
            // Nothing in these builders makes it visible.
            txt_IPRelationshipOther = new Entry() { HeightRequest = 45, IsVisible = false, Placeholder = "Other", FontSize = this.DataManager.Options.PrimaryTextSize, BackgroundColor = c_PickerBackground, TextColor = c_PickerText, Keyboard = Keyboard.Create(KeyboardFlags.None), AutomationId = "sts_IncidentAddEdit_IPRelationshipOtherEntry", FontFamily = this.DataManager.Options.TextFamily };
            sl_InjuredParty.Children.Add(txt_IPRelationshipOther);

            // The index is set before the handler is attached. The move from -1 to 0 therefore
            // raises SelectedIndexChanged with no handler listening. Swapping these two lines
            // would run cbo_IPRelationship_SelectionChanged during the build, before this build
            // has created the job title and off-work controls below.
            cbo_IPRelationship.SelectedIndex = 0;
            // Each build creates a new picker, so the handler is attached once per picker instance
            // and does not pile up on one control.
            cbo_IPRelationship.SelectedIndexChanged += new EventHandler(cbo_IPRelationship_SelectionChanged);
            AddSpacer(sl_InjuredParty);
            // The job title and off-work label and input pairs also start hidden.
            tb_IPJobTitleLabel = new FontLabel() { FontFamily = this.DataManager.Options.TextFamily, IsVisible = false, Text = "Job title:", FontSize = this.DataManager.Options.PrimaryTextSize, TextColor = this.DataManager.Options.DarkText };
            sl_InjuredParty.Children.Add(tb_IPJobTitleLabel);
            txt_IPJobTitle = new Entry() { HeightRequest = 45, IsVisible = false, FontSize = this.DataManager.Options.PrimaryTextSize, BackgroundColor = c_PickerBackground, TextColor = c_PickerText, Keyboard = Keyboard.Create(KeyboardFlags.None), AutomationId = "sts_IncidentAddEdit_IPJobTitleEntry", FontFamily = this.DataManager.Options.TextFamily };
            sl_InjuredParty.Children.Add(txt_IPJobTitle);

            AddSpacer(sl_InjuredParty);
            tb_IPOffWorkLabel = new FontLabel() { FontFamily = this.DataManager.Options.TextFamily, IsVisible = false, Text = "Unable to perform work for three days or more following the incident?:", FontSize = this.DataManager.Options.PrimaryTextSize, TextColor = this.DataManager.Options.DarkText };
            sl_InjuredParty.Children.Add(tb_IPOffWorkLabel);
            rb_IPOffWork = new PickerExtended() { HeightRequest = 45, IsVisible = false, IsEnabled = true, BackgroundColor = c_PickerBackground, TextColor = c_PickerText, PlaceholderTextColor = c_PickerText, AutomationId = "sts_IncidentAddEdit_IPOffWorkPicker", FontFamily = this.DataManager.Options.TextFamily, FontSize = this.DataManager.Options.PrimaryTextSize };
            // The indices are 0 placeholder, 1 Yes and 2 No. The picker is put on the placeholder
            // even though it starts hidden.
            rb_IPOffWork.Items.Add("-- Please Select --");
            rb_IPOffWork.Items.Add("Yes");
            rb_IPOffWork.Items.Add("No");
            sl_InjuredParty.Children.Add(rb_IPOffWork);
            rb_IPOffWork.SelectedIndex = 0;
        }

        /// <summary>
        /// Mirrors BuildInjuredPartyTab for sl_OffendingParty, with OP-prefixed fields and
        /// AutomationIds. The two tabs stay in step only if they are edited together.
        /// </summary>
        private void BuildOffendingPartyTab()
        {
            // As on the injured-party tab, clearing makes a repeat call replace the controls
            // instead of duplicating them.
            sl_OffendingParty.Children.Clear();
            sl_OffendingParty.Children.Add(new FontLabel() { FontFamily = this.DataManager.Options.TextFamily, Text = "Full Name of Offending Party:", FontSize = this.DataManager.Options.PrimaryTextSize, TextColor = this.DataManager.Options.DarkText });
            txt_OPName = new Entry() { HeightRequest = 45, AutomationId = "sts_IncidentAddEdit_OPNameEntry", FontSize = this.DataManager.Options.PrimaryTextSize, BackgroundColor = c_PickerBackground, TextColor = c_PickerText, Keyboard = Keyboard.Create(KeyboardFlags.None), FontFamily = this.DataManager.Options.TextFamily };
            sl_OffendingParty.Children.Add(txt_OPName);
            AddSpacer(sl_OffendingParty);

            sl_OffendingParty.Children.Add(new Label() { FormattedText = new FormattedString() { Spans = { new Span { Text = "Address " }, new Span() { Text = "(inc postcode and telephone)", FontSize = this.DataManager.Options.SmallTextSize }, new Span { Text = ":" } } }, FontSize = this.DataManager.Options.PrimaryTextSize, FontFamily = this.DataManager.Options.TextFamily, TextColor = this.DataManager.Options.DarkText });
            txt_OPAddress = new EditorAutoHeight() { Placeholder = "Type here...", PlaceholderColor = c_PickerText, FontSize = this.DataManager.Options.PrimaryTextSize, BackgroundColor = c_PickerBackground, TextColor = c_PickerText, Keyboard = Keyboard.Create(KeyboardFlags.None), AutomationId = "sts_IncidentAddEdit_OPAddressEditor", FontFamily = this.DataManager.Options.TextFamily };
            sl_OffendingParty.Children.Add(txt_OPAddress);
            AddSpacer(sl_OffendingParty);
            // This Sex label is added inline with no field, so it cannot be reached after the
            // build the way lbl_Sex can.
            sl_OffendingParty.Children.Add(new FontLabel() { FontFamily = this.DataManager.Options.TextFamily, Text = "Sex:", FontSize = this.DataManager.Options.PrimaryTextSize, TextColor = this.DataManager.Options.DarkText });
            rb_OPSex = new PickerExtended() { HeightRequest = 45, IsEnabled = true, BackgroundColor = c_PickerBackground, TextColor = c_PickerText, PlaceholderTextColor = c_PickerText, AutomationId = "sts_IncidentAddEdit_OPSexPicker", FontFamily = this.DataManager.Options.TextFamily, FontSize = this.DataManager.Options.PrimaryTextSize };
            rb_OPSex.Items.Add("-- Please Select --");
            rb_OPSex.Items.Add("Male");
            rb_OPSex.Items.Add("Female");
            sl_OffendingParty.Children.Add(rb_OPSex);
            rb_OPSex.SelectedIndex = 0;
            AddSpacer(sl_OffendingParty);
            sl_OffendingParty.Children.Add(new FontLabel() { FontFamily = this.DataManager.Options.TextFamily, Text = "Age:", FontSize = this.DataManager.Options.PrimaryTextSize, TextColor = this.DataManager.Options.DarkText });
            // Numeric keyboard only. The age text is not validated here.
            txt_OPAge = new Entry() { HeightRequest = 45, AutomationId = "sts_IncidentAddEdit_OPAgeEntry", FontSize = this.DataManager.Options.PrimaryTextSize, BackgroundColor = c_PickerBackground, TextColor = c_PickerText, Keyboard = Keyboard.Numeric, FontFamily = this.DataManager.Options.TextFamily };
            sl_OffendingParty.Children.Add(txt_OPAge);
            AddSpacer(sl_OffendingParty);

            sl_OffendingParty.Children.Add(new FontLabel() { FontFamily = this.DataManager.Options.TextFamily, Text = "Was the offending party:", FontSize = this.DataManager.Options.PrimaryTextSize, TextColor = this.DataManager.Options.DarkText });
            cbo_OPRelationship = new PickerExtended() { HeightRequest = 45, IsEnabled = true, BackgroundColor = c_PickerBackground, TextColor = c_PickerText, PlaceholderTextColor = c_PickerText, AutomationId = "sts_IncidentAddEdit_OPRelationshipPicker", FontFamily = this.DataManager.Options.TextFamily, FontSize = this.DataManager.Options.PrimaryTextSize };
            // Same item order and indices as the injured-party relationship picker, from 0
            // placeholder to 4 Other. Keep the two lists aligned if any code shares index checks
            // between them.
            cbo_OPRelationship.Items.Add("-- Please Select --");
            cbo_OPRelationship.Items.Add("Employee");
            cbo_OPRelationship.Items.Add("Guest");
            cbo_OPRelationship.Items.Add("Contractor/Security");
            cbo_OPRelationship.Items.Add("Other (please specify)");
            sl_OffendingParty.Children.Add(cbo_OPRelationship);

            // The Other free-text box for this tab starts hidden, just below its picker.
            txt_OPRelationshipOther = new Entry() { HeightRequest = 45, IsVisible = false, Placeholder = "Other", FontSize = this.DataManager.Options.PrimaryTextSize, BackgroundColor = c_PickerBackground, TextColor = c_PickerText, Keyboard = Keyboard.Create(KeyboardFlags.None), AutomationId = "sts_IncidentAddEdit_OPRelationshipOtherEntry", FontFamily = this.DataManager.Options.TextFamily };
            sl_OffendingParty.Children.Add(txt_OPRelationshipOther);

            // Again set before cbo_OPRelationship_SelectionChanged is attached, so the initial
            // selection does not run the handler.
            cbo_OPRelationship.SelectedIndex = 0;
            cbo_OPRelationship.SelectedIndexChanged += new EventHandler(cbo_OPRelationship_SelectionChanged);
            AddSpacer(sl_OffendingParty);
            // Hidden at the start, like the matching injured-party controls.
            tb_OPJobTitleLabel = new FontLabel() { FontFamily = this.DataManager.Options.TextFamily, IsVisible = false, Text = "Job title:", FontSize = this.DataManager.Options.PrimaryTextSize, TextColor = this.DataManager.Options.DarkText };
            sl_OffendingParty.Children.Add(tb_OPJobTitleLabel);
            txt_OPJobTitle = new Entry() { HeightRequest = 45, IsVisible = false, FontSize = this.DataManager.Options.PrimaryTextSize, BackgroundColor = c_PickerBackground, TextColor = c_PickerText, Keyboard = Keyboard.Create(KeyboardFlags.None), AutomationId = "sts_IncidentAddEdit_OPJobTitleEntry", FontFamily = this.DataManager.Options.TextFamily };
            sl_OffendingParty.Children.Add(txt_OPJobTitle);

            AddSpacer(sl_OffendingParty);
            tb_OPOffWorkLabel = new FontLabel() { FontFamily = this.DataManager.Options.TextFamily, IsVisible = false, Text = "Unable to perform work for three days or more following the incident?:", FontSize = this.DataManager.Options.PrimaryTextSize, TextColor = this.DataManager.Options.DarkText };
            sl_OffendingParty.Children.Add(tb_OPOffWorkLabel);
            rb_OPOffWork = new PickerExtended() { HeightRequest = 45, IsVisible = false, IsEnabled = true, BackgroundColor = c_PickerBackground, TextColor = c_PickerText, PlaceholderTextColor = c_PickerText, AutomationId = "sts_IncidentAddEdit_OPOffWorkPicker", FontFamily = this.DataManager.Options.TextFamily, FontSize = this.DataManager.Options.PrimaryTextSize };
            rb_OPOffWork.Items.Add("-- Please Select --");
            rb_OPOffWork.Items.Add("Yes");
            rb_OPOffWork.Items.Add("No");
            sl_OffendingParty.Children.Add(rb_OPOffWork);
            // Leaves the off-work picker on its placeholder, so a freshly built tab reads as
            // unanswered.
            rb_OPOffWork.SelectedIndex = 0;
        }
    }
}
