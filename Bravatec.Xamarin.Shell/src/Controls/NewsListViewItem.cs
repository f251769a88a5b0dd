/*
 * Exposes one news feed entry as a bindable item for a list cell. It layers display-ready text,
 * colours, counts and media views over the news fields inherited from NewsWithReadFlag, and
 * supplies commands for liking, viewing likes, opening embedded links, opening a full-screen page
 * and deleting the post. Setters for NewsContent, Caption and Likes raise change notifications for
 * the computed properties that read them, so bound labels refresh without the caller raising them.
 * The command handlers share the Navigating flag as a busy guard, and PlaceholderMuId blocks
 * liking and viewing likes. _api and DataManager are dereferenced directly by the handlers, so
 * both must be assigned before any command runs.
 */
using Bravatec.Xamarin.Forms;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Bravatec.Xamarin.Shell.Classes;
using FFImageLoading.Svg.Forms;
using System.Text.RegularExpressions;
using HtmlAgilityPack;

namespace Bravatec.Xamarin.Shell.Controls
{
    public class NewsListViewItem : NewsWithReadFlag
    {
        /// <summary>
        /// Options passed to the constructor; BoldFont and LightFont read their font family names
        /// from it, so it must be non-null before those properties are bound.
        /// </summary>
        Options o_Options;

        /// <summary>
        /// Owning feed drawer; handed to the likes page and asked to RefreshNews after a successful
        /// removal, so it must be assigned before those commands run.
        /// </summary>
        public DrawNews newsClass;

        public bool ProfileIconShow { get; set; } = true; // default to show

        /// <summary>
        /// Only stores the options; all news values come from the inherited fields and public
        /// setters assigned after construction.
        /// </summary>
        public NewsListViewItem(Options Options)
        {
            o_Options = Options;
        }

        /// <summary>
        /// This is the DataMananger class that holds everything
        /// </summary> 
        public DataManager DataManager { get; set; }

        /// <summary>
        /// For view in which local file is viewed.
        /// For primary use is when some gifs are stopping after looping once.
        /// From what I can tell it's due to the lack of time to latch on to the gif in native.
        /// Adding a Wait at the same level as the link forces it to wait before beginning to load.
        /// </summary>
        public bool OnScreen { get; set; }

        /// <summary>
        /// For showing the comment button
        /// </summary>
        public bool ShowComments
        {
            // A null AllowComments counts as allowed, so the button shows by default; a stored
            // value shows it only when it equals 1, so 0 or 2 hide it.
            get
            {
                if (AllowComments != null)
                {
                    if (AllowComments.HasValue)
                    {
                        return AllowComments.Value == 1;
                    }
                    return false;
                }
                return true;
            }

        }

        public int NewsItemId
        {
            get
            {
                return NewsId;
            }
        }

        /// <summary>
        /// For seeing what position and site news item was posted from
        /// </summary>
        public string PositionAtSite
        {
            get
            {
                // Joins whichever parts are present: Position "Lead" with Site "North" gives
                // "Lead, North", Position alone gives "Lead", and both empty or null gives an
                // empty string.
                if (!string.IsNullOrEmpty(Position) && !string.IsNullOrEmpty(Site))
                    return Position + ", " + Site;
                else if (!string.IsNullOrEmpty(Position))
                    return Position ?? "";
                else if (!string.IsNullOrEmpty(Site))
                    return Site ?? "";
                else
                    return "";
            }
        }

        public string PosterPositionAndSite { get; set; }

        public string BoldFont
        {
            get
            {
                return o_Options.TextFamilyBold;
            }
        }

        public string LightFont
        {
            get
            {
                return o_Options.TextFamilyLight;
            }
        }

        public string NewsTypeText { get; set; }

        public Color NewsTypeBackgroundColor { get; set; }

        /// <summary>
        /// If we should show the larger size for text based news
        /// </summary>
        public bool ThumbnailContentShow { get; set; }

        public string UserInitials { get; set; }

        /// <summary>
        /// For setting back groun of ready flag
        /// </summary>
        public Color BodyBGColor { get; set; }

        /// <summary>
        /// For setting divider lines
        /// </summary>
        public Color DividerColour { get; set; }

        /// <summary>
        /// Text colour of all other text
        /// </summary>
        public Color TextColour
        {
            get
            {
                // Fixed grey for body text; NewsDescriptionStripped also passes it as a hex string
                // into the HTML-to-FormattedString conversion so rich text matches plain labels.
                return Color.FromHex("585858");
            }
        }

        /// <summary>
        /// For grid spacings
        /// </summary>
        public GridLength Spacing
        {
            get
            {
                // Fixed three-unit absolute gap shared by the cell's grid rows and columns.
                return new GridLength(3, GridUnitType.Absolute);
            }
        }

        public string TitleText
        {
            get
            {
                return NewsTitle;
            }
        }

