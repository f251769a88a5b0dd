/*
 * Shows one report value fetched from an API as a framed tile. The constructor shows a spinner and
 * starts GetData without awaiting it. GetData finds an "api" data source and an action that
 * carries an "id", builds the endpoint and "option" parameters, calls the API and pulls one column
 * from the result. DrawWidget then builds the title bar and a colour-coded value cell on the main
 * thread. Both the success path and the error path rebuild the shared grid g and swap Content from
 * the spinner to it.
 */
using Bravatec.Xamarin.Forms;
using FFImageLoading.Svg.Forms;
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using Bravatec.Xamarin.Forms.Classes.Interfaces;
using Bravatec.Core.Models.Api.Campus.Request;
using Bravatec.Core.Models.Api.Campus.List;
using Bravatec.Xamarin.Forms.Controls;


namespace Bravatec.Xamarin.Shell.Controls.Widgets
{
	public class ReportWidget : CustomFrame
	{
		DataManager dataManager;
		/// <summary>
		/// Resolved through DependencyService on first use of the IDataMethods property and cached
		/// here after that.
		/// </summary>
		IDataMethods iDataMethods;

		public IDataMethods IDataMethods
		{
			get
			{
				return iDataMethods ?? (iDataMethods = DependencyService.Get<IDataMethods>());
			}
		}


		ActivityIndicator ai_Loading;

		/// <summary>
		/// The constructor returns as soon as the spinner is set as Content; the fetched value
		/// replaces it later, when GetData finishes.
		/// </summary>
		public ReportWidget(DataManager dm, Bravatec.Core.Models.Api.Campus.Widget.Report widget)
		{
			dataManager = dm;

			ai_Loading = new ActivityIndicator()
			{
				HorizontalOptions = LayoutOptions.Center,
				VerticalOptions = LayoutOptions.Center,
				IsRunning = true,
				IsVisible = true,
				Color = dm.Options.ActivityIndicatorColor
			};

			Content = ai_Loading;

			GetData(widget);
		}

