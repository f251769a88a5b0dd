/*
 * Shows the user's achievements as a tappable grid of stamp tiles. On construction it builds the
 * page and calls CheckAchievements without awaiting it. CheckAchievements asks the API for newly
 * unlocked items, shows an alert for each one and, when opened from PointsHub, adds each unlocked
 * item's value to that page's points total. It then fetches the full list, and
 * GetAchievementsCompleted lays the list out three per row on the main thread. Tapping a tile
 * opens AchievementIndividual for the item whose Id matches the tile's ClassId.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Bravatec.Core.Models.Api.Misc;
using Bravatec.Xamarin.Forms.Menu;
using Xamarin.Forms;

namespace Bravatec.Xamarin.Shell
{
    public class Achievements : MenuContainerPage
    {
		DataManager dataManager;
		Options Options;

		/// <summary>
		/// Holds the list from the last successful GetAchievements call, which the tap handler
		/// searches by Id.
		/// </summary>
		List<AchievementItem> l_Achievements;

        Grid g_main;
        /// <summary>
        /// One recognizer is shared by every tile, so Tapped_Tapped uses the sender's ClassId to
        /// tell the tiles apart.
        /// </summary>
        TapGestureRecognizer GridTap = new TapGestureRecognizer();

		object _parentPage;

		public Achievements(DataManager dm, Options options, object parentPage = null) : base(false)
        {
			dataManager = dm;
			Options = options;

			_parentPage = parentPage;

			if(_parentPage != null && _parentPage is PointsHub){ Title = "Passport"; }
			else{ Title = "Achievements"; }

			BackgroundColor = Color.Yellow;

			// The background image sits behind a scroll view with three equal-width columns, and
			// the first 170-unit row exists from the start.
			Content = new Grid
			{
				Margin = 0,
				HorizontalOptions = LayoutOptions.FillAndExpand,
				VerticalOptions = LayoutOptions.FillAndExpand,
                Children =
                {
				    new Image
				    {
				        Source = ImageSource.FromResource("Bravatec.Xamarin.Shell.Images.PointsSystem.background.jpg"),
				        VerticalOptions = LayoutOptions.FillAndExpand,
				        HorizontalOptions = LayoutOptions.FillAndExpand,
				        Aspect = Aspect.Fill
				    },

				    new ScrollView
				    {
				        Content = (
				            g_main = new Grid
				            {
				                Margin = 20,

				                ColumnDefinitions =
				                {
				                    new ColumnDefinition(){ Width = new GridLength(1, GridUnitType.Star) },
				                    new ColumnDefinition(){ Width = new GridLength(1, GridUnitType.Star) },
				                    new ColumnDefinition(){ Width = new GridLength(1, GridUnitType.Star) }
				                },
				                RowDefinitions =
				                {
				                    new RowDefinition(){ Height = new GridLength(170) },
				                }
				            })
				    }
                }
			};

			GridTap.Tapped += Tapped_Tapped;

			CheckAchievements();
		}

		void Tapped_Tapped(object sender, EventArgs e)
		{
			Grid g_Sender = (Grid)sender;

			// ClassId was set from the item's Id when the tile was built, so comparing string
			// forms finds that tile's item.
			var Info = l_Achievements.FirstOrDefault(f => f.Id.ToString() == g_Sender.ClassId);
			Navigation.PushAsync(new AchievementIndividual(dataManager, Options, Info));
		}

		async void CheckAchievements()
		{
			try
			{
				// Runs the API calls on a background thread, and each unlock alert is sent back to
				// the main thread.
				await Task.Run(async () =>
				{
					var (success, result) = await dataManager.api.CallApiAsync<List<AchievementItem>>("/v1/misc/CheckAchievements");
					if (success && result != null)
					{
						foreach (AchievementItem ai in result.ToList())
						{
							if (_parentPage != null && _parentPage is PointsHub) 
							{ 
								// Only a page opened from PointsHub adds unlocked values to its
								// total.
								PointsHub.i_TotalPoints += ai.Value; 
							}

							global::Xamarin.Forms.Device.BeginInvokeOnMainThread(() =>
							{
								DisplayAlert("Unlocked!", ai.Name + " - " + ai.Description, "OK");
							});
						}
					}

					// Loads the full list after the check, whether or not the check returned
					// anything.
					GetAchievements();
				});
			}
            catch (Exception){}
		}

		async void GetAchievements()
		{
			try
			{
				var (success, result) = await dataManager.api.CallApiAsync<List<AchievementItem>>("/v1/misc/GetAchievements");
				if (success && result != null)
				{
					GetAchievementsCompleted(result);
				}
			}
            catch (Exception){}
		}

		void GetAchievementsCompleted(List<AchievementItem> result)
		{
			l_Achievements = result;

			// This is a double so that dividing by 3 keeps the fraction, which the row test below
			// depends on.
			double i_Achievement = 0;
			int i_ColumnsTaken = 0;

			global::Xamarin.Forms.Device.BeginInvokeOnMainThread(() =>
			{
				foreach (AchievementItem ai in l_Achievements)
				{
					i_Achievement++;

					// Items 1 to 3 give 1/3, 2/3 and 1, none above one row, so they fill columns 0
					// to 2. Item 4 gives 1.33 > 1, which adds a row and resets the column to 0.
					// Item 7 gives 2.33 > 2 and starts the third row.
					if (i_Achievement / 3 > g_main.RowDefinitions.Count)
					{
						i_ColumnsTaken = 0;

						g_main.RowDefinitions.Add(new RowDefinition
						{
							Height = new GridLength(170)
						});
					}

					Grid g = new Grid
					{
						ClassId = ai.Id.ToString(), // UniqueId
						Padding = new Thickness(0, 10, 0, 10),
						RowDefinitions =
						{
							new RowDefinition(){ Height = new GridLength(1, GridUnitType.Star) },
							new RowDefinition(){ Height = new GridLength(68) },
						},
					};

					Image im_Icon = new Image()
					{
						Source = ImageSource.FromResource("Bravatec.Xamarin.Shell.Images.PointsSystem.stamp_lock.png"),
						VerticalOptions = LayoutOptions.Center,
						HorizontalOptions = LayoutOptions.Center,
						WidthRequest = 170,
						HeightRequest = 170
					};

					// Only an Achieved value of exactly 1 replaces the lock stamp with the item's
					// own icon.
					if (ai.Achieved == 1)
					{
						im_Icon.Source = "https://cdn.example/genericachievement/" + ai.CDN_Icon_Address;
					}

					// Names longer than 18 characters drop to font size 15 so they fit better in
					// the 68-unit row.
					Label lb_Name = new Label()
					{
						Text = ai.Name,
						VerticalTextAlignment = TextAlignment.Center,
						HorizontalTextAlignment = TextAlignment.Center,
						LineBreakMode = LineBreakMode.WordWrap,
						FontSize = ai.Name.Length > 18 ? 15 : 16,
						TextColor = Color.Black
					};

					g.Children.Add(im_Icon, 0, 0);
					g.Children.Add(lb_Name, 0, 1);

					// Each tile goes into the newest row at the next free column.
					g_main.Children.Add(g, i_ColumnsTaken, g_main.RowDefinitions.Count - 1);
                    i_ColumnsTaken++;

					g.GestureRecognizers.Add(GridTap);
				}
			});
		}
    }
}