        public string DescriptionText
        {
            get
            {
                // Builds a relative age label from Live_Start_Date, which must hold a value
                // because .Value on an empty nullable throws. Each relative label is looked up
                // through GetTranslationText with DataManager.
                var inter = "";
                var subs = "";
                // The year check runs first, so any start date outside the current calendar year
                // shows as day, short month and two-digit year, even when it is only a day old
                // across New Year.
                if (Live_Start_Date.Value.Date.Year != DateTime.Now.Date.Year)
                    return Live_Start_Date.Value.ToString("d MMM yy");

                // Same calendar day: the label depends on whether the hour also matches, otherwise
                // falls through to the day-based and date-based labels below.
                if (Live_Start_Date.Value.Date == DateTime.Now.Date)
                {
                    // Same hour: a start at 10:05 compared at 10:06 gives 6 <= 7 and returns "Just
                    // now"; at 10:20 it gives 20 - 5 = 15 minutes.
                    if (DateTime.Now.Hour == Live_Start_Date.Value.Hour)
                    {
                        // Just now if less than 2 minutes since creation otherwise show minutes since creation
                        if (DateTime.Now.Minute <= Live_Start_Date.Value.AddMinutes(2).Minute)
                            return HelperMethods.GetTranslationText("Just now", DataManager);
                        else
                        {
                            inter = (DateTime.Now.Minute - Live_Start_Date.Value.Minute).ToString();
                            subs = HelperMethods.GetTranslationText("minutes ago", DataManager);
                            // The translated text may hold a "~" placeholder for the number;
                            // without one the English phrase is built instead, so "15 minutes ago"
                            // results either way for an untranslated entry.
                            if (!subs.Contains("~"))
                                return inter + " minutes ago";
                            else
                                return subs.Replace("~", inter);
                        }
                    }
                    else
                    {
                        // A start at 08:30 compared at 09:10 matches hour 8 + 1 and returns "1
                        // hour ago"; compared at 11:00 it falls to the next branch and gives 11 -
                        // 8 = 3 hours.
                        if (DateTime.Now.Hour == Live_Start_Date.Value.AddHours(1).Hour)
                            return HelperMethods.GetTranslationText("1 hour ago", DataManager);
                        else
                        {
                            // The count comes from whole clock hours only, so minutes are ignored
                            // in the difference.
                            inter = (DateTime.Now.Hour - Live_Start_Date.Value.Hour).ToString();
                            subs = HelperMethods.GetTranslationText("hours ago", DataManager);
                            if (!subs.Contains("~"))
                                return inter + " hours ago";
                            else
                                return subs.Replace("~", inter);
                        }
                    }
                }
                else if ((DateTime.Now.Date <= Live_Start_Date.Value.Date.AddDays(7)))
                {
                    // Exactly one calendar day earlier uses the singular phrase; older entries in
                    // the window compute a day count below.
                    if (DateTime.Now.Date == Live_Start_Date.Value.Date.AddDays(1))
                        return HelperMethods.GetTranslationText("1 day ago", DataManager);
                    else
                    {
                        // The year check above guarantees both dates share a year, so the
                        // DayOfYear difference is the day count: day 100 viewed on day 104 gives
                        // "4 days ago".
                        inter = (DateTime.Now.DayOfYear - Live_Start_Date.Value.DayOfYear).ToString();
                        subs = HelperMethods.GetTranslationText("days ago", DataManager);
                        if (!subs.Contains("~"))
                            return inter + " days ago";
                        else
                            return subs.Replace("~", inter);
                    }
                }
                else
                {
                    // Builds a culture from the two-letter language of the UI culture, so an en-GB
                    // device formats with the neutral en culture and month names follow the
                    // language rather than the region.
                    var culture = new System.Globalization.CultureInfo(System.Globalization.CultureInfo.CurrentUICulture.TwoLetterISOLanguageName);

                    // Same year but more than a week old: shows day and abbreviated month without
                    // the year.
                    return Live_Start_Date.Value.ToString("d MMM",culture);
                }
            }
        }

        public string NewsContent
        {
            get { return _newsContent; }
            set
            {
                // Raises notifications for every computed property that reads the content, so
                // bindings to the description, stripped text, web view source and HTML wrapper all
                // refresh together.
                _newsContent = value;
                OnPropertyChanged("NewsContent");
                OnPropertyChanged("NewsDescription");
                OnPropertyChanged("NewsDescriptionStripped");
                OnPropertyChanged("NewsContentForWebView");
                OnPropertyChanged("NewsContentWithHTML");
            }
        }

        public string NewsContentWithHTML
        {
            get
            {
                // Wraps the converted content in a minimal HTML page whose style puts vertical
                // margin around spans for display in a web view.
                return "<!DOCTYPE html><html><head><style>span { margin: 10px 0; }</style></head><body>" + NewsContent.ConvertUnicode() + "</body></html>";
            }
        }

        public string Caption
        {
            get { return _caption; }
            set
            {
                // Besides the caption-dependent text properties it raises CellHeight, prompting
                // the list to re-read the row height when a caption arrives.
                _caption = value;
                OnPropertyChanged("Caption");
                OnPropertyChanged("NewsDescription");
                OnPropertyChanged("NewsDescriptionStripped");
                OnPropertyChanged("NewsContentForWebView");
                OnPropertyChanged("CellHeight");
            }
        }

        public string NewsDescription
        {
            get
            {
                // Video and image items keep a media address in NewsContent, so their readable
                // text is the caption; every other type, including a null type, shows the
                // converted content.
                if (NewsType != null && (NewsType.ToLower() == "video" || NewsType.ToLower() == "image"))
                {
                    return Caption;
                }
                else
                    return NewsContent.ConvertUnicode();
            }
        }

        public FormattedString NewsDescriptionStripped
        {
            get
            {
                // NewsContent must be non-null here; content starting with "http" is treated as a
                // media address and the caption is formatted instead.
                if (NewsContent.ToLower().StartsWith("http", StringComparison.Ordinal))
                    return HelperMethods.HtmltoFormattedString(DataManager, DataManager.Options.PrimaryTextSize, Caption, TextColour.ToHex(), this);

                try
                {
                    return HelperMethods.HtmltoFormattedString(DataManager, DataManager.Options.PrimaryTextSize, NewsContent, TextColour.ToHex(), this);
                }
                catch (Exception)
                {
                    // If the HTML conversion throws, tags are stripped with a non-greedy pattern,
                    // so "<b>Hi</b> there" becomes "Hi there" as plain text.
                    return Regex.Replace(NewsContent, "<.*?>", string.Empty);
                }
            }
        }

        public WebViewSource NewsContentForWebView
        {
            get
            {
                // Chooses the same source as NewsDescriptionStripped, caption for media addresses
                // and content otherwise, wrapped in a white-background page with this item as the
                // binding context.
                if (NewsContent.ToLower().StartsWith("http", StringComparison.Ordinal))
                    return new HtmlWebViewSource { Html = "<html><head><style type=\"text/css\">html, body { background:white; }</style></head><body>" + Caption.DecodeEncodedNonAsciiCharacters() + "</body></html>", BindingContext = this };
                else
                    return new HtmlWebViewSource { Html = "<html><head><style type=\"text/css\">html, body { background:white; }</style></head><body>" + NewsContent.DecodeEncodedNonAsciiCharacters() + "</body></html>", BindingContext = this };
            }
        }

