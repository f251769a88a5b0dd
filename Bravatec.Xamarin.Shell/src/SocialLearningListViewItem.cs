/*
 * Wraps one social learning post for display in a list and carries the user's actions on it:
 * liking, disliking, archiving, approving and rejecting. Display getters turn inherited post
 * fields and the shared Options into bindable text, sizes, colours, icons and a media view. Each
 * action updates local state first, then sends a request through DataManager.api on a background
 * task. After a server success, archive, approve and reject remove the post from the owning
 * SocialLearning lists and redraw them on the main thread. The Navigating flag keeps a second
 * action on the same item from starting while one is still running.
 */
using System;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using System.Linq;
using Xamarin.Forms;

namespace Bravatec.Xamarin.Shell
{
    /// <summary>
    /// Id, Liked, Disliked, Likes, Dislikes, Comments, FileType, Description, Author, SiteName,
    /// TitleToDisplay, UploadEndDate and OnPropertyChanged are not declared here and so come from
    /// the base class.
    /// </summary>
    public class SocialLearningListViewItem : SocialWithReadFlag
    {
        /// <summary>
        /// Supplies the text sizes, fonts, colour and flags read by the getters below. Each getter
        /// reads it on every access, so bound values follow whatever it holds at that moment.
        /// </summary>
        Options o_Options;

        public SocialLearningListViewItem(Options Options)
        {
            o_Options = Options;
        }

        /// <summary>
        /// Must be set before any command runs, because every command calls DataManager.api for its
        /// request and DataManager.APIFaultMessage when the request throws.
        /// </summary>
        public DataManager DataManager { get; set; }
        /// <summary>
        /// The owning container whose item lists archive, approve and reject edit and redraw. It
        /// must be set before those commands succeed.
        /// </summary>
        public SocialLearning sl_SocialLearning { get; set; }

        /// <summary>
        /// Picks which list archive removes the post from: true means the live items, false means
        /// the pending items. InPendingList is not read anywhere in this class.
        /// </summary>
        public bool InLiveList { get; set; }
        public bool InPendingList { get; set; }

        /// <summary>
        /// Alias of the inherited Id, so bindings can use either name.
        /// </summary>
        public int ClassId { get { return Id; } }

        public View RightIcon { get; set; }

        public bool CustomIcons { get; set; }

        public string CustomUrl { get; set; }

        public ImageSource DeleteUrl { get; set; }

        public bool MediaActive { get; set; }

        string _mediaUrl;
        /// <summary>
        /// Raises a change only for MediaUrl itself. MediaView reads this value to choose what to
        /// build, and treats null or empty as no media.
        /// </summary>
        public string MediaUrl
        {
            get => _mediaUrl;
            set
            {
                _mediaUrl = value;
                OnPropertyChanged(nameof(MediaUrl));
            }
        }

        public Color TextColour { get; set; }

        /// <summary>
        /// Three sizes map to three options: title uses SecondaryTextSize, caption uses
        /// SmallTextSize and body uses PrimaryTextSize.
        /// </summary>
        public double TitleFontSize { get { return o_Options.SecondaryTextSize; } }
        public double CaptionFontSize { get { return o_Options.SmallTextSize; } }
        public double BodyFontSize { get { return o_Options.PrimaryTextSize; } }

        public string TextFont { get { return o_Options.TextFamily; } }
        public string BoldTextFont { get { return o_Options.TextFamilyBold; } }

        /// <summary>
        /// CustomUrl wins only when CustomIcons is true and CustomUrl is not null. Otherwise
        /// FileType is lowercased and matched, so a null FileType throws at this point.
        /// </summary>
        public string IconUrl
        {
            get
            {
                if (CustomIcons && CustomUrl != null)
                    return CustomUrl;

                switch (FileType.ToLower())
                {
                    case "mov":
                    case "mp4":
                    case "wmv":
                        return "";
                    case "jpg":
                    case "png":
                    case "gif":
                    case "jpeg":
                        return "";
                    case "text":
                    default:
                        return "";
                }
            }
        }

        public string TitleText
        {
            get
            {
                return TitleToDisplay;
            }
        }

