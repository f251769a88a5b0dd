/*
 * A message list row that adds display values to a multi-user message result. Colours, text sizes
 * and fonts are read from the Options given to the constructor each time a getter runs, so they
 * follow that object's current values. Read state comes from HasRead, and text and commands are
 * set by the caller.
 */
using Xamarin.Forms;

namespace Bravatec.Xamarin.Shell.Controls.Legacy
{
    public class MessageListViewItem : GetMultiUserMessagesResult
    {
        private Options o_Options = null;

        /// <summary>
        /// Every style getter reads this Options, so a null argument makes those getters throw when
        /// they are first read.
        /// </summary>
        public MessageListViewItem(Options Options)
        {
            o_Options = Options;
        }

        public string SenderText { get; set; }
        public string TitleText { get; set; }
        #region Public Values

        public Color TextColour { get { return o_Options.DarkText; } }
        public Color DateTextColour { get { return o_Options.CaptionTextColor; } }
        /// <summary>
        /// Only HasRead == 1 counts as read; 0 or any other value gives the Primary colour, marking
        /// the row unread.
        /// </summary>
        public Color SubjectTextColour { get { return HasRead == 1 ? o_Options.CaptionTextColor : o_Options.Primary; } }
        /// <summary>
        /// Unread rows are filled with Primary, so their text must contrast with it.
        /// </summary>
        public Color BackgroundColour { get { return HasRead == 1 ? Color.White : o_Options.Primary; } }

        public GridLength Spacing
        {
            // A fixed 3-unit absolute gap, not taken from Options.
            get { return new GridLength(3, GridUnitType.Absolute); }
        }

        #endregion
        #region Commands
        public View RightIcon { get; set; }
        public Command OnCheck { get; set; }


        public Command ArchiveItem { get; set; }
        public Command OpenMessageTap { get; set; }
         
        #region Equality Operators
        /// <summary>
        /// Equality compares MessageId only, so two rows for the same message are equal even when
        /// their text, colours or commands differ. Two null operands are equal; a single null
        /// operand is not equal to any item.
        /// </summary>
        public static bool operator ==(MessageListViewItem message1, MessageListViewItem message2)
        {
            if (ReferenceEquals(message1, message2))
                return true;
            if (ReferenceEquals(message1, null) || ReferenceEquals(message2, null))
                return false;
            if (message1.MessageId == message2.MessageId)
                return true;
            else
                return false;
        }
        public static bool operator !=(MessageListViewItem message1, MessageListViewItem message2)
        {
            return !(message1 == message2);
        }
        public override bool Equals(System.Object obj)
        {
            // Objects of another type and null give false.
            return obj is MessageListViewItem && this == (MessageListViewItem)obj;
        }
        public override int GetHashCode()
        {
            // Returns MessageId itself, so items that are equal under == always share a hash code
            // in sets and dictionaries.
            return MessageId;
        }
        #endregion
        #endregion
        #region Text Manipulation

        public string DateTimeText { get; set; }


        #endregion
        #region Fonts
        public double TitleTextSize { get { return o_Options.PrimaryTextSize; } }
        public double SenderTextSize { get { return o_Options.PrimaryTextSize; } }
        public double DateTextSize { get { return o_Options.SmallTextSize; } }

        public string TitleTextFont { get { return o_Options.TextFamily; } }
        public string SenderTextFont { get { return o_Options.TextFamily; } }
        public string DateTextFont { get { return o_Options.TextFamilyLight; } }

        #endregion

    }
}
