/*
 * Builds a list row that shows a coloured strip, a checkbox, a sender and title text block and a
 * date, all bound by property name to the row's item. The constructor creates each view, binds it
 * to its item property, and nests the views in grids. The strip, checkbox and text sit in an inner
 * grid, which goes into an outer two-column panel that also holds the date and a bottom divider.
 * It then sets that panel as the cell's View and hooks taps on the checkbox and text, plus a
 * Delete context action, to commands on the item.
 */
using Xamarin.Forms;

namespace Bravatec.Xamarin.Forms
{
    public class ListViewRowMultiSelect : ViewCell
    {
        public Command OnCheck { get; set; }
        public Command OnUncheck { get; set; }
        /// <summary>
        /// Holds the inner grid with the strip, checkbox and text, which the constructor places in
        /// column 0 of the outer panel.
        /// </summary>
        public Grid RowStack { get; set; }
        /// <summary>
        /// Every string passed to SetBinding and to the command bindings below is a property path
        /// looked up on the cell's binding context, normally the item shown in the row.
        /// </summary>
        public ListViewRowMultiSelect()
        {
            // These local colour and size values apply only until the bindings below on the same
            // properties supply values from the item.
            Label senderLabel = new Label
            {
                TextColor = global::Xamarin.Forms.Color.Black,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                FontSize = Device.RuntimePlatform == Device.Android ? 13 : 15,
                MaxLines = 2,
                LineBreakMode = LineBreakMode.TailTruncation
            };
            senderLabel.SetBinding(Label.TextProperty, "SenderText");
            senderLabel.SetBinding(Label.TextColorProperty, "TextColour");
            senderLabel.SetBinding(Label.FontFamilyProperty, "SenderTextFont");
            senderLabel.SetBinding(Label.FontSizeProperty, "SenderTextSize");

            Label titleLabel = new Label
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                FontSize = 13,
                LineBreakMode = LineBreakMode.TailTruncation,
            };
            titleLabel.SetBinding(Label.TextProperty, "MessageTitle");
            titleLabel.SetBinding(Label.TextColorProperty, "SubjectTextColour");
            titleLabel.SetBinding(Label.FontFamilyProperty, "TitleTextFont");
            titleLabel.SetBinding(Label.FontSizeProperty, "TitleTextSize");

            // The white BoxView spans both columns and both rows. This gives the tap gesture a hit
            // area across the whole text block, including the empty space around short labels.
            // senderLabel is added without a position, so it goes to column 0, row 0.
            // titleLabel goes to column 0, row 1. Column 1 is a fixed one-unit column.
            ListViewGridAccessible msgSubBody = new ListViewGridAccessible
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.Center,
                RowSpacing = 3,
                AutomationId = "ListViewTextOpen",
                RowDefinitions =
                {
                    new RowDefinition {  Height = new GridLength(1, GridUnitType.Auto)},
                    new RowDefinition {  Height = new GridLength(1, GridUnitType.Auto)}
                },
                ColumnDefinitions =
                {
                    new ColumnDefinition {  Width =  new GridLength(1, GridUnitType.Star)},
                    new ColumnDefinition { Width = new GridLength(1, GridUnitType.Absolute)},
                },
                Children =
                {
                    {new BoxView {HorizontalOptions = global::Xamarin.Forms.LayoutOptions.FillAndExpand, VerticalOptions = LayoutOptions.FillAndExpand,BackgroundColor=global::Xamarin.Forms.Color.White},0,2,0,2},
                    senderLabel,
                    {titleLabel,0,1}
                }
            };


            //stripBox
            BoxView stripBox = new BoxView { WidthRequest = 10 };
            // The strip takes its colour from the item, giving each row a 10-unit colour marker at
            // its left edge.
            stripBox.SetBinding(BoxView.BackgroundColorProperty, "BackgroundColour");

            #region Checkbox Image
            // The 25 by 25 checkbox is centred inside its fixed 50-unit column, which leaves
            // margin on both sides.
            var chkboxView = new Bravatec.Xamarin.Forms.Controls.Checkbox
            {
                HeightRequest = 25,
                WidthRequest = 25,
                IsEnabled = true,
                AutomationId = "lv_MsgSelect",
                HorizontalOptions = global::Xamarin.Forms.LayoutOptions.Center,
            };