        public string DescriptionText
        {
            get
            {
                string Description = "";

                // A null, empty or whitespace-only description gives an empty string, so bindings
                // never receive null from this getter.
                if (!string.IsNullOrWhiteSpace(this.Description))
                    Description += this.Description;

                return Description;
            }
        }

        public string DateText
        {
            get
            {
                string Date = "";

                // No date gives an empty string. A date more than one year before local now is
                // shown as numeric day, month and two-digit year. A more recent date is shown as
                // day plus abbreviated month name, which follows the current culture.
                if (UploadEndDate.HasValue)
                {
                    if (UploadEndDate.Value < DateTime.Now.AddYears(-1))
                    {
                        Date += UploadEndDate.Value.ToString("dd/MM/yy");
                    }
                    else
                    {
                        Date += UploadEndDate.Value.ToString("dd MMM");
                    }
                }

                return Date;
            }
        }

        public string NameText
        {
            get
            {
                string Author = "";

                // As with the description, a missing or whitespace-only author becomes an empty
                // string rather than null.
                if (!string.IsNullOrWhiteSpace(this.Author))
                    Author += this.Author;

                return Author;
            }
        }

        public string SiteText { get { return SiteName; } }

        public Color BackgroundColour { get; set; }
        public Color DividerColour { get; set; }

        /// <summary>
        /// Returns the inverse of HideSocialDislike, so it is true when that option is false, which
        /// suits a direct binding to visibility.
        /// </summary>
        public bool HideSocialDislikeButton { get { return !o_Options.HideSocialDislike; } }

        public string CommentsNum
        {
            get
            {
                // A null count shows as "0". For example, Comments of 7 shows "7".
                return this.Comments.HasValue ? Comments.ToString() : "0";
            }
        }

        public string LikesNum
        {
            get
            {
                return this.Likes.HasValue ? Likes.ToString() : "0";
            }
        }

        public string DislikesNum
        {
            get
            {
                return this.Dislikes.HasValue ? Dislikes.ToString() : "0";
            }
        }

        /// <summary>
        /// Hides the inherited Likes, so assignments made through this type also refresh the count
        /// text and the like icon. Code that holds the item as its base type sets base.Likes
        /// directly and raises neither notification.
        /// </summary>
        public new int? Likes
        {
            get => base.Likes;
            set
            {
                base.Likes = value;

                OnPropertyChanged(nameof(LikesNum));
                OnPropertyChanged(nameof(LikedIconURL));
            }
        }

        /// <summary>
        /// Same pattern as Likes: setting Dislikes through this type refreshes DislikesNum and
        /// DislikedIconURL.
        /// </summary>
        public new int? Dislikes
        {
            get => base.Dislikes;
            set
            {
                base.Dislikes = value;

                OnPropertyChanged(nameof(DislikesNum));
                OnPropertyChanged(nameof(DislikedIconURL));
            }
        }

        public Color CommentsNumColor { get { return o_Options.DarkText; } }

        /// <summary>
        /// A null Liked counts as not liked. The image pair depends on
        /// SocialLearningDislikeButtonText being exactly "Love", which is a case-sensitive match.
        /// Each read builds a new ImageSource from an embedded resource named by this type's
        /// namespace plus the image path.
        /// </summary>
        public ImageSource LikedIconURL
        {
            get
            {
                    if (this.Liked.GetValueOrDefault() == true)
                    {
                        if (o_Options.SocialLearningDislikeButtonText == "Love")
                        {
                            return ImageSource.FromResource(GetType().Namespace + ".Images.LikeTrue.png");
                        }
                        else
                        {
                            return ImageSource.FromResource(GetType().Namespace + ".Images.like_true.png");
                        }
                        }
                        else
                        {
                            if (o_Options.SocialLearningDislikeButtonText == "Love")
                            {
                                return ImageSource.FromResource(GetType().Namespace + ".Images.LikeFalse.png");
                            }
                            else
                            {
                                return ImageSource.FromResource(GetType().Namespace + ".Images.like_false.png");
                            }
                    }
            }
        }

