/*
 * Builds a list row for a feed item as one Xamarin.Forms ViewCell, assembling every child view in
 * the constructor and binding each one by property name to whatever object the list assigns as the
 * cell's binding context. The layout is a single-column grid: the header row holds the icon, date,
 * optional delete button and title on top of one another, then come the media, body text, a footer
 * row, and a divider. The footer row stacks the author and site labels with two alternative action
 * strips, a like/dislike/comment counter strip and an approve/reject strip, whose visibility is
 * driven by the bound InLiveList and InPendingList values. Taps are routed to bound commands
 * rather than handled here, so the bound item must expose the named command properties for the
 * icons and buttons to do anything.
 */
using System;
using Xamarin.Forms;
using FFImageLoading.Forms;
using Bravatec.Xamarin.Forms.Menu;

namespace Bravatec.Xamarin.Forms
{
    public class ListViewRowWithIconAndComments : ViewCell
    {
        /// <summary>
        /// Used as both the requested size and the decode size of the header icon, so changing it
        /// resizes the view and the decoded bitmap together.
        /// </summary>
        public const int IconSize = 46;
        public const int DeleteSize = 32;
        /// <summary>
        /// Shared by all three footer icons (like, dislike, comment) as their view and decode size.
        /// </summary>
        public const int commentsize = 34;
        public const int ContentSize = 120;

