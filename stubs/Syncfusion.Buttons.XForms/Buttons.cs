// Stand-in for the Syncfusion.Buttons.XForms library, which no package registry serves here: only the members this app calls.
using System;
using System.Collections;
using System.Collections.Specialized;
using Xamarin.Forms;

namespace Syncfusion.XForms.Buttons
{
    /// <summary>
    /// This is an empty subclass of Button, with none of the library's SfButton properties.
    /// </summary>
    public class SfButton : Button
    {
    }

    /// <summary>One segment of an SfSegmentedControl.</summary>
    public class SfSegmentItem : Element
    {
        public static readonly BindableProperty TextProperty =
            BindableProperty.Create(nameof(Text), typeof(string), typeof(SfSegmentItem), null);

        public string Text { get => (string)GetValue(TextProperty); set => SetValue(TextProperty, value); }
    }

    public class SelectionChangedEventArgs : EventArgs
    {
        public SelectionChangedEventArgs(int index) => Index = index;

        public int Index { get; }
    }

    /// <summary>A row of buttons, one per item of ItemsSource; clicking one selects it.</summary>
    public class SfSegmentedControl : StackLayout
    {
        public static readonly BindableProperty ItemsSourceProperty =
            BindableProperty.Create(nameof(ItemsSource), typeof(IEnumerable), typeof(SfSegmentedControl), null,
                propertyChanged: (b, o, n) => ((SfSegmentedControl)b).OnItemsSourceChanged(o as IEnumerable, n as IEnumerable));

        public static readonly BindableProperty SelectedIndexProperty =
            BindableProperty.Create(nameof(SelectedIndex), typeof(int), typeof(SfSegmentedControl), -1, BindingMode.TwoWay,
                propertyChanged: (b, o, n) => ((SfSegmentedControl)b).OnSelectedIndexChanged((int)n));

        public SfSegmentedControl()
        {
            Orientation = StackOrientation.Horizontal;
        }

        public event EventHandler<SelectionChangedEventArgs> SelectionChanged;

        /// <summary>SfSegmentItems, or any objects (their ToString is shown).</summary>
        public IEnumerable ItemsSource { get => (IEnumerable)GetValue(ItemsSourceProperty); set => SetValue(ItemsSourceProperty, value); }

        /// <summary>The selected segment, -1 for none.</summary>
        public int SelectedIndex { get => (int)GetValue(SelectedIndexProperty); set => SetValue(SelectedIndexProperty, value); }

        private void OnItemsSourceChanged(IEnumerable oldItems, IEnumerable newItems)
        {
            if (oldItems is INotifyCollectionChanged oldObservable)
                oldObservable.CollectionChanged -= OnCollectionChanged;
            if (newItems is INotifyCollectionChanged newObservable)
                newObservable.CollectionChanged += OnCollectionChanged;
            BuildSegments();
        }

        private void OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e) => BuildSegments();

        private void BuildSegments()
        {
            Children.Clear();
            if (ItemsSource == null)
                return;
            foreach (object item in ItemsSource)
            {
                var button = new Button { Text = item is SfSegmentItem segment ? segment.Text : item?.ToString() };
                button.Clicked += (s, e) => SelectedIndex = Children.IndexOf((View)s);
                Children.Add(button);
            }
            MarkSelected();
        }

        private void OnSelectedIndexChanged(int index)
        {
            MarkSelected();
            SelectionChanged?.Invoke(this, new SelectionChangedEventArgs(index));
        }

        /// <summary>
        /// Selection shows only as bold text in this stub; the library's control draws a selection
        /// indicator, configured through SelectionIndicatorSettings.
        /// </summary>
        private void MarkSelected()
        {
            for (int i = 0; i < Children.Count; i++)
                ((Button)Children[i]).FontAttributes = i == SelectedIndex ? FontAttributes.Bold : FontAttributes.None;
        }
    }
}