        /// <summary>
        /// In "Love" mode the dislike slot reuses the like_true and like_false images. Any other
        /// setting uses the DislikeTrue and DislikeFalse images.
        /// </summary>
        public ImageSource DislikedIconURL
        {
            get
            {
                    if (this.Disliked.GetValueOrDefault() == true)
                    {
                        if (o_Options.SocialLearningDislikeButtonText == "Love")
                        {
                            return ImageSource.FromResource(GetType().Namespace + ".Images.like_true.png");
                        }
                        else
                        {
                            return ImageSource.FromResource(GetType().Namespace + ".Images.DislikeTrue.png");
                        }
                        }
                        else
                        {
                            if (o_Options.SocialLearningDislikeButtonText == "Love")
                            {
                                return ImageSource.FromResource(GetType().Namespace + ".Images.like_false.png");
                            }
                            else
                            {
                                return ImageSource.FromResource(GetType().Namespace + ".Images.DislikeFalse.png");
                            }
                    }
            }
        }

        bool _navigating = false;
        /// <summary>
        /// Busy flag shared by all item commands, so only one server action per item runs at a
        /// time. It is set before a request and cleared once the request has finished.
        /// </summary>
        public bool Navigating
        {
            get => _navigating;
            set
            {
                _navigating = value;
            }
        }

        /// <summary>
        /// Each command is created on first access and then cached. Its can-execute check reads
        /// Navigating, and the execute methods also test Navigating themselves on entry.
        /// </summary>
        private Command _LikeItem;

        public Command LikeItem => _LikeItem ?? (_LikeItem = new Command(ExecuteLikeItem, () => !Navigating));

        private Command _DislikeItem;

        public Command DislikeItem => _DislikeItem ?? (_DislikeItem = new Command(ExecuteDislikeItem, () => !Navigating));

        private Command _ApproveItem;

        public Command ApproveItem => _ApproveItem ?? (_ApproveItem = new Command(ExecuteApproveItem, () => !Navigating));

        private Command _RejectItem;

        public Command RejectItem => _RejectItem ?? (_RejectItem = new Command(ExecuteRejectItem, () => !Navigating));

        /// <summary>
        /// Toggles the user's like. Local flags and counts change before the request and stay
        /// changed whatever the server answers. Navigating is always false when the method returns.
        /// </summary>
        async void ExecuteLikeItem()
        {
            if (Navigating) return;
            // Liked not being true is the "not yet liked" path. Liking also clears an existing dislike,
            // so a post is never liked and disliked at the same time.
            if (this.Liked != true)
            {
                Navigating = true;
                //If user has not previously liked post, increase like
                this.Liked = true;

                // A null like count becomes 1 instead of staying null. Assigning through the Likes
                // property also raises its notifications.
                if (this.Likes.HasValue)
                {
                    this.Likes += 1;
                }
                else
                {
                    this.Likes = 1;
                }

                //If user has previously disliked post before liking, remove dislike.
                if (this.Disliked.HasValue)
                {
                    // Example: Likes 4, Disliked true and Dislikes 2 become Liked true, Likes 5,
                    // Disliked false and Dislikes 1. The dislike count never goes below zero here.
                    if (this.Disliked == true)
                    {
                        this.Disliked = false;

                        if (this.Dislikes.HasValue && this.Dislikes > 0)
                        {
                            this.Dislikes -= 1;
                        }

                        OnPropertyChanged(nameof(DislikesNum));
                        OnPropertyChanged(nameof(DislikedIconURL));
                    }
                }
                OnPropertyChanged(nameof(LikesNum));
                OnPropertyChanged(nameof(LikedIconURL));

                try
                {
                    //Send API call
                    //Using Task.Run to be sure no stack corruption
                    var result = await Task.Run(async () => await DataManager.api.CallApiAsync<bool>($"/v1/misc/LikeUserUpload?UserUploadId={Id}&Like=1", Bravatec.Xamarin.Forms.RequestMethod.PUT, null, null, false));
                    // The flag is cleared here only when both tuple items are true, but the final
                    // line of the method clears it again on every path.
                    if (result.Item1 && result.Item2)
                    {
                        Navigating = false;
                    }
                }
                catch
                {
                    // Any exception from the request is reported through DataManager with this
                    // label. The local like stays applied.
                    DataManager.APIFaultMessage("Misc/LikeUserUpload");
                }
            }
            else
            {
                Navigating = true;
                //Unliking, decrease like
                this.Liked = false;

                // Unliking a null count sets it to 0. A non-null count is decremented with no
                // lower bound.
                if (this.Likes.HasValue)
                {
                    this.Likes -= 1;
                }
                else
                {
                    this.Likes = 0;
                }

                OnPropertyChanged(nameof(LikesNum));
                OnPropertyChanged(nameof(LikedIconURL));

                try
                {
                    //Send API call
                    //Using Task.Run to be sure no stack corruption
                    var result = await Task.Run(async () => await DataManager.api.CallApiAsync<bool>($"/v1/misc/LikeUserUpload?UserUploadId={Id}&Like=0&Dislike=0", Bravatec.Xamarin.Forms.RequestMethod.DELETE, null, null, false));
                    if (result.Item1 && result.Item2)
                    {
                        Navigating = false;
                    }
                }
                catch
                {
                    DataManager.APIFaultMessage("Misc/UnlikeUserUpload");
                }
            }
            Navigating = false;
        }

