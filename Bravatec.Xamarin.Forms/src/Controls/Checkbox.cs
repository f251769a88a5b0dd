using System;
using Xamarin.Forms;

namespace Bravatec.Xamarin.Forms.Controls
{
    /// <summary>
    /// A tick box; a tap changes IsChecked and raises OnCheckChanged, setting IsChecked from code
    /// does not (FireCheckChange raises it then).
    /// </summary>
    public class Checkbox : ContentView
    {
        public static readonly BindableProperty IsCheckedProperty = BindableProperty.Create(nameof(IsChecked), typeof(bool), typeof(Checkbox), false, BindingMode.TwoWay,
            propertyChanged: (bindable, oldValue, newValue) => ((Checkbox)bindable).box.IsChecked = (bool)newValue);

        readonly CheckBox box = new CheckBox();

        public event EventHandler OnCheckChanged;

        public Checkbox()
        {
            box.CheckedChanged += (sender, e) =>
            {
                // The box only follows IsChecked when the change came from code.
                if (IsChecked == e.Value)
                {
                    return;
                }
                IsChecked = e.Value;
                FireCheckChange();
            };
            Content = box;
        }

        public bool IsChecked
        {
            get => (bool)GetValue(IsCheckedProperty);
            set => SetValue(IsCheckedProperty, value);
        }

        public void FireCheckChange()
        {
            OnCheckChanged?.Invoke(this, EventArgs.Empty);
        }
    }
}
