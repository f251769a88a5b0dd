/*
 * Fills the General tab of the incident add/edit page by clearing sl_General and rebuilding it
 * from top to bottom. It first adds a read-only header: who entered the incident and when, the
 * incident number, and the site details. It then adds input controls for telephone, date, time and
 * incident type. The header comes from i_Incident, s_Site and DataManager settings, and the type
 * list depends on b_LoungersIncident. The input controls are stored in class fields for use
 * elsewhere. The type picker's handler is subscribed before the selection is set to the
 * placeholder, so a change raised by that assignment reaches the handler.
 */
using System;
using Xamarin.Forms;
using Bravatec.Xamarin.Forms;

namespace Bravatec.Xamarin.Shell
{
  public partial class IncidentAddEdit : CorePage
  {
    #region General Tab

    /// <summary>
    /// Builds every child of sl_General, so each call replaces the tab's whole content rather than
    /// updating it.
    /// </summary>
    private void BuildGeneralTab()
    {
      // Clearing first means a repeated call does not stack a second copy of the controls under
      // the first.
      sl_General.Children.Clear();

      // WHO
      var s_Txt = "Entered";
      // With no incident (a new record), the current user's name is used. With an existing
      // incident whose EnteredBy is blank, no " by " part is added. For example, a new record
      // gives "Entered by <first> <surname> on <today>".
      if (i_Incident != null && !String.IsNullOrWhiteSpace(i_Incident.EnteredBy))
        s_Txt = s_Txt + " by " + i_Incident.EnteredBy;
      else if (i_Incident == null)
        s_Txt = s_Txt + " by " + DataManager.MultiUser.Firstname + " " + DataManager.MultiUser.Surname;
      // The position is appended only for an existing incident. A new record never shows one, even
      // though the current user's name is used.
      if (i_Incident != null && !String.IsNullOrWhiteSpace(i_Incident.EnteredByPosition))
        s_Txt = s_Txt + " (" + i_Incident.EnteredByPosition + ")";
      // Dates use dd-MM-yyyy. An existing incident without a CreateDate gets no " on " part, while
      // a new record uses today's date.
      if (i_Incident != null && i_Incident.CreateDate.HasValue)
        s_Txt = s_Txt + " on " + i_Incident.CreateDate.Value.ToString("dd-MM-yyyy");
      else if (i_Incident == null)
        s_Txt = s_Txt + " on " + DateTime.Now.ToString("dd-MM-yyyy");
      sl_General.Children.Add(new FontLabel
      {
        FontFamily = DataManager.Options.TextFamily,
        Text = s_Txt,
        FontSize = DataManager.Options.PrimaryTextSize,
        TextColor = DataManager.Options.DarkerGrey
      });

      // WHERE
      lbl_IncidentNo = new FontLabel
      {
        FontFamily = DataManager.Options.TextFamily,
        IsVisible=false,
        FontSize = DataManager.Options.PrimaryTextSize,
        TextColor = DataManager.Options.DarkText
      };
      // The label is always added but starts hidden. It becomes visible only when an incident
      // exists, so new records show no number.
      sl_General.Children.Add(lbl_IncidentNo);
      // The incident number is built from two spans, so the caption is grey and the number uses
      // the label's DarkText colour.
      if (i_Incident != null)
      {
        lbl_IncidentNo.FormattedText = new FormattedString()
        {
          Spans = {
            new Span { Text = "Incident No: ", ForegroundColor = DataManager.Options.DarkerGrey },
            new Span { Text = i_Incident.IncidentId.ToString() }
          }
        };
        lbl_IncidentNo.IsVisible = true;
      }
      // - site
      if (s_Site != null)
      {
        // When s_Site is null, all three site lines are skipped. Otherwise each line appears only
        // if its own value is not blank, so any mix of the three can show.
        if (!String.IsNullOrWhiteSpace(s_Site.SiteNo))
        {
          sl_General.Children.Add(new Label
          {
            FormattedText = new FormattedString()
            {
              Spans = {
                new Span { Text = "Site No: ", ForegroundColor = DataManager.Options.DarkerGrey },
                new Span { Text = s_Site.SiteNo }
              }
            },
            FontSize = DataManager.Options.PrimaryTextSize,
            FontFamily = DataManager.Options.TextFamily,
            TextColor = DataManager.Options.DarkText
          });
        }
        // This follows the same span pattern as Site No, with the site name shown under the
        // "Premises" caption.
        if (!String.IsNullOrWhiteSpace(s_Site.SiteName))
        {
          sl_General.Children.Add(new Label
          {
            FormattedText = new FormattedString()
            {
              Spans = {
                new Span { Text = "Premises: ", ForegroundColor = DataManager.Options.DarkerGrey },
                new Span { Text = s_Site.SiteName }
              }
            },
            FontSize = DataManager.Options.PrimaryTextSize,
            FontFamily = DataManager.Options.TextFamily,
            TextColor = DataManager.Options.DarkText
          });
        }
        // The caption ends in a line break so the address starts on its own line. Each ", "
        // becomes a line break, so "1 High St, Town" shows as two lines.
        if (!String.IsNullOrWhiteSpace(s_Site.Address))
        {
          sl_General.Children.Add(new Label
          {
            FormattedText = new FormattedString()
            {
              Spans = {
                new Span { Text = "Address: \r\n", ForegroundColor = DataManager.Options.DarkerGrey },
                new Span { Text = s_Site.Address.Replace(", ", "\r\n") }
              }
            },
            FontSize = DataManager.Options.PrimaryTextSize,
            FontFamily = DataManager.Options.TextFamily,
            TextColor = DataManager.Options.DarkText
          });
        }
      }

      // TELEPHONE NUMBER
      AddDivider(sl_General);
      // A divider separates the read-only header above from the editable fields below.
      sl_General.Children.Add(new FontLabel
      {
        FontFamily = DataManager.Options.TextFamily,
        Text = "Telephone:",
        FontSize = DataManager.Options.PrimaryTextSize,
        TextColor = DataManager.Options.DarkText
      });
      // iOS tablets get the telephone keypad, and every other device gets the numeric keyboard.
      txt_Telephone = new Entry
      {
        FontSize = DataManager.Options.PrimaryTextSize,
        HeightRequest = 45,
        BackgroundColor = c_PickerBackground,
        TextColor = c_PickerText,
        Keyboard = (Device.RuntimePlatform == "iOS" && Device.Idiom == TargetIdiom.Tablet) ? Keyboard.Telephone : Keyboard.Numeric,
        AutomationId = "sts_IncidentAddEdit_GenTelephoneEntry"
      };
      sl_General.Children.Add(txt_Telephone);

      // TRANSITIONAL (DATE/TIME/INCIDENT TYPE)
      // - date
      AddSpacer(sl_General);
      sl_General.Children.Add(new FontLabel
      {
        FontFamily = DataManager.Options.TextFamily,
        Text = "Incident Date:",
        FontSize = DataManager.Options.PrimaryTextSize,
        TextColor = DataManager.Options.DarkText
      });
      // The date defaults to today. MaximumDate is fixed at today's date when the tab is built, so
      // future dates cannot be picked.
      dtp_IncidentDate = new DatePickerExtended
      {
        HeightRequest = 45,
        Format = "dd/MM/yyyy",
        Date = DateTime.Now.Date,
        MaximumDate = DateTime.Now.Date,
        TextColor = c_PickerText,
        BackgroundColor = c_PickerBackground,
        AutomationId = "sts_IncidentAddEdit_IncidentDatePicker",
        FontFamily = DataManager.Options.TextFamily,
        FontSize = DataManager.Options.PrimaryTextSize
      };
      sl_General.Children.Add(dtp_IncidentDate);
      // - time
      AddSpacer(sl_General);
      sl_General.Children.Add(new FontLabel
      {
        FontFamily = DataManager.Options.TextFamily,
        Text = "Incident Time:",
        FontSize = DataManager.Options.PrimaryTextSize,
        TextColor = DataManager.Options.DarkText
      });
      // The time defaults to the current time of day at build time.
      cbo_IncidentTime = new TimePickerExtended()
      {
        HeightRequest = 45,
        Time = DateTime.Now.TimeOfDay,
        FontFamily = DataManager.Options.TextFamily,
        FontSize = DataManager.Options.PrimaryTextSize,
        BackgroundColor = c_PickerBackground,
        TextColor = c_PickerText,
        PlaceholderTextColor = c_PickerText,
        AutomationId = "sts_IncidentAddEdit_IncidentTimePicker"
      };
      sl_General.Children.Add(cbo_IncidentTime);
      // - inc type
      AddSpacer(sl_General);
      sl_General.Children.Add(new FontLabel
      {
        FontFamily = DataManager.Options.TextFamily,
        Text = "Type of Incident:",
        FontSize = DataManager.Options.PrimaryTextSize,
        TextColor = DataManager.Options.DarkText
      });
      // The incident type picker shares the same height and colours as the other input controls.
      cbo_TypeOfIncident = new PickerExtended
      {
        HeightRequest = 45,
        BackgroundColor = c_PickerBackground,
        TextColor = c_PickerText,
        PlaceholderTextColor = c_PickerText,
        AutomationId = "sts_IncidentAddEdit_TypeOfIncidentPicker",
        FontFamily = DataManager.Options.TextFamily,
        FontSize = DataManager.Options.PrimaryTextSize
      };
      // Index 0 is a placeholder, so real types start at index 1. Each list adds eight types, but
      // only the non-loungers list has "Other (please specify)", at index 8.
      cbo_TypeOfIncident.Items.Add("-- Please Select --");
      if (b_LoungersIncident)
      {
        cbo_TypeOfIncident.Items.Add("Supplier Issue");
        cbo_TypeOfIncident.Items.Add("Accident/Incident");
        cbo_TypeOfIncident.Items.Add("Closure of Premises");
        cbo_TypeOfIncident.Items.Add("Enforcement Officer Visit");
        cbo_TypeOfIncident.Items.Add("Fire or Dangerous Occurrence");
        cbo_TypeOfIncident.Items.Add("Food Poisoning/Allergy");
        cbo_TypeOfIncident.Items.Add("Foreign Body Complaint");
        cbo_TypeOfIncident.Items.Add("Security/Violence");
      }
      else
      {
        // The general incident list is used when b_LoungersIncident is false.
        cbo_TypeOfIncident.Items.Add("Health & Safety Accident/Incident");
        cbo_TypeOfIncident.Items.Add("Crime/Violence");
        cbo_TypeOfIncident.Items.Add("Property Damage");
        cbo_TypeOfIncident.Items.Add("Food Related");
        cbo_TypeOfIncident.Items.Add("Fire");
        cbo_TypeOfIncident.Items.Add("Medical Condition");
        cbo_TypeOfIncident.Items.Add("Enforcement Visit");
        cbo_TypeOfIncident.Items.Add("Other (please specify)");
      }
      sl_General.Children.Add(cbo_TypeOfIncident);
      // The free-text "Other" entry starts hidden and is stored in a field, so it can be shown or
      // read outside this method.
      txt_TypeOfIncidentOther = new Entry
      {
        HeightRequest = 45,
        IsVisible = false,
        Placeholder = "Other",
        FontSize = DataManager.Options.PrimaryTextSize,
        BackgroundColor = c_PickerBackground,
        TextColor = c_PickerText,
        Keyboard = Keyboard.Create(KeyboardFlags.None),
        AutomationId = "sts_IncidentAddEdit_TypeOfIncidentOtherEntry",
      };
      // The entry is added straight after the picker so it sits beneath it. The handler
      // subscription and the reset to index 0 come after this line, once every control exists.
      sl_General.Children.Add(txt_TypeOfIncidentOther);

      // EVENTS
      cbo_TypeOfIncident.SelectedIndexChanged += cbo_TypeOfIncident_SelectionChanged;

      // SELECTED
      cbo_TypeOfIncident.SelectedIndex = 0;
    }

    #endregion
  }
}