        /// <summary>
        /// Mirror of ExecuteLikeItem for dislikes. Disliking sends a PUT with Like=0, and
        /// undisliking sends the shared DELETE request.
        /// </summary>
        async void ExecuteDislikeItem()
        {
            if (Navigating) return;
            // Disliked not being true is the "not yet disliked" path. Disliking also clears an existing
            // like.
            if (this.Disliked != true)
            {
                Navigating = true;
                //If user has not previously disliked post, increase dislike
                this.Disliked = true;

                if (this.Dislikes.HasValue)
                {
                    this.Dislikes += 1;
                }
                else
                {
                    this.Dislikes = 1;
                }

                //If user has previously liked post before disliking, remove like.
                if (this.Liked.HasValue)
                {
                    if (this.Liked == true)
                    {
                        this.Liked = false;

                        // If Likes is null it stays null, because the lifted subtraction of a null
                        // int? gives null. The setter still raises its notifications.
                        this.Likes -= 1;

                        OnPropertyChanged(nameof(LikesNum));
                        OnPropertyChanged(nameof(LikedIconURL));
                    }
                }
                OnPropertyChanged(nameof(DislikesNum));
                OnPropertyChanged(nameof(DislikedIconURL));

                try
                {
                    //Send API call
                    //Using Task.Run to be sure no stack corruption
                    var result = await Task.Run(async () => await DataManager.api.CallApiAsync<bool>($"/v1/misc/LikeUserUpload?UserUploadId={Id}&Like=0", Bravatec.Xamarin.Forms.RequestMethod.PUT, null, null, false));
                    if (result.Item1 && result.Item2)
                    {
                        Navigating = false;
                    }
                }
                catch
                {
                    DataManager.APIFaultMessage("Misc/DislikeUserUpload");
                }
            }
            else
            {
                Navigating = true;
                //Undisliking, decrease dislike
                this.Disliked = false;


                // Undisliking floors the count at zero. For example, Dislikes of 0 or null both
                // become 0.
                if (this.Dislikes.HasValue && this.Dislikes > 0)
                {
                    this.Dislikes -= 1;
                }
                else
                {
                    this.Dislikes = 0;
                }

                OnPropertyChanged(nameof(DislikesNum));
                OnPropertyChanged(nameof(DislikedIconURL));

                try
                {
                    //Send API call
                    //Using Task.Run to be sure no stack corruption
                    var result = await Task.Run(async () => await DataManager.api.CallApiAsync<bool>($"/v1/misc/LikeUserUpload?UserUploadId={Id}&Like=0&Dislike=0", Bravatec.Xamarin.Forms.RequestMethod.DELETE, null, null, false));
                    if (result.Item1 && result.Item2)
                    {
                        Navigating = false;
                    }
                }
                catch
                {
                    DataManager.APIFaultMessage("Misc/UnlikeUserUpload");
                }
            }
            Navigating = false;
        }

