// Stands in for SlideOverKit: a page with a slide-over menu that ShowMenu and HideMenu open and
// close (the menu's IsShown says which, for the screen to show).
using Xamarin.Forms;

namespace SlideOverKit
{
    public enum MenuOrientation { LeftToRight, RightToLeft, TopToBottom, BottomToTop }

    public class SlideMenuView : ContentView
    {
        public static readonly BindableProperty IsShownProperty = BindableProperty.Create(nameof(IsShown), typeof(bool), typeof(SlideMenuView), false);

        public bool IsShown { get => (bool)GetValue(IsShownProperty); set => SetValue(IsShownProperty, value); }
        public bool IsFullScreen { get; set; }
        public MenuOrientation MenuOrientations { get; set; }
        public Color BackgroundViewColor { get; set; }
    }

    public class MenuContainerPage : ContentPage
    {
        SlideMenuView slideMenu;

        public SlideMenuView SlideMenu
        {
            get => slideMenu;
            set
            {
                if (slideMenu != null)
                    slideMenu.Parent = null;
                slideMenu = value;
                if (value != null)
                    value.Parent = this;
            }
        }

        public void ShowMenu() { if (SlideMenu != null) SlideMenu.IsShown = true; }
        public void HideMenu() { if (SlideMenu != null) SlideMenu.IsShown = false; }
    }
}
