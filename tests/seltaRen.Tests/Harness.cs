using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Windows.Forms;
using CatalogServer;
using Xunit;

namespace seltaRen.Tests
{
    /// <summary>The catalog server stand-in, in this process on a free loopback port.</summary>
    public sealed class TestServer : IDisposable
    {
        public readonly Server Server;
        public readonly string Url, StateDir, Prefix;

        public TestServer()
        {
            StateDir = Path.Combine(Path.GetTempPath(), "seltaren-server-" + Guid.NewGuid().ToString("N"));
            Server = new Server(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data"), StateDir);
            Prefix = FreePrefix();
            Server.Start(Prefix);
            Url = Prefix + "catman/upload.phtml";
        }

        /// <summary>An http prefix on a free loopback port.</summary>
        public static string FreePrefix()
        {
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return "http://127.0.0.1:" + port + "/";
        }

        public void Dispose()
        {
            Server.Stop();
        }
    }

    internal static class Session
    {
        public static object Call(object target, string method, params object[] args)
        {
            try
            {
                return target.GetType().GetMethod(method, BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance).Invoke(target, args);
            }
            catch (TargetInvocationException e)
            {
                throw e.InnerException;
            }
        }

        public static T Field<T>(object target, string name)
        {
            return (T)target.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Public).GetValue(target);
        }

        /// <summary>Settings as the program makes them at a start with a language chosen before.</summary>
        public static Settings Start(TestServer server)
        {
            // as Startup.Main does: the forms' worker threads set controls directly
            Control.CheckForIllegalCrossThreadCalls = false;
            // as start.sh does: the explorer stand-in on the PATH
            if (!Environment.GetEnvironmentVariable("PATH").Contains("stubs/explorer"))
                Environment.SetEnvironmentVariable("PATH", Path.Combine(TestHome.Repository, "stubs", "explorer") + ":" + Environment.GetEnvironmentVariable("PATH"));
            TestHome.Fresh();
            Directory.CreateDirectory(Path.Combine(TestHome.Config, "catman"));
            File.WriteAllText(Path.Combine(TestHome.Config, "catman", "epu.ini"), "[Language]\nLanguage=de\n");
            Settings settings = new Settings(new string[0]);
            settings.m_uploadURL = server.Url;
            settings.m_workFolder = Path.Combine(TestHome.Data, "work-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(settings.m_workFolder);
            Globals.LoadRessources(typeof(Login), "seltaRen.Resources");
            return settings;
        }

        /// <summary>
        /// The login steps of Login.getPartnerInfos, through the Login form's own methods: version,
        /// info, open transactions and the template and eClass downloads. Returns the error or null.
        /// </summary>
        public static string LogIn(Settings settings, string user, string password)
        {
            Login login = new Login(null, settings);
            Field<TextBox>(login, "tbUsername").Text = user;
            Field<TextBox>(login, "tbPassword").Text = password;
            Call(login, "getCatmanVersion");
            if (!(bool)Call(login, "loginUser", ""))
                return Field<Label>(login, "lStatus").Text;
            string error = Login.getOpenTransactions(settings);
            if (error != null)
                return error;
            System.Collections.Hashtable files = (System.Collections.Hashtable)Call(login, "checkFiles");
            Field<ProgressBar>(login, "progressBar").Maximum = files.Count;
            if (!(bool)Call(login, "updateFiles", files))
                return Field<Label>(login, "lStatus").Text;
            return null;
        }

        /// <summary>The login window, with a seltaRen.ini that names the work folder.</summary>
        public static Login LoginWindow(Settings settings)
        {
            File.WriteAllText(Path.Combine(TestHome.Config, "catman", "seltaRen.ini"), "<INIT_FILE><WORKING_PATH>" + settings.m_workFolder + "</WORKING_PATH></INIT_FILE>");
            return new Login(null, settings);
        }

        public static Settings LoggedIn(TestServer server, string user, string password)
        {
            Settings settings = Start(server);
            Assert.Null(LogIn(settings, user, password));
            return settings;
        }

        public static PartnerDefinition Partner(Settings settings, string name)
        {
            return settings.m_catalogPartner.Cast<PartnerDefinition>().First(p => p.m_name == name);
        }
    }