        /// <summary>
        /// Builds a new view on each read, so every binding refresh creates fresh controls. No
        /// media gives an empty, zero-height ContentView.
        /// </summary>
        public View MediaView
        {
            get
            {
                var noMedia = (MediaUrl == null || MediaUrl == "");
                if (noMedia)
                    return new ContentView { HeightRequest = 0, Content = null };

                // FileType must not be null here. Types other than mp4, mov, jpg, png and jpeg,
                // such as gif and wmv, get the empty zero-height view.
                switch (FileType.ToLower())
                {
                    case "mp4":
                    case "mov":
                        // Thumbnail and play icon frame share grid cell 0,0. The one added later
                        // draws on top, so the icon, inset 20 by its frame's padding, sits over
                        // the thumbnail.
                        var MediaPlayerFrame = new Grid();
                        var Thumbnail = new Image { Aspect = Aspect.AspectFill };
                        var PlayIcon = new Image { Aspect = Aspect.AspectFill, Source = ImageSource.FromResource("Bravatec.Xamarin.Shell.Images.play.png") };
                        var PlayIconFrame = new Grid {
                            Padding = 20,
                        };
                        
                        PlayIconFrame.Children.Add(PlayIcon, 0, 0);
                        MediaPlayerFrame.Children.Add(Thumbnail, 0, 0);
                        MediaPlayerFrame.Children.Add(PlayIconFrame, 0, 0);

                        // MediaUrl is known to be non-empty here, but a whitespace-only value
                        // falls back to the bundled video image.
                        if (!string.IsNullOrWhiteSpace(MediaUrl))
                        {
                            Thumbnail.Source = HelperMethods.GetUrl(MediaUrl);
                        }
                        else
                        {
                            Thumbnail.Source = ImageSource.FromResource("Bravatec.Xamarin.Shell.Images.video.png");
                        }

                        var MediaView = new ContentView {
                            Content = MediaPlayerFrame,
                            HeightRequest = 300
                        };

                        return MediaView;
                    case "jpg":
                    case "png":
                    case "jpeg":
                        // Images use the same 300 height as videos and are downsampled to the view
                        // size.
                        return new CachedImageExtended { HeightRequest = 300, Source = new Uri(HelperMethods.GetUrl(MediaUrl)), Aspect = Aspect.AspectFill, DownsampleToViewSize = true };
                    case "text":
                        return new ContentView { HeightRequest = 0, Content = null };
                    case "audio":
                        return new ContentView { HeightRequest = 0, Content = null };
                    default:
                        return new ContentView { HeightRequest = 0, Content = null };
                }
            }
        }

        public Command ArchiveItem => _archiveItem ?? (_archiveItem = new Command(ExecuteArchiveItem, () => !Navigating));
        private Command _archiveItem;

        /// <summary>
        /// Asks for confirmation before setting the busy flag, so Cancel changes nothing. On
        /// success the post is removed from the live or pending list, chosen by InLiveList, and
        /// that list is redrawn.
        /// </summary>
        async void ExecuteArchiveItem()
        {
            if (Navigating) return;
            var CommentDeleteResponseYes = await global::Xamarin.Forms.Application.Current.MainPage.DisplayAlert("Remove Item", "Are you sure?", "Yes", "Cancel");

            if (CommentDeleteResponseYes)
            {
                Navigating = true;
                try
                {
                    var result = await Task.Run(async () => await DataManager.api.CallApiAsync<bool>($"/v1/misc/AmendUserUpload?Action=Archive&UserUploadId={Id}", Bravatec.Xamarin.Forms.RequestMethod.DELETE, null, null, false));
                    // Archive counts as successful only when both items of the returned tuple are
                    // true. Approve and reject check just the first.
                    if (result.Item1 && result.Item2)
                    {
                        // The list edits and the redraw are posted to the main thread, because
                        // this code resumes after a background task and these lists feed the UI.
                        Device.BeginInvokeOnMainThread(() =>
                        {
                            //Remove post

                            if (InLiveList)
                            {
                                // The post is matched by Id. If no match is found, nothing is
                                // removed or redrawn, but the success notice still shows and the
                                // flag is cleared.
                                var PostToRemoveQuery = sl_SocialLearning.l_SocialLearningItems.FirstOrDefault(f => f.Id == this.Id);
                                if (PostToRemoveQuery != null)
                                {
                                    sl_SocialLearning.l_SocialLearningItems.Remove(PostToRemoveQuery);

                                    sl_SocialLearning.l_LiveItemsToDraw.Clear();

                                    sl_SocialLearning.DrawLiveList();
                                }
                            }
                            else
                            {
                                var PostToRemoveQuery = sl_SocialLearning.l_PendingItems.FirstOrDefault(f => f.Id == this.Id);
                                if (PostToRemoveQuery != null)
                                {
                                    sl_SocialLearning.l_PendingItems.Remove(PostToRemoveQuery);

                                    sl_SocialLearning.l_PendingItemsToDraw.Clear();

                                    sl_SocialLearning.DrawPendingList();
                                }
                            }

                            global::Xamarin.Forms.Application.Current.MainPage.DisplayAlert("Notice", "Post has been removed successfully!", "Close");
                            // On success the flag is cleared only when the main-thread callback
                            // runs, so the item stays busy until the list has been redrawn.
                            Navigating = false;
                        });
                    }
                    else
                    {
                        await global::Xamarin.Forms.Application.Current.MainPage.DisplayAlert("Notice", "Something went wrong", "Close");
                        Navigating = false;
                    }
                }
                catch
                {
                    // Here, unlike in the like handlers, the exception path clears the flag
                    // itself, because this method has no final reset.
                    DataManager.APIFaultMessage("Misc/ArchiveUserUpload");
                    Navigating = false;
                }
            }
        }

