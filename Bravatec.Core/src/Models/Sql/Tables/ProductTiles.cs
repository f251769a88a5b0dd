/*
 * Holds one product tile row for Newtonsoft.Json: URLs and titles for the tile front and back,
 * in-course branding, more-info content and a set of display switches. All backing fields are
 * declared first and the properties after them. Each setter stores its value and then calls the
 * inherited OnPropertyChanged with the property name on every assignment. No property sets
 * NullValueHandling, so nulls are read into the nullable members and, under the serializer's
 * default settings, written out as null keys. The productid key matches the one used by Products.
 */
using Newtonsoft.Json;

namespace Bravatec.Core.Models.Sql.Tables
{
    public class ProductTiles : NotifyChangedProperty
    {

        /// <summary>
        /// Unlike the other fields, this one has no leading underscore; ProductTileId is its only
        /// reader and writer.
        /// </summary>
        private int producttileid;

        private int _productid;

        private string _imageurl;

        private string _colour;

        private string _iconurl;

        private string _titlefront;

        private string _titleback;

        private string _backdesc;

        private string _incourselogourl;

        private string _incoursetitle;

        private string _incoursemenuimageurl;

        /// <summary>
        /// The switches from here on are int? rather than bool, so null, 0 and any other number are
        /// distinct stored states. The class does not check their range.
        /// </summary>
        private int? _active;

        private int? _html5live;

        private int? _xcourseplayerlive;

        private string _xapname;

        private string _moreinfoxaml;

        private string _moreinfovideourl;

        private string _moreinfoimageurls;

        private int? _hideincourseprogresspercentage;

        private string _scormlaunchurl;

        private int? _hideloadingbar;

        private int? _disablescreensaver;

        /// <summary>
        /// Apart from the two ids, ContentScaling is the only non-nullable int, so when the
        /// contentscaling key is missing from the JSON the value stays 0.
        /// </summary>
        private int _contentscaling;

        private int? _custommenupage;

        private int? _customfeedbackpage;

        /// <summary>
        /// HideBuyButton is a bool? while the other switches are int?, so its JSON value is true,
        /// false or null rather than a number.
        /// </summary>
        private bool? _hidebuybutton;

        /// <summary>
        /// Each JsonProperty key is the lowercase property name, so a JSON object with those
        /// lowercase keys fills every property, and serialising produces the same keys back.
        /// </summary>
        [JsonProperty("producttileid")]
        public int ProductTileId
        {
            get { return producttileid; }
            set { producttileid = value; OnPropertyChanged("ProductTileId"); }
        }

        [JsonProperty("productid")]
        public int ProductId
        {
            get { return _productid; }
            set { _productid = value; OnPropertyChanged("ProductId"); }
        }

        [JsonProperty("imageurl")]
        public string ImageUrl
        {
            get { return _imageurl; }
            set { _imageurl = value; OnPropertyChanged("ImageUrl"); }
        }

        [JsonProperty("colour")]
        public string Colour
        {
            get { return _colour; }
            set { _colour = value; OnPropertyChanged("Colour"); }
        }

        [JsonProperty("iconurl")]
        public string IconUrl
        {
            get { return _iconurl; }
            set { _iconurl = value; OnPropertyChanged("IconUrl"); }
        }

        [JsonProperty("titlefront")]
        public string TitleFront
        {
            get { return _titlefront; }
            set { _titlefront = value; OnPropertyChanged("TitleFront"); }
        }

        [JsonProperty("titleback")]
        public string TitleBack
        {
            get { return _titleback; }
            set { _titleback = value; OnPropertyChanged("TitleBack"); }
        }

        [JsonProperty("backdesc")]
        public string BackDesc
        {
            get { return _backdesc; }
            set { _backdesc = value; OnPropertyChanged("BackDesc"); }
        }

        [JsonProperty("incourselogourl")]
        public string InCourseLogoUrl
        {
            get { return _incourselogourl; }
            set { _incourselogourl = value; OnPropertyChanged("InCourseLogoUrl"); }
        }

        [JsonProperty("incoursetitle")]
        public string InCourseTitle
        {
            get { return _incoursetitle; }
            set { _incoursetitle = value; OnPropertyChanged("InCourseTitle"); }
        }

