// Stand-in for the Plugin.InputKit library, which no package registry serves here: only the members this app calls.
using System;
using Xamarin.Forms;

namespace Plugin.InputKit.Shared.Controls
{
    /// <summary>A box and its text; a tap toggles IsChecked and raises CheckChanged.</summary>
    public class CheckBox : StackLayout
    {
        /// <summary>
        /// Only Box and Check exist in this stub; the library's CheckType has more kinds.
        /// </summary>
        public enum CheckType
        {
            Box,
            Check
        }

        public static readonly BindableProperty TextProperty =
            BindableProperty.Create(nameof(Text), typeof(string), typeof(CheckBox), null,
                propertyChanged: (b, o, n) => ((CheckBox)b).textLabel.Text = (string)n);

        public static readonly BindableProperty IsCheckedProperty =
            BindableProperty.Create(nameof(IsChecked), typeof(bool), typeof(CheckBox), false, BindingMode.TwoWay,
                propertyChanged: (b, o, n) => ((CheckBox)b).UpdateBox());

        public static readonly BindableProperty TypeProperty =
            BindableProperty.Create(nameof(Type), typeof(CheckType), typeof(CheckBox), CheckType.Box,
                propertyChanged: (b, o, n) => ((CheckBox)b).UpdateBox());

        private readonly Label boxLabel = new Label { VerticalOptions = LayoutOptions.Center };
        private readonly Label textLabel = new Label { VerticalOptions = LayoutOptions.Center };

        public CheckBox()
        {
            Orientation = StackOrientation.Horizontal;
            Children.Add(boxLabel);
            Children.Add(textLabel);
            var tap = new TapGestureRecognizer();
            tap.Tapped += (s, e) => Toggle();
            GestureRecognizers.Add(tap);
            UpdateBox();
        }

        /// <summary>Raised when a tap toggles the box; not when code sets IsChecked.</summary>
        public event EventHandler CheckChanged;

        public string Text { get => (string)GetValue(TextProperty); set => SetValue(TextProperty, value); }
        public bool IsChecked { get => (bool)GetValue(IsCheckedProperty); set => SetValue(IsCheckedProperty, value); }
        public CheckType Type { get => (CheckType)GetValue(TypeProperty); set => SetValue(TypeProperty, value); }

        private void Toggle()
        {
            if (!IsEnabled)
                return;
            IsChecked = !IsChecked;
            CheckChanged?.Invoke(this, EventArgs.Empty);
        }

        private void UpdateBox()
        {
            boxLabel.Text = !IsChecked ? "\u2610" : Type == CheckType.Check ? "\u2611" : "\u25A0";
        }
    }
}
