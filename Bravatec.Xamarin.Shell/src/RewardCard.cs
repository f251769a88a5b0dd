/*
 * Shows the signed-in user's reward card number, status and photo, and lets them report the card
 * lost or stolen. The constructor builds the layout. It then fills the page from the card already
 * held on DataManager, or starts a stored-procedure call whose callback, GetRewardCardCompleted,
 * stores the first card found and updates the page. When no photo bytes are held yet, that
 * callback starts a second request, which GetRewardCardImageCompleted handles.
 * DataManager.rc_RewardCard and MultiUser.RewardCardImage are kept on DataManager, so a later page
 * finds them already set.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Forms;
using Bravatec.Xamarin.Forms;
using Bravatec.Xamarin.Forms.Menu;


namespace Bravatec.Xamarin.Shell
{
	public class RewardCard : MenuContainerPage
	{
		/// <summary>
		/// Supplies the session, user, options and data access, and holds the cached card and photo
		/// that this page reads and writes.
		/// </summary>
		DataManager DataManager;
		Label lbl_CardNo;
		Button btn_ReportStolen;
		Image img_Photo;
		Label lbl_Status;

		public RewardCard(DataManager dataManager)
			: base(false)
		{
			DataManager = dataManager;

			Title = "Reward Card";
			BackgroundColor = Color.White;

			var grid = new Grid();
			// Three rows: the name and card details fit their content in row 0, the photo takes
			// all leftover height in row 1, and the report button fits itself in row 2.
			var rootGrid = new Grid()
			{
				Padding = 15,
				RowSpacing = 15,
				RowDefinitions = { 
					new RowDefinition{ Height = new GridLength(1, GridUnitType.Auto) },
					new RowDefinition{ Height = new GridLength(1, GridUnitType.Star) },
					new RowDefinition{ Height = new GridLength(1, GridUnitType.Auto) }
				},
				Children = {
					{ new StackLayout()
						{
							Orientation = StackOrientation.Vertical,
							Padding = 0,
							Spacing = 10,
							Children = {
								new Label {
									Text = DataManager.MultiUser.Firstname + " " + DataManager.MultiUser.Surname,
									FontSize = 16,
									TextColor = DataManager.Options.LandingPageLoginTextColor,
									FontAttributes = FontAttributes.Bold,
									HorizontalOptions = LayoutOptions.Center
								},
								new Label {
									Text = "Your card ID number:",
									FontSize = 16,
									TextColor = DataManager.Options.LandingPageLoginTextColor,
									FontAttributes = FontAttributes.Bold,
									HorizontalOptions = LayoutOptions.Center
								},
								(lbl_CardNo = new Label {
									Text = " ",
									TextColor = DataManager.Options.LandingPageLoginTextColor,
									FontSize = 35,
									FontAttributes = FontAttributes.Bold,
									HorizontalOptions = LayoutOptions.Center
								}),
								(lbl_Status = new Label {
									Text = " ",
									TextColor = DataManager.Options.LandingPageLoginTextColor,
									FontSize = 15,
									VerticalOptions = LayoutOptions.Center,
									HorizontalOptions = LayoutOptions.Center
								})
							}
						}
					}
				}
			};


			// Created before the card check below, because SetLabels may replace its Source
			// straight away.
			img_Photo = new Image()
			{
				Aspect = Aspect.AspectFit,
				Source = ImageSource.FromResource("Bravatec.Xamarin.Shell.Images.PersonPlaceholder.png"),
			};

			// A card already held from an earlier load skips the procedure call.
			if (DataManager.rc_RewardCard != null)
			{
				SetLabels();
			}
			else
			{
				// select call from db
				DataManager.DataAccess.CallProcedure(
					DataManager.SessionId,
					"Get_Staff_Discount_Card",
					new List<Param>() {
						new Param("Id","int",null,"Input"),
						new Param("MultiUserId","int",DataManager.MultiUser.MultiUserId,"Input"),
						new Param("Active","int",1,"Input"),
						new Param("Latest","int",1,"Input")
					}, GetRewardCardCompleted
					);
			}

			rootGrid.Children.Add(img_Photo, 0, 1);
			btn_ReportStolen = new Button()
			{
				IsVisible = (DataManager.rc_RewardCard != null && DataManager.rc_RewardCard.Card_Type != "LOST"),
				Text = "Report stolen/lost card",
				BackgroundColor = dataManager.Options.ButtonBackground,
				TextColor = Color.White,
				FontSize = 20,
				FontAttributes = FontAttributes.Bold,
				BorderRadius = 0
			};
			btn_ReportStolen.Clicked += async (sender, e) =>
			{
				if (await DisplayAlert("Are you sure?", "Are you sure you wish to report your reward card as lost/stolen?", "Yes", "Cancel"))
				{
					// Disabled while the request is pending so a second tap can't send another
					// report; it is enabled again only on failure.
					btn_ReportStolen.IsEnabled = false;

					DataManager.RecordActivity(34, "Reward Card - Report stolen or lost card");

					// Awaits the PUT without blocking the UI thread; only the first tuple item, the
					// success flag, is read.
					var blah = (await DataManager.api.CallApiAsync<bool>("/v1/misc/StaffDiscountCard", RequestMethod.PUT)).Item1;

					if (blah) {
						// Changes the shared cached card, so SetLabels shows "Lost/Stolen" and a
						// later visit to the page starts with the button hidden.
						DataManager.rc_RewardCard.Card_Type = "LOST";
						SetLabels();
						btn_ReportStolen.IsVisible = false;
					} else {
						await DisplayAlert("Error", "Error reporting card lost/stolen.", "OK");
						btn_ReportStolen.IsEnabled = true;
					}

				}
			};
			rootGrid.Children.Add(btn_ReportStolen, 0, 2);
			var scrollView = new ScrollView
			{
				Content = rootGrid
			};

			grid.Children.Add(scrollView);
			Content = grid;
		}

		void SetLabels()
		{
			lbl_CardNo.Text = DataManager.rc_RewardCard.Discount_Card_Number;
			lbl_Status.Text = "Status: " + (DataManager.rc_RewardCard.Card_Type == "LOST" ? "Lost/Stolen" : "Active");
			if (DataManager.MultiUser.RewardCardImage != null)
			{
				// The factory builds a new MemoryStream over the cached bytes each time the image
				// source is read.
				img_Photo.Source = ImageSource.FromStream(() => new System.IO.MemoryStream(DataManager.MultiUser.RewardCardImage));
			}
		}

		void GetRewardCardCompleted(IAsyncResult result)
		{
			try
			{
				var rc = DataManager.DataAccess.GetList<StaffDiscountCard>(result, true, null);
				// A missing list, an empty list or a first row with Id 0 all count as no card;
				// only the first row is used.
				if (rc == null || rc.Count == 0 || rc[0].Id == 0)
				{
					DataManager.rc_RewardCard = null;
				}
				else
				{
					DataManager.rc_RewardCard = rc[0];
				}

				// The result is stored on DataManager in the callback itself, while label and
				// button changes are posted to the main thread. Here the button also needs a
				// non-blank card number, a check the constructor does not make.
				Device.BeginInvokeOnMainThread(() => {
					if (DataManager.rc_RewardCard != null)
					{
						SetLabels();

						if (DataManager.rc_RewardCard.Card_Type != "LOST"
							&& !string.IsNullOrWhiteSpace(DataManager.rc_RewardCard.Discount_Card_Number))
						{
							btn_ReportStolen.IsVisible = true;
						}
					}
					else
					{
						lbl_CardNo.Text = "No card found";
						lbl_Status.Text = "Status: N/A";
					}
				});

				// The image update is marshalled to the main thread, like the label updates above.
				if (DataManager.MultiUser.RewardCardImage != null)
				{
					Device.BeginInvokeOnMainThread(() => {
						img_Photo.Source = ImageSource.FromStream(() => new System.IO.MemoryStream(DataManager.MultiUser.RewardCardImage));
					});
				}
				else
				{
					// try to load the image
					if (DataManager.rc_RewardCard != null)
					{
						// Requested only when a card exists and no photo bytes are held; the
						// card's Cloud_Object_Id picks the image to fetch.
						DataManager.DataAccess.GetData(
							"GetImageById",
							new List<Param>() {
						new Param("Session", DataManager.SessionId),
						new Param("ImageId", DataManager.rc_RewardCard?.Cloud_Object_Id)
							}, GetRewardCardImageCompleted
							);
					}

				}
			}
			catch (Exception er)
			{
				// Any failure while reading the result or starting the image request goes to
				// GenericFaultHandling instead of leaving the callback.
				DataManager.GenericFaultHandling(er);
			}
		}

		void GetRewardCardImageCompleted(IAsyncResult result)
		{
			try
			{
				DataManager.MultiUser.RewardCardImage = DataManager.DataAccess.GetList<byte>(result, false, null).ToArray();

				// An empty result is stored as null, so the placeholder stays and the next card
				// load tries the image fetch again.
				if (DataManager.MultiUser.RewardCardImage.Length == 0)
				{
					DataManager.MultiUser.RewardCardImage = null;
				}
				else
				{
					Device.BeginInvokeOnMainThread(() => {
						img_Photo.Source = ImageSource.FromStream(() => new System.IO.MemoryStream(DataManager.MultiUser.RewardCardImage));
					});
				}

			}
			catch (Exception er)
			{
				DataManager.GenericFaultHandling(er);
			}
		}
	}
}
