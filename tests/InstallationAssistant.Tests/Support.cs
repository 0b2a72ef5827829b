using System;
using System.Collections.Generic;
using System.Configuration;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using InstallationAssistant.Steps;
using InstallationAssistant.Tool;
using NUnit.Framework;

namespace InstallationAssistant.Tests
{
    [SetUpFixture]
    public class Setup
    {
        [OneTimeSetUp]
        public void Start()
        {
            // The registry of the test run (and of the setup stand-in it starts) stays in the build folder.
            Environment.SetEnvironmentVariable("MONO_REGISTRY_PATH", Path.Combine(TestContext.CurrentContext.TestDirectory, "registry"));
            // Program.Main's first step: the libraries come from the app's embedded copies.
            MethodInfo handler = typeof(Program).GetMethod("CurrentDomain_AssemblyResolve", BindingFlags.NonPublic | BindingFlags.Static);
            AppDomain.CurrentDomain.AssemblyResolve += (ResolveEventHandler)Delegate.CreateDelegate(typeof(ResolveEventHandler), handler);
        }

        [OneTimeTearDown]
        public void Stop()
        {
            foreach (Process server in Stand.Servers)
                server.Kill();
        }
    }

    public static class Stand
    {
        public static readonly List<Process> Servers = new List<Process>();

        public static string Root
        {
            get
            {
                string dir = TestContext.CurrentContext.TestDirectory;
                while (!File.Exists(Path.Combine(dir, "stubs", "server.py")))
                    dir = Path.GetDirectoryName(dir);
                return dir;
            }
        }

        /// <summary>
        /// Starts the download-server stand-in on a free port and points the url setting at it.
        /// </summary>
        public static int StartServer(params string[] options)
        {
            int port = FreePort();
            ProcessStartInfo info = new ProcessStartInfo("python3", "stubs/server.py " + port + " " + string.Join(" ", options))
            {
                WorkingDirectory = Root, UseShellExecute = false, RedirectStandardOutput = true
            };
            Process server = Process.Start(info);
            Servers.Add(server);
            server.StandardOutput.ReadLine();
            SetSetting("url", "http://127.0.0.1:" + port);
            return port;
        }

        public static int FreePort()
        {
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        /// <summary>
        /// Changes an app setting of the test run; null removes it.
        /// </summary>
        public static void SetSetting(string name, string value)
        {
            var map = new ExeConfigurationFileMap { ExeConfigFilename = AppDomain.CurrentDomain.SetupInformation.ConfigurationFile };
            System.Configuration.Configuration config = ConfigurationManager.OpenMappedExeConfiguration(map, ConfigurationUserLevel.None);
            config.AppSettings.Settings.Remove(name);
            if (value != null)
                config.AppSettings.Settings.Add(name, value);
            config.Save();
            ConfigurationManager.RefreshSection("appSettings");
            // Mono keeps the configuration it read first; dropping it makes it read the file again.
            object system = typeof(ConfigurationManager).GetField("configSystem", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
            FieldInfo cached = system.GetType().GetField("cfg", BindingFlags.NonPublic | BindingFlags.Instance);
            if (cached != null)
                cached.SetValue(system, null);
        }

        /// <summary>
        /// Runs the program's entry point, as a user starts it.
        /// </summary>
        public static void RunMain()
        {
            FormAction._closingSemaphore = new Semaphore(1, 1);
            Language.OSLanguage = Language.SupportedLanguages.ENG;
            typeof(Program).GetMethod("Main", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, null);
        }

        public static string ReadLog()
        {
            return File.ReadAllText(Tool.Logging.Log.LogFile);
        }
    }

    /// <summary>
    /// Answers the windows the program opens: a timer on the test's thread hands each open window
    /// to the handler until it reports that it acted on it (true); false leaves the window to the
    /// default answer, null leaves it for now.
    /// </summary>
    public class Answerer : IDisposable
    {
        public readonly List<string> Seen = new List<string>();
        private readonly HashSet<Form> _done = new HashSet<Form>();
        private readonly HashSet<Form> _seen = new HashSet<Form>();
        private readonly System.Windows.Forms.Timer _timer = new System.Windows.Forms.Timer { Interval = 300 };

        public Answerer(Func<Form, bool?> handler)
        {
            _timer.Tick += delegate
            {
                foreach (Form form in Application.OpenForms.Cast<Form>().ToList())
                {
                    if (_done.Contains(form) || !form.Visible)
                        continue;
                    if (_seen.Add(form))
                        Seen.Add(form.GetType().Name);
                    try
                    {
                        bool? handled = handler(form);
                        if (handled == true || (handled == false && Default(form)))
                            _done.Add(form);
                    }
                    catch (Exception ex)
                    {
                        Console.WriteLine("Answerer: " + ex.Message);
                    }
                }
            };
            _timer.Start();
        }

        /// <summary>
        /// Message boxes get OK or Yes, the welcome step Next and the finish step Finish.
        /// </summary>
        public static bool Default(Form form)
        {
            return Click(form, "OK") || Click(form, "Yes") || Click(form, "Next >") || Click(form, "Finish");
        }

        public static bool Click(Form form, string text)
        {
            Button button = All(form).OfType<Button>().FirstOrDefault(b => b.Visible && b.Text.Replace("&", "") == text);
            if (button == null)
                return false;
            form.BeginInvoke(new MethodInvoker(button.PerformClick));
            return true;
        }

        public static T Find<T>(Control parent, string name) where T : Control
        {
            return (T)All(parent).First(c => c.Name == name);
        }

        public static IEnumerable<Control> All(Control parent)
        {
            foreach (Control child in parent.Controls)
            {
                yield return child;
                foreach (Control grandChild in All(child))
                    yield return grandChild;
            }
        }

        public void Dispose()
        {
            _timer.Dispose();
        }
    }
}
