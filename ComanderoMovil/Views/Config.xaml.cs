/*
 * Code-behind for a configuration page. It binds a ConfigViewModel, fills every label, placeholder
 * and the save button from App.Texts by entry name, styles a busy indicator, and builds a
 * step-progress view whose items come from SyncViewModel.SyncInfoCollection. Callers move the step
 * markers with NextCatalog and ResetCatalog, while Step_StatusChanged clears the first step once
 * the last step completes. The hardware back button is consumed and routed to the login flow
 * instead of popping the page.
 */
using System;
using Syncfusion.XForms.ProgressBar;
using ComanderoMovil.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;

namespace ComanderoMovil.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Config : ContentPage
    {
        ConfigViewModel ViewModel;
        public Grid GridException;
        SyncViewModel SyncViewModel = new SyncViewModel();
        public Config(bool mode)
        {
            InitializeComponent();
            // The view model receives this page instance and the mode flag passed to the
            // constructor, along with the page's Navigation.
            ViewModel = new ConfigViewModel(Navigation, this, mode);
            BindingContext = ViewModel;
            // Public alias of the XAML grid GridExcep, so code holding a Config instance can reach
            // it.
            GridException = GridExcep;
            NavigationPage.SetHasNavigationBar(this, false);
            Models.TextResource texts = App.Texts;
            // Find returns null when no entry has the given name, so reading .Text would throw;
            // every name used below must exist in App.Texts.
            LblTitConf.Text = texts.Texts.Find(x => x.Name == "LblTitConf").Text;
            LblTitUrl.Text = texts.Texts.Find(x => x.Name == "LblTitUrl").Text;
            LblURL.Text = texts.Texts.Find(x => x.Name == "LblURL").Text;
            LblService.Text = texts.Texts.Find(x => x.Name == "LblService").Text;
            LblSecOther.Text = texts.Texts.Find(x => x.Name == "LblSecOther").Text;
            LblLockComandero.Text = texts.Texts.Find(x => x.Name == "LblLockComandero").Text;
            LblTime.Text = texts.Texts.Find(x => x.Name == "LblTime").Text;
            LblAllowCustomerNameTableOrder.Text = texts.Texts.Find(x => x.Name == "LblAllowCustomerNameTableOrder").Text;
            LblPrintCommandWhenClosingOnOrdersToGo.Text = texts.Texts.Find(x => x.Name == "LblPrintCommandWhenClosingOnOrdersToGo").Text;
            LblPrinterForPaidReceipt.Text = texts.Texts.Find(x => x.Name == "LblPrinterForPaidReceipt").Text;
            LblSync.Text = texts.Texts.Find(x => x.Name == "LblSync").Text;
            LblTerminalClip.Text = texts.Texts.Find(x => x.Name == "LblTerminalClip").Text;
            LblSNBankTerminalClip.Text = texts.Texts.Find(x => x.Name == "LblSNBankTerminalClip").Text;
            LblIsTipEnabled.Text = texts.Texts.Find(x => x.Name == "LblIsTipEnabled").Text;
            LblIsDccEnabled.Text = texts.Texts.Find(x => x.Name == "LblIsDccEnabled").Text;
            LblIsAutoReturnEnabled.Text = texts.Texts.Find(x => x.Name == "LblIsAutoReturnEnabled").Text;
            LblIsShareEnabled.Text = texts.Texts.Find(x => x.Name == "LblIsShareEnabled").Text;
            LblIsAutoPrintReceiptEnabled.Text = texts.Texts.Find(x => x.Name == "LblIsAutoPrintReceiptEnabled").Text;
            LblIsSplitPaymentEnabled.Text = texts.Texts.Find(x => x.Name == "LblIsSplitPaymentEnabled").Text;
            TxtUrl.Placeholder = texts.Texts.Find(x => x.Name == "TxtUrl").Text;
            TxtService.Placeholder = texts.Texts.Find(x => x.Name == "TxtService").Text;
            // Botones
            BtnSave.Text = texts.Texts.Find(x => x.Name == "BtnSave").Text;
            sfbusyindicator.ViewBoxWidth = 150;
            sfbusyindicator.ViewBoxHeight = 150;
            sfbusyindicator.BackgroundColor = Color.White;
            sfbusyindicator.VerticalOptions = LayoutOptions.FillAndExpand;
            sfbusyindicator.Duration = 1.4f;
            sfbusyindicator.AnimationType = (Syncfusion.SfBusyIndicator.XForms.AnimationTypes)17;
            sfbusyindicator.TextColor = Color.FromHex("#958C7B");
            stepProgress.StatusChanged += Step_StatusChanged;
            // PopulateSyncDetails fills SyncInfoCollection, which the lines below bind as the step
            // items, each rendered with the template from CreateStepTemplate.
            SyncViewModel.PopulateSyncDetails();
            BindableLayout.SetItemTemplate(stepProgress, CreateStepTemplate());
            BindableLayout.SetItemsSource(stepProgress, SyncViewModel.SyncInfoCollection);
        }
        protected override bool OnBackButtonPressed()
        {
            // Returning true marks the back press as handled, so the page is not popped by the
            // platform; leaving goes only through ToLogin.
            ViewModel.ToLogin();
            return true;
        }
        private void Step_StatusChanged(object sender, StatusChangedEventArgs e)
        {
            // Reacts only when the step that changed is the last child and it reached Completed;
            // the first step is then set back to NotStarted with a duration of 1.
            if (e.Item == stepProgress.Children[stepProgress.Children.Count - 1] && e.Item.Status == StepStatus.Completed)
            {
                stepProgress.ProgressAnimationDuration = 1;
                (stepProgress.Children[0] as StepView).Status = StepStatus.NotStarted;
            }
        }
        /// <summary>
        /// catalog is a zero-based child index; NextCatalog(3) sets step 0 to NotStarted with
        /// duration 1, then switches the duration to 50 and marks child 3 Completed. An index
        /// outside the child count throws.
        /// </summary>
        public void NextCatalog(int catalog)
        {
            // A duration of 1 is used for resets here and in the methods around it, while 50 is
            // used when marking a step Completed.
            stepProgress.ProgressAnimationDuration = 1;
            (stepProgress.Children[0] as StepView).Status = StepStatus.NotStarted;
            stepProgress.ProgressAnimationDuration = 50;
            (stepProgress.Children[catalog] as StepView).Status = StepStatus.Completed;
        }

        /// <summary>
        /// Sets children 9 down to 0 to NotStarted with duration 1, so the step view must hold at
        /// least ten children or the indexing throws.
        /// </summary>
        public void ResetCatalog()
        {
            stepProgress.ProgressAnimationDuration = 1;
            (stepProgress.Children[9] as StepView).Status = StepStatus.NotStarted;
            (stepProgress.Children[8] as StepView).Status = StepStatus.NotStarted;
            (stepProgress.Children[7] as StepView).Status = StepStatus.NotStarted;
            (stepProgress.Children[6] as StepView).Status = StepStatus.NotStarted;
            (stepProgress.Children[5] as StepView).Status = StepStatus.NotStarted;
            (stepProgress.Children[4] as StepView).Status = StepStatus.NotStarted;
            (stepProgress.Children[3] as StepView).Status = StepStatus.NotStarted;
            (stepProgress.Children[2] as StepView).Status = StepStatus.NotStarted;
            (stepProgress.Children[1] as StepView).Status = StepStatus.NotStarted;
            (stepProgress.Children[0] as StepView).Status = StepStatus.NotStarted;
        }
    }
}
