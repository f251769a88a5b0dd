/*
 * Holds one brand's settings as plain mutable properties, each starting at a default that a
 * brand's settings object overrides. Only the two static properties are shared across instances;
 * everything else belongs to the instance. The menus read the instance through
 * DataManager.Options. Menu marks the page built from this MenuData as Menu.Instance, SetupPage
 * copies NavBarBackground onto the navigation bar, and pages that have a sidebar read
 * MenuData.SidebarData. The colours, fonts and sizes are only stored here and are never checked.
 */
using System;
using System.Collections.Generic;
using Xamarin.Forms;

namespace Bravatec.Xamarin.Forms
{
    /// <summary>
    /// A brand's settings: which application it is, its colours, fonts and text sizes, and its
    /// menu. Each brand's Settings sets what differs from these defaults.
    /// </summary>
    public class Options
    {
        /// <summary>Key the API knows the app by; shared by every instance.</summary>
        public static string ApplicationKey { get; set; }
        /// <summary>True when the app talks to the test web services rather than the live ones.</summary>
        public static bool UseTestWebservice { get; set; }

        public int ApplicationId { get; set; }
        public string ApplicationSecret { get; set; }
        public string VersionLabelText { get; set; }
        public int LandingResourceCategoryId { get; set; }
        public int SiteId { get; set; }
        public string CDNMenuContainerHeaderImage { get; set; }
        /// <summary>The page a brand opens first instead of the landing page, when set.</summary>
        public Type InitalPage { get; set; }
        /// <summary>
        /// A Menu becomes Menu.Instance only when its MenuData is this same object, since the check
        /// compares references. Its SidebarData.Enabled decides whether pages built with a sidebar
        /// add the toolbar "Menu" button.
        /// </summary>
        public Menu.MenuData MenuData { get; set; }
        /// <summary>
        /// Starts as an empty list, so reading it gives null only if something assigns null.
        /// </summary>
        public List<Bravatec.Core.Models.Api.Campus.Channel> l_Channels { get; set; } = new List<Bravatec.Core.Models.Api.Campus.Channel>();

        /// <summary>
        /// Virtual, unlike the other properties, so a subclass can compute the contact details
        /// instead of storing them.
        /// </summary>
        public virtual string ContactEmail { get; set; }
        public virtual string ContactNumber { get; set; }
        /// <summary>
        /// The one text property with a non-null default.
        /// </summary>
        public string EventLabelText { get; set; } = "Events";
        public string SocialMediaHeaderText { get; set; }
        /// <summary>Shows the app as a sample: actions that would change data are disabled.</summary>
        public bool SampleAppView { get; set; }
        /// <summary>
        /// The only flag here that defaults to true. Every other bool starts false.
        /// </summary>
        public bool AllowMenuNavigation { get; set; } = true;
        public bool CheckForInternetOnCourses { get; set; }

        public string TextFamily { get; set; }
        public string TextFamilyBold { get; set; }
        public string TextFamilyLight { get; set; }
        /// <summary>
        /// The defaults rise in this order: 12 small, 13 primary, 14 secondary, 16 large. A brand
        /// that changes one size should keep that order.
        /// </summary>
        public double SmallTextSize { get; set; } = 12;
        public double PrimaryTextSize { get; set; } = 13;
        public double SecondaryTextSize { get; set; } = 14;
        public double LargeTextSize { get; set; } = 16;
        /// <summary>The casing of menu tile titles.</summary>
        public TextTransform MenuTileTextType { get; set; } = TextTransform.None;

