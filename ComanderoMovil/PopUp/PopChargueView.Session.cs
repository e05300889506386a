/*
 * Popup page that, when constructed, loads its layout and copies the "comandaCabSistema" and
 * "userid" entries from the app's shared Properties store into fields.
 */
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ComanderoMovil.PopUp
{
    public partial class PopChargueView : Rg.Plugins.Popup.Pages.PopupPage
    {
        public PopChargueView()
        {
            InitializeComponent();

            // The key must exist with a non-null value, and an empty value leaves MesaId null.
            if (!string.IsNullOrEmpty(Application.Current.Properties["comandaCabSistema"].ToString()))
            {
                MesaId = Application.Current.Properties["comandaCabSistema"].ToString();
            }
        }

        string MesaId;

        /// <summary>
        /// Field initializers run before the constructor body, so "userid" must already be stored
        /// when the popup is created.
        /// </summary>
        string userid = Application.Current.Properties["userid"].ToString();

        protected override async void OnAppearing()
        {
        }

        string acunt = string.Empty;

        string cabsis = string.Empty;

        string corlcab = string.Empty;
    }
}
