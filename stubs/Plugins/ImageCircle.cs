// Stands in for Xam.Plugins.Forms.ImageCircle: an image shown in a circle with a border and fill.
using Xamarin.Forms;

namespace ImageCircle.Forms.Plugin.Abstractions
{
    public class CircleImage : Image
    {
        public Color BorderColor { get; set; }
        public float BorderThickness { get; set; }
        public Color FillColor { get; set; }
    }
}
