/*
 * Popup page that offers two actions on the current order, both handled through the shared
 * HomeViewModel that also serves as its binding context. Each handler first closes the popup and
 * then awaits a view-model call. A null response shows a generic error alert, a failure shows the
 * response message, and a success continues the flow. Paying launches the platform payment service
 * resolved through DependencyService, while closing either opens a ticket-sharing popup or reloads
 * the order.
 */
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using ComanderoMovil.Helpers;
using ComanderoMovil.ViewModels;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System.Linq;
using ComanderoMovil.Interface;

namespace ComanderoMovil.PopUp
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class PopUpSelectActionOrder : PopupPage
	{
		HomeViewModel _homeViewModel;
		public PopUpSelectActionOrder(HomeViewModel homeViewModel)
		{
			_homeViewModel = homeViewModel;
			InitializeComponent ();
			BindingContext = _homeViewModel;
		}

		async void btnPayOrder_Clicked(object sender, EventArgs e)
		{
			await PopupNavigation.Instance.PopAsync();

			var responseClip = await _homeViewModel.CreatePaymentIntentClipInBackground();

			if (responseClip != null)
			{
				if (responseClip.IsSuccess)
				{
					await DependencyService.Get<IPayment>().Launch();
				}
                else if (responseClip.Message.ToUpper().Contains("ALLOWEXTRACUSTOMTIP"))
                {
					// A failure whose message contains this marker, in any letter case, carries
					// the confirmation question after the first '|'.
					var secondMessage = responseClip.Message.Split('|')[1];

                    var resp = await Application.Current.MainPage.DisplayAlert("Confirmación", secondMessage, "sí", "no");

					if (resp)
					{
						await _homeViewModel.ShowPopUpAskCustomTip();
					}
					else
					{
						// Answering "no" ends the flow silently, with no further alert.
						return;
					}
                }
				else
				{
					AlertHelper.DisplayAlert((int)AlertHelper.AlertType.Mensaje, responseClip.Message);
				}
            } else
            {
				AlertHelper.DisplayAlert((int)AlertHelper.AlertType.Mensaje, "Ocurrió un error durante el envío del pago, favor de intentar nuevamente");
            }
		}

        async void btnCloseOrder_Clicked(object sender, EventArgs e)
        {
            await PopupNavigation.Instance.PopAsync();

            var responseSend = await _homeViewModel.ValidateToCloseOrder();

            if (responseSend != null)
            {
                if (responseSend.IsSuccess)
                {
					// Only this exact, case-sensitive message selects sharing; any other success
					// reloads the order, and that reload is not awaited.
					if (responseSend.Message == "SHARETICKET")
					{
						await _homeViewModel.ShowPopUpSelectionActionToShareTicket();
					} else
					{
						_homeViewModel.GetOrder();
					}
                }
                else
                {
                    AlertHelper.DisplayAlert((int)AlertHelper.AlertType.Mensaje, responseSend.Message);
                }
            } else
            {
				AlertHelper.DisplayAlert((int)AlertHelper.AlertType.Mensaje, "Ocurrió un error durante el cierre de la orden, favor de intentar nuevamente");
            }
        }
    }
}
