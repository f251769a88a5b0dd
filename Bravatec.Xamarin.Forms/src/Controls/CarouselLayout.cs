/*
 * Lays children side by side in a horizontal StackLayout inside the ScrollView and keeps every
 * child exactly as wide as the carousel, so one page of scroll equals one child. Scrolling writes
 * SelectedIndex from the offset, and writing SelectedIndex, from code or a two-way binding,
 * scrolls back; the scrolling flag stops the two from feeding each other. The file also holds
 * HtmlLabel.
 */
using System;
using System.Collections.Generic;
using Xamarin.Forms;

namespace Bravatec.Xamarin.Forms.Controls
{
    /// <summary>
    /// A horizontal carousel: each child is as wide as the carousel, SelectedIndex follows the
    /// child scrolled to, and setting it scrolls to that child.
    /// </summary>
    public class CarouselLayout : ScrollView
    {
        public static readonly BindableProperty SelectedIndexProperty = BindableProperty.Create(nameof(SelectedIndex), typeof(int), typeof(CarouselLayout), 0, BindingMode.TwoWay,
            propertyChanged: (bindable, oldValue, newValue) => ((CarouselLayout)bindable).ScrollToSelected());

        readonly StackLayout stack = new StackLayout { Orientation = StackOrientation.Horizontal, Spacing = 0 };
        bool scrolling;

        public CarouselLayout()
        {
            Orientation = ScrollOrientation.Horizontal;
            Content = stack;
            stack.ChildAdded += (sender, e) =>
            {
                // Before the first layout Width is not yet positive, so early children keep their
                // own width until OnSizeAllocated sets all of them.
                if (Width > 0)
                {
                    ((View)e.Element).WidthRequest = Width;
                }
            };
            Scrolled += (sender, e) =>
            {
                // Keeps the division below away from a zero or unset width.
                if (Width <= 0)
                {
                    return;
                }
                // While this flag is set, the change callback's ScrollToSelected does nothing, so
                // a user's scroll does not start a second, competing programmatic scroll.
                scrolling = true;
                // For example, Width 400 and ScrollX 620 give 1.55, which rounds to index 2.
                SelectedIndex = (int)Math.Round(ScrollX / Width);
                scrolling = false;
            };
        }

        public IList<View> Children => stack.Children;

        public int SelectedIndex
        {
            get => (int)GetValue(SelectedIndexProperty);
            set => SetValue(SelectedIndexProperty, value);
        }

        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);
            foreach (var child in stack.Children)
            {
                child.WidthRequest = width;
            }
        }

        void ScrollToSelected()
        {
            // An index outside the children, such as the default 0 on an empty carousel, is
            // ignored; the scroll is started but not awaited.
            if (!scrolling && SelectedIndex >= 0 && SelectedIndex < stack.Children.Count)
            {
                ScrollToAsync(stack.Children[SelectedIndex], ScrollToPosition.Start, true);
            }
        }
    }

    /// <summary>A label that shows its Text as HTML.</summary>
    public class HtmlLabel : Label
    {
        public HtmlLabel()
        {
            TextType = TextType.Html;
        }
    }
}
