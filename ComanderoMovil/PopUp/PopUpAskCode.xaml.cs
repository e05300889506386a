/*
 * Shows a popup whose XAML binds to the menu view model passed in; closing it clears that model's
 * PopUpActivoAsk flag, then pops the popup.
 */
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using ComanderoMovil.ViewModels;

namespace ComanderoMovil.PopUp
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class PopUpAskCode : PopupPage
    {
        CmmMenuViewModel MenuViewModel;
		public PopUpAskCode (CmmMenuViewModel menuViewModel)
		{
            MenuViewModel = menuViewModel;
			InitializeComponent ();
            this.BindingContext = MenuViewModel;
		}

        public async void closePopUp()
        {
            MenuViewModel.PopUpActivoAsk = false;
            // PopAsync removes whichever popup is topmost on the popup stack.
            await PopupNavigation.Instance.PopAsync();
        }
    }
}