        public Dictionary<string, string> Links
        {
            get
            {
                // Collects the anchors in NewsDescription as display text mapped to target
                // address; the dictionary is always returned, possibly empty.
                Dictionary<string, string> newsLinks = new Dictionary<string, string>();
                try
                {
                    var doc = new HtmlDocument();
                    // Parsing uses HtmlAgilityPack, which tolerates fragments, so plain text
                    // without anchors simply yields no links.
                    doc.LoadHtml(NewsDescription);
                    var linkNodeList = doc.DocumentNode?.Descendants("a")?.Where(a => a.Attributes["href"] != null)?.ToList();
                    foreach (var linkNode in linkNodeList)
                    {
                        var documentText = linkNode.InnerText;
                        // Texts of 25 characters or more are cut to their first 25 and given
                        // "...", so a text of exactly 25 characters also gains the ellipsis.
                        if (documentText.Length >= 25)
                            documentText = documentText.Substring(0, 25) + "...";

                        // Keys must be unique for Add, so repeats get a suffix counted from keys
                        // with the same prefix: three anchors reading "Read more" become "Read
                        // more", "Read more (2)" and "Read more (3)".
                        int count = newsLinks.Keys.Count(k => k.StartsWith(documentText));
                        if (count > 0)
                            documentText += string.Format(" ({0})", ++count);

                        // Encoded spaces in the href are turned back into spaces before GetUrl
                        // normalises the address.
                        newsLinks.Add(documentText, linkNode.Attributes["href"].Value.Replace("%20", " ").GetUrl());
                    }
                }
                catch { }
                // Any parse or add failure is swallowed by the empty catch, so the links gathered
                // before the failure are what the caller receives.
                return newsLinks;
            }
        }

        public Thickness CaptionDescriptionMargin
        {
            get
            {
                // A media item with no caption has no text block, so it gets a uniform margin of
                // 5; otherwise 5 horizontal and 10 vertical leave room around the text.
                if (NewsContent.ToLower().StartsWith("http", StringComparison.Ordinal) && string.IsNullOrWhiteSpace(Caption))
                    return 5;
                else
                    return new Thickness(5, 10);
            }
        }

        public bool CommentsVisible { get; set; }

        public string CommentsNum
        {
            get
            {
                // A null count shows as "0" rather than an empty label.
                if (NoOfComments != null)
                    return NoOfComments.ToString();

                return "0";
            }
        }

        public string LikesNum
        {
            get
            {
                if (NoOfLikes != null)
                    return NoOfLikes.ToString();

                return "0";
            }
        }

        /// <summary>
        /// Only an Active value of 1 shows the post; removal sets Active to 0 and raises this
        /// property to hide the row.
        /// </summary>
        public bool ShowPost => Active == 1 ? true : false;

        public string CommentsNumLarge
        {
            get
            {
                if (NoOfComments != null)
                    return NoOfComments.ToString();

                return "0";
            }
        }

        /// <summary>
        /// Used to indicate the number of times this news item has been liked
        /// </summary>
        public int? Likes
        {
            get
            {
                return NoOfLikes;
            }
            set
            {
                // Writes the inherited count and raises the three like-dependent properties so
                // count, icon and label change together.
                NoOfLikes = value;

                OnPropertyChanged("LikesNum");
                OnPropertyChanged("LikedIconURL");
                OnPropertyChanged("LikeOrLiked");
            }
        }

        public int? CommentsNo
        {
            get
            {
                return NoOfComments;
            }
            set
            {
                // Writes the inherited comment count and raises CommentsNum so the bound label
                // refreshes.
                NoOfComments = value;

                OnPropertyChanged("CommentsNum");
            }
        }

        public string LikeOrLiked
        {
            get
            {
                // HasLiked of 1 reads "Liked"; null or any other value reads "Like", both passed
                // through translation.
                return HelperMethods.GetTranslationText((HasLiked != null && HasLiked.Value == 1) ? "Liked" : "Like", DataManager);
            }
        }

        public string LikesNumLarge
        {
            get
            {
                if (NoOfLikes != null)
                    return NoOfLikes.ToString();

                return "0";
            }
        }

        public bool CanBeDeleted { get; set; }

        public bool LargeNumberGrid
        {
            get
            {
                // Comparing a null count with a lifted operator is false, so null falls to
                // SmallNumberGrid; for any value exactly one of the two grids is true, with 100
                // the first large count.
                return NoOfLikes > 99;
            }
        }

        public bool SmallNumberGrid
        {
            get
            {
                // The explicit null test is needed because a lifted comparison with null returns
                // false.
                return NoOfLikes < 100 || NoOfLikes == null;
            }
        }

        public Color BackgroundColour { get; set; }

        public string IconUrl
        {
            get
            {
                // NewsType must be non-null; the lowercase type picks one of four remote icons and
                // any other type gets an empty string.
                switch (NewsType.ToLower())
                {
                    case "image":
                        return "http://www.newsfeed-assets.example/MobileApp/images/ImageIconNew.png";
                    case "text":
                        return "http://www.newsfeed-assets.example/MobileApp/images/TextIconNew.png";
                    case "video":
                        return "http://www.newsfeed-assets.example/MobileApp/images/VideoIconNew.png";
                    case "audio":
                        return "http://www.newsfeed-assets.example/MobileApp/images/audioIconNew.png";
                    default:
                        return "";
                }
            }
        }

        public string NewsOwner
        {
            get
            {
                return Author;
            }
        }

        public SvgImageSource LikedIconURL
        {
            get
            {
                // Loads the filled or outline heart from embedded SVG resources using the same
                // HasLiked rule as LikeOrLiked.
                return HasLiked != null && HasLiked.Value == 1 ? SvgImageSource.FromResource("Bravatec.Xamarin.Shell.Images.liked.svg") : SvgImageSource.FromResource("Bravatec.Xamarin.Shell.Images.like.svg");
            }
        }

        public string TypeOfNews
        {
            get
            {
                // Lowercases NewsType for bindings and triggers; a null type throws here.
                return NewsType.ToLower();
            }
        }

        public int OverrideOrder_Priority
        {
            get
            {
                // Casts the inherited priority to an int for ordering bindings.
                return (int)Priority;
            }
        }

        public double CellHeight { get; set; }

        bool _navigating, _placeholderMuId;
        /// <summary>
        /// Busy flag shared by every command; handlers set it around network calls and navigation
        /// and return early while it is set, even if a stale CanExecute still lets the tap through.
        /// </summary>
        public bool Navigating
        {
            get { return _navigating; }
            set
            {
                _navigating = value;
            }
        }

        /// <summary>
        /// When set, liking and opening the likes page return immediately.
        /// </summary>
        public bool PlaceholderMuId
        {
            get { return _placeholderMuId; }
            set
            {
                _placeholderMuId = value;
            }
        }

        #region Likes

