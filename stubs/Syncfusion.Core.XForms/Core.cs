// Stand-in for the Syncfusion.Core.XForms library, which no package registry serves here: only the members this app calls.
using System;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;

namespace Syncfusion.XForms.Border
{
    /// <summary>A content view framing one child; its look comes from its Style.</summary>
    public class SfBorder : ContentView
    {
    }
}

namespace Syncfusion.XForms.Core
{
    /// <summary>A thickness chosen by device idiom and orientation, used in XAML as a property
    /// element: it gives its Thickness when the page is loaded.</summary>
    [AcceptEmptyServiceProvider]
    public class OnPlatformOrientationThickness : IMarkupExtension<Thickness>
    {
        public Thickness PhonePortrait { get; set; }
        public Thickness PhoneLandscape { get; set; }
        public Thickness TabletPortrait { get; set; }
        public Thickness TabletLandscape { get; set; }
        public Thickness Desktop { get; set; }

        /// <summary>The value for the current Device.Idiom and Device.Info.CurrentOrientation.
        /// Phone and watch use the phone values, tablet the tablet values, anything else Desktop.</summary>
        public Thickness Value
        {
            get
            {
                switch (Device.Idiom)
                {
                    case TargetIdiom.Phone:
                    case TargetIdiom.Watch:
                        return IsLandscape ? PhoneLandscape : PhonePortrait;
                    case TargetIdiom.Tablet:
                        return IsLandscape ? TabletLandscape : TabletPortrait;
                    default:
                        return Desktop;
                }
            }
        }

        private static bool IsLandscape => Device.Info.CurrentOrientation.IsLandscape();

        public Thickness ProvideValue(IServiceProvider serviceProvider) => Value;

        object IMarkupExtension.ProvideValue(IServiceProvider serviceProvider) => Value;

        public static implicit operator Thickness(OnPlatformOrientationThickness value) => value.Value;
    }
}
