/*
 * Builds the complaints tab of the incident add/edit page by clearing sl_ComplaintDetails and
 * filling it again with labels, pickers, entries, editors and date pickers. Three inner stack
 * layouts group sections: the supplier-issue and food-complaint layouts start hidden, while the
 * foreign-body layout starts visible; every other control goes straight into sl_ComplaintDetails
 * in the order it is built. Each input, and some labels, are kept in page fields so their values
 * and visibility can still be reached after this method returns. Styling comes from
 * DataManager.Options and the page's c_PickerBackground and c_PickerText colours. Each picker
 * starts on a "-- Please Select --" item at index 0, and two pickers get handlers that show a
 * free-text "Other" entry only while their "Other (please specify)" item is selected.
 */
using System;

using Xamarin.Forms;


using Bravatec.Xamarin.Forms;

namespace Bravatec.Xamarin.Shell
{
    /// <summary>
    /// Page to view the incident inforamtion that is entered
    /// </summary>
    public partial class IncidentAddEdit : CorePage
    {
		#region "Build UI"
        /// <summary>
        /// Builds the complaints tab
        /// </summary>
        private void BuildComplaintsTab()
        {
            // Clearing first means a repeat call replaces the tab's content instead of adding a
            // second copy below the first. Every field below is then set to a brand new control,
            // so any reference to an old control held elsewhere points at a control no longer on
            // screen. The lambda handlers attached further down stay on the discarded pickers.
            this.sl_ComplaintDetails.Children.Clear();

            // Create the stack layout for supplier issues
            this.sl_SupplierIssue = new StackLayout
            {
                IsVisible = false,
                Padding = 0
            };

            // Add the picker to select the supplier
            this.sl_SupplierIssue.Children.Add(new FontLabel
            {
                FontFamily = DataManager.Options.TextFamily,
                Text = "Supplier:",
                FontSize = DataManager.Options.PrimaryTextSize,
                TextColor = DataManager.Options.DarkText
            });
            // The first item added below is a placeholder, so index 0 means "nothing chosen" and
            // real answers start at 1: Food is 1, Drink is 2, Other is 3.
            this.cbo_Supplier = new Bravatec.Xamarin.Forms.PickerExtended()
            {
                HeightRequest = 45,
                IsEnabled = true,
                BackgroundColor = c_PickerBackground,
                TextColor = c_PickerText,
                PlaceholderTextColor = c_PickerText,
                AutomationId = "sts_IncidentAddEdit_SupplierPicker",
                FontFamily = DataManager.Options.TextFamily,
                FontSize = DataManager.Options.PrimaryTextSize
            };
            this.sl_SupplierIssue.Children.Add(this.cbo_Supplier);
            this.cbo_Supplier.Items.Add("-- Please Select --");
            this.cbo_Supplier.Items.Add("Food");
            this.cbo_Supplier.Items.Add("Drink");
            this.cbo_Supplier.Items.Add("Other");
            // A Xamarin.Forms Picker starts at index -1 with no selection, so setting 0 makes the
            // picker show the placeholder text instead of an empty box.
            this.cbo_Supplier.SelectedIndex = 0;

            // Add the invoice number question
            AddSpacer(this.sl_SupplierIssue);
            this.sl_SupplierIssue.Children.Add(new FontLabel
            {
                FontFamily = DataManager.Options.TextFamily,
                Text = "Invoice No:",
                FontSize = DataManager.Options.PrimaryTextSize,
                TextColor = DataManager.Options.DarkText
            });
            // The invoice number is plain free text on the default keyboard; no format, length or
            // required check is applied here.
            this.txt_InvoiceNo = new Entry()
            {
                HeightRequest = 45,
                FontSize = DataManager.Options.PrimaryTextSize,
                BackgroundColor = c_PickerBackground,
                TextColor = c_PickerText,
                AutomationId = "sts_IncidentAddEdit_InvoiceNoEntry",
                FontFamily = DataManager.Options.TextFamily
            };
            this.sl_SupplierIssue.Children.Add(this.txt_InvoiceNo);

            // Add the nature of the issue
            AddSpacer(this.sl_SupplierIssue);
            this.sl_SupplierIssue.Children.Add(new FontLabel
            {
                FontFamily = DataManager.Options.TextFamily,
                Text = "Nature of Issue:",
                FontSize = DataManager.Options.PrimaryTextSize,
                TextColor = DataManager.Options.DarkText
            });
            // Ten real answers follow the placeholder at indices 1 to 10. The last one, "Other
            // (please specify)" at index 10, is the only answer that shows txt_NatureIssuesOther.
            this.cbo_NatureIssues = new Bravatec.Xamarin.Forms.PickerExtended()
            {
                HeightRequest = 45,
                IsEnabled = true,
                BackgroundColor = c_PickerBackground,
                TextColor = c_PickerText,
                PlaceholderTextColor = c_PickerText,
                AutomationId = "sts_IncidentAddEdit_NatureIssuesPicker",
                FontFamily = DataManager.Options.TextFamily,
                FontSize = DataManager.Options.PrimaryTextSize
            };
            this.cbo_NatureIssues.Items.Add("-- Please Select --");
            this.cbo_NatureIssues.Items.Add("Item missing from order");
            this.cbo_NatureIssues.Items.Add("Wrong product sent");
            this.cbo_NatureIssues.Items.Add("Delivery left in wrong place");
            this.cbo_NatureIssues.Items.Add("Delivery too late");
            this.cbo_NatureIssues.Items.Add("Delivery failed to arrive");
            this.cbo_NatureIssues.Items.Add("Quality Issue");
            this.cbo_NatureIssues.Items.Add("Product arrived damaged");
            this.cbo_NatureIssues.Items.Add("Foreign body in product");
            this.cbo_NatureIssues.Items.Add("Issue with driver");
            // This item's text must stay exactly equal to the string compared in the
            // SelectedIndexChanged handler below. If the two drift apart, for example through a
            // change of case, the Other entry can never be shown.
            this.cbo_NatureIssues.Items.Add("Other (please specify)");
            // The picker goes into the layout before its Other entry, so the entry appears
            // directly beneath it when shown.
            this.sl_SupplierIssue.Children.Add(this.cbo_NatureIssues);
            // The entry is hidden when created, and only the handler below changes its visibility.
            // KeyboardFlags.None turns off auto-capitalisation, spell-check and suggestions for
            // this field, unlike the sentence-capitalising keyboards used elsewhere on the tab.
            this.txt_NatureIssuesOther = new Entry()
            {
                HeightRequest = 45,
                IsVisible = false,
                Placeholder = "Other",
                FontSize = DataManager.Options.PrimaryTextSize,
                BackgroundColor = c_PickerBackground,
                TextColor = c_PickerText,
                Keyboard = Keyboard.Create(KeyboardFlags.None),
                AutomationId = "sts_IncidentAddEdit_NatureIssuesOtherEntry",
                FontFamily = DataManager.Options.TextFamily,
            };
            this.sl_SupplierIssue.Children.Add(this.txt_NatureIssuesOther);
            // The placeholder is selected before the handler is attached, so the handler does not
            // run for this initial choice. The Other entry therefore keeps the hidden state from
            // its initializer.
            this.cbo_NatureIssues.SelectedIndex = 0;
            this.cbo_NatureIssues.SelectedIndexChanged += new EventHandler((sender, e) =>
            {
                // The check uses the text of the selected item, not its index. Choosing index 10
                // gives "Other (please specify)", so the entry is shown. Switching back to index
                // 4, "Delivery too late", hides it again, but any text already typed stays in the
                // entry because only IsVisible changes.
                this.txt_NatureIssuesOther.IsVisible = this.cbo_NatureIssues.Items[this.cbo_NatureIssues.SelectedIndex] == "Other (please specify)";
            });
            // Added first, so whenever the supplier-issue section is visible it sits above the
            // complaint-type question.
            this.sl_ComplaintDetails.Children.Add(this.sl_SupplierIssue);


        // Add the incident complaint type
        this.lbl_TypeOfComplaint = new FontLabel
            {
                FontFamily = DataManager.Options.TextFamily,
                Text = "Type of Complaint:",
                FontSize = DataManager.Options.PrimaryTextSize,
                TextColor = DataManager.Options.DarkText
            };
            // Unlike the labels created inline inside the inner layouts, this label is kept in a
            // field, so its text or visibility can still be changed after the build.
            this.sl_ComplaintDetails.Children.Add(this.lbl_TypeOfComplaint);
            // Two real complaint types follow the placeholder, at index 1 and 2. No handler is
            // attached here, so a change of type does not by itself show or hide any section in
            // this method.
            this.cbo_ComplaintType = new Bravatec.Xamarin.Forms.PickerExtended()
            {
                HeightRequest = 45,
                IsEnabled = true,
                BackgroundColor = c_PickerBackground,
                TextColor = c_PickerText,
                PlaceholderTextColor = c_PickerText,
                AutomationId = "sts_IncidentAddEdit_ComplaintTypePicker",
                FontFamily = DataManager.Options.TextFamily,
                FontSize = DataManager.Options.PrimaryTextSize
            };
            this.cbo_ComplaintType.Items.Add("-- Please Select --");
            this.cbo_ComplaintType.Items.Add("Food poisoning");
            this.cbo_ComplaintType.Items.Add("Allergy");
            
            // Set the default value
            this.cbo_ComplaintType.SelectedIndex = 0;
            this.sl_ComplaintDetails.Children.Add(this.cbo_ComplaintType);

            // Add the spacers
            AddSpacer(this.sl_SupplierIssue);

            // Add the incident description
            this.lbl_ComplaintDesc = new FontLabel
            {
                FontFamily = DataManager.Options.TextFamily,
                Text = "Incident description:",
                FontSize = DataManager.Options.PrimaryTextSize,
                TextColor = DataManager.Options.DarkText
            };
            this.sl_ComplaintDetails.Children.Add(this.lbl_ComplaintDesc);
            // Unlike the other inputs, this editor uses a fixed red background and sets no
            // TextColor, so it does not take the c_PickerBackground and c_PickerText styling.
            this.txt_ComplaintsDescription = new EditorAutoHeight()
            {
                Placeholder = "Type here...",
                PlaceholderColor = c_PickerText,
                FontSize = DataManager.Options.PrimaryTextSize,
                BackgroundColor = Color.Red,
                Keyboard = Keyboard.Create(KeyboardFlags.CapitalizeSentence),
                AutomationId = "sts_IncidentAddEdit_ComplaintsDescriptionEditor",
                FontFamily = DataManager.Options.TextFamily
            };
            this.sl_ComplaintDetails.Children.Add(this.txt_ComplaintsDescription);
            
            // Add the spacers
            AddSpacer(this.sl_SupplierIssue);

            // Create the stack layout for the foreign body
            this.sl_ForeignBody = new StackLayout
            {
                Padding = 0
            };

            // Add the field label
            this.sl_ForeignBody.Children.Add(new FontLabel
            {
                FontFamily = DataManager.Options.TextFamily,
                Text = "Foreign Body Type:",
                FontSize = DataManager.Options.PrimaryTextSize,
                TextColor = DataManager.Options.DarkText
            });
            
            // Add the foreign body picker
            this.cbo_ForeignBodyType = new Bravatec.Xamarin.Forms.PickerExtended()
            {
                HeightRequest = 45,
                IsEnabled = true,
                BackgroundColor = c_PickerBackground,
                TextColor = c_PickerText,
                PlaceholderTextColor = c_PickerText,
                AutomationId = "sts_IncidentAddEdit_ForeignBodyTypePicker",
                FontFamily = DataManager.Options.TextFamily,
                FontSize = DataManager.Options.PrimaryTextSize
            };
            // Six real foreign-body types follow the placeholder, with "Other (please specify)"
            // last at index 6.
            this.cbo_ForeignBodyType.Items.Add("-- Please Select --");
            this.cbo_ForeignBodyType.Items.Add("Hair");
            this.cbo_ForeignBodyType.Items.Add("Plastic");
            this.cbo_ForeignBodyType.Items.Add("Metal");
            this.cbo_ForeignBodyType.Items.Add("Bone");
            this.cbo_ForeignBodyType.Items.Add("Insect");
            this.cbo_ForeignBodyType.Items.Add("Other (please specify)");
            // The picker is placed before its Other entry and before the placeholder is selected.
            // The handler is attached only after both steps, mirroring the nature-of-issue picker
            // above.
            this.sl_ForeignBody.Children.Add(this.cbo_ForeignBodyType);

            // Set the default value
            this.cbo_ForeignBodyType.SelectedIndex = 0;
            // The entry starts hidden and is added straight after the picker, so the handler's
            // toggle makes it appear directly below the foreign-body choice.
            this.txt_ForeignBodyOther = new Entry()
            {
                HeightRequest = 45,
                IsVisible = false,
                Placeholder = "Other",
                FontSize = DataManager.Options.PrimaryTextSize,
                BackgroundColor = c_PickerBackground,
                TextColor = c_PickerText,
                Keyboard = Keyboard.Create(KeyboardFlags.None),
                AutomationId = "sts_IncidentAddEdit_ForeignBodyOtherEntry",
                FontFamily = DataManager.Options.TextFamily
            };
            this.sl_ForeignBody.Children.Add(this.txt_ForeignBodyOther);
            // The handler is attached after SelectedIndex was set to 0, so it first runs on a user
            // change, not during the build. For example, choosing index 6 shows the entry, and
            // then choosing index 1, "Hair", hides it.
            this.cbo_ForeignBodyType.SelectedIndexChanged += new EventHandler((sender, e) =>
            {
                // The compared text must match the item added as the last foreign-body option.
                // Otherwise the Other entry stays hidden for every choice.
                this.txt_ForeignBodyOther.IsVisible = this.cbo_ForeignBodyType.Items[this.cbo_ForeignBodyType.SelectedIndex] == "Other (please specify)";
            });

            // Add the spacer
            AddSpacer(this.sl_ForeignBody);
            // This label is created inline and not stored in a field, so it can only be reached
            // through the layout's Children after the build.
            this.sl_ForeignBody.Children.Add(new FontLabel
            {
                FontFamily = DataManager.Options.TextFamily,
                Text = "Product Name:",
                FontSize = DataManager.Options.PrimaryTextSize,
                TextColor = DataManager.Options.DarkText
            });
            // The product name and code entries live inside sl_ForeignBody, so hiding that layout
            // hides them as well as the foreign-body picker.
            this.txt_FoodDrinkName = new Entry()
            {
                HeightRequest = 45,
                FontSize = DataManager.Options.PrimaryTextSize,
                BackgroundColor = c_PickerBackground,
                TextColor = c_PickerText,
                Keyboard = Keyboard.Create(KeyboardFlags.CapitalizeSentence),
                AutomationId = "sts_IncidentAddEdit_FoodDrinkNameEntry",
                FontFamily = DataManager.Options.TextFamily
            };
            this.sl_ForeignBody.Children.Add(this.txt_FoodDrinkName);

            // Add the spacer
            AddSpacer(this.sl_ForeignBody);


            // Add the product code
            this.sl_ForeignBody.Children.Add(new FontLabel
            {
                FontFamily = DataManager.Options.TextFamily,
                Text = "Product Code:",
                FontSize = DataManager.Options.PrimaryTextSize,
                TextColor = DataManager.Options.DarkText
            });
            // The product code is free text with a sentence-capitalising keyboard; nothing here
            // limits it to digits or a fixed pattern.
            this.txt_FoodDrinkCode = new Entry()
            {
                HeightRequest = 45,
                BackgroundColor = c_PickerBackground,
                TextColor = c_PickerText,
                FontSize = DataManager.Options.PrimaryTextSize,
                Keyboard = Keyboard.Create(KeyboardFlags.CapitalizeSentence),
                AutomationId = "sts_IncidentAddEdit_FoodDrinkCodeEntry",
                FontFamily = DataManager.Options.TextFamily
            };
            this.sl_ForeignBody.Children.Add(this.txt_FoodDrinkCode);
            
            // Add the spacer
            AddSpacer(this.sl_ForeignBody);
            // sl_ForeignBody sets no IsVisible, so it keeps the StackLayout default of visible,
            // unlike the supplier-issue and food-complaint layouts. It sits after the description
            // editor and before the options question.
            this.sl_ComplaintDetails.Children.Add(this.sl_ForeignBody);
            
            // Add the supplier options question
            this.lbl_SupplierOptions = new FontLabel
            {
                FontFamily = DataManager.Options.TextFamily,
                Text = "Options:",
                FontSize = DataManager.Options.PrimaryTextSize,
                TextColor = DataManager.Options.DarkText
            };
            this.sl_ComplaintDetails.Children.Add(this.lbl_SupplierOptions);
            // Fourteen named options follow the placeholder, at indices 1 to 14. No handler is
            // attached, so the choice is only read, never acted on, within this method.
            this.cbo_SupplierOptions = new Bravatec.Xamarin.Forms.PickerExtended()
            {
                HeightRequest = 45,
                IsEnabled = true,
                BackgroundColor = c_PickerBackground,
                TextColor = c_PickerText,
                PlaceholderTextColor = c_PickerText,
                AutomationId = "sts_IncidentAddEdit_SupplierOptionsPicker",
                FontFamily = DataManager.Options.TextFamily,
                FontSize = DataManager.Options.PrimaryTextSize
            };
            
            // Add the supplier options
            this.cbo_SupplierOptions.Items.Add("-- Please Select --");
            this.cbo_SupplierOptions.Items.Add("Reynolds");
            this.cbo_SupplierOptions.Items.Add("Elite");
            this.cbo_SupplierOptions.Items.Add("Russell Hume");
            this.cbo_SupplierOptions.Items.Add("Olleco");
            this.cbo_SupplierOptions.Items.Add("Direct Seafoods");
            this.cbo_SupplierOptions.Items.Add("H&B");
            this.cbo_SupplierOptions.Items.Add("Bablakes");
            this.cbo_SupplierOptions.Items.Add("Boutinot");
            this.cbo_SupplierOptions.Items.Add("Clifton Coffee");
            this.cbo_SupplierOptions.Items.Add("OJ Fresh");
            this.cbo_SupplierOptions.Items.Add("Think Drinks");
            this.cbo_SupplierOptions.Items.Add("Yates");
            this.cbo_SupplierOptions.Items.Add("Nisbets");
            this.cbo_SupplierOptions.Items.Add("United");
            this.sl_ComplaintDetails.Children.Add(this.cbo_SupplierOptions);
            // The placeholder is selected after the picker is already in the layout. With no
            // handler attached, the order of these two steps has no effect on the page.
            this.cbo_SupplierOptions.SelectedIndex = 0;

            // Create the long food complaint stack layout
            this.sl_FoodComplaint = new StackLayout()
            {
                IsVisible = false,
                Padding = 0
            };

            
            // Add the food and drink description
            this.lbl_ComplaintFoodDrinkDesc = new FontLabel
            {
                FontFamily = DataManager.Options.TextFamily,
                Text = "Description of food and/or drink consumed:",
                FontSize = DataManager.Options.PrimaryTextSize,
                TextColor = DataManager.Options.DarkText
            };
            this.sl_FoodComplaint.Children.Add(this.lbl_ComplaintFoodDrinkDesc);
            // All editors in the food-complaint section share the picker colours and a
            // sentence-capitalising keyboard, and each shows "Type here..." until the user types.
            this.txt_IncidentFoodDrinkDescription = new EditorAutoHeight()
            {
                Placeholder = "Type here...",
                PlaceholderColor = c_PickerText,
                FontSize = DataManager.Options.PrimaryTextSize,
                BackgroundColor = c_PickerBackground,
                TextColor = c_PickerText,
                Keyboard = Keyboard.Create(KeyboardFlags.CapitalizeSentence),
                AutomationId = "sts_IncidentAddEdit_IncidentFoodDrinkDescEditor",
                FontFamily = DataManager.Options.TextFamily
            };
            this.sl_FoodComplaint.Children.Add(this.txt_IncidentFoodDrinkDescription);
            
            // Add the spacer
            AddSpacer(this.sl_FoodComplaint);

            // Add the others in the same party details
            this.lbl_ComplaintOthersAffected = new FontLabel
            {
                FontFamily = DataManager.Options.TextFamily,
                Text = "Details of all others in same party (not affected):",
                FontSize = DataManager.Options.PrimaryTextSize,
                TextColor = DataManager.Options.DarkText
            };
            this.sl_FoodComplaint.Children.Add(this.lbl_ComplaintOthersAffected);
            this.txt_ComplaintOthersAffected = new EditorAutoHeight()
            {
                Placeholder = "Type here...",
                PlaceholderColor = c_PickerText,
                FontSize = DataManager.Options.PrimaryTextSize,
                BackgroundColor = c_PickerBackground,
                TextColor = c_PickerText,
                Keyboard = Keyboard.Create(KeyboardFlags.CapitalizeSentence),
                AutomationId = "sts_IncidentAddEdit_ComplaintOthersAffectedEditor",
                FontFamily = DataManager.Options.TextFamily
            };
            this.sl_FoodComplaint.Children.Add(this.txt_ComplaintOthersAffected);

            // Add the spacer
            AddSpacer(this.sl_FoodComplaint);
            
            // Add the anything in common
            this.sl_FoodComplaint.Children.Add(new FontLabel
            {
                FontFamily = DataManager.Options.TextFamily,
                Text = "Is there anything common in what the affected guests ate before eating at the house? If so, provide details:",
                FontSize = DataManager.Options.PrimaryTextSize,
                TextColor = DataManager.Options.DarkText
            });
            // A Yes/No picker with Yes at index 1 and No at index 2. The editor added after it is
            // not tied to this answer by any handler, so it stays visible whatever is chosen.
            this.rb_AnythingInCommon = new Bravatec.Xamarin.Forms.PickerExtended()
            {
                HeightRequest = 45,
                IsEnabled = true,
                BackgroundColor = c_PickerBackground,
                TextColor = c_PickerText,
                PlaceholderTextColor = c_PickerText,
                AutomationId = "sts_IncidentAddEdit_AnythingInCommonPicker",
                FontFamily = DataManager.Options.TextFamily,
                FontSize = DataManager.Options.PrimaryTextSize
            };
            this.rb_AnythingInCommon.Items.Add("-- Please Select --");
            this.rb_AnythingInCommon.Items.Add("Yes");
            this.rb_AnythingInCommon.Items.Add("No");
            this.sl_FoodComplaint.Children.Add(this.rb_AnythingInCommon);
            this.rb_AnythingInCommon.SelectedIndex = 0;
            // This editor holds the details for the "anything in common" question and is placed
            // directly under its Yes/No picker inside sl_FoodComplaint.
            this.txt_AnythingInCommon = new EditorAutoHeight()
            {
                Placeholder = "Type here...",
                PlaceholderColor = c_PickerText,
                FontSize = DataManager.Options.PrimaryTextSize,
                BackgroundColor = c_PickerBackground,
                TextColor = c_PickerText,
                Keyboard = Keyboard.Create(KeyboardFlags.CapitalizeSentence),
                AutomationId = "sts_IncidentAddEdit_AnythingInCommonEditor",
                FontFamily = DataManager.Options.TextFamily
            };
            this.sl_FoodComplaint.Children.Add(this.txt_AnythingInCommon);


            // Add the spacer
            AddSpacer(this.sl_FoodComplaint);

            // Add the when quesiton
            this.lbl_WhenEaten = new FontLabel
            {
                FontFamily = DataManager.Options.TextFamily,
                Text = "When was it eaten?",
                FontSize = DataManager.Options.PrimaryTextSize,
                TextColor = DataManager.Options.DarkText
            };
            this.sl_FoodComplaint.Children.Add(this.lbl_WhenEaten);
            // "When was it eaten?" is answered in a free-text entry, not a date picker, so any
            // wording is accepted and nothing is parsed or checked here.
            this.txt_EatenWhen = new Entry()
            {
                HeightRequest = 45,
                FontSize = DataManager.Options.PrimaryTextSize,
                BackgroundColor = c_PickerBackground,
                TextColor = c_PickerText,
                Keyboard = Keyboard.Create(KeyboardFlags.CapitalizeSentence),
                AutomationId = "sts_IncidentAddEdit_EatenWhenEntry",
                FontFamily = DataManager.Options.TextFamily
            };
            this.sl_FoodComplaint.Children.Add(this.txt_EatenWhen);
            
            // Add the spacer
            AddSpacer(this.sl_FoodComplaint);

            // Supplier or distributor questions
            this.lbl_SupplierDistributor = new FontLabel
            {
                FontFamily = DataManager.Options.TextFamily,
                Text = "Who is the supplier/distributor of the suspect food?",
                FontSize = DataManager.Options.PrimaryTextSize,
                TextColor = DataManager.Options.DarkText
            };
            this.sl_FoodComplaint.Children.Add(this.lbl_SupplierDistributor);
            // Free-text editor for the supplier or distributor of the suspect food, separate from
            // the fixed list in cbo_SupplierOptions.
            this.txt_SupplierDistributor = new EditorAutoHeight()
            {
                Placeholder = "Type here...",
                PlaceholderColor = c_PickerText,
                FontSize = DataManager.Options.PrimaryTextSize,
                BackgroundColor = c_PickerBackground,
                TextColor = c_PickerText,
                Keyboard = Keyboard.Create(KeyboardFlags.CapitalizeSentence),
                AutomationId = "sts_IncidentAddEdit_SupplierDistributionEditor",
                FontFamily = DataManager.Options.TextFamily
            };
            this.sl_FoodComplaint.Children.Add(this.txt_SupplierDistributor);
            
            // Add the spacer
            AddSpacer(this.sl_FoodComplaint);
            // This label is stored in a field like the other question labels in this section, so
            // it can be reached after the build.
            this.lbl_FoodMadeInHouse = new FontLabel
            {
                FontFamily = DataManager.Options.TextFamily,
                Text = "If food was made in-house, who made it and when?",
                FontSize = DataManager.Options.PrimaryTextSize,
                TextColor = DataManager.Options.DarkText
            };
            this.sl_FoodComplaint.Children.Add(this.lbl_FoodMadeInHouse);
            this.txt_FoodMadeInHouse = new EditorAutoHeight()
            {
                Placeholder = "Type here...",
                PlaceholderColor = c_PickerText,
                FontSize = DataManager.Options.PrimaryTextSize,
                BackgroundColor = c_PickerBackground,
                TextColor = c_PickerText,
                Keyboard = Keyboard.Create(KeyboardFlags.CapitalizeSentence),
                AutomationId = "sts_IncidentAddEdit_FoodMadeInHouseEditor",
                FontFamily = DataManager.Options.TextFamily
            };
            this.sl_FoodComplaint.Children.Add(this.txt_FoodMadeInHouse);
            // sl_FoodComplaint is added after the supplier options picker and stays hidden until
            // something sets its IsVisible to true. Everything built into it since its creation
            // appears or disappears as a group.
            this.sl_ComplaintDetails.Children.Add(this.sl_FoodComplaint);

            // Add the spacers
            AddSpacer(this.sl_ComplaintDetails);

            // Add the batch code or use by date
            this.lbl_BatchCode = new FontLabel
            {
                FontFamily = DataManager.Options.TextFamily,
                Text = "Provide batch code or use-by date:",
                FontSize = DataManager.Options.PrimaryTextSize,
                TextColor = DataManager.Options.DarkText
            };
            this.sl_ComplaintDetails.Children.Add(this.lbl_BatchCode);
            // The batch code entry and the use-by date picker share one label. Both are always
            // added, so the user can fill in either or both.
            this.txt_BatchCodeUseBy = new Entry()
            {
                HeightRequest = 45,
                FontSize = DataManager.Options.PrimaryTextSize,
                BackgroundColor = c_PickerBackground,
                TextColor = c_PickerText,
                Keyboard = Keyboard.Create(KeyboardFlags.CapitalizeSentence),
                AutomationId = "sts_IncidentAddEdit_BatchCodeUseByEntry",
                FontFamily = DataManager.Options.TextFamily
            };
            this.sl_ComplaintDetails.Children.Add(this.txt_BatchCodeUseBy);
            // Date and MaximumDate both come from DateTime.Now.Date at build time. This makes
            // today the default, blocks any later day, and keeps that cap fixed at the build day
            // even if the page stays open past midnight. The format shows a two-digit day,
            // two-digit month and four-digit year separated by slashes.
            this.dtp_BatchCodeUseBy = new Bravatec.Xamarin.Forms.DatePickerExtended()
            {
                HeightRequest = 45,
                Format = "dd/MM/yyyy",
                Date = System.DateTime.Now.Date,
                MaximumDate = System.DateTime.Now.Date,
                BackgroundColor = c_PickerBackground,
                TextColor = c_PickerText,
                AutomationId = "sts_IncidentAddEdit_BatchCodeUseByDatePicker",
                FontFamily = DataManager.Options.TextFamily,
                FontSize = DataManager.Options.PrimaryTextSize
            };
            this.sl_ComplaintDetails.Children.Add(this.dtp_BatchCodeUseBy);
            
            // Add the spacer
            AddSpacer(this.sl_ComplaintDetails);

            // Create the delivery question
            this.lbl_DeliveryDate = new FontLabel
            {
                FontFamily = DataManager.Options.TextFamily,
                Text = "Delivery date:",
                FontSize = DataManager.Options.PrimaryTextSize,
                TextColor = DataManager.Options.DarkText
            };
            this.sl_ComplaintDetails.Children.Add(this.lbl_DeliveryDate);
            // The delivery date follows the same rules as the use-by picker: it defaults to today
            // and cannot go past today. It reads DateTime.Now on its own, so its cap is taken
            // separately from the use-by picker's cap.
            this.dtp_FoodDrinkDelivery = new Bravatec.Xamarin.Forms.DatePickerExtended()
            {
                HeightRequest = 45,
                Format = "dd/MM/yyyy",
                Date = System.DateTime.Now.Date,
                MaximumDate = System.DateTime.Now.Date,
                BackgroundColor = c_PickerBackground,
                TextColor = c_PickerText,
                AutomationId = "sts_IncidentAddEdit_FoodDrinkDeliveryDatePicker",
                FontFamily = DataManager.Options.TextFamily,
                FontSize = DataManager.Options.PrimaryTextSize
            };
            this.sl_ComplaintDetails.Children.Add(this.dtp_FoodDrinkDelivery);
            
            // Add the spacer
            AddSpacer(this.sl_ComplaintDetails);

            // Quantity
            this.lbl_Quantity = new FontLabel
            {
                FontFamily = DataManager.Options.TextFamily,
                Text = "Quantity affected:",
                FontSize = DataManager.Options.PrimaryTextSize,
                TextColor = DataManager.Options.DarkText
            };
            this.sl_ComplaintDetails.Children.Add(this.lbl_Quantity);
            // Quantity is free text with a sentence-capitalising keyboard, not a numeric keyboard,
            // so answers such as "2 boxes" are accepted and nothing is converted to a number here.
            this.txt_FoodDrinkQuantity = new Entry()
            {
                HeightRequest = 45,
                FontSize = DataManager.Options.PrimaryTextSize,
                Keyboard = Keyboard.Create(KeyboardFlags.CapitalizeSentence),
                BackgroundColor = c_PickerBackground,
                TextColor = c_PickerText,
                AutomationId = "sts_IncidentAddEdit_FoodDrinkQuantityEntry",
                FontFamily = DataManager.Options.TextFamily
            };
            this.sl_ComplaintDetails.Children.Add(this.txt_FoodDrinkQuantity);
            
            // Add the spacer
            AddSpacer(this.sl_ComplaintDetails);

            // Afer food prep
            this.lbl_FoodPrepCeased = new FontLabel
            {
                FontFamily = DataManager.Options.TextFamily,
                Text = "Has any food preparation ceased since learning of the incident?",
                FontSize = DataManager.Options.PrimaryTextSize,
                TextColor = DataManager.Options.DarkText
            };
            this.sl_ComplaintDetails.Children.Add(this.lbl_FoodPrepCeased);
            // A Yes/No picker with Yes at index 1 and No at index 2. As with the other pickers,
            // index 0 is the unanswered placeholder.
            this.rb_FoodprepCeased = new Bravatec.Xamarin.Forms.PickerExtended()
            {
                HeightRequest = 45,
                IsEnabled = true,
                BackgroundColor = c_PickerBackground,
                TextColor = c_PickerText,
                PlaceholderTextColor = c_PickerText,
                AutomationId = "sts_IncidentAddEdit_FoodprepCeasedPicker",
                FontFamily = DataManager.Options.TextFamily,
                FontSize = DataManager.Options.PrimaryTextSize
            };
            this.rb_FoodprepCeased.Items.Add("-- Please Select --");
            this.rb_FoodprepCeased.Items.Add("Yes");
            this.rb_FoodprepCeased.Items.Add("No");
            this.sl_ComplaintDetails.Children.Add(this.rb_FoodprepCeased);
            // The last step of the build selects the placeholder. No handler is attached to this
            // picker, so the order of this line and the Add call above it does not matter.
            this.rb_FoodprepCeased.SelectedIndex = 0;
        }
		#endregion
    }
}
