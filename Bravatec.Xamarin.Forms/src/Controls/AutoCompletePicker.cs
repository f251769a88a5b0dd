using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;

namespace Bravatec.Xamarin.Forms.Controls
{
    /// <summary>
    /// A search box with a suggestion list: TextChanged reports what was typed, the caller answers
    /// with ItemSource (id to text), and tapping a suggestion raises ItemSelected, closes the list
    /// and (unless told otherwise) puts the suggestion's text in the box.
    /// </summary>
    public class AutoCompletePicker : ContentView
    {
        protected readonly Entry entry = new Entry();
        readonly ListView suggestions = new ListView { IsVisible = false, RowHeight = 40 };
        protected bool SelectionFillsText = true;
        Dictionary<int, string> itemSource;
        bool selecting;

        public event EventHandler<AutoCompleteTextChangedEventArgs> TextChanged;
        public event EventHandler<AutoCompleteItemSelectedEventArgs> ItemSelected;

        public AutoCompletePicker()
        {
            entry.TextChanged += (sender, e) =>
            {
                if (!selecting)
                {
                    TextChanged?.Invoke(this, new AutoCompleteTextChangedEventArgs { NewTextValue = e.NewTextValue ?? "" });
                }
            };
            suggestions.ItemTemplate = new DataTemplate(() =>
            {
                var cell = new TextCell();
                cell.SetBinding(TextCell.TextProperty, "Value");
                return cell;
            });
            suggestions.ItemTapped += (sender, e) => Select((KeyValuePair<int, string>)e.Item);
            Content = new StackLayout { Spacing = 0, Children = { entry, suggestions } };
        }

        public string EntryPlaceHolder
        {
            get => entry.Placeholder;
            set => entry.Placeholder = value;
        }

        public string Text
        {
            get => entry.Text;
            set => entry.Text = value;
        }

        /// <summary>The suggestions to show (id to text); none closes the list.</summary>
        public Dictionary<int, string> ItemSource
        {
            get => itemSource;
            set
            {
                itemSource = value;
                suggestions.ItemsSource = value?.ToList();
                suggestions.IsVisible = value != null && value.Count > 0;
                suggestions.HeightRequest = Math.Min(value?.Count ?? 0, 5) * suggestions.RowHeight;
            }
        }

        /// <summary>Closes the suggestion list.</summary>
        public void Clear()
        {
            ItemSource = null;
        }

        public new bool Focus() => entry.Focus();

        public new void Unfocus() => entry.Unfocus();

        void Select(KeyValuePair<int, string> item)
        {
            ItemSource = null;
            if (SelectionFillsText)
            {
                selecting = true;
                entry.Text = item.Value;
                selecting = false;
            }
            ItemSelected?.Invoke(this, new AutoCompleteItemSelectedEventArgs { Id = item.Key, Text = item.Value });
        }
    }

    /// <summary>
    /// The search box in the brand's font, starting with the given text and placeholder, that
    /// reports when its box gains and loses focus.
    /// </summary>
    public class AutoCompletePickerAmended : AutoCompletePicker
    {
        public event EventHandler<AutoCompleteFocusEventArgs> IsEntryFocused;
        public event EventHandler<AutoCompleteFocusEventArgs> IsEntryUnFocused;

        public AutoCompletePickerAmended(Options options, bool selectionFillsText, string text = null, string placeholder = null)
        {
            SelectionFillsText = selectionFillsText;
            entry.Text = text;
            entry.Placeholder = placeholder;
            entry.FontFamily = options.TextFamily;
            entry.FontSize = options.PrimaryTextSize;
            entry.Focused += (sender, e) => IsEntryFocused?.Invoke(this, new AutoCompleteFocusEventArgs { b_Focus = true });
            entry.Unfocused += (sender, e) => IsEntryUnFocused?.Invoke(this, new AutoCompleteFocusEventArgs { b_Focus = false });
        }
    }

    public class AutoCompleteTextChangedEventArgs : EventArgs
    {
        public string NewTextValue { get; set; }
    }

    public class AutoCompleteItemSelectedEventArgs : EventArgs
    {
        public int Id { get; set; }
        public string Text { get; set; }
    }

    public class AutoCompleteFocusEventArgs : EventArgs
    {
        public bool b_Focus { get; set; }
    }
}