        Command _LikeItem;
        public Command LikeItem
        {
            get
            {
                // Created once and cached, so every binding shares one command instance and its
                // CanExecute predicate reads Navigating.
                return _LikeItem ?? (_LikeItem = new Command(ExecuteLikeItem, () => { return !Navigating; }));
            }
        }

        async void ExecuteLikeItem()
        {
            if (Navigating)
                return;

            // Placeholder items are blocked before any state changes, so no count or icon moves.
            if (PlaceholderMuId)
                return;

            // Only a stored 0 takes the like branch; a null HasLiked compares unequal to 0 and
            // takes the unlike branch.
            if (HasLiked == 0)
            {
                // Liking...
                Navigating = true;

                // The like is applied locally before the call so the icon and count change
                // immediately; a failed call leaves the local change in place and only reports the
                // fault.
                HasLiked = 1;

                // A count of 4 becomes 5; a null count starts at 1.
                Likes = Likes == null ? 1 : Likes = Likes + 1;

                OnPropertyChanged("LikesNum");
                OnPropertyChanged("LikedIconURL");

                try
                {
                    // Posts the like for this item and the current multi-user;
                    // DataManager.MultiUser must be set or the URL build throws inside the try and
                    // is reported as a fault.
                    if ((await _api.CallApiAsync<bool>(string.Format("/v1/news/Like?NewsId={0}&MultiUserId={1}", NewsItemId, DataManager.MultiUser.MultiUserId), RequestMethod.Post)).Item1)
                    {
                        Navigating = false;
                    }
                }
                catch
                {
                    DataManager.APIFaultMessage("News/Like");
                }
                finally
                {
                    // The finally block clears the busy flag on success, failure and exceptions,
                    // so the item never stays locked.
                    Navigating = false;
                }
            }
            else
            {
                // Unliking...
                Navigating = true;

                HasLiked = 0;

                // A count of 5 becomes 4; a null count is set to 0 rather than going negative.
                Likes = Likes == null ? 0 : Likes = Likes - 1;

                OnPropertyChanged("LikesNum");
                OnPropertyChanged("LikedIconURL");

                try
                {
                    // Unliking hits the same endpoint with the Unlike request method, so the
                    // server tells the two actions apart by method, not by path.
                    if ((await _api.CallApiAsync<bool>(string.Format("/v1/news/Like?NewsId={0}&MultiUserId={1}", NewsItemId, DataManager.MultiUser.MultiUserId), RequestMethod.Unlike)).Item1)
                    {
                        Navigating = false;
                    }
                }
                catch
                {
                    DataManager.APIFaultMessage("News/Unlike");
                }
                finally
                {
                    Navigating = false;
                }
            }
        }

        #endregion

        #region View Likes Page

        Command _viewLikesPage;
        public Command ViewLikesPage
        {
            get
            {
                return _viewLikesPage ?? (_viewLikesPage = new Command(ExecuteViewLikesPage, () => { return !Navigating; }));
            }
        }

        void ExecuteViewLikesPage()
        {
            if (Navigating)
                return;
            if (PlaceholderMuId)
                return;
            // Navigation is queued onto the main thread; Navigating is set only inside the queued
            // action, so it spans the push itself.
            Device.BeginInvokeOnMainThread(async () =>
            {
                Navigating = true;
                // The likes page receives the data manager, the owning feed and this item, so it
                // can read and update the item directly.
                await Application.Current.MainPage.Navigation.PushAsync(new NewsLikesPage(DataManager, newsClass, this));
                Navigating = false;
            });
        }



        #endregion

        #region View Comments Page

        Command _viewCommentsPage;
        public Command ViewCommentsPage
        {
            get
            {
                return _viewCommentsPage ?? (_viewCommentsPage = new Command(ExecuteViewCommenetsPage, () => { return !Navigating; }));
            }
        }

        void ExecuteViewCommenetsPage()
        {
            if (Navigating)
                return;
            if (PlaceholderMuId)
                return;
        }

        #endregion

        readonly Command _captionClick;
        public Command CaptionClick
        {
            get
            {
                return _captionClick ?? new Command(ExecuteCaptionClick, () =>
                {
                   
                    return !Navigating;
                });
            }
        }

