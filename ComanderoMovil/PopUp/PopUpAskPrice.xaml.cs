/*
 * Binds a popup view to a shared menu view model; closing it clears that model's flag, then
 * removes the top popup from the popup stack.
 */
using System;
using ComanderoMovil.ViewModels;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms.Xaml;

namespace ComanderoMovil.PopUp
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class PopUpAskPrice
	{
		private CmmMenuViewModel MenuViewModel;
		public PopUpAskPrice(CmmMenuViewModel menuViewModel)
		{
			MenuViewModel = menuViewModel;
			InitializeComponent ();
			BindingContext = MenuViewModel;
		}

		public async void closePopUp()
		{
			// The flag is cleared before the awaited pop, so it already reads false while the
			// popup is still closing.
			this.MenuViewModel.PopUpActivoAskPrice = false;
			await PopupNavigation.Instance.PopAsync();
		}
	}
}
