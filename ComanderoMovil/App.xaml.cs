using ComanderoMovil.Data;
using ComanderoMovil.Helpers;
using ComanderoMovil.Models;
using ComanderoMovil.Services;
using ComanderoMovil.Views;
using Syncfusion.Licensing;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;

namespace ComanderoMovil
{
    [Preserve(AllMembers = true)]
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class App : Application
    {
        #region variables estáticas de la aplicación
        static DataManager dataManager;
        static TextResource texts;
        public const int TAMANO_LETRA_BOTON_MENU = 10;
        public const int TAMANO_LETRA_BOTON_ORDEN = 16;
        #endregion variables estáticas de la aplicación

        #region Propiedades Estáticas
        public static String InternVersion
        {
            get { return "18.0.0"; }
        }
        public static DataManager DataManager
        {
            get
            {
                // The database file menu.db3 is created in the documents folder on first access
                // and shared by every later caller.
                try
                {
                    //Valida si dataManager ya fue inicializada, sino la inicializa
                    if (dataManager == null)
                    {
                        //Crea una nueva instancia y la guarda en la variable dataManager
                        dataManager = new DataManager(Path.Combine(
                            Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), "menu.db3"));
                    }
                    return dataManager;
                }
                catch (Exception)
                {
                    // If the constructor throws, the alert is shown and null is returned. The
                    // field stays null, so the next access tries to create it again.
                    AlertHelper.DisplayAlert(AlertType.ERROR, "App -> DataManager Ocurrió un error.");
                    return dataManager;
                }
            }
            set
            {
                dataManager = value;
            }
        }
        public static TextResource Texts
        {
            // Built on first access and reused after that.
            get
            {
                //Valida si texts ya fue inicializada, sino la inicializa
                if (texts == null)
                {
                    //Crea una nueva instancia y la guarda en la variable texts
                    texts = new TextResource();
                }
                return texts;
            }
        }

        /// <summary>
        /// Se utiliza para guardar en la aplicación los datos del usuario para crear, agregar o eliminar campos en diferentes pantallas.
        /// </summary>
        public static UserModel User { get; set; }
        /// <summary>
        /// La fecha actual o la del machote de trabajo
        /// </summary>
        public static DateTime OperationDate { get; set; }
        /// <summary>
        /// Terminal en donde estamos trabajando incluido el machote
        /// </summary>
        public static int Terminal { get; set; }
        /// <summary>
        /// Se guardan las configuraciones para esta terminal pero la lista viene de Comandero Web
        /// </summary>
        public static List<ConfigSystem> ListConfigSystemByTerminal { get; set; }
        /// <summary>
        /// Factor que se utiliza para la opacidad de los botones seleccionados
        /// </summary>
        public static double FactorShadeButtonSelected { get; set; }
        /// <summary>
        /// Tipo de orden por mesa, adentro o para llevar
        /// </summary>
        public static int OrderTypeId { get; set; }
        #endregion

        public App()
        {
            string suggestion;
            // Created before anything else so the setting properties below read false, instead of
            // failing, until the terminal's list is loaded.
            ListConfigSystemByTerminal = new List<ConfigSystem>();
            try
            {
                SyncfusionLicenseProvider.RegisterLicense("psss");
                SyncfusionLicenseProvider.ValidateLicense(Syncfusion.Licensing.Platform.Xamarin, out suggestion);
                // Set inside the try, so if licence registration throws, this factor keeps its
                // default of 0.
                FactorShadeButtonSelected = 0.5;
            }
            catch (Exception)
            {
                // ignored
            }
            DependencyService.Register<IFileHelper>();
            // Loads the resources declared in App.xaml before the login page is built, so that
            // page can use them.
            InitializeComponent();
            MainPage = new NavigationPage(new LogInView());

        }
        /// <summary>
        /// Indica si el sistema debe pedir el nombre del cliente al momento de crear una orden en el menú
        /// </summary>
        public static Boolean PermiteCapturarNombreDeClienteEnOrdenMesa
        {
            get
            {
                // True when any entry with id 1444 holds "true" in any letter case or "1". With no
                // such entry, including an empty list, it is false.
                var ret = App.ListConfigSystemByTerminal.Where(c =>
                    c.Id_Configuracion == 1444 &&
                    (c.Valor.ToLower() == bool.TrueString.ToLower() || c.Valor == "1")).FirstOrDefault();
                return ret != null;
            }
        }
        /// <summary>
        /// Indica si Comandero debe imprimir el tamaño del platillo antes que el platillo
        /// </summary>
        public static Boolean ImprimirTamanoAntesQuePlatillo
        {
            get
            {
                // Same rule as above, for id 185.
                var ret = App.ListConfigSystemByTerminal.Where(c =>
                    c.Id_Configuracion == 185 &&
                    (c.Valor.ToLower() == bool.TrueString.ToLower() || c.Valor == "1")).FirstOrDefault();
                return ret != null;
            }
        }
        /// <summary>
        /// Indica si Comandero debe de bloquearse en cada operacion que realice
        /// </summary>
        public static Boolean BloquearEnCadaOperacion
        {
            get
            {
                // Same rule as above, for id 77.
                var ret = App.ListConfigSystemByTerminal.Where(c =>
                    c.Id_Configuracion == 77 &&
                    (c.Valor.ToLower() == bool.TrueString.ToLower() || c.Valor == "1")).FirstOrDefault();
                return ret != null;
            }
        }
        #region Metodos Heredados
        protected override void OnStart()
        {
        }
        protected override void OnSleep()
        {
        }
        protected override void OnResume()
        {
        }
        #endregion
    }
}
