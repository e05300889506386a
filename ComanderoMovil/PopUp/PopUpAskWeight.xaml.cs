/*
 * Popup bound to a shared menu view model; closing it clears that model's active-popup flag and
 * then removes the page from the popup stack with animation.
 */
using System;
using ComanderoMovil.ViewModels;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ComanderoMovil.PopUp
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PopUpAskWeight : Rg.Plugins.Popup.Pages.PopupPage
    {
        private CmmMenuViewModel MenuViewModel;

        public PopUpAskWeight(CmmMenuViewModel menuViewModel)
        {
            MenuViewModel = menuViewModel;
            InitializeComponent();
            // Set after InitializeComponent, so the XAML bindings read from the shared view model.
            BindingContext = MenuViewModel;
        }
        /// <summary>
        /// async void, so callers cannot await the pop or catch its exceptions.
        /// </summary>
        public async void closePopUp()
        {
            this.MenuViewModel.PopUpActivoAskPrice = false;
            await PopupNavigation.Instance.PopAsync(true);
        }
    }
}
