/*
 * Loads one news item's comments from the API, draws them in a scrolling list, and lets the user
 * post, amend and delete comments and @-tag colleagues in them. The constructor shows a spinner
 * and starts getComments, which fetches on a background task and queues DrawPage on the main
 * thread; DrawPage rebuilds the whole layout whenever the comment list changes.
 * E_Comment_TextChanged works out where each edit happened, keeps the offsets in l_actualTags in
 * step through orderActualTags and removeTag, and opens the people picker when an '@' is typed. On
 * posting, getFullCommentWithJson turns tags into inline {muid,tagid,label} markers;
 * FormatTaggedComment turns them back into tappable spans, and removeJson strips them when a
 * comment is edited.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Net;

using Xamarin.Forms;

using Bravatec.Xamarin.Shell.Controls;

using Bravatec.Xamarin.Forms;
using Bravatec.Xamarin.Forms.Controls;
using Bravatec.Xamarin.Forms.Menu;

using Bravatec.Core.Models.Api.News;
using Bravatec.Core.Models.Sql.Tables;
using Newtonsoft.Json.Linq;

#endregion


namespace Bravatec.Xamarin.Shell
{
	/// <summary>
	/// Keeps all UI and tag-tracking state in fields, because the handlers that DrawPage and
	/// AddComment attach read and write the same fields across separate events.
	/// </summary>
	public class NewsCommentsPage : MenuContainerPage
	{
		#region Private Attributes

		/// <summary>
		/// Supplies the options (colours, fonts, flags), the current MultiUser and the api client
		/// used for every request on this page.
		/// </summary>
		private DataManager DataManager;

		private ScrollView
			sv_Main;

		private ActivityIndicator
			aILoader;

		private Label
			lbl_Comments;

		/// <summary>
		/// Holds the comments last received from the server or updated locally; DrawPage rebuilds
		/// the list from this field alone.
		/// </summary>
		private List<TaggedNewsComment> l_NewsComments = new List<TaggedNewsComment>();
		/// <summary>
		/// The parent page: its l_ItemsToDraw entry for this news item gets CommentsNo adjusted
		/// after a post or delete, and its b_IsNewsViewer flag grants delete rights in AddComment.
		/// </summary>
		private DrawNews n_NewsParentPage;
		private NewsWithReadFlag n_NewsItem;
		/// <summary>
		/// Set in Acp_toTagUsers_ItemSelected and btn_Comment_Clicked; orderActualTags declares a
		/// local of the same name that shadows this field.
		/// </summary>
		private bool changed = false;
		private EditorAutoHeight e_Comment;
		/// <summary>
		/// A single recognizer is shared by every comment's profile BoxView; Tap_Tapped reads the
		/// tapped BoxView's ClassId as the commenter's user id.
		/// </summary>
		private TapGestureRecognizer tap = new TapGestureRecognizer();
		private AutoCompletePickerAmended acp_toTagUsers;
		private Button btn_Comment;
		/// <summary>
		/// Holds the last search text longer than two characters; SearchUsersForTags only runs
		/// while its query still equals this value.
		/// </summary>
		private string s_TagSearch;
		/// <summary>
		/// Search results are appended here and cleared after a successful post; ItemSelected looks
		/// up the chosen id here to get the full name.
		/// </summary>
		private List<commentUsers> l_SelectableUsers = new List<commentUsers>();
		private List<commentUsers> l_SelectedUsers = new List<commentUsers>();

		/// <summary>
		/// position is the index in e_Comment.Text where the latest edit happened, as computed by
		/// E_Comment_TextChanged, and is read by ItemSelected and removeTag; tagid is read only by
		/// populateTags.
		/// </summary>
		private int tagid = 1,
			position;
		/// <summary>
		/// Maps user id to the marker string built by populateTags; only the first entry per id is
		/// kept, and removeJson clears it.
		/// </summary>
		private Dictionary<int, string> tagsDictionary = new Dictionary<int, string>();
		private string commentWithMuid = "";
		/// <summary>
		/// Tags currently in the editor text. s_pos is the index of the '@' and e_pos is the index
		/// of the tag's last character; tagid -1 marks a tag added in this session that has not
		/// been numbered yet.
		/// </summary>
		private List<taggedUser> l_actualTags = new List<taggedUser>();
		private BoxView bv_Spacer;
		private StackLayout sl;
		private Grid g_Layout;
		/// <summary>
		/// The comment whose options menu was opened last; the profile, edit and delete actions use
		/// it, and btn_Comment_Clicked uses it to choose between an amend and a new post.
		/// </summary>
		private TaggedNewsComment clickedComment;
		private ScrollView sv;
		/// <summary>
		/// Maps user id to the "Name - Position - Site" text shown in the picker; each search
		/// replaces it.
		/// </summary>
		private Dictionary<int, string> toTagDictionary = new Dictionary<int, string>();
		private Grid g_Content;
		private BoxView bv_PopupOverlay;
		private Grid g_TagPopover;
		private Grid g_PeoplePicker;
		private Label lbl_noResults;
		/// <summary>
		/// True while the editor is being filled with an existing comment, so E_Comment_TextChanged
		/// does not open the picker for an '@' inside it.
		/// </summary>
		private bool editComment;
		/// <summary>
		/// AddComment recomputes this for each comment row it builds.
		/// </summary>
		private bool b_AbilityToDeleteComments;

		/// <summary>
		/// Debounces Tap_Tapped; a timer resets it one second after a tap.
		/// </summary>
		private bool b_Tapped;


		#endregion


		#region Public and Private Methods

		/// <summary>
		/// The spinner is the whole content until DrawPage replaces it; getComments is started
		/// without being awaited, so the constructor returns before any data arrives.
		/// </summary>
		public NewsCommentsPage(DataManager dataManager, DrawNews NewsParentPage, NewsWithReadFlag NewsItem, Label lbl) : base(false)
		{
			this.DataManager = dataManager;
			n_NewsParentPage = NewsParentPage;
			n_NewsItem = NewsItem;
			lbl_Comments = lbl;			
			this.sv_Main = new ScrollView
			{
				Padding = 0,
				VerticalOptions = LayoutOptions.FillAndExpand
			};
			this.aILoader = new ActivityIndicator
			{
				HorizontalOptions = LayoutOptions.Center,
				VerticalOptions = LayoutOptions.Center,
				IsRunning = true,
				IsVisible = true,
				Color = dataManager.Options.ActivityIndicatorColor,
			};

			this.Content = this.aILoader;

			if (this.DataManager.Options.BackgroundImage != null)
			{
				this.BackgroundImageSource = this.DataManager.Options.BackgroundImage;
			}

			this.BackgroundColor = this.DataManager.Options.PageBackground;

			this.Title = HelperMethods.GetTranslationText("Comments", this.DataManager);

			#region Navigation

			NavigationPage.SetHasBackButton(this, this.DataManager.Options.ShowNavbarButtons);
			NavigationPage.SetHasNavigationBar(this, this.DataManager.Options.ShowNavBarMenu);			

			#endregion

			// Subscribed once here, because the same recognizer instance is reused for every
			// comment row across redraws.
			tap.Tapped += Tap_Tapped;
			getComments();
		}

		/// <summary>
		/// Runs the GET on a thread-pool task. IncludeTags=true makes the server return each
		/// comment's Tags, which FormatTaggedComment needs. If the call fails or throws, nothing is
		/// drawn and the spinner stays up.
		/// </summary>
		private async void getComments()
		{
			await Task.Run(async () => {
			try
			{
				(bool b_Result, List<TaggedNewsComment> l_Comments) = await this.DataManager.api.CallApiAsync<List<TaggedNewsComment>>("/v2/news/" + n_NewsItem.NewsId.ToString() + "/comment?IncludeTags=true", RequestMethod.GET);
				if (b_Result)
				{
					l_NewsComments = l_Comments;
					// DrawPage creates views, so it is queued onto the main thread instead of
					// running on the pool thread.
					Device.BeginInvokeOnMainThread(() => DrawPage());
				}
			}
			catch (Exception) { }
			});
		}

		/// <summary>
		/// Rebuilds the whole page from l_NewsComments on every call, with new editor, picker and
		/// button instances whose handlers are attached again. The layout has three rows: the
		/// comment list, the entry area and the Post button.
		/// </summary>
		private void DrawPage()
		{
			g_Layout = new Grid
			{
				BackgroundColor = DataManager.Options.PageBackground,
			};

			// Row 0 takes the remaining height; rows 1 and 2 start at 50 units. Row 1 is resized
			// later by the editor focus handlers and when an '@' is typed.
			g_Layout.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
			g_Layout.RowDefinitions.Add(new RowDefinition { Height = new GridLength(50, GridUnitType.Absolute) });
			g_Layout.RowDefinitions.Add(new RowDefinition { Height = new GridLength(50, GridUnitType.Absolute) });

			this.sl = new StackLayout
			{
				Padding = 5,
				Spacing = 0,
			};

			// Comments marked Active false, as the delete action does, are skipped; the rest are
			// drawn oldest first, each followed by a one-unit separator line.
			foreach (TaggedNewsComment n_TC in l_NewsComments.Where(w => w.Active != false).OrderBy(o => o.CommentDate))
			{
				AddComment(Commenter: n_TC.Commenter, CommentDate: n_TC.CommentDate, Comments:
						n_TC.Comments, NewComment: false, i_MuId: n_TC.MultiUserId, i_NewsCommentId: n_TC.NewsCommentsId, l_Tags:n_TC.Tags);

				BoxView bv_LineSeparator = new BoxView
				{
					BackgroundColor = this.DataManager.Options.DarkGrey,
					HeightRequest = 1,
					VerticalOptions = LayoutOptions.End,
					HorizontalOptions = LayoutOptions.FillAndExpand
				};
				sl.Children.Add(bv_LineSeparator);
			}

			// Rows: the editor (0), the no-results label (1) and the people picker (2).
			Grid g_ScrollView = new Grid
			{
				Padding = 8,
				BackgroundColor = this.DataManager.Options.PageBackground,
				ColumnSpacing = 8				
			};
			g_ScrollView.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
			g_ScrollView.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });
			g_ScrollView.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });
			g_ScrollView.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });

			e_Comment = new EditorAutoHeight
			{
				BackgroundColor = Color.White,
				TextColor = this.DataManager.Options.DarkText,
				Placeholder = "Write a comment, use the @ symbol to tag colleagues",
				PlaceholderColor = Color.LightGray,
				FontSize = 14,
				MaxLength = 500,
				AutomationId = "nws_TypeCommentEntry",
			};
			
			e_Comment.TextChanged += E_Comment_TextChanged;
			
			e_Comment.Completed += (object sender, EventArgs e) =>
			{
			};			
			// On iOS, focusing the editor enlarges row 1 according to the comment count: 450 for
			// more than one comment, 525 for one, 800 for none.
			e_Comment.Focused += (object sender, FocusEventArgs e) =>
			{
				if (Device.RuntimePlatform == "iOS")
				{
					if (l_NewsComments.Count > 1)
						g_Layout.RowDefinitions[1].Height = new GridLength(450, GridUnitType.Absolute);
					else if (l_NewsComments.Count == 1)
						g_Layout.RowDefinitions[1].Height = new GridLength(525, GridUnitType.Absolute);
					else
						g_Layout.RowDefinitions[1].Height = new GridLength(800, GridUnitType.Absolute);
				}
			};
			// When the picker is hidden, unfocusing shrinks row 1: on iOS heights up to 150 get 10
			// added and taller ones give 150 (80 → 90, 145 → 155, 200 → 150); other platforms use
			// 120.
			e_Comment.Unfocused += (object sender, FocusEventArgs e) =>
			{
				double d_entryHeight = e_Comment.Height;
				if (!acp_toTagUsers.IsVisible)
				{
					if (Device.RuntimePlatform == "iOS")
					{
						g_Layout.RowDefinitions[1].Height = new GridLength(d_entryHeight > 150 ? 150 : d_entryHeight + 10, GridUnitType.Absolute);
					}
					else
						g_Layout.RowDefinitions[1].Height = new GridLength(120, GridUnitType.Absolute);
				}
			};
			g_ScrollView.Children.Add(e_Comment, 0, 0);

			// Emptied on every redraw, along with the rest of the old editor state.
			l_SelectedUsers.Clear();

			this.acp_toTagUsers = new AutoCompletePickerAmended(this.DataManager.Options, true, null, "search for your colleagues")
			{
				IsVisible = false,
			};
			// Starts at height 0; the tag handlers set it to 40 while the picker is open, or to
			// the result-list height.
			g_PeoplePicker = new Grid()
			{
				HeightRequest = 0,
				BackgroundColor = this.DataManager.Options.Transparent
			};
			g_PeoplePicker.Children.Add(acp_toTagUsers);
			g_ScrollView.Children.Add(g_PeoplePicker, 0, 2);
			acp_toTagUsers.TextChanged += Acp_toTagUsers_TextChanged;
			acp_toTagUsers.ItemSelected += Acp_toTagUsers_ItemSelected;
			lbl_noResults = new Label()
			{
				IsVisible = false,
				FontFamily = this.DataManager.Options.TextFamily,
				FontSize = this.DataManager.Options.PrimaryTextSize,
				TextColor = this.DataManager.Options.PlaceholderTextColour
			};
			g_ScrollView.Children.Add(lbl_noResults, 0, 1);

			btn_Comment = new BackgroundButton()
			{
				Text = HelperMethods.GetTranslationText("Post", this.DataManager),
				BackgroundColor = this.DataManager.Options.ButtonBackground,
				TextColor = this.DataManager.Options.ButtonText,
				FontSize = this.DataManager.Options.SecondaryTextSize,
				CornerRadius = this.DataManager.Options.MainButtonBorders,
				FontFamily = this.DataManager.Options.TextFamily,
				WidthRequest = 100,
				AutomationId = "nws_AddCmntBtn",
				Margin = new Thickness(3),
			};

			btn_Comment.Clicked += btn_Comment_Clicked;

			// Added after all the comments, so sl always ends with the last separator followed by
			// this spacer; AddComment relies on that when it inserts at Count - 2.
			this.bv_Spacer = new BoxView
			{
				HeightRequest = 1,
				BackgroundColor = this.DataManager.Options.Transparent
			};

			sl.Children.Add(bv_Spacer);
			
			g_Layout.Children.Add(this.btn_Comment, 0, 2);

			sv = new ScrollView
			{
				Content = sl,
			};

			var sv_CommentEntry = new ScrollView
			{
				Content = g_ScrollView,
			};			

			// No row is given, so the comment list goes in row 0.
			g_Layout.Children.Add(this.sv);
			g_Layout.Children.Add(sv_CommentEntry, 0, 1);
			// The spinner spans rows 0 and 1, so it covers the list and the entry area while a
			// post is in progress.
			g_Layout.Children.Add(aILoader, 0, 1, 0, 2);

			g_Content = new Grid
			{
				HorizontalOptions = LayoutOptions.FillAndExpand,
				VerticalOptions = LayoutOptions.FillAndExpand,
			};
			g_Content.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
			g_Content.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
						
			// With a background image, the layout grids are made transparent so the image shows
			// through.
			if (DataManager.Options.PageBackgroundImageSource != null)
			{
				g_Content.Children.Add(new Image
				{
					Source = DataManager.Options.PageBackgroundImageSource,
					Aspect = Aspect.AspectFill,
				});
				g_ScrollView.BackgroundColor = Color.Transparent;
				g_Layout.BackgroundColor = Color.Transparent;
			}

			g_Content.Children.Add(g_Layout);
			
			// Tags popup
			bv_PopupOverlay = new BoxView
			{
				HorizontalOptions = LayoutOptions.FillAndExpand,
				VerticalOptions = LayoutOptions.FillAndExpand,
				BackgroundColor = Color.FromRgba(0, 0, 0, 0.5),
				IsVisible = false
			};
			// Tapping the dimmed overlay closes both the overlay and the tag popover.
			bv_PopupOverlay.GestureRecognizers.Add(new TapGestureRecognizer
			{
				Command = new Command(() =>
				{
					g_TagPopover.IsVisible = false;
					bv_PopupOverlay.IsVisible = false;
				})
			});
			g_Content.Children.Add(bv_PopupOverlay);
			// A 260 by 100 card: column 0 (100 wide) shows a circle with initials, and column 1
			// (160 wide) shows name, position and site in rows weighted 5:2:3.
			g_TagPopover = new Grid
			{
				HeightRequest = 100,
				WidthRequest = 260,
				BackgroundColor = Color.Transparent,
				HorizontalOptions = LayoutOptions.Center,
				VerticalOptions = LayoutOptions.Center,
				IsVisible = false,
			};
			g_TagPopover.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(100) });
			g_TagPopover.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(160) });

			g_TagPopover.RowDefinitions.Add(new RowDefinition { Height = new GridLength(5, GridUnitType.Star) });
			g_TagPopover.RowDefinitions.Add(new RowDefinition { Height = new GridLength(2, GridUnitType.Star) });
			g_TagPopover.RowDefinitions.Add(new RowDefinition { Height = new GridLength(3, GridUnitType.Star) });

			g_TagPopover.Children.Add(new BoxView
			{
				VerticalOptions = LayoutOptions.FillAndExpand,
				HorizontalOptions = LayoutOptions.Fill,
				BackgroundColor = Color.White,				
				CornerRadius = 4,				
			}, 0, 2, 0, 3);

			g_TagPopover.Children.Add(new BoxView
			{
				VerticalOptions = LayoutOptions.Center,
				HorizontalOptions = LayoutOptions.Center,
				BackgroundColor = Color.FromHex("152835"),
				CornerRadius = 40,
				HeightRequest = 80,
				WidthRequest = 80,
				Margin = new Thickness(10)
			}, 0, 1, 0, 3);
			// The four Labels must keep this order: FormatTaggedComment fills them by index among
			// the Label children as initials, name, position and site.
			g_TagPopover.Children.Add(new Label
			{
				VerticalOptions = LayoutOptions.CenterAndExpand,
				VerticalTextAlignment = TextAlignment.Center,
				FontFamily = this.DataManager.Options.TextFamilyBold,
				FontSize = this.DataManager.Options.LargeTextSize,
				HorizontalOptions = LayoutOptions.Fill,
				HorizontalTextAlignment = TextAlignment.Center,
				Margin = new Thickness(10),
				TextColor = Color.White,
			}, 0, 1, 0, 3);

			g_TagPopover.Children.Add(new Label
			{
				VerticalOptions = LayoutOptions.CenterAndExpand,
				VerticalTextAlignment = TextAlignment.Center,
				FontFamily = this.DataManager.Options.TextFamilyBold,
				FontSize = this.DataManager.Options.PrimaryTextSize,
				HorizontalOptions = LayoutOptions.Fill,
				Margin = new Thickness(5, 5, 5, 0),
				MaxLines = 2,
			}, 1, 0);

			g_TagPopover.Children.Add(new Label
			{
				VerticalOptions = LayoutOptions.CenterAndExpand,
				VerticalTextAlignment = TextAlignment.Start,
				FontFamily = this.DataManager.Options.TextFamily,
				FontSize = this.DataManager.Options.PrimaryTextSize,
				HorizontalOptions = LayoutOptions.Fill,
				Margin = new Thickness(5, 0),
				MaxLines = 1,
			}, 1, 1);

			g_TagPopover.Children.Add(new Label
			{
				VerticalOptions = LayoutOptions.CenterAndExpand,
				VerticalTextAlignment = TextAlignment.Start,
				FontFamily = this.DataManager.Options.TextFamily,
				FontSize = this.DataManager.Options.PrimaryTextSize,
				HorizontalOptions = LayoutOptions.Fill,
				Margin = new Thickness(5, 0, 5, 5),
				MaxLines = 1,
			}, 1, 2);

			// Added after the overlay so that it draws above it.
			g_Content.Children.Add(g_TagPopover);
			this.Content = g_Content;

			aILoader.IsRunning = false;
			aILoader.IsVisible = false;
		}

		private void Acp_toTagUsers_ItemSelected(object sender, AutoCompleteItemSelectedEventArgs e)
		{
			try
			{
				lbl_noResults.IsVisible = false;
				changed = true;

				populateTags(l_SelectableUsers.Where(w => w.multiuserId == e.Id).FirstOrDefault());

				string s_fullName = "";
				s_fullName = l_SelectableUsers.Where(w => w.multiuserId == e.Id).FirstOrDefault().fullName;
				string s_almostFullText = s_fullName;
				s_almostFullText = s_fullName.Insert(0, "@");
				// When the character at position is already '@', only the name is inserted;
				// otherwise "@" is put in front of the name.
				if (e_Comment.Text.Length == 0 || e_Comment.Text.ToString()[position] != '@')
				{
					s_fullName = s_fullName.Insert(0, "@");
				}
				// Each user can be tagged once per comment; a second selection only clears the
				// picker and shows an alert.
				if (!l_actualTags.Exists(w => w.multiuserId == e.Id))
				{
					l_actualTags.Add(new taggedUser()
					{
						order = l_actualTags.Count,
						multiuserId = e.Id,
						tagText = s_almostFullText,
						s_pos = position,
						e_pos = position + s_almostFullText.Length - 1,
						tagid = -1
					});

					string s_ChosenTagged = "";
					if (e_Comment.Text.ToString()[position] == '@')
					{
						// When the character before the '@' is also '@', the name goes in at
						// position; otherwise it goes in just after the '@'.
						if (position > 0 && e_Comment.Text.ToString()[position - 1] == '@')
						{
							s_ChosenTagged = e_Comment.Text.Insert(position, s_fullName);
						}
						else
							s_ChosenTagged = e_Comment.Text.Insert(position + 1, s_fullName);
					}
					else
						s_ChosenTagged = e_Comment.Text.Insert(position, s_fullName);
					// Runs before the text is replaced so that earlier tags sharing the new tag's
					// start are shifted by its length; setting Text then fires
					// E_Comment_TextChanged, which rescans every offset.
					orderActualTags(b_justAdded: true);
					e_Comment.Text = s_ChosenTagged;
					
					l_SelectedUsers.Add(l_SelectableUsers.Where(w => w.multiuserId == e.Id).FirstOrDefault());

					acp_toTagUsers.Clear();
					acp_toTagUsers.Text = "";
					acp_toTagUsers.EntryPlaceHolder = "search for your colleagues";

					acp_toTagUsers.Unfocus();
					// Closes the picker and refocuses the editor so the user can keep typing after
					// the inserted name.
					Device.BeginInvokeOnMainThread(() => g_PeoplePicker.HeightRequest = 40);
					acp_toTagUsers.IsVisible = false;
					lbl_noResults.Text = "";
					lbl_noResults.IsVisible = false;
					e_Comment.Focus();

					changed = false;
				}
				else
				{
					acp_toTagUsers.Clear();
					acp_toTagUsers.Text = "";
					acp_toTagUsers.EntryPlaceHolder = "search for your colleagues";
					Device.BeginInvokeOnMainThread(async () => {
						lbl_noResults.Text = "";
						lbl_noResults.IsVisible = false;
						await DisplayAlert("Can't tag user", "This user has already been tagged", "OK");
					});					
				}
			}
			catch (Exception)
			{
				// Something went wrong, item selected might be null
			}
		}

		/// <summary>
		/// Unsubscribes while it runs so that its own writes to the picker do not re-enter it. A
		/// search starts only for more than two characters: "Ann" searches, while "An" clears the
		/// result list.
		/// </summary>
		private void Acp_toTagUsers_TextChanged(object sender, AutoCompleteTextChangedEventArgs e)
		{
			acp_toTagUsers.TextChanged -= Acp_toTagUsers_TextChanged;
			if (e.NewTextValue.ToString() == " " || e.NewTextValue.ToString() == "")
			{
				acp_toTagUsers.EntryPlaceHolder = "search for your colleagues";				
			}
			if (e.NewTextValue.Length > 2)
			{
				s_TagSearch = e.NewTextValue;
				SearchUsersForTags(e.NewTextValue);
				acp_toTagUsers.Unfocus();
			}
			else
				acp_toTagUsers.ItemSource = null;
			acp_toTagUsers.TextChanged += Acp_toTagUsers_TextChanged;
		}

		/// <summary>
		/// Sets position to the first index where old and new text differ. For an insertion this is
		/// the first new character ("Hi " → "Hi @" gives 3). For a deletion it is one before the
		/// first removed character ("Hi @" → "Hi " gives 3 - 1 = 2). Equal-length changes and the
		/// first change (null old text) leave it at 0.
		/// </summary>
		private void E_Comment_TextChanged(object sender, TextChangedEventArgs e)
		{
			e_Comment.TextChanged -= E_Comment_TextChanged;
			position = 0;
			foreach (char c in e.OldTextValue != null && e.OldTextValue.Length < e.NewTextValue.Length ? e.OldTextValue.ToString() : "")
			{
				if (c == e.NewTextValue.ToString()[position] && e.NewTextValue.Length > 0)
				{
					position++;
				}
				else
					break;
			}
			foreach (char c in e.OldTextValue != null && e.OldTextValue.Length > e.NewTextValue.Length ? e.NewTextValue.ToString() : "")
			{
				if (c == e.OldTextValue.ToString()[position] && e.OldTextValue.Length > 0)
				{
					position++;
				}
				else
					break;
			}
			position -= e.OldTextValue != null && e.OldTextValue.Length > e.NewTextValue.Length ? 1 : 0;
			
			// Rescans the text so that every tag's s_pos and e_pos follow the shifted text before
			// the overlap checks below use them.
			if(l_actualTags.Count>0)
			{
				orderActualTags(b_justAdded: false);
			}
			
			// For a tag spanning 3..10, typing at index 5 matches; typing at 10 does not, because
			// e_pos is excluded here.
			if (e.OldTextValue != null && e.OldTextValue.Length < e.NewTextValue.Length && l_actualTags.Count > 0 && l_actualTags.Where(w => position >= w.s_pos && position < w.e_pos).Any())
			{
				// User is trying to edit the tagged text, remove the tag
				removeTag(e.OldTextValue, e.NewTextValue, true);
			}
			
			try
			{
				// still deleting tagged text
				if (e.OldTextValue != null && e.OldTextValue.Length > e.NewTextValue.Length)
				{
					// Every deletion goes through removeTag, which deletes the whole tag when
					// position falls inside one.
					removeTag(e.OldTextValue.ToString(), e.NewTextValue.ToString(), false);
					// Deleting an '@' closes the picker that typing it would have opened.
					if (lastDeletedChar(e.OldTextValue.ToString(), e.NewTextValue.ToString()) == '@')
					{
						acp_toTagUsers.IsVisible = false;
						lbl_noResults.IsVisible = false;
						e_Comment.Focus();
						acp_toTagUsers.Unfocus();
					}
				}
				// An '@' at the edit position opens the picker and enlarges row 1 to 420, or to
				// 500 on iOS; editComment stops this while an existing comment is being loaded.
				if (e_Comment.Text.Length >= 1 && !editComment)
				{
					if (e_Comment.Text.ToString()[position] == '@')
					{ 
						g_PeoplePicker.HeightRequest = 40;
						acp_toTagUsers.IsVisible = true;
						e_Comment.Unfocus();
						acp_toTagUsers.Focus();
						g_Layout.RowDefinitions[1].Height = new GridLength(420, GridUnitType.Absolute);
						
						if (Device.RuntimePlatform == "iOS")
						{
							g_Layout.RowDefinitions[1].Height = new GridLength(500, GridUnitType.Absolute);
						}
					}
				}
				// editComment clears on the first change that has an old text, so it suppresses
				// only the text written when an edit starts.
				if (e.OldTextValue != null && editComment == true)
					editComment = false;
			}
			catch (Exception) { }

			// Resubscribed only here, so the e_Comment.Text writes made by removeTag during this
			// handler do not fire it again.
			e_Comment.TextChanged += E_Comment_TextChanged;
			return;
		}

		/// <summary>
		/// Ignores empty or whitespace-only text apart from resetting row 1 to 120. Otherwise it
		/// disables the button and shows the spinner, and each API call is waited for with
		/// Task.Run(...).Result before the next step runs; success paths and ShowPostFailed
		/// re-enable the button.
		/// </summary>
		private void btn_Comment_Clicked(object sender, EventArgs e)
		{
			g_Layout.RowDefinitions[1].Height = new GridLength(120, GridUnitType.Absolute);
			if (!String.IsNullOrWhiteSpace(e_Comment.Text))
			{
				btn_Comment.IsEnabled = false;
				DataManager.RecordActivity((int)ActivityTypes.Click2, "News - Comments Page - Submit Button");
				aILoader.IsRunning = true;
				aILoader.IsVisible = true;
				// Stays null for a new post; the amend check below sets it to the edited comment's
				// id.
				int? NewsID = null;
				int MuId = this.DataManager.MultiUser.MultiUserId;
				changed = false;
				// An edit counts only while the button reads "Submit Amend". Otherwise clickedComment
				// is cleared, so a comment picked from the menu but not edited is never
				// overwritten.
				if (this.btn_Comment.Text == HelperMethods.GetTranslationText("Submit Amend", this.DataManager) && clickedComment != null)
				{
					NewsID = clickedComment.NewsCommentsId;
					MuId = clickedComment.MultiUserId;

				}
				else
					clickedComment = null;

				// Amend path: a comment with id 0 is sent whole to the v1 POST endpoint, and any
				// other id goes through the v2 comment-and-tag PATCH.
				if (clickedComment != null)
				{
					if (clickedComment.NewsCommentsId == 0)
					{
						// add a comment
						clickedComment.Comments = StringExtentions.ConvertUnicode(StringExtentions.EncodeNonAsciiCharacters(e_Comment.Text));
						(bool b_Success, IdObj l_Id) = Task.Run(async () => await this.DataManager.api.CallApiAsync<IdObj>("/v1/news/Comment", RequestMethod.POST, clickedComment)).Result;
						if (b_Success)
							AddNewsCommentCompleted(l_Id);
					}
					else
					{
						var x = new NewsComments_View
						{
							NewsId = n_NewsItem.NewsId,
							MultiUserId = MuId,
							Comments = StringExtentions.ConvertUnicode(StringExtentions.EncodeNonAsciiCharacters(e_Comment.Text)),
							Commenter = this.DataManager.MultiUser.Firstname + " " + this.DataManager.MultiUser.Surname,
							Active = true,
							CommentDate = DateTime.Now,
							NewsCommentsId = NewsID.HasValue ? NewsID.Value : 0  //id will be returned by api and used in Amend/Delete news
						};
						// This is the same list object as clickedComment.Tags, so the additions
						// below and the Clear after success change that comment's Tags as well.
						List<News_Tag> l_NewsTags = clickedComment.Tags;
						// New tags are numbered after the server's current tag id: a returned 3
						// makes them 4, 5 and so on. If the call fails, numbering starts at 1.
						int s = 1;
						try
						{
							(bool b_Success, int i_TagId) = Task.Run(async () => await this.DataManager.api.CallApiAsync<int>("/v2/news/" + n_NewsItem.NewsId.ToString() + "/comment/" + clickedComment.NewsCommentsId.ToString() + "/tag/id", RequestMethod.GET)).Result;
							if (b_Success)
							{
								s = i_TagId + 1;
							}
						}
						catch (Exception) { }
						int Count = l_NewsTags.Count > 0 ? l_NewsTags[0].Tag_Id : 1;
						bool newTags = false;
						// Marks a change when a stored tag's user is no longer among the editor's
						// tags.
						foreach (News_Tag nt in clickedComment.Tags)
						{
							if (!l_actualTags.Exists(w => w.multiuserId == nt.Target_Id))
							{
								newTags = true;
							}
						}

						if (l_actualTags.Count >= l_NewsTags.Count)
						{
							int cID = 0;

							foreach (taggedUser user in l_actualTags)
							{
								// Tags added in this session, or for users not among the stored
								// tags, get the next number s and a new News_Tag. cID advances
								// with the loop, so l_actualTags[cID] is the current user.
								if (user.tagid == -1 || !l_NewsTags.Exists(w => w.Target_Id == user.multiuserId))
								{
									l_actualTags[cID].tagid = s;
									News_Tag news_Tag = new News_Tag
									{
										Object_Id = -1,
										Object_Table_Id = 242,// 242 news_item_comment
										Target_Id = user.multiuserId,
										Target_Type_Id = 2,//  2 multiuser
										Tag_Id = s,
										Active = true,
										Name = user.tagText.Remove(0,1)
									};
									if (!l_NewsTags.Contains(news_Tag))
									{
										l_NewsTags.Add(news_Tag);
									}
									s++;
									newTags = true;
								}
								cID++;
								Count++;
							}
						}
						try
						{
							// A true newTags makes getFullCommentWithJson first drop stored tags
							// that no longer match an editor tag.
							string fullComment = getFullCommentWithJson(e_Comment.Text, l_NewsTags, newTags);
							fullComment = fullComment.Replace("javascript:", "");
							fullComment = fullComment.EncodeNonAsciiCharacters().ConvertUnicode();
							CommentPost cp = new CommentPost
							{
								Comment = fullComment,
								Tags = l_NewsTags
							};
							(bool i_success, List<TaggedNewsComment> l_Comments) = Task.Run(async () =>
								await this.DataManager.api.CallApiAsync<List<TaggedNewsComment>>("/v2/news/" + n_NewsItem.NewsId.ToString() + "/commentandtag/" + clickedComment.NewsCommentsId.ToString(), RequestMethod.PATCH, cp)).Result;

							if (i_success)
							{
								l_NewsComments = l_Comments;
								Device.BeginInvokeOnMainThread(() => DrawPage());
								// Clears the current editor right away; the queued DrawPage then
								// replaces it with a new empty one.
								e_Comment.Text = "";
								btn_Comment.IsEnabled = true;
								btn_Comment.Text = HelperMethods.GetTranslationText("Post", this.DataManager);
								l_SelectableUsers.Clear();
								l_SelectedUsers.Clear();
								l_actualTags.Clear();
								l_NewsTags.Clear();
								editComment = false;
							}
							else
								ShowPostFailed();
						}
						catch (Exception)
						{
							ShowPostFailed();
						}
					}
				}
				else
				{
					// Used only by the v1 PATCH branch below.
					var x = new NewsComments_View
					{
						NewsId = n_NewsItem.NewsId,
						MultiUserId = MuId,
						Comments = StringExtentions.ConvertUnicode(StringExtentions.EncodeNonAsciiCharacters(e_Comment.Text)),						
						Commenter = this.DataManager.MultiUser.Firstname + " " + this.DataManager.MultiUser.Surname,
						Active = true,
						CommentDate = DateTime.Now,
						NewsCommentsId = NewsID.HasValue ? NewsID.Value : 0  //id will be returned by api and used in Amend/Delete news
					};
					if (NewsID == 0 || NewsID == default(int?))
					{				
						// Tags are numbered from 1 in l_actualTags order, which orderActualTags
						// keeps sorted by position in the text.
						List<News_Tag> l_NewsTags = new List<News_Tag>();
						int s = 1;
						foreach (taggedUser user in l_actualTags)
						{
							News_Tag news_Tag = new News_Tag
							{
								Object_Id = -1,
								Object_Table_Id = 242, // 242 news_item_comment
								Target_Id = user.multiuserId,
								Target_Type_Id = 2, // 2 multiuser
								Tag_Id = s,
								Active = true,
								Name = (user.tagText.Remove(0, 1))
							};
							l_NewsTags.Add(news_Tag);
							s++;
						}
						
						try
						{
							// Passing false keeps every tag; markers replace the "@Name" texts
							// only when the tag and editor-tag counts match.
							string fullComment = getFullCommentWithJson(e_Comment.Text, l_NewsTags, false);
							fullComment = fullComment.Replace("javascript:", "");
							fullComment = fullComment.EncodeNonAsciiCharacters().ConvertUnicode();
							CommentPost cp = new CommentPost
							{
								Comment = fullComment,
								Tags = l_NewsTags
							};
							(bool i_success, List<TaggedNewsComment> l_Comments) = Task.Run(async () =>
								await this.DataManager.api.CallApiAsync<List<TaggedNewsComment>>("/v2/news/" + n_NewsItem.NewsId.ToString() + "/commentandtag", RequestMethod.POST, cp)).Result;
							if (i_success)
							{
								l_NewsComments = l_Comments;
								Device.BeginInvokeOnMainThread(() => DrawPage());
								e_Comment.Text = "";
								btn_Comment.IsEnabled = true;
								btn_Comment.Text = HelperMethods.GetTranslationText("Post", this.DataManager);
								l_SelectableUsers.Clear();
								l_SelectedUsers.Clear();
								l_actualTags.Clear();
								l_NewsTags.Clear();
							}
							else
								ShowPostFailed();
						}
						catch (Exception)
						{
							ShowPostFailed();
						}
					}					
					else
					{
						(bool b_Success, IdObj l_Id) = Task.Run(async () => await this.DataManager.api.CallApiAsync<IdObj>("/v1/news/Comment?Active=1", RequestMethod.PATCH, x)).Result;
						if (b_Success)
							AddNewsCommentCompleted(l_Id);
					}
				}
				// The parent's comment count changes only for new posts (NewsID null) on a
				// NewsListViewItem with a parent page; errors in this update are ignored.
				if (n_NewsItem is NewsListViewItem &&  NewsID == default(int?) && n_NewsParentPage is object)
				{
					try
					{
						int? CommNo = n_NewsParentPage.l_ItemsToDraw.Single(s => s.NewsId == n_NewsItem.NewsId).CommentsNo;
						// A null count becomes 1, and any other count goes up by one.
						if (CommNo == null)
							n_NewsParentPage.l_ItemsToDraw.Single(s => s.NewsId == n_NewsItem.NewsId).CommentsNo = 1;
						else
							n_NewsParentPage.l_ItemsToDraw.Single(s => s.NewsId == n_NewsItem.NewsId).CommentsNo = CommNo + 1;
						n_NewsParentPage.UpdateComments("CommentsNo");
						// Uses the singular word only when the count is exactly 1.
						lbl_Comments.Text = n_NewsParentPage.l_ItemsToDraw.Single(s => s.NewsId == n_NewsItem.NewsId).CommentsNo + " " + (n_NewsParentPage.l_ItemsToDraw.Single(s => s.NewsId == n_NewsItem.NewsId).CommentsNo == 1 ? HelperMethods.GetTranslationText("comment", this.DataManager) : HelperMethods.GetTranslationText("comments", this.DataManager));
					}
					catch 
					{
					}
				}
			}
		}

		/// <summary>
		/// Restores the button and hides the spinner; the alert is not awaited.
		/// </summary>
		private void ShowPostFailed()
		{
			btn_Comment.IsEnabled = true;
			aILoader.IsRunning = false;
			aILoader.IsVisible = false;
			DisplayAlert(HelperMethods.GetTranslationText("Oops", this.DataManager) + "!", HelperMethods.GetTranslationText("Something went wrong. Please try again", this.DataManager), "OK");
		}

		/// <summary>
		/// Handles the v1 endpoints that return an IdObj, where only an Id above 0 counts as
		/// success. An amend replaces the text of clickedComment in place; a new post adds a local
		/// comment with empty Tags. The page is then redrawn on the main thread.
		/// </summary>
		private void AddNewsCommentCompleted(IdObj l_Id)
		{
			try
			{
				if (l_Id is object && l_Id.Id > 0)
				{
					Device.BeginInvokeOnMainThread(() =>
					{
						if (clickedComment != null)
						{
							l_NewsComments.Remove(clickedComment);
							// Stores the editor text as typed, without tag markers.
							clickedComment.Comments = StringExtentions.ConvertUnicode(e_Comment.Text);
							l_NewsComments.Add(clickedComment);
							clickedComment = null;
						}
						else
						{
							l_NewsComments.Add(new TaggedNewsComment
							{
								Comments = StringExtentions.ConvertUnicode(e_Comment.Text),
								Commenter = this.DataManager.MultiUser.Firstname + " " + this.DataManager.MultiUser.Surname,
								CommentDate = DateTime.Now,
								NewsCommentsId = l_Id.Id,
								NewsId = n_NewsItem.NewsId,
								MultiUserId = this.DataManager.MultiUser.MultiUserId,
								Tags = new List<News_Tag>()
							});
						}
						DrawPage();
						e_Comment.Text = "";
						btn_Comment.IsEnabled = true;
						btn_Comment.Text = HelperMethods.GetTranslationText("Post", this.DataManager);
						l_SelectableUsers.Clear();
						l_SelectedUsers.Clear();
					});
				}
				else
				{
					Device.BeginInvokeOnMainThread(() =>
					{
						DisplayAlert(HelperMethods.GetTranslationText("Oops", this.DataManager) + "!", HelperMethods.GetTranslationText("Something went wrong. Please try again", this.DataManager), "OK");
					});
				}
			}
			catch (Exception ex)
			{
				Device.BeginInvokeOnMainThread(() =>
				{
					DisplayAlert(HelperMethods.GetTranslationText("Error", this.DataManager), ex.Message, "OK");
				});
			}
		}

		/// <summary>
		/// Builds one comment row and adds it to sl. The row's ClassId holds the comment id, which
		/// the options menu and the tag popover use to find it. Delete and edit rights go to news
		/// viewers, the comment's author, the news item's creator and users whose Admin is 1.
		/// </summary>
		private void AddComment(string Commenter, DateTime CommentDate, string Comments, bool NewComment, int i_MuId, int i_NewsCommentId, List<News_Tag> l_Tags)
		{
			if (n_NewsParentPage.b_IsNewsViewer || i_MuId == this.DataManager.MultiUser.MultiUserId || n_NewsItem.CreateId == this.DataManager.MultiUser.MultiUserId  || (this.DataManager.MultiUser.Admin.HasValue && this.DataManager.MultiUser.Admin.GetValueOrDefault() == 1))
			{
				b_AbilityToDeleteComments = true;
			}
			else
			{
				b_AbilityToDeleteComments = false;
			}
			Grid gComment = new Grid
			{
				Padding = 8,
				BackgroundColor = Color.White,
				ColumnSpacing = 14,
				ClassId = i_NewsCommentId.ToString()
			};
			gComment.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(1, GridUnitType.Star) });
			// The 50-wide second column exists only when the options icon will be shown.
			if (DataManager.Options.ShowNewsCommentMore && b_AbilityToDeleteComments)
			{
				gComment.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(50, GridUnitType.Absolute) });
			}
			gComment.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });

			StackLayout sl_FullComment = new StackLayout
			{
				Orientation = StackOrientation.Vertical,
				Spacing = 0,
				Children =
				{
					new Label
					{
						HorizontalOptions = LayoutOptions.Start,
						Text = Commenter,
						TextColor = this.DataManager.Options.DarkText,
						FontSize = this.DataManager.Options.SecondaryTextSize,
						FontAttributes = FontAttributes.Bold,
						FontFamily = this.DataManager.Options.TextFamilyBold
					},
					new Label
					{
						Text = CommentDate.ToString("dd/MM/yy HH:mm"),
						TextColor = this.DataManager.Options.DarkText,
						FontSize = this.DataManager.Options.SmallTextSize,
						HorizontalOptions = LayoutOptions.Start,
						FontFamily = this.DataManager.Options.TextFamily
					},
				},
			};

			gComment.Children.Add(sl_FullComment);

			// Turns "<br />" into newlines before the tag markers are parsed.
			Comments = Comments.Replace("<br />", "\n");
			// Placing this in row 1 makes the Grid add a second row below the name and date.
			gComment.Children.Add(new Label
			{
				VerticalOptions = LayoutOptions.Center,
				FormattedText = FormatTaggedComment(Comments, l_Tags, i_NewsCommentId),
				TextColor = this.DataManager.Options.DarkText,
				FontSize = this.DataManager.Options.PrimaryTextSize,
				FontFamily = this.DataManager.Options.TextFamily
			}, 0, 1);

			// A transparent BoxView over the name and date whose ClassId is the commenter's user
			// id, so a tap on it opens that user's profile.
			BoxView bv_Profile = new BoxView
			{
				BackgroundColor = Color.Transparent,
				VerticalOptions = LayoutOptions.FillAndExpand,
				HorizontalOptions = LayoutOptions.FillAndExpand,
				ClassId = i_MuId.ToString(),
			};
			gComment.Children.Add(bv_Profile);
			bv_Profile.GestureRecognizers.Add(tap);

			// Profile taps are disabled when ShowNewsCommentMore is off.
			if (!DataManager.Options.ShowNewsCommentMore)
			{
				bv_Profile.GestureRecognizers.Remove(tap);
			}

			// With NewComment true the row goes two places from the end, before the last separator
			// and the trailing spacer; DrawPage always passes false and appends.
			if (NewComment)
				this.sl.Children.Insert(this.sl.Children.Count - 2, gComment);
			else
				this.sl.Children.Add(gComment);

			if (b_AbilityToDeleteComments)
			{
				Grid g_MoreOptions = new Grid { Margin = new Thickness(0) };
				g_MoreOptions.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
				g_MoreOptions.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
				g_MoreOptions.VerticalOptions = LayoutOptions.Center;				

				TapGestureRecognizer tgr = new TapGestureRecognizer();

				tgr.Tapped += async (object sender, EventArgs e) =>
				{
					acp_toTagUsers.IsVisible = false;
					lbl_noResults.IsVisible = false;
					btn_Comment.Text = HelperMethods.GetTranslationText("Post", this.DataManager);
					BoxView bv = (BoxView)sender;
					// Looks the comment up by the tapped BoxView's ClassId; when nothing matches,
					// each action shows the "Saving comment in progress" notice instead.
					clickedComment = l_NewsComments.FirstOrDefault(f => f.NewsCommentsId.ToString() == bv.ClassId);
					// The author gets profile, edit and delete; others get profile and delete.
					// HidePersonalProfile removes the profile option from either list.
					string[] s_Options = new List<string> { HelperMethods.GetTranslationText("View Personal Profile", this.DataManager), HelperMethods.GetTranslationText("Edit Comment", this.DataManager), HelperMethods.GetTranslationText("Delete Comment", this.DataManager) }.ToArray();
					if (this.DataManager.HidePersonalProfile == true)
					{
						s_Options = new List<string> { HelperMethods.GetTranslationText("Edit Comment", this.DataManager), HelperMethods.GetTranslationText("Delete Comment", this.DataManager) }.ToArray();
					}
					if (clickedComment != null && this.DataManager.MultiUser.MultiUserId != clickedComment.MultiUserId)
					{
						s_Options = new List<string> { HelperMethods.GetTranslationText("View Personal Profile", this.DataManager), HelperMethods.GetTranslationText("Delete Comment", this.DataManager) }.ToArray();
						if (this.DataManager.HidePersonalProfile == true)
						{
							s_Options = new List<string> { HelperMethods.GetTranslationText("Delete Comment", this.DataManager) }.ToArray();
						}
					}

					// The choice is matched against the same translated strings used to build the
					// list, so both places must use the same keys.
					string s_action = await DisplayActionSheet(HelperMethods.GetTranslationText("Options", this.DataManager), HelperMethods.GetTranslationText("Cancel", this.DataManager), null, s_Options);

					if (s_action == HelperMethods.GetTranslationText("View Personal Profile", this.DataManager))
					{
						if (clickedComment != null)
						{
							await this.Navigation.PushAsync(new UserProfile(this.DataManager, clickedComment.MultiUserId, this));
						}
						else
							await this.DisplayAlert(HelperMethods.GetTranslationText("Notice", this.DataManager), HelperMethods.GetTranslationText("Saving comment in progress. Please try again", this.DataManager), "OK");
					}
					else if (s_action == HelperMethods.GetTranslationText("Edit Comment", this.DataManager))
					{
						if (clickedComment != null)
						{
							editComment = true;
							acp_toTagUsers.Clear();
							acp_toTagUsers.IsVisible = false;
							lbl_noResults.IsVisible = false;
							// removeJson turns the markers back into "@Name" and refills
							// l_actualTags. editComment is set first so the resulting TextChanged
							// does not open the picker.
							e_Comment.Text = removeJson(clickedComment.Comments.ConvertUnicode(), clickedComment);
							e_Comment.Focus();
							// btn_Comment_Clicked treats a post as an amend only while the button
							// shows this text.
							btn_Comment.Text = HelperMethods.GetTranslationText("Submit Amend", this.DataManager);
						}
						else
							await this.DisplayAlert(HelperMethods.GetTranslationText("Notice", this.DataManager), HelperMethods.GetTranslationText("Saving comment in progress. Please try again", this.DataManager), "OK");

					}
					else if (s_action == HelperMethods.GetTranslationText("Delete Comment", this.DataManager))
					{
						if (clickedComment != null)
						{
							if (!await DisplayAlert(HelperMethods.GetTranslationText("Notice", this.DataManager), HelperMethods.GetTranslationText("Are you sure that you want to delete", this.DataManager) + "?", HelperMethods.GetTranslationText("Yes", this.DataManager), HelperMethods.GetTranslationText("Cancel", this.DataManager)))
								return;
							// Active is set to false on the local object before it is sent to the
							// ?Active=0 PATCH.
							clickedComment.Active = false;
							(bool b_Success, IdObj l_Id) = Task.Run(async () => await this.DataManager.api.CallApiAsync<IdObj>("/v1/news/Comment?Active=0", RequestMethod.PATCH, clickedComment)).Result;
							if (b_Success)
							{
								if (l_Id is object)
								{
									l_NewsComments.Remove(clickedComment);
									// Decrements the parent's count and clamps it at 0.
									n_NewsParentPage.l_ItemsToDraw.Single(s => s.NewsId == n_NewsItem.NewsId).CommentsNo--;
									if (n_NewsParentPage.l_ItemsToDraw.Single(s => s.NewsId == n_NewsItem.NewsId).CommentsNo < 0)
									{
										n_NewsParentPage.l_ItemsToDraw.Single(s => s.NewsId == n_NewsItem.NewsId).CommentsNo = 0;
									}
									n_NewsParentPage.UpdateComments("CommentsNo");
									// Always uses the plural word here, even for a count of 1.
									lbl_Comments.Text = n_NewsParentPage.l_ItemsToDraw.Single(s => s.NewsId == n_NewsItem.NewsId).CommentsNo.ToString() + " " + HelperMethods.GetTranslationText("comments", this.DataManager);
									Device.BeginInvokeOnMainThread(() =>
									{
										DrawPage();
									});
								}
								else
								{
									Device.BeginInvokeOnMainThread(() =>
									{
										DisplayAlert(HelperMethods.GetTranslationText("Oops", this.DataManager) + "!", HelperMethods.GetTranslationText("Something went wrong. Please try again", this.DataManager), "OK");
									});
								}
							}
						}
						else
							await this.DisplayAlert(HelperMethods.GetTranslationText("Notice", this.DataManager), HelperMethods.GetTranslationText("Saving comment in progress. Please try again", this.DataManager), "OK");
					}
				};
				CachedImageExtended i_MoreInfo = new CachedImageExtended
				{
					Source = ImageSource.FromResource("Bravatec.Xamarin.Shell.Images.MoreIcon.png"),
					HorizontalOptions = LayoutOptions.Center,
					DownsampleToViewSize = true,
					VerticalOptions = LayoutOptions.Center,
					Aspect = Aspect.AspectFill,
					WidthRequest = 30
				};

				g_MoreOptions.Children.Add(i_MoreInfo, 0, 0);

				BoxView GR_MoreOptions = new BoxView
				{
					BackgroundColor = Color.Transparent,
					HorizontalOptions = LayoutOptions.Fill,
					VerticalOptions = LayoutOptions.Fill,
					ClassId = i_NewsCommentId.ToString(),
					GestureRecognizers =
							{
								tgr
							},
					AutomationId = "nws_CmntInfo",

				};


				g_MoreOptions.Children.Add(GR_MoreOptions, 0, 0);
				gComment.Children.Add(g_MoreOptions, 1, 0);

				// Without ShowNewsCommentMore the options icon is removed again, so the menu is
				// unreachable.
				if (!this.DataManager.Options.ShowNewsCommentMore)
				{
					gComment.Children.Remove(g_MoreOptions);
				}
			}
		}

		/// <summary>
		/// Opens the tapped commenter's profile, reading the user id from the BoxView's ClassId.
		/// Taps are ignored while b_Tapped is set, and an id that does not parse or is not positive
		/// causes no navigation. PushAsync is not awaited.
		/// </summary>
		private void Tap_Tapped(object sender, EventArgs e)
		{
			BoxView bv = (BoxView)sender;
			if (!b_Tapped && !this.DataManager.HidePersonalProfile)
			{
				b_Tapped = true;

				int i_res = 0;
				int.TryParse(bv.ClassId, out i_res);
				if (i_res > 0)
				{
					if (!DataManager.Options.ShowNewsCommentMore)
					{
						return;
					}
					this.Navigation.PushAsync(new UserProfile(this.DataManager, i_res, this));
				}
				Device.StartTimer(TimeSpan.FromSeconds(1), () =>
				{
					b_Tapped = false;
					return false;
				});
			}
		}

		private FormattedString FormatTaggedComment(string comment, List<News_Tag> Tags, int CommentId)
		{
			FormattedString formattedString = new FormattedString();
			try
			{
				string[] split = comment.Split('{');
				for (int i = 0; i < split.Length; i++)
				{
					string part = split[i];
					if (part.Contains("}"))
					{
						int index = part.IndexOf('}');
						string Tag = part.Substring(0, index);

						// Keeps only the text after the closing brace.
						part = part.Substring(index).Remove(0, 1);

						JToken parsedJson = JToken.Parse("{" + Tag + "}");
						bool IsTag = false;
						News_Tag SelectedTag = null;
						int muid = 0;
						int.TryParse(parsedJson["muid"].ToString(), out muid);

						string tagText = "";
						Color tagColor = DataManager.Options.DarkText;
						// A marker counts as a tag only when its muid matches a user-type tag
						// (Target_Type_Id 2) of this comment; otherwise it is shown verbatim,
						// braces included.
						if (muid > 0 && Tags.Exists(t => t.Target_Type_Id == 2 && t.Target_Id == muid))
						{
							SelectedTag = Tags.FirstOrDefault(t => t.Target_Type_Id == 2 && t.Target_Id == muid);
							tagText = "@" + SelectedTag.Name;
							IsTag = true;
							tagColor = Color.FromHex("0075C9");
						}
						else
						{
							tagText = "{" + Tag + "}";
						}

						var taggedtap = new TapGestureRecognizer
						{
							Command = new Command(() =>
								{
									if (IsTag)
									{
										var allComments = sl.Children.Where(t => t is Grid && t.ClassId == CommentId.ToString());
										var coords = GetScreenCoords(allComments.FirstOrDefault());

										string[] namesplit = SelectedTag.Name.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
										// "Ann Marie Lee" gives "A L", "Ann" gives "A", and an
										// empty name gives "".
										string initials = namesplit.Count() > 1 ? namesplit[0].Substring(0, 1) + " " + namesplit[namesplit.Count() - 1].Substring(0, 1) : namesplit.Count() == 1 ? namesplit[0].Substring(0, 1) : "";
										List<View> labels = g_TagPopover.Children.Where(t => t is Label).ToList();
										((Label)labels[0]).Text = initials;
										((Label)labels[1]).Text = !string.IsNullOrWhiteSpace(SelectedTag.Name) ? SelectedTag.Name : "";
										((Label)labels[2]).Text = !string.IsNullOrWhiteSpace(SelectedTag.Position) ? SelectedTag.Position : "";
										((Label)labels[3]).Text = !string.IsNullOrWhiteSpace(SelectedTag.SiteName) ? SelectedTag.SiteName : "";
										bv_PopupOverlay.IsVisible = true;
										g_TagPopover.IsVisible = true;
									}
								})
						};

						string addComment = part;
						// Text after a tag is HTML-decoded and "<br>" becomes a newline, the same
						// as for text without tags below.
						addComment = System.Net.WebUtility.HtmlDecode(addComment);
						addComment = addComment.Replace("<br>", "\n");
						formattedString.Spans.Add(new Span
						{
							Text = tagText,
							TextColor = tagColor,							
							FontSize = this.DataManager.Options.PrimaryTextSize,
							FontFamily = DataManager.Options.TextFamily,
							GestureRecognizers =
							{
							taggedtap
							}
						});
						formattedString.Spans.Add(new Span
						{
							Text = addComment,
							TextColor = this.DataManager.Options.DarkText,
							FontSize = this.DataManager.Options.PrimaryTextSize,
							FontFamily = DataManager.Options.TextFamily
						});
					}
					else
					{
						part = System.Net.WebUtility.HtmlDecode(part);
						part = part.Replace("<br>", "\n");
						// Split removed the '{', so every part after the first gets it back.
						formattedString.Spans.Add(new Span
						{
							Text = (i > 0 ? ("{") : "") + part,
							TextColor = this.DataManager.Options.DarkText,
							FontSize = this.DataManager.Options.PrimaryTextSize,
							FontFamily = DataManager.Options.TextFamily
						});
					}
				}

				return formattedString;
			}
			catch (Exception)
			{
				formattedString.Spans.Add(new Span
				{
					Text = System.Net.WebUtility.HtmlDecode(comment),
					TextColor = this.DataManager.Options.DarkText,
					FontSize = this.DataManager.Options.PrimaryTextSize,
					FontFamily = DataManager.Options.TextFamily
				});
				return formattedString;
			}
		}

		private class commentUsers
		{
			public int multiuserId;
			public string fullName;
		}

		/// <summary>
		/// One tag in the editor text: tagText is "@" plus the name, and order is renumbered from 1
		/// after sorting.
		/// </summary>
		private class taggedUser
		{
			public string tagText;
			public int multiuserId;
			public int order;
			public int s_pos;
			public int e_pos;
			public int tagid;
		}

		/// <summary>
		/// The offset at which a tag's text was found in the editor text.
		/// </summary>
		private class tagPos
		{
			public int pos;
			public string tagText;
		}

		/// <summary>
		/// Searches only while query is still the latest text. If the news item has any
		/// assignments, it searches the assigned users (page size 6); otherwise it searches all
		/// users and keeps the first 6. Results are appended to l_SelectableUsers and replace
		/// toTagDictionary. Any exception goes to APIFaultMessage.
		/// </summary>
		private async void SearchUsersForTags(string query)
		{
			lbl_noResults.IsVisible = false;
			lbl_noResults.Text = "";
			if (query == s_TagSearch)
			{
				try
				{
					bool b_SearchAll = true;
					(bool b_result, Resultset resultset) = await this.DataManager.api.CallApiAsync<Resultset>("/v2/news/" + n_NewsItem.NewsId + "/assignments");
					if (b_result)
					{
						if (resultset.Summary.Total_Count > 0)
						{
							b_SearchAll = false;
						}
						if (!b_SearchAll)
						{
							List<Assignment> l_assignments = new List<Assignment>();
							(_, resultset) = await this.DataManager.api.CallApiAsync<Resultset>("/v2/news/" + n_NewsItem.NewsId + "/assignments?pagesize=6&searchterm=" + query);
							if (resultset.Items is object && resultset.Items.Count > 0)
								l_assignments = resultset.Items.Cast<Assignment>().ToList();
							toTagDictionary = new Dictionary<int, string>();
							foreach (Assignment assignment in l_assignments)
							{
								l_SelectableUsers.Add(new commentUsers
								{
									multiuserId = (int)assignment.EmployeeId.Value,
									fullName = assignment.Firstname + " " + assignment.Surname
								});
								string s_AssignedUser = assignment.Firstname + " " + assignment.Surname +
									(assignment.EmployeePosition.Description != "" && assignment.EmployeePosition.Description != null ? " - " + assignment.EmployeePosition.Description : "") +
									(assignment.EmployeeSite.Name != "" && assignment.EmployeeSite.Name != null ? " - " + assignment.EmployeeSite.Name : "");
								// Dictionary.Add throws on a repeated id; the catch then reports
								// an API fault.
								toTagDictionary.Add((int)assignment.EmployeeId.Value, s_AssignedUser);
							}
						}
						else
						{
							(bool b_Return, List<MultiUserSummary> l_MUS) = Task.Run(async () =>
								  await this.DataManager.api.CallApiAsync<List<MultiUserSummary>>("/v1/misc/Search/MultiUsers?SearchTerm="
							  + query + "&MultiId=" + this.DataManager.MultiUser.MultiId, RequestMethod.GET)).Result;
							if (b_Return)
							{
								toTagDictionary = new Dictionary<int, string>();

								foreach (MultiUserSummary user in l_MUS.Take(6))
								{
									l_SelectableUsers.Add(new commentUsers
									{
										multiuserId = user.MultiUserId,
										fullName = user.FullName,
									});
									var fullName = user.FullName + (user.Position != "" && user.Position != null ? " - " + user.Position : "") +
										(user.SiteName != "" && user.SiteName != null ? " - " + user.SiteName : "");
									toTagDictionary.Add(user.MultiUserId, fullName);
								}
							}
						}

						// With no results, the label explains why and is shown only while the
						// picker is open.
						if (toTagDictionary.Count == 0)
						{
							if (!b_SearchAll)
							{
								lbl_noResults.Text = "No results found, the user you have searched for may not have this news item assigned to them.";
							}
							else
								lbl_noResults.Text = "No results found";

							if (acp_toTagUsers.IsVisible)
							{
								lbl_noResults.IsVisible = true;
								g_PeoplePicker.HeightRequest = 40;
							}
						}
						Device.BeginInvokeOnMainThread(() =>
						{
							acp_toTagUsers.ItemSource = toTagDictionary;
							if (toTagDictionary.Count > 0)
							{
								// The result list gets 400 units of height on Android and 250
								// elsewhere.
								g_PeoplePicker.HeightRequest = Device.RuntimePlatform == "Android" ? 400 : 250;
								if (Device.RuntimePlatform == "Android")
								{
									Device.BeginInvokeOnMainThread(async () =>
									{
										await Task.Delay(500);
									});
								}
							}
						});
					}
				}
				catch (Exception) 
				{
					this.DataManager.APIFaultMessage("Misc/Search");
				}
			}
		}

		private void populateTags(commentUsers user)
		{
			// Builds a marker with a space after each comma, while getFullCommentWithJson and
			// removeJson use markers without spaces.
			string TagsString = "{muid:" + user.multiuserId.ToString() + ", tagid:" + tagid.ToString() + ", label:\"@" + user.fullName + "\"}";
			if (!tagsDictionary.ContainsKey(user.multiuserId))
			{
				tagsDictionary.Add(user.multiuserId, TagsString);
			}
		}

		private string getFullCommentWithJson(string comment, List<News_Tag> tags, bool edit)
		{
			int i_count = tags.Count();

			if (edit)
			{
				List<News_Tag> l_tags = new List<News_Tag>();
				for (int i = 0; i < i_count; i++)
				{
					// In edit mode, stored tags without an editor tag that has the same "@Name",
					// user and tag id are dropped; this is why the amend path first gives new tags
					// their number.
					if (!l_actualTags.Exists(e => e.tagText == "@" + tags[i].Name && e.multiuserId == tags[i].Target_Id && e.tagid == tags[i].Tag_Id))
					{
						l_tags.Add(tags[i]);
					}
				}
				foreach (News_Tag user in l_tags)
				{
					tags.Remove(user);
				}
			}
			List<string> l_LeftOverComments = new List<string>();
			if (l_actualTags.Count == tags.Count)
			{
				for (int i = 0; i < l_actualTags.Count; i++)
				{
					string nameToRemove = l_actualTags[i].tagText;
					string repFormat = "{muid:" + tags[i].Target_Id.ToString() + ",tagid:" + tags[i].Tag_Id.ToString() + ",label:\"@" + tags[i].Name + "\"}";
					// Each search starts after the previous marker, because the processed prefix
					// is moved into l_LeftOverComments; a tag text that is not found makes Remove
					// throw, and the callers' catch shows the failure alert.
					int index = comment.IndexOf(nameToRemove);
					comment = comment.Remove(index, nameToRemove.Length);
					comment = comment.Insert(index, repFormat);
					l_LeftOverComments.Add(comment.Substring(0, index + repFormat.Length));
					comment = comment.Remove(0, index + repFormat.Length);
				}

				string fullComment = "";
				foreach (string str in l_LeftOverComments)
				{
					fullComment += str;
				}
				fullComment += comment;
				return fullComment;
			}
			return comment;
		}

		/// <summary>
		/// Returns the old text's character at the first index where the two texts differ, or ' '
		/// when none differs; "Hi @" against "Hi " gives '@'.
		/// </summary>
		private char lastDeletedChar(string oldText, string newText)
		{
			char c = ' ';
			for (int index = 0; index < oldText.Length; index++)
			{
				if (newText.Length > index && oldText[index] == newText[index])
				{ }
				else
				{
					c = oldText[index];
					break;
				}
			}
			return c;
		}

		private void removeTag(string oldText, string newText, bool midText)
		{
			try
			{
				if (l_actualTags is object || l_actualTags.Count >= 1)
				{
					int cursorPos = position;
					int i_Index = -1;
					string stringAfterCursor = newText.Substring(cursorPos);
					List<tagPos> l_tagPos = new List<tagPos>();
					foreach (taggedUser user in l_actualTags)
					{
						if (oldText.Contains(user.tagText))
						{
							int index = oldText.IndexOf(user.tagText);
							l_tagPos.Add(new tagPos
							{
								pos = index,
								tagText = user.tagText
							});
						}
					}
					if (l_tagPos.Count >= 1)
					{
						for (int i = 0; i < l_tagPos.Count; i++)
						{
							int start = l_tagPos[i].pos;
							int end = l_tagPos[i].pos + l_tagPos[i].tagText.Length;
							if (cursorPos >= start && cursorPos < end)
							{
								i_Index = i;
								e_Comment.Text = oldText;
								if (oldText.Length - newText.Length > 1)
								{
									e_Comment.Text = oldText.Remove(start, l_tagPos[i].tagText.Length - 1);
								}
								if (!midText)
								{
									e_Comment.Text = oldText.Remove(start, l_tagPos[i].tagText.Length);
								}
								else
								{
									e_Comment.Text = oldText.Remove(start, Math.Min(l_tagPos[i].tagText.Length + 1, oldText.Length - start));
								}
							}
						}
					}
					// i_Index indexes l_tagPos and is applied to l_actualTags; the two line up
					// when every tag was found in oldText.
					if (i_Index != -1)
					{
						l_actualTags.Remove(l_actualTags[i_Index]);
						if (l_actualTags.Count > 0)
						{
							for (int i = 0; i < l_actualTags.Count; i++)
							{
								l_actualTags[i].order = i + 1;
							}
						}
					}
				}
			}
			catch (Exception) { }
		}

		private string removeJson(string withJsonComment, TaggedNewsComment tnc)
		{
			tagsDictionary.Clear();
			l_actualTags.Clear();
			withJsonComment = withJsonComment.Trim();
			withJsonComment = StringExtentions.EncodeNonAsciiCharacters(withJsonComment);
			withJsonComment = HelperMethods.StripUniCodeFromString(withJsonComment);
			withJsonComment = WebUtility.HtmlDecode(withJsonComment);
			withJsonComment = withJsonComment.Replace("<br>", " ");
			foreach (News_Tag user in tnc.Tags)
			{
				string repFormat = "{muid:" + ((int)user.Target_Id).ToString() + ",tagid:" + user.Tag_Id.ToString() + ",label:\"@" + user.Name + "\"}";
				repFormat = WebUtility.HtmlDecode(repFormat);
				if (withJsonComment.Contains(repFormat))
				{
					l_actualTags.Add(new taggedUser
					{
						tagText = "@" + user.Name,
						multiuserId = (int)user.Target_Id,
						order = user.Tag_Id,
						s_pos = 0,
						e_pos = 0,
						tagid = user.Tag_Id
					});
					withJsonComment = withJsonComment.Replace(repFormat.ToString(), "@" + user.Name);
				}
			}
			return withJsonComment;
		}

		/// <summary>
		/// With b_justAdded, the last tag is the new one, and any earlier tag with the same start,
		/// plus those after it, moves by the new tag's length: a tag at 3..10 becomes 8..15 for a
		/// five-character insert. Otherwise it rescans the text.
		/// </summary>
		public void orderActualTags(bool b_justAdded)
		{
			bool isBack = b_justAdded;
			string comment = e_Comment.Text;
			List<tagPos> l_tagPos = new List<tagPos>();
			int runningTotal = 0;		

			if (isBack)
			{
				taggedUser user = l_actualTags.Last();
				bool changed = false;
				for (int i = 0; i < l_actualTags.Count - 1; i++)
				{
					if(changed)
					{
						l_actualTags[i].s_pos += user.tagText.Length;
						l_actualTags[i].e_pos += user.tagText.Length;
					}
					//assumes user moves from end towards beginning of text, gets more complicated if we start allowing users to move the cursor around
					if (user.s_pos == l_actualTags[i].s_pos)
					{
						l_actualTags[i].s_pos += user.tagText.Length;
						l_actualTags[i].e_pos += user.tagText.Length;
						changed = true;
					}
				}
			}
			else
			{
				foreach (taggedUser user in l_actualTags)
				{
					if (e_Comment.Text.Contains(user.tagText))
					{
						// Searches the text that remains after the previous tag; runningTotal
						// turns the result back into an absolute index. In "Hi @Ann Lee and @Bo",
						// @Ann Lee is found at 3 and @Bo at 5 + 11 = 16.
						int index = comment.IndexOf(user.tagText);
						//sets (number of @) in text
						l_tagPos.Add(new tagPos
						{
							pos = index + runningTotal,
							tagText = user.tagText
						});
						//shortens to recheck next name
						comment = comment.Remove(0, index + user.tagText.Length);
						runningTotal = runningTotal + index + user.tagText.Length;
					}
				}
				for (int i = 0; i < l_tagPos.Count; i++)
				{
					l_actualTags[i].s_pos = l_tagPos[i].pos;
					// e_pos is set to the end index here, as the add path does.
					l_actualTags[i].e_pos = l_tagPos[i].pos + l_tagPos[i].tagText.Length - 1;
				}
			}
			// Sorting by s_pos keeps the list in text order, which the rescan above and
			// getFullCommentWithJson depend on; order is renumbered from 1.
			if (l_actualTags.Count > 1)
			{
				l_actualTags = l_actualTags.OrderBy(o => o.s_pos).ToList();
				for (int i = 0; i < l_actualTags.Count; i++)
				{
					l_actualTags[i].order = i + 1;
				}
			}
		}

		/// <summary>
		/// Adds the X and Y of the view and of each VisualElement ancestor, giving its position
		/// within the outermost VisualElement ancestor.
		/// </summary>
		public static Point GetScreenCoords(VisualElement view)
		{
			var result = new Point(view.X, view.Y);
			while (true)
			{
				if (!(view.Parent is VisualElement parent))
					break;
				result = result.Offset(parent.X, parent.Y);
				view = parent;
			}
			return result;
		}

		#endregion
	}
}
