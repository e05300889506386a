/*
 * Builds the row template for the dish list: each row shows the dish name in a white rounded frame
 * on a themed background. Tapping the frame raises Frame_Clicked, and the recognizer carries the
 * row's ID_Dish.
 */
using Xamarin.Forms;

namespace ComanderoMovil.Views
{
    public partial class CmmMenuView
    {
        /// <summary>
        /// Metodo que crea el DataTemplate de cada producto de la lista.
        /// </summary>
        /// <returns></returns>
        private DataTemplate LoadDataTemplate()
        {
            // The factory lambda runs for each cell the list creates, so every row gets its own
            // controls and tap recognizer bound to that row's item.
            var dataTemplate = new DataTemplate(() =>
            {
                var viewCell = new ViewCell();

                object fontFamily;
                // Page resources are checked before application resources. If neither has the key,
                // or the value isn't a string, the "as string" cast below yields null and the
                // label keeps the default font.
                if (!Resources.TryGetValue("Graphik-SemiBold", out fontFamily))
                {
                    Application.Current.Resources.TryGetValue("Graphik-SemiBold", out fontFamily);
                }

                var tapGesture = new TapGestureRecognizer();
                tapGesture.Tapped += Frame_Clicked;
                // CommandParameter is bound to the row item's ID_Dish, so the recognizer passed to
                // Frame_Clicked holds the tapped dish's identifier.
                tapGesture.SetBinding(TapGestureRecognizer.CommandParameterProperty, "ID_Dish");

                var nameLabel = new Label
                {
                    TextColor = Color.Black,
                    FontFamily = fontFamily as string,
                    VerticalOptions = LayoutOptions.Center,
                    HorizontalTextAlignment = TextAlignment.Start,
                    Margin = new Thickness(10, 0, 0, 0)
                };
                // Column 1 is the star column. Column 0 is auto-sized and has no child, so it
                // takes no width.
                Grid.SetColumn(nameLabel, 1);
                nameLabel.SetBinding(Label.TextProperty, "Name_Dish");

                var dishFrame = new Frame
                {
                    StyleId = "DishFrame",
                    BackgroundColor = Color.White,
                    Padding = new Thickness(10),
                    HasShadow = false,
                    CornerRadius = 8,
                    Margin = new Thickness(0, 5),
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    Content =
                    new Grid
                    {
                        ColumnDefinitions =
                        {
                            new ColumnDefinition { Width = GridLength.Auto },
                            new ColumnDefinition { Width = GridLength.Star }
                        },
                        VerticalOptions = LayoutOptions.Center,
                        Children =
                        {
                            nameLabel
                        }
                    }
                };
                // Only the frame takes taps, so its 5-unit vertical margin does not react.
                dishFrame.GestureRecognizers.Add(tapGesture);

                var dishViewCell = new StackLayout
                {
                    Spacing = 5,
                    Children =
                    {
                        dishFrame
                    }
                };
                // A dynamic resource keeps the background tied to "Gray-White", so replacing that
                // resource restyles rows already shown.
                dishViewCell.SetDynamicResource(VisualElement.BackgroundColorProperty, "Gray-White");

                viewCell.View = dishViewCell;

                return viewCell;
            });

            return dataTemplate;
        }
    }
}
