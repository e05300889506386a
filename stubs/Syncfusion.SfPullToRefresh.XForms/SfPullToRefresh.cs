// Stand-in for the Syncfusion.SfPullToRefresh.XForms library, which no package registry serves here: only the members this app calls.
using System;
using Xamarin.Forms;

namespace Syncfusion.SfPullToRefresh.XForms
{
    public enum TransitionType
    {
        SlideOnTop,
        Push
    }

    /// <summary>Shows PullableContent; a pull (StartRefreshing) starts a refresh, which lasts
    /// until IsRefreshing goes back to false.</summary>
    [ContentProperty(nameof(PullableContent))]
    public class SfPullToRefresh : ContentView
    {
        public static readonly BindableProperty PullableContentProperty =
            BindableProperty.Create(nameof(PullableContent), typeof(View), typeof(SfPullToRefresh), null,
                propertyChanged: (b, o, n) => ((SfPullToRefresh)b).Content = (View)n);

        public static readonly BindableProperty IsRefreshingProperty =
            BindableProperty.Create(nameof(IsRefreshing), typeof(bool), typeof(SfPullToRefresh), false, BindingMode.TwoWay,
                propertyChanged: (b, o, n) =>
                {
                    if ((bool)o && !(bool)n)
                        ((SfPullToRefresh)b).Refreshed?.Invoke(b, EventArgs.Empty);
                });

        public static readonly BindableProperty PullingThresholdProperty =
            BindableProperty.Create(nameof(PullingThreshold), typeof(double), typeof(SfPullToRefresh), 0d);

        public static readonly BindableProperty TransitionModeProperty =
            BindableProperty.Create(nameof(TransitionMode), typeof(TransitionType), typeof(SfPullToRefresh), TransitionType.SlideOnTop);

        /// <summary>Raised when a pull starts a refresh.</summary>
        public event EventHandler Refreshing;

        /// <summary>Raised when IsRefreshing goes from true back to false.</summary>
        public event EventHandler Refreshed;

        public View PullableContent { get => (View)GetValue(PullableContentProperty); set => SetValue(PullableContentProperty, value); }
        public bool IsRefreshing { get => (bool)GetValue(IsRefreshingProperty); set => SetValue(IsRefreshingProperty, value); }
        public double PullingThreshold { get => (double)GetValue(PullingThresholdProperty); set => SetValue(PullingThresholdProperty, value); }
        public TransitionType TransitionMode { get => (TransitionType)GetValue(TransitionModeProperty); set => SetValue(TransitionModeProperty, value); }

        /// <summary>A pull past the threshold: the control starts refreshing and raises Refreshing.
        /// Ignored while a refresh is already running.</summary>
        public void StartRefreshing()
        {
            if (IsRefreshing)
                return;
            IsRefreshing = true;
            Refreshing?.Invoke(this, EventArgs.Empty);
        }
    }
}
