// Stand-in for the Syncfusion.SfProgressBar.XForms library, which no package registry serves here: only the members this app calls.
using System;
using Xamarin.Forms;

namespace Syncfusion.XForms.ProgressBar
{
    public enum StepStatus
    {
        NotStarted,
        InProgress,
        Completed
    }

    /// <summary>One step: its status and its formatted text.</summary>
    public class StepView : View
    {
        /// <summary>
        /// StepView renders nothing in this stub; the library draws a marker and the text for each
        /// step.
        /// </summary>
        public static readonly BindableProperty StatusProperty =
            BindableProperty.Create(nameof(Status), typeof(StepStatus), typeof(StepView), StepStatus.NotStarted,
                propertyChanged: (b, o, n) => ((StepView)b).StatusChanged?.Invoke(b, EventArgs.Empty));

        public static readonly BindableProperty PrimaryFormattedTextProperty =
            BindableProperty.Create(nameof(PrimaryFormattedText), typeof(FormattedString), typeof(StepView), null,
                propertyChanged: (b, o, n) => { if (n != null) SetInheritedBindingContext((BindableObject)n, b.BindingContext); });

        internal event EventHandler StatusChanged;

        public StepStatus Status { get => (StepStatus)GetValue(StatusProperty); set => SetValue(StatusProperty, value); }
        public FormattedString PrimaryFormattedText { get => (FormattedString)GetValue(PrimaryFormattedTextProperty); set => SetValue(PrimaryFormattedTextProperty, value); }

        // The text's spans bind to the step's item.
        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            if (PrimaryFormattedText != null)
                SetInheritedBindingContext(PrimaryFormattedText, BindingContext);
        }
    }

    public class StatusChangedEventArgs : EventArgs
    {
        public StatusChangedEventArgs(StepView item) => Item = item;

        /// <summary>The step whose status changed.</summary>
        public StepView Item { get; }
    }

    /// <summary>The steps stacked top to bottom; reports each step's status change.</summary>
    public class SfStepProgressBar : Layout<View>
    {
        /// <summary>
        /// This value is only stored, since the stub animates nothing; the library animates the
        /// progress between steps over this duration.
        /// </summary>
        public static readonly BindableProperty ProgressAnimationDurationProperty =
            BindableProperty.Create(nameof(ProgressAnimationDuration), typeof(double), typeof(SfStepProgressBar), 0d);

        public event EventHandler<StatusChangedEventArgs> StatusChanged;

        public double ProgressAnimationDuration { get => (double)GetValue(ProgressAnimationDurationProperty); set => SetValue(ProgressAnimationDurationProperty, value); }

        protected override void OnAdded(View view)
        {
            base.OnAdded(view);
            if (view is StepView step)
                step.StatusChanged += OnStepStatusChanged;
        }

        protected override void OnRemoved(View view)
        {
            base.OnRemoved(view);
            if (view is StepView step)
                step.StatusChanged -= OnStepStatusChanged;
        }

        private void OnStepStatusChanged(object sender, EventArgs e) =>
            StatusChanged?.Invoke(this, new StatusChangedEventArgs((StepView)sender));

        /// <summary>
        /// Steps always stack top to bottom here, with no markers or connecting lines; the
        /// library's control lays them out by its Orientation and draws both.
        /// </summary>
        protected override SizeRequest OnMeasure(double widthConstraint, double heightConstraint)
        {
            double width = 0, height = 0;
            foreach (View child in Children)
            {
                if (!child.IsVisible)
                    continue;
                Size size = child.Measure(widthConstraint, double.PositiveInfinity, MeasureFlags.IncludeMargins).Request;
                width = Math.Max(width, size.Width);
                height += size.Height;
            }
            return new SizeRequest(new Size(width, height));
        }

        protected override void LayoutChildren(double x, double y, double width, double height)
        {
            foreach (View child in Children)
            {
                if (!child.IsVisible)
                    continue;
                double childHeight = child.Measure(width, double.PositiveInfinity, MeasureFlags.IncludeMargins).Request.Height;
                LayoutChildIntoBoundingRegion(child, new Rectangle(x, y, width, childHeight));
                y += childHeight;
            }
        }
    }
}