        [JsonProperty("incoursemenuimageurl")]
        public string InCourseMenuImageUrl
        {
            get { return _incoursemenuimageurl; }
            set { _incoursemenuimageurl = value; OnPropertyChanged("InCourseMenuImageUrl"); }
        }

        /// <summary>
        /// Active here is int?, whereas Get_Multi.Active is bool, so the two cannot be compared
        /// without a conversion.
        /// </summary>
        [JsonProperty("active")]
        public int? Active
        {
            get { return _active; }
            set { _active = value; OnPropertyChanged("Active"); }
        }

        [JsonProperty("html5live")]
        public int? HTML5Live
        {
            get { return _html5live; }
            set { _html5live = value; OnPropertyChanged("HTML5Live"); }
        }

        [JsonProperty("xcourseplayerlive")]
        public int? XCoursePlayerLive
        {
            get { return _xcourseplayerlive; }
            set { _xcourseplayerlive = value; OnPropertyChanged("XCoursePlayerLive"); }
        }

        [JsonProperty("xapname")]
        public string XapName
        {
            get { return _xapname; }
            set { _xapname = value; OnPropertyChanged("XapName"); }
        }

        [JsonProperty("moreinfoxaml")]
        public string MoreInfoXaml
        {
            get { return _moreinfoxaml; }
            set { _moreinfoxaml = value; OnPropertyChanged("MoreInfoXaml"); }
        }

        [JsonProperty("moreinfovideourl")]
        public string MoreInfoVideoUrl
        {
            get { return _moreinfovideourl; }
            set { _moreinfovideourl = value; OnPropertyChanged("MoreInfoVideoUrl"); }
        }

        /// <summary>
        /// MoreInfoImageUrls is one string, not a collection; this class stores it as given and
        /// does no splitting.
        /// </summary>
        [JsonProperty("moreinfoimageurls")]
        public string MoreInfoImageUrls
        {
            get { return _moreinfoimageurls; }
            set { _moreinfoimageurls = value; OnPropertyChanged("MoreInfoImageUrls"); }
        }

        [JsonProperty("hideincourseprogresspercentage")]
        public int? HideInCourseProgressPercentage
        {
            get { return _hideincourseprogresspercentage; }
            set { _hideincourseprogresspercentage = value; OnPropertyChanged("HideInCourseProgressPercentage"); }
        }

        [JsonProperty("scormlaunchurl")]
        public string ScormLaunchUrl
        {
            get { return _scormlaunchurl; }
            set { _scormlaunchurl = value; OnPropertyChanged("ScormLaunchUrl"); }
        }

        [JsonProperty("hideloadingbar")]
        public int? HideLoadingBar
        {
            get { return _hideloadingbar; }
            set { _hideloadingbar = value; OnPropertyChanged("HideLoadingBar"); }
        }

        [JsonProperty("disablescreensaver")]
        public int? DisableScreensaver
        {
            get { return _disablescreensaver; }
            set { _disablescreensaver = value; OnPropertyChanged("DisableScreensaver"); }
        }

        [JsonProperty("contentscaling")]
        public int ContentScaling
        {
            get { return _contentscaling; }
            set { _contentscaling = value; OnPropertyChanged("ContentScaling"); }
        }

        [JsonProperty("custommenupage")]
        public int? CustomMenuPage
        {
            get { return _custommenupage; }
            set { _custommenupage = value; OnPropertyChanged("CustomMenuPage"); }
        }

        [JsonProperty("customfeedbackpage")]
        public int? CustomFeedbackPage
        {
            get { return _customfeedbackpage; }
            set { _customfeedbackpage = value; OnPropertyChanged("CustomFeedbackPage"); }
        }

        /// <summary>
        /// Adding a new column needs a backing field in the block above and a property here, with
        /// its own JSON key and a matching OnPropertyChanged name.
        /// </summary>
        [JsonProperty("hidebuybutton")]
        public bool? HideBuyButton
        {
            get { return _hidebuybutton; }
            set { _hidebuybutton = value; OnPropertyChanged("HideBuyButton"); }
        }

    }
}
