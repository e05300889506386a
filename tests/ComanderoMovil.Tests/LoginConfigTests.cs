/*
 * Covers start-up, the configuration page, catalog sync, the stored error log and login, all
 * driven through an AppSession. Settings are seeded or read with AppSession.Save and
 * AppSession.Setting, and database rows through App.DataManager, whose async calls are blocked on
 * with Result or Wait. The sync tests compare the device's catalog stamps with the server's to see
 * what gets downloaded. Restart and StartApp run the start-up path again after a test has changed
 * what it reads.
 */
using System.Linq;
using ComanderoMovil.Models;
using ComanderoMovil.ViewModels;
using ComanderoMovil.Views;
using Syncfusion.XForms.ProgressBar;
using Xamarin.Forms;
using Xunit;

namespace ComanderoMovil.Tests
{
    /// <summary>
    /// Start, device set-up, catalog sync, the error log and login, through the host.
    /// </summary>
    public class LoginConfigTests
    {
        [Fact]
        public void StartShowsLoginAndAsksForTheDeviceName()
        {
            using (var s = new AppSession(false, null))
            {
                s.Page<LogInView>();
                // Start shows the login page, its version label and a request to name the device.
                Assert.Equal("18.0.0", s.Get(() => s.Find<Label>("LblVersion").Text));
                s.AssertAlert("Asigne el nombre del dispositivo");
            }
        }

        [Fact]
        public void ConfigRefusesAnOutOfRangeSizeThenSavesEveryKey()
        {
            using (var s = new AppSession(false, null))
            {
                s.Tap("Config");
                s.Page<Config>();
                // A new configuration page shows these defaults in the URL, service and
                // device-name fields.
                Assert.Equal(("192.168.", "/WebApi/api/", "PDV"), s.Get(() => (s.Find<Entry>("TxtUrl").Text, s.Find<Entry>("TxtService").Text, s.Find<Entry>("TxtName").Text)));
                s.Set("TxtUrl", s.Url);
                s.Set("TxtBtnAncho", "10");
                s.Tap("BtnSave");
                // A dish-button width of 10 is outside 1 to 9. The save stops before writing
                // anything, so URL is still unset afterwards.
                s.AssertAlert("El Ancho de Botón de Platillos tiene que estar en el rango de Min:1 Max:9");
                Assert.Null(AppSession.Setting("URL"));

                s.Set("TxtBtnAncho", "4");
                s.Tap("BtnSave");
                s.AssertAlert("Se guardaron los datos correctamente.");
                // One successful save writes each key, including the defaults never typed:
                // order-button height 120 and sharing off.
                Assert.Equal((s.Url, "4", "120", "False"), (AppSession.Setting("URL"), AppSession.Setting("BtnAncho"), AppSession.Setting("BtnAltoOrden"), AppSession.Setting("IsShareEnabled")));
                // The first two recorded pages are skipped, so the LogInView found must be one
                // shown after the save.
                Assert.Contains(AppSession.P.PagesSeen.Skip(2), p => p is LogInView);
            }
        }

        [Fact]
        public void SyncDownloadsTheTenCatalogsStepByStep()
        {
            using (var s = new AppSession(false, null))
            {
                s.Tap("Config");
                s.Set("TxtUrl", s.Url);
                s.Tap("BtnSync");
                // The sync has ten steps and can take long, hence the 60-second wait for its
                // closing alert.
                s.AssertAlert("Se actualizaron los catálogos.", 60);
                Assert.Equal(7, App.DataManager.GetAllDishesAsync().Result.Count);
                // Dish 101's group must come with two sizes, which shows that sizes are stored
                // with their group id.
                Assert.Equal(2, App.DataManager.GetAllGroupSizesAsync().Result.Count(g => g.GroupId == App.DataManager.GetAllDishByID(101).Result[0].GroupId));
                Assert.NotEmpty(App.DataManager.GetAllCatalogAsync().Result);
                var steps = s.Get(() => s.Find<SfStepProgressBar>("stepProgress").Children.Cast<StepView>().Select(v => v.Status).ToList());
                Assert.Equal(10, steps.Count);
                Assert.Equal(StepStatus.Completed, steps[9]);

                // Dishes changed, their groups not, and a price-list stamp only on the server.
                var stamps = App.DataManager.GetAllCatalogAsync().Result;
                // The stamps are rewritten: the price-list stamp is dropped, and the dish stamp
                // gets one more row than the server reports. Every other stamp is left equal.
                App.DataManager.DeleteCatalog();
                foreach (var stamp in stamps.Where(c => c.Catalog != "ListaPrecios"))
                {
                    stamp.Rows += stamp.Catalog == "Platillo" ? 1 : 0;
                    App.DataManager.SaveCatalogAsync(stamp).Wait();
                }
                AppSession.P.ClearRecords();
                s.Tap("BtnSync");
                s.AssertAlert("Se actualizaron los catálogos.", 60);
                // On the second sync the dish gets its group name Pizzas even though the group
                // stamp did not change.
                Assert.Equal("Pizzas", App.DataManager.GetAllDishByID(101).Result[0].GroupName);
            }
        }