    /// <summary>Drives modal forms the way a user does, from a timer on the UI thread.</summary>
    internal static class Ui
    {
        public static T Form<T>() where T : Form
        {
            return Application.OpenForms.OfType<T>().LastOrDefault(f => f.Visible && f.IsHandleCreated && !f.IsDisposed);
        }

        public static T Control<T>(Form form, string name) where T : Control
        {
            return (T)form.Controls.Find(name, true).First();
        }

        /// <summary>The text of a message box (a form of Mono's that draws its text itself).</summary>
        public static string MessageText(Form box)
        {
            return string.Join(" ", box.GetType().GetFields(BindingFlags.NonPublic | BindingFlags.Instance)
                .Where(f => f.FieldType == typeof(string)).Select(f => (string)f.GetValue(box)));
        }

        /// <summary>
        /// Runs action while closing every message box it shows, or clicking its button answer;
        /// returns their texts.
        /// </summary>
        public static List<string> Answering(Action action, string answer = null)
        {
            List<string> texts = new List<string>();
            Timer timer = new Timer { Interval = 100 };
            timer.Tick += (s, e) =>
            {
                foreach (Form box in Application.OpenForms.Cast<Form>().Where(f => f.Visible && f.GetType().Name == "MessageBoxForm").ToList())
                {
                    texts.Add(MessageText(box));
                    if (answer == null)
                        box.Close();
                    else
                        box.Controls.OfType<Button>().First(b => b.Text == answer).PerformClick();
                }
            };
            timer.Start();
            try
            {
                action();
            }
            finally
            {
                timer.Stop();
            }
            return texts;
        }

        /// <summary>
        /// Runs action with the cross-thread check that .NET applies, which the program turns off:
        /// a worker thread that touches a window then throws.
        /// </summary>
        public static void CheckingThreads(Action action)
        {
            System.Windows.Forms.Control.CheckForIllegalCrossThreadCalls = true;
            try
            {
                action();
            }
            finally
            {
                System.Windows.Forms.Control.CheckForIllegalCrossThreadCalls = false;
            }
        }

        /// <summary>
        /// Clicks the button after the current timer tick, so that a modal form it opens does not
        /// hold up the next steps.
        /// </summary>
        public static void Click(Form form, string name)
        {
            Button button = Control<Button>(form, name);
            form.BeginInvoke(new Action(() => button.PerformClick()));
        }

        /// <summary>
        /// Runs start, which shows a modal form, and meanwhile tries each step in turn every
        /// 100 ms until it returns true. When all are done, the open forms are hidden, which ends
        /// their ShowDialog calls.
        /// </summary>
        public static void Drive(Action start, int seconds, params Func<bool>[] steps)
        {
            int next = 0;
            DateTime end = DateTime.Now.AddSeconds(seconds);
            Exception failure = null;
            Timer timer = new Timer { Interval = 100 };
            timer.Tick += (s, e) =>
            {
                try
                {
                    if (next < steps.Length && steps[next]())
                        next++;
                }
                catch (Exception ex)
                {
                    failure = ex;
                    next = steps.Length;
                }
                if (next >= steps.Length || DateTime.Now > end)
                {
                    timer.Stop();
                    foreach (Form f in Application.OpenForms.Cast<Form>().Reverse().ToList())
                        f.Hide();
                }
            };
            timer.Start();
            try
            {
                start();
            }
            finally
            {
                timer.Stop();
                timer.Dispose();
            }
            // the form may have closed by itself after the last action
            while (failure == null && next < steps.Length && steps[next]())
                next++;
            if (failure != null)
                throw failure;
            Assert.True(next >= steps.Length, "step " + (next + 1) + " of " + steps.Length + " did not happen in time");
        }
    }