        /// <summary>
        /// Approves a pending post without confirmation. Only the first tuple item is checked, and
        /// then the post is removed from the pending list and the list redrawn.
        /// </summary>
        async void ExecuteApproveItem()
        {
            if (Navigating) return;
            Navigating = true;
            try
            {
                var result = await Task.Run(async () => await DataManager.api.CallApiAsync<bool>($"/v1/misc/AmendUserUpload?Action=Approve&UserUploadId={Id}", Bravatec.Xamarin.Forms.RequestMethod.DELETE, null, null, false));
                if (result.Item1)
                {
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        var PostToApproveQuery = sl_SocialLearning.l_PendingItems.FirstOrDefault(f => f.Id == this.Id);
                        if (PostToApproveQuery != null)
                        {
                            // The pending draw collection is replaced with a new instance rather
                            // than cleared as archive does. Anything still holding the old
                            // collection keeps its old contents.
                            sl_SocialLearning.l_PendingItemsToDraw = new ObservableCollection<SocialLearningListViewItem>();

                            sl_SocialLearning.l_PendingItems.Remove(PostToApproveQuery);

                            sl_SocialLearning.DrawPendingList();

                        }
                        global::Xamarin.Forms.Application.Current.MainPage.DisplayAlert("Approved", "Post has been approved. This will transfer to the Live Feed shortly.", "OK");
                    });
                    // This clears the flag right after the callback is posted, before it runs. The
                    // final line clears it again, including after an exception.
                    Navigating = false;
                }
            }
            catch
            {
                DataManager.APIFaultMessage("Misc/ApproveUserUpload");
            }
            Navigating = false;
        }

        /// <summary>
        /// Same flow as ExecuteApproveItem with the Reject action. It passes true to
        /// DrawPendingList and shows a different notice.
        /// </summary>
        async void ExecuteRejectItem()
        {
            if (Navigating) return;
            Navigating = true;
            try
            {
                var result = await Task.Run(async () => await DataManager.api.CallApiAsync<bool>($"/v1/misc/AmendUserUpload?Action=Reject&UserUploadId={Id}", Bravatec.Xamarin.Forms.RequestMethod.DELETE, null, null, false));
                if (result.Item1)
                {
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        var PostToRejectQuery = sl_SocialLearning.l_PendingItems.FirstOrDefault(f => f.Id == this.Id);
                        if (PostToRejectQuery != null)
                        {
                            sl_SocialLearning.l_PendingItemsToDraw = new ObservableCollection<SocialLearningListViewItem>();

                            sl_SocialLearning.l_PendingItems.Remove(PostToRejectQuery);

                            // Rejection is the one path here that passes true to DrawPendingList.
                            // Approve and archive call it with no argument.
                            sl_SocialLearning.DrawPendingList(true);

                        }
                        global::Xamarin.Forms.Application.Current.MainPage.DisplayAlert("Rejected", "Post has been rejected.", "OK");
                    });
                    Navigating = false;
                }
            }
            catch
            {
                // The exception is reported with this label, and the busy flag is then cleared by
                // the final line.
                DataManager.APIFaultMessage("Misc/RejectUserUpload");
            }
            Navigating = false;
        }

    }
}
