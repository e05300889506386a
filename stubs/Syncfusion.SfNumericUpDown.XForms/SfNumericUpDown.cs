// Stand-in for the Syncfusion.SfNumericUpDown.XForms library, which no package registry serves here: only the members this app calls.
using System;
using Xamarin.Forms;

namespace Syncfusion.SfNumericUpDown.XForms
{
    public class ValueEventArgs : EventArgs
    {
        public ValueEventArgs(double value) => Value = value;

        public double Value { get; }
    }

    /// <summary>A number kept between Minimum and Maximum; ValueChanged reports every change.</summary>
    public class SfNumericUpDown : View
    {
        /// <summary>
        /// The stub draws no entry or spin buttons, so Value changes only through code or bindings;
        /// the library's control lets the user type or step it.
        /// </summary>
        public static readonly BindableProperty ValueProperty =
            BindableProperty.Create(nameof(Value), typeof(double), typeof(SfNumericUpDown), 0d, BindingMode.TwoWay,
                coerceValue: (b, v) => ((SfNumericUpDown)b).Clamp((double)v),
                propertyChanged: (b, o, n) => ((SfNumericUpDown)b).ValueChanged?.Invoke(b, new ValueEventArgs((double)n)));

        public static readonly BindableProperty MinimumProperty =
            BindableProperty.Create(nameof(Minimum), typeof(double), typeof(SfNumericUpDown), double.MinValue,
                propertyChanged: (b, o, n) => b.CoerceValue(ValueProperty));

        public static readonly BindableProperty MaximumProperty =
            BindableProperty.Create(nameof(Maximum), typeof(double), typeof(SfNumericUpDown), double.MaxValue,
                propertyChanged: (b, o, n) => b.CoerceValue(ValueProperty));

        public event EventHandler<ValueEventArgs> ValueChanged;

        public double Value { get => (double)GetValue(ValueProperty); set => SetValue(ValueProperty, value); }
        public double Minimum { get => (double)GetValue(MinimumProperty); set => SetValue(MinimumProperty, value); }
        public double Maximum { get => (double)GetValue(MaximumProperty); set => SetValue(MaximumProperty, value); }

        private double Clamp(double value)
        {
            if (Minimum <= Maximum)
                value = Math.Max(Minimum, Math.Min(Maximum, value));
            return value;
        }
    }
}