        /// <summary>
        /// Runs once per created cell, so the reviewer check below is read at creation time; a cell
        /// reused for another item keeps whatever layout it was built with.
        /// </summary>
        public ListViewRowWithIconAndComments()
        {
            // Any exception while building is caught below and its text discarded, so a failure
            // part-way leaves View unassigned and the row renders empty instead of crashing the
            // list.
            try
            {
                // Zero padding and spacing let the fixed row heights below fully control the
                // vertical layout; the 2-unit bottom margin separates consecutive rows in the
                // list.
                var gridAll = new Grid
                {
                    Padding = 0,
                    Margin = new Thickness(0, 0, 0, 2),
                    RowSpacing = 0,
                    ColumnSpacing = 0,
                };

                // A single star column means every child spans the full row width, and
                // side-by-side placement comes only from each child's horizontal options and
                // margins.
                gridAll.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
                // Row 0 (auto) is the header that holds the icon, date, delete image and title
                // overlaid on one another.
                gridAll.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });
                // Rows 1 and 3 are fixed spacers of 5 and 18 units around the media row 2; rows 4
                // and 5 hold the body text and the 40-unit footer, and row 6 (12 units) holds the
                // divider, so fixed rows add 5 + 18 + 40 + 12 = 75 units to whatever the auto rows
                // measure.
                gridAll.RowDefinitions.Add(new RowDefinition { Height = new GridLength(5, GridUnitType.Absolute) });
                gridAll.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });
                gridAll.RowDefinitions.Add(new RowDefinition { Height = new GridLength(18, GridUnitType.Absolute) });
                gridAll.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });
                gridAll.RowDefinitions.Add(new RowDefinition { Height = new GridLength(40, GridUnitType.Absolute) });
                gridAll.RowDefinitions.Add(new RowDefinition { Height = new GridLength(12, GridUnitType.Absolute) });

                // The whole row's background follows the bound BackgroundColour value, so items
                // can be tinted individually.
                gridAll.SetBinding(View.BackgroundColorProperty, "BackgroundColour");

                // DownsampleToViewSize together with the explicit 46x46 downsample size makes
                // FFImageLoading decode the image at roughly icon size rather than keeping the
                // full-resolution bitmap in memory.
                var iconImage = new CachedImage()
                {
                    HorizontalOptions = LayoutOptions.Start,
                    DownsampleWidth = IconSize,
                    DownsampleHeight = IconSize,
                    DownsampleToViewSize = true,
                    Margin = new Thickness(0, 4, 0, 0),
                    WidthRequest = IconSize,
                    HeightRequest = IconSize
                };
                iconImage.SetBinding(CachedImage.SourceProperty, "IconUrl");

                // Added with no row or column, so it lands in row 0, column 0 and sits at the left
                // of the header through its Start alignment.
                gridAll.Children.Add(iconImage);

                // Puts the date in top right
                var dateLabel = new Label
                {
                    HorizontalOptions = LayoutOptions.EndAndExpand,
                    FontSize = 11,
                    LineBreakMode = LineBreakMode.TailTruncation,
                    Margin = new Thickness(0, 4, 4, 0)
                };

                // The fixed font size set above is only a fallback; the CaptionFontSize binding
                // replaces it once the binding context supplies a value, and the same pattern
                // applies to the other labels.
                dateLabel.SetBinding(Label.TextProperty, "DateText");
                dateLabel.SetBinding(Label.TextColorProperty, "TextColour");
                dateLabel.SetBinding(Label.FontSizeProperty, "CaptionFontSize");
                dateLabel.SetBinding(Label.FontFamilyProperty, "TextFont");

                // Also placed in row 0; EndAndExpand pushes it to the right edge so it does not
                // collide with the icon on the left.
                gridAll.Children.Add(dateLabel);

                // delete
                if (Menu.Menu.DataManager?.MultiUser?.IsSocialLearningReviewer == true)
                {
                    // Only created when the null-conditional chain yields true, so a missing
                    // DataManager or MultiUser simply omits the delete image rather than throwing.
                    var deleteImage = new CachedImage()
                    {
                        HorizontalOptions = LayoutOptions.EndAndExpand,
                        DownsampleWidth = DeleteSize,
                        DownsampleHeight = DeleteSize,
                        DownsampleToViewSize = true,
                        Margin = new Thickness(0, 20, 4, 0),
                        WidthRequest = DeleteSize,
                        HeightRequest = DeleteSize,
                    };

                    // A top margin of 20 places this image under the date label in the same header
                    // cell, both aligned to the right edge.
                    deleteImage.SetBinding(CachedImage.SourceProperty, "DeleteUrl");

                    gridAll.Children.Add(deleteImage);

                    // delete gesture
                    var deleteTapGesture = new TapGestureRecognizer();
                    deleteImage.GestureRecognizers.Add(deleteTapGesture);
                    // A tap invokes the bound ArchiveItem command; without that property on the
                    // binding context the tap does nothing.
                    deleteTapGesture.SetBinding(TapGestureRecognizer.CommandProperty, "ArchiveItem");
                }

                //// title
                var titleLabel = new Label
                {
                    Margin = new Thickness(40, 0, 65, 0),
                    HorizontalOptions = LayoutOptions.CenterAndExpand,
                    HorizontalTextAlignment = TextAlignment.Center,
                    VerticalOptions = LayoutOptions.Center,
                    VerticalTextAlignment = TextAlignment.Center,
                    FontSize = 16,
                    LineBreakMode = LineBreakMode.WordWrap
                };

                // Left margin 40 and right margin 65 keep the centred, word-wrapped title clear of
                // the icon on the left and the date/delete column on the right, since all four
                // share row 0.
                titleLabel.SetBinding(Label.TextProperty, "TitleText");
                titleLabel.SetBinding(Label.TextColorProperty, "TextColour");
                titleLabel.SetBinding(Label.FontSizeProperty, "TitleFontSize");
                titleLabel.SetBinding(Label.FontFamilyProperty, "BoldTextFont");

                gridAll.Children.Add(titleLabel);

                //// media buttons //
                var contentView = new ContentView
                {
                    IsEnabled = false,
                };
                // Content is supplied wholesale by the bound MediaView, so the cell itself never
                // knows what kind of media is shown.
                contentView.SetBinding(ContentView.ContentProperty, "MediaView");
                // When MediaActive is false the view is hidden and the auto-sized row 2 collapses,
                // leaving only the fixed spacer rows around it.
                contentView.SetBinding(ContentView.IsVisibleProperty, "MediaActive");

                // The view is created with IsEnabled set to false before being placed in row 2.
                gridAll.Children.Add(contentView, 0, 2);

                var bodyLabel = new Label
                {
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.Center,
                    VerticalTextAlignment = TextAlignment.Center,
                    FontSize = 15,
                    LineBreakMode = LineBreakMode.WordWrap,
                    Margin = new Thickness(5, 5, 5, 10)
                };

                bodyLabel.SetBinding(Label.TextProperty, "DescriptionText");
                bodyLabel.SetBinding(Label.TextColorProperty, "TextColour");
                bodyLabel.SetBinding(Label.FontSizeProperty, "BodyFontSize");
                bodyLabel.SetBinding(Label.FontFamilyProperty, "TextFont");

                // Placed in the auto row 4, so long descriptions grow the row height through word
                // wrapping.
                gridAll.Children.Add(bodyLabel, 0, 4);

                var nameLabel = new Label()
                {
                    Margin = new Thickness(5, 0, 0, 0),
                    HorizontalOptions = LayoutOptions.StartAndExpand,
                    VerticalOptions = LayoutOptions.Center,
                    FontSize = 11,
                    LineBreakMode = LineBreakMode.TailTruncation
                };

                nameLabel.SetBinding(Label.TextProperty, "NameText");
                nameLabel.SetBinding(Label.TextColorProperty, "TextColour");
                // Uses BodyFontSize while the site label below uses CaptionFontSize, so the author
                // name renders at body size and the site at caption size.
                nameLabel.SetBinding(Label.FontSizeProperty, "BodyFontSize");
                nameLabel.SetBinding(Label.FontFamilyProperty, "TextFont");

                var siteLabel = new Label()
                {
                    Margin = new Thickness(5, 0, 0, 0),
                    HorizontalOptions = LayoutOptions.StartAndExpand,
                    VerticalOptions = LayoutOptions.Center,
                    FontSize = 11,
                    LineBreakMode = LineBreakMode.TailTruncation
                };

                siteLabel.SetBinding(Label.TextProperty, "SiteText");
                siteLabel.SetBinding(Label.TextColorProperty, "TextColour");
                siteLabel.SetBinding(Label.FontSizeProperty, "CaptionFontSize");
                siteLabel.SetBinding(Label.FontFamilyProperty, "TextFont");

                // The nested grid stacks the name in its row 0 and the site in its row 1 inside a
                // single cell of the outer grid.
                var bottomGrid = new Grid();
                bottomGrid.Children.Add(nameLabel, 0, 0);
                bottomGrid.Children.Add(siteLabel, 0, 1);

                // Row 5 of the outer grid is shared by this grid and by the social and pending
                // strips added later; those strips are End-aligned, so they overlay the right side
                // while the name and site stay on the left.
                gridAll.Children.Add(bottomGrid, 0, 5);

                var social = new StackLayout
                {
                    HorizontalOptions = LayoutOptions.End,
                    Padding = 4,
                    Margin = 0,
                    Spacing = 15,
                    Orientation = StackOrientation.Horizontal,
                };
                // Shown only while InLiveList is true; the approve/reject strip uses
                // InPendingList, so the binding context decides which footer strip is shown.
                social.SetBinding(StackLayout.IsVisibleProperty, "InLiveList");

                var likeGrid = new Grid
                {
                    HorizontalOptions = LayoutOptions.EndAndExpand,
                    VerticalOptions = LayoutOptions.CenterAndExpand,
                    RowSpacing = 2,
                    ColumnSpacing = 4
                };
                // Column 0 has a fixed width of 35 for the icon and column 1 takes the remaining
                // width for the count; the same two-column pattern is repeated for the dislike and
                // comment groups.
                likeGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(35, GridUnitType.Absolute) });
                likeGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });

                ////  likes
                var likeIcon = new CachedImage()
                {
                    HorizontalOptions = LayoutOptions.Start,
                    DownsampleWidth = commentsize,
                    DownsampleHeight = commentsize,
                    DownsampleToViewSize = true,
                    Source = ImageSource.FromResource("Bravatec.Xamarin.Forms.Images.like1@2x.png"),
                    Margin = 2,
                    WidthRequest = commentsize,
                    HeightRequest = commentsize,
                };

                // The embedded resource set as Source above is the starting image; the
                // LikedIconURL binding then drives the source so the icon can reflect the item's
                // liked state.
                likeIcon.SetBinding(CachedImage.SourceProperty, "LikedIconURL");

                var likeNumLabel = new Label()
                {
                    TextColor = Color.Black,
                    HorizontalOptions = LayoutOptions.Start,
                    VerticalOptions = LayoutOptions.Center,
                    FontSize = 12,
                    LineBreakMode = LineBreakMode.TailTruncation,
                    Margin = new Thickness(0),
                };

                likeNumLabel.SetBinding(Label.FontSizeProperty, "CaptionFontSize");
                likeNumLabel.SetBinding(Label.FontFamilyProperty, "TextFont");
                likeNumLabel.SetBinding(Label.TextProperty, "LikesNum");
                // The black text colour above is a fallback that the CommentsNumColor binding
                // overrides; all three counters share this colour source.
                likeNumLabel.SetBinding(Label.TextColorProperty, "CommentsNumColor");
                // like
                likeGrid.Children.Add(likeIcon);
                // The icon is added without a position, so it goes to row 0, column 0 next to the
                // count in column 1.
                likeGrid.Children.Add(likeNumLabel, 1, 0);

                social.Children.Add(likeGrid);

                // like gesture
                var likeTapGesture = new TapGestureRecognizer();
                likeIcon.GestureRecognizers.Add(likeTapGesture);
                // Only the icon carries the gesture, so taps on the count label do not trigger
                // LikeItem.
                likeTapGesture.SetBinding(TapGestureRecognizer.CommandProperty, "LikeItem");

                var dislikeGrid = new Grid
                {
                    HorizontalOptions = LayoutOptions.EndAndExpand,
                    VerticalOptions = LayoutOptions.CenterAndExpand,
                    RowSpacing = 2,
                    ColumnSpacing = 4
                };

                dislikeGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(35, GridUnitType.Absolute) });
                dislikeGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });

                ////  dislikes
                var dislikeIcon = new CachedImage()
                {
                    HorizontalOptions = LayoutOptions.Start,
                    DownsampleWidth = commentsize,
                    DownsampleHeight = commentsize,
                    DownsampleToViewSize = true,
                    Source = ImageSource.FromResource("Bravatec.Xamarin.Forms.Images.comment@2x.png"),
                    Margin = 2,
                    WidthRequest = commentsize,
                    HeightRequest = commentsize,
                };

                // The bound DislikedIconURL takes over the source from the embedded resource set
                // above.
                dislikeIcon.SetBinding(CachedImage.SourceProperty, "DislikedIconURL");

                // Starts at "0" so a count shows even before the DislikesNum binding resolves.
                var dislikeNumLabel = new Label()
                {
                    Text = "0",
                    TextColor = Color.Black,
                    HorizontalOptions = LayoutOptions.Start,
                    VerticalOptions = LayoutOptions.Center,
                    FontSize = 12,
                    LineBreakMode = LineBreakMode.TailTruncation,
                    Margin = new Thickness(0),
                };

                dislikeNumLabel.SetBinding(Label.FontSizeProperty, "CaptionFontSize");
                dislikeNumLabel.SetBinding(Label.FontFamilyProperty, "TextFont");
                dislikeNumLabel.SetBinding(Label.TextProperty, "DislikesNum");
                dislikeNumLabel.SetBinding(Label.TextColorProperty, "CommentsNumColor");

                // dislike
                dislikeGrid.Children.Add(dislikeIcon);
                dislikeGrid.Children.Add(dislikeNumLabel, 1, 0);

                // The group is visible exactly when the bound HideSocialDislikeButton value is
                // true.
                dislikeGrid.SetBinding(VisualElement.IsVisibleProperty, "HideSocialDislikeButton");

                social.Children.Add(dislikeGrid);

                // dislike gesture
                var dislikeTapGesture = new TapGestureRecognizer();
                dislikeIcon.GestureRecognizers.Add(dislikeTapGesture);
                // Taps on the dislike icon run the bound DislikeItem command.
                dislikeTapGesture.SetBinding(TapGestureRecognizer.CommandProperty, "DislikeItem");

                var commentsGrid = new Grid
                {
                    HorizontalOptions = LayoutOptions.EndAndExpand,
                    VerticalOptions = LayoutOptions.CenterAndExpand,
                    RowSpacing = 2,
                    ColumnSpacing = 4
                };

                commentsGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(35, GridUnitType.Absolute) });
                commentsGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });

                ////  comments
                var commentIcon = new CachedImage()
                {
                    HorizontalOptions = LayoutOptions.Start,
                    DownsampleWidth = commentsize,
                    DownsampleHeight = commentsize,
                    DownsampleToViewSize = true,
                    Source = ImageSource.FromResource("Bravatec.Xamarin.Forms.Images.comment@2x.png"),
                    Margin = 2,
                    WidthRequest = commentsize,
                    HeightRequest = commentsize,
                };

                // Starts at "0" until the CommentsNum binding supplies the real count.
                var commentNumLabel = new Label()
                {
                    Text = "0",
                    TextColor = Color.Black,
                    HorizontalOptions = LayoutOptions.Start,
                    VerticalOptions = LayoutOptions.Center,
                    FontSize = 12,
                    LineBreakMode = LineBreakMode.TailTruncation,
                    Margin = new Thickness(0),
                };

                commentNumLabel.SetBinding(Label.FontSizeProperty, "CaptionFontSize");
                commentNumLabel.SetBinding(Label.FontFamilyProperty, "TextFont");
                commentNumLabel.SetBinding(Label.TextProperty, "CommentsNum");
                commentNumLabel.SetBinding(Label.TextColorProperty, "CommentsNumColor");

                // comments
                commentsGrid.Children.Add(commentIcon);
                commentsGrid.Children.Add(commentNumLabel, 1, 0);

                social.Children.Add(commentsGrid);

                // The social strip joins row 5, where its End alignment keeps it to the right of
                // the name and site labels.
                gridAll.Children.Add(social, 0, 5);

                var pending = new StackLayout
                {
                    HorizontalOptions = LayoutOptions.End,
                    Padding = 4,
                    Margin = 0,
                    Spacing = 10,
                    Orientation = StackOrientation.Horizontal,
                };
                // Shown only while InPendingList is true.
                pending.SetBinding(StackLayout.IsVisibleProperty, "InPendingList");

                // Android uses 9-point text and other platforms use 11-point text. Each button is
                // fixed at 85x42, so the strip is 85 + 10 + 85 plus 4 units of padding on each
                // side, 188 units wide.
                var approveButton = new Button
                {
                    Text = "Approve",
                    FontSize = Device.RuntimePlatform == "Android" ? 9 : 11,
                    HeightRequest = 42,
                    WidthRequest = 85,
                    BorderColor = Color.Gray,
                    BorderWidth = 0,
                    BackgroundColor = Color.FromHex("00B200"),
                    TextColor = Color.White,
                    CornerRadius = 3
                };
                pending.Children.Add(approveButton);
                // Approve and Reject only forward to the bound ApproveItem and RejectItem
                // commands; the cell holds no moderation logic of its own.
                approveButton.SetBinding(Button.CommandProperty, "ApproveItem");

                var rejectButton = new Button
                {
                    Text = "Reject",
                    FontSize = Device.RuntimePlatform == "Android" ? 9 : 11,
                    HeightRequest = 42,
                    WidthRequest = 85,
                    BorderColor = Color.Gray,
                    BorderWidth = 0,
                    BackgroundColor = Color.FromHex("FF3232"),
                    TextColor = Color.White,
                    CornerRadius = 3
                };
                pending.Children.Add(rejectButton);
                rejectButton.SetBinding(Button.CommandProperty, "RejectItem");

                // Shares row 5 with the name/site grid and the social strip, relying on the
                // bindings so that only one of the two End-aligned strips shows at a time.
                gridAll.Children.Add(pending, 0, 5);

                var divider = new BoxView
                {
                    HeightRequest = 1,
                    VerticalOptions = LayoutOptions.Center,
                    Margin = new Thickness(5, 0)
                };
                // A one-unit line centred in the 12-unit row 6 and inset 5 units on each side,
                // coloured by the bound DividerColour.
                divider.SetBinding(VisualElement.BackgroundColorProperty, "DividerColour");

                gridAll.Children.Add(divider, 0, 6);

                // Assigned last, after every child is attached, so a failure earlier in the block
                // leaves the cell without a view.
                this.View = gridAll;
            }
            catch (Exception ex)
            {
                // The string is produced and dropped, so the exception is swallowed without being
                // logged or rethrown.
                ex.ToString();
            }
        }
    }
}
