/*
 * Prepares the login page: binds a login view model given this page's Navigation, hides the
 * navigation bar, fills the password placeholder and access button from the app's text resources,
 * styles the busy indicator and blocks the back button.
 */
using ComanderoMovil.ViewModels;
using Syncfusion.XForms.Buttons;
using Syncfusion.XForms.Core;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;

namespace ComanderoMovil.Views
{
    [Preserve(AllMembers = true)]
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LogInView : ContentPage
    {
        public LogInView()
        {
            InitializeComponent();

            BindingContext = new LoginViewModel(Navigation);

            NavigationPage.SetHasNavigationBar(this, false);

            Models.TextResource texts = App.Texts;

            // Find returns null when no entry has that name, so a missing "EntPass" or "BtnAccess"
            // entry throws a NullReferenceException here.
            EntPass.Placeholder = texts.Texts.Find(x => x.Name == "EntPass").Text;
            BtnAccess.Text = texts.Texts.Find(x => x.Name == "BtnAccess").Text;

            sfbusyindicator.ViewBoxWidth = 150;
            sfbusyindicator.ViewBoxHeight = 150;
            sfbusyindicator.BackgroundColor = Color.White;
            sfbusyindicator.VerticalOptions = LayoutOptions.FillAndExpand;
            sfbusyindicator.Duration = 1.4F;
            sfbusyindicator.AnimationType = Syncfusion.SfBusyIndicator.XForms.AnimationTypes.DoubleCircle;
            sfbusyindicator.TextColor = Color.FromHex("#958C7B");
        }

        protected override bool OnBackButtonPressed()
        {
            // Returning true marks the back press as handled, so the page stays open.
            return true;
        }
    }
}
