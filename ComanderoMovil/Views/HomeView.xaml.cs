/*
 * Code-behind for the home page that creates the view model with the page's Navigation and
 * GridOrder, binds it, fills control texts from App.Texts and sets up the busy indicator and
 * pull-to-refresh. The filter check boxes keep the "all" box in step with the two specific
 * filters, showing a partial Box mark when only one is on. The sort check boxes act as a
 * single-choice group through ListChkSort. Width changes are passed to the view model, and a
 * pull-to-refresh reloads orders after a short delay.
 */
using Plugin.InputKit.Shared.Controls;
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using CheckBox = Plugin.InputKit.Shared.Controls.CheckBox;
using ComanderoMovil.Controls;

namespace ComanderoMovil.Views
{
    public partial class HomeView : ContentPage
    {
        /// <summary>
        /// The four sort boxes, filled in the constructor, so SortChange can treat them as one
        /// single-choice group.
        /// </summary>
        public List<CheckBox> ListChkSort;
        ViewModels.HomeViewModel viewModel;
        /// <summary>
        /// Last width handled by OnSizeAllocated; starting at 0 means the first real allocation
        /// always gets through.
        /// </summary>
        double width = 0;
        public HomeView()
        {
            InitializeComponent();
            // The view model is built before BindingContext is set so bindings resolve against it
            // from the start.
            this.viewModel = new ViewModels.HomeViewModel(Navigation, GridOrder);
            BindingContext = viewModel;
            NavigationPage.SetHasNavigationBar(this, false);
            ListChkSort = new List<CheckBox>();
            ListChkSort.Add(ChkSortTimeUp);
            ListChkSort.Add(ChkSortTimeDown);
            ListChkSort.Add(ChkSortOrderTypeUp);
            ListChkSort.Add(ChkSortOrderTypeDown);
            // Textos
            Models.TextResource text = App.Texts;
            // Each text is found by a name equal to the control's name, so every name used here
            // must exist in App.Texts or the .Text access has no entry to read.
            LblTitHome.Text = text.Texts.Find(x => x.Name == "LblTitHome").Text;
            LblHeader.Text = text.Texts.Find(x => x.Name == "LblHeader").Text;
            LblContent.Text = text.Texts.Find(x => x.Name == "LblContent").Text;
            LblFilterTitle.Text = text.Texts.Find(x => x.Name == "LblFilterTitle").Text;
            ChkFilterAll.Text = text.Texts.Find(x => x.Name == "ChkFilterAll").Text;
            ChkFilterNewTable.Text = text.Texts.Find(x => x.Name == "ChkFilterNewTable").Text;
            ChkFilterToGo.Text = text.Texts.Find(x => x.Name == "ChkFilterToGo").Text;
            BtnFilterAcept.Text = text.Texts.Find(x => x.Name == "BtnFilterAcept").Text;
            LblSortTitle.Text = text.Texts.Find(x => x.Name == "LblSortTitle").Text;
            ChkSortTimeUp.Text = text.Texts.Find(x => x.Name == "ChkSortTimeUp").Text;
            ChkSortTimeDown.Text = text.Texts.Find(x => x.Name == "ChkSortTimeDown").Text;
            ChkSortOrderTypeUp.Text = text.Texts.Find(x => x.Name == "ChkSortOrderTypeUp").Text;
            ChkSortOrderTypeDown.Text = text.Texts.Find(x => x.Name == "ChkSortOrderTypeDown").Text;
            BtnSortAcept.Text = text.Texts.Find(x => x.Name == "BtnSortAcept").Text;
            LblNewTable.Text = text.Texts.Find(x => x.Name == "LblNewTable").Text;
            LblToGo.Text = text.Texts.Find(x => x.Name == "LblToGo").Text;
            LblNewOrderTable.Text = text.Texts.Find(x => x.Name == "LblNewOrderTable").Text;
            LblNewOrderChair.Text = text.Texts.Find(x => x.Name == "LblNewOrderChair").Text;
            LblTitleNewOrder.Text = text.Texts.Find(x => x.Name == "LblTitleNewOrder").Text;
            BtnNewOrderCreate.Text = text.Texts.Find(x => x.Name == "BtnNewOrderCreate").Text;
            BtnNewOrderCancel.Text = text.Texts.Find(x => x.Name == "BtnNewOrderCancel").Text;

            // busyindicator
            sfbusyindicator.ViewBoxWidth = 150;
            sfbusyindicator.ViewBoxHeight = 150;
            sfbusyindicator.BackgroundColor = Color.White;
            sfbusyindicator.VerticalOptions = LayoutOptions.FillAndExpand;
            sfbusyindicator.Duration = 1.4f;
            sfbusyindicator.AnimationType = Syncfusion.SfBusyIndicator.XForms.AnimationTypes.Metro;
            sfbusyindicator.TextColor = Color.FromHex("#958C7B");

            // Start with both filters and "all" checked and ascending time sort chosen, the same
            // state FilterChange gives when both filters are on.
            ChkFilterAll.IsChecked = true;
            ChkFilterNewTable.IsChecked = true;
            ChkFilterToGo.IsChecked = true;
            ChkSortTimeUp.IsChecked = true;

            //Refresh
            pullToRefresh.TransitionMode = Syncfusion.SfPullToRefresh.XForms.TransitionType.SlideOnTop;
            pullToRefresh.PullingThreshold = 100;
        }

