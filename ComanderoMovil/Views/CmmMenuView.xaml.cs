/*
 * Shows the menu for one order and hands its navigation, grids and the page itself to a
 * CmmMenuViewModel, which does the menu work. The page forwards user actions to that view model:
 * size, time, quantity, dish taps and the back button. It switches between a title bar and a
 * search bar, animating the search bar's width and opacity. The view model can reach back through
 * the public button and label fields and through InitTime, InitSize, SetTime and ResetSize. Size
 * changes reach the view model only when the page's dimensions actually differ from the last ones
 * seen.
 */
using Syncfusion.XForms.Buttons;
using System;
using ComanderoMovil.Controls;
using ComanderoMovil.ViewModels;
using ComanderoMovil.Models;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ComanderoMovil.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CmmMenuView : ContentPage
    {
        /// <summary>
        /// Created once in the constructor; every event handler below depends on it.
        /// </summary>
        private readonly CmmMenuViewModel viewModel;
        /// <summary>
        /// Starts at zero, so the first real allocation always passes the size check in
        /// OnSizeAllocated.
        /// </summary>
        private double width;
        private double height;
        /// <summary>
        /// These aliases are set at the end of the constructor, after the view model has already
        /// received this page, so they are null until then.
        /// </summary>
        public SfButton btnAntC;
        public SfButton btnSiguienteC;
        public SfButton btnSinSelC;

        public Label ModificadorGeneralTxt;
        public CmmMenuView(OrderModel order)
        {
            InitializeComponent();
            SearchBody.ItemTemplate = LoadDataTemplate();
            viewModel = new CmmMenuViewModel(Navigation, order, GridCMmmMenu, GridDishModifier, GridModificadorGeneral, this);
            BindingContext = viewModel;
            var texts = App.Texts;
            NavigationPage.SetHasNavigationBar(this, false);

            // Table orders show "Mesa: " followed by the table number; every other order type
            // shows the customer name.
            if (order.OrderTypeId == OrderTypeModel.TypeEnum.Table)
            {
                LblTitMenu.Text = "Mesa: " + order.TableNumber;
            }
            else
            {
                LblTitMenu.Text = order.CustomerName;
            }

            sfbusyindicator.ViewBoxWidth = 150;
            sfbusyindicator.ViewBoxHeight = 150;
            sfbusyindicator.BackgroundColor = Color.White;
            sfbusyindicator.VerticalOptions = LayoutOptions.FillAndExpand;
            sfbusyindicator.Duration = 1.4f;
            sfbusyindicator.AnimationType = Syncfusion.SfBusyIndicator.XForms.AnimationTypes.ZoomingTarget;
            sfbusyindicator.TextColor = Color.FromHex("#958C7B");

            btnAntC = btnAnt;
            btnSiguienteC = btnSiguiente;
            btnSinSelC = btnSinSel;

            ModificadorGeneralTxt = LblModificadorGeneral;
        }

        public void InitTime()
        {
            TimeCollection.SelectedIndex = 0;
        }
        public void InitSize()
        {
            SizeCollection.SelectedIndex = 0;
        }

        public void SetTime(int time)
        {
            TimeCollection.SelectedIndex = time;
        }

        protected override bool OnBackButtonPressed()
        {
            // Returning true consumes the back press, so the system does not pop the page; the
            // view model handles leaving instead.
            viewModel.ToLogInCM();
            return true;
        }

        void SearchBoxAnimationCompleted()
        {
            this.Search.IsVisible = false;
            this.NotSearhBody.IsVisible = true;
            this.SearchBody.IsVisible = false;
            this.Title.IsVisible = true;
        }

        private void SearchButton_Clicked(object sender, EventArgs e)
        {
            SearchMode();
        }

        public void SearchMode()
        {
            this.Search.IsVisible = true;
            this.NotSearhBody.IsVisible = false;
            this.SearchBody.IsVisible = true;
            this.Title.IsVisible = false;
            this.ImgSearch.IsVisible = false;
            if (TitleView != null)
            {
                // Width runs from 0 to the title view's width, and opacity is width divided by
                // that width: with a title width of 200, a width of 100 gives opacity 0.5. Frames
                // are 16 ms apart over 250 ms.
                Animation animation = new Animation(
                    property =>
                    {
                        Search.WidthRequest = property;
                        var opacity = property / TitleView.Width;
                        Search.Opacity = opacity;
                    },
                    0, TitleView.Width);
                animation.Commit(Search, "Expand", 16, 250, Easing.Linear);
            }

            // Focus is requested even when no animation runs.
            SearchEntry.Focus();
        }

        private void BackToTitle_Clicked(object sender, EventArgs e)
        {
            this.ImgSearch.IsVisible = true;
            if (TitleView != null)
            {
                // Runs the expand animation in reverse; the visibility switch back to the title
                // waits for the finish callback, so the search bar stays visible while it shrinks.
                Animation animation = new Animation(
                       property =>
                       {
                           Search.WidthRequest = property;
                           var opacity = property / TitleView.Width;
                           Search.Opacity = opacity;
                       },
                       TitleView.Width, 0);
                animation.Commit(Search, "Shrink", 16, 250, Easing.Linear,
                (p, q) =>
                {
                    SearchBoxAnimationCompleted();
                });
            }

            // Clearing the entry empties the search text on each return to the title.
            SearchEntry.Text = string.Empty;
        }

        void SizeCollectionChangeCommand(object sender, Syncfusion.XForms.Buttons.SelectionChangedEventArgs e)
        {
            int index = e.Index;

            // The selected index picks from two lists, so both must be in the same order.
            // AutomationId must hold an integer, or int.Parse throws.
            var sizeitem = viewModel.SizeCollection[index];
            var size = viewModel.ListOrderSize[index];
            viewModel.SizeCollectionChange(index, int.Parse(sizeitem.AutomationId), size.Name);
        }

        public void ResetSize()
        {
            SizeCollection.SelectedIndex = 0;
        }
        void TimeCollectionChangeCommand(object sender, Syncfusion.XForms.Buttons.SelectionChangedEventArgs e)
        {
            int index = e.Index;
            // Indexes are zero-based but the view model gets one-based times, so the first segment
            // becomes 1.
            viewModel.TimeCollectionChange(index + 1);
        }

        /// <summary>
        /// Layout work runs only when the width or the height changes; the cached size keeps
        /// repeated allocations of the same size from redoing the layout.
        /// </summary>
        protected override void OnSizeAllocated(double width, double height)
        {
            if (this.width != width || this.height != height)
            {
                base.OnSizeAllocated(width, height);
                this.width = width;
                this.height = height;
                // The view model rearranges for the new size before ForceLayout remeasures the
                // page.
                viewModel.UpdateLayout(width, height);
                ForceLayout();
            }
        }

        void Button_Clicked(object sender, EventArgs e)
        {
            this.Search.IsVisible = false;
            this.NotSearhBody.IsVisible = true;
            this.SearchBody.IsVisible = false;
            this.Title.IsVisible = true;
            this.ImgSearch.IsVisible = true;

            // CommandParameter must be a boxed int; any other type makes the cast throw.
            var button = sender as Button;
            var param = button.CommandParameter;
            viewModel.SelectedDishID((int)param);
        }

        void Frame_Clicked(object sender, System.EventArgs e)
        {
            this.Search.IsVisible = false;
            this.NotSearhBody.IsVisible = true;
            this.SearchBody.IsVisible = false;
            this.Title.IsVisible = true;
            this.ImgSearch.IsVisible = true;

            var frame = sender as Frame;
            // The frame's first gesture recognizer must be the tap recognizer carrying an int
            // parameter.
            var tapGesture = frame.GestureRecognizers[0] as TapGestureRecognizer;
            var param = tapGesture.CommandParameter;
            viewModel.SelectedDishID((int)param);
        }

        private void SfNumericUpDown_ValueChanged(object sender, Syncfusion.SfNumericUpDown.XForms.ValueEventArgs e)
        {
            // Only the notification is passed on; the new value from the event arguments is not.
            viewModel.QuantityChange();
        }
    }
}
