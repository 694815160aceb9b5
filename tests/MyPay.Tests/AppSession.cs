using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Xml.Linq;
using MyPay.Core.API;
using Stubs.Device;
using Xunit;

namespace MyPay.Tests
{
    /// <summary>
    /// The app on the stand-in device against the payroll server stand-in, as the README starts
    /// them: one server for the test run on a free port of this machine, its data reset for each
    /// session, the app's BaseUrl setting pointing at it, and a fresh device per session.
    /// </summary>
    public sealed class AppSession : IDisposable
    {
        static readonly Lazy<string> Server = new Lazy<string>(StartServer);
        static readonly HttpClient Http = new HttpClient();

        readonly string _dataFolder = Path.Combine(Path.GetTempPath(), "mypay-device-" + Guid.NewGuid().ToString("N"));

        public AppSession()
        {
            Http.PostAsync(ServerUrl + "/standin/reset", null).Result.EnsureSuccessStatusCode();
            ConfigurationManager.ReadSettingsFromXml(XDocument.Parse(
                $"<configuration><appSettings><add key=\"BaseUrl\" value=\"{ServerUrl}\"/></appSettings></configuration>"));
            ApiRequest.BaseUrl = null;
            ApiRequest.Token = null;
            ApiRequest.MfaToken = null;
            Device = new Device(_dataFolder);
        }

        public static string ServerUrl => Server.Value;

        public Device Device { get; private set; }

        /// <summary>The device's data folder (its preferences are under shared_prefs).</summary>
        public string DataFolder => _dataFolder;

        /// <summary>What the server answers on one of its routes, e.g. a stand-in route.</summary>
        public static string Get(string path) => Http.GetStringAsync(ServerUrl + path).Result;

        /// <summary>What the server answers when posted to on one of its routes, e.g. /standin/weblogin.</summary>
        public static string Post(string path) => Http.PostAsync(ServerUrl + path, null).Result.Content.ReadAsStringAsync().Result;

        /// <summary>
        /// Starts the app, accepts the terms and logs in with the seeded user's password, through
        /// the two-factor step the user has, declining the PIN prompt, or with a pin given setting
        /// up that PIN; returns the home screen.
        /// </summary>
        public string SignIn(string username, string password, string pin = null)
        {
            Device.Start();
            Device.Tap("tv_accept");
            Device.Tap("btnAccept");
            return LogIn(username, password, pin);
        }

        /// <summary>Logs in from the login screen as SignIn does.</summary>
        public string LogIn(string username, string password, string pin = null)
        {
            Device.Type("username", username);
            Device.Type("password", password);
            var screen = Device.Tap("login_button");
            if (screen.StartsWith("CodeAuthenticationActivity"))
            {
                foreach (var digit in Get("/standin/totp/" + username))
                {
                    screen = Device.Tap("keypadBtn" + digit);
                }
            }
            else if (screen.StartsWith("MfaDeclarationActivity"))
            {
                Device.Tap("tv_accept");
                screen = Device.Dialog("positive");
            }

            var pinPrompt = screen.Contains("dialog \"Set up PIN\"") || screen.Contains("dialog \"Reset PIN\"");
            if (pinPrompt && pin != null)
            {
                Device.Dialog("positive");
                Device.Type("pinEditText", pin);
                Device.Tap("pinContinueButton");
                Device.Type("pinEditText", pin);
                Assert.Contains("PIN setup is successful", Device.Tap("pinContinueButton"));
                screen = Device.Dialog("positive");
            }
            else if (pinPrompt)
            {
                screen = Device.Dialog("negative");
            }

            Assert.StartsWith("HomeActivity", screen);
            return screen;
        }

        /// <summary>Stops this device and starts the app again on the same data, as after a restart.</summary>
        public string Restart()
        {
            Device.Dispose();
            Device = new Device(_dataFolder);
            return Device.Start();
        }

        public void Dispose()
        {
            Device.Dispose();
            if (Directory.Exists(_dataFolder))
            {
                Directory.Delete(_dataFolder, true);
            }
        }

        static string StartServer()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            var url = $"http://127.0.0.1:{((IPEndPoint)probe.LocalEndpoint).Port}";
            probe.Stop();

            var root = AppContext.BaseDirectory;
            while (!File.Exists(Path.Combine(root, "MyPay.sln")))
            {
                root = Path.GetDirectoryName(root);
            }

            var dll = Directory.GetFiles(Path.Combine(root, "stubs", "PayrollServer", "bin"), "PayrollServer.dll", SearchOption.AllDirectories)
                .OrderByDescending(File.GetLastWriteTimeUtc).First();
            var server = Process.Start(new ProcessStartInfo("dotnet", $"\"{dll}\" --urls {url}")
            {
                WorkingDirectory = Path.GetDirectoryName(dll),
                RedirectStandardOutput = true,
                UseShellExecute = false
            });
            server.BeginOutputReadLine();
            AppDomain.CurrentDomain.ProcessExit += (sender, args) => server.Kill();
            for (var i = 0; i < 100; i++)
            {
                try
                {
                    Http.GetStringAsync(url + "/app/v/1/environment.json").Wait();
                    return url;
                }
                catch (AggregateException)
                {
                    System.Threading.Thread.Sleep(200);
                }
            }

            throw new InvalidOperationException("The payroll server did not start at " + url);
        }
    }
}