        async void ExecuteCaptionClick()
        {
            if (Navigating)
                return;

            // A caption without "<p>" is treated as plain text and scanned word by word for
            // addresses; otherwise it is parsed as HTML below.
            if (!string.IsNullOrWhiteSpace(Caption) && !Caption.Contains("<p>"))
            {
                var linkList = new List<string>();
                // Newlines become spaces so every token is split on a single separator.
                foreach (var item in Caption.Replace("\n", " ").Split(' '))
                {
                    if (item.ToLower().Contains("http://") || item.ToLower().Contains("https://"))
                    {
                        // The token is cut to start at "http", so a word such as "see:http…" keeps
                        // only the address part; a trailing punctuation mark stays attached.
                        var lnk = item.Substring(item.ToLower().IndexOf("http"));
                        linkList.Add(lnk);
                    }
                }

                // One address opens straight away; several show an action sheet, and none does
                // nothing.
                if (linkList.Count == 1)
                {
                    linkList.FirstOrDefault().OpenLinkInNewPage();
                }
                else if (linkList.Count > 1)
                {
                    var r = await Application.Current.MainPage.DisplayActionSheet(HelperMethods.GetTranslationText("Links", DataManager), HelperMethods.GetTranslationText("Cancel", DataManager), null, linkList.ToArray());

                    // The action sheet returns null or the cancel text when dismissed, so only a
                    // returned address that is in the list is opened.
                    if (r != null && linkList.Contains(r))
                        r.OpenLinkInNewPage();
                }
            }
            else
            {
                // HTML path: the caption is preferred, then the content; with neither there is
                // nothing to open.
                var doc = new HtmlDocument();
                if (!string.IsNullOrWhiteSpace(Caption))
                    doc.LoadHtml(Caption);
                else if (!string.IsNullOrWhiteSpace(NewsContent))
                    doc.LoadHtml(NewsContent);
                else
                    return;

                // Only anchors carrying an href are gathered, so this list and linkList end up the
                // same length.
                var linkNodeList = doc.DocumentNode?.Descendants("a")?.Where(a => a.Attributes["href"] != null)?.ToList();
                var linkList = new List<string>();

                foreach (var linkNode in linkNodeList)
                {
                    var link = linkNode.Attributes?.FirstOrDefault(f => f.Name == "href");
                    // Encoded spaces become real spaces before the address is opened or examined.
                    if (link != null)
                        linkList.Add(link.Value.Replace("%20", " "));
                }

                if (linkList.Count == 1)
                {
                    var r = linkList.FirstOrDefault();
                    // Addresses into the console documents or resources folders are swapped for a
                    // storage address fetched from the API; any other address opens as it is.
                    if ((r.ToLower().Contains("/xconsole/documents/") || r.ToLower().Contains("/xconsole/resources/")))
                    {
 
                        // The swap happens only when a data manager is available; otherwise a
                        // single document link does nothing.
                        if (HelperMethods.GetDataManager() is DataManager _dataManager)
                        {
                            // Unescapes before splitting, so ".../documents/Report%20Q1.pdf" gives
                            // file "Report Q1.pdf" and container "documents".
                            r = Uri.UnescapeDataString(r);
                            var file_name = r.Substring(r.LastIndexOf("/", StringComparison.Ordinal) + 1).Replace("&amp;", "&");
                            var container_name = r.ToLower().Contains("/xconsole/documents/") ? "documents" : "resources";

                            try
                            {
                                // Task.Run with .Result blocks the calling thread until the lookup
                                // finishes; this branch reads the reply as a dictionary and uses
                                // its first value as the storage address.
                                var urlMap = Task.Run(async () => await _api.CallApiAsync<Dictionary<string, string>>("/v1/news/AzureUrl?ContainerName=" + container_name + "&Filename=" + file_name)).Result;
                                if (urlMap.Item1 && urlMap.Item2 != null)
                                {
                                    string s_urlMap = urlMap.Item2.Values.First();

                                    // On iOS spaces in the returned address are encoded again
                                    // before opening; a blank reply falls back to the original
                                    // link.
                                    if (Device.RuntimePlatform == "iOS")
                                        s_urlMap = s_urlMap.Replace(" ", "%20");

                                    (string.IsNullOrWhiteSpace(s_urlMap) ? r : s_urlMap).OpenLinkInNewPage();
                                }
                                else
                                    r.OpenLinkInNewPage();
                            }
                            catch { DataManager.APIFaultMessage("News/AzureUrl"); }
                        }
                    }
                    else
                    {
                        r.OpenLinkInNewPage();
                    }
                }
                else if (linkNodeList.Count > 1)
                {
                    // Several links: the user picks one from an action sheet, and the choice then
                    // takes the same document swap or direct opening as the single-link case.
                    var r = await Application.Current.MainPage.DisplayActionSheet(HelperMethods.GetTranslationText("Links", DataManager), HelperMethods.GetTranslationText("Cancel", DataManager), null, linkList.ToArray());

                    if (r != null && linkList.Contains(r))
                    {
                        if ((r.ToLower().Contains("/xconsole/documents/") || r.ToLower().Contains("/xconsole/resources/")))
                        {
                            if (HelperMethods.GetDataManager() is DataManager _dataManager)
                            {
                                r = Uri.UnescapeDataString(r);
                                var file_name = r.Substring(r.LastIndexOf("/", StringComparison.Ordinal) + 1).Replace("&amp;", "&");
                                var container_name = r.ToLower().Contains("/xconsole/documents/") ? "documents" : "resources";

                               
                                try
                                {
                                    // This branch reads the reply as a list of key/value objects
                                    // and needs at least one entry; otherwise the original link is
                                    // opened.
                                    var urlMap = Task.Run(async () => await _api.CallApiAsync<List<KeyValueDatabaseObject>>("/v1/news/AzureUrl?ContainerName=" + container_name + "&Filename=" + file_name)).Result;
                                    if (urlMap.Item1 && urlMap.Item2 != null && urlMap.Item2.Count > 0)
                                    {
                                        string s_urlMap = urlMap.Item2.First().Value;

                                        if (Device.RuntimePlatform == "iOS")
                                            s_urlMap = s_urlMap.Replace(" ", "%20");

                                        (string.IsNullOrWhiteSpace(s_urlMap) ? r : s_urlMap).OpenLinkInNewPage();
                                    }
                                    else
                                        r.OpenLinkInNewPage();
                                }
                                catch { DataManager.APIFaultMessage("News/AzureUrl"); }
                            }
                        }
                        else
                            r.OpenLinkInNewPage();
                    }
                }
            }
        }

        readonly Command _viewFullScreenNewsItem;
        public Command ViewFullScreenNewsItem
        {
            get
            {
                return _viewFullScreenNewsItem ?? new Command(ExecuteFullScreenNewsItem, () => { return !Navigating; });
            }
        }