        [Fact]
        public void SyncWithoutBackOfficeCannotConnect()
        {
            using (var s = new AppSession(false, null))
            {
                s.Tap("Config");
                s.Set("TxtUrl", "127.0.0.1:1");
                s.Tap("BtnSync");
                // An unreachable server stops the sync with a connection alert, and no dish is
                // stored.
                s.AssertAlert("No se pudo conectar a servidor");
                Assert.Empty(App.DataManager.GetAllDishesAsync().Result);
            }
        }

        [Fact]
        public void ErrorLogShowsAndDeletesAnEntry()
        {
            using (var s = new AppSession())
            {
                // Two log entries are saved with different view numbers. The list shows them by
                // view name.
                App.DataManager.SaveExceptionAsync(new ExceptionModel { Fecha = "hoy", View = 2, Mensaje = "primero" }).Wait();
                App.DataManager.SaveExceptionAsync(new ExceptionModel { Fecha = "hoy", View = 4, Mensaje = "segundo" }).Wait();
                s.Tap("Config");
                s.Tap("BtnException");
                Assert.True(s.Shows("CMMMenu") && s.Shows("Home"));
                // The entry listed as Home is the first one saved. Its message is shown, and
                // deleting it leaves only the second entry in the list and in the database.
                s.Choose("Ver Mensaje", "Home");
                s.AssertAlert("primero");
                s.Choose("Eliminar", "Home");
                Assert.Equal("segundo", App.DataManager.GetAllExceptionAsync().Result.Single().Mensaje);
                Assert.False(s.Shows("Home"));
            }
        }

        [Fact]
        public void LoginPageStoresPrintersAndTerminalSettingsAndAsksForTheNewMenu()
        {
            using (var s = new AppSession(false))
            {
                // On this start the app asks for the new menu and opens the configuration page.
                // The printers and the terminal's settings it fetched are already stored.
                s.AssertAlert("Su administrador ha realizado cambios en el menú");
                s.Page<Config>();
                Assert.Equal(new[] { "CAJA1", "COCINA" }, App.DataManager.GetAllPrintersAsync().Result.Select(p => p.Name).OrderBy(n => n));
                Assert.Equal(("SN123", "True", "False"), (AppSession.Setting("SNBankTerminal"), AppSession.Setting("IsTipEnabled"), AppSession.Setting("LockComandero")));
            }
        }

        [Fact]
        public void LoginRefusesMissingAndWrongPasswordsThenOpensTheOrders()
        {
            using (var s = new AppSession())
            {
                s.Tap("BtnAccess");
                // A missing password and a wrong one each raise their own alert. The wrong one
                // also empties the password entry.
                s.AssertAlert("Ingrese una Contraseña");
                s.Set("EntPass", "0000");
                s.Tap("BtnAccess");
                s.AssertAlert("Contraseña incorrecta");
                Assert.Equal("", s.Get(() => s.Find<Entry>("EntPass").Text));
                s.Login("1234");
                // The 1234 password logs in as user 1. The id is kept in the application
                // properties as well as in App.User.
                Assert.Equal(("Ana", "1"), (App.User.Name, Application.Current.Properties["userid"].ToString()));
            }
        }
    
        [Fact]
        public void SettingsFallBackBelowTheirThresholds()
        {
            using (var s = new AppSession(false, null))
            {
                // Settings saved below their thresholds come back as defaults. A height of 0 reads
                // as 80, and the unset width reads as 3. Font sizes 10 and 17 are kept. The
                // lowercase true reads as false, while True reads as true.
                AppSession.Save("BtnAlto", "0");
                AppSession.Save("BtnTamanoFuente", "10");
                AppSession.Save("BtnTamanoFuenteOrden", "17");
                AppSession.Save("LockComandero", "true");
                AppSession.Save("Time", "True");
                s.Tap("Config");
                var vm = s.Get(() => (ConfigViewModel)s.Page<Config>().BindingContext);
                Assert.Equal((80, 3, 10, 17), (vm.BtnAlto, vm.BtnAncho, vm.BtnTamanoFuente, vm.BtnTamanoFuenteOrden));
                Assert.Equal((false, true, "192.168.", "PDV"), (vm.LockComandero, vm.Time, vm.Url, vm.DeviceName));
            }
        }

