/*
 * Runs the app the way a device would, on the shared headless platform, for one test at a time.
 * The constructor picks a free loopback port and starts a separately built back-office web API
 * process on it. It then moves into a new temporary working folder, optionally copies in a
 * pre-synced database and stores device settings, and starts App. Tests drive the app through Tap,
 * Set and Choose, each of which waits for idle, and then check pages, texts and alerts. The seed
 * database path is static: the first session that needs it builds it once per process through a
 * nested unsynced session. Dispose kills the server and pops any popups still open.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Text;
using System.Text.Json.Nodes;
using ComanderoMovil.Data;
using ComanderoMovil.Host;
using ComanderoMovil.Models;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xunit;

namespace ComanderoMovil.Tests
{
    /// <summary>
    /// The app started on the headless host, as a device starts it, against its own back-office
    /// replacement on a free loopback port, in a fresh working folder (its menu.db3 lands there).
    /// </summary>
    public sealed class AppSession : IDisposable
    {
        /// <summary>
        /// One platform instance is shared by every session, so each session clears its records and
        /// restarts the app on it rather than creating a new one.
        /// </summary>
        public static readonly HeadlessPlatform P = HeadlessPlatform.Instance;
        public static readonly HeadlessPayment Payment;
        /// <summary>
        /// Path of the seed database, built once per test process by SyncedDatabase and copied into
        /// every synced session.
        /// </summary>
        static string synced;
        readonly Process server;
        public readonly int Port;
        public string Url => "127.0.0.1:" + Port;

        /// <summary>
        /// Runs once, before the first session; the payment handler is registered once for the
        /// whole process.
        /// </summary>
        static AppSession()
        {
            P.Write = null;
            Payment = HeadlessPayment.Register();
        }

        /// <param name="synced">Starts from a database whose catalogs and settings are in place.</param>
        /// <param name="device">The stored device name and back-office address; null stores none.</param>
        public AppSession(bool synced = true, string device = "PDV")
        {
            // This is done first because building the seed starts a nested session, which changes
            // the working folder and the data manager that this session then sets up for itself.
            var database = synced ? SyncedDatabase() : null;
            Port = FreePort();
            server = StartServer(Port);
            // Each session works in a new temporary folder, so one test's files don't carry into
            // the next.
            Directory.SetCurrentDirectory(Directory.CreateTempSubdirectory().FullName);
            App.DataManager = null;
            if (database != null)
                File.Copy(database, DbPath);
            if (device != null)
            {
                // The stored address is this session's own server; passing device as null leaves
                // the app unconfigured, which SyncedDatabase relies on.
                Save("URL", Url);
                Save("Server", "/WebApi/api/");
                Save("Name", device);
            }
            // Earlier records are cleared so that assertions see only what this app start
            // produces.
            P.ClearRecords();
            P.StartApp(() => new App());
            Idle();
        }

        /// <summary>Starts the app again on the same database, as a device restarts it.</summary>
        public void Restart()
        {
            // The working folder and server are kept, so the database and settings stored before
            // the restart are still there.
            P.ClearRecords();
            P.StartApp(() => new App());
            Idle();
        }

        static string DbPath => Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), "menu.db3");

        /// <summary>
        /// A database configured and synced once through the app: its settings page saved with the
        /// defaults, then the catalog sync the login page asks for.
        /// </summary>
        static string SyncedDatabase()
        {
            // Only the first call builds the seed: an unsynced session with no device settings
            // opens Config, points TxtUrl at its own server, saves, and waits up to 60 seconds for
            // the catalog sync alert.
            if (synced == null)
            {
                using (var s = new AppSession(false, null))
                {
                    s.Tap("Config");
                    s.Set("TxtUrl", s.Url);
                    s.Tap("BtnSave");
                    s.AssertAlert("Se actualizaron los catálogos.", 60);
                }
                // The copy is named by process id, so test processes running side by side keep
                // separate seeds; it is taken after the nested session has been disposed.
                synced = Path.Combine(Path.GetTempPath(), "comandero-synced-" + Environment.ProcessId + ".db3");
                File.Copy(DbPath, synced, true);
            }
            return synced;
        }

        public void Dispose()
        {
            // Kill(true) ends the server's whole process tree; the app then gets up to 60 seconds
            // to settle.
            server.Kill(true);
            Idle(60);
            // The popup stack is a process-wide singleton, so popups left open would still be on
            // it in the next session; they are popped on the platform's thread.
            P.Run(() =>
            {
                while (PopupNavigation.Instance.PopupStack.Count > 0)
                    PopupNavigation.Instance.PopAsync(false);
            });
        }

        public static void Save(string key, string value) => App.DataManager.SaveConfigAsync(new ConfigModel { key = key, Value = value }).Wait();

        /// <summary>
        /// Gives null when the key has no stored setting.
        /// </summary>
        public static string Setting(string key) => App.DataManager.GetAllKeyConfigbyKeyAsync(key).Result?.Value;

        public void Idle(int seconds = 30) => P.WaitIdle(TimeSpan.FromSeconds(seconds));

        /// <summary>
        /// Tap and Set wait for idle after acting, so the next step sees the app's response.
        /// </summary>
        public void Tap(string nameOrText)
        {
            P.Tap(nameOrText);
            Idle();
        }

        public void Set(string name, string text)
        {
            P.Set(name, text);
            Idle();
        }

        /// <summary>Answers the next action sheet with the choice, then taps.</summary>
        public void Choose(string choice, string tap)
        {
            // The choice is set before the tap because the tap is what opens the action sheet.
            P.NextActionSheetChoice = choice;
            Tap(tap);
        }

        public T Find<T>(string name) where T : Element => (T)P.Find(name);

        public static System.Collections.Generic.IEnumerable<Element> Walk(Element root) => HeadlessPlatform.Walk(root, false);

        public T Get<T>(Func<T> read) => P.Run(read);

        public string[] Texts() => P.Texts().ToArray();

        public bool Shows(string text) => Texts().Any(t => t.Contains(text));

        public T Page<T>() where T : Page
        {
            // Polls for up to 30 seconds until the top page is of type T; the failure message
            // names the page that is on top instead.
            Assert.True(P.WaitFor(() => P.TopPage is T, TimeSpan.FromSeconds(30)), "page " + typeof(T).Name + " not shown; on " + P.TopPage?.GetType().Name);
            return (T)P.TopPage;
        }

        public void AssertAlert(string text, int seconds = 20)
        {
            // On timeout the message lists everything the platform wrote out, to show what
            // appeared instead.
            Assert.True(P.WaitFor(() => Alerted(text), TimeSpan.FromSeconds(seconds)),
                "no alert '" + text + "'; seen: " + string.Join(" | ", P.Output));
        }

        /// <summary>
        /// Matches by substring of the alert message; an alert with no message never matches.
        /// </summary>
        public bool Alerted(string text) => P.Alerts.Any(a => a.Message != null && a.Message.Contains(text));

        public Views.HomeView Login(string password = "1234")
        {
            Set("EntPass", password);
            Tap("BtnAccess");
            var home = Page<Views.HomeView>();
            Idle();
            return home;
        }

        /// <summary>Calls the back-office replacement directly and answers its JSON.</summary>
        public JsonNode Call(string path, object body = null)
        {
            using (var client = new HttpClient())
            {
                var content = new StringContent(body == null ? "" : System.Text.Json.JsonSerializer.Serialize(body), Encoding.UTF8, "application/json");
                var answer = client.PostAsync("http://" + Url + "/WebApi/api/" + path, content).Result;
                return JsonNode.Parse(answer.Content.ReadAsStringAsync().Result);
            }
        }

        /// <summary>
        /// The cast assumes that the answer's Result is a JSON array.
        /// </summary>
        public JsonArray OpenOrders(int user = 1) => (JsonArray)Call("order/getorders?userid=" + user)["Result"];

        static int FreePort()
        {
            // Port 0 lets the system pick a free port; the port is released again before the
            // server binds it.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        static Process StartServer(int port)
        {
            var dir = new DirectoryInfo(AppContext.BaseDirectory);
            // Walks up from the test binaries to the folder holding the solution file, under which
            // the stub web API is built.
            while (!File.Exists(Path.Combine(dir.FullName, "ComanderoMovil.sln")))
                dir = dir.Parent;
            // The configuration is chosen by whether the test's own path contains a /Release/
            // segment.
            var configuration = AppContext.BaseDirectory.Contains("/Release/") ? "Release" : "Debug";
            var dll = Path.Combine(dir.FullName, "stubs", "ComanderoWebApi", "bin", configuration, "net10.0", "ComanderoWebApi.dll");
            var process = Process.Start(new ProcessStartInfo("dotnet", "\"" + dll + "\" --urls http://127.0.0.1:" + port) { RedirectStandardOutput = true, RedirectStandardError = true });
            // Both output streams are redirected and read with empty handlers, so the server never
            // blocks on a full pipe.
            process.OutputDataReceived += (s, e) => { };
            process.ErrorDataReceived += (s, e) => { };
            process.BeginOutputReadLine();
            process.BeginErrorReadLine();
            var started = Stopwatch.StartNew();
            while (true)
            {
                // Tries a TCP connect every 100 ms until the server listens; after 30 seconds the
                // filter no longer matches and the SocketException escapes.
                try
                {
                    using (new TcpClient("127.0.0.1", port))
                        return process;
                }
                catch (SocketException) when (started.Elapsed < TimeSpan.FromSeconds(30))
                {
                    System.Threading.Thread.Sleep(100);
                }
            }
        }
    }
}
