/*
 * Copies the food poisoning answers from the form into an incident and its list of extra fields.
 * It also switches which detail and description controls show for an incident type. Most answers
 * are stored as extras, and each goes through the same steps: find the one extra for the incident
 * and reference in l_IncidentExtraFields, update it, and queue it in l_AmendedAndNewFields only
 * when its value differs from the matching entry in l_OriginalReturnedExtraFields. When no single
 * extra is found and the control holds an answer, a new extra is created and added to both lists.
 * The supplier, batch code and use-by date go straight onto the Incidents object instead.
 */
using System;
using System.Linq;
using Bravatec.Xamarin.Forms.EventArguments;
using Bravatec.Xamarin.Forms;

namespace Bravatec.Xamarin.Shell
{
    public partial class IncidentAddEdit : CorePage
    {
        /// <summary>
        /// Processes data from the food poisoning screen
        /// </summary>
        private void LoungersFoodPoisoningDetailsFromForm(Incidents i)
        {
            //OtherInPartyNotAffected    
            if (l_IncidentExtraFields.Count(c => c.IncidentId == i.IncidentId && c.Reference == "OthersInPartyNotAffected") == 1)
            {
                // This branch runs only when exactly one extra matches; with none, or with more
                // than one, control falls to the else branch below. Every later reference in this
                // method repeats the same steps.
                IncidentExtras ie = l_IncidentExtraFields.Single(s => s.IncidentId == i.IncidentId && s.Reference == "OthersInPartyNotAffected");
                // Blank or whitespace-only text is saved as null, so clearing the box clears the
                // stored value instead of keeping spaces.
                ie.Value = String.IsNullOrWhiteSpace(txt_ComplaintOthersAffected.Text) ? null : txt_ComplaintOthersAffected.Text;
                // The amend user and time are set on every call, even when the value has not
                // changed.
                ie.AmendId = this.DataManager.MultiUser.MultiUserId;
                ie.AmendDate = DateTime.Now;
                // Only extras with an Id above zero are compared. Single throws unless the
                // snapshot holds exactly one entry with that Id, so each such extra must have its
                // original in l_OriginalReturnedExtraFields. An extra created by an earlier call
                // gets no Id, so it skips this test. It is already in l_AmendedAndNewFields as the
                // same object, so its new value goes along with it.
                if (ie.Id > 0 && ie.Value != l_OriginalReturnedExtraFields.Single(s => s.Id == ie.Id).Value)
                {
                    // Removing any earlier queued entry for this reference before adding keeps at
                    // most one queued change per incident and reference, however often the method
                    // runs.
                    if (l_AmendedAndNewFields.Count(c => c.IncidentId == i.IncidentId && c.Reference == "OthersInPartyNotAffected") == 1)
                    {
                        l_AmendedAndNewFields.Remove(l_AmendedAndNewFields.Single(s => s.IncidentId == i.IncidentId && s.Reference == "OthersInPartyNotAffected"));
                    }
                    l_AmendedAndNewFields.Add(ie);
                }
            }
            else if (!String.IsNullOrWhiteSpace(txt_ComplaintOthersAffected.Text))
            {
                // A new extra is built only when the box holds text, so an empty answer never
                // creates one. The create and amend fields both carry the current user and time.
                IncidentExtras ie = new IncidentExtras()
                {
                    IncidentId = i.IncidentId,
                    Reference = "OthersInPartyNotAffected",
                    Value = txt_ComplaintOthersAffected.Text,
                    CreateId = this.DataManager.MultiUser.MultiUserId,
                    CreateDate = DateTime.Now,
                    AmendId = this.DataManager.MultiUser.MultiUserId,
                    AmendDate = DateTime.Now
                };
                // Adding it to l_IncidentExtraFields as well lets the next call find it through
                // the Count test above and update it, instead of creating another.
                l_IncidentExtraFields.Add(ie);
                l_AmendedAndNewFields.Add(ie);
            }
            //CommonFactorsBeforeEating
            if (l_IncidentExtraFields.Count(c => c.IncidentId == i.IncidentId && c.Reference == "CommonFactorsBeforeEating") == 1)
            {
                IncidentExtras ie = l_IncidentExtraFields.Single(s => s.IncidentId == i.IncidentId && s.Reference == "CommonFactorsBeforeEating");
                // Radio index 1 maps to "Yes" and index 2 to "No". Index 0, or any other index,
                // sets the value to null, which also clears a previously stored answer.
                if (rb_AnythingInCommon.SelectedIndex == 1) { ie.Value = "Yes"; }
                else if (rb_AnythingInCommon.SelectedIndex == 2) { ie.Value = "No"; }
                else { ie.Value = null; }
                ie.AmendId = this.DataManager.MultiUser.MultiUserId;
                ie.AmendDate = DateTime.Now;
                // Choosing the same answer that was loaded gives the same text as the original, so
                // nothing is queued. For example, an original of "Yes" with index 1 still selected
                // queues nothing.
                if (ie.Id > 0 && ie.Value != l_OriginalReturnedExtraFields.Single(s => s.Id == ie.Id).Value)
                {
                    if (l_AmendedAndNewFields.Count(c => c.IncidentId == i.IncidentId && c.Reference == "CommonFactorsBeforeEating") == 1)
                    {
                        l_AmendedAndNewFields.Remove(l_AmendedAndNewFields.Single(s => s.IncidentId == i.IncidentId && s.Reference == "CommonFactorsBeforeEating"));
                    }
                    l_AmendedAndNewFields.Add(ie);
                }
            }
            else if (rb_AnythingInCommon.SelectedIndex > 0)
            {
                // Any index above zero creates the extra; for example, index 2 gives a new extra
                // whose value is "No".
                IncidentExtras ie = new IncidentExtras()
                {
                    IncidentId = i.IncidentId,
                    Reference = "CommonFactorsBeforeEating",
                    CreateId = this.DataManager.MultiUser.MultiUserId,
                    CreateDate = DateTime.Now,
                    AmendId = this.DataManager.MultiUser.MultiUserId,
                    AmendDate = DateTime.Now
                };
                // The value is set after the initializer, using the same index mapping as for an
                // existing extra.
                if (rb_AnythingInCommon.SelectedIndex == 1) { ie.Value = "Yes"; }
                else if (rb_AnythingInCommon.SelectedIndex == 2) { ie.Value = "No"; }
                else { ie.Value = null; }
                l_IncidentExtraFields.Add(ie);
                l_AmendedAndNewFields.Add(ie);
            }
            //CommonFactorsBeforeEatingDetails
            if (l_IncidentExtraFields.Count(c => c.IncidentId == i.IncidentId && c.Reference == "CommonFactorsBeforeEatingDetails") == 1)
            {
                IncidentExtras ie = l_IncidentExtraFields.Single(s => s.IncidentId == i.IncidentId && s.Reference == "CommonFactorsBeforeEatingDetails");
                // The free-text details are handled like the other text answers, independently of
                // the Yes/No answer above, so details can be stored even when no radio option is
                // chosen.
                ie.Value = String.IsNullOrWhiteSpace(txt_AnythingInCommon.Text) ? null : txt_AnythingInCommon.Text;
                ie.AmendId = this.DataManager.MultiUser.MultiUserId;
                ie.AmendDate = DateTime.Now;
                if (ie.Id > 0 && ie.Value != l_OriginalReturnedExtraFields.Single(s => s.Id == ie.Id).Value)
                {
                    if (l_AmendedAndNewFields.Count(c => c.IncidentId == i.IncidentId && c.Reference == "CommonFactorsBeforeEatingDetails") == 1)
                    {
                        l_AmendedAndNewFields.Remove(l_AmendedAndNewFields.Single(s => s.IncidentId == i.IncidentId && s.Reference == "CommonFactorsBeforeEatingDetails"));
                    }
                    l_AmendedAndNewFields.Add(ie);
                }
            }
            else if (!String.IsNullOrWhiteSpace(txt_AnythingInCommon.Text))
            {
                IncidentExtras ie = new IncidentExtras()
                {
                    IncidentId = i.IncidentId,
                    Reference = "CommonFactorsBeforeEatingDetails",
                    Value = txt_AnythingInCommon.Text,
                    CreateId = this.DataManager.MultiUser.MultiUserId,
                    CreateDate = DateTime.Now,
                    AmendId = this.DataManager.MultiUser.MultiUserId,
                    AmendDate = DateTime.Now
                };
                l_IncidentExtraFields.Add(ie);
                l_AmendedAndNewFields.Add(ie);
            }
            //WhenWasItEaten
            if (l_IncidentExtraFields.Count(c => c.IncidentId == i.IncidentId && c.Reference == "WhenWasItEaten") == 1)
            {
                IncidentExtras ie = l_IncidentExtraFields.Single(s => s.IncidentId == i.IncidentId && s.Reference == "WhenWasItEaten");
                // As with the other text boxes, the eating time is kept as entered text and is not
                // parsed or checked.
                ie.Value = String.IsNullOrWhiteSpace(txt_EatenWhen.Text) ? null : txt_EatenWhen.Text;
                ie.AmendId = this.DataManager.MultiUser.MultiUserId;
                ie.AmendDate = DateTime.Now;
                if (ie.Id > 0 && ie.Value != l_OriginalReturnedExtraFields.Single(s => s.Id == ie.Id).Value)
                {
                    if (l_AmendedAndNewFields.Count(c => c.IncidentId == i.IncidentId && c.Reference == "WhenWasItEaten") == 1)
                    {
                        l_AmendedAndNewFields.Remove(l_AmendedAndNewFields.Single(s => s.IncidentId == i.IncidentId && s.Reference == "WhenWasItEaten"));
                    }
                    l_AmendedAndNewFields.Add(ie);
                }
            }
            else if (!String.IsNullOrWhiteSpace(txt_EatenWhen.Text))
            {
                IncidentExtras ie = new IncidentExtras()
                {
                    IncidentId = i.IncidentId,
                    Reference = "WhenWasItEaten",
                    Value = txt_EatenWhen.Text,
                    CreateId = this.DataManager.MultiUser.MultiUserId,
                    CreateDate = DateTime.Now,
                    AmendId = this.DataManager.MultiUser.MultiUserId,
                    AmendDate = DateTime.Now
                };
                l_IncidentExtraFields.Add(ie);
                l_AmendedAndNewFields.Add(ie);
            }
            //SuppliersDistributor      
            i.ProductDistributor = String.IsNullOrWhiteSpace(txt_SupplierDistributor.Text) ? null : txt_SupplierDistributor.Text;
            //WhoMadeItAndWhen
            if (l_IncidentExtraFields.Count(c => c.IncidentId == i.IncidentId && c.Reference == "WhoMadeItAndWhen") == 1)
            {
                IncidentExtras ie = l_IncidentExtraFields.Single(s => s.IncidentId == i.IncidentId && s.Reference == "WhoMadeItAndWhen");
                // The answer comes from txt_FoodMadeInHouse and is stored under the
                // WhoMadeItAndWhen reference.
                ie.Value = String.IsNullOrWhiteSpace(txt_FoodMadeInHouse.Text) ? null : txt_FoodMadeInHouse.Text;
                ie.AmendId = this.DataManager.MultiUser.MultiUserId;
                ie.AmendDate = DateTime.Now;
                if (ie.Id > 0 && ie.Value != l_OriginalReturnedExtraFields.Single(s => s.Id == ie.Id).Value)
                {
                    if (l_AmendedAndNewFields.Count(c => c.IncidentId == i.IncidentId && c.Reference == "WhoMadeItAndWhen") == 1)
                    {
                        l_AmendedAndNewFields.Remove(l_AmendedAndNewFields.Single(s => s.IncidentId == i.IncidentId && s.Reference == "WhoMadeItAndWhen"));
                    }
                    l_AmendedAndNewFields.Add(ie);
                }
            }
            else if (!String.IsNullOrWhiteSpace(txt_FoodMadeInHouse.Text))
            {
                IncidentExtras ie = new IncidentExtras()
                {
                    IncidentId = i.IncidentId,
                    Reference = "WhoMadeItAndWhen",
                    Value = txt_FoodMadeInHouse.Text,
                    CreateId = this.DataManager.MultiUser.MultiUserId,
                    CreateDate = DateTime.Now,
                    AmendId = this.DataManager.MultiUser.MultiUserId,
                    AmendDate = DateTime.Now
                };
                l_IncidentExtraFields.Add(ie);
                l_AmendedAndNewFields.Add(ie);
            }
            //BestBefore
            i.ProductBatchCode = String.IsNullOrWhiteSpace(txt_BatchCodeUseBy.Text) ? null : txt_BatchCodeUseBy.Text;
            // Unlike the text answers, the use-by date is copied from the picker on every call.
            // The incident therefore always receives the picker's date, even if the user never
            // touched it.
            i.ProductUseByDate = dtp_BatchCodeUseBy.Date;
            //FoodPrepCeased//      
            if (l_IncidentExtraFields.Count(c => c.IncidentId == i.IncidentId && c.Reference == "FoodPrepStopped") == 1)
            {
                // This follows the same Yes/No mapping as CommonFactorsBeforeEating, reading
                // rb_FoodprepCeased and storing under the FoodPrepStopped reference.
                IncidentExtras ie = l_IncidentExtraFields.Single(s => s.IncidentId == i.IncidentId && s.Reference == "FoodPrepStopped");
                if (rb_FoodprepCeased.SelectedIndex == 1) { ie.Value = "Yes"; }
                else if (rb_FoodprepCeased.SelectedIndex == 2) { ie.Value = "No"; }
                else { ie.Value = null; }
                ie.AmendId = this.DataManager.MultiUser.MultiUserId;
                ie.AmendDate = DateTime.Now;
                if (ie.Id > 0 && ie.Value != l_OriginalReturnedExtraFields.Single(s => s.Id == ie.Id).Value)
                {
                    if (l_AmendedAndNewFields.Count(c => c.IncidentId == i.IncidentId && c.Reference == "FoodPrepStopped") == 1)
                    {
                        l_AmendedAndNewFields.Remove(l_AmendedAndNewFields.Single(s => s.IncidentId == i.IncidentId && s.Reference == "FoodPrepStopped"));
                    }
                    l_AmendedAndNewFields.Add(ie);
                }
            }
            else if (rb_FoodprepCeased.SelectedIndex > 0)
            {
                IncidentExtras ie = new IncidentExtras()
                {
                    IncidentId = i.IncidentId,
                    Reference = "FoodPrepStopped",
                    CreateId = this.DataManager.MultiUser.MultiUserId,
                    CreateDate = DateTime.Now,
                    AmendId = this.DataManager.MultiUser.MultiUserId,
                    AmendDate = DateTime.Now
                };
                if (rb_FoodprepCeased.SelectedIndex == 1) { ie.Value = "Yes"; }
                else if (rb_FoodprepCeased.SelectedIndex == 2) { ie.Value = "No"; }
                else { ie.Value = null; }
                // Like every new extra, it goes into both lists, so a later call updates this
                // object instead of adding a second FoodPrepStopped extra.
                l_IncidentExtraFields.Add(ie);
                l_AmendedAndNewFields.Add(ie);
            }
        }