        async void ExecuteFullScreenNewsItem()
        {
            if (Navigating)
                return;

            // The comparison is case-sensitive, so only a type of exactly "Image" opens the
            // long-press image page with the title and image address.
            if (NewsType == "Image")
            {
                Navigating = true;
                await Application.Current.MainPage.Navigation.PushAsync(new GenericImageLongPress(DataManager, NewsTitle, NewsContent));
                Navigating = false;
                return;
            }

            var html = "";
            // Every remaining case fills this page, and the push at the end shows it; a type
            // matching no case, or a platform matching no audio branch, pushes it empty.
            var contentPage = new ContentPage();

            switch (NewsType)
            {
                case "Video":
                    // The content is a media address, so the web view loads it directly as a URL
                    // source.
                    var videoWebView = new WebView
                    {
                        VerticalOptions = LayoutOptions.FillAndExpand,
                        HorizontalOptions = LayoutOptions.FillAndExpand,
                        Source = NewsContent
                    };
                    contentPage.Title = NewsTitle;
                    contentPage.Content = videoWebView;
                    break;
                case "Text":
                    // Links always returns a dictionary, so this guard never stops the method; an
                    // item with no anchors takes the inline HTML path below.
                    if (Links == null)
                        return;

                    var links = Links;
                    // With no links FirstOrDefault yields a default pair whose Value is null,
                    // which selects the inline HTML page.
                    var link = links.FirstOrDefault().Value;
                    if (links.Count > 1)
                    {
                        var choice = await Application.Current.MainPage.DisplayActionSheet(HelperMethods.GetTranslationText("Links", DataManager), HelperMethods.GetTranslationText("Cancel", DataManager), null, links.Select(c => c.Key).ToArray());
                        // The sheet shows the display texts; the chosen text maps back to its
                        // address, and cancelling leaves null so the content is shown inline
                        // instead.
                        link = choice != null && links.TryGetValue(choice, out var chosenLink) ? chosenLink : null;
                    }

                    if (link != null)
                    {
                        // Document and resource links are resolved to a storage address exactly as
                        // in ExecuteCaptionClick, reading the reply as a list of key/value
                        // objects.
                        if (link.ToLower().Contains("/xconsole/documents/") || link.ToLower().Contains("/xconsole/resources/"))
                        {
                            // Without a data manager the method returns before navigating
                            // anywhere.
                            if (HelperMethods.GetDataManager() == null)
                                return;

                            link = Uri.UnescapeDataString(link);
                            var fileName = link.Substring(link.LastIndexOf("/", StringComparison.Ordinal) + 1).Replace("&amp;", "&");
                            var containerName = link.ToLower().Contains("/xconsole/documents/") ? "documents" : "resources";

                            try
                            {
                                var urlMap = Task.Run(async () => await _api.CallApiAsync<List<KeyValueDatabaseObject>>("/v1/news/AzureUrl?ContainerName=" + containerName + "&Filename=" + fileName)).Result;
                                if (urlMap.Item1 && urlMap.Item2 != null && urlMap.Item2.Count > 0)
                                {
                                    string s_urlMap = urlMap.Item2.First().Value;

                                    if (Device.RuntimePlatform == "iOS")
                                        s_urlMap = s_urlMap.Replace(" ", "%20");

                                    (string.IsNullOrWhiteSpace(s_urlMap) ? link : s_urlMap).OpenLinkInNewPage();
                                }
                                else
                                    link.OpenLinkInNewPage();
                            }
                            catch { DataManager.APIFaultMessage("News/AzureUrl"); }
                        }
                        else
                        {
                            try
                            {
                                // Encoded ampersands are turned back into "&" before opening; any
                                // exception while opening is ignored.
                                link = link.Replace("&amp;", "&");
                                link.OpenLinkInNewPage();
                            }
                            catch { }
                        }
                    }
                    else
                    {
                        // Inline view: the raw content is wrapped in a page with a fixed viewport,
                        // font and link colour, and pushed straight away under the item title.
                        html = "<html><head><meta name='viewport' content='width=device-width,initial-scale=1,maximum-scale=1'/><style type=\"text/css\"> html,body { background: #FFFFFF; color: #242424; font-size:13px; font-family: Verdana, Geneva, sans-serif; } .newsTagTextColour { color: #0075C9 }</style></head><body>" + NewsContent + "</body></html>";
                        var textWebView = new WebView
                        {
                            VerticalOptions = LayoutOptions.FillAndExpand,
                            HorizontalOptions = LayoutOptions.FillAndExpand,
                            Source = new HtmlWebViewSource { Html = html },
                            HeightRequest = 5000,
                            WidthRequest = 5000
                        };
                        await Application.Current.MainPage.Navigation.PushAsync(new ContentPage { Content = textWebView, Title = TitleText });
                    }
                    // Text returns here, so it never reaches the shared push at the end of the
                    // method.
                    return;
                case "Audio":
                    if (Device.RuntimePlatform == "iOS")
                    {
                        // Key for the single sign-on request: single-user id, multi-user id, a
                        // fixed "newsmedia" marker and the news id, with "0" for any absent user,
                        // for example "12;34;newsmedia;56".
                        var key = string.Format("{0};{1};newsmedia;{2}",
                            DataManager.SingleUser == null ? "0" : DataManager.SingleUser.SingleId.ToString(),
                            DataManager.MultiUser == null ? "0" : DataManager.MultiUser.MultiUserId.ToString(),
                            NewsId);

                        try
                        {
                            // Requests a sign-on token synchronously; the token is then appended
                            // to the media handler address that the web view loads.
                            var sso = Task.Run(async () => await _api.CallApiAsync<string>("/v1/misc/SSO?ClientGuid=App to AzureMedia Handler&Key=" + key, RequestMethod.Post)).Result;
                            if (sso.Item1)
                            {
                                // A successful call with no token returns without opening any
                                // page.
                                if (sso.Item2 == null)
                                    return;

                                var linkUrl = "https://services.media-portal.example/handlers/AzureMedia.ashx?SSO=" + sso.Item2;
                                // The content is set in a queued main-thread action; the push at
                                // the end is queued after it, so the page already has its web view
                                // when shown.
                                Device.BeginInvokeOnMainThread(() =>
                                {
                                    var audioWebView = new WebView
                                    {
                                        VerticalOptions = LayoutOptions.FillAndExpand,
                                        HorizontalOptions = LayoutOptions.FillAndExpand,
                                        Source = linkUrl
                                    };
                                    contentPage.Title = NewsTitle;
                                    contentPage.Content = audioWebView;
                                });
                            }
                        }
                        catch
                        {
                            DataManager.APIFaultMessage("Misc/SSO");
                        }
                    }
                    else if (Device.RuntimePlatform == "Android")
                    {
                        // Android builds its own audio page: title and author are decoded and then
                        // HTML-encoded, followed by the creation date and a divider.
                        html = "<html><head><style type=\"text/css\"> html,body { background: #FFFFFF; color: #242424; font-size:13px; font-family: Verdana, Geneva, sans-serif; } .dividerLine { width:97%; height:1px; background:#CCCCCC; margin: 10px 5px; } </style></head><body><div style=\"font-size:18px;\"><strong>" + System.Net.WebUtility.HtmlEncode(NewsTitle.DecodeEncodedNonAsciiCharacters()) + "</strong></div><div><span>Author: </span><span><strong>" + System.Net.WebUtility.HtmlEncode(Author.DecodeEncodedNonAsciiCharacters()) + "</strong></span></div><div style=\"font-size:12px;margin:4px 0;\">" + CreateDate.ToString("dd MMMM yyyy HH:mm") + "</div><div class=\"dividerLine\"></div>";
                        // The audio address is HTML-encoded into the source attribute of a native
                        // audio player element.
                        html = html + "<audio style=\"width: 100 %; max - height:80px; margin: 5px; \" controls=\"\"><source src=\"" + System.Net.WebUtility.HtmlEncode(NewsContent) + "\"/></audio>";
                        // The caption is added after a divider only when present, inserted as HTML
                        // without encoding.
                        if (!string.IsNullOrWhiteSpace(Caption))
                        {
                            html = html + "<div class=\"dividerLine\"></div>";
                            html = html + "<div>" + Caption + "</div>";
                        }
                        html = html + "</body></html>";

                        // The grid and web view are built on the main thread; any exception there
                        // is swallowed and the page stays empty.
                        Device.BeginInvokeOnMainThread(() =>
                        {
                            try
                            {
                                var audioGrid = new Grid
                                {
                                    HorizontalOptions = LayoutOptions.FillAndExpand,
                                    VerticalOptions = LayoutOptions.FillAndExpand
                                };
                                audioGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
                                audioGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });

                                var htmlWebView = new WebView
                                {
                                    VerticalOptions = LayoutOptions.FillAndExpand,
                                    HorizontalOptions = LayoutOptions.FillAndExpand,
                                    Source = new HtmlWebViewSource { Html = html },
                                    HeightRequest = 5000,
                                    WidthRequest = 5000
                                };
                                contentPage.Title = NewsTitle;
                                audioGrid.Children.Add(htmlWebView);
                                contentPage.Content = audioGrid;
                            }
                            catch (Exception) { }
                        });
                    }
                    break;
            }