    /// <summary>
    /// The program (seltaRen.exe) in a process of its own, as start.sh runs it, with its config and
    /// data folders in a new home: epu.ini names the server and the language, seltaRen.ini the
    /// work folder. Its windows are found and clicked on the X display with xdotool.
    /// </summary>
    internal static class ProgramProcess
    {
        public static Process Start(TestServer server, string language, string arguments)
        {
            string home = Path.Combine(Path.GetTempPath(), "home-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Path.Combine(home, "config", "catman"));
            File.WriteAllText(Path.Combine(home, "config", "catman", "epu.ini"), "[Upload]\nURL=" + server.Url + "\n[Language]\nLanguage=" + language + "\n");
            File.WriteAllText(Path.Combine(home, "config", "catman", "seltaRen.ini"),
                "<?xml version=\"1.0\" encoding=\"utf-8\"?><INIT_FILE><WORKING_PATH>" + Path.Combine(home, "work") + "</WORKING_PATH><IMAGE_TYPE>(jpg|png)$</IMAGE_TYPE></INIT_FILE>");
            ProcessStartInfo start = new ProcessStartInfo("mono", "seltaRen.exe " + arguments);
            start.WorkingDirectory = AppDomain.CurrentDomain.BaseDirectory;
            start.UseShellExecute = false;
            start.EnvironmentVariables["XDG_CONFIG_HOME"] = Path.Combine(home, "config");
            start.EnvironmentVariables["XDG_DATA_HOME"] = Path.Combine(home, "data");
            start.EnvironmentVariables["MONO_IOMAP"] = "all";
            start.RedirectStandardOutput = true;
            Process program = Process.Start(start);
            program.OutputDataReceived += (s, e) => { };
            program.BeginOutputReadLine();
            return program;
        }

        /// <summary>Whether a window whose name matches shows on the X display.</summary>
        public static bool Shows(string name)
        {
            return Xdotool("search --onlyvisible --name \"" + name + "\"");
        }

        /// <summary>Waits up to a minute until a window whose name matches shows.</summary>
        public static bool WaitFor(string name)
        {
            for (DateTime end = DateTime.Now.AddSeconds(60); DateTime.Now < end; System.Threading.Thread.Sleep(500))
                if (Shows(name))
                    return true;
            return false;
        }

        public static void Click(string name)
        {
            Xdotool("search --onlyvisible --name \"" + name + "\" mousemove --window %1 5 5 click 1");
        }

        private static bool Xdotool(string arguments)
        {
            using (Process xdotool = Process.Start(new ProcessStartInfo("xdotool", arguments) { UseShellExecute = false, RedirectStandardOutput = true }))
            {
                xdotool.StandardOutput.ReadToEnd();
                xdotool.WaitForExit();
                return xdotool.ExitCode == 0;
            }
        }
    }
}

namespace seltaRen.Tests
{
    internal static class Jobs
    {
        /// <summary>The job list as the menu loads it (selriToProgressBar, mode jobdata).</summary>
        public static Menu Load(Settings settings)
        {
            Menu menu = new Menu(null, settings);
            DateTime shown = DateTime.MaxValue;
            Ui.Drive(() => menu.ShowDialog(), 60,
                () => { shown = DateTime.Now; return true; },
                () => Loaded(menu, shown));
            return menu;
        }

        /// <summary>
        /// Loaded, a second or more after the job list showed: the loads its filters start come
        /// after the first one.
        /// </summary>
        public static bool Loaded(Menu menu, DateTime shown)
        {
            return DateTime.Now > shown.AddSeconds(1) && Loaded(menu);
        }

        /// <summary>The menu has loaded its jobs and no progress window is showing.</summary>
        public static bool Loaded(Menu menu)
        {
            return menu.m_initComplete && !Application.OpenForms.OfType<selriToProgressBar>().Any(f => f.Visible);
        }

        public static Job Find(Settings settings, string id)
        {
            return Load(settings).m_jobs.Single(j => j.m_id == id);
        }
    }
}
