/*
 * Collects comma-separated email addresses for sharing a ticket in a popup, and colors the editor
 * red while its text fails validation. The accept handler rejects empty input, then checks the
 * format with the same validator, and only then awaits the shared HomeViewModel's share call. On
 * success it clears the addresses and calls GetOrder; otherwise it shows the returned message or a
 * generic error.
 */
using ComanderoMovil.Helpers;
using ComanderoMovil.Models;
using ComanderoMovil.ViewModels;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using System;
using System.Linq;
using System.Text.RegularExpressions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ComanderoMovil.PopUp
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PopUpAskEmailsToShareTicket : PopupPage
    {
        /// <summary>
        /// Shared with the caller; its EmailsToShareTicket value is what the accept handler
        /// validates.
        /// </summary>
        private HomeViewModel _homeViewModel;


        public PopUpAskEmailsToShareTicket(HomeViewModel homeViewModel)
        {
            _homeViewModel = homeViewModel;
            InitializeComponent();
            // Set after InitializeComponent so the page's bindings resolve against this same view
            // model instance.
            BindingContext = _homeViewModel;


        }

        private async void btnCancelAskEmailsToShareTicket_Clicked(object sender, EventArgs e)
        {
            await PopupNavigation.Instance.PopAsync();
        }

        private async void btnAceptEmailsToShareTicket_Clicked(object sender, EventArgs e)
        {
            // This check is needed because isEmailsOk returns true for an empty string.
            if(string.IsNullOrEmpty(_homeViewModel.EmailsToShareTicket))
            {
                AlertHelper.DisplayAlert(ResultType.Information, "Favor de capturar al menos un correo válido");
                return;
            }

            if(!isEmailsOk(_homeViewModel.EmailsToShareTicket))
            {
                AlertHelper.DisplayAlert(ResultType.Information, "Favor de capturar correos válidos");
                return;
            }

            // A null response is treated as a failed request and gets the generic error below.
            Response response = await _homeViewModel.ValidateToShareTicketByEmails();
            if(response!=null)
            {
                if (response.IsSuccess)
                {
                    _homeViewModel.EmailsToShareTicket = string.Empty;
                    _homeViewModel.GetOrder();
                }
                else
                {
                    AlertHelper.DisplayAlert(ResultType.Information, response.Message);
                }
            }
            else
            {
                AlertHelper.DisplayAlert(ResultType.Information, "Ocurrió un error durante el cierre de la orden, favor de intentar nuevamente");
            }
        }

        private void EmailsToShareTicket_TextChanged(object sender, TextChangedEventArgs e)
        {
            var editor = sender as Editor;

            var newValue = e.NewTextValue.Trim();

            // Only recolors the editor; it never blocks input or changes the text.
            if (!isEmailsOk(newValue))
            {
                editor.TextColor = Color.Red;
            }
            else
            {
                editor.TextColor = Color.Default;
            }
            
        }

        private bool isEmailsOk(string value)
        {
            // Separar los correos
            var emails = value.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries)
                      .Select(email => email.Trim());

            // Expresión regular para validar correos
            var emailRegex = new Regex(@"^[^@\s]+@[^@\s]+\.[^@\s]+$");

            // Validar cada correo
            return emails.All(email => emailRegex.IsMatch(email));
        }
    }
}
