/*
 * Builds the row template for a team member list: a grid with an optional rank, a profile picture,
 * the name above the position, a rounded points badge and a switch, all bound to properties of the
 * cell's binding context. The switch's Toggled handler reaches back into that context when it is a
 * TeamMembers, enabling its ConfirmSelection button and writing the new toggle state into
 * TeamMember. A thin grey line along the bottom of each row separates entries.
 */
using Xamarin.Forms;

namespace Bravatec.Xamarin.Shell
{
    public class ListViewTeamMembers : ViewCell
    {
        //Screenwidth
        private double screenWidth = Application.Current.MainPage.Width;

        //Setup>Team>(get each Team Member)>
        public ListViewTeamMembers()
        {
            // The grid is the whole cell. It has no padding or spacing, so the column widths below
            // are the full layout, and it is drawn white at 90% opacity.
            Grid g = new Grid
            {
                Padding = new Thickness(0, 0, 0, 0),
                Margin = new Thickness(0, 0),
                RowSpacing = 0,
                ColumnSpacing = 0,
                BackgroundColor = Color.White,
                Opacity = 0.90
            };

            // There are five columns. Column 0 holds the rank and starts at width 0, then is
            // rebound to RankWidth further down. Column 1 is a fixed 40 for the picture, column 2
            // takes the remaining width for the text, and columns 3 and 4 size to the points badge
            // and the switch.
            g.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(0, GridUnitType.Absolute) });
            g.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(40, GridUnitType.Absolute) });
            g.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            g.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Auto) });
            g.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Auto) });
            // The two rows give a row height of 40 + 20 = 60, with the name in the taller row and
            // the position in the shorter one.
            g.RowDefinitions.Add(new RowDefinition { Height = new GridLength(40, GridUnitType.Absolute) });
            g.RowDefinitions.Add(new RowDefinition { Height = new GridLength(20, GridUnitType.Absolute) });

            //rank
            Label l_Rank = new Label
            {
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalTextAlignment = TextAlignment.Center,
                FontSize = 22,
                FontAttributes = FontAttributes.Bold,
                TextColor = Color.FromHex("152835"),
                IsVisible = false
            };

            // The 28-wide picture plus 5 of margin on each side comes to 38, which fits inside the
            // 40-wide column 1.
            Image i_ProfilePic = new Image
            {
                HeightRequest = 28,
                WidthRequest = 28,
                Aspect = Aspect.AspectFit,
                Margin = new Thickness(5, 0)
            };

            //name
            Label l_Name = new Label
            {
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalTextAlignment = TextAlignment.Start,
                FontAttributes = FontAttributes.Bold,
                TextColor = Color.FromHex("152835"),
                Margin = new Thickness(5, 0),
                LineBreakMode = LineBreakMode.WordWrap
            };
            // The font family comes from the bound NormalFont value, so each row can use the font
            // its item carries.
            l_Name.SetBinding(Label.FontFamilyProperty, "NormalFont");

            //position
            Label l_Position = new Label
            {
                FontSize = 12,
                VerticalOptions = LayoutOptions.Start,
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalTextAlignment = TextAlignment.Start,
                TextColor = Color.FromHex("152835"),
                Margin = new Thickness(5, 0)
            };
            //points
            Label l_Points = new Label
            {
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalTextAlignment = TextAlignment.Center,
                FontSize = 16,
                TextColor = Color.FromHex("152835"),
                Margin = 0,
                Padding = 0
            };
            l_Points.SetBinding(Label.FontFamilyProperty, "NormalFont");
            //frame for pts
            Frame frm_PtsFrame = new Frame
            {
                CornerRadius = 20,
                BackgroundColor = Color.FromHex("F8F8F8"),
                Content = l_Points,
                Margin = 15,
                HasShadow = false
            };

            // This grid places the rounded frame and the points label in the same single cell,
            // which lets them overlap.
            Grid pts = new Grid();
            pts.Children.Add(frm_PtsFrame);
            pts.Children.Add(l_Points);


            //switch
            Switch s_Switch = new Switch
            {
                HorizontalOptions = LayoutOptions.End,
                VerticalOptions = LayoutOptions.Center,
                AutomationId = "lstvwTeamMembers_Switch"
            };

            // The Add arguments are left, right, top and bottom. The rank, picture, points and
            // switch each span both rows of their column, so they sit centred on the full 60-unit
            // height.
            g.Children.Add(l_Rank, 0, 1, 0, 2);
            g.Children.Add(i_ProfilePic, 1, 2, 0, 2);
            // The name and position share column 2, one in each row.
            g.Children.Add(l_Name, 2, 0);
            g.Children.Add(l_Position, 2, 1);
            g.Children.Add(pts, 3, 4, 0, 2);
            g.Children.Add(s_Switch, 4, 5, 0, 2);
            // The separator spans all five columns in row 1 and is pinned to the bottom, so it
            // draws a 1-unit line under the whole row.
            g.Children.Add(new BoxView { HeightRequest = 1, BackgroundColor = Color.FromHex("CECECE"), VerticalOptions = LayoutOptions.End, HorizontalOptions = LayoutOptions.Fill }, 0, 5, 1, 2);

            //source
            i_ProfilePic.SetBinding(Image.SourceProperty, "ProfilePic");
            l_Name.SetBinding(Label.TextProperty, "FullName");
            l_Position.SetBinding(Label.TextProperty, "UserPosition");
            l_Points.SetBinding(Label.TextProperty, "UserPoints");
            // StaffList decides whether the switch shows at all, StaffListEnabled decides whether
            // it can be tapped, and TeamMember sets its on or off state.
            s_Switch.SetBinding(VisualElement.IsVisibleProperty, "StaffList");
            s_Switch.SetBinding(VisualElement.IsEnabledProperty, "StaffListEnabled");
            s_Switch.SetBinding(Switch.IsToggledProperty, "TeamMember");
            // Both the switch and the grid carry the member's MultiUserId as ClassId, so code
            // holding either view can tell which member it belongs to.
            s_Switch.SetBinding(ClassIdProperty, "MultiUserId");
            g.SetBinding(ClassIdProperty, "MultiUserId");
            // The rank column's width follows RankWidth, so items that leave it at 0 keep the rank
            // hidden without changing the other columns.
            g.ColumnDefinitions[0].SetBinding(ColumnDefinition.WidthProperty, "RankWidth");
            l_Rank.SetBinding(VisualElement.IsVisibleProperty, "ShowRank");
            l_Rank.SetBinding(Label.TextProperty, "RankingOrder");
            l_Name.SetBinding(Label.FontSizeProperty, "NameSize");

            // sets value for toggle triggee
            s_Switch.Toggled += (sender, e) =>
            {
                // The handler does nothing unless the context is a TeamMembers. Any other context
                // is ignored.
                if (this.BindingContext is TeamMembers TeamMemberDetails)
                {
                    if (TeamMemberDetails.ConfirmSelection != null)
                    {
                        TeamMemberDetails.ConfirmSelection.IsEnabled = true;
                    }
                    // The toggle value is copied into the model here, in the same step that makes
                    // the confirm button usable.
                    TeamMemberDetails.TeamMember = e.Value;
                }
            };

            // The finished grid becomes the cell's content.
            View = g;
        }
    }

}
