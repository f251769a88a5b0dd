/*
 * Builds the incident page's description tab from scratch by clearing sl_Description and refilling
 * it with controls stored in fields. Type, location and kind-of-accident pickers stack inside
 * sl_DescType, each followed by an "Other" entry that starts hidden. Selection handlers show those
 * entries by comparing the selected item's text. Three description editors come next, with only
 * the accident editor visible at first. The kind-of-accident picker, its two extra entries and the
 * injury picker are built only when b_LoungersIncident is true; otherwise their fields are not
 * assigned here.
 */
using Bravatec.Xamarin.Forms;
using Xamarin.Forms;

namespace Bravatec.Xamarin.Shell
{
	public partial class IncidentAddEdit : CorePage
	{
		/// <summary>
		/// Rebuilds the whole tab on each call, replacing the control fields with new instances.
		/// Handlers are attached to the new controls only, so no event from a previous build is
		/// wired to the current fields.
		/// </summary>
		private void BuildDescriptionTab()
		{
			// Clearing first keeps a repeated call from appending a second copy of every control
			// under the old ones.
			sl_Description.Children.Clear();
			// This inner stack collects the picker section and is added to sl_Description only
			// after it is fully built.
			sl_DescType = new StackLayout { Padding = 0 };

			sl_DescType.Children.Add(
			new FontLabel
			{
				FontFamily = DataManager.Options.TextFamily,
				Text = "Incident type:",
				FontSize = DataManager.Options.PrimaryTextSize,
				TextColor = DataManager.Options.DarkText
			});

			// Starts enabled with a single placeholder item. This method adds no incident types,
			// so the list stays at the placeholder unless it is filled elsewhere.
			cbo_IncidentType = new PickerExtended
			{
				HeightRequest = 45,
				IsEnabled = true,
				BackgroundColor = c_PickerBackground,
				TextColor = c_PickerText,
				PlaceholderTextColor = c_PickerText,
				AutomationId = "sts_IncidentAddEdit_DescrIncidentTypePicker",
				FontFamily = DataManager.Options.TextFamily,
				FontSize = DataManager.Options.PrimaryTextSize
			};
			sl_DescType.Children.Add(cbo_IncidentType);

			// The command does something only when the picker is disabled. It switches to the
			// "General" tab and shows a required-field alert, so a tap on the disabled picker
			// leads the user to the field they must fill first.
			cbo_IncidentType.GestureRecognizers.Add(
			new TapGestureRecognizer()
			{
				Command = new Command((x) =>
				{
					if (!cbo_IncidentType.IsEnabled)
					{
						t_Tabs.SelectTab("General");
						DisplayAlert("Required Field", "Please select 'Type of Incident'", "OK");
					}
				})
			});

			// KeyboardFlags.None gives a plain keyboard with no capitalisation, spell-check or
			// suggestions, which is also used for the other short "Other" entries.
			txt_IncidentTypeOther = new Entry
			{
				HeightRequest = 45,
				IsVisible = false,
				Placeholder = "Other",
				FontSize = DataManager.Options.PrimaryTextSize,
				BackgroundColor = c_PickerBackground,
				TextColor = c_PickerText,
				Keyboard = Keyboard.Create(KeyboardFlags.None),
				AutomationId = "sts_IncidentAddEdit_DescrIncidentTypeOtherEntry",
				FontFamily = DataManager.Options.TextFamily
			};
			sl_DescType.Children.Add(txt_IncidentTypeOther);

			// Index 0 is a placeholder, so a selection of 0 means nothing chosen yet.
			cbo_IncidentType.Items.Add("-- Please Select --");
			// The index is set before the handler is subscribed, so this initial selection does
			// not run cbo_IncidentType_SelectionChanged.
			cbo_IncidentType.SelectedIndex = 0;
			cbo_IncidentType.SelectedIndexChanged += cbo_IncidentType_SelectionChanged;

			AddSpacer(sl_DescType);

			sl_DescType.Children.Add(
			new FontLabel
			{
				FontFamily = DataManager.Options.TextFamily,
				Text = "Location of incident:",
				FontSize = DataManager.Options.PrimaryTextSize,
				TextColor = DataManager.Options.DarkText
			});

			cbo_Location = new PickerExtended
			{
				HeightRequest = 45,
				IsEnabled = true,
				BackgroundColor = c_PickerBackground,
				TextColor = c_PickerText,
				PlaceholderTextColor = c_PickerText,
				AutomationId = "sts_IncidentAddEdit_LocationPicker",
				FontFamily = DataManager.Options.TextFamily,
				FontSize = DataManager.Options.PrimaryTextSize
			};
			// Both location lists start with the placeholder and end with "Other (please
			// specify)". The loungers list has 17 items, with Other at index 16, and the other
			// list has 15, with Other at index 14. The handler matches by text, so reordering
			// items does not break it.
			cbo_Location.Items.Add("-- Please Select --");
			if (b_LoungersIncident)
			{
				cbo_Location.Items.Add("Kitchen");
				cbo_Location.Items.Add("Toilets");
				cbo_Location.Items.Add("Front of House");
				cbo_Location.Items.Add("Back of House");
				cbo_Location.Items.Add("Behind the Bar");
				cbo_Location.Items.Add("Cellar");
				cbo_Location.Items.Add("Garden/Outside");
				cbo_Location.Items.Add("Yard");
				cbo_Location.Items.Add("Car Park");
				cbo_Location.Items.Add("Internal Play");
				cbo_Location.Items.Add("External Play");
				cbo_Location.Items.Add("Internal Steps");
				cbo_Location.Items.Add("External Stairs");
				cbo_Location.Items.Add("Hotel");
				cbo_Location.Items.Add("Locker Room/Staff Room");
			}
			else
			{
				cbo_Location.Items.Add("Dance Floor");
				cbo_Location.Items.Add("Bar Area");
				cbo_Location.Items.Add("Toilets");
				cbo_Location.Items.Add("Kitchen");
				cbo_Location.Items.Add("Smoking/Beer Garden Area");
				cbo_Location.Items.Add("Dining Area");
				cbo_Location.Items.Add("Cellar");
				cbo_Location.Items.Add("Store Rooms");
				cbo_Location.Items.Add("Office/Admin Area");
				cbo_Location.Items.Add("Outside Premises");
				cbo_Location.Items.Add("Car Park");
				cbo_Location.Items.Add("Outside (not car park)");
				cbo_Location.Items.Add("Managers Accommodation");
			}
			cbo_Location.Items.Add("Other (please specify)");

			sl_DescType.Children.Add(cbo_Location);

			txt_LocationOther = new Entry
			{
				HeightRequest = 45,
				IsVisible = false,
				Placeholder = "Other",
				FontSize = DataManager.Options.PrimaryTextSize,
				BackgroundColor = c_PickerBackground,
				TextColor = c_PickerText,
				Keyboard = Keyboard.Create(KeyboardFlags.None),
				AutomationId = "sts_IncidentAddEdit_DescLocationOtherEntry",
				FontFamily = DataManager.Options.TextFamily
			};
			sl_DescType.Children.Add(txt_LocationOther);

			// Assigned before the handler below is attached, so the initial selection leaves
			// txt_LocationOther hidden.
			cbo_Location.SelectedIndex = 0;
			cbo_Location.SelectedIndexChanged += delegate
			{
				// Shows the free-text entry only while the selected text is exactly "Other (please
				// specify)". Choosing any other item hides it again, but any text typed into it
				// stays.
				txt_LocationOther.IsVisible = cbo_Location.Items[cbo_Location.SelectedIndex] == "Other (please specify)";
			};

			// The kind-of-accident controls exist only for loungers incidents. Code that reads
			// cbo_KindOfAccident, txt_KindOfAccidentOther or txt_KindOfAccidentHeight must check
			// the same flag.
			if (b_LoungersIncident)
			{
				AddSpacer(sl_DescType);
				sl_DescType.Children.Add(
				new FontLabel
				{
					FontFamily = DataManager.Options.TextFamily,
					Text = "Kind of Accident:",
					FontSize = DataManager.Options.PrimaryTextSize,
					TextColor = DataManager.Options.DarkText
				});

				cbo_KindOfAccident = new PickerExtended
				{
					HeightRequest = 45,
					IsEnabled = true,
					BackgroundColor = c_PickerBackground,
					TextColor = c_PickerText,
					PlaceholderTextColor = c_PickerText,
					AutomationId = "sts_IncidentAddEdit_KindOfAccidentPicker",
					FontFamily = DataManager.Options.TextFamily,
					FontSize = DataManager.Options.PrimaryTextSize
				};
				// The list has 26 items, with the placeholder at 0 and "Other (please specify)"
				// last at 25. "Fell from a height" is at index 11, and the handler attached
				// further down looks it up by text.
				cbo_KindOfAccident.Items.Add("-- Please Select --");
				cbo_KindOfAccident.Items.Add("Burns");
				cbo_KindOfAccident.Items.Add("Cuts");
				cbo_KindOfAccident.Items.Add("Entrapment");
				cbo_KindOfAccident.Items.Add("Acute Illness");
				cbo_KindOfAccident.Items.Add("Contact with moving machinery or material being machined");
				cbo_KindOfAccident.Items.Add("Hit by a moving, flying or falling object");
				cbo_KindOfAccident.Items.Add("Hit by a moving vehicle");
				cbo_KindOfAccident.Items.Add("Hit by something fixed or stationary");
				cbo_KindOfAccident.Items.Add("Injured whilst handling lifting or carrying");
				cbo_KindOfAccident.Items.Add("Slipped, tripped or fell on the same level");
				cbo_KindOfAccident.Items.Add("Fell from a height");
				cbo_KindOfAccident.Items.Add("Near miss/Hazard");
				cbo_KindOfAccident.Items.Add("Trapped by something collapsing");
				cbo_KindOfAccident.Items.Add("Drowned or Asphyxiated");
				cbo_KindOfAccident.Items.Add("Exposed to, or in contact with, a harmful substance");
				cbo_KindOfAccident.Items.Add("Exposed to Fire");
				cbo_KindOfAccident.Items.Add("Exposed to an explosion");
				cbo_KindOfAccident.Items.Add("Contact With Electricity or an Electrical discharge");
				cbo_KindOfAccident.Items.Add("Injured by an animal");
				cbo_KindOfAccident.Items.Add("Physically assaulted by a person");
				cbo_KindOfAccident.Items.Add("Another kind of accident/near miss");
				cbo_KindOfAccident.Items.Add("Violence between customers");
				cbo_KindOfAccident.Items.Add("Violence against staff");
				cbo_KindOfAccident.Items.Add("Existing health condition");
				cbo_KindOfAccident.Items.Add("Other (please specify)");
				sl_DescType.Children.Add(cbo_KindOfAccident);

				// The index is set while no handler is attached yet, because the change handler is
				// wired later in the injury block.
				cbo_KindOfAccident.SelectedIndex = 0;

				txt_KindOfAccidentOther = new Entry
				{
					HeightRequest = 45,
					IsVisible = false,
					Placeholder = "Other",
					FontSize = DataManager.Options.PrimaryTextSize,
					BackgroundColor = c_PickerBackground,
					TextColor = c_PickerText,
					Keyboard = Keyboard.Create(KeyboardFlags.None),
					AutomationId = "sts_IncidentAddEdit_KOAOtherEntry",
					FontFamily = DataManager.Options.TextFamily
				};
				sl_DescType.Children.Add(txt_KindOfAccidentOther);

				// Uses a plain text keyboard rather than a numeric one, so the height arrives as
				// free text and is not checked as a number here.
				txt_KindOfAccidentHeight = new Entry
				{
					HeightRequest = 45,
					IsVisible = false,
					Placeholder = "Height in metres",
					FontSize = DataManager.Options.PrimaryTextSize,
					BackgroundColor = c_PickerBackground,
					TextColor = c_PickerText,
					Keyboard = Keyboard.Create(KeyboardFlags.None),
					AutomationId = "sts_IncidentAddEdit_KOAHeightEntry",
					FontFamily = DataManager.Options.TextFamily
				};
				sl_DescType.Children.Add(txt_KindOfAccidentHeight);
			}

			// This spacer closes the picker section in both branches, after the kind-of-accident
			// block when it exists or after the location entry when it does not.
			AddSpacer(sl_DescType);

			sl_Description.Children.Add(sl_DescType);

			// Kept in a field, unlike the earlier labels, so it stays reachable after this method
			// returns.
			lbl_IncidentDescription = new FontLabel
			{
				FontFamily = DataManager.Options.TextFamily,
				Text = "Incident description:",
				FontSize = DataManager.Options.PrimaryTextSize,
				TextColor = DataManager.Options.DarkText
			};
			sl_Description.Children.Add(lbl_IncidentDescription);

			// All three editors sit directly under the description label. The accident editor
			// starts visible while the fire and security editors start hidden, so changing
			// IsVisible swaps which one is in view without moving the layout.
			txt_AccidentDescription = new EditorAutoHeight
			{
				FontSize = DataManager.Options.PrimaryTextSize,
				Placeholder = "Type here...",
				PlaceholderColor = c_PickerText,
				BackgroundColor = c_PickerBackground,
				TextColor = c_PickerText,
				Keyboard = Keyboard.Create(KeyboardFlags.CapitalizeSentence),
				AutomationId = "sts_IncidentAddEdit_AccidentDescriptionEditor",
				FontFamily = DataManager.Options.TextFamily
			};
			sl_Description.Children.Add(txt_AccidentDescription);

			txt_FireDescription = new EditorAutoHeight
			{
				IsVisible = false,
				FontSize = DataManager.Options.PrimaryTextSize,
				Placeholder = "Type here...",
				PlaceholderColor = c_PickerText,
				BackgroundColor = c_PickerBackground,
				TextColor = c_PickerText,
				Keyboard = Keyboard.Create(KeyboardFlags.CapitalizeSentence),
				AutomationId = "sts_IncidentAddEdit_FireDescriptionEditor",
				FontFamily = DataManager.Options.TextFamily
			};
			sl_Description.Children.Add(txt_FireDescription);

			txt_SecurityDescription = new EditorAutoHeight
			{
				IsVisible = false,
				FontSize = DataManager.Options.PrimaryTextSize,
				Placeholder = "Type here...",
				PlaceholderColor = c_PickerText,
				BackgroundColor = c_PickerBackground,
				TextColor = c_PickerText,
				Keyboard = Keyboard.Create(KeyboardFlags.CapitalizeSentence),
				AutomationId = "sts_IncidentAddEdit_SecurityDescriptionEditor",
				FontFamily = DataManager.Options.TextFamily
			};
			sl_Description.Children.Add(txt_SecurityDescription);

			if (b_LoungersIncident)
			{
				AddSpacer(sl_Description);
				// Built only for loungers incidents, the same as the injury picker that follows
				// it.
				lbl_InjurySustained = new FontLabel
				{
					FontFamily = DataManager.Options.TextFamily,
					IsVisible = true,
					Text = "Was an injury sustained?",
					FontSize = DataManager.Options.PrimaryTextSize,
					TextColor = DataManager.Options.DarkText
				};
				sl_Description.Children.Add(lbl_InjurySustained);

				// Despite its prefix, this is a picker with placeholder, "Yes" and "No" at indexes
				// 0 to 2. It starts at 0 and has no change handler in this method.
				rb_InjurySustained = new PickerExtended
				{
					HeightRequest = 45,
					IsEnabled = true,
					BackgroundColor = c_PickerBackground,
					TextColor = c_PickerText,
					PlaceholderTextColor = c_PickerText,
					AutomationId = "sts_IncidentAddEdit_InjurySustainedPicker",
					FontFamily = DataManager.Options.TextFamily,
					FontSize = DataManager.Options.PrimaryTextSize
				};
				rb_InjurySustained.Items.Add("-- Please Select --");
				rb_InjurySustained.Items.Add("Yes");
				rb_InjurySustained.Items.Add("No");

				sl_Description.Children.Add(rb_InjurySustained);

				rb_InjurySustained.SelectedIndex = 0;
				// Wired only here, after both extra entries exist, so the handler never runs
				// before they are assigned. Both checks test the same selected text, so at most
				// one entry is visible. For example, selecting index 11, "Fell from a height",
				// shows the height entry and hides the Other entry.
				cbo_KindOfAccident.SelectedIndexChanged += delegate
				{
					txt_KindOfAccidentOther.IsVisible = cbo_KindOfAccident.Items[cbo_KindOfAccident.SelectedIndex] == "Other (please specify)";
					txt_KindOfAccidentHeight.IsVisible = cbo_KindOfAccident.Items[cbo_KindOfAccident.SelectedIndex] == "Fell from a height";
				};
			}
		}
	}
}
