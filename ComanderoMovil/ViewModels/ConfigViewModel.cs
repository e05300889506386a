/*
 * Backs the terminal settings screen in Xamarin.Forms. readConfig loads each stored key/value
 * setting through App.DataManager into bindable properties, falling back to defaults when a key is
 * missing. BtnSave checks the button sizes, writes every setting back under the same keys, posts
 * part of them to the server, and then opens the login view. The same view model runs the catalog
 * sync through MenuRepository, fills the paid-receipt printer list, and lists the stored exception
 * log in Conf.GridException, where a tapped row can be shown or deleted. ConfigMode, Sync and
 * ExceptionMode choose which part is shown, and the constructor starts loading without awaiting
 * it.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Net.Http;
using System.Text;
using System.Windows.Input;
using ComanderoMovil.Controls;
using ComanderoMovil.Helpers;
using ComanderoMovil.Models;
using ComanderoMovil.Repositorys;
using ComanderoMovil.Views;
using Newtonsoft.Json;
using Plugin.Connectivity;
using Xamarin.Forms;

namespace ComanderoMovil.ViewModels
{
    /// <summary>
    /// Each property setter raises a change notification under its own name, so bound controls
    /// follow changes made both by the loading code and by the toggle commands.
    /// </summary>
    public class ConfigViewModel : BaseViewModel
    {
        /// <summary>
        /// Used only by ToLogin, which pushes the login view onto this stack.
        /// </summary>
        INavigation Navigation;
        /// <summary>
        /// Public, and supplies GridException, the grid that GetExceptions clears and rebuilds.
        /// </summary>
        public Config Conf;
        /// <summary>
        /// Null until GetExceptions first runs. SetExcepComand removes entries from this same list
        /// before writing it back to storage.
        /// </summary>
        List<ExceptionModel> Exceptions;

        /// <summary>
        /// The backing fields start at their type defaults (null, 0, false) and keep those until
        /// readConfig assigns them.
        /// </summary>
        private string url;
        private string servicio;
        private int btnAlto;
        private int btnAncho;
        private int btnTamanoFuente;
        private int btnAnchoOrden;
        private int btnAltoOrden;
        private int btnTamanoFuenteOrden;
        private bool lockComandero;
        private bool time;
        private bool allowCustomerNameTableOrder;
        private bool printCommandWhenClosingOnOrdersToGo;
        private string printerForPaidReceipt;
        private ObservableCollection<string> listPrintersForPaidReceipt;
        private bool configMode;
        bool sync;
        /// <summary>
        /// Kept as free text. readConfig sets it to an empty string when the key is absent, and
        /// BtnSave sends it to the server unchanged.
        /// </summary>
        private string snBankTerminal;
        private bool isTipEnabled;
        private bool isAutoReturnEnabled;
        private bool isDccEnabled;
        /// <summary>
        /// Derived rather than stored: it is false while auto return is on and true otherwise, and
        /// BtnSave never writes it.
        /// </summary>
        private bool isEnableShareEnabled;
        private bool isShareEnabled;
        private bool isAutoPrintReceiptEnabled;
        private bool isSplitPaymentEnabled;
        private bool exceptionMode;
        private string deviceName;

        /// <summary>
        /// Stored under the key "URL". The key must exist in storage before SyncCatal will run a
        /// sync.
        /// </summary>
        public string Url
        {
            get { return url; }
            set
            {
                url = value;
                OnPropertyChanged("Url");
            }
        }

        /// <summary>
        /// Stored under the key "Server". When that key is missing, readConfig fills in
        /// "/WebApi/api/".
        /// </summary>
        public string Servicio
        {
            get { return servicio; }
            set
            {
                servicio = value;
                OnPropertyChanged("Servicio");
            }
        }

        public bool LockComandero
        {
            get { return lockComandero; }
            set
            {
                lockComandero = value;
                OnPropertyChanged("LockComandero");
            }
        }


        public bool Time
        {
            get { return time; }
            set
            {
                time = value;
                OnPropertyChanged("Time");
            }
        }

        public bool AllowCustomerNameTableOrder
        {
            get { return allowCustomerNameTableOrder; }
            set
            {
                allowCustomerNameTableOrder = value;
                OnPropertyChanged("AllowCustomerNameTableOrder");
            }
        }

        public bool PrintCommandWhenClosingOnOrdersToGo
        {
            get { return printCommandWhenClosingOnOrdersToGo; }
            set
            {
                printCommandWhenClosingOnOrdersToGo = value;
                OnPropertyChanged("PrintCommandWhenClosingOnOrdersToGo");
            }
        }

        public string PrinterForPaidReceipt
        {
            get { return printerForPaidReceipt; }
            set
            {
                printerForPaidReceipt = value;
                OnPropertyChanged("PrinterForPaidReceipt");
            }
        }

        /// <summary>
        /// SetPrintersToPaidTicket replaces this whole collection on each call rather than clearing
        /// it, so the setter's notification tells bindings about the new list.
        /// </summary>
        public ObservableCollection<string> ListPrintersForPaidReceipt
        {
            get { return listPrintersForPaidReceipt; }
            set
            {
                listPrintersForPaidReceipt = value;
                OnPropertyChanged("ListPrintersForPaidReceipt");
            }
        }

        /// <summary>
        /// True shows the configuration part. ToConfigMode and ToException set it to the opposite
        /// of ExceptionMode.
        /// </summary>
        public bool ConfigMode
        {
            get { return configMode; }
            set
            {
                configMode = value;
                OnPropertyChanged("ConfigMode");
            }
        }

        /// <summary>
        /// Stays the inverse of ConfigMode everywhere except the exception-log toggles, which leave
        /// it unchanged.
        /// </summary>
        public bool Sync
        {
            get { return sync; }
            set
            {
                sync = value;
                OnPropertyChanged("Sync");
            }
        }

        public string SNBankTerminal
        {
            get { return snBankTerminal; }
            set
            {
                snBankTerminal = value;
                OnPropertyChanged("SNBankTerminal");
            }
        }

        public bool IsTipEnabled
        {
            get { return isTipEnabled; }
            set
            {
                isTipEnabled = value;
                OnPropertyChanged("IsTipEnabled");
            }
        }

        /// <summary>
        /// The setter runs ToggleIsAutoReturnEnabledCommand on every assignment, including the one
        /// readConfig makes while loading, so the share flags are updated each time this value is
        /// set.
        /// </summary>
        public bool IsAutoReturnEnabled
        {
            get { return isAutoReturnEnabled; }
            set
            {
                isAutoReturnEnabled = value;
                OnPropertyChanged("IsAutoReturnEnabled");
                // This passes the new value, so setAvailabilityPreferenceShare sees the state that
                // was just stored.
                ToggleIsAutoReturnEnabledCommand.Execute(isAutoReturnEnabled);
            }
        }

        /// <summary>
        /// Get-only and assigned in the constructor. It must exist before anything sets
        /// IsAutoReturnEnabled, because that setter calls Execute on it.
        /// </summary>
        public ICommand ToggleIsAutoReturnEnabledCommand { get; }

        public bool IsDccEnabled
        {
            get { return isDccEnabled; }
            set
            {
                isDccEnabled = value;
                OnPropertyChanged("IsDccEnabled");
            }
        }

        /// <summary>
        /// Set false alongside IsShareEnabled when auto return turns on, and true again when auto
        /// return turns off.
        /// </summary>
        public bool IsEnableShareEnabled
        {
            get { return isEnableShareEnabled; }
            set
            {
                isEnableShareEnabled = value;
                OnPropertyChanged("IsEnableShareEnabled");
            }
        }

        /// <summary>
        /// Stored under "IsShareEnabled" and sent to the server. setAvailabilityPreferenceShare
        /// forces it to false whenever auto return turns on.
        /// </summary>
        public bool IsShareEnabled
        {
            get { return isShareEnabled; }
            set
            {
                isShareEnabled = value;
                OnPropertyChanged("IsShareEnabled");
            }
        }

        public bool IsAutoPrintReceiptEnabled
        {
            get { return isAutoPrintReceiptEnabled; }
            set
            {
                isAutoPrintReceiptEnabled = value;
                OnPropertyChanged("IsAutoPrintReceiptEnabled");
            }
        }

        public bool IsSplitPaymentEnabled
        {
            get { return isSplitPaymentEnabled; }
            set
            {
                isSplitPaymentEnabled = value;
                OnPropertyChanged("IsSplitPaymentEnabled");
            }
        }

        /// <summary>
        /// True while the exception-log list is shown. The constructor and ToConfigMode reset it to
        /// false.
        /// </summary>
        public bool ExceptionMode
        {
            get { return exceptionMode; }
            set
            {
                exceptionMode = value;
                OnPropertyChanged("ExceptionMode");
            }
        }

        /// <summary>
        /// BtnSave accepts 20 to 160. readConfig uses the stored value when it is above 0, and 80
        /// otherwise.
        /// </summary>
        public int BtnAlto
        {
            get { return btnAlto; }
            set
            {
                btnAlto = value;
                OnPropertyChanged("BtnAlto");
            }
        }
        /// <summary>
        /// BtnSave accepts 1 to 9. When the stored value is missing or not positive, readConfig
        /// uses 3.
        /// </summary>
        public int BtnAncho
        {
            get { return btnAncho; }
            set
            {
                btnAncho = value;
                OnPropertyChanged("BtnAncho");
            }
        }

        /// <summary>
        /// BtnSave rejects values below App.TAMANO_LETRA_BOTON_MENU. readConfig keeps a stored
        /// value only when it is strictly greater than that minimum.
        /// </summary>
        public int BtnTamanoFuente
        {
            get { return btnTamanoFuente; }
            set
            {
                btnTamanoFuente = value;
                OnPropertyChanged("BtnTamanoFuente");
            }
        }

        /// <summary>
        /// BtnSave accepts 50 to 240. When the stored value is missing or not positive, readConfig
        /// uses 120.
        /// </summary>
        public int BtnAltoOrden
        {
            get { return btnAltoOrden; }
            set
            {
                btnAltoOrden = value;
                OnPropertyChanged("BtnAltoOrden");
            }
        }

        /// <summary>
        /// BtnSave accepts 1 to 7. When the stored value is missing or not positive, readConfig
        /// uses 2.
        /// </summary>
        public int BtnAnchoOrden
        {
            get { return btnAnchoOrden; }
            set
            {
                btnAnchoOrden = value;
                OnPropertyChanged("BtnAnchoOrden");
            }
        }

        /// <summary>
        /// The lower bound is App.TAMANO_LETRA_BOTON_ORDEN, both in BtnSave's check and in
        /// readConfig's fallback.
        /// </summary>
        public int BtnTamanoFuenteOrden
        {
            get { return btnTamanoFuenteOrden; }
            set
            {
                btnTamanoFuenteOrden = value;
                OnPropertyChanged("BtnTamanoFuenteOrden");
            }
        }

        /// <summary>
        /// Stored under the key "Name". When that key is missing, readConfig shows "PDV". It is
        /// saved locally only and never posted to the server.
        /// </summary>
        public string DeviceName
        {
            get { return deviceName; }
            set
            {
                deviceName = value;
                OnPropertyChanged("DeviceName");
            }
        }

        /// <summary>
        /// Each command wraps one private handler assigned in the constructor. The handlers ignore
        /// the command parameter.
        /// </summary>
        public Command ToLogInViewCommand { set; get; }
        public Command SaveCommand { set; get; }
        public Command EditLockComanderoCommand { set; get; }
        public Command EditTimeCommand { set; get; }
        public Command EditAllowCustomerNameTableOrderCommand { set; get; }
        public Command EditPrintCommandWhenClosingOnOrdersToGoCommand { set; get; }
        public Command SyncCommand { set; get; }
        public Command EditIsTipEnabledCommand { set; get; }
        public Command EditIsAutoReturnEnabledCommand { set; get; }
        public Command EditIsDccEnabledCommand { set; get; }
        public Command EditIsShareEnabledCommand { set; get; }
        public Command EditIsAutoPrintReceiptEnabledCommand { set; get; }
        public Command EditIsSplitPaymentEnabledCommand { set; get; }
        public Command ToConfigModeCommand { set; get; }
        public Command ToExceptionCommand { set; get; }

        /// <summary>
        /// One object is reused for every key written by BtnSave and Save. key and Value are set as
        /// a pair right before each awaited SaveConfigAsync call, and then overwritten for the next
        /// key.
        /// </summary>
        ConfigModel config = new ConfigModel();

        /// <summary>
        /// The mode flag selects the starting state. When it is false, the screen shows sync and
        /// starts a catalog sync straight away. When it is true, it shows configuration. Either
        /// way the printer list is loaded. readConfig is async void and not awaited, so these
        /// start while the settings are still loading.
        /// </summary>
        public ConfigViewModel(INavigation navigation, Config conf, bool mode)
        {
            this.Navigation = navigation;

            ToLogInViewCommand = new Command(ToLogInView);
            SaveCommand = new Command(BtnSave);
            EditLockComanderoCommand = new Command(EditLockComandero);
            EditTimeCommand = new Command(EditTime);
            EditAllowCustomerNameTableOrderCommand = new Command(EditAllowCustomerNameTableOrder);
            EditPrintCommandWhenClosingOnOrdersToGoCommand = new Command(EditPrintCommandWhenClosingOnOrdersToGo);
            SyncCommand = new Command(BtnSincronizar);
            EditIsTipEnabledCommand = new Command(EditIsTipEnabled);
            EditIsAutoReturnEnabledCommand = new Command(EditIsAutoReturnEnabled);
            // Built before readConfig starts, because readConfig assigns IsAutoReturnEnabled and
            // that setter executes this command.
            ToggleIsAutoReturnEnabledCommand = new Command<bool>(
                (bool _isAutoReturnEnabled) =>
                {
                    this.setAvailabilityPreferenceShare(_isAutoReturnEnabled);
                });
            EditIsDccEnabledCommand = new Command(EditIsDccEnabled);
            EditIsShareEnabledCommand = new Command(EditIsShareEnabled);
            EditIsAutoPrintReceiptEnabledCommand = new Command(EditIsAutoPrintReceiptEnabled);
            EditIsSplitPaymentEnabledCommand = new Command(EditIsSplitPaymentEnabled);
            ToConfigModeCommand = new Command(ToConfigMode);
            ToExceptionCommand = new Command(ToException);
            // Sync is kept as the inverse of ConfigMode here and in every place that changes
            // ConfigMode, apart from the exception-log toggles.
            ConfigMode = mode;
            Sync = !ConfigMode;
            // The screen always opens outside the exception log, whatever the mode flag says.
            ExceptionMode = false;
            // Stored before readConfig runs, so GetExceptions can later reach Conf.GridException.
            Conf = conf;
            readConfig();
            if (!mode)
            {
                // Loaded now too, so a save before the sync ends keeps the stored printer.
                this.SetPrintersToPaidTicket();
                SyncCatal();
            }
            else
            {
                // In configuration mode only the printer list is loaded, and no sync starts.
                this.SetPrintersToPaidTicket();
            }
        }

        /// <summary>
        /// Builds a new Command on every get. GetExceptions reads it once per row, and each row's
        /// CommandParameter supplies the ExceptionModel passed on to SetExcepComand.
        /// </summary>
        public ICommand TabCommand => new Command<ExceptionModel>((ex) => { SetExcepComand(ex); return; });

        /// <summary>
        /// The returned action is compared with the exact button texts. Cancel, or dismissing the
        /// sheet, matches neither branch, so nothing happens.
        /// </summary>
        async void SetExcepComand(ExceptionModel ex)
        {
            try
            {
                string action = await Application.Current.MainPage.DisplayActionSheet("Que desea Hacer", "Cancel", null, new[] { "Ver Mensaje", "Eliminar" });
                if (action == "Eliminar")
                {
                    // The entry is removed from the list that GetExceptions loaded. The whole log
                    // is deleted and then rewritten without the chosen entry. If saving fails
                    // after the delete, the catch logs the new error, but the earlier entries are
                    // already gone.
                    Exceptions.Remove(ex);
                    App.DataManager.DeleteExceptions();
                    await App.DataManager.SaveExceptionListAsync(Exceptions);
                    // Reloads from storage and rebuilds the grid, so the list on screen shows what
                    // was actually saved.
                    GetExceptions();
                }
                if (action == "Ver Mensaje")
                {
                    // Shows the stored message text of the tapped entry in a message alert.
                    AlertHelper.DisplayAlert((int)AlertHelper.AlertType.Mensaje, ex.Mensaje);
                }
            }
            catch (Exception ez)
            {
                AlertHelper.DisplayAlert((int)AlertHelper.AlertType.Error, "ConfigViewModel -> SetExcepComand Ocurrió un error.");
                // Every catch in this class logs with View 3, which GetExceptions displays as
                // "Config". The message combines the method name with the exception text.
                ExceptionModel exceptionModel = new ExceptionModel
                {
                    Fecha = DateTime.Now.ToString(),
                    View = 3,
                    Mensaje = "ConfigViewModel -> SetExcepComand " + ez.Message
                };
                await App.DataManager.SaveExceptionAsync(exceptionModel);
            }
        }

        /// <summary>
        /// A command wrapper that drops the sender and opens the login view.
        /// </summary>
        void ToLogInView(object sender)
        {
            ToLogin();
        }
        /// <summary>
        /// ConfigMode is derived from ExceptionMode so that configuration and exception-log mode
        /// are never both shown.
        /// </summary>
        void ToConfigMode(object sender)
        {
            ExceptionMode = false;
            ConfigMode = !ExceptionMode;
        }
        /// <summary>
        /// Sets the flags before loading, so the log part is shown while the rows are still being
        /// fetched.
        /// </summary>
        void ToException(object sender)
        {
            ExceptionMode = true;
            ConfigMode = !ExceptionMode;
            GetExceptions();
        }

        /// <summary>
        /// Storage is read before the grid is touched. The try then rebuilds the grid from scratch
        /// on each call.
        /// </summary>
        async void GetExceptions()
        {
            Exceptions = await App.DataManager.GetAllExceptionAsync();
            try
            {
                // Children and row definitions are both cleared first, so calling this again after
                // a delete does not stack the old rows under the new ones.
                this.Conf.GridException.Children.Clear();
                this.Conf.GridException.RowDefinitions.Clear();

                // One row is added per exception. The count is doubled only to step by 2, so n
                // exceptions give n rows, numbered 0 to n-1 by row below. With 3 entries, t is 6 and
                // the loop adds rows at i = 0, 2 and 4.
                var t = Exceptions.Count;
                t = t * 2;

                for (int i = 0; i < t; i += 2)
                {
                    this.Conf.GridException.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
                }

                // Matches the row definitions added above, so the first exception goes in row 0
                // and the last in row n-1.
                var row = 0;
                foreach (ExceptionModel ex in Exceptions)
                {
                    // Each entry gets its own tappable grid. Tapping it passes that entry to
                    // TabCommand.
                    TapAnimationGrid child = new TapAnimationGrid
                    {
                        ColumnSpacing = 0,
                        RowSpacing = 0,
                        Tapped = false,
                        CommandParameter = ex,
                        BackgroundColor = Color.FromHex("f6f7f8")
                    };
                    child.Command = this.TabCommand;
                    // The date takes a fixed 200-unit column, and the view name fills the rest of
                    // the width.
                    child.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(200) });
                    child.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
                    child.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });

                    // A null Fecha is shown as an empty label rather than failing.
                    Label labelDate = new Label { Text = ex.Fecha ?? "", FontSize = 16, FontFamily = "{StaticResource Graphik-SemiBold}", HorizontalTextAlignment = TextAlignment.Start };
                    child.Children.Add(labelDate, 0, 0);

                    Label labelView = new Label { FontSize = 16, FontFamily = "{StaticResource Graphik-SemiBold}", HorizontalTextAlignment = TextAlignment.Center };

                    // Turns the stored view code into a screen name. For example, entries this
                    // class logs with View 3 read "Config". An unlisted code leaves the label
                    // empty.
                    switch (ex.View)
                    {
                        case 6:
                            {
                                labelView.Text = "App";
                                break;
                            }
                        case 4:
                            {
                                labelView.Text = "CMMMenu";
                                break;
                            }
                        case 3:
                            {
                                labelView.Text = "Config";
                                break;
                            }
                        case 2:
                            {
                                labelView.Text = "Home";
                                break;
                            }
                        case 1:
                            {
                                labelView.Text = "LogIn";
                                break;
                            }
                        case 5:
                            {
                                labelView.Text = "PopUp";
                                break;
                            }
                        default:
                            break;
                    }

                    child.Children.Add(labelView, 1, 0);

                    // Placed in column 0 of the row that matches its position in Exceptions.
                    Conf.GridException.Children.Add(child, 0, row);
                    row++;
                }
            }
            catch (Exception ez)
            {
                AlertHelper.DisplayAlert((int)AlertHelper.AlertType.Error, "ConfigViewModel -> GetExceptions Ocurrió un error.");
                ExceptionModel exceptionModel = new ExceptionModel
                {
                    Fecha = DateTime.Now.ToString(),
                    View = 3,
                    Mensaje = "ConfigViewModel -> GetExceptions " + ez.Message
                };
                await App.DataManager.SaveExceptionAsync(exceptionModel);
            }

        }

        /// <summary>
        /// Public, and called both by ToLogInViewCommand and at the end of a successful BtnSave. A
        /// push failure is alerted and logged instead of being thrown.
        /// </summary>
        public async void ToLogin()
        {
            try
            {
                await Navigation.PushAsync(new LogInView());
            }
            catch (Exception ez)
            {
                AlertHelper.DisplayAlert((int)AlertHelper.AlertType.Error, "ConfigViewModel -> ToLogin Ocurrió un error.");
                ExceptionModel ex = new ExceptionModel
                {
                    Fecha = DateTime.Now.ToString(),
                    View = 3,
                    Mensaje = "ConfigViewModel -> ToLogin " + ez.Message
                };
                await App.DataManager.SaveExceptionAsync(ex);
            }
        }

        /// <summary>
        /// Each Edit handler flips its flag through the property setter, so the change notification
        /// fires. The new value is only stored when BtnSave runs.
        /// </summary>
        void EditLockComandero(object sender)
        {
            LockComandero = !LockComandero;
        }

        void EditTime(object sender)
        {
            Time = !Time;
        }

        void EditAllowCustomerNameTableOrder(object sender)
        {
            AllowCustomerNameTableOrder = !AllowCustomerNameTableOrder;
        }

        void EditPrintCommandWhenClosingOnOrdersToGo(object sender)
        {
            PrintCommandWhenClosingOnOrdersToGo = !PrintCommandWhenClosingOnOrdersToGo;
        }

        private void EditIsTipEnabled(object obj)
        {
            IsTipEnabled = !IsTipEnabled;
        }

        /// <summary>
        /// Goes through the setter, which also updates the share flags through
        /// setAvailabilityPreferenceShare.
        /// </summary>
        private void EditIsAutoReturnEnabled(object obj)
        {
            IsAutoReturnEnabled = !IsAutoReturnEnabled;
        }

        /// <summary>
        /// With auto return on, sharing is switched off and locked. With it off, sharing is
        /// unlocked but its current value is kept. Example: auto return true gives IsShareEnabled
        /// false and IsEnableShareEnabled false. Switching auto return back to false sets only
        /// IsEnableShareEnabled to true, so IsShareEnabled stays false until toggled.
        /// </summary>
        private void setAvailabilityPreferenceShare(bool isAutoReturnEnabled)
        {
            if (isAutoReturnEnabled)
            {
                IsShareEnabled = false;
                IsEnableShareEnabled = false;
            }
            else
            {
                IsEnableShareEnabled = true;
            }
        }

        private void EditIsDccEnabled(object obj)
        {
            IsDccEnabled = !IsDccEnabled;
        }

        private void EditIsShareEnabled(object obj)
        {
            IsShareEnabled = !IsShareEnabled;
        }

        private void EditIsAutoPrintReceiptEnabled(object obj)
        {
            IsAutoPrintReceiptEnabled = !IsAutoPrintReceiptEnabled;
        }

        private void EditIsSplitPaymentEnabled(object obj)
        {
            IsSplitPaymentEnabled = !IsSplitPaymentEnabled;
        }

        /// <summary>
        /// Every key is fetched in sequence before any property is assigned. If a fetch fails, the
        /// catch runs and all properties keep their earlier values. IsBusy covers the whole load
        /// and is cleared on both paths.
        /// </summary>
        private async void readConfig()
        {
            IsBusy = true;
            try
            {
                var confUrl = await App.DataManager.GetAllKeyConfigbyKeyAsync("URL");
                var confServer = await App.DataManager.GetAllKeyConfigbyKeyAsync("Server");
                var confLockComandero = await App.DataManager.GetAllKeyConfigbyKeyAsync("LockComandero");
                var confTime = await App.DataManager.GetAllKeyConfigbyKeyAsync("Time");
                var confAllowCustomerNameTableOrder = await App.DataManager.GetAllKeyConfigbyKeyAsync("AllowCustomerNameTableOrder");
                var confPrintCommandWhenClosingOnOrdersToGo = await App.DataManager.GetAllKeyConfigbyKeyAsync("PrintCommandWhenClosingOnOrdersToGo");
                var confSNBankTerminal = await App.DataManager.GetAllKeyConfigbyKeyAsync("SNBankTerminal");
                var confIsTipEnabled = await App.DataManager.GetAllKeyConfigbyKeyAsync("IsTipEnabled");
                var confIsAutoReturnEnabled = await App.DataManager.GetAllKeyConfigbyKeyAsync("IsAutoReturnEnabled");
                var confIsDccEnabled = await App.DataManager.GetAllKeyConfigbyKeyAsync("IsDccEnabled");
                var confIsShareEnabled = await App.DataManager.GetAllKeyConfigbyKeyAsync("IsShareEnabled");
                var confIsAutoPrintReceiptEnabled = await App.DataManager.GetAllKeyConfigbyKeyAsync("IsAutoPrintReceiptEnabled");
                var confIsSplitPaymentEnabled = await App.DataManager.GetAllKeyConfigbyKeyAsync("IsSplitPaymentEnabled");
                var confBtnAlto = await App.DataManager.GetAllKeyConfigbyKeyAsync("BtnAlto");
                var confBtnAncho = await App.DataManager.GetAllKeyConfigbyKeyAsync("BtnAncho");
                var confBtnTamanoFuente = await App.DataManager.GetAllKeyConfigbyKeyAsync("BtnTamanoFuente");
                var confBtnAltoOrden = await App.DataManager.GetAllKeyConfigbyKeyAsync("BtnAltoOrden");
                var confBtnAnchoOrden = await App.DataManager.GetAllKeyConfigbyKeyAsync("BtnAnchoOrden");
                var confBtnTamanoFuenteOrden = await App.DataManager.GetAllKeyConfigbyKeyAsync("BtnTamanoFuenteOrden");


                // Missing keys come back null. Each block below then falls back to a fixed
                // default.
                var confName = await App.DataManager.GetAllKeyConfigbyKeyAsync("Name");

                if (confName != null)
                {
                    DeviceName = confName.Value;
                }
                else
                {
                    DeviceName = "PDV";
                }

                // When no URL is stored, the field is prefilled with "192.168.". SyncCatal still
                // refuses to sync until the "URL" key exists in storage.
                if (confUrl != null)
                {
                    Url = confUrl.Value;
                }
                else
                {
                    Url = "192.168.";
                }

                if (confServer != null)
                {
                    Servicio = confServer.Value;
                }
                else
                {
                    Servicio = "/WebApi/api/";
                }

                // A flag is true only when the stored text is exactly "True", the form
                // bool.ToString() produces in BtnSave. Any other text, such as "true", reads as
                // false.
                if (confLockComandero != null)
                {
                    if (confLockComandero.Value == "True")
                    {
                        LockComandero = true;
                    }
                    else
                    {
                        LockComandero = false;
                    }
                }
                else
                {
                    LockComandero = false;
                }

                if (confTime != null)
                {
                    if (confTime.Value == "True")
                    {
                        Time = true;
                    }
                    else
                    {
                        Time = false;
                    }
                }
                else
                {
                    Time = false;
                }

                if (confAllowCustomerNameTableOrder != null)
                {
                    if (confAllowCustomerNameTableOrder.Value == "True")
                    {
                        AllowCustomerNameTableOrder = true;
                    }
                    else
                    {
                        AllowCustomerNameTableOrder = false;
                    }
                }
                else
                {
                    AllowCustomerNameTableOrder = false;
                }

                if (confPrintCommandWhenClosingOnOrdersToGo != null)
                {
                    if (confPrintCommandWhenClosingOnOrdersToGo.Value == "True")
                    {
                        PrintCommandWhenClosingOnOrdersToGo = true;
                    }
                    else
                    {
                        PrintCommandWhenClosingOnOrdersToGo = false;
                    }
                }
                else
                {
                    PrintCommandWhenClosingOnOrdersToGo = false;
                }

                if (confSNBankTerminal != null)
                {
                    SNBankTerminal = confSNBankTerminal.Value;
                }
                else
                {
                    SNBankTerminal = string.Empty;
                }

                if (confIsTipEnabled != null)
                {
                    if (confIsTipEnabled.Value == "True")
                    {
                        IsTipEnabled = true;
                    }
                    else
                    {
                        IsTipEnabled = false;
                    }
                }
                else
                {
                    IsTipEnabled = false;
                }

                // Assigning this fires the setter's command, which may switch IsShareEnabled off.
                // The stored share value is applied further down, so that value is the one that
                // remains.
                if (confIsAutoReturnEnabled != null)
                {
                    if (confIsAutoReturnEnabled.Value == "True")
                    {
                        IsAutoReturnEnabled = true;
                    }
                    else
                    {
                        IsAutoReturnEnabled = false;
                    }
                }
                else
                {
                    IsAutoReturnEnabled = false;
                }

                if (confIsDccEnabled != null)
                {
                    if (confIsDccEnabled.Value == "True")
                    {
                        IsDccEnabled = true;
                    }
                    else
                    {
                        IsDccEnabled = false;
                    }
                }
                else
                {
                    IsDccEnabled = false;
                }

                // Sets the lock from the auto-return value just loaded. This is the same result
                // the setter's command gives.
                this.IsEnableShareEnabled = !IsAutoReturnEnabled;
                if (confIsShareEnabled != null)
                {
                    if (confIsShareEnabled.Value == "True")
                    {
                        IsShareEnabled = true;
                    }
                    else
                    {
                        IsShareEnabled = false;
                    }
                }
                else
                {
                    IsShareEnabled = false;
                }

                if (confIsAutoPrintReceiptEnabled != null)
                {
                    if (confIsAutoPrintReceiptEnabled.Value == "True")
                    {
                        IsAutoPrintReceiptEnabled = true;
                    }
                    else
                    {
                        IsAutoPrintReceiptEnabled = false;
                    }
                }
                else
                {
                    IsAutoPrintReceiptEnabled = false;
                }

                if (confIsSplitPaymentEnabled != null)
                {
                    if (confIsSplitPaymentEnabled.Value == "True")
                    {
                        IsSplitPaymentEnabled = true;
                    }
                    else
                    {
                        IsSplitPaymentEnabled = false;
                    }
                }
                else
                {
                    IsSplitPaymentEnabled = false;
                }

                // The && skips parsing when the key is missing. A stored "0" falls back to 80.
                // Text that is not an integer makes int.Parse throw: the catch runs, and this and
                // every later size keeps its earlier value.
                if (confBtnAlto != null && int.Parse(confBtnAlto.Value) > 0)
                {
                    BtnAlto = int.Parse(confBtnAlto.Value);
                }
                else
                {
                    BtnAlto = 80;
                }
                if (confBtnAncho != null && int.Parse(confBtnAncho.Value) > 0)
                {
                    BtnAncho = int.Parse(confBtnAncho.Value);
                }
                else
                {
                    BtnAncho = 3;
                }
                // The stored font size must be strictly above the App minimum. A value equal to
                // the minimum takes the else branch, which assigns the same number.
                if (confBtnTamanoFuente != null && int.Parse(confBtnTamanoFuente.Value) > App.TAMANO_LETRA_BOTON_MENU)
                {
                    BtnTamanoFuente = int.Parse(confBtnTamanoFuente.Value);
                }
                else
                {
                    BtnTamanoFuente = App.TAMANO_LETRA_BOTON_MENU;
                }

                if (confBtnAltoOrden != null && int.Parse(confBtnAltoOrden.Value) > 0)
                {
                    BtnAltoOrden = int.Parse(confBtnAltoOrden.Value);
                }
                else
                {
                    BtnAltoOrden = 120;
                }
                if (confBtnAnchoOrden != null && int.Parse(confBtnAnchoOrden.Value) > 0)
                {
                    BtnAnchoOrden = int.Parse(confBtnAnchoOrden.Value);
                }
                else
                {
                    BtnAnchoOrden = 2;
                }
                if (confBtnTamanoFuenteOrden != null && int.Parse(confBtnTamanoFuenteOrden.Value) > App.TAMANO_LETRA_BOTON_ORDEN)
                {
                    BtnTamanoFuenteOrden = int.Parse(confBtnTamanoFuenteOrden.Value);
                }
                else
                {
                    BtnTamanoFuenteOrden = App.TAMANO_LETRA_BOTON_ORDEN;
                }
            }
            catch (Exception ez)
            {
                // Shows a generic alert and stores the exception text, so a load failure appears
                // later in the exception list.
                AlertHelper.DisplayAlert((int)AlertHelper.AlertType.Error, "ConfigViewModel -> readConfig Ocurrió un error.");
                ExceptionModel ex = new ExceptionModel
                {
                    Fecha = DateTime.Now.ToString(),
                    View = 3,
                    Mensaje = "ConfigViewModel -> readConfig " + ez.Message
                };
                await App.DataManager.SaveExceptionAsync(ex);
            }
            IsBusy = false;
        }

        /// <summary>
        /// Checks the six sizes in order and shows only the first one out of range. If all pass, it
        /// saves every key locally and then posts part of them to the server. IsBusy is cleared at
        /// the end on every path.
        /// </summary>
        async void BtnSave(object sender)
        {
            IsBusy = true;
            var texts = App.Texts;
            // Example: BtnAlto 15 shows this alert and nothing is saved, even if other values are
            // also out of range.
            if (BtnAlto < 20 || BtnAlto > 160)
            {
                AlertHelper.DisplayAlert((int)AlertHelper.AlertType.Alert, "El Alto de Botón de Platillos tiene que estar en el rango de Min:20 Max:160");
            }
            else if (BtnAncho < 1 || BtnAncho > 9)
            {
                AlertHelper.DisplayAlert((int)AlertHelper.AlertType.Alert, "El Ancho de Botón de Platillos tiene que estar en el rango de Min:1 Max:9");
            }
            else if (BtnTamanoFuente < App.TAMANO_LETRA_BOTON_MENU)
            {
                AlertHelper.DisplayAlert((int)AlertHelper.AlertType.Alert, string.Format("El Tamaño de Letra para el Botón de Platillos debe ser mínimo {0}", App.TAMANO_LETRA_BOTON_MENU.ToString()));
            }
            else if (BtnAltoOrden < 50 || BtnAltoOrden > 240)
            {
                AlertHelper.DisplayAlert((int)AlertHelper.AlertType.Alert, "El Alto de Botón de Órdenes tiene que estar en el rango de Min:50 Max:240");
            }
            else if (BtnAnchoOrden < 1 || BtnAnchoOrden > 7)
            {
                AlertHelper.DisplayAlert((int)AlertHelper.AlertType.Alert, "El Ancho de Botón de Órdenes tiene que estar en el rango de Min:1 Max:7");
            }
            else if (BtnTamanoFuenteOrden < App.TAMANO_LETRA_BOTON_ORDEN)
            {
                AlertHelper.DisplayAlert((int)AlertHelper.AlertType.Alert, string.Format("El Tamaño de Letra para el Botón de Órdenes debe ser mínimo {0}", App.TAMANO_LETRA_BOTON_ORDEN.ToString()));
            }
            else
            {
                try
                {
                    // Keys are written one by one. If one SaveConfigAsync throws, the keys before
                    // it stay written, the rest are skipped, and the outer catch logs the error
                    // without opening the login view.
                    config.key = "URL";
                    config.Value = Url;
                    await App.DataManager.SaveConfigAsync(config);
                    config.key = "Name";
                    config.Value = DeviceName;
                    await App.DataManager.SaveConfigAsync(config);
                    config.key = "Server";
                    config.Value = Servicio;
                    await App.DataManager.SaveConfigAsync(config);
                    config.key = "LockComandero";
                    config.Value = LockComandero.ToString();
                    await App.DataManager.SaveConfigAsync(config);
                    config.key = "Time";
                    config.Value = Time.ToString();
                    await App.DataManager.SaveConfigAsync(config);
                    config.key = "AllowCustomerNameTableOrder";
                    config.Value = AllowCustomerNameTableOrder.ToString();
                    await App.DataManager.SaveConfigAsync(config);
                    config.key = "PrintCommandWhenClosingOnOrdersToGo";
                    config.Value = PrintCommandWhenClosingOnOrdersToGo.ToString();
                    await App.DataManager.SaveConfigAsync(config);
                    // The value SetPrintersToPaidTicket last loaded, or the one picked since.
                    config.key = "PrinterForPaidReceipt";
                    config.Value = PrinterForPaidReceipt;
                    await App.DataManager.SaveConfigAsync(config);
                    config.key = "SNBankTerminal";
                    config.Value = SNBankTerminal;
                    await App.DataManager.SaveConfigAsync(config);
                    config.key = "IsTipEnabled";
                    config.Value = IsTipEnabled.ToString();
                    await App.DataManager.SaveConfigAsync(config);
                    config.key = "IsAutoReturnEnabled";
                    config.Value = IsAutoReturnEnabled.ToString();
                    await App.DataManager.SaveConfigAsync(config);
                    config.key = "IsDccEnabled";
                    config.Value = IsDccEnabled.ToString();
                    await App.DataManager.SaveConfigAsync(config);
                    config.key = "IsShareEnabled";
                    config.Value = IsShareEnabled.ToString();
                    await App.DataManager.SaveConfigAsync(config);
                    config.key = "IsAutoPrintReceiptEnabled";
                    config.Value = IsAutoPrintReceiptEnabled.ToString();
                    await App.DataManager.SaveConfigAsync(config);
                    config.key = "IsSplitPaymentEnabled";
                    config.Value = IsSplitPaymentEnabled.ToString();
                    await App.DataManager.SaveConfigAsync(config);
                    config.key = "BtnAlto";
                    config.Value = BtnAlto.ToString();
                    await App.DataManager.SaveConfigAsync(config);
                    config.key = "BtnAncho";
                    config.Value = BtnAncho.ToString();
                    await App.DataManager.SaveConfigAsync(config);
                    config.key = "BtnTamanoFuente";
                    config.Value = BtnTamanoFuente.ToString();
                    await App.DataManager.SaveConfigAsync(config);
                    config.key = "BtnAltoOrden";
                    config.Value = BtnAltoOrden.ToString();
                    await App.DataManager.SaveConfigAsync(config);
                    config.key = "BtnAnchoOrden";
                    config.Value = BtnAnchoOrden.ToString();
                    await App.DataManager.SaveConfigAsync(config);
                    config.key = "BtnTamanoFuenteOrden";
                    config.Value = BtnTamanoFuenteOrden.ToString();
                    await App.DataManager.SaveConfigAsync(config);

                    try
                    {
                        // Only these settings go to the server, keyed by App.Terminal and a
                        // configuration id. URL, Server, Name, the printer and the four button
                        // dimensions stay local. Flags are sent as "True" or "False".
                        var configsSystemByTerminalToUpdate = new List<ConfigSystem>();
                        configsSystemByTerminalToUpdate.Add(new ConfigSystem { Id_Terminal = App.Terminal, Id_Configuracion = 77, Valor = LockComandero.ToString() });
                        configsSystemByTerminalToUpdate.Add(new ConfigSystem { Id_Terminal = App.Terminal, Id_Configuracion = 96, Valor = Time.ToString() });
                        configsSystemByTerminalToUpdate.Add(new ConfigSystem { Id_Terminal = App.Terminal, Id_Configuracion = 1444, Valor = AllowCustomerNameTableOrder.ToString() });
                        configsSystemByTerminalToUpdate.Add(new ConfigSystem { Id_Terminal = App.Terminal, Id_Configuracion = 1162, Valor = PrintCommandWhenClosingOnOrdersToGo.ToString() });
                        configsSystemByTerminalToUpdate.Add(new ConfigSystem { Id_Terminal = App.Terminal, Id_Configuracion = 1448, Valor = BtnTamanoFuente.ToString() });
                        configsSystemByTerminalToUpdate.Add(new ConfigSystem { Id_Terminal = App.Terminal, Id_Configuracion = 1449, Valor = BtnTamanoFuenteOrden.ToString() });
                        configsSystemByTerminalToUpdate.Add(new ConfigSystem { Id_Terminal = App.Terminal, Id_Configuracion = 77, Valor = LockComandero.ToString() });
                        configsSystemByTerminalToUpdate.Add(new ConfigSystem { Id_Terminal = App.Terminal, Id_Configuracion = 1514, Valor = SNBankTerminal });
                        configsSystemByTerminalToUpdate.Add(new ConfigSystem { Id_Terminal = App.Terminal, Id_Configuracion = 1603, Valor = this.IsTipEnabled.ToString() });
                        configsSystemByTerminalToUpdate.Add(new ConfigSystem { Id_Terminal = App.Terminal, Id_Configuracion = 1607, Valor = this.IsAutoReturnEnabled.ToString() });
                        configsSystemByTerminalToUpdate.Add(new ConfigSystem { Id_Terminal = App.Terminal, Id_Configuracion = 1617, Valor = this.IsDccEnabled.ToString() });
                        configsSystemByTerminalToUpdate.Add(new ConfigSystem { Id_Terminal = App.Terminal, Id_Configuracion = 1618, Valor = this.IsShareEnabled.ToString() });
                        configsSystemByTerminalToUpdate.Add(new ConfigSystem { Id_Terminal = App.Terminal, Id_Configuracion = 1609, Valor = this.IsAutoPrintReceiptEnabled.ToString() });
                        configsSystemByTerminalToUpdate.Add(new ConfigSystem { Id_Terminal = App.Terminal, Id_Configuracion = 1619, Valor = this.IsSplitPaymentEnabled.ToString() });

                        var client = new HttpClient();
                        // The endpoint address comes from App.Texts.GetURL and is awaited before
                        // the request is built.
                        var dir = await texts.GetURL(21);
                        var content = new StringContent(JsonConvert.SerializeObject(configsSystemByTerminalToUpdate), Encoding.UTF8, "application/json");
                        // Posts the list as UTF-8 JSON and reads the whole body into a Response. A
                        // reply with IsSuccess false shows the server's own message.
                        var response = JsonConvert.DeserializeObject<Response>(await (await client.PostAsync(dir, content)).Content.ReadAsStringAsync());

                        if (!response.IsSuccess)
                        {
                            AlertHelper.DisplayAlert((int)AlertHelper.AlertType.Mensaje, response.Message);
                        }
                    }
                    catch (Exception)
                    {
                        AlertHelper.DisplayAlert((int)AlertHelper.AlertType.Mensaje, "No se pudo conectar a servidor");
                    }

                    // Runs whether or not the server part succeeded, because only a local save
                    // failure skips these two steps.
                    AlertHelper.DisplayAlert((int)AlertHelper.AlertType.Éxito, "Se guardaron los datos correctamente.");
                    this.ToLogin();
                }
                catch (Exception ez)
                {
                    AlertHelper.DisplayAlert((int)AlertHelper.AlertType.Error, "ConfigViewModel -> BtnSave Ocurrió un error.");
                    ExceptionModel ex = new ExceptionModel
                    {
                        Fecha = DateTime.Now.ToString(),
                        View = 3,
                        Mensaje = "ConfigViewModel -> BtnSave " + ez.Message
                    };
                    await App.DataManager.SaveExceptionAsync(ex);
                }
            }
            IsBusy = false;
        }

        /// <summary>
        /// Writes only URL and Server, and returns a Task so BtnSincronizar can wait for it. Its
        /// own catch keeps a save failure from reaching the caller, so the sync still goes ahead.
        /// </summary>
        async System.Threading.Tasks.Task Save()
        {
            IsBusy = true;
            try
            {
                config.key = "URL";
                config.Value = Url;
                await App.DataManager.SaveConfigAsync(config);
                config.key = "Server";
                config.Value = Servicio;
                await App.DataManager.SaveConfigAsync(config);
            }
            catch (Exception ez)
            {
                AlertHelper.DisplayAlert((int)AlertHelper.AlertType.Error, "ConfigViewModel -> Save Ocurrió un error.");
                ExceptionModel ex = new ExceptionModel
                {
                    Fecha = DateTime.Now.ToString(),
                    View = 3,
                    Mensaje = "ConfigViewModel -> Save " + ez.Message
                };
                await App.DataManager.SaveExceptionAsync(ex);
            }

            IsBusy = false;
        }

        /// <summary>
        /// Saves the address fields, switches the screen to the sync part, and then starts the sync
        /// without awaiting it.
        /// </summary>
        async void BtnSincronizar(object sender)
        {
            try
            {
                // Save is awaited, so SyncCatal's own URL check reads the URL and Server just
                // written.
                await Save();
                // Switches the screen to the sync part before SyncCatal starts.
                ConfigMode = false;
                Sync = !ConfigMode;
                SyncCatal();
            }
            catch (Exception ez)
            {
                AlertHelper.DisplayAlert((int)AlertHelper.AlertType.Error, "ConfigViewModel -> BtnSincronizar Ocurrió un error.");
                ExceptionModel ex = new ExceptionModel
                {
                    Fecha = DateTime.Now.ToString(),
                    View = 3,
                    Mensaje = "ConfigViewModel -> BtnSincronizar " + ez.Message
                };
                await App.DataManager.SaveExceptionAsync(ex);
            }
        }

        /// <summary>
        /// Builds the list from the stored printers' names, then selects the stored
        /// "PrinterForPaidReceipt" value, or an empty string when no such key exists. The selection
        /// is not checked against the list.
        /// </summary>
        async void SetPrintersToPaidTicket()
        {
            this.ListPrintersForPaidReceipt = new ObservableCollection<string>();
            var printers = await App.DataManager.GetAllPrintersAsync();
            foreach (PrinterModel printer in printers)
            {
                this.ListPrintersForPaidReceipt.Add(printer.Name);
            }
            var confPrinterForPaidReceipt = await App.DataManager.GetAllKeyConfigbyKeyAsync("PrinterForPaidReceipt");

            if (confPrinterForPaidReceipt != null)
            {
                this.PrinterForPaidReceipt = confPrinterForPaidReceipt.Value;
            }
            else
            {
                this.PrinterForPaidReceipt = string.Empty;
            }
        }

        /// <summary>
        /// Runs only when the device reports a connection and a "URL" key is stored. Any exception
        /// shows a generic alert and, unlike the other handlers, is not written to the exception
        /// log.
        /// </summary>
        async void SyncCatal()
        {
            try
            {
                if (CrossConnectivity.Current.IsConnected)
                {
                    // Checks storage rather than the Url property, so an address typed but not
                    // saved does not count.
                    if (await App.DataManager.GetAllKeyConfigbyKeyAsync("URL") != null)
                    {
                        MenuRepository menuRepository = new MenuRepository();
                        // This view model is passed to GetMenu. The printer list is reloaded only
                        // after GetMenu completes without throwing.
                        await menuRepository.GetMenu(this, 0);
                        this.SetPrintersToPaidTicket();
                    }
                    else
                    {
                        AlertHelper.DisplayAlert((int)AlertHelper.AlertType.Mensaje, "Se necesita agregar una dirección IP valida");
                    }
                }
                else
                {
                    AlertHelper.DisplayNetworkConnectionMessage();
                }
            }
            catch (Exception)
            {
                AlertHelper.DisplayAlert((int)AlertHelper.AlertType.Alert, "Error en sincronizacion.");
            }
        }

        /// <summary>
        /// Public entry that returns the screen to configuration. ExceptionMode is left unchanged.
        /// </summary>
        public void ChangeMode()
        {
            ConfigMode = true;
            Sync = !ConfigMode;
        }
    }
}