		/// <summary>
		/// One grid shared by the error path in GetData and by DrawWidget; each clears its
		/// children, rows and columns before rebuilding it.
		/// </summary>
		Grid g = new Grid();
		/// <summary>
		/// async void, so the caller cannot await it; failures thrown before DrawWidget is posted
		/// are turned into the message view in the catch block below.
		/// </summary>
		async void GetData(Core.Models.Api.Campus.Widget.Report widget)
		{

			try
			{
				var sources = widget.DataSource;
				var actions = widget.Action;

				// Only the first source whose Type is exactly "api" is used; other sources are
				// ignored.
				Core.Models.Api.Campus.DataSource ApiSource = sources.Where(w => w.Type == "api").FirstOrDefault();
				// The first action whose Properties include a Ref of "id" supplies the report id
				// appended to the endpoint.
				Core.Models.Api.Campus.List.Action updateAction = actions.Where(w => w.Properties != null && w.Properties.Any(a => a.Ref == "id")).FirstOrDefault();

				if (ApiSource != null)
				{
					if (ApiSource.Properties.Any(a => a.Ref == "endpoint") && updateAction != null)
					{
						// If the id value is not an integer, int.Parse throws and the catch block
						// shows the unavailable message.
						int id = int.Parse(updateAction.Properties.Where(w => w.Ref == "id").FirstOrDefault().Value.ToString());

						var endpoint = ApiSource.Properties.Where(w => w.Ref == "endpoint").First().Value.ToString();
						// Adds a slash only when one is missing, so "reports" and "reports/" with
						// id 5 both become "reports/5", and the call goes to "/v1/reports/5".
						endpoint = endpoint.EndsWith("/") ? endpoint + id.ToString() : endpoint + "/" + id.ToString();

						List<Variable> options = new List<Variable>();

						if (ApiSource.Properties.Any(w => w.Type == "option"))
						{
							// Each property of Type "option" becomes a request Variable with the
							// same Ref and Value and with Name set to that type string.
							foreach (var o in ApiSource.Properties.Where(w => w.Type == "option"))
							{
								options.Add(new Variable()
								{
									Ref = o.Ref,
									Value = o.Value,
									Name = o.Type
								});
							}
						}

						var (ok, data) = await dataManager.api.CallApiAsync<Newtonsoft.Json.Linq.JObject>("/v1/" + endpoint, RequestMethod.GET, options);

						if (ok && data != null)
						{
							// if we got data back, we need to adapt and figure out if its values or columns

							var targetkey = ApiSource.Properties.Where(a => a.Type == "target" && a.Ref == "target").FirstOrDefault();

							// The target property must match on both Type and Ref being "target";
							// its value names the column that GetColumnFromDataSet extracts from
							// the response.
							var columndata = IDataMethods.GetColumnFromDataSet(data, targetkey.Value.ToString());

							// DrawWidget creates views and assigns Content, so it is posted to the
							// main thread.
							Device.BeginInvokeOnMainThread(() =>
							{
								DrawWidget(columndata, widget);
							});
						}
					}
				}

			}
			catch (Exception e)
			{
				// Reuses g as a single star-sized cell that holds only the message label.
				g.Children.Clear();
				g.RowDefinitions.Clear();
				g.ColumnDefinitions.Clear();

				g.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(1, GridUnitType.Star) });
				g.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(1, GridUnitType.Star) });

				g.Children.Add(new Label()
				{
					Text = "The specified report data is currently unavailable." + "\n\n"
					+ "Please try again later.",
					VerticalOptions = LayoutOptions.Fill,
					HorizontalOptions = LayoutOptions.Fill,
					VerticalTextAlignment = TextAlignment.Center,
					HorizontalTextAlignment = TextAlignment.Center,
					FontSize = dataManager.Options.SecondaryTextSize,
					FontFamily = dataManager.Options.TextFamily
				});

				ai_Loading.IsRunning = false;
				ai_Loading.IsVisible = false;

				Content = g;
			}

		}


		void DrawWidget(object data, Core.Models.Api.Campus.Widget.Report widget)
		{
			// The shadow is turned on only on Android; the other frame settings apply on every
			// platform.
			HasShadow = Device.RuntimePlatform == Device.Android;
			BorderColor = dataManager.Options.LightGrey;
			CornerRadius = 3;
			Padding = new Thickness(0, 0);

			IsClippedToBounds = true;

			// PARENT GRID to center items
			if (g != null)
			{
				g.Children.Clear();
				g.RowDefinitions.Clear();
				g.ColumnDefinitions.Clear();

				// Row 0 is a fixed 60-unit title bar and row 1 takes the remaining height; both
				// outer columns have zero width, so column 1 holds the title.
				g.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(60, GridUnitType.Absolute) });
				g.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(1, GridUnitType.Star) });

				g.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(0, GridUnitType.Absolute) });
				g.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(1, GridUnitType.Star) });
				g.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(0, GridUnitType.Absolute) });

				// Title Bar

				Grid titleBar = new Grid()
				{
					VerticalOptions = LayoutOptions.Fill,
					HorizontalOptions = LayoutOptions.Fill
				};

				titleBar.RowDefinitions.Add(new RowDefinition()
				{
					Height = new GridLength(1, GridUnitType.Star)
				});

				titleBar.ColumnDefinitions.Add(new ColumnDefinition()
				{
					Width = new GridLength(1, GridUnitType.Auto)
				});

				titleBar.ColumnDefinitions.Add(new ColumnDefinition()
				{
					Width = new GridLength(60, GridUnitType.Absolute)
				});

				// Uses the value of the first Content entry whose Ref is "text" in any letter
				// case, and falls back to widget.Name if there is no such entry.
				titleBar.Children.Add(new Label()
				{
					Text = widget.Content == null || !widget.Content.Any(a => a.Ref != null && a.Ref.ToLower() == "text") ? widget.Name : widget.Content.Where(w => w.Ref != null && w.Ref.ToLower() == "text").FirstOrDefault().Value.ToString(),
					TextColor = dataManager.Options.DarkText,
					FontFamily = dataManager.Options.TextFamilyBold,
					FontSize = dataManager.Options.LargeTextSize,
					VerticalTextAlignment = TextAlignment.Center,
					Margin = new Thickness(10, 0),
					MaxLines = 2,
					LineBreakMode = LineBreakMode.TailTruncation
				}, 0, 0);

				if (widget.Content != null)
				{
					if (widget.Content.Any(a => a.Ref != null && a.Ref.ToLower() == "info"))
					{
						// The info icon and its tap target appear only when Content has an "info"
						// entry.
						titleBar.Children.Add(new CachedImageExtended()
						{
							Source = ImageSource.FromResource("Bravatec.Xamarin.Shell.Images.icon_complaint.png"),
							VerticalOptions = LayoutOptions.Center,
							HorizontalOptions = LayoutOptions.Center,
							Margin = 18,
							HeightRequest = 24,
							WidthRequest = 24,
							Aspect = Aspect.AspectFit
						}, 1, 0);

						// A transparent BoxView placed over the icon cell catches taps there and
						// shows the info value in an alert.
						titleBar.Children.Add(new BoxView()
						{
							VerticalOptions = LayoutOptions.Fill,
							HorizontalOptions = LayoutOptions.Fill,
							Color = Color.Transparent,
							GestureRecognizers = { new TapGestureRecognizer()
						{
							Command = new Command(() =>
							{
								var infoString = widget.Content.Where(w => w.Ref != null && w.Ref.ToLower() == "info").FirstOrDefault().Value.ToString();
								Application.Current.MainPage.DisplayAlert("Info", infoString, "OK");
							})
						} }
						}, 1, 0);

					}
				}

				g.Children.Add(titleBar, 1, 0);

				// DIVIDER LINE
				g.Children.Add(new BoxView()
				{
					Color = Color.FromHex("E9E8F1"),
					HeightRequest = 1,
					VerticalOptions = LayoutOptions.End
				}, 0, 3, 0, 1);

				Grid numberItems = new Grid()
				{
					Margin = new Thickness(0, 0),
					RowSpacing = 0
				};

				numberItems.RowDefinitions.Add(new RowDefinition()
				{
					Height = new GridLength(1, GridUnitType.Star)
				});

				numberItems.ColumnDefinitions.Add(new ColumnDefinition()
				{
					Width = new GridLength(1, GridUnitType.Star)
				});

				BoxView numberItemBg = new BoxView()
				{
					VerticalOptions = LayoutOptions.Fill,
					HorizontalOptions = LayoutOptions.Fill,
					Margin = 10,
					CornerRadius = 4
				};

				Label numberItemText = new Label()
				{
					FontFamily = dataManager.Options.TextFamily,
					FontSize = 30,
					BackgroundColor = Color.Transparent,
					VerticalOptions = LayoutOptions.Center,
					HorizontalOptions = LayoutOptions.Center,
					HorizontalTextAlignment = TextAlignment.Center,
					VerticalTextAlignment = TextAlignment.Center
				};

				decimal dataValue;

				// The value's string form decides the styling: numeric text gets threshold colours
				// and rounding, anything else is shown unchanged in grey on white.
				if (decimal.TryParse(data.ToString(), out dataValue))
				{
					// Below 70 uses the first colour pair, from 70 up to but not including 90 the
					// second, and 90 or more the third; for example 89.99 gets the second pair and
					// 90 the third.
					if (dataValue < 70)
					{
						numberItemBg.Color = Color.FromHex("fbeae7");
						numberItemText.TextColor = Color.FromHex("d82c0d");
					}
					else if (dataValue < 90)
					{
						numberItemBg.Color = Color.FromHex("fdf6e7");
						numberItemText.TextColor = Color.FromHex("efa611");
					}
					else
					{
						numberItemBg.Color = Color.FromHex("eaf3ed");
						numberItemText.TextColor = Color.FromHex("2d864b");
					}

					// Rounds to two decimals, so 72.456 becomes "72.46"; a "label" Content value
					// is then appended directly, with no separator.
					string itemText = Math.Round(dataValue, 2).ToString();

					if (widget.Content != null && widget.Content.Any(a => a.Ref != null && a.Ref.ToLower() == "label"))
					{
						itemText += widget.Content.Where(a => a.Ref != null && a.Ref.ToLower() == "label").FirstOrDefault().Value.ToString();
					}

					numberItemText.Text = itemText;

				}
				else
				{
					numberItemBg.Color = Color.White;
					numberItemText.TextColor = dataManager.Options.DarkerGrey;
					string itemText = data.ToString();

					if (widget.Content != null && widget.Content.Any(a => a.Ref != null && a.Ref.ToLower() == "label"))
					{
						itemText += widget.Content.Where(a => a.Ref != null && a.Ref.ToLower() == "label").FirstOrDefault().Value.ToString();
					}

					numberItemText.Text = itemText;
				}

				// Order matters: the background goes in first and the text over it, so the text
				// stays visible.
				numberItems.Children.Add(numberItemBg);
				numberItems.Children.Add(numberItemText);

				BoxView tap = new BoxView()
				{
					VerticalOptions = LayoutOptions.Fill,
					HorizontalOptions = LayoutOptions.Fill,
					Color = Color.Transparent
				};

				tap.GestureRecognizers.Add(new TapGestureRecognizer()
				{
					Command = new Command(() =>
					{
						Bravatec.Xamarin.Shell.Controls.Widgets.Tile.TileAction(widget.Name, widget.Action, dataManager, 0);
					})
				});

				
				// Added last so the transparent box sits on top and receives taps anywhere over
				// the value cell.
				numberItems.Children.Add(tap);


				// Spans all three columns of row 1 so the value area uses the full width of the
				// frame.
				g.Children.Add(numberItems, 0, 3, 1, 2);

				ai_Loading.IsRunning = false;
				ai_Loading.IsVisible = false;

				Content = g;

			}

		}
	}

}
