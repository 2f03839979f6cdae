/*
 * Starts the presenter. It logs the joined arguments, limits outgoing TLS to versions 1.1 and 1.2,
 * and installs a certificate check and exception handlers. Depending on the arguments it then
 * either acts on a copy that is already running or starts a sharing session. On the session path,
 * UCBCommands reads the launch string, the UI culture is chosen, the splash is shown, and window
 * sharing asks for an application before the capture form runs.
 */
namespace Presenter
{
    using ScreenshotCaptureWithMouse;
    using ScreenshotCaptureWithMouse.Forms;
    using System;
    using System.Globalization;
    using System.Net;
    using System.Net.Security;
    using System.Security.Cryptography.X509Certificates;
    using System.Text;
    using System.Threading;
    using System.Windows.Forms;
    using CalleLioPresenter.UCB;

    internal static class Program
    {
        /// <summary>
        /// Receives exceptions from the UI thread; these are routed here because the mode is set to
        /// CatchException. It reports the error, then ends the message loop.
        /// </summary>
        private static void FormExceptionHandler(object sender, ThreadExceptionEventArgs e)
        {
            GenericExceptionHandler(e.Exception);
            Application.Exit();
        }

        /// <summary>
        /// Takes an object because the AppDomain handler supplies ExceptionObject typed as object.
        /// The else branch casts it to Exception, so anything that is not a WebException must be an
        /// Exception.
        /// </summary>
        private static void GenericExceptionHandler(object e)
        {
            if (e is WebException)
            {
                MessageBox.Show(NetworkInterface.HTTPRequestManager.HandleWebException((WebException) e));
            }
            else
            {
                Log.WriteLine(e.ToString());
                MessageBox.Show(((Exception) e).Message);
            }
            Log.Close();
        }

        [STAThread]
        private static void Main(string[] args)
        {
            try
            {
                // Each argument is prefixed with a space, so the arguments {"a","b"} give " a b".
                // Later checks search this whole string with Contains.
                string launchString = string.Empty;
                foreach (string arg in args)
                {
                    launchString = launchString + " " + arg;
                }
                Log.WriteLine("args: " + launchString);
                Log.WriteLine("**************** Presenter is started ****************");
                ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls11 |
                    SecurityProtocolType.Tls12;
                // This adds to any callback already set. With a multicast delegate only the last
                // one's result counts, and this one accepts only certificates with no policy errors.
                ServicePointManager.ServerCertificateValidationCallback +=
                    delegate (object sender, X509Certificate cert, X509Chain chain, SslPolicyErrors sslPolicyErrors)
                    {
                        return sslPolicyErrors == SslPolicyErrors.None;
                    };
                Application.ThreadException += new ThreadExceptionEventHandler(Program.FormExceptionHandler);
                // Must run before any window is created, as must the two rendering calls below.
                Application.SetUnhandledExceptionMode(UnhandledExceptionMode.CatchException);
                AppDomain.CurrentDomain.UnhandledException += new UnhandledExceptionEventHandler(Program.MainExceptionHandler);
                Application.EnableVisualStyles();
                Application.SetCompatibleTextRenderingDefault(false);
                // With no arguments no form is shown and only the log is closed.
                if (args.Length != 0)
                {
                    // If a window titled DalriNor, the sharing frame's title, already exists, this
                    // run only acts on that copy and does not start a new session.
                    IntPtr runningFrame = ST.PInvoke.USER32.FindWindow(null, "DalriNor");
                    if (runningFrame != IntPtr.Zero)
                    {
                        // SC_CLOSE through WM_SYSCOMMAND asks the running copy to close.
                        const uint WM_SYSCOMMAND = 0x112;
                        const int SC_CLOSE = 0xf060;
                        // The title is read into a buffer of 0x100 (256) characters and written to
                        // the console.
                        StringBuilder title = new StringBuilder(0x100);
                        ST.PInvoke.USER32.GetWindowText(runningFrame, title, title.Capacity);
                        Console.WriteLine(title.ToString());
                        // Without "stop" in the arguments, the running copy is left untouched and
                        // this run ends.
                        if (launchString.Contains("stop"))
                        {
                            ST.PInvoke.USER32.PostMessage(runningFrame, WM_SYSCOMMAND, SC_CLOSE, 0);
                        }
                    }
                    else if (launchString.Contains("userid"))
                    {
                        // UCBCommands receives the still-escaped string. Unescaping afterwards
                        // only affects the language lookup below.
                        UCBCommands.HandleLaunchString(launchString);
                        launchString = Uri.UnescapeDataString(launchString);
                        string name;
                        // The language is the text after the last '='. For example, "
                        // --client=endo&userid=5&lang=fr/" gives "fr/", and an empty tail falls
                        // back to "en".
                        if (launchString.IndexOf("--client=endo&") != -1)
                        {
                            string[] parts = launchString.Split(new char[] {
                                '='
                            });
                            name = parts[parts.Length - 1];
                            name = string.IsNullOrEmpty(name) ? "en" : name;
                        }
                        else
                        {
                            name = Thread.CurrentThread.CurrentCulture.TwoLetterISOLanguageName;
                        }
                        // Strips slashes, so "fr/" becomes "fr".
                        name = name.Replace("/", "");
                        // An unknown culture name throws here and is caught by the outer catch.
                        Thread.CurrentThread.CurrentUICulture = new CultureInfo(name);
                        // When the splash sets CloseApp, the run stops before any capture form is
                        // shown.
                        if (RunSplash())
                        {
                            return;
                        }
                        if (UCBCommands.sharingType == UCBCommands.SharingType.window)
                        {
                            // Cancelling this dialog ends the run without a session; full sharing
                            // passes null as the application.
                            SelectApplication form = new SelectApplication();
                            if (form.ShowDialog() == DialogResult.OK)
                            {
                                Application.Run(new sswithMouseForm(UCBCommands.meetingTitle, form.SelectedApp));
                            }
                        }
                        else
                        {
                            Application.Run(new sswithMouseForm(UCBCommands.meetingTitle, null));
                        }
                    }
                }
            }
            catch (Exception exception)
            {
                // Startup errors are logged and shown here instead of going to the handlers.
                Log.WriteLine(exception.ToString());
                MessageBox.Show(exception.Message);
            }
            // Reached after the try or the catch finishes; the early return after the splash skips
            // it.
            Log.Close();
        }

        /// <summary>
        /// Handles exceptions on other threads that reach the AppDomain, using the same reporting.
        /// </summary>
        private static void MainExceptionHandler(object sender, UnhandledExceptionEventArgs e)
        {
            GenericExceptionHandler(e.ExceptionObject);
            Application.Exit();
        }

        /// <summary>
        /// Shows the splash modally and returns its CloseApp flag once it closes.
        /// </summary>
        private static bool RunSplash()
        {
            Splash splash = new Splash();
            splash.ShowDialog();
            return splash.CloseApp;
        }
    }
}