        /// <summary>
        /// Back goes to login through the view model; returning true stops the default back
        /// navigation.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            viewModel.ToLogin();
            return true;
        }

        /// <summary>
        /// Pushes the "all" box state onto both specific filters, then lets FilterChange set the
        /// final look of the "all" box.
        /// </summary>
        private void FilterAllChange(object sender, EventArgs e)
        {
            if (ChkFilterAll.IsChecked)
            {
                ChkFilterAll.Type = CheckBox.CheckType.Check;
                ChkFilterAll.IsChecked = false;
                ChkFilterAll.IsChecked = true;
                ChkFilterNewTable.IsChecked = true;
                ChkFilterToGo.IsChecked = true;
            }
            else
            {
                ChkFilterAll.Type = CheckBox.CheckType.Check;
                ChkFilterAll.IsChecked = false;
                ChkFilterNewTable.IsChecked = false;
                ChkFilterToGo.IsChecked = false;
            }
            FilterChange(sender, e);
        }

        /// <summary>
        /// Exactly one specific filter on gives the "all" box a checked Box mark; both on gives a
        /// checked Check mark; both off unchecks it. Example: NewTable on and ToGo off takes the
        /// second branch.
        /// </summary>
        private void FilterChange(object sender, EventArgs e)
        {
            if (ChkFilterNewTable.IsChecked == false && ChkFilterToGo.IsChecked == true)
            {
                ChkFilterAll.Type = CheckBox.CheckType.Box;
                ChkFilterAll.IsChecked = true;
            }
            if (ChkFilterNewTable.IsChecked == true && ChkFilterToGo.IsChecked == false)
            {
                ChkFilterAll.Type = CheckBox.CheckType.Box;
                ChkFilterAll.IsChecked = true;
            }
            if (ChkFilterNewTable.IsChecked == true && ChkFilterToGo.IsChecked == true)
            {
                ChkFilterAll.Type = CheckBox.CheckType.Check;
                ChkFilterAll.IsChecked = false;
                ChkFilterAll.IsChecked = true;
            }
            if (ChkFilterNewTable.IsChecked == false && ChkFilterToGo.IsChecked == false)
            {
                ChkFilterAll.Type = CheckBox.CheckType.Check;
                ChkFilterAll.IsChecked = false;
            }
        }

        /// <summary>
        /// The sender ends checked and the other three unchecked; a sender not in the list leaves
        /// all four unchecked.
        /// </summary>
        private void SortChange(object sender, EventArgs e)
        {
            foreach (CheckBox chk in ListChkSort)
            {
                if (chk.Equals(sender as CheckBox))
                {
                    chk.IsChecked = true;
                }
                else
                {
                    chk.IsChecked = false;
                }
            }
        }

        /// <summary>
        /// Only a width change reaches the base call and the view model; a height-only change, for
        /// example 400x700 to 400x500, is ignored.
        /// </summary>
        protected override void OnSizeAllocated(double width, double height)
        {
            if (this.width != width)
            {
                base.OnSizeAllocated(width, height);
                this.width = width;
                viewModel.UpdateLayout(width, height);
                this.ForceLayout();
            }
        }

        /// <summary>
        /// Reloads orders through the view model; also called from the refresh timer.
        /// </summary>
        internal void UpdateData()
        {
            viewModel.GetOrder();
        }

        private void PullToRefresh_Refreshed(object sender, EventArgs e)
        {
            // Clears the refreshing flag once the control reports the refresh as done.
            pullToRefresh.IsRefreshing = false;
        }

        private void Pull_SizeChanged(object sender, EventArgs e)
        {
            // Sizes the control to its current bounds, with the height 10 units taller.
            pullToRefresh.WidthRequest = pullToRefresh.Bounds.Width;
            pullToRefresh.HeightRequest = pullToRefresh.Bounds.Height + 10;
        }

        private void PullToRefresh_Refreshing(object sender, EventArgs args)
        {
            pullToRefresh.IsRefreshing = true;
            // TimeSpan(0,0,0,1,500) is 1.5 seconds; returning false makes the timer fire once,
            // after which orders reload and the spinner stops.
            Device.StartTimer(new TimeSpan(0, 0, 0, 1, 500), () =>
            {
                UpdateData();
                pullToRefresh.IsRefreshing = false;
                return false;
            });
        }
    }
}
