/*
 * Builds the guest section of the incident form by appending label-and-input pairs, in a fixed
 * top-to-bottom order, to the sl_Guest layout. AddSpacer calls separate most question groups. Each
 * input control is stored in a page field (rb_, txt_, dtp_, tmp_ prefixes) shared with the rest of
 * the partial class, so other code can read or preset its value once this method has run. The
 * question labels are created inline and not kept. All fonts, sizes and colours come from
 * DataManager.Options and the c_PickerBackground and c_PickerText values, so the section's look
 * changes with those settings rather than here.
 */
using System;
using Xamarin.Forms;

namespace Bravatec.Xamarin.Shell
{
    public partial class IncidentAddEdit : Bravatec.Xamarin.Forms.CorePage
    {
        /// <summary>
        /// Fills sl_Guest, which must already exist, and assigns every guest field in one pass.
        /// Each Children.Add appends, so the order of the calls below is the order on screen.
        /// Running the method a second time would add a second full set of controls, and the fields
        /// would then refer only to the newer set.
        /// </summary>
        void BuildGuestTab ()
        {
            // Each question label is an anonymous FontLabel that no field keeps, so its text or
            // visibility cannot be changed later without walking sl_Guest.Children; only the
            // answer controls are reachable by name.
            sl_Guest.Children.Add (
                new Bravatec.Xamarin.Forms.FontLabel() {
                    FontFamily = this.DataManager.Options.TextFamily,
                    Text = "Did the product reach the guest?",
                    FontSize = this.DataManager.Options.PrimaryTextSize,
                    TextColor = DataManager.Options.DarkText
                });
            // Yes/No pickers here have three items, so SelectedIndex 0 means unanswered, 1 means
            // Yes and 2 means No. Any code that maps this picker to a stored value depends on that
            // order.
            rb_ReachGuest = new Forms.PickerExtended ()
                {
                    HeightRequest = 45,
                    IsEnabled = true,
                    BackgroundColor = c_PickerBackground,
                    TextColor = c_PickerText,
                    PlaceholderTextColor = c_PickerText,
                    AutomationId = "sts_IncidentAddEdit_ReachGuestPicker",
                    FontFamily = this.DataManager.Options.TextFamily,
                    FontSize = this.DataManager.Options.PrimaryTextSize
                };
            // The prompt is a real item at index 0, not the picker's Title. A user can pick it
            // again, and it reads as a value, so code must treat index 0 as no answer rather than
            // trusting a non-negative index.
            rb_ReachGuest.Items.Add ("-- Please Select --");
            rb_ReachGuest.Items.Add ("Yes");
            rb_ReachGuest.Items.Add ("No");
            sl_Guest.Children.Add (rb_ReachGuest);
            // The index is set only after all three items exist, so that index 0 is the prompt
            // row. A new picker with no selection would show nothing instead.
            rb_ReachGuest.SelectedIndex = 0;

            // A spacer follows each complete question group. Where it is left out, as between the
            // Adults and Children entries below, the controls sit together as one group.
            AddSpacer (sl_Guest);

            sl_Guest.Children.Add (
                new Bravatec.Xamarin.Forms.FontLabel() {
                    FontFamily = this.DataManager.Options.TextFamily,
                    Text = "Was a refund/gesture of goodwill given?",
                    FontSize = this.DataManager.Options.PrimaryTextSize,
                    TextColor = DataManager.Options.DarkText
                });
            // Same three-item layout as the reach-guest picker: 0 prompt, 1 Yes, 2 No. It is set
            // to the prompt by the same step after the items are added.
            rb_Goodwill = new Forms.PickerExtended ()
                {
                    HeightRequest = 45,
                    IsEnabled = true,
                    BackgroundColor = c_PickerBackground,
                    TextColor = c_PickerText,
                    PlaceholderTextColor = c_PickerText,
                    AutomationId = "sts_IncidentAddEdit_GoodwillPicker",
                    FontFamily = this.DataManager.Options.TextFamily,
                    FontSize = this.DataManager.Options.PrimaryTextSize
                };
            rb_Goodwill.Items.Add ("-- Please Select --");
            rb_Goodwill.Items.Add ("Yes");
            rb_Goodwill.Items.Add ("No");
            sl_Guest.Children.Add (rb_Goodwill);
            rb_Goodwill.SelectedIndex = 0;

            AddSpacer (sl_Guest);

            sl_Guest.Children.Add (
                new Bravatec.Xamarin.Forms.FontLabel() {
                    FontFamily = this.DataManager.Options.TextFamily,
                    Text = "Title:",
                    FontSize = this.DataManager.Options.PrimaryTextSize,
                    TextColor = DataManager.Options.DarkText
                });
            // The title picker has five items: 0 is the prompt, then 1 Mr, 2 Mrs, 3 Miss, 4 Ms.
            // Reading the choice by index means that inserting or reordering a title shifts every
            // later value, so reading SelectedItem text is the steadier choice if the list
            // changes.
            rb_GuestTitle = new Forms.PickerExtended ()
                {
                    HeightRequest = 45,
                    IsEnabled = true,
                    BackgroundColor = c_PickerBackground,
                    TextColor = c_PickerText,
                    PlaceholderTextColor = c_PickerText,
                    AutomationId = "sts_IncidentAddEdit_GuestTitlePicker",
                    FontFamily = this.DataManager.Options.TextFamily,
                    FontSize = this.DataManager.Options.PrimaryTextSize
                };
            rb_GuestTitle.Items.Add ("-- Please Select --");
            rb_GuestTitle.Items.Add ("Mr");
            rb_GuestTitle.Items.Add ("Mrs");
            rb_GuestTitle.Items.Add ("Miss");
            rb_GuestTitle.Items.Add ("Ms");
            sl_Guest.Children.Add (rb_GuestTitle);
            // Like the Yes/No pickers, the title starts on the prompt entry, so an untouched form
            // reports index 0 here.
            rb_GuestTitle.SelectedIndex = 0;

            AddSpacer (sl_Guest);

            sl_Guest.Children.Add (
                new Bravatec.Xamarin.Forms.FontLabel() {
                    FontFamily = this.DataManager.Options.TextFamily,
                    Text = "Guest full name:",
                    FontSize = this.DataManager.Options.PrimaryTextSize,
                    TextColor = DataManager.Options.DarkText
                });
            // Single-line entry for the name. Keyboard.Create(KeyboardFlags.None) asks for a
            // keyboard with no auto-capitalisation, spell-check or suggestion flags. Unlike the
            // editors below, the entries set no Placeholder, so an empty one shows only its
            // background colour.
            txt_GuestName = new Entry() {
                HeightRequest = 45,
                FontSize = this.DataManager.Options.PrimaryTextSize,
                BackgroundColor = c_PickerBackground,
                TextColor = c_PickerText,
                Keyboard = Keyboard.Create(KeyboardFlags.None),
                AutomationId = "sts_IncidentAddEdit_GuestNameEntry",
                FontFamily = this.DataManager.Options.TextFamily,
            };
            sl_Guest.Children.Add (txt_GuestName);

            AddSpacer (sl_Guest);

            sl_Guest.Children.Add (
                new Bravatec.Xamarin.Forms.FontLabel() {
                    FontFamily = this.DataManager.Options.TextFamily,
                    Text = "Guest address and postcode:",
                    FontSize = this.DataManager.Options.PrimaryTextSize,
                    TextColor = DataManager.Options.DarkText
                });
            // EditorAutoHeight is used for multi-line free text such as the address. It sets no
            // HeightRequest, unlike the 45-high entries and pickers, and carries a "Type here..."
            // placeholder in the picker text colour.
            txt_GuestAddress = new Forms.EditorAutoHeight () {
                Placeholder = "Type here...",
                PlaceholderColor = c_PickerText,
                FontSize = this.DataManager.Options.PrimaryTextSize,
                BackgroundColor = c_PickerBackground,
                TextColor = c_PickerText,
                Keyboard = Keyboard.Create(KeyboardFlags.None),
                AutomationId = "sts_IncidentAddEdit_GuestAddressEditor",
                FontFamily = this.DataManager.Options.TextFamily,
            };
            sl_Guest.Children.Add (txt_GuestAddress);

            AddSpacer (sl_Guest);

            sl_Guest.Children.Add (
                new Bravatec.Xamarin.Forms.FontLabel() {
                    FontFamily = this.DataManager.Options.TextFamily,
                    Text = "Phone number:",
                    FontSize = this.DataManager.Options.PrimaryTextSize,
                    TextColor = DataManager.Options.DarkText
                });
            // Keyboard.Numeric only changes which on-screen keyboard appears. Text stays a string,
            // and nothing here limits what can be typed or pasted, so the number may be empty or
            // contain other characters when it is read.
            txt_GuestTelephone = new Entry() {
                HeightRequest = 45,
                FontSize = this.DataManager.Options.PrimaryTextSize,
                BackgroundColor = c_PickerBackground,
                TextColor = c_PickerText,
                Keyboard = Keyboard.Numeric,
                AutomationId = "sts_IncidentAddEdit_GuestTelephoneEntry",
                FontFamily = this.DataManager.Options.TextFamily,
            };
            sl_Guest.Children.Add (txt_GuestTelephone);

            AddSpacer (sl_Guest);

            sl_Guest.Children.Add (
                new Bravatec.Xamarin.Forms.FontLabel() {
                    FontFamily = this.DataManager.Options.TextFamily,
                    Text = "Email:",
                    FontSize = this.DataManager.Options.PrimaryTextSize,
                    TextColor = DataManager.Options.DarkText
                });
            // The email entry uses the same flagless plain keyboard as the name, and no format
            // check is made at this point.
            txt_GuestEmail = new Entry() {
                HeightRequest = 45,
                FontSize = this.DataManager.Options.PrimaryTextSize,
                BackgroundColor = c_PickerBackground,
                TextColor = c_PickerText,
                Keyboard = Keyboard.Create(KeyboardFlags.None),
                AutomationId = "sts_IncidentAddEdit_GuestEmailEntry",
                FontFamily = this.DataManager.Options.TextFamily,
            };
            sl_Guest.Children.Add (txt_GuestEmail);

            AddSpacer (sl_Guest);

            sl_Guest.Children.Add (
                new Bravatec.Xamarin.Forms.FontLabel() {
                    FontFamily = this.DataManager.Options.TextFamily,
                    Text = "Date of guest's visit:",
                    FontSize = this.DataManager.Options.PrimaryTextSize,
                    TextColor = DataManager.Options.DarkText
                });
            // Both the initial Date and MaximumDate are taken from DateTime.Now.Date when the tab
            // is built, so the visit defaults to today and no later day can be chosen. The limit
            // is fixed at that moment and does not move forward if the page stays open past
            // midnight. The "dd/MM/yyyy" format shows the day first, then the month, then a
            // four-digit year.
            dtp_GuestVisit = new Forms.DatePickerExtended () {
                HeightRequest = 45,
                Format = "dd/MM/yyyy",
                Date = DateTime.Now.Date,
                MaximumDate = DateTime.Now.Date,
                BackgroundColor = c_PickerBackground,
                TextColor = c_PickerText,
                AutomationId = "sts_IncidentAddEdit_GuestVisitDatePicker",
                FontFamily = this.DataManager.Options.TextFamily,
                FontSize = this.DataManager.Options.PrimaryTextSize
            };
            sl_Guest.Children.Add (dtp_GuestVisit);

            AddSpacer (sl_Guest);

            sl_Guest.Children.Add (
                new Bravatec.Xamarin.Forms.FontLabel() {
                    FontFamily = this.DataManager.Options.TextFamily,
                    Text = "Time of guest's visit:",
                    FontSize = this.DataManager.Options.PrimaryTextSize,
                    TextColor = DataManager.Options.DarkText
                });
            // The visit time defaults to the device's current time of day at build time. It is
            // held apart from the visit date, so any code that needs one moment must combine
            // dtp_GuestVisit.Date with this Time itself.
            tmp_GuestVisit = new Forms.TimePickerExtended() {
                HeightRequest = 45,
                Time = DateTime.Now.TimeOfDay,
                BackgroundColor = c_PickerBackground,
                TextColor = c_PickerText,
                PlaceholderTextColor = c_PickerText,
                AutomationId = "sts_IncidentAddEdit_GuestVisitTimePicker",
                FontFamily = this.DataManager.Options.TextFamily,
                FontSize = this.DataManager.Options.PrimaryTextSize
            };
            sl_Guest.Children.Add (tmp_GuestVisit);
            
            AddSpacer (sl_Guest);
                
            // Another three-item Yes/No picker follows this label, again with 0 as the prompt, 1
            // Yes and 2 No.
            sl_Guest.Children.Add (
                new Bravatec.Xamarin.Forms.FontLabel() {
                    FontFamily = this.DataManager.Options.TextFamily,
                    Text = "Does the guest wish to be contacted?",
                    FontSize = this.DataManager.Options.PrimaryTextSize,
                    TextColor = DataManager.Options.DarkText
                });
            rb_GuestContacted = new Forms.PickerExtended ()
                {
                    HeightRequest = 45,
                    IsEnabled = true,
                    BackgroundColor = c_PickerBackground,
                    TextColor = c_PickerText,
                    PlaceholderTextColor = c_PickerText,
                    AutomationId = "sts_IncidentAddEdit_GuestContactedPicker",
                    FontFamily = this.DataManager.Options.TextFamily,
                    FontSize = this.DataManager.Options.PrimaryTextSize
                };
            rb_GuestContacted.Items.Add ("-- Please Select --");
            rb_GuestContacted.Items.Add ("Yes");
            rb_GuestContacted.Items.Add ("No");
            sl_Guest.Children.Add (rb_GuestContacted);
            rb_GuestContacted.SelectedIndex = 0;

            AddSpacer (sl_Guest);

            // This heading introduces two counts, adults and children. Each count has its own
            // sub-label and entry, with no spacer between them, so the four controls read as one
            // block under this heading.
            sl_Guest.Children.Add (
                new Bravatec.Xamarin.Forms.FontLabel() {
                    FontFamily = this.DataManager.Options.TextFamily,
                    Text = "Number of guests fallen ill:",
                    FontSize = this.DataManager.Options.PrimaryTextSize,
                    TextColor = DataManager.Options.DarkText
                });
            sl_Guest.Children.Add (
                new Bravatec.Xamarin.Forms.FontLabel() {
                    FontFamily = this.DataManager.Options.TextFamily,
                    Text = "Adults:",
                    FontSize = this.DataManager.Options.PrimaryTextSize,
                    TextColor = DataManager.Options.DarkText
                });
            // The adult count is numeric text only. An empty box, a decimal or a negative sign can
            // reach whoever parses it, because nothing here converts or checks the value.
            txt_GuestIllAdult = new Entry() {
                HeightRequest = 45,
                FontSize = this.DataManager.Options.PrimaryTextSize,
                BackgroundColor = c_PickerBackground,
                TextColor = c_PickerText,
                Keyboard = Keyboard.Numeric,
                AutomationId = "sts_IncidentAddEdit_GuestIllAdultEntry",
                FontFamily = this.DataManager.Options.TextFamily,
            };
            sl_Guest.Children.Add (txt_GuestIllAdult);
            sl_Guest.Children.Add (
                new Bravatec.Xamarin.Forms.FontLabel() {
                    FontFamily = this.DataManager.Options.TextFamily,
                    Text = "Children:",
                    FontSize = this.DataManager.Options.PrimaryTextSize,
                    TextColor = DataManager.Options.DarkText
                });
            // The child count works the same way as the adult entry. The two are separate fields,
            // so any total has to be computed by adding the parsed values.
            txt_GuestIllChild = new Entry() {
                HeightRequest = 45,
                FontSize = this.DataManager.Options.PrimaryTextSize,
                BackgroundColor = c_PickerBackground,
                TextColor = c_PickerText,
                Keyboard = Keyboard.Numeric,
                AutomationId = "sts_IncidentAddEdit_GuestIllChildEntry",
                FontFamily = this.DataManager.Options.TextFamily,
            };
            sl_Guest.Children.Add (txt_GuestIllChild);

            AddSpacer (sl_Guest);

            // Question about links between the ill guests, answered by a three-item Yes/No picker
            // below.
            sl_Guest.Children.Add (
                new Bravatec.Xamarin.Forms.FontLabel() {
                    FontFamily = this.DataManager.Options.TextFamily,
                    Text = "Are they related, or work/live together?",
                    FontSize = this.DataManager.Options.PrimaryTextSize,
                    TextColor = DataManager.Options.DarkText
                });
            // Its AutomationId starts with "srs_" where every other control here uses "sts_". UI
            // tests that find controls by prefix must match this one by its exact name.
            rb_Related = new Forms.PickerExtended ()
                {
                    HeightRequest = 45,
                    IsEnabled = true,
                    BackgroundColor = c_PickerBackground,
                    TextColor = c_PickerText,
                    PlaceholderTextColor = c_PickerText,
                    AutomationId = "srs_IncidentAddEdit_RelatedPicker",
                    FontFamily = this.DataManager.Options.TextFamily,
                    FontSize = this.DataManager.Options.PrimaryTextSize
                };
            rb_Related.Items.Add ("-- Please Select --");
            rb_Related.Items.Add ("Yes");
            rb_Related.Items.Add ("No");
            sl_Guest.Children.Add (rb_Related);
            rb_Related.SelectedIndex = 0;

            AddSpacer (sl_Guest);

            // Party size uses the same heading, Adults, Children pattern as the ill-guest counts.
            // Both are entered as free numeric text, so nothing here ties the ill count to the
            // party count.
            sl_Guest.Children.Add (
                new Bravatec.Xamarin.Forms.FontLabel() {
                    FontFamily = this.DataManager.Options.TextFamily,
                    Text = "Number of guests in the party:",
                    FontSize = this.DataManager.Options.PrimaryTextSize,
                    TextColor = DataManager.Options.DarkText
                });
            sl_Guest.Children.Add (
                new Bravatec.Xamarin.Forms.FontLabel() {
                    FontFamily = this.DataManager.Options.TextFamily,
                    Text = "Adults:",
                    FontSize = this.DataManager.Options.PrimaryTextSize,
                    TextColor = DataManager.Options.DarkText
                });
            txt_GuestPartyAdult = new Entry() {
                HeightRequest = 45,
                FontSize = this.DataManager.Options.PrimaryTextSize,
                BackgroundColor = c_PickerBackground,
                TextColor = c_PickerText,
                Keyboard = Keyboard.Numeric,
                AutomationId = "sts_IncidentAddEdit_GuestPartyAdultEntry",
                FontFamily = this.DataManager.Options.TextFamily,
            };
            sl_Guest.Children.Add (txt_GuestPartyAdult);
            sl_Guest.Children.Add (
                new Bravatec.Xamarin.Forms.FontLabel() {
                    FontFamily = this.DataManager.Options.TextFamily,
                    Text = "Children:",
                    FontSize = this.DataManager.Options.PrimaryTextSize,
                    TextColor = DataManager.Options.DarkText
                });
            // Last of the four count entries. Like the others, it starts empty rather than at
            // zero, so an unanswered count reads as an empty string.
            txt_GuestPartyChild = new Entry() {
                HeightRequest = 45,
                FontSize = this.DataManager.Options.PrimaryTextSize,
                BackgroundColor = c_PickerBackground,
                TextColor = c_PickerText,
                Keyboard = Keyboard.Numeric,
                AutomationId = "sts_IncidentAddEdit_GuestPartyChildEntry",
                FontFamily = this.DataManager.Options.TextFamily,
            };
            sl_Guest.Children.Add (txt_GuestPartyChild);

            AddSpacer (sl_Guest);

            sl_Guest.Children.Add (
                new Bravatec.Xamarin.Forms.FontLabel() {
                    FontFamily = this.DataManager.Options.TextFamily,
                    Text = "Describe the symptoms suffered:",
                    FontSize = this.DataManager.Options.PrimaryTextSize,
                    TextColor = DataManager.Options.DarkText
                });
            // Multi-line symptoms text uses the same auto-height editor and placeholder as the
            // address.
            txt_GuestSymptoms = new Forms.EditorAutoHeight () {
                Placeholder = "Type here...",
                PlaceholderColor = c_PickerText,
                FontSize = this.DataManager.Options.PrimaryTextSize,
                BackgroundColor = c_PickerBackground,
                TextColor = c_PickerText,
                Keyboard = Keyboard.Create(KeyboardFlags.None),
                AutomationId = "sts_IncidentAddEdit_GuestSymptomsEditor",
                FontFamily = this.DataManager.Options.TextFamily,
            };
            sl_Guest.Children.Add (txt_GuestSymptoms);

            AddSpacer (sl_Guest);

            sl_Guest.Children.Add (
                new Bravatec.Xamarin.Forms.FontLabel() {
                    FontFamily = this.DataManager.Options.TextFamily,
                    Text = "Onsite Time:",
                    FontSize = this.DataManager.Options.PrimaryTextSize,
                    TextColor = DataManager.Options.DarkText
                });
            // The onsite time also defaults to the current time of day when the tab is built. It
            // is independent of the visit time picker even though both start at about the same
            // value.
            tmp_GuestOnsiteTime = new Forms.TimePickerExtended() {
                HeightRequest = 45,
                Time = DateTime.Now.TimeOfDay,
                BackgroundColor = c_PickerBackground,
                TextColor = c_PickerText,
                PlaceholderTextColor = c_PickerText,
                AutomationId = "sts_IncidentAddEdit_GuestOnSiteTimePicker",
                FontFamily = this.DataManager.Options.TextFamily,
                FontSize = this.DataManager.Options.PrimaryTextSize
            };
            sl_Guest.Children.Add (tmp_GuestOnsiteTime);

            // Onsite time and duration share one group with no spacer between them. The spacer
            // comes only after the duration entry.
            sl_Guest.Children.Add (
                new Bravatec.Xamarin.Forms.FontLabel() {
                    FontFamily = this.DataManager.Options.TextFamily,
                    Text = "Duration:",
                    FontSize = this.DataManager.Options.PrimaryTextSize,
                    TextColor = DataManager.Options.DarkText
                });
            // Duration is free text on a plain keyboard, so any unit or wording can be entered.
            // Code that needs a number or a TimeSpan has to parse it from this string.
            txt_GuestDuration = new Entry() {
                HeightRequest = 45,
                FontSize = this.DataManager.Options.PrimaryTextSize,
                BackgroundColor = c_PickerBackground,
                TextColor = c_PickerText,
                Keyboard = Keyboard.Create(KeyboardFlags.None),
                AutomationId = "sts_IncidentAddEdit_GuestDurationEntry",
                FontFamily = this.DataManager.Options.TextFamily,
            };
            sl_Guest.Children.Add (txt_GuestDuration);

            AddSpacer (sl_Guest);

            // One label covers both the GP-visit picker and the outcomes editor that follows, so
            // the editor is where the outcomes from the second half of the question are typed.
            sl_Guest.Children.Add (
                new Bravatec.Xamarin.Forms.FontLabel() {
                    FontFamily = this.DataManager.Options.TextFamily,
                    Text = "Has the guest been to their GP? If so, what were the outcomes?",
                    FontSize = this.DataManager.Options.PrimaryTextSize,
                    TextColor = DataManager.Options.DarkText
                });
            // Three-item Yes/No picker: 0 prompt, 1 Yes, 2 No. Nothing in this method links its
            // selection to whether the outcomes editor below is shown or enabled.
            rb_GuestVisitGP = new Forms.PickerExtended ()
                {
                    HeightRequest = 45,
                    IsEnabled = true,
                    BackgroundColor = c_PickerBackground,
                    TextColor = c_PickerText,
                    PlaceholderTextColor = c_PickerText,
                    AutomationId = "sts_IncidentAddEdit_GuestVisitGPPicker",
                    FontFamily = this.DataManager.Options.TextFamily,
                    FontSize = this.DataManager.Options.PrimaryTextSize
                };
            rb_GuestVisitGP.Items.Add ("-- Please Select --");
            rb_GuestVisitGP.Items.Add ("Yes");
            rb_GuestVisitGP.Items.Add ("No");
            sl_Guest.Children.Add (rb_GuestVisitGP);
            rb_GuestVisitGP.SelectedIndex = 0;

            // The GP outcomes editor has no label of its own and sits directly under the GP
            // picker, with the spacer placed only after it.
            txt_GPOutcomes = new Forms.EditorAutoHeight () {
                Placeholder = "Type here...",
                PlaceholderColor = c_PickerText,
                FontSize = this.DataManager.Options.PrimaryTextSize,
                BackgroundColor = c_PickerBackground,
                TextColor = c_PickerText,
                Keyboard = Keyboard.Create(KeyboardFlags.None),
                AutomationId = "sts_IncidentAddEdit_GPOutcomesEditor",
                FontFamily = this.DataManager.Options.TextFamily,
            };
            sl_Guest.Children.Add (txt_GPOutcomes);
                
            AddSpacer (sl_Guest);

            sl_Guest.Children.Add (
                new Bravatec.Xamarin.Forms.FontLabel() {
                    FontFamily = this.DataManager.Options.TextFamily,
                    Text = "Did the GP take a stool sample?",
                    FontSize = this.DataManager.Options.PrimaryTextSize,
                    TextColor = DataManager.Options.DarkText
                });
            // Final question, a three-item Yes/No picker with the same index meaning as the
            // others.
            rb_GPSample = new Forms.PickerExtended ()
                {
                    HeightRequest = 45,
                    IsEnabled = true,
                    BackgroundColor = c_PickerBackground,
                    TextColor = c_PickerText,
                    PlaceholderTextColor = c_PickerText,
                    AutomationId = "sts_IncidentAddEdit_GPSamplePicker",
                    FontFamily = this.DataManager.Options.TextFamily,
                    FontSize = this.DataManager.Options.PrimaryTextSize
                };
            rb_GPSample.Items.Add ("-- Please Select --");
            rb_GPSample.Items.Add ("Yes");
            rb_GPSample.Items.Add ("No");
            sl_Guest.Children.Add (rb_GPSample);
            // The method ends after the last picker without a trailing spacer, so it is the bottom
            // control of sl_Guest unless other code appends more.
            rb_GPSample.SelectedIndex = 0;
        }
    }
}