            // Shared push for the video and audio cases, with Navigating set while the push runs.
            Device.BeginInvokeOnMainThread(async () =>
            {
                Navigating = true;
                await Application.Current.MainPage.Navigation.PushAsync(contentPage);
                Navigating = false;
            });
        }

        /// <summary>
        /// Stacks a cached, page-width image over an SVG placeholder in the same grid cell, so the
        /// placeholder shows until and around the loaded image.
        /// </summary>
        ContentView CreateNewsImageView(ImageSource source)
        {
            try
            {
                var newGrid = new Grid() { IsClippedToBounds = true };

                // The placeholder fills the cell with AspectFill, while the image on top uses
                // AspectFit, so letterbox areas show the placeholder.
                newGrid.Children.Add(new SvgCachedImage

                {
                    DownsampleToViewSize = true,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.FillAndExpand,

                    Aspect = Aspect.AspectFill,

                    Source = SvgImageSource.FromResource("Bravatec.Xamarin.Shell.Images.photo_background.svg"),
                    Margin = 0
                }, 0, 0);

                // Width is taken from the current main page, so the image spans the screen width
                // at build time.
                var newCachedImage = new FFImageLoading.Forms.CachedImage()
                {
                    WidthRequest = Application.Current.MainPage.Width,
                    Source = source,
                    Aspect = Aspect.AspectFit,
                    DownsampleToViewSize = true
                };

                newGrid.Children.Add(newCachedImage, 0, 0);

                

                var newContentView = new ContentView()
                {
                    Content = newGrid,
                    WidthRequest = Application.Current.MainPage.Width
                };

                return newContentView;
            } catch (Exception ee)
            {
                // Any failure while building returns an empty view with a fixed height of 300,
                // keeping the row from collapsing.
                return new ContentView() { Content = new Grid() , HeightRequest = 300 };

            }
        }

        /// <summary>
        /// Fixed height for video and audio preview rows.
        /// </summary>
        const int NEWS_ITEM_HEIGHT = 300;

        public View MediaView
        {
            get
            {
                // Determine what media view we should show
                // Three possibilies
                // ->Text
                //      No media
                // ->Image
                //      The url itself
                // ->Video / Audio
                //      Image from thumbnail URL with a play button if found and a media icon
                //	    If no thumbnail present show placeholder image and a media icon

                switch (NewsType.ToLower())
                {
                    case "image":
                        // A content address containing "gif" on a non-iOS platform while OnScreen
                        // is set gets a thumbnail preview with a play overlay instead of loading
                        // the animation directly.
                        if (NewsContent.ToLower().Contains("gif") && OnScreen && Device.RuntimePlatform != Device.iOS)
                        {
                            // For now we need to show the normal image for iOS
                            // For Android GIFs we wait before creating the CachedImage

                            var grid = new Grid() { IsClippedToBounds = true };

                            grid.Children.Add(new SvgCachedImage {
                                DownsampleToViewSize = true,
                                Aspect = Aspect.AspectFill,
                                HorizontalOptions = LayoutOptions.FillAndExpand,
                                VerticalOptions = LayoutOptions.FillAndExpand,
                                Source = SvgImageSource.FromResource("Bravatec.Xamarin.Shell.Images.photo_background.svg"),
                                Margin = 0
                            }, 0, 0);

                            // The preview image and the padded play button share cell 0,0 with the
                            // placeholder, so they draw on top of it in the order added.
                            var source = new Image() { Aspect = Aspect.AspectFit };

                            var playButton = new Image() { Aspect = Aspect.AspectFit, Source = ImageSource.FromResource("Bravatec.Xamarin.Shell.Images.play.png") };
                            var wrapperGrid = new Grid() { Padding = 20 };
                            wrapperGrid.Children.Add(playButton, 0, 0);
                            grid.Children.Add(source, 0, 0);
                            grid.Children.Add(wrapperGrid, 0, 0);

                            // A thumbnail address is used when present; otherwise a bundled video
                            // image stands in.
                            if (!string.IsNullOrWhiteSpace(ThumbnailUrl))
                                source.Source = ThumbnailUrl;
                            else
                                source.Source = ImageSource.FromResource("Bravatec.Xamarin.Shell.Images.video.png");
 
                            return new ContentView()
                            {
                                Content = grid,
                                WidthRequest = Application.Current.MainPage.Width
                            };

                        }
                        else
                        {
                            try
                            {
                                // An invalid address makes the Uri constructor throw, which is
                                // caught below and replaced by a blank page-width view.
                                return CreateNewsImageView(ImageSource.FromUri(new Uri(NewsContent)));
                            }
                            catch (Exception)
                            {
                                return new ContentView()
                                {
                                    Content = new Grid()
                                    {
                                        HorizontalOptions = LayoutOptions.FillAndExpand,
                                        VerticalOptions = LayoutOptions.FillAndExpand
                                    },
                                    WidthRequest = Application.Current.MainPage.Width
                                };
                            }
                        }

                    // Video previews use the same layering as the GIF case but with a fixed row
                    // height instead of the page width.
                    case "video":
                        var videoGrid = new Grid() { IsClippedToBounds = true };
                        videoGrid.Children.Add(new SvgCachedImage
                        {
                            DownsampleToViewSize = true,
                            HorizontalOptions = LayoutOptions.FillAndExpand,
                            VerticalOptions = LayoutOptions.FillAndExpand,

                            Aspect = Aspect.AspectFill,

                            Source = SvgImageSource.FromResource("Bravatec.Xamarin.Shell.Images.photo_background.svg"),
                            Margin = 0
                        }, 0, 0);

                        var image = new Image() { Aspect = Aspect.AspectFit };

                        var videoPlayButton = new Image() { Aspect = Aspect.AspectFit, Source = ImageSource.FromResource("Bravatec.Xamarin.Shell.Images.play.png") };
                        var videoWrapperGrid = new Grid() { Padding = 20 };
                        videoWrapperGrid.Children.Add(videoPlayButton, 0, 0);
                        videoGrid.Children.Add(image, 0, 0);
                        videoGrid.Children.Add(videoWrapperGrid, 0, 0);

                        if (!string.IsNullOrWhiteSpace(ThumbnailUrl))
                        {
                            image.Source = ThumbnailUrl;

 
                        }
                        else
                            image.Source = ImageSource.FromResource("Bravatec.Xamarin.Shell.Images.video.png");
                        return new ContentView()
                        {
                            Content = videoGrid,
                            HeightRequest = NEWS_ITEM_HEIGHT
                        };
                    case "audio":
                        // Audio previews show only the placeholder and the play overlay at the
                        // fixed row height.
                        var audioGrid = new Grid() { IsClippedToBounds = true };

                        audioGrid.Children.Add(new SvgCachedImage

                        {
                            DownsampleToViewSize = true,
                            HorizontalOptions = LayoutOptions.FillAndExpand,
                            VerticalOptions = LayoutOptions.FillAndExpand,

                            Aspect = Aspect.AspectFill,

                            Source = SvgImageSource.FromResource("Bravatec.Xamarin.Shell.Images.photo_background.svg"),
                            Margin = 0
                        }, 0, 0);

                        var audioImage = new Image { Aspect = Aspect.AspectFit };
                        var audioPlayButton = new Image() { Aspect = Aspect.AspectFit, Source = ImageSource.FromResource("Bravatec.Xamarin.Shell.Images.play.png") };
                        var audioWrapperGrid = new Grid() { Padding = 20 };

                        audioWrapperGrid.Children.Add(audioPlayButton, 0, 0);

                        audioGrid.Children.Add(audioWrapperGrid, 0, 0);

                        audioImage.Source = ImageSource.FromResource("Bravatec.Xamarin.Shell.Images.video.png");

                        return new ContentView()
                        {
                            Content = audioGrid,
                            HeightRequest = NEWS_ITEM_HEIGHT
                        };

                    case "text":
                    default:
                        // Text items and unknown types get a zero-height view, so the media row
                        // takes no space.
                        return new ContentView
                        {
                            HeightRequest = 0
                        };
                }
            }
        }

        async Task<byte[]> GetUrlBytes()
        {
            // Downloads the raw bytes at the NewsContent address with a new HttpClient.
            return await new System.Net.Http.HttpClient().GetByteArrayAsync(NewsContent);
        }

        #region Properties, Command and Methods

        public string MediaSource { get; set; }
        public string MediaVisable { get; set; }

        /// <summary>
        /// API client used for every like, lookup, sign-on and delete call in this item.
        /// </summary>
        public Api _api { get; set; }

        Command _RemovePostItem;
        public Command RemovePostItem
        {
            get
            {
                return _RemovePostItem ?? (_RemovePostItem = new Command(ExecuteRemovePostItem, () => { return !Navigating; }));
            }
        }

        void ExecuteRemovePostItem()
        {
            if (Navigating)
                return;
            // Runs on the main thread because it first shows a confirmation dialog and only
            // continues on "Yes".
            Device.BeginInvokeOnMainThread(async () =>
            {
                if (!await Application.Current.MainPage.DisplayAlert(HelperMethods.GetTranslationText("Confirm", DataManager), HelperMethods.GetTranslationText("Are you sure that you want to delete", DataManager) + "?", HelperMethods.GetTranslationText("Yes", DataManager), HelperMethods.GetTranslationText("No", DataManager)))
                    return;

                Navigating = true;

                // The delete request is sent with a copy of this item marked inactive, carrying
                // its id, title, type, content, caption and comment setting.
                var newsItem = new NewsListViewItem(DataManager.Options) { NewsId = NewsItemId, NewsTitle = NewsTitle, NewsType = NewsType, NewsContent = NewsContent, Caption = Caption, Active = 0, AllowComments = AllowComments };

                // For media types the content address is reduced to its stored file name:
                // "abc_photo.jpg?token" becomes "photo.jpg".
                if (new string[] { "Image", "Video", "Audio" }.Contains(newsItem.NewsType))
                {
                    try
                    {
                        // Takes the text after the first underscore; without an underscore IndexOf
                        // returns -1, so the whole string is kept.
                        string fileName = newsItem.NewsContent.Substring(newsItem.NewsContent.IndexOf("_") + 1);
                        // Cuts at the first "?"; without one Substring throws, the catch swallows
                        // it, and the copy keeps its full content.
                        fileName = fileName.Substring(0, fileName.IndexOf("?"));

                        newsItem.NewsContent = fileName;
                    }
                    catch { }
                }



                try
                {
                    // Sends the copy as the DELETE body; only a true result hides the row and
                    // refreshes the feed.
                    if ((await _api.CallApiAsync<bool>("/v1/news/NewsId", RequestMethod.Delete, newsItem)).Item1)
                    {
                        // Marks this item inactive and raises ShowPost so the bound row hides
                        // before the feed refresh.
                        Active = 0;
                        OnPropertyChanged("ShowPost");

                        // The refresh and the confirmation alert are queued on the main thread;
                        // newsClass must be set or RefreshNews throws.
                        Device.BeginInvokeOnMainThread(() =>
                        {
                            newsClass.RefreshNews();
                            Application.Current.MainPage.DisplayAlert(HelperMethods.GetTranslationText("Removed", DataManager), HelperMethods.GetTranslationText("Post has been removed", DataManager), "OK");
                        });

                        Navigating = false;
                    }
                }
                catch
                {
                    DataManager.APIFaultMessage("News/NewsId");
                }
                finally
                {
                    // The busy flag is cleared whether the delete succeeds, returns false or
                    // throws.
                    Navigating = false;
                }
            });
        }

        #endregion
    }
}
