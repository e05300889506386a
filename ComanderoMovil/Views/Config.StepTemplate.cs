/*
 * Builds the item template for a list of steps, in which each item is a StepView whose main text
 * joins a title, a status and a date. Each of these three text parts gets its color from the
 * StepView's Status through a converter. Styles and converters are looked up by key, first on the
 * page and then on the application.
 */
using System;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using ComanderoMovil.ViewModels;
using ComanderoMovil.Controls;
using Xamarin.Essentials;
using Rg.Plugins.Popup.Pages;
using Syncfusion.XForms.Buttons;
using Syncfusion.XForms.ProgressBar;
using Plugin.Connectivity;

namespace ComanderoMovil.Views
{
    // Learn more about making custom code visible in the Xamarin.Forms previewer
    // by visiting https://aka.ms/xamarinforms-previewer
    public partial class Config : ContentPage
    {
        public Config()
        {
            InitializeComponent();
        }

        private DataTemplate CreateStepTemplate()
        {
            // The factory runs once for each item, so every item gets its own StepView and spans,
            // and each span's bindings point at that item's view.
            return new DataTemplate(() =>
            {
                StepView stepView = new StepView { StyleId = "stepView" };

                Span span1 = new Span { ClassId = "1", StyleId = "span1", Style = (Style)FindResource("TitleSpan") };
                // The span itself is passed as the converter parameter, so the converter receives
                // the span, with its ClassId, along with the Status value.
                span1.SetBinding(Span.TextColorProperty, new Binding("Status", converter: (IValueConverter)FindResource("myConverter"), converterParameter: span1, source: stepView));

                // The spacer spans have no binding, so they keep whatever color their style sets.
                Span space1 = new Span { Style = (Style)FindResource("SpaceSpan") };
                Span space2 = new Span { Style = (Style)FindResource("SpaceSpan") };

                Span span2 = new Span { ClassId = "2", StyleId = "span2", Style = (Style)FindResource("TitleStatusSpan") };
                span2.SetBinding(Span.TextColorProperty, new Binding("Status", converter: (IValueConverter)FindResource("subSpanConverter"), converterParameter: span2, source: stepView));

                Span space3 = new Span { Style = (Style)FindResource("SpaceSpan") };

                Span span3 = new Span { ClassId = "3", StyleId = "span3", Style = (Style)FindResource("DateSpan") };
                span3.SetBinding(Span.TextColorProperty, new Binding("Status", converter: (IValueConverter)FindResource("subSpanConverter"), converterParameter: span3, source: stepView));

                // The order of the adds is the display order: title, two spaces, status, one
                // space, date.
                FormattedString formattedString = new FormattedString();
                formattedString.Spans.Add(span1);
                formattedString.Spans.Add(space1);
                formattedString.Spans.Add(space2);
                formattedString.Spans.Add(span2);
                formattedString.Spans.Add(space3);
                formattedString.Spans.Add(span3);

                stepView.PrimaryFormattedText = formattedString;

                return stepView;
            });
        }

        /// <summary>
        /// The page's own dictionary takes precedence over the application's. A missing key returns
        /// null, and the casts above pass it through as a null style or converter.
        /// </summary>
        private object FindResource(string key)
        {
            if (Resources != null && Resources.TryGetValue(key, out object value))
                return value;
            if (Application.Current != null && Application.Current.Resources != null && Application.Current.Resources.TryGetValue(key, out value))
                return value;
            return null;
        }
    }
}
