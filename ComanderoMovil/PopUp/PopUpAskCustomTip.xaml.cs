/*
 * Shows a popup that collects a custom tip against the shared HomeViewModel. Typed text is kept to
 * a decimal with at most two fractional digits. Accept asks the view model to create a payment
 * intent and, on success, launches the platform payment service; cancel only closes the popup.
 */
using System;
using System.Text.RegularExpressions;
using ComanderoMovil.ViewModels;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ComanderoMovil.PopUp
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PopUpAskCustomTip
    {
        #region Fields
        private HomeViewModel _homeViewModel;
        #endregion Fields
        public PopUpAskCustomTip(HomeViewModel homeViewModel)
        {
            _homeViewModel = homeViewModel;
            InitializeComponent();
            // Set after InitializeComponent so the XAML bindings resolve against the same view
            // model instance the handlers use.
            BindingContext = _homeViewModel;

        }

        #region Events
        private async void btnCancelAskExtraCustomTip_Clicked(object sender, EventArgs e)
        {
            await PopupNavigation.Instance.PopAsync();
        }

        private async void btnAceptExtraCustomTip_Clicked(object sender, EventArgs e)
        {
            var response = await _homeViewModel.CreatePaymentIntentClipInBackground(true);
            if (response != null)
            {
                // A null response and a failed one both end in a warning; this handler does not
                // close the popup in either case.
                if (response.IsSuccess)
                {
                    await DependencyService.Get<Interface.IPayment>().Launch();
                }
                else
                    Helpers.AlertHelper.DisplayAlert(Helpers.TypeMessage.Warning, response.Message);
            }
            else
                Helpers.AlertHelper.DisplayAlert(Helpers.TypeMessage.Warning, "Ocurrió un error durante el envío del pago, favor de intentar nuevamente");

        }

        private void ExtraCustomTip_TextChanged(object sender, TextChangedEventArgs e)
        {
            var entry = sender as Entry;
            var val = e.NewTextValue;

            // Empty text passes; "12.5" and ".75" match, while "12.345" or "1a" fail and are
            // reverted.
            Regex r = new Regex("^\\d*\\.?\\d{0,2}$");
            if (String.IsNullOrEmpty(val) || r.IsMatch(val))
            {
                return;
            }

            // Rejects the keystroke by restoring the previous text instead of trimming the new
            // value.
            entry.Text = e.OldTextValue;
        }
        #endregion Events
    }
}
