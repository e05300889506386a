/*
 * Runs the login screen. On construction it reads the stored device name and, if one exists,
 * starts a sync. The sync refreshes printers, fetches the terminal's init configuration, copies
 * selected system settings into local key/value config, and compares local catalog markers with
 * the server's to decide whether to open the catalog download page. The login command posts the
 * device name again to get the server version and stops unless the major version numbers match. It
 * then posts the password and, on success, stores the user in App state and opens the home page.
 * App.Terminal and App.ListConfigSystemByTerminal are written by both the sync and the login path,
 * so whichever finishes last sets them.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using ComanderoMovil.Helpers;
using ComanderoMovil.Models;
using ComanderoMovil.Views;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace ComanderoMovil.ViewModels
{
    /// <summary>
    /// Keeps every member through the linker so that bindings resolved by reflection at runtime
    /// still find the properties and commands.
    /// </summary>
    [Preserve(AllMembers = true)]
    class LoginViewModel : BaseViewModel
    {
        #region Vars

        private string password;
        private bool isInvalidEmail;
        /// <summary>
        /// Supplied by the page that creates this view model; every page change here, to Config or
        /// HomeView, is pushed onto this stack.
        /// </summary>
        private INavigation Navigation;
        /// <summary>
        /// Filled by CargaNombre from the local "Name" config entry, or set to "" when none is
        /// stored. It is serialized as the JSON body of the init-config request in both SyncCatalog
        /// and ToHomeView.
        /// </summary>
        private string deviceName;
        private string intVersion;

        #endregion

        #region Propiedades

        /// <summary>
        /// Raises change notification only when the value actually differs, so assigning the same
        /// text twice causes no UI refresh. ToHomeView treats null (never typed) as "no user" but
        /// still sends an empty string to the server.
        /// </summary>
        public string Password
        {
            get { return password; }
            set
            {
                if (password != value)
                {
                    password = value;
                    NotifyPropertyChanged(nameof(Password));
                }
            }
        }

        public bool IsInvalidEmail
        {
            get { return isInvalidEmail; }
            set
            {
                if (isInvalidEmail != value)
                {
                    isInvalidEmail = value;
                    NotifyPropertyChanged(nameof(IsInvalidEmail));
                }
            }
        }

        /// <summary>
        /// Unlike Password and IsInvalidEmail, this setter notifies on every assignment, even when
        /// the value is unchanged.
        /// </summary>
        public string IntVersion {
            get { return intVersion; }
            set {
                intVersion = value;
                OnPropertyChanged(nameof(IntVersion));
            }
        }

        #endregion

        #region Constructores

        /// <summary>
        /// Commands are wired before CargaNombre starts. CargaNombre is async void, so the
        /// constructor returns before the device name is read and before the sync runs. The page
        /// can therefore invoke the commands while deviceName is still unset.
        /// </summary>
        public LoginViewModel(INavigation navigation)
        {
            Navigation = navigation;
            this.ToHomeViewCommand = new Command(this.ToHomeView);
            this.ToConfigViewCommand = new Command(this.ToConfigView);
            this.IntVersion = App.InternVersion;
            this.CargaNombre();
        }

        #endregion

        #region Comandos

        /// <summary>
        /// Bound from the view. Each runs an async void handler, so the invoker is not told when
        /// login or navigation finishes and cannot observe their exceptions.
        /// </summary>
        public Command ToHomeViewCommand { get; set; }

        public Command ToConfigViewCommand { get; set; }

        #endregion

        #region Metodos

        /// <summary>
        /// Looks up the "Name" config entry and only then starts SyncCatalog, so the sync always
        /// posts a loaded device name. When no entry exists, the sync is skipped entirely and the
        /// user is asked to assign a name. Login can still be attempted, sending "".
        /// </summary>
        private async void CargaNombre()
        {
            var config = await App.DataManager.GetAllKeyConfigbyKeyAsync("Name");
            if (config != null)
            {
                this.deviceName = config.Value;
                this.SyncCatalog();
            }
            else
            {
                this.deviceName = "";
                AlertHelper.DisplayAlert((int)AlertHelper.AlertType.Mensaje, "Asigne el nombre del dispositivo");
            }
        }

        /// <summary>
        /// Replaces the local printer table with the server's active printers. It then clears the
        /// paid-receipt printer setting if the saved printer is no longer among them. Any failure
        /// propagates to SyncCatalog.
        /// </summary>
        private async Task SyncPrinters()
        {
            try
            {
                HttpHelper<List<PrinterModel>> helperPrinter = new HttpHelper<List<PrinterModel>>();
                string url = await App.Texts.GetURL(31);
                // The server list includes inactive printers; they are filtered out below before
                // saving.
                var printers = await helperPrinter.GetRestServiceDataAsync(url);
                //Eliminamos los registros de las impresoras para evitar duplicidad.
                if ((await App.DataManager.GetAllPrintersAsync()).Count > 0)
                {
                    // The old rows are deleted before any new ones are saved, so the same printer
                    // is never stored twice across syncs.
                    App.DataManager.DeletePrinters();
                }
                // Only printers with Status true are saved and used for the check below. An
                // inactive printer therefore counts as unavailable even if its name matches.
                var availablePrinters = printers.Where(c => c.Status).ToList();
                //Grabamos cada registros de los sistemas recibidos en la peticion.
                foreach (PrinterModel printer in availablePrinters)
                {
                    await App.DataManager.SavePrinterAsync(printer);
                }
                //Debido a que se actualizar los datos de forma automatica, hay que verificar que la impresora seleccionada 
                //para imprimir la impresion de pagos continue estando disponible.
                var confPrinterForPaidReceipt = await App.DataManager.GetAllKeyConfigbyKeyAsync("PrinterForPaidReceipt");
                // A missing config entry or an empty value means no printer was chosen, so there
                // is nothing to validate.
                if (confPrinterForPaidReceipt != null)
                {
                    if (!String.IsNullOrEmpty(confPrinterForPaidReceipt.Value))
                    {
                        // The match ignores case by upper-casing both sides. For example, a saved
                        // "Caja" matches a server printer named "CAJA" and is kept.
                        var savedPrinter = availablePrinters.Where(c => c.Name.ToUpper() == confPrinterForPaidReceipt.Value.ToUpper()).FirstOrDefault();
                        if (savedPrinter == null)
                        {
                            var confSavePrinterForPaidReceipt = new ConfigModel()
                            {
                                key = "PrinterForPaidReceipt",
                                Value = string.Empty
                            };
                            // The key is kept but written with an empty value, which the empty
                            // check above treats as "not chosen" on the next sync.
                            await App.DataManager.SaveConfigAsync(confSavePrinterForPaidReceipt);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Rethrows to SyncCatalog. Its catch shows the connection message and skips the
                // rest of the startup sync, including config and catalog checks.
                throw ex;
            }
        }

        /// <summary>
        /// Runs the startup sync in a fixed order: printers, init config, settings copied to local
        /// config, then the catalog comparison. A failure at any step aborts the remaining steps.
        /// IsBusy is set for the whole run and reset in finally on every exit path.
        /// </summary>
        private async void SyncCatalog()
        {
            var texts = App.Texts;
            this.IsBusy = true;

            try
            {
                // Printers are synced first. If their request fails, the init-config and catalog
                // steps never run.
                await SyncPrinters();

                var clientInitConfig = new HttpClient();
                var urlInitConfig = await texts.GetURL(14);
                // The device name is serialized as a JSON string. For example, Caja1 is sent as
                // the body "Caja1" including the quotes, not as an object.
                var jsonInitConfig = new StringContent(JsonConvert.SerializeObject(this.deviceName), Encoding.UTF8, "application/json");

                // The body is first read as a generic Response. Its Result is turned back into
                // text with ToString and parsed a second time as ConfigInit below.
                var responseInitConfig = JsonConvert.DeserializeObject<Response>(await (await clientInitConfig.PostAsync(urlInitConfig, jsonInitConfig)).Content.ReadAsStringAsync());
                // A server-side refusal shows the server's own message and ends the sync. The
                // finally block still resets IsBusy.
                if (!responseInitConfig.IsSuccess)
                {
                    AlertHelper.DisplayAlert((int)AlertHelper.AlertType.Mensaje, responseInitConfig.Message);
                    return;
                }
                var configInit = JsonConvert.DeserializeObject<ConfigInit>(responseInitConfig.Result.ToString());
                App.Terminal = configInit.Terminal;
                App.ListConfigSystemByTerminal = configInit.ListConfigSystem;
                ConfigModel configTime = new ConfigModel();
                configTime.key = "Time";
                // Tiempos is stored under "Time" exactly as received, with no parsing here.
                configTime.Value = configInit.Tiempos;
                await App.DataManager.SaveConfigAsync(configTime);

                // Each block below maps one Id_Configuracion from the terminal's system settings
                // to a local key. Boolean settings become "True" when Valor is "true" in any
                // letter case or "1", and "False" otherwise. For example, "TRUE" gives "True" and
                // "0" gives "False". When the id is absent, "False" is stored, so the key exists
                // after every successful sync.
                ConfigModel conf = new ConfigModel();
                conf.key = "LockComandero";
                if (configInit.ListConfigSystem.Where(c => c.Id_Configuracion == 77).ToList().Count > 0)
                {
                    ConfigSystem confLockCommand = configInit.ListConfigSystem.Where(c => c.Id_Configuracion == 77).FirstOrDefault();
                    if (confLockCommand != null)
                    {
                        conf.Value = confLockCommand.Valor.ToLower() == "true" || confLockCommand.Valor == "1" ? true.ToString() : false.ToString();
                    }
                    else
                    {
                        conf.Value = false.ToString();
                    }
                }
                else
                {
                    conf.Value = false.ToString();
                }
                await App.DataManager.SaveConfigAsync(conf);

                conf = new ConfigModel();
                // Same True/False conversion, stored under AllowCustomerNameTableOrder; an absent
                // id stores "False".
                conf.key = "AllowCustomerNameTableOrder";
                if (configInit.ListConfigSystem.Where(c => c.Id_Configuracion == 1444).ToList().Count > 0)
                {
                    ConfigSystem allowCustomerName = configInit.ListConfigSystem.Where(c => c.Id_Configuracion == 1444).FirstOrDefault();
                    if(allowCustomerName != null)
                    {
                        conf.Value = allowCustomerName.Valor.ToLower() == "true" || allowCustomerName.Valor == "1" ? true.ToString() : false.ToString();
                    }
                    else
                    {
                        conf.Value = false.ToString();
                    }                    
                }
                else
                {
                    conf.Value = false.ToString();
                }
                await App.DataManager.SaveConfigAsync(conf);

                //impresión de comandas al cerrar apartar
                conf = new ConfigModel();
                // Same conversion for the setting about printing orders when closing to-go orders;
                // an absent id stores "False".
                conf.key = "PrintCommandWhenClosingOnOrdersToGo";
                if (configInit.ListConfigSystem.Where(c => c.Id_Configuracion == 1162).ToList().Count > 0)
                {
                    ConfigSystem printCommandWhenClosingOrders = configInit.ListConfigSystem.Where(c => c.Id_Configuracion == 1162).FirstOrDefault();
                    if(printCommandWhenClosingOrders != null)
                    {
                        conf.Value = printCommandWhenClosingOrders.Valor.ToLower() == "true" || printCommandWhenClosingOrders.Valor == "1" ? true.ToString() : false.ToString();
                    }
                    else
                    {
                        conf.Value = false.ToString();
                    }
                }
                else
                {
                    conf.Value = false.ToString();
                }
                await App.DataManager.SaveConfigAsync(conf);

                conf = new ConfigModel();
                // Unlike the flags, this setting is stored as the raw Valor text. An absent id
                // stores an empty string.
                conf.key = "SNBankTerminal";
                if (configInit.ListConfigSystem.Where(c => c.Id_Configuracion == 1514).ToList().Count > 0)
                {
                    ConfigSystem confSnTerminal = configInit.ListConfigSystem.Where(c => c.Id_Configuracion == 1514).FirstOrDefault();
                    if(confSnTerminal != null)
                    {
                        conf.Value = confSnTerminal.Valor;
                    }
                    else
                    {
                        conf.Value = string.Empty;
                    }
                }
                else
                {
                    conf.Value = string.Empty;
                }
                await App.DataManager.SaveConfigAsync(conf);

                conf = new ConfigModel();
                // The flags from here down to IsSplitPaymentEnabled all use the "true"/"1" rule
                // and default to "False" when the id is missing.
                conf.key = "IsTipEnabled";
                if (configInit.ListConfigSystem.Where(c => c.Id_Configuracion == 1603).ToList().Count > 0)
                {
                    ConfigSystem confTip = configInit.ListConfigSystem.Where(c => c.Id_Configuracion == 1603).FirstOrDefault();
                    if(confTip != null)
                    {
                        conf.Value = confTip.Valor.ToLower() == "true" || confTip.Valor == "1" ? true.ToString() : false.ToString();
                    }
                    else
                    {
                        conf.Value = false.ToString();
                    }
                }
                else
                {
                    conf.Value = false.ToString();
                }
                await App.DataManager.SaveConfigAsync(conf);

                conf = new ConfigModel();
                conf.key = "IsAutoReturnEnabled";
                if (configInit.ListConfigSystem.Where(c => c.Id_Configuracion == 1607).ToList().Count > 0)
                {
                    ConfigSystem confAutoReturn = configInit.ListConfigSystem.Where(c => c.Id_Configuracion == 1607).FirstOrDefault();
                    if(confAutoReturn != null)
                    {
                        conf.Value = confAutoReturn.Valor.ToLower() == "true" || confAutoReturn.Valor == "1" ? true.ToString() : false.ToString();
                    }
                    else
                    {
                        conf.Value = false.ToString();
                    }
                }
                else
                {
                    conf.Value = false.ToString();
                }
                await App.DataManager.SaveConfigAsync(conf);

                conf = new ConfigModel();
                conf.key = "IsDccEnabled";
                if (configInit.ListConfigSystem.Where(c => c.Id_Configuracion == 1617).ToList().Count > 0)
                {
                    ConfigSystem confDcc = configInit.ListConfigSystem.Where(c => c.Id_Configuracion == 1617).FirstOrDefault();
                    if(confDcc != null)
                    {
                        conf.Value = confDcc.Valor.ToLower() == "true" || confDcc.Valor == "1" ? true.ToString() : false.ToString();
                    }
                    else
                    {
                        conf.Value = false.ToString();
                    }
                }
                else
                {
                    conf.Value = false.ToString();
                }
                await App.DataManager.SaveConfigAsync(conf);

                conf = new ConfigModel();
                conf.key = "IsShareEnabled";
                if (configInit.ListConfigSystem.Where(c => c.Id_Configuracion == 1618).ToList().Count > 0)
                {
                    ConfigSystem confShare = configInit.ListConfigSystem.Where(c => c.Id_Configuracion == 1618).FirstOrDefault();
                    if(conf != null)
                    {
                        conf.Value = confShare.Valor.ToLower() == "true" || confShare.Valor == "1" ? true.ToString() : false.ToString();
                    }
                    else
                    {
                        conf.Value = false.ToString();
                    }
                }
                else
                {
                    conf.Value = false.ToString();
                }
                await App.DataManager.SaveConfigAsync(conf);

                conf = new ConfigModel();
                conf.key = "IsAutoPrintReceiptEnabled";
                if (configInit.ListConfigSystem.Where(c => c.Id_Configuracion == 1609).ToList().Count > 0)
                {
                    ConfigSystem confAutoPrintReceipt = configInit.ListConfigSystem.Where(c => c.Id_Configuracion == 1609).FirstOrDefault();
                    if(conf != null)
                    {
                        conf.Value = confAutoPrintReceipt.Valor.ToLower() == "true" || confAutoPrintReceipt.Valor == "1" ? true.ToString() : false.ToString();
                    }
                    else
                    {
                        conf.Value = false.ToString();
                    }
                }
                else
                {
                    conf.Value = false.ToString();
                }
                await App.DataManager.SaveConfigAsync(conf);

                conf = new ConfigModel();
                conf.key = "IsSplitPaymentEnabled";
                if (configInit.ListConfigSystem.Where(c => c.Id_Configuracion == 1619).ToList().Count > 0)
                {
                    ConfigSystem confSplitPayment = configInit.ListConfigSystem.Where(c => c.Id_Configuracion == 1619).FirstOrDefault();
                    if(conf != null)
                    {
                        conf.Value = confSplitPayment.Valor.ToLower() == "true" || confSplitPayment.Valor == "1" ? true.ToString() : false.ToString();
                    }
                    else
                    {
                        conf.Value = false.ToString();
                    }
                }
                else
                {
                    conf.Value = false.ToString();
                }
                await App.DataManager.SaveConfigAsync(conf);

                conf = new ConfigModel();
                // Font sizes keep the server's Valor text verbatim. When the id is missing, the
                // App default constant is written via ToString, so the key always holds a value
                // after sync.
                conf.key = "BtnTamanoFuente";
                if (configInit.ListConfigSystem.Where(c => c.Id_Configuracion == 1448).ToList().Count > 0)
                {
                    ConfigSystem confSizeBtns = configInit.ListConfigSystem.Where(c => c.Id_Configuracion == 1448).FirstOrDefault();
                    if(confSizeBtns != null)
                    {
                        conf.Value = confSizeBtns.Valor;
                    }
                    else
                    {
                        conf.Value = App.TAMANO_LETRA_BOTON_MENU.ToString();
                    }
                }
                else
                {
                    conf.Value = App.TAMANO_LETRA_BOTON_MENU.ToString();
                }
                await App.DataManager.SaveConfigAsync(conf);

                conf = new ConfigModel();
                // Same pattern for the order-button font size, falling back to
                // App.TAMANO_LETRA_BOTON_ORDEN.
                conf.key = "BtnTamanoFuenteOrden";
                if (configInit.ListConfigSystem.Where(c => c.Id_Configuracion == 1449).ToList().Count > 0)
                {
                    ConfigSystem confSizeBtnsOrder = configInit.ListConfigSystem.Where(c => c.Id_Configuracion == 1449).FirstOrDefault();
                    if(confSizeBtnsOrder != null)
                    {
                        conf.Value = confSizeBtnsOrder.Valor;
                    }
                    else
                    {
                        conf.Value = App.TAMANO_LETRA_BOTON_ORDEN.ToString();
                    }
                }
                else
                {
                    conf.Value = App.TAMANO_LETRA_BOTON_ORDEN.ToString();
                }
                await App.DataManager.SaveConfigAsync(conf);

                // Starts false and is only ever set to true; any single catalog difference below
                // is enough to require the catalog download.
                bool Actualizar = false;
                var sync = await App.DataManager.GetAllCatalogAsync();
                HttpHelper<List<SyncCatalog>> helperSync = new HttpHelper<List<SyncCatalog>>();
                string urlSyncCatalog = await texts.GetURL(11);
                var syncServer = await helperSync.GetRestServiceDataAsync(urlSyncCatalog);

                // The server listing more catalog entries than are stored locally forces an
                // update. For example, 8 local entries against 10 on the server gives true even if
                // every shared entry matches.
                if (sync.Count < syncServer.Count)
                {
                    Actualizar = true;
                }
                //Tipo de grupo

                var localCatalog = sync.Where(x => x.Catalog == "TipoGrupo").FirstOrDefault();
                // For TipoGrupo, Grupo and Platillo, a change in either LastCatalog or Rows
                // counts. A catalog present on the server but missing locally also counts, while
                // one only stored locally is ignored.
                var serverCatalog = syncServer.Where(x => x.Catalog == "TipoGrupo").FirstOrDefault();
                if (serverCatalog != null)
                {
                    if (localCatalog != null)
                    {
                        if (serverCatalog.LastCatalog != localCatalog.LastCatalog || serverCatalog.Rows != localCatalog.Rows)
                        {
                            Actualizar = true;
                        }
                    }
                    else
                    {
                        Actualizar = true;
                    }
                }


                //Grupo

                localCatalog = sync.Where(x => x.Catalog == "Grupo").FirstOrDefault();
                serverCatalog = syncServer.Where(x => x.Catalog == "Grupo").FirstOrDefault();
                if (serverCatalog != null)
                {
                    if (localCatalog != null)
                    {
                        if (serverCatalog.LastCatalog != localCatalog.LastCatalog || serverCatalog.Rows != localCatalog.Rows)
                        {
                            Actualizar = true;
                        }
                    }
                    else
                    {
                        Actualizar = true;
                    }
                }



                //Platillo

                localCatalog = sync.Where(x => x.Catalog == "Platillo").FirstOrDefault();
                serverCatalog = syncServer.Where(x => x.Catalog == "Platillo").FirstOrDefault();
                if (serverCatalog != null)
                {
                    if (localCatalog != null)
                    {
                        if (serverCatalog.LastCatalog != localCatalog.LastCatalog || serverCatalog.Rows != localCatalog.Rows)
                        {
                            Actualizar = true;
                        }
                    }
                    else
                    {
                        Actualizar = true;
                    }
                }


                //ModificadorPlatillo

                localCatalog = sync.Where(x => x.Catalog == "ModificadorPlatillo").FirstOrDefault();
                serverCatalog = syncServer.Where(x => x.Catalog == "ModificadorPlatillo").FirstOrDefault();
                if (serverCatalog != null)
                {
                    if (localCatalog != null)
                    {
                        // From ModificadorPlatillo onward only LastCatalog is compared, so a
                        // differing Rows count alone does not trigger an update for these
                        // catalogs.
                        if (serverCatalog.LastCatalog != localCatalog.LastCatalog)
                        {
                            Actualizar = true;
                        }
                    }
                    else
                    {
                        Actualizar = true;
                    }
                }

                //ModificadorRequerido

                localCatalog = sync.Where(x => x.Catalog == "ModificadorRequerido").FirstOrDefault();
                serverCatalog = syncServer.Where(x => x.Catalog == "ModificadorRequerido").FirstOrDefault();
                if (serverCatalog != null)
                {
                    if (localCatalog != null)
                    {
                        if (serverCatalog.LastCatalog != localCatalog.LastCatalog)
                        {
                            Actualizar = true;
                        }
                    }
                    else
                    {
                        Actualizar = true;
                    }
                }

                //GrupoTamano

                localCatalog = sync.Where(x => x.Catalog == "GrupoTamano").FirstOrDefault();
                serverCatalog = syncServer.Where(x => x.Catalog == "GrupoTamano").FirstOrDefault();
                if (serverCatalog != null)
                {
                    if (localCatalog != null)
                    {
                        if (serverCatalog.LastCatalog != localCatalog.LastCatalog)
                        {
                            Actualizar = true;
                        }
                    }
                    else
                    {
                        Actualizar = true;
                    }
                }

                //Tamaños

                localCatalog = sync.Where(x => x.Catalog == "Tamanos").FirstOrDefault();
                serverCatalog = syncServer.Where(x => x.Catalog == "Tamanos").FirstOrDefault();
                if (serverCatalog != null)
                {
                    if (localCatalog != null)
                    {
                        if (serverCatalog.LastCatalog != localCatalog.LastCatalog)
                        {
                            Actualizar = true;
                        }
                    }
                    else
                    {
                        Actualizar = true;
                    }
                }

                //DetalleHorarioDePlatillo

                localCatalog = sync.Where(x => x.Catalog == "DetalleHorarioDePlatillo").FirstOrDefault();
                serverCatalog = syncServer.Where(x => x.Catalog == "DetalleHorarioDePlatillo").FirstOrDefault();
                if (serverCatalog != null)
                {
                    if (localCatalog != null)
                    {
                        if (serverCatalog.LastCatalog != localCatalog.LastCatalog)
                        {
                            Actualizar = true;
                        }
                    }
                    else
                    {
                        Actualizar = true;
                    }
                }

                //PrecioTipoOrden

                localCatalog = sync.Where(x => x.Catalog == "PrecioTipoOrden").FirstOrDefault();
                serverCatalog = syncServer.Where(x => x.Catalog == "PrecioTipoOrden").FirstOrDefault();
                if (serverCatalog != null)
                {
                    if (localCatalog != null)
                    {
                        if (serverCatalog.LastCatalog != localCatalog.LastCatalog)
                        {
                            Actualizar = true;
                        }
                    }
                    else
                    {
                        Actualizar = true;
                    }
                }

                //Evento

                var localEvent = sync.Where(x => x.Catalog == "Evento").FirstOrDefault();
                // Evento, ListaPrecios and ListaPreciosDetalle are judged together as one group
                // rather than one by one.
                var serverEvent = syncServer.Where(x => x.Catalog == "Evento").FirstOrDefault();

                var localPriceList = sync.Where(x => x.Catalog == "ListaPrecios").FirstOrDefault();
                var serverPriceList = syncServer.Where(x => x.Catalog == "ListaPrecios").FirstOrDefault();

                var localPriceListDetail = sync.Where(x => x.Catalog == "ListaPreciosDetalle").FirstOrDefault();
                var serverPriceListDetail = syncServer.Where(x => x.Catalog == "ListaPreciosDetalle").FirstOrDefault();

                // The group is considered only if the server lists at least one of the three. If
                // none of the three exist locally, an update is required.
                if (serverEvent != null || serverPriceList != null || serverPriceListDetail != null)
                {
                    if (localEvent != null || localPriceList != null || localPriceListDetail != null)
                    {
                        // The null-conditional reads yield null for an absent entry. An entry
                        // present on only one side therefore counts as changed whenever its
                        // LastCatalog has a value. Two absent entries compare equal.
                        if (serverEvent?.LastCatalog != localEvent?.LastCatalog || serverPriceList?.LastCatalog != localPriceList?.LastCatalog || serverPriceListDetail?.LastCatalog != localPriceListDetail?.LastCatalog)
                        {
                            Actualizar = true;
                        }
                    }
                    else
                    {
                        Actualizar = true;
                    }
                }

                // The alert is awaited, so the Config page is pushed only after the user dismisses
                // it. Config(false) is used here, unlike the Config(true) pushed from
                // ToConfigView.
                if (Actualizar)
                {
                    await AlertHelper.DisplayAlertAsync((int)AlertHelper.AlertType.Aviso, "Su administrador ha realizado cambios en el menú por lo que es necesario actualizar su catálogo. Este proceso puede tardar unos minutos.");
                    await Navigation.PushAsync(new Config(false));
                }

                return;
            }
            catch (Exception ex)
            {
                // Any exception, including a rethrown printer failure, an HTTP error, unparsable
                // JSON or a null field, ends the sync with this single message.
                AlertHelper.DisplayAlert((int)AlertHelper.AlertType.Mensaje, "No se pudo conectar a servidor");
            }
            finally
            {
                this.IsBusy = false;
            }

            return;
        }

        /// <summary>
        /// Handles the login command. It re-fetches the init config to get the server's version,
        /// compares major versions, checks that a password was entered, then posts the password and
        /// stores the returned user. Every failure shows an alert and leaves the user on the login
        /// page.
        /// </summary>
        private async void ToHomeView(object sender)
        {
            var texts = App.Texts;

            try
            {
                var clientInitConfig = new HttpClient();
                // The same init-config request as in SyncCatalog is repeated. Login therefore uses
                // the version and terminal data current at the moment of login, even if the
                // startup sync failed or never ran.
                var urlInitConfig = await texts.GetURL(14);
                var jsonInitConfig = new StringContent(JsonConvert.SerializeObject(this.deviceName), Encoding.UTF8, "application/json");

                var responseInitConfig = JsonConvert.DeserializeObject<Response>(await (await clientInitConfig.PostAsync(urlInitConfig, jsonInitConfig)).Content.ReadAsStringAsync());
                if (!responseInitConfig.IsSuccess)
                {
                    AlertHelper.DisplayAlert((int)AlertHelper.AlertType.Mensaje, responseInitConfig.Message);
                    this.IsBusy = false;
                    return;
                }
                var configInit = JsonConvert.DeserializeObject<ConfigInit>(responseInitConfig.Result.ToString());
                App.Terminal = configInit.Terminal;
                App.ListConfigSystemByTerminal = configInit.ListConfigSystem;
                // Both versions are split on dots, but only the first part (the major number) is
                // compared.
                var VersionAct = configInit.Version.ToString().Split('.');
                var InternVersion = App.InternVersion.ToString().Split('.');
                // For example, app "3.1" against server "2.9" compares 3 > 2 and stops here. App
                // "2.5" against server "3.0" stops on the next check. App "2.1" against "2.7"
                // passes, because minor numbers are never compared.
                if (Int32.Parse(InternVersion[0]) > Int32.Parse(VersionAct[0]))
                {
                    AlertHelper.DisplayAlert((int)AlertHelper.AlertType.Error, "Web Api desactualizado");
                    return;
                }
                else
                {
                    if (Int32.Parse(InternVersion[0]) < Int32.Parse(VersionAct[0]))
                    {
                        AlertHelper.DisplayAlert((int)AlertHelper.AlertType.Error, "Actualizar aplicación ComanderoMovil");
                        return;
                    }
                    else
                    {
                        // Only null blocks login. An empty string (for example after a failed
                        // attempt cleared the field) is still sent to the server.
                        if (Password == null)
                        {
                            AlertHelper.DisplayAlert((int)AlertHelper.AlertType.Mensaje, texts.Texts.Find(x => x.Name == "MsgNoUserEr").Text);
                            return;
                        }
                        this.IsBusy = true;


                        var client = new HttpClient();
                        var url = await texts.GetURL(3);
                        // The password is sent as a bare JSON string in the body, the same way the
                        // device name is sent.
                        var json = new StringContent(JsonConvert.SerializeObject(this.Password), Encoding.UTF8, "application/json");

                        var response = JsonConvert.DeserializeObject<Response>(await (await client.PostAsync(url, json)).Content.ReadAsStringAsync());
                        if (!response.IsSuccess)
                        {
                            AlertHelper.DisplayAlert((int)AlertHelper.AlertType.Mensaje, response.Message);
                            // Clearing through the property raises change notification, so the
                            // bound field is emptied for the next attempt.
                            Password = "";
                            this.IsBusy = false;
                            return;
                        }

                        // Result is re-parsed from its text form into a UserModel. The user Id is
                        // also kept in the application properties dictionary under "userid", and
                        // the server's OperationDate is kept in App state.
                        App.User = JsonConvert.DeserializeObject<UserModel>(response.Result.ToString());
                        Application.Current.Properties["userid"] = App.User.Id;
                        App.OperationDate = response.OperationDate;
                        // ToHome is async void and not awaited. It sets and clears IsBusy on its
                        // own while the home page is being pushed.
                        ToHome();
                    }
                }
            }
            catch (Exception ex)
            {
                // Network failures, JSON errors, and a version string without a numeric first part
                // all end here with the same connection message.
                AlertHelper.DisplayAlert((int)AlertHelper.AlertType.Mensaje, "No se pudo conectar a servidor");
            }
            this.IsBusy = false;
        }

        /// <summary>
        /// Pushes the home page. A failure is shown to the user and also logged locally through
        /// SaveExceptionAsync, with View 1 and the local time as text.
        /// </summary>
        private async void ToHome()
        {
            this.IsBusy = true;
            try
            {
                new HomeView();
                await Navigation.PushAsync(new HomeView());
            }
            catch (Exception ex)
            {
                AlertHelper.DisplayAlert((int)AlertHelper.AlertType.Error, "LoginViewModel -> ToHome Ocurrió un error.");
                ExceptionModel exception = new ExceptionModel();
                // The date is stored as text in the device's current culture format, not as a
                // DateTime.
                exception.Fecha = DateTime.Now.ToString();
                exception.View = 1;
                exception.Mensaje = ex.Message;
                await App.DataManager.SaveExceptionAsync(exception);
            }
            this.IsBusy = false;
        }

        /// <summary>
        /// Opens the Config page with true as its argument, unlike the false passed after the sync
        /// detects catalog changes. Errors are alerted and logged in the same way as in ToHome.
        /// </summary>
        private async void ToConfigView(object sender)
        {
            this.IsBusy = true;
            try
            {
                new Config(true);
                await Navigation.PushAsync(new Config(true));
            }
            catch (Exception ex)
            {
                AlertHelper.DisplayAlert((int)AlertHelper.AlertType.Error, "LoginViewModel -> ToConfigViewOcurrió un error.");
                ExceptionModel exception = new ExceptionModel();
                exception.Fecha = DateTime.Now.ToString();
                exception.View = 1;
                exception.Mensaje = ex.Message;
                await App.DataManager.SaveExceptionAsync(exception);
            }
            this.IsBusy = false;
        }

        #endregion
    }
}
