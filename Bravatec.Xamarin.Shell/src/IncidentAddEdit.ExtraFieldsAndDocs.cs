/*
 * Manages the incident add/edit page's extra lounger-incident fields, form reset and attached
 * documents. LoadIncidentExtraFields copies stored reference/value pairs from
 * l_IncidentExtraFields into text boxes, radio groups and a time picker, and
 * ResetAddEditIncidentForm returns those and the core controls to blank or default state for the
 * next incident. GetDocs asks the data layer for the incident's documents and stores them in
 * l_Docs. It then schedules DrawDocs on the UI thread, which splits them into tappable image
 * thumbnails and a list of other files. AddSpacer and AddDivider append fixed-height BoxViews to a
 * StackLayout as visual separators.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using Xamarin.Forms;
using Bravatec.Xamarin.Forms;

namespace Bravatec.Xamarin.Shell
{
    public partial class IncidentAddEdit : CorePage
    {

        /// <summary>
        /// Fills the lounger-only controls from the extra-field records of the loaded incident; for
        /// other incident types it does nothing.
        /// </summary>
        private void LoadIncidentExtraFields()
        {

            // The extra fields only have matching controls in the lounger layout, so the whole
            // mapping sits behind this flag.
            if (b_LoungersIncident)
            {
                // Entries with a null Value are skipped, so a control keeps whatever it held
                // before; entries are applied in list order, so a duplicate Reference lets the
                // later value win.
                foreach (var ife in l_IncidentExtraFields.Where(w => w.Value != null))
                {
                    // References are matched exactly and case-sensitively; a Reference with no
                    // case here is ignored.
                    switch (ife.Reference)
                    {
                        case "OthersInPartyNotAffected":
                            txt_ComplaintOthersAffected.Text = ife.Value;
                            break;
                        case "CommonFactorsBeforeEating":
                            // Yes/No questions map to radio index 1 for "Yes" and 2 for "No",
                            // while 0 is the index the reset uses for no answer; any other text,
                            // such as "yes", leaves the selection unchanged.
                            if (ife.Value != null && ife.Value == "Yes")
                            {
                                // Selects the first answer, which is what a stored "Yes" stands
                                // for in every radio group this method fills.
                                rb_AnythingInCommon.SelectedIndex = 1;
                            }
                            else if (ife.Value != null && ife.Value == "No")
                            {
                                // Selects the second answer for a stored "No"; the same 1/2
                                // pattern repeats for each radio group below.
                                rb_AnythingInCommon.SelectedIndex = 2;
                            }
                            break;
                        // Free-text detail that goes with the common-factors radio answer just
                        // above.
                        case "CommonFactorsBeforeEatingDetails":
                            txt_AnythingInCommon.Text = ife.Value;
                            break;
                        case "WhenWasItEaten":
                            txt_EatenWhen.Text = ife.Value;
                            break;
                        case "WhoMadeItAndWhen":
                            txt_FoodMadeInHouse.Text = ife.Value;
                            break;
                        case "FoodPrepStopped":
                            // Same Yes/No mapping as above, this time for whether food preparation
                            // stopped.
                            if (ife.Value != null && ife.Value == "Yes")
                            {
                                rb_FoodprepCeased.SelectedIndex = 1;
                            }
                            else if (ife.Value != null && ife.Value == "No")
                            {
                                rb_FoodprepCeased.SelectedIndex = 2;
                            }
                            break;
                        case "AreTheyRelatedorWorkTogether":
                            // Same Yes/No mapping, for whether the affected people are related or
                            // work together.
                            if (ife.Value != null && ife.Value == "Yes")
                            {
                                rb_Related.SelectedIndex = 1;
                            }
                            else if (ife.Value != null && ife.Value == "No")
                            {
                                rb_Related.SelectedIndex = 2;
                            }
                            break;
                        case "OnSiteTime":
                            // The value is read as fixed positions: characters 0-1 are hours and
                            // 3-4 minutes, with character 2 skipped as a separator, so "14:30"
                            // becomes 14 h 30 min and seconds are always 0. A value shorter than
                            // five characters, or with non-digits in those places, makes Substring
                            // or Int32.Parse throw.
                            tmp_GuestOnsiteTime.Time = new TimeSpan(Int32.Parse(ife.Value.Substring(0, 2)), Int32.Parse(ife.Value.Substring(3, 2)), 0);
                            break;
                        case "OnSiteDuration":
                            txt_GuestDuration.Text = ife.Value;
                            break;
                        case "GPOutCome":
                            txt_GPOutcomes.Text = ife.Value;
                            break;
                        case "IsAnyoneInHospital":
                            // Same Yes/No mapping, for whether anyone is in hospital; the names go
                            // in the following field.
                            if (ife.Value != null && ife.Value == "Yes")
                            {
                                rb_Hospitalised.SelectedIndex = 1;
                            }
                            else if (ife.Value != null && ife.Value == "No")
                            {
                                rb_Hospitalised.SelectedIndex = 2;
                            }
                            break;
                        case "WhoIsInHospital":
                            txt_Hospitalised.Text = ife.Value;
                            break;
                        case "IsAnyoneUnderMedicalTreatment":
                            // Same Yes/No mapping, for whether anyone is under medical treatment.
                            if (ife.Value != null && ife.Value == "Yes")
                            {
                                rb_MedicalTreatment.SelectedIndex = 1;
                            }
                            else if (ife.Value != null && ife.Value == "No")
                            {
                                rb_MedicalTreatment.SelectedIndex = 2;
                            }
                            break;
                        case "WhoIsUnderMedicalTreatment":
                            txt_MedicalTreatment.Text = ife.Value;
                            break;
                        case "SimilarPreviousDaySales":
                            txt_MealsSoldPrevious.Text = ife.Value;
                            break;
                        case "SimilarFollowingDaySales":
                            txt_MealsSoldFollowing.Text = ife.Value;
                            break;
                        case "AreSamplesAvailableForExamination":
                            // Same Yes/No mapping, for whether samples are available; details
                            // follow in the next case.
                            if (ife.Value != null && ife.Value == "Yes")
                            {
                                rb_Samples.SelectedIndex = 1;
                            }
                            else if (ife.Value != null && ife.Value == "No")
                            {
                                rb_Samples.SelectedIndex = 2;
                            }
                            break;
                        case "SamplesForExaminationDetails":
                            txt_Samples.Text = ife.Value;
                            break;
                        case "HaveSamplesBeenTakenAwayForAnalysis":
                            // Same Yes/No mapping, for whether samples were taken away for
                            // analysis.
                            if (ife.Value != null && ife.Value == "Yes")
                            {
                                rb_SampleAnalysis.SelectedIndex = 1;
                            }
                            else if (ife.Value != null && ife.Value == "No")
                            {
                                rb_SampleAnalysis.SelectedIndex = 2;
                            }
                            break;
                        case "HaveResultsBeenIssued":
                            // Same Yes/No mapping, for whether results have been issued; their
                            // details follow.
                            if (ife.Value != null && ife.Value == "Yes")
                            {
                                rb_Results.SelectedIndex = 1;
                            }
                            else if (ife.Value != null && ife.Value == "No")
                            {
                                rb_Results.SelectedIndex = 2;
                            }
                            break;
                        case "ResultsIssuedDetails":
                            txt_Results.Text = ife.Value;
                            break;
                        case "IsEHOInvolved":
                            // Same Yes/No mapping, for the lounger-specific EHO radio group, not
                            // the rb_EHO group that the reset also clears.
                            if (ife.Value != null && ife.Value == "Yes")
                            {
                                rb_EHOLoungers.SelectedIndex = 1;
                            }
                            else if (ife.Value != null && ife.Value == "No")
                            {
                                rb_EHOLoungers.SelectedIndex = 2;
                            }
                            break;
                        case "EHOInvolvementDetails":
                            txt_EHOLoungers.Text = ife.Value;
                            break;
                        case "NSFVisit":
                            // Same Yes/No mapping, for the NSF visit question; this is the last
                            // reference handled.
                            if (ife.Value != null && ife.Value == "Yes")
                            {
                                rb_NSF.SelectedIndex = 1;
                            }
                            else if (ife.Value != null && ife.Value == "No")
                            {
                                rb_NSF.SelectedIndex = 2;
                            }
                            break;
                    }
                }
            }

        }

        /// <summary>
        /// Puts every input back to its empty or default state so a new incident can be entered on
        /// the same page; the common controls are cleared first, then the lounger-only ones when
        /// that layout is active.
        /// </summary>
        private void ResetAddEditIncidentForm()
        {
            //clear out form when adding a new incident after saving one
            txt_Telephone.Text = "";
            // Date and time default to the current moment rather than being left empty.
            dtp_IncidentDate.Date = DateTime.Now.Date;
            cbo_IncidentTime.Time = DateTime.Now.TimeOfDay;

            txt_IPName.Text = "";
            txt_IPAddress.Text = "";
            // Index 0 is the no-selection state for these radio groups, matching the value
            // LoadIncidentExtraFields never sets.
            rb_IPSex.SelectedIndex = 0;
            txt_IPAge.Text = "";
            cbo_IPRelationship.SelectedIndex = 0;
            txt_IPRelationshipOther.Text = "";
            txt_IPJobTitle.Text = "";
            rb_IPOffWork.SelectedIndex = 0;

            txt_OPName.Text = "";
            txt_OPAddress.Text = "";
            rb_OPSex.SelectedIndex = 0;
            txt_OPAge.Text = "";
            cbo_OPRelationship.SelectedIndex = 0;
            txt_OPRelationshipOther.Text = "";
            txt_OPJobTitle.Text = "";
            rb_OPOffWork.SelectedIndex = 0;

            cbo_Location.SelectedIndex = 0;
            txt_LocationOther.Text = "";
            // The incident type list is emptied rather than reset to index 0, so it has to be
            // filled again before the user can pick a type.
            this.cbo_IncidentType.Items.Clear();
            this.txt_IncidentTypeOther.Text = "";
            this.cbo_TypeOfIncident.SelectedIndex = 0;
            this.txt_TypeOfIncidentOther.Text = "";

            this.txt_AccidentDescription.Text = "";
            this.txt_FireDescription.Text = "";
            this.txt_ClosureDescription.Text = "";
            this.txt_SecurityDescription.Text = "";
            this.txt_ForeignBodyComplaint.Text = "";
            this.txt_FoodPoisoningDescription.Text = "";

            cbo_InjuryOccurred.SelectedIndex = 0;
            txt_InjuryOccurredOther.Text = "";
            acb_BodyPartInjured.SelectedIndex = 0;
            txt_BodyPartInjuredOther.Text = "";
            cbo_TreatmentGiven.SelectedIndex = 0;
            txt_TreatmentDetails.Text = "";

            rb_IPUnconscious.SelectedIndex = 0;
            rb_IPResuscitation.SelectedIndex = 0;
            rb_IPHospital24.SelectedIndex = 0;

            rb_Witnesses.SelectedIndex = 0;
            txt_WitnessDetails.Text = "";

            // Dropping the ItemsSource empties the non-image document list; the rest of the
            // documents come back only when GetDocs runs again.
            lv_DocList.ItemsSource = null;

            txt_OtherInformation.Text = "";

            // Save is re-enabled here, so the next incident can be saved.
            btn_Save.IsEnabled = true;

            // The lounger layout has its own set of controls; some, such as the injured-person
            // fields and several radio groups, are cleared again here along with them.
            if (b_LoungersIncident)
            {
                cbo_ComplaintType.SelectedIndex = 0;
                txt_FoodPoisoningDescription.Text = "";
                txt_IncidentFoodDrinkDescription.Text = "";

                txt_ComplaintOthersAffected.Text = "";
                rb_AnythingInCommon.SelectedIndex = 0;
                txt_EatenWhen.Text = "";
                cbo_SupplierOptions.SelectedIndex = 0;
                txt_FoodMadeInHouse.Text = "";
                txt_BatchCodeUseBy.Text = "";
                // The batch and delivery date pickers take today's date and time as their default.
                dtp_BatchCodeUseBy.Date = DateTime.Now;
                rb_FoodprepCeased.SelectedIndex = 0;

                cbo_ClosurePremises.SelectedIndex = 0;
                txt_ClosurePremisesOther.Text = "";
                txt_IncidentOccurrenceOther.Text = "";
                rb_FireBrigade.SelectedIndex = 0;
                rb_PubClosed.SelectedIndex = 0;
                txt_ExpectedClosure.Text = "";
                txt_FireExpectedClosure.Text = "";

                cbo_IncidentSecurityType.SelectedIndex = 0;
                rb_Police.SelectedIndex = 0;
                txt_CrimeRef.Text = "";
                txt_KindOfAccidentOther.Text = "";
                txt_KindOfAccidentHeight.Text = "";
                // The index is only changed when it is above 0, so a list with no selection (-1)
                // or already on its first item is left alone.
                if (cbo_KindOfAccident.SelectedIndex > 0) { cbo_KindOfAccident.SelectedIndex = 0; }
                rb_InjurySustained.SelectedIndex = 0;
                cbo_ClosureReason.SelectedIndex = 0;
                txt_GuestDuration.Text = "";
                txt_ClosureDescription.Text = "";
                txt_PremisesOpen.Text = "";
                txt_PreventAgain.Text = "";

                rb_HygieneScore.SelectedIndex = 0;
                cbo_HygieneRating.SelectedIndex = 0;

                txt_VisitorDesc.Text = "";
                txt_VisitorName.Text = "";
                txt_VisitorTelephone.Text = "";
                txt_VisitorEmail.Text = "";
                txt_VisitOther.Text = "";
                txt_VisitorIssues.Text = "";
                rb_GuestVisitGP.SelectedIndex = 0;
                rb_Results.SelectedIndex = 0;

                cbo_IPRelationship.SelectedIndex = 0;
                txt_IPName.Text = "";
                txt_IPAge.Text = "";
                txt_IPJobTitle.Text = "";
                txt_IPRelationshipOther.Text = "";
                txt_IPAddress.Text = "";
                rb_Hospitalised.SelectedIndex = 0;
                rb_IPResuscitation.SelectedIndex = 0;
                rb_IPHospital24.SelectedIndex = 0;
                rb_IPUnconscious.SelectedIndex = 0;

                txt_FoodDrinkName.Text = "";
                txt_FoodDrinkCode.Text = "";
                cbo_Supplier.SelectedIndex = 0;
                dtp_FoodDrinkDelivery.Date = DateTime.Now;
                txt_FoodDrinkQuantity.Text = "";
                txt_IncidentFoodDrinkDescription.Text = "";
                txt_FoodPoisoningDescription.Text = "";

                txt_ForeignBodyComplaint.Text = "";
                cbo_ForeignBodyType.SelectedIndex = 0;
                txt_ForeignBodyOther.Text = "";

                rb_ReachGuest.SelectedIndex = 0;
                txt_GuestName.Text = "";
                txt_GuestAddress.Text = "";
                txt_GuestTelephone.Text = "";
                txt_GuestEmail.Text = "";
                rb_GuestContacted.SelectedIndex = 0;
                txt_GuestPartyAdult.Text = "";
                txt_GuestPartyChild.Text = "";
                txt_GuestIllAdult.Text = "";
                txt_GuestIllChild.Text = "";
                rb_Related.SelectedIndex = 0;
                txt_GuestSymptoms.Text = "";
                // The on-site time picker defaults to the current time of day, the same slot
                // LoadIncidentExtraFields fills from "OnSiteTime".
                tmp_GuestOnsiteTime.Time = DateTime.Now.TimeOfDay;
                txt_GuestDuration.Text = "";
                rb_GuestVisitGP.SelectedIndex = 0;
                txt_GPOutcomes.Text = "";
                rb_GPSample.SelectedIndex = 0;

                rb_Illness.SelectedIndex = 0;
                txt_Illness.Text = "";
                txt_SimilarMeals.Text = "";
                rb_EHO.SelectedIndex = 0;
                txt_EHO.Text = "";
                rb_EHOLoungers.SelectedIndex = 0;
                txt_EHOLoungers.Text = "";
                txt_Hospitalised.Text = "";
                rb_MedicalTreatment.SelectedIndex = 0;
                txt_MedicalTreatment.Text = "";
                txt_MealsSoldPrevious.Text = "";
                txt_MealsSoldFollowing.Text = "";

                rb_IncidentCaptured.SelectedIndex = 0;
                rb_Photographs.SelectedIndex = 0;
                rb_Witnesses.SelectedIndex = 0;
                txt_FollowUpDescription.Text = "";
                rb_RiskAssessment.SelectedIndex = 0;
                rb_SampleAnalysis.SelectedIndex = 0;
                txt_Samples.Text = "";
                rb_Results.SelectedIndex = 0;
                rb_Issues.SelectedIndex = 0;
                txt_Results.Text = "";
                rb_NSF.SelectedIndex = 0;
                txt_NatureIssuesOther.Text = "";
            }

        }

        /// <summary>
        /// Starts an asynchronous fetch of the current incident's documents, identified by session
        /// and i_Incident.IncidentId; the result arrives later through the callback, not as a
        /// return value.
        /// </summary>
        private void GetDocs()
        {

            DataManager.DataAccess.GetData(
                      "GetAzureIncidentDocuments",
                        new List<Param>
                      {
                        new Param("Session",this.DataManager.SessionId),
                        new Param( "IncidentId",i_Incident.IncidentId)
                      },
                      new AsyncCallback((result) =>
                      {
                          // The callback may run off the UI thread, so only the data is parsed
                          // here and the drawing is handed to the main thread.
                          try
                          {
                              // The parsed list replaces l_Docs, which DrawDocs reads; DrawDocs
                              // must not run before this assignment.
                              l_Docs = this.DataManager.DataAccess.GetList<Documents>(result, true, null);
                              // Controls can only be touched on the main thread, so DrawDocs is
                              // queued there rather than called directly.
                              Device.BeginInvokeOnMainThread(new Action(DrawDocs));
                          }
                          catch (Exception ex)
                          {
                              // A failure while parsing is passed to the shared fault handler, and
                              // DrawDocs is then not scheduled, so the previous thumbnails and
                              // list stay in place.
                              this.DataManager.GenericFaultHandling(ex);
                          }
                      }));

        }

        /// <summary>
        /// Rebuilds the document display from l_Docs: .jpg, .jpeg and .png files become thumbnails
        /// in sl_DocImages, newest upload first, and every other file becomes a row in lv_DocList
        /// in the order returned.
        /// </summary>
        private void DrawDocs()
        {

            // Hides the upload overlay and stops its spinner, since the document display is being
            // refreshed.
            f_Uploading.IsVisible = false;
            ai_Uploading.IsVisible = false;
            ai_Uploading.IsRunning = false;

            // Old thumbnails are removed first so that repeated calls do not stack duplicate
            // images.
            sl_DocImages.Children.Clear();

            // do images (jpg, jpeg, png)
            foreach (Documents d in l_Docs.Where(w => w.FileName.ToLower().EndsWith(".jpg", StringComparison.Ordinal) || w.FileName.ToLower().EndsWith(".jpeg", StringComparison.Ordinal) || w.FileName.ToLower().EndsWith(".png", StringComparison.Ordinal)).OrderByDescending(o => o.UploadDate))
            {
                // Extension checks lowercase the file name and compare ordinally, so "PHOTO.JPG"
                // counts as an image; each document needs a non-null FileName for ToLower to work.
                CachedImageExtended cie = new CachedImageExtended();
                cie.Source = HelperMethods.GetUrl(d.AzureUrl);
                cie.AutomationId = "sts_IncidentAddEdit_ViewImage";
                // The height is taken from the page width at the moment of drawing, and
                // downsampling decodes the image at that display size.
                cie.HeightRequest = base.Width;
                cie.DownsampleToViewSize = true;
                // The lambda captures this iteration's d, so each thumbnail opens its own document
                // when tapped.
                cie.GestureRecognizers.Add(new TapGestureRecognizer
                {
                    Command = new Command((x) =>
                    {
                        // Logs the tap under activity code 34 with the document id appended to the
                        // description.
                        this.DataManager.RecordActivity(34, "Incidents - Add Edit - Document Selected - DocumentId:" + d.DocumentId);

                        var cp = new ContentPage { BackgroundColor = this.DataManager.Options.PageBackground, Title = "View Image" };

                        var wv_imageview = new CustomWKWebView { BackgroundColor = this.DataManager.Options.PageBackground };

                        // The page is pushed before its content is set and the push is not
                        // awaited; the web view is assigned a few lines later in the same handler.
                        Navigation.PushAsync(cp);
                        // Both HTML strings embed the URL from HelperMethods.GetUrl as the img
                        // src; this one absolutely positions a full-size container and caps the
                        // image to 100% of both width and height, centred horizontally.
                        String html = "<html><head><style type=\"text/css\"> html,body { margin:0; padding:0; background: #ffffff; color: #242424; font-size:13px; font-family: Verdana, Geneva, sans-serif; top:0px;left:0px;right:0px;bottom:0px;position:absolute; } </style></head><body><div style=\"position:absolute;left:0px;top:0px;width:100%;text-align:center;bottom:0px;vertical-align:middle;\"><img style=\"transform: rotate(0deg); -webkit-transform: rotate(0deg);display:block;max-height:100%;max-width:100%;margin-left:auto;margin-right:auto;\" src=\"" + HelperMethods.GetUrl(d.AzureUrl) + "\" /></div></body></html>";
                        // This markup uses normal flow and stretches the image to the full page
                        // width, so tall images scroll instead of being scaled down to fit.
                        String androidhtml = "<html><head><style type=\"text/css\"> html,body { margin:0; padding:0; background: #FFFFFF; color: #242424; font-size:13px; font-family: Verdana, Geneva, sans-serif; } </style></head><body><div style=\"width:100%;text-align:center;\"><img style=\"width:100%; transform: rotate(0eg); -webkit-transform: rotate(0deg);\" src=\"" + HelperMethods.GetUrl(d.AzureUrl) + "\" /></div></body></html>";

                        // The platform string picks which of the two markups the web view loads.
                        if (Device.RuntimePlatform == "Android")
                        {
                            // On Android the web view loads the first markup, the one with the
                            // absolute container and max-height cap.
                            wv_imageview.Source = new HtmlWebViewSource { Html = html };
                        }
                        else
                        {
                            // Every platform other than Android gets the second markup, the one
                            // with the full-width image.
                            wv_imageview.Source = new HtmlWebViewSource { Html = androidhtml };
                        }

                        cp.Content = wv_imageview;

                    })
                });
                // Thumbnails are added in newest-first upload order, so the newest image sits at
                // the top of the stack.
                sl_DocImages.Children.Add(cie);
            }

            // do listview
            List<ListViewItemDocument> lvid = new List<ListViewItemDocument>();

            // This filter is the exact complement of the image filter above, so every document
            // ends up in one of the two views and never in both.
            foreach (Documents d in l_Docs.Where(w => !w.FileName.ToLower().EndsWith(".jpg", StringComparison.Ordinal) && !w.FileName.ToLower().EndsWith(".jpeg", StringComparison.Ordinal) && !w.FileName.ToLower().EndsWith(".png", StringComparison.Ordinal)))
            {
                // Each document is copied into a list item with fixed dark text on a white
                // background; the ordering is left as returned by the data layer.
                lvid.Add(
                    new ListViewItemDocument
                    {
                        TextColour = this.DataManager.Options.DarkText,
                        BackgroundColour = Color.White,
                        Active = d.Active,
                        AzureUrl = d.AzureUrl,
                        CreateId = d.CreateId,
                        DefaultDocument = d.DefaultDocument,
                        DocumentId = d.DocumentId,
                        DocumentType = d.DocumentType,
                        FileName = d.FileName,
                        ItemId = d.ItemId,
                        MultiUserId = d.MultiUserId,
                        UploadDate = d.UploadDate
                    });

            }
            // Assigning a new list replaces the previous rows in one step.
            lv_DocList.ItemsSource = lvid;

        }



        /// <summary>
        /// Appends an 8-unit transparent gap to the given stack.
        /// </summary>
        private void AddSpacer(StackLayout Stack)
        {

            // A BoxView with a transparent colour takes up space without drawing anything.
            Stack.Children.Add(new BoxView
            {
                HeightRequest = 8,
                BackgroundColor = this.DataManager.Options.Transparent
            });

        }

        /// <summary>
        /// Appends a divider 11 units tall in total: a 1-unit dark grey line with 5 transparent
        /// units above and below.
        /// </summary>
        private void AddDivider(StackLayout Stack)
        {
            // Transparent space above the line.
            Stack.Children.Add(new BoxView
            {
                HeightRequest = 5,
                BackgroundColor = this.DataManager.Options.Transparent
            });
            // The visible rule, one unit high in the theme's dark grey.
            Stack.Children.Add(new BoxView
            {
                HeightRequest = 1,
                BackgroundColor = this.DataManager.Options.DarkGrey
            });
            // Matching transparent space below the line, so the divider stays centred between
            // neighbours.
            Stack.Children.Add(new BoxView
            {
                HeightRequest = 5,
                BackgroundColor = this.DataManager.Options.Transparent
            });

        }

    }

}