        /// <summary>
        /// Shows one section for the given type and hides the other two: Closure shows sl_Closure,
        /// Fire shows sl_Fire and Security shows sl_Crime. Any other type string leaves these
        /// sections as they were, but the three Other boxes at the end are still hidden.
        /// </summary>
        private void TurnOnDetailsFields(string s_IncidentType)
        {
            // The comparisons are exact and case-sensitive, so a value such as "fire" matches no
            // branch.
            if (s_IncidentType == "Closure")
            {
                // Each section is null-checked, so a section that is null is skipped instead of
                // throwing.
                if (this.sl_Crime != null) { this.sl_Crime.IsVisible = false; }
                if (this.sl_Closure != null) { this.sl_Closure.IsVisible = true; }
                if (this.sl_Fire != null) { this.sl_Fire.IsVisible = false; }
                // cbo_ClosurePremises is shown or hidden only inside this check, so its visibility
                // follows the label's null test and not its own.
                if (this.lbl_WherePremises != null)
                {
                    this.lbl_WherePremises.IsVisible = true;
                    // Closure uses the shorter question; Fire and Security set the longer wording.
                    this.lbl_WherePremises.Text = "Where in the premises?";
                    this.cbo_ClosurePremises.IsVisible = true;
                }
            }
            else if (s_IncidentType == "Fire")
            {
                if (this.sl_Crime != null) { this.sl_Crime.IsVisible = false; }
                if (this.sl_Closure != null) { this.sl_Closure.IsVisible = false; }
                if (this.sl_Fire != null) { this.sl_Fire.IsVisible = true; }
                if (this.lbl_WherePremises != null)
                {
                    this.lbl_WherePremises.IsVisible = true;
                    this.lbl_WherePremises.Text = "Where in the premises did the incident occur?";
                    this.cbo_ClosurePremises.IsVisible = true;
                }
            }
            else if (s_IncidentType == "Security")
            {
                if (this.sl_Crime != null) { this.sl_Crime.IsVisible = true; }
                if (this.sl_Closure != null) { this.sl_Closure.IsVisible = false; }
                if (this.sl_Fire != null) { this.sl_Fire.IsVisible = false; }
                if (this.lbl_WherePremises != null)
                {
                    // Security hides both the premises question and its picker, because it uses
                    // sl_Crime instead.
                    this.lbl_WherePremises.IsVisible = false;
                    this.lbl_WherePremises.Text = "Where in the premises did the incident occur?";
                    this.cbo_ClosurePremises.IsVisible = false;
                }
            }
            // These three lines run for every type, including types no branch handles, so each
            // call ends with the Other boxes hidden whatever their previous state.
            this.txt_ClosurePremisesOther.IsVisible = false;
            this.txt_IncidentFireCauseOther.IsVisible = false;
            this.txt_IncidentTypeOther.IsVisible = false;
        }

