using System;
using Xamarin.Forms;

namespace Bravatec.Xamarin.Forms
{
    /// <summary>A label drawn in its FontFamily by the platform's font renderer.</summary>
    public class FontLabel : Label
    {
    }

    /// <summary>A button drawn in its FontFamily by the platform's font renderer.</summary>
    public class FontButton : Button
    {
    }

    /// <summary>A button whose BackgroundColor fills it on every platform.</summary>
    public class BackgroundButton : Button
    {
    }

    /// <summary>A button of the multi-user pages.</summary>
    public class CustomButtonMultiUser : Button
    {
    }

    /// <summary>A label that shows its Text as HTML.</summary>
    public class HtmlView : Label
    {
        public HtmlView()
        {
            TextType = TextType.Html;
        }
    }

    /// <summary>A frame drawn with the app's own corner and shadow look.</summary>
    public class CustomFrame : Frame
    {
        /// <summary>Set per corner as callers do; the frame rounds every corner by the top-left radius.</summary>
        public new CornerRadius CornerRadius
        {
            get => new CornerRadius(base.CornerRadius);
            set => base.CornerRadius = (float)value.TopLeft;
        }
    }

    /// <summary>A stack whose size a caller can have measured again, e.g. after a child grew.</summary>
    public class StackLayoutExtended : StackLayout
    {
        public void ForceInvalidateMeasure()
        {
            InvalidateMeasure();
        }
    }

    /// <summary>A list row grid that screen readers see as one element.</summary>
    public class ListViewGridAccessible : Grid
    {
        public ListViewGridAccessible()
        {
            AutomationProperties.SetIsInAccessibleTree(this, true);
        }
    }

    /// <summary>A picker whose Title (the placeholder) shows in PlaceholderTextColor.</summary>
    public class PickerExtended : Picker
    {
        public Color PlaceholderTextColor
        {
            get => TitleColor;
            set => TitleColor = value;
        }
    }

    public class DatePickerExtended : DatePicker
    {
    }

    /// <summary>A date picker that the platform shows as spinning wheels rather than a calendar.</summary>
    public class WheelStyleDatePicker : DatePicker
    {
    }

    public class TimePickerExtended : TimePicker
    {
        public static readonly BindableProperty PlaceholderTextColorProperty = BindableProperty.Create(nameof(PlaceholderTextColor), typeof(Color), typeof(TimePickerExtended), Color.Default);

        public Color PlaceholderTextColor
        {
            get => (Color)GetValue(PlaceholderTextColorProperty);
            set => SetValue(PlaceholderTextColorProperty, value);
        }
    }

    /// <summary>A round image with a border, e.g. a profile picture.</summary>
    public class ImageCircle : ImageButton
    {
        public bool DownsampleToViewSize { get; set; }

        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);
            CornerRadius = (int)(Math.Min(width, height) / 2);
        }
    }
}
