// Stand-in for the Syncfusion.SfBusyIndicator.XForms library, which no package registry serves here: only the members this app calls.
using Xamarin.Forms;

namespace Syncfusion.SfBusyIndicator.XForms
{
    /// <summary>The animations the app picks; it names the last one only by its number (17).</summary>
    public enum AnimationTypes
    {
        /// <summary>
        /// This stub has only these four members; the library's enum has many more animation types.
        /// </summary>
        DoubleCircle,
        Metro,
        ZoomingTarget,
        Value17 = 17
    }

    /// <summary>A busy animation's settings; there is nothing to draw it on off-device.</summary>
    public class SfBusyIndicator : View
    {
        /// <summary>
        /// These settings are only stored and nothing is drawn, while the library's control shows
        /// the chosen animation whenever IsBusy is true.
        /// </summary>
        public static readonly BindableProperty ViewBoxWidthProperty = Create(nameof(ViewBoxWidth), typeof(double), 0d);
        public static readonly BindableProperty ViewBoxHeightProperty = Create(nameof(ViewBoxHeight), typeof(double), 0d);
        public static readonly BindableProperty DurationProperty = Create(nameof(Duration), typeof(float), 1f);
        public static readonly BindableProperty AnimationTypeProperty = Create(nameof(AnimationType), typeof(AnimationTypes), AnimationTypes.DoubleCircle);
        public static readonly BindableProperty TextColorProperty = Create(nameof(TextColor), typeof(Color), Color.Default);
        public static readonly BindableProperty IsBusyProperty = Create(nameof(IsBusy), typeof(bool), false);
        public static readonly BindableProperty TitleProperty = Create(nameof(Title), typeof(string), null);

        private static BindableProperty Create(string name, System.Type type, object defaultValue) =>
            BindableProperty.Create(name, type, typeof(SfBusyIndicator), defaultValue);

        public double ViewBoxWidth { get => (double)GetValue(ViewBoxWidthProperty); set => SetValue(ViewBoxWidthProperty, value); }
        public double ViewBoxHeight { get => (double)GetValue(ViewBoxHeightProperty); set => SetValue(ViewBoxHeightProperty, value); }
        public float Duration { get => (float)GetValue(DurationProperty); set => SetValue(DurationProperty, value); }
        public AnimationTypes AnimationType { get => (AnimationTypes)GetValue(AnimationTypeProperty); set => SetValue(AnimationTypeProperty, value); }
        public Color TextColor { get => (Color)GetValue(TextColorProperty); set => SetValue(TextColorProperty, value); }
        public bool IsBusy { get => (bool)GetValue(IsBusyProperty); set => SetValue(IsBusyProperty, value); }
        public string Title { get => (string)GetValue(TitleProperty); set => SetValue(TitleProperty, value); }
    }
}