        /// <summary>
        /// Adjusts the description area for Accident, Fire and Security; any other type leaves
        /// every control unchanged. Unlike the section controls, lbl_IncidentDescription is used
        /// without a null check.
        /// </summary>
        private void TurnOnDescriptionFields(string s_IncidentType)
        {
            if (s_IncidentType == "Accident")
            {
                // Only Accident shows sl_DescType; Fire and Security both hide it.
                if (this.sl_DescType != null) { this.sl_DescType.IsVisible = true; }
                if (this.lbl_InjurySustained != null) { this.lbl_InjurySustained.IsVisible = true; }
                if (this.rb_InjurySustained != null) { this.rb_InjurySustained.IsVisible = true; }
                this.lbl_IncidentDescription.Text = "Incident Description:";
                // The injury question is worded for Accident here and for Security below. Fire
                // hides it without changing its text.
                if (this.lbl_InjurySustained != null) { this.lbl_InjurySustained.Text = "Was an injury sustained?"; }
            }
            else if (s_IncidentType == "Fire")
            {
                if (this.sl_DescType != null) { this.sl_DescType.IsVisible = false; }
                if (this.lbl_InjurySustained != null) { this.lbl_InjurySustained.IsVisible = false; }
                if (this.rb_InjurySustained != null) { this.rb_InjurySustained.IsVisible = false; }
                // Fire and Security share this description prompt, while Accident uses "Incident
                // Description:".
                this.lbl_IncidentDescription.Text = "Describe what happened:";
            }
            else if (s_IncidentType == "Security")
            {
                if (this.sl_DescType != null) { this.sl_DescType.IsVisible = false; }
                // Security shows the injury question as Accident does, but keeps sl_DescType
                // hidden, as Fire does.
                if (this.lbl_InjurySustained != null) { this.lbl_InjurySustained.IsVisible = true; }
                if (this.rb_InjurySustained != null) { this.rb_InjurySustained.IsVisible = true; }
                this.lbl_IncidentDescription.Text = "Describe what happened:";
                if (this.lbl_InjurySustained != null) { this.lbl_InjurySustained.Text = "Was an employee injured?"; }
            }
        }
    }
}
