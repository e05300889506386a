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
                Assert.Equal(("192.168.", "/WebApi/api/", "PDV"), s.Get(() => (s.Find<Entry>("TxtUrl").Text, s.Find<Entry>("TxtService").Text, s.Find<Entry>("TxtName").Text)));
                s.Set("TxtUrl", s.Url);
                s.Set("TxtBtnAncho", "10");
                s.Tap("BtnSave");
                s.AssertAlert("El Ancho de Botón de Platillos tiene que estar en el rango de Min:1 Max:9");
                Assert.Null(AppSession.Setting("URL"));

                s.Set("TxtBtnAncho", "4");
                s.Tap("BtnSave");
                s.AssertAlert("Se guardaron los datos correctamente.");
                Assert.Equal((s.Url, "4", "120", "False"), (AppSession.Setting("URL"), AppSession.Setting("BtnAncho"), AppSession.Setting("BtnAltoOrden"), AppSession.Setting("IsShareEnabled")));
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
                s.AssertAlert("Se actualizaron los catálogos.", 60);
                Assert.Equal(7, App.DataManager.GetAllDishesAsync().Result.Count);
                Assert.Equal(2, App.DataManager.GetAllGroupSizesAsync().Result.Count(g => g.GroupId == App.DataManager.GetAllDishByID(101).Result[0].GroupId));
                Assert.NotEmpty(App.DataManager.GetAllCatalogAsync().Result);
                var steps = s.Get(() => s.Find<SfStepProgressBar>("stepProgress").Children.Cast<StepView>().Select(v => v.Status).ToList());
                Assert.Equal(10, steps.Count);
                Assert.Equal(StepStatus.Completed, steps[9]);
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
                s.AssertAlert("No se pudo conectar a servidor");
                Assert.Empty(App.DataManager.GetAllDishesAsync().Result);
            }
        }

        [Fact]
        public void ErrorLogShowsAndDeletesAnEntry()
        {
            using (var s = new AppSession())
            {
                App.DataManager.SaveExceptionAsync(new ExceptionModel { Fecha = "hoy", View = 2, Mensaje = "primero" }).Wait();
                App.DataManager.SaveExceptionAsync(new ExceptionModel { Fecha = "hoy", View = 4, Mensaje = "segundo" }).Wait();
                s.Tap("Config");
                s.Tap("BtnException");
                Assert.True(s.Shows("CMMMenu") && s.Shows("Home"));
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
                s.AssertAlert("Ingrese una Contraseña");
                s.Set("EntPass", "0000");
                s.Tap("BtnAccess");
                s.AssertAlert("Contraseña incorrecta");
                Assert.Equal("", s.Get(() => s.Find<Entry>("EntPass").Text));
                s.Login("1234");
                Assert.Equal(("Ana", "1"), (App.User.Name, Application.Current.Properties["userid"].ToString()));
            }
        }
    }
}