        /// <summary>
        /// The value 0EC4C7 is repeated in ButtonBackground, MainButtonBackground,
        /// SurveyButtonBackground, NavBarBackground and StatsSummaryBackground. Changing Primary
        /// alone therefore leaves all of those at the old value.
        /// </summary>
        public Color Primary { get; set; } = Color.FromHex("0EC4C7");
        public Color Secondary { get; set; } = Color.FromHex("4D4D4D");
        public Color TextOnPrimary { get; set; } = Color.White;
        public Color DarkText { get; set; } = Color.Black;
        public Color LightText { get; set; } = Color.White;
        public Color DarkGrey { get; set; } = Color.FromHex("808080");
        public Color DarkerGrey { get; set; } = Color.FromHex("494949");
        public Color LightGrey { get; set; } = Color.FromHex("D3D3D3");
        public Color Transparent { get; set; } = Color.Transparent;
        public Color PageBackground { get; set; } = Color.FromHex("F0F0F0");
        /// <summary>
        /// Unlike the colours, this has no default and stays null until a brand sets it.
        /// </summary>
        public ImageSource BackgroundImage { get; set; }
        public Color HighlightBackground { get; set; } = Color.FromHex("E0F7F7");
        public Color AlternatingRowBackground2 { get; set; } = Color.FromHex("F7F7F7");
        public Color PlaceholderTextColour { get; set; } = Color.FromHex("A0A0A0");
        public Color SearchBackground { get; set; } = Color.White;
        public Color SearchBar { get; set; } = Color.White;
        public Color InputBackgroundColor { get; set; } = Color.White;
        public Color EditorBackgroundColor { get; set; } = Color.White;
        public Color iOSEditorBackground { get; set; } = Color.FromHex("F7F7F7");

        public Color ButtonBackground { get; set; } = Color.FromHex("0EC4C7");
        public Color ButtonText { get; set; } = Color.White;
        public Color ButtonAlternativeBackground { get; set; } = Color.FromHex("D3D3D3");
        public Color MainButtonBackground { get; set; } = Color.FromHex("0EC4C7");
        public Color MainButtonText { get; set; } = Color.White;
        /// <summary>
        /// An int, whereas LoginFrameCornerRadius below is a double with the same default of 5.
        /// </summary>
        public int MainButtonBorders { get; set; } = 5;
        public Color SurveyButtonBackground { get; set; } = Color.FromHex("0EC4C7");
        public Color MenuButtonBackground { get; set; } = Color.White;
        public Color MenuButtonText { get; set; } = Color.FromHex("494949");
        public Color BehindMenuButtonBackground { get; set; } = Color.Transparent;
        public Color SubMenuBackBar { get; set; } = Color.White;

        /// <summary>
        /// SetupPage assigns this to BarBackgroundColor, but only when Application.Current.MainPage
        /// is a NavigationPage.
        /// </summary>
        public Color NavBarBackground { get; set; } = Color.FromHex("0EC4C7");
        public Color NavBarText { get; set; } = Color.White;
        /// <summary>
        /// Nullable and without a default, so unlike the other colours it starts as null. Readers
        /// must treat null as unset.
        /// </summary>
        public Color? PathwayNavBarColor { get; set; }
        public Color PathwayTextColour { get; set; } = Color.Black;
        public Color SideMenuHeaderBackground { get; set; } = Color.White;
        public Color SidebarBG { get; set; } = Color.White;
        public Color FooterBackground { get; set; } = Color.FromHex("D3D3D3");

        public Color LoginPageBackground { get; set; } = Color.White;
        public Color LoginPageBackgroundText { get; set; } = Color.Black;
        public Color LoginEntryBackground { get; set; } = Color.White;
        public Color LoginFrameBorderColor { get; set; } = Color.FromHex("D3D3D3");
        public double LoginFrameCornerRadius { get; set; } = 5;

        public Color StatsSummaryBackground { get; set; } = Color.FromHex("0EC4C7");
        public Color StatsSummaryText { get; set; } = Color.White;

        public Color NotificationBackgroundColor { get; set; } = Color.Red;
        public Color NotificationTextColor { get; set; } = Color.White;
        /// <summary>
        /// NotificationBorderRadius 10 is half of this 20. A 20 by 20 frame with that radius
        /// therefore has fully rounded sides.
        /// </summary>
        public double NotificationSize { get; set; } = 20;
        public double NotificationTextSize { get; set; } = 10;
        public int NotificationBorderRadius { get; set; } = 10;
        /// <summary>
        /// 1 means fully opaque.
        /// </summary>
        public double NotificationOpacity { get; set; } = 1;
    }
}
