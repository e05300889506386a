/*
 * Shows modal alerts on the application's current main page, each with a single "OK" button. An
 * integer alert kind is turned into a Spanish title by the same switch in both titled methods. The
 * synchronous one starts the alert without waiting for it, and the async one returns the task so
 * callers can await the dismissal. Every method reads Application.Current.MainPage, so a main page
 * must already be set.
 */
using System.Threading.Tasks;
using Xamarin.Forms;

namespace ComanderoMovil.Helpers
{
    public static class AlertHelper
    {
        /// <summary>
        /// Values start at 1, so a type of 0 matches no case in the switches below.
        /// </summary>
        public enum AlertType
        {
            Aviso = 1, Alert = 2, Error = 3, Éxito = 4, Mensaje = 5
        }

        /// <summary>
        /// The returned task is dropped, so the caller carries on before the user taps OK.
        /// </summary>
        public static void DisplayAlert(int type, string message)
        {
            string title = "";
            // A type outside 1 to 5 matches no case and leaves the title empty, so the alert still
            // shows, only without a title.
            switch (type)
            {
                case (int)AlertType.Aviso:
                    title = "Aviso";
                    break;
                case (int)AlertType.Alert:
                    title = "Alerta";
                    break;
                case (int)AlertType.Error:
                    title = "Error";
                    break;
                case (int)AlertType.Éxito:
                    title = "Éxito";
                    break;
                case (int)AlertType.Mensaje:
                    title = "Mensaje";
                    break;
            }
            Application.Current.MainPage.DisplayAlert(title, message, "OK");
        }

        /// <summary>
        /// The returned task completes when the user dismisses the alert.
        /// </summary>
        public static Task DisplayAlertAsync(int type, string message)
        {
            string title = "";
            switch (type)
            {
                case (int)AlertType.Aviso:
                    title = "Aviso";
                    break;
                case (int)AlertType.Alert:
                    title = "Alerta";
                    break;
                case (int)AlertType.Error:
                    title = "Error";
                    break;
                case (int)AlertType.Éxito:
                    title = "Éxito";
                    break;
                case (int)AlertType.Mensaje:
                    title = "Mensaje";
                    break;
            }
            return Application.Current.MainPage.DisplayAlert(title, message, "OK");
        }

        public static void DisplayNetworkConnectionMessage()
        {
            Application.Current.MainPage.DisplayAlert("Sin internet", "Compruebe su conexión a internet e intente de nuevo.", "OK");
        }
    }
}
