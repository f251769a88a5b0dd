/*
 * Row model for a reaction list. Plain auto-properties hold the name text, colours, font and
 * profile picture id, and only IconUrl raises PropertyChanged, so a bound row can have its picture
 * replaced later while the other values stay as first set.
 */
using System.ComponentModel;
using Xamarin.Forms;

namespace Bravatec.Xamarin.Shell
{
    public class SocialLearningListInfoViewItem : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        public string Id { get; set; }
        public string TitleText { get; set; }

        public Color TextColour { get; set; }

        public double TextSize { get; set; }

        public string TextFont { get; set; }

        public Color BackgroundColour { get; set; }

        public Color DividerColour { get; set; }

        public int ResourceId { get; set; }

        ImageSource _iconUrl;
        public ImageSource IconUrl
        {
            get { return _iconUrl; }
            set
            {
                _iconUrl = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("IconUrl"));
            }
        }
    }
}
