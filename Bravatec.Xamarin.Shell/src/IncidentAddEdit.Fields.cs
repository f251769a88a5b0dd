/*
 * Holds the incident form's controls and the logic that moves values between them and an Incidents
 * object. The constructor builds a TabView and a save button, calls BuildTabs to create the
 * controls, and for an existing incident fills them with IncidentToForm and fetches its documents.
 * Saving copies the edited incident, writes the form over it with IncidentFromForm and posts it
 * for the site. Both directions decide which location, description and type fields apply by asking
 * Shown whether a control is visible, and the Answer, YesNo, Text and Number helpers turn picker
 * indexes and entry text into stored values and back.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Bravatec.Xamarin.Forms;
using Bravatec.Xamarin.Forms.EventArguments;
using Bravatec.Xamarin.Shell.Controllers;
using Bravatec.Xamarin.Shell.Controls;
using Xamarin.Forms;

namespace Bravatec.Xamarin.Shell
{
    /// <summary>
    /// The incident form's fields, its constructor, the tabs it shows and the handlers the tab
    /// builders attach; the other pieces build, load and reset the tabs.
    /// </summary>
    public partial class IncidentAddEdit : CorePage
    {
        /// <summary>
        /// BuildTabs is given one of these to start on, while the TabView itself selects by title
        /// string, as the save handler's SelectTab("General") does.
        /// </summary>
        public enum Tabs
        {
            General,
            Details,
            Description,
            ComplaintDetails,
            VisitDetails,
            Pub,
            Guest,
            InjuredParty,
            Injuries,
            OffendingParty,
            Witnesses,
            FollowUp,
            Documents,
            Other
        }

        DataManager DataManager;
        /// <summary>
        /// The site the incident belongs to; its SiteId goes into the save call's query.
        /// </summary>
        Site_View s_Site;
        /// <summary>
        /// The incident being edited, or null on a new-incident form; it decides the title, whether
        /// a save closes or clears the form, and whether documents may be uploaded.
        /// </summary>
        Incidents i_Incident;
        bool b_LoungersIncident;
        /// <summary>
        /// Picker colours read once from the options when the page is built.
        /// </summary>
        Color c_PickerText;
        Color c_PickerBackground;
        TabView t_Tabs;
        Button btn_Save;
        List<IncidentExtras> l_IncidentExtraFields = new List<IncidentExtras>();
        List<IncidentExtras> l_OriginalReturnedExtraFields = new List<IncidentExtras>();
        List<IncidentExtras> l_AmendedAndNewFields = new List<IncidentExtras>();
        List<Documents> l_Docs = new List<Documents>();

        /// <summary>
        /// Sections of the tabs; their visibility is what Shown reads when deciding which location,
        /// description and type fields the chosen type uses.
        /// </summary>
        StackLayout sl_Closure, sl_ComplaintDetails, sl_Crime, sl_DescType, sl_Description, sl_Details,
            sl_DocImages, sl_Documents, sl_Fire, sl_FireCause, sl_FollowUp, sl_FoodComplaint, sl_ForeignBody,
            sl_General, sl_Guest, sl_InjuredParty, sl_Injuries, sl_OffendingParty, sl_Other, sl_Pub,
            sl_SupplierIssue, sl_VisitDetails, sl_Witnesses;
        /// <summary>
        /// The helpers read index 0 of each of these pickers as the placeholder (no answer), and
        /// for the rb_ Yes/No pickers index 1 as Yes and index 2 as No, so each picker's items must
        /// follow that layout.
        /// </summary>
        PickerExtended acb_BodyPartInjured, cbo_ClosurePremises, cbo_ClosureReason, cbo_ComplaintType,
            cbo_FireCause, cbo_ForeignBodyType, cbo_HygieneRating, cbo_IPRelationship,
            cbo_IncidentOccurrence, cbo_IncidentSecurityType, cbo_IncidentType, cbo_InjuryOccurred,
            cbo_KindOfAccident, cbo_Location, cbo_NatureIssues, cbo_OPRelationship, cbo_Supplier,
            cbo_SupplierOptions, cbo_TreatmentGiven, cbo_TypeOfIncident, cbo_Visit, rb_AnythingInCommon,
            rb_EHO, rb_EHOLoungers, rb_FireBrigade, rb_FoodprepCeased, rb_GPSample, rb_Goodwill,
            rb_GuestContacted, rb_GuestTitle, rb_GuestVisitGP, rb_Hospitalised, rb_HygieneScore,
            rb_IPHospital24, rb_IPOffWork, rb_IPResuscitation, rb_IPSex, rb_IPUnconscious, rb_Illness,
            rb_IncidentCaptured, rb_InjurySustained, rb_Issues, rb_MedicalTreatment, rb_NSF, rb_OPOffWork,
            rb_OPSex, rb_Photographs, rb_Police, rb_PubClosed, rb_ReachGuest, rb_Related, rb_Results,
            rb_RiskAssessment, rb_SampleAnalysis, rb_Samples, rb_SkyGuard, rb_WitnessStatement, rb_Witnesses;
        /// <summary>
        /// A date picker always holds a date, so IncidentFromForm writes the product dates on every
        /// save whatever type is chosen.
        /// </summary>
        DatePickerExtended dtp_BatchCodeUseBy, dtp_FoodDrinkDelivery, dtp_GuestVisit, dtp_IncidentDate;
        TimePickerExtended cbo_IncidentTime, tmp_GuestOnsiteTime, tmp_GuestVisit;
        Entry txt_BatchCodeUseBy, txt_BodyPartInjuredOther, txt_ClosurePremisesOther, txt_CrimeRef,
            txt_EatenWhen, txt_ExpectedClosure, txt_FireExpectedClosure, txt_FoodDrinkCode,
            txt_FoodDrinkName, txt_FoodDrinkQuantity, txt_ForeignBodyOther, txt_GuestDuration,
            txt_GuestEmail, txt_GuestIllAdult, txt_GuestIllChild, txt_GuestName, txt_GuestPartyAdult,
            txt_GuestPartyChild, txt_GuestTelephone, txt_IPAge, txt_IPJobTitle, txt_IPName,
            txt_IPRelationshipOther, txt_IncidentFireCauseOther, txt_IncidentOccurrenceOther,
            txt_IncidentTypeOther, txt_InjuryOccurredOther, txt_InvoiceNo, txt_KindOfAccidentHeight,
            txt_KindOfAccidentOther, txt_LocationOther, txt_MealsSoldFollowing, txt_MealsSoldPrevious,
            txt_NatureIssuesOther, txt_OPAge, txt_OPJobTitle, txt_OPName, txt_OPRelationshipOther,
            txt_SimilarMeals, txt_Telephone, txt_TreatmentDetails, txt_TypeOfIncidentOther, txt_VisitOther,
            txt_VisitorEmail, txt_VisitorName, txt_VisitorTelephone;
        EditorAutoHeight txt_AccidentDescription, txt_AnythingInCommon, txt_ClosureDescription,
            txt_ComplaintOthersAffected, txt_ComplaintsDescription, txt_EHO, txt_EHOLoungers,
            txt_FireDescription, txt_FollowUpDescription, txt_FoodMadeInHouse, txt_FoodPoisoningDescription,
            txt_ForeignBodyComplaint, txt_GPOutcomes, txt_GuestAddress, txt_GuestSymptoms, txt_Hospitalised,
            txt_IPAddress, txt_Illness, txt_IncidentDetail, txt_IncidentFoodDrinkDescription,
            txt_MedicalTreatment, txt_OPAddress, txt_OtherInformation, txt_PremisesOpen, txt_PreventAgain,
            txt_Results, txt_Samples, txt_SecurityDescription, txt_SupplierDistributor, txt_VisitorDesc,
            txt_VisitorIssues, txt_WitnessDetails;
        FontLabel lbl_Age, lbl_BatchCode, lbl_ComplaintDesc, lbl_ComplaintFoodDrinkDesc,
            lbl_ComplaintOthersAffected, lbl_DeliveryDate, lbl_EHOLoungers, lbl_FoodMadeInHouse,
            lbl_FoodPrepCeased, lbl_HygieneRating, lbl_HygieneScore, lbl_IncidentDescription, lbl_IncidentNo,
            lbl_InjParty, lbl_InjurySustained, lbl_NSF, lbl_Quantity, lbl_Results, lbl_Samples,
            lbl_SamplesAnalysis, lbl_Sex, lbl_SkyGuard, lbl_SupplierDistributor, lbl_SupplierOptions,
            lbl_TypeOfComplaint, lbl_WhenEaten, lbl_WherePremises, tb_IPJobTitleLabel, tb_IPOffWorkLabel,
            tb_OPJobTitleLabel, tb_OPOffWorkLabel;
        /// <summary>
        /// The upload button and the overlay shown while an upload runs; the upload handler shows
        /// and hides f_Uploading and ai_Uploading together.
        /// </summary>
        BackgroundButton btn_Upload;
        ListView lv_DocList;
        ActivityIndicator ai_Uploading;
        Frame f_Uploading;

        /// <summary>
        /// The form for a new incident at the site, or for the given incident.
        /// </summary>
        public IncidentAddEdit(DataManager dataManager, Site_View site, Incidents incident = null)
        {
            DataManager = dataManager;
            s_Site = site;
            i_Incident = incident;
            b_LoungersIncident = dataManager.Options.BrandingName == "Loungers";
            c_PickerText = dataManager.Options.DarkText;
            c_PickerBackground = dataManager.Options.InputBackgroundColor;
            Title = incident == null ? "New Incident" : "Incident " + incident.IncidentId;
            BackgroundColor = dataManager.Options.PageBackground;

            // FillAndExpand lets the tabs take the height left above the save button.
            t_Tabs = new TabView { VerticalOptions = LayoutOptions.FillAndExpand };
            btn_Save = new Button
            {
                Text = "Save",
                FontFamily = dataManager.Options.TextFamily,
                FontSize = dataManager.Options.PrimaryTextSize,
                FontAttributes = FontAttributes.Bold,
                BackgroundColor = dataManager.Options.ButtonBackground,
                TextColor = dataManager.Options.ButtonText,
                AutomationId = "sts_IncidentAddEdit_SaveBtn"
            };
            btn_Save.Clicked += btn_Save_Clicked;
            Content = new StackLayout { Spacing = 0, Children = { t_Tabs, btn_Save } };
            // BuildTabs creates the controls the field methods read and write, so it runs before
            // IncidentToForm fills them.
            BuildTabs(Tabs.General);

            if (incident != null)
            {
                IncidentToForm(incident);
                // Documents are fetched only for an incident that already exists, since they are
                // attached by its IncidentId.
                GetDocs();
            }
        }

        /// <summary>
        /// Saves the fields the chosen type shows to the site's incidents, once a type is chosen. A
        /// new incident's form is then cleared for the next entry; an edited one closes.
        /// </summary>
        async void btn_Save_Clicked(object sender, EventArgs e)
        {
            // The placeholder (0) and no selection (-1) both stop the save here, before the button
            // is disabled or anything is posted.
            if (cbo_TypeOfIncident.SelectedIndex <= 0)
            {
                t_Tabs.SelectTab("General");
                await DisplayAlert("Required Field", "Please select 'Type of Incident'", "OK");
                return;
            }

            // Disabled while the call runs so a second tap cannot post the incident again; this
            // handler turns it back on only when the save fails.
            btn_Save.IsEnabled = false;
            // A fresh object is posted and the loaded incident is left untouched, so a failed save
            // keeps i_Incident as it was loaded.
            var incident = new Incidents();
            if (i_Incident != null)
            {
                // Each public field of the loaded incident is copied across by reflection, so
                // anything IncidentFromForm leaves alone keeps its loaded value in the post.
                foreach (var field in typeof(Incidents).GetFields())
                {
                    field.SetValue(incident, field.GetValue(i_Incident));
                }
            }
            IncidentFromForm(incident);
            // New and edited incidents go through the same POST; the reply is an incident id, and
            // anything other than success with an id above 0 counts as a failure.
            var (success, incidentId) = await DataManager.api.CallApiAsync<int>($"/v1/misc/Incidents?SiteId={s_Site.SiteId}", RequestMethod.POST, incident);
            if (!success || incidentId <= 0)
            {
                btn_Save.IsEnabled = true;
                DataManager.APIFaultMessage("Misc/Incidents");
                return;
            }

            // An edit closes the page after the alert; a new incident stays on the form, which is
            // cleared before the alert so the next entry starts blank.
            if (i_Incident != null)
            {
                await DisplayAlert("Success", "Incident saved successfully", "OK");
                await Navigation.PopAsync();
                return;
            }
            ResetAddEditIncidentForm();
            await DisplayAlert("Success", "Incident saved successfully", "OK");
        }

        /// <summary>
        /// Writes the form into the incident: the general, parties, injuries, witnesses, other,
        /// visit details, complaint, guest, pub and follow-up tabs, and the description and details
        /// the chosen type shows.
        /// </summary>
        void IncidentFromForm(Incidents i)
        {
            // Blank entries become null through Text, and pickers on their placeholder become null
            // through Answer and YesNo, so clearing a field on an edit clears the stored value as
            // well.
            i.Telephone = Text(txt_Telephone);
            i.IncidentDate = dtp_IncidentDate.Date;
            // The time is stored as hours and minutes text: a TimeSpan of 9 h 5 min becomes
            // "09:05", which IncidentToForm parses back with TimeSpan.TryParse.
            i.IncidentTime = cbo_IncidentTime.Time.ToString(@"hh\:mm");
            i.TypeOfIncident = Answer(cbo_TypeOfIncident, txt_TypeOfIncidentOther);
            // Location comes from the general location picker when the description-type section is
            // shown, otherwise from the closure premises picker; with neither shown the location
            // keeps its copied value, which is null for a new incident.
            if (Shown(sl_DescType))
            {
                i.IncidentLocation = Answer(cbo_Location, txt_LocationOther);
            }
            else if (Shown(cbo_ClosurePremises))
            {
                i.IncidentLocation = Answer(cbo_ClosurePremises, txt_ClosurePremisesOther);
            }
            // Of the six description editors the first one shown wins, in the order
            // DescriptionEditors lists them; when none is shown the accident editor is read, so
            // the description always comes from one of them.
            i.IncidentDescription = Text(DescriptionEditors().FirstOrDefault(Shown) ?? txt_AccidentDescription);
            if (Shown(sl_Crime))
            {
                // IncidentType is set here by the crime section and then again by the fire section
                // when that is shown too, so the fire answer wins when both sections are visible.
                i.IncidentType = Answer(cbo_IncidentSecurityType, null);
                // YesNo gives 1, 0 or null, cast to byte? for the fields that take bytes.
                i.Police = (byte?)YesNo(rb_Police);
                i.CrimeReference = Text(txt_CrimeRef);
            }
            if (Shown(sl_Fire))
            {
                i.IncidentType = Answer(cbo_IncidentOccurrence, txt_IncidentOccurrenceOther);
            }
            if (Shown(cbo_FireCause))
            {
                i.FireCause = Answer(cbo_FireCause, txt_IncidentFireCauseOther);
                i.FireBrigade = (byte?)YesNo(rb_FireBrigade);
                i.PubClosure = (byte?)YesNo(rb_PubClosed);
                i.ClosureDuration = Text(txt_FireExpectedClosure);
            }

            i.InjuredPartyName = Text(txt_IPName);
            i.InjuredPartyAddress = Text(txt_IPAddress);
            i.InjuredPartyGender = Answer(rb_IPSex, null);
            // An age that does not parse as an int, a blank one included, is stored as null.
            i.InjuredPartyAge = int.TryParse(txt_IPAge.Text, out var ipAge) ? ipAge : (int?)null;
            i.InjuredPartyRelationship = Answer(cbo_IPRelationship, txt_IPRelationshipOther);
            i.OffendingPartyName = Text(txt_OPName);
            i.OffendingPartyAddress = Text(txt_OPAddress);
            i.OffendingPartyGender = Answer(rb_OPSex, null);
            i.OffendingPartyAge = int.TryParse(txt_OPAge.Text, out var opAge) ? opAge : (int?)null;
            i.OffendingPartyRelationship = Answer(cbo_OPRelationship, txt_OPRelationshipOther);

            i.Injury = Answer(cbo_InjuryOccurred, txt_InjuryOccurredOther);
            i.BodyPartInjured = Answer(acb_BodyPartInjured, txt_BodyPartInjuredOther);
            i.TreatmentGiven = Answer(cbo_TreatmentGiven, null);
            i.TreatmentDetails = Text(txt_TreatmentDetails);
            i.Unconscious = YesNo(rb_IPUnconscious);
            i.Rescuscitation = YesNo(rb_IPResuscitation);
            i.HospitalOver24H = YesNo(rb_IPHospital24);
            // Witnesses can be answered on either of two pickers; the first one not on its
            // placeholder supplies the value, rb_Witnesses first.
            i.Witnesses = YesNo(rb_Witnesses) ?? YesNo(rb_WitnessStatement);
            i.WitnessDetails = Text(txt_WitnessDetails);
            i.OtherComments = Text(txt_OtherInformation);

            i.EOName = Text(txt_VisitorName);
            i.EOTelephone = Text(txt_VisitorTelephone);
            i.EOEmail = Text(txt_VisitorEmail);
            i.EOIssuesRaised = Text(txt_VisitorIssues);
            i.EOReportIssued = (byte?)YesNo(rb_Issues);
            i.EORatingGiven = (byte?)YesNo(rb_HygieneScore);
            i.EORatingScore = Answer(cbo_HygieneRating, null);
            i.ProductName = Text(txt_FoodDrinkName);
            i.ProductCode = Text(txt_FoodDrinkCode);
            // No Other entry is passed here, so an item starting with Other is stored as the item
            // text itself.
            i.ProductDistributor = Answer(cbo_SupplierOptions, null);
            i.ProductBatchCode = Text(txt_BatchCodeUseBy);
            i.ProductUseByDate = dtp_BatchCodeUseBy.Date;
            i.ProductDeliveryDate = dtp_FoodDrinkDelivery.Date;
            i.ProductQuantityAffected = Text(txt_FoodDrinkQuantity);
            i.ProductReachGuest = (byte?)YesNo(rb_ReachGuest);
            i.GoodwillGesture = (byte?)YesNo(rb_Goodwill);
            i.InjuredPartyTitle = Answer(rb_GuestTitle, null);
            i.InjuredPartyTelephone = Text(txt_GuestTelephone);
            i.InjuredPartyEmail = Text(txt_GuestEmail);
            i.GuestContacted = (byte?)YesNo(rb_GuestContacted);
            // Counts go through Number, so any text that is not a whole int, blank included,
            // becomes null.
            i.IllAdults = Number(txt_GuestIllAdult);
            i.IllChildren = Number(txt_GuestIllChild);
            i.PartyAdults = Number(txt_GuestPartyAdult);
            i.PartyChildren = Number(txt_GuestPartyChild);
            i.Symptoms = Text(txt_GuestSymptoms);
            i.GP = (byte?)YesNo(rb_GuestVisitGP);
            i.GPSample = (byte?)YesNo(rb_GPSample);
            i.PubTeamIllness = (byte?)YesNo(rb_Illness);
            i.PubTeamIllnessDesc = Text(txt_Illness);
            i.MealsSold = Number(txt_SimilarMeals);
            i.EHInvolvement = (byte?)YesNo(rb_EHO);
            i.EHInvolvementDesc = Text(txt_EHO);
            i.CCTVRetained = YesNo(rb_IncidentCaptured);
            i.PhotoProof = (byte?)YesNo(rb_Photographs);
            i.AlarmActivated = (byte?)YesNo(rb_SkyGuard);
            i.FuturePrevention = Text(txt_FollowUpDescription);
            i.RiskAssessment = (byte?)YesNo(rb_RiskAssessment);
        }

        /// <summary>
        /// Shows a saved incident in the form: its type first, which shows the type's fields.
        /// </summary>
        void IncidentToForm(Incidents i)
        {
            txt_Telephone.Text = i.Telephone;
            // A missing date leaves the picker on whatever date it already shows.
            if (i.IncidentDate.HasValue)
            {
                dtp_IncidentDate.Date = i.IncidentDate.Value.Date;
            }
            // A stored time that does not parse leaves the time picker unchanged; "09:05" parses
            // to 9 h 5 min.
            if (TimeSpan.TryParse(i.IncidentTime, out var time))
            {
                cbo_IncidentTime.Time = time;
            }
            Answer(cbo_TypeOfIncident, txt_TypeOfIncidentOther, i.TypeOfIncident);
            // Since the type picker was set first, these Shown checks see the loaded type's
            // sections, so location and description go to the same controls IncidentFromForm will
            // read them from.
            if (Shown(sl_DescType))
            {
                Answer(cbo_Location, txt_LocationOther, i.IncidentLocation);
            }
            else if (Shown(cbo_ClosurePremises))
            {
                Answer(cbo_ClosurePremises, txt_ClosurePremisesOther, i.IncidentLocation);
            }
            (DescriptionEditors().FirstOrDefault(Shown) ?? txt_AccidentDescription).Text = i.IncidentDescription;
            if (Shown(sl_Crime))
            {
                // IncidentType is loaded into the crime picker or the fire occurrence picker,
                // matching whichever section saving reads it from.
                Answer(cbo_IncidentSecurityType, null, i.IncidentType);
                YesNo(rb_Police, i.Police);
                txt_CrimeRef.Text = i.CrimeReference;
            }
            if (Shown(sl_Fire))
            {
                Answer(cbo_IncidentOccurrence, txt_IncidentOccurrenceOther, i.IncidentType);
                Answer(cbo_FireCause, txt_IncidentFireCauseOther, i.FireCause);
                YesNo(rb_FireBrigade, i.FireBrigade);
                YesNo(rb_PubClosed, i.PubClosure);
                txt_FireExpectedClosure.Text = i.ClosureDuration;
            }

            txt_IPName.Text = i.InjuredPartyName;
            txt_IPAddress.Text = i.InjuredPartyAddress;
            Answer(rb_IPSex, null, i.InjuredPartyGender);
            // Nullable numbers become empty text when null.
            txt_IPAge.Text = i.InjuredPartyAge?.ToString();
            Answer(cbo_IPRelationship, txt_IPRelationshipOther, i.InjuredPartyRelationship);
            txt_OPName.Text = i.OffendingPartyName;
            txt_OPAddress.Text = i.OffendingPartyAddress;
            Answer(rb_OPSex, null, i.OffendingPartyGender);
            txt_OPAge.Text = i.OffendingPartyAge?.ToString();
            Answer(cbo_OPRelationship, txt_OPRelationshipOther, i.OffendingPartyRelationship);

            Answer(cbo_InjuryOccurred, txt_InjuryOccurredOther, i.Injury);
            Answer(acb_BodyPartInjured, txt_BodyPartInjuredOther, i.BodyPartInjured);
            Answer(cbo_TreatmentGiven, null, i.TreatmentGiven);
            txt_TreatmentDetails.Text = i.TreatmentDetails;
            YesNo(rb_IPUnconscious, i.Unconscious);
            YesNo(rb_IPResuscitation, i.Rescuscitation);
            YesNo(rb_IPHospital24, i.HospitalOver24H);
            YesNo(rb_Witnesses, i.Witnesses);
            txt_WitnessDetails.Text = i.WitnessDetails;
            txt_OtherInformation.Text = i.OtherComments;

            txt_VisitorName.Text = i.EOName;
            txt_VisitorTelephone.Text = i.EOTelephone;
            txt_VisitorEmail.Text = i.EOEmail;
            txt_VisitorIssues.Text = i.EOIssuesRaised;
            YesNo(rb_Issues, i.EOReportIssued);
            YesNo(rb_HygieneScore, i.EORatingGiven);
            Answer(cbo_HygieneRating, null, i.EORatingScore);
            txt_FoodDrinkName.Text = i.ProductName;
            txt_FoodDrinkCode.Text = i.ProductCode;
            Answer(cbo_SupplierOptions, null, i.ProductDistributor);
            txt_BatchCodeUseBy.Text = i.ProductBatchCode;
            if (i.ProductUseByDate.HasValue)
            {
                dtp_BatchCodeUseBy.Date = i.ProductUseByDate.Value.Date;
            }
            if (i.ProductDeliveryDate.HasValue)
            {
                dtp_FoodDrinkDelivery.Date = i.ProductDeliveryDate.Value.Date;
            }
            txt_FoodDrinkQuantity.Text = i.ProductQuantityAffected;
            YesNo(rb_ReachGuest, i.ProductReachGuest);
            YesNo(rb_Goodwill, i.GoodwillGesture);
            Answer(rb_GuestTitle, null, i.InjuredPartyTitle);
            txt_GuestTelephone.Text = i.InjuredPartyTelephone;
            txt_GuestEmail.Text = i.InjuredPartyEmail;
            YesNo(rb_GuestContacted, i.GuestContacted);
            txt_GuestIllAdult.Text = i.IllAdults?.ToString();
            txt_GuestIllChild.Text = i.IllChildren?.ToString();
            txt_GuestPartyAdult.Text = i.PartyAdults?.ToString();
            txt_GuestPartyChild.Text = i.PartyChildren?.ToString();
            txt_GuestSymptoms.Text = i.Symptoms;
            YesNo(rb_GuestVisitGP, i.GP);
            YesNo(rb_GPSample, i.GPSample);
            YesNo(rb_Illness, i.PubTeamIllness);
            txt_Illness.Text = i.PubTeamIllnessDesc;
            txt_SimilarMeals.Text = i.MealsSold?.ToString();
            YesNo(rb_EHO, i.EHInvolvement);
            txt_EHO.Text = i.EHInvolvementDesc;
            YesNo(rb_IncidentCaptured, i.CCTVRetained);
            YesNo(rb_Photographs, i.PhotoProof);
            YesNo(rb_SkyGuard, i.AlarmActivated);
            txt_FollowUpDescription.Text = i.FuturePrevention;
            // Both witness pickers are set from the one stored value, matching the fallback
            // between them on save.
            YesNo(rb_WitnessStatement, i.Witnesses);
            YesNo(rb_RiskAssessment, i.RiskAssessment);
        }

        /// <summary>
        /// Order matters: both form methods take the first shown editor of this list and fall back
        /// to txt_AccidentDescription when none is shown.
        /// </summary>
        Editor[] DescriptionEditors() => new Editor[] { txt_AccidentDescription, txt_FireDescription, txt_SecurityDescription, txt_ClosureDescription, txt_FoodPoisoningDescription, txt_ForeignBodyComplaint };

        /// <summary>
        /// Whether the form shows the field for the chosen type: it and the sections holding it on its tab are visible.
        /// </summary>
        static bool Shown(VisualElement view)
        {
            // The walk stops at the element whose parent is a ScrollView without checking it; that
            // element is the panel a tab wraps in its scroller, kept hidden until its tab is first
            // selected, so fields on tabs not yet opened still count as shown. With no ScrollView
            // above it the walk goes up to the root.
            for (; view != null && !(view.Parent is ScrollView); view = view.Parent as VisualElement)
            {
                if (!view.IsVisible)
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Whitespace-only text counts as blank and becomes null; any other text is kept as typed,
        /// untrimmed.
        /// </summary>
        static string Text(InputView field) => string.IsNullOrWhiteSpace(field.Text) ? null : field.Text;

        /// <summary>
        /// "12" gives 12, while "" or "12a" gives null.
        /// </summary>
        static int? Number(Entry field) => int.TryParse(field.Text, out var n) ? n : (int?)null;

        /// <summary>
        /// The picker's answer: its item, the entry's text where that is "Other (please specify)",
        /// null while the placeholder is chosen.
        /// </summary>
        static string Answer(Picker picker, Entry other) => picker.SelectedIndex <= 0 ? null
            : other != null && ((string)picker.SelectedItem).StartsWith("Other", StringComparison.Ordinal) ? Text(other) : (string)picker.SelectedItem;

        /// <summary>
        /// Chooses a saved answer: its item, else "Other" with the answer in the entry; the placeholder when there is none.
        /// </summary>
        static void Answer(Picker picker, Entry other, string value)
        {
            // Example: with items Select, Slip and Other (please specify), the value Ladder is not
            // found, so index 2 is chosen and Ladder goes into the entry; with no entry or no
            // Other item, Math.Max turns the -1 into the placeholder.
            int at = string.IsNullOrEmpty(value) ? 0 : picker.Items.IndexOf(value);
            if (at < 0 && other != null)
            {
                at = picker.Items.ToList().FindIndex(s => s.StartsWith("Other", StringComparison.Ordinal));
                other.Text = value;
            }
            picker.SelectedIndex = Math.Max(at, 0);
        }

        /// <summary>
        /// A Yes/No picker's answer: 1 for Yes, 0 for No, null while the placeholder is chosen.
        /// </summary>
        static int? YesNo(Picker picker) => picker.SelectedIndex == 1 ? 1 : picker.SelectedIndex == 2 ? 0 : (int?)null;

        /// <summary>
        /// 1 selects Yes (index 1), 0 selects No (index 2), and null or any other number the
        /// placeholder, so reading the picker back returns 1, 0 or null unchanged.
        /// </summary>
        static void YesNo(Picker picker, int? value) => picker.SelectedIndex = value == 1 ? 1 : value == 0 ? 2 : 0;

        void cbo_TypeOfIncident_SelectionChanged(object sender, EventArgs e)
        {
            // index 0 is the placeholder, selected while the other tabs are not built yet
            if (cbo_TypeOfIncident.SelectedIndex <= 0)
            {
                return;
            }

            string s_Item = (string)cbo_TypeOfIncident.SelectedItem;
            // The order of the tests decides when an item contains several keywords: Closure
            // before Fire, Fire before Security or Crime, and those before Accident, so an item
            // containing both Fire and Closure is treated as Closure; an item with none of these
            // words is passed on whole.
            string s_Type = s_Item.Contains("Closure") ? "Closure"
                : s_Item.Contains("Fire") ? "Fire"
                : s_Item.Contains("Security") || s_Item.Contains("Crime") ? "Security"
                : s_Item.Contains("Accident") ? "Accident" : s_Item;
            // Both calls get the reduced type name, while the Other entry is toggled from the full
            // item.
            TurnOnDetailsFields(s_Type);
            TurnOnDescriptionFields(s_Type);
            ShowOther(cbo_TypeOfIncident, txt_TypeOfIncidentOther);
        }

        /// <summary>
        /// These pickers only toggle their Other entry; unlike the type picker they do not change
        /// which sections are shown.
        /// </summary>
        void cbo_IncidentType_SelectionChanged(object sender, EventArgs e) => ShowOther(cbo_IncidentType, txt_IncidentTypeOther);

        void cbo_IPRelationship_SelectionChanged(object sender, EventArgs e) => ShowOther(cbo_IPRelationship, txt_IPRelationshipOther);

        void cbo_OPRelationship_SelectionChanged(object sender, EventArgs e) => ShowOther(cbo_OPRelationship, txt_OPRelationshipOther);

        void cbo_InjuryOccurred_SelectionChanged(object sender, EventArgs e) => ShowOther(cbo_InjuryOccurred, txt_InjuryOccurredOther);

        /// <summary>
        /// Shows the free-text entry while the picker's "Other (please specify)" item is chosen.
        /// </summary>
        static void ShowOther(Picker picker, View other)
        {
            if (other != null)
            {
                // Matched by prefix, the same test Answer uses, so any item beginning with Other
                // shows the entry.
                other.IsVisible = picker.SelectedItem is string s && s.StartsWith("Other", StringComparison.Ordinal);
            }
        }

        /// <summary>
        /// Uploads a photo as a document of the incident, then redraws the documents.
        /// </summary>
        async void btn_Upload_Clicked(object sender, EventArgs e)
        {
            // Documents are attached by IncidentId, so the form has to hold a loaded incident; a
            // new-incident form takes no uploads.
            if (i_Incident == null)
            {
                await DisplayAlert("Upload", "Save the incident before adding documents", "OK");
                return;
            }

            var upload = await MediaController.GetFileUserActionAsync(DataManager, "Photos");
            // A null result means no file was chosen, so nothing is shown or uploaded.
            if (upload == null)
            {
                return;
            }

            // The frame and spinner are shown by one chained assignment and hidden the same way
            // once the upload call returns.
            f_Uploading.IsVisible = ai_Uploading.IsVisible = ai_Uploading.IsRunning = true;
            // The document record names the incident as ItemId with type Incident, and the current
            // user's id fills both MultiUserId and CreateId.
            await MediaController.UploadFileDocApi(DataManager, upload, "documents", new Documents
            {
                MultiUserId = DataManager.MultiUser.MultiUserId,
                FileName = upload.FileName,
                FileExtension = upload.FileExtention,
                ItemId = i_Incident.IncidentId,
                DocumentType = "Incident",
                CreateId = DataManager.MultiUser.MultiUserId
            });
            f_Uploading.IsVisible = ai_Uploading.IsVisible = ai_Uploading.IsRunning = false;
            // The documents are fetched again so the new upload appears in the list.
            GetDocs();
        }
    }
}
