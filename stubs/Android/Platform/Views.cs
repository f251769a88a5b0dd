// Stand-in for what the Xamarin.Forms Android renderers do for a view once it has one (it is in the app's pages): the focus
// a touched or requested field takes (one at a time; a picker asked to take it opens its dialog), a finger's press,
// release and click, tap gestures, and scrolling asked for with ScrollToAsync (done at once, as an unanimated scroll,
// and reported finished).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using Xamarin.Forms;

namespace Bravatec.Stubs
{
    static class Views
    {
        static readonly ConditionalWeakTable<VisualElement, object> Rendered = new ConditionalWeakTable<VisualElement, object>();
        static VisualElement _focused;

        /// <summary>The view gets its renderer: from now on it takes focus and scrolls when the app asks.</summary>
        public static void Render(VisualElement view)
        {
            if (Rendered.TryGetValue(view, out _))
                return;
            Rendered.Add(view, null);
            view.FocusChangeRequested += (s, e) =>
            {
                SetFocus(view, e.Focus);
                e.Result = view.IsFocused == e.Focus;
                if (e.Focus && view is Picker or DatePicker or TimePicker)
                    Screen.OpenPicker(view);
            };
            if (view is ScrollView scroll)
            {
                scroll.ScrollToRequested += (s, e) => ScrollTo(scroll, e);
                ((IScrollViewController)scroll).SendScrollFinished(); // a scroll asked for before the view was shown
            }
        }

        /// <summary>The user edits a field or picker: it takes focus, the value changes, and focus leaves it as the user moves on.</summary>
        public static void Edit(VisualElement view, Action change)
        {
            SetFocus(view, true);
            change();
            SetFocus(view, false);
        }

        /// <summary>A finger on the view: a button is pressed, released and clicked; the view's tap gestures fire.</summary>
        public static void Tap(View view)
        {
            if (view is IButtonController button)
            {
                button.SendPressed();
                button.SendReleased();
                button.SendClicked();
            }
            Tap(view.GestureRecognizers, view);
        }

        public static void Tap(IList<IGestureRecognizer> gestures, View view)
        {
            foreach (var tap in gestures.OfType<TapGestureRecognizer>().ToList())
                tap.SendTapped(view);
        }

        static void SetFocus(VisualElement view, bool focus)
        {
            if (focus && _focused != null && _focused != view)
                SetFocus(_focused, false);
            _focused = focus ? view : _focused == view ? null : _focused;
            ((IElementController)view).SetValueFromRenderer(VisualElement.IsFocusedPropertyKey, focus);
        }

        static void ScrollTo(ScrollView scroll, ScrollToRequestedEventArgs e)
        {
            var controller = (IScrollViewController)scroll;
            var to = e.Mode == ScrollToMode.Element ? controller.GetScrollPositionForElement((VisualElement)e.Element, e.Position) : new Point(e.ScrollX, e.ScrollY);
            double x = scroll.Width > 0 ? Math.Max(0, Math.Min(to.X, scroll.ContentSize.Width - scroll.Width)) : to.X;
            double y = scroll.Height > 0 ? Math.Max(0, Math.Min(to.Y, scroll.ContentSize.Height - scroll.Height)) : to.Y;
            if (x != scroll.ScrollX || y != scroll.ScrollY)
                controller.SetScrolledPosition(x, y);
            controller.SendScrollFinished();
        }
    }
}
