using System;
using System.Globalization;
using Syncfusion.XForms.ProgressBar;
using Xamarin.Forms;

namespace ComanderoMovil.Converters
{
    /// <summary>
    /// Colour of a sync step's title span (ClassId "1") from the step's status: purple once the
    /// step is completed or running, grey while it has not started.
    /// </summary>
    public class StepStatusToColorConverter : IValueConverter
    {
        internal static readonly Color Purple = Color.FromHex("#5D4CF7");
        internal static readonly Color LightPurple = Color.FromHex("#9D93FA");
        internal static readonly Color Gray = Color.FromHex("#B2B8C2");
        internal static readonly Color LightGray = Color.FromHex("#CED2D9");

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value is StepStatus status && status != StepStatus.NotStarted ? Purple : Gray;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }

    /// <summary>
    /// Colour of a sync step's status span (ClassId "2") and date span (ClassId "3"); the span is
    /// the converter parameter. The date span takes the lighter shade of the same colour.
    /// </summary>
    public class StepSubSpanToColorConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            bool started = value is StepStatus status && status != StepStatus.NotStarted;
            bool isDate = (parameter as Element)?.ClassId == "3";
            if (started)
            {
                return isDate ? StepStatusToColorConverter.LightPurple : StepStatusToColorConverter.Purple;
            }
            return isDate ? StepStatusToColorConverter.LightGray : StepStatusToColorConverter.Gray;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
