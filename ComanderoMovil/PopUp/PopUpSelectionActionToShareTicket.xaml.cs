using System;
using ComanderoMovil.Helpers;
using ComanderoMovil.Models;
using ComanderoMovil.ViewModels;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ComanderoMovil.PopUp {
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PopUpSelectionActionToShareTicket {
        private HomeViewModel _homeViewModel;

        /// <summary>
        /// Popup offering print, email, skip or cancel for the closed order's ticket; it binds to
        /// the shared HomeViewModel so the results reach the order screen.
        /// </summary>
        public PopUpSelectionActionToShareTicket(HomeViewModel homeViewModel) {
            _homeViewModel = homeViewModel;
            
            InitializeComponent();
            BindingContext = _homeViewModel;
        }

        private async void btnShareTicketByEmail_Clicked(object sender, EventArgs e) {
            // This popup is closed first so the email-address popup does not open on top of it.
            await PopupNavigation.Instance.PopAsync();
            // Clearing the field first keeps addresses typed for an earlier ticket out of the new
            // prompt.
            _homeViewModel.EmailsToShareTicket = string.Empty; //---->Limpiamos campo correo
            await _homeViewModel.ShowPopUpAskEmailsToShareTicket();
        }

        private async void btnShareTicketByPrint_Clicked(object sender, EventArgs e) {
            // A null response and a failed response both show an alert, and the order is reloaded
            // only on success.
            Response response = await _homeViewModel.ValidateToShareTicketByPrint();
            if(response != null) {
                if(response.IsSuccess) {
                    // This popup is not closed here.
                    _homeViewModel.GetOrder();
                } else {
                    AlertHelper.DisplayAlert((int)AlertHelper.AlertType.Mensaje, response.Message);
                }
            } else {
                AlertHelper.DisplayAlert((int)AlertHelper.AlertType.Mensaje, "Ocurrió un error durante el cierre de la orden, favor de intentar nuevamente");
            }
        }

        private async void btnSkipTicket_Clicked(object sender, EventArgs e) {
            Response response = await _homeViewModel.SkipShareTicket();
            if(response != null) {
                if(response.IsSuccess) {
                    _homeViewModel.GetOrder();
                } else {
                    AlertHelper.DisplayAlert((int)AlertHelper.AlertType.Mensaje, response.Message);
                }
            } else {
                AlertHelper.DisplayAlert((int)AlertHelper.AlertType.Mensaje, "Ocurrió un error durante el cierre de la orden, favor de intentar nuevamente");
            }
        }

        /// <summary>
        /// Closes this popup only, leaving the order as it was.
        /// </summary>
        private async void btnCancel_Clicked(object sender, EventArgs e) {
            await PopupNavigation.Instance.PopAsync();
        }
    }
}