        [Fact]
        public void SaveRefusesEachSizeOutOfItsRange()
        {
            using (var s = new AppSession(false, null))
            {
                s.Tap("Config");
                // Each case gives a field, a value it refuses, a value it accepts and the start of
                // the alert. The accepted value is left in place before the next field is tried.
                var cases = new[]
                {
                    ("TxtBtnAlto", "161", "80", "El Alto de Botón de Platillos"),
                    ("TxtBtnAncho", "0", "3", "El Ancho de Botón de Platillos"),
                    ("TxtBtnTamanoFuente", "9", "10", "El Tamaño de Letra para el Botón de Platillos debe ser mínimo 10"),
                    ("TxtBtnAltoOrden", "49", "240", "El Alto de Botón de Órdenes"),
                    ("TxtBtnAnchoOrden", "8", "7", "El Ancho de Botón de Órdenes"),
                    ("TxtBtnTamanoFuenteOrden", "15", "16", "El Tamaño de Letra para el Botón de Órdenes debe ser mínimo 16")
                };
                foreach (var (field, bad, good, message) in cases)
                {
                    s.Set(field, bad);
                    s.Tap("BtnSave");
                    s.AssertAlert(message);
                    s.Set(field, good);
                }
                // No save has succeeded yet, so no size setting has been written.
                Assert.Null(AppSession.Setting("BtnAlto"));
                s.Tap("BtnSave");
                s.AssertAlert("Se guardaron los datos correctamente.");
                // The last save keeps every accepted value, here order-button height 240 and width
                // 7.
                Assert.Equal(("240", "7"), (AppSession.Setting("BtnAltoOrden"), AppSession.Setting("BtnAnchoOrden")));
            }
        }

        [Fact]
        public void TerminalSettingsAreTrueOnlyForTrueOrOne()
        {
            using (var s = new AppSession())
            {
                // Four terminal settings are stored on the server with the values 1, TRUE, yes and
                // 0.
                s.Call("user/UpdateConfigSystemByTerminalId", new[]
                {
                    new { Id_Terminal = 1, Id_Configuracion = 77, Valor = "1" },
                    new { Id_Terminal = 1, Id_Configuracion = 1444, Valor = "TRUE" },
                    new { Id_Terminal = 1, Id_Configuracion = 1162, Valor = "yes" },
                    new { Id_Terminal = 1, Id_Configuracion = 1603, Valor = "0" }
                });
                // Restart makes the app read the terminal settings again. Only 1 and TRUE turn
                // into True, while yes and 0 give False.
                s.Restart();
                Assert.Equal(("True", "True", "False", "False"), (AppSession.Setting("LockComandero"), AppSession.Setting("AllowCustomerNameTableOrder"),
                    AppSession.Setting("PrintCommandWhenClosingOnOrdersToGo"), AppSession.Setting("IsTipEnabled")));
                Assert.True(App.BloquearEnCadaOperacion);
            }
        }

        [Fact]
        public void MenuRefreshIsAskedWhenTheCatalogStampsDiffer()
        {
            using (var s = new AppSession())
            {
                Assert.False(s.Alerted("cambios en el menú"));
                // A different row count on the sizes stamp alone does not make the app ask for the
                // new menu.
                var sizes = App.DataManager.GetAllCatalogAsync().Result.Single(c => c.Catalog == "Tamanos");
                sizes.Rows += 5;
                App.DataManager.SaveCatalogAsync(sizes).Wait();
                s.Restart();
                Assert.False(s.Alerted("cambios en el menú"));

                // A different group stamp does make the app ask for the new menu.
                var groups = App.DataManager.GetAllCatalogAsync().Result.Single(c => c.Catalog == "Grupo");
                groups.Rows += 1;
                App.DataManager.SaveCatalogAsync(groups).Wait();
                // This printer is stored before start-up so the test can check that the
                // configuration save below keeps it.
                AppSession.Save("PrinterForPaidReceipt", "CAJA1");
                AppSession.P.ClearRecords();
                AppSession.P.StartApp(() => new App());
                s.AssertAlert("cambios en el menú");

                // Saved from the configuration view while the sync still runs.
                s.Page<Config>();
                // Waits until the sync started by the menu alert completes its first step.
                Assert.True(AppSession.P.WaitFor(() => s.Get(() => s.Find<SfStepProgressBar>("stepProgress").Children.Cast<StepView>().First().Status == StepStatus.Completed), System.TimeSpan.FromSeconds(30)));
                // readConfig shares the database with the sync, so its values may come late.
                Assert.True(AppSession.P.WaitFor(() => s.Get(() => ((ConfigViewModel)s.Page<Config>().BindingContext).BtnAlto > 0), System.TimeSpan.FromSeconds(30)));
                // The values are saved from the configuration view. The printer setting stored
                // before is still CAJA1 afterwards.
                AppSession.P.Tap("BtnConfigMode");
                AppSession.P.Tap("BtnSave");
                s.AssertAlert("Se guardaron los datos correctamente.");
                Assert.Equal("CAJA1", AppSession.Setting("PrinterForPaidReceipt"));
            }
        }
    }
}