            #endregion
            
            
            #region SubPanel
            // Column 0 stretches to hold the strip, checkbox and text, and column 1 is a fixed
            // 70-unit column for the date.
            Grid subPanel = new Grid
            {
                BackgroundColor=Color.White,
                ColumnDefinitions =
                {
                    new ColumnDefinition {  Width = new GridLength(1, GridUnitType.Star)},
                    new ColumnDefinition { Width = new GridLength(70, GridUnitType.Absolute)}
                },
                ColumnSpacing = 1
            };
             
            #endregion rowlayout subPanel
            // Column widths work out as 10 for the strip (Auto column sized to its 10-unit
            // WidthRequest), 50 for the checkbox, and all the remaining width for the text block.
            Grid rowLayout = new Grid
            { 
                HorizontalOptions = LayoutOptions.FillAndExpand,
               VerticalOptions = global::Xamarin.Forms.LayoutOptions.FillAndExpand,
                ColumnDefinitions =
                {
                    new ColumnDefinition {  Width =  new GridLength(1, GridUnitType.Auto)},
                    new ColumnDefinition { Width = new GridLength(50, GridUnitType.Absolute)},
                    new ColumnDefinition {  Width =  new GridLength(1, GridUnitType.Star)},
                },
                Children =
                {
                    {stripBox,0,0},
                    {chkboxView,1,0},
                    {msgSubBody,2,0}
                }
            };
            RowStack = rowLayout;
            // Adding without a position places the inner grid at column 0, row 0.
            subPanel.Children.Add(RowStack);
            // The white box fills the date column behind the date label, which is added afterwards
            // and so is drawn on top of it.
            subPanel.Children.Add(  
                new BoxView {
                BackgroundColor = Color.White,
                HorizontalOptions = LayoutOptions.Fill, 
                VerticalOptions = LayoutOptions.Fill}, 1, 0);
            Label lblDateTime = new Label
            { 
                HorizontalOptions = LayoutOptions.StartAndExpand,
                HorizontalTextAlignment=TextAlignment.Start,
                VerticalOptions = LayoutOptions.Center,
                TextColor = Color.Gray,
                FontSize = 13,
                Margin=new Thickness(4,0,10,0)
            };
            lblDateTime.SetBinding(Label.TextProperty, "DateTimeText");
            lblDateTime.SetBinding(Label.FontFamilyProperty, "DateTextFont");
            lblDateTime.SetBinding(Label.FontSizeProperty, "DateTextSize");
            lblDateTime.SetBinding(Label.TextColorProperty, "DateTextColour");
            // Placed at column 1, row 0, the same cell as the white box above.
            subPanel.Children.Add(lblDateTime, 1, 0);
             
            BoxView boxDivider = new BoxView {
                HorizontalOptions = LayoutOptions.FillAndExpand, 
                VerticalOptions = LayoutOptions.End,
                HeightRequest=1,
                BackgroundColor=Color.LightGray
            }; 
            // Left 0, right 2, top 0, bottom 1 makes the divider span both columns of the only
            // row, and End alignment with height 1 turns it into a line along the row's bottom
            // edge.
            subPanel.Children.Add(boxDivider, 0, 2,0,1);
            View = subPanel;

            TapGestureRecognizer gestureCheckInvite = new TapGestureRecognizer();
            chkboxView.GestureRecognizers.Add(gestureCheckInvite);
            // Only the checkbox carries this recognizer, so taps on the rest of the row do not
            // fire the item's OnCheck command.
            gestureCheckInvite.SetBinding(TapGestureRecognizer.CommandProperty, "OnCheck");

            TapGestureRecognizer gestureOpenMsg = new TapGestureRecognizer();
            msgSubBody.GestureRecognizers.Add(gestureOpenMsg);
            // Because the white BoxView in msgSubBody covers the whole text block, a tap anywhere
            // in it fires the item's OpenMessageTap command.
            gestureOpenMsg.SetBinding(TapGestureRecognizer.CommandProperty, "OpenMessageTap");
             
            MenuItem menuItemArchive = new MenuItem
            {
                ClassId = titleLabel.ClassId,
                IsDestructive = true,
                Text = "Delete"
            };
            // The Delete context action runs the item's ArchiveItem command. IsDestructive set
            // above marks the action as destructive for the platform's context menu.
            menuItemArchive.SetBinding(MenuItem.CommandProperty, "ArchiveItem");
            ContextActions.Add(menuItemArchive);
        }
    }
}
