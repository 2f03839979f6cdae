using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows.Forms;
using CalleLioPresenter.UCB;
using UcbServerStub;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Presenter.Tests
{
    /// <summary>
    /// The conference server stand-in, run in the test process, and what it prints.
    /// </summary>
    public sealed class Server : IDisposable
    {
        static readonly Tee printed = new Tee(Console.Out);
        public readonly int Port = FreePort();
        public readonly string Frames = Path.Combine(Path.GetTempPath(), "presenter-frames-" + Guid.NewGuid().ToString("N"));
        readonly UcbServer server;

        static Server()
        {
            Console.SetOut(printed);
        }

        public Server(string version = "1.0.0.0", string minVersion = "1.0.0.0")
        {
            server = new UcbServer(Port, "Weekly sync", version, minVersion, Frames);
            server.Start();
        }

        public static int FreePort()
        {
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        public string Link(string conference, string user = "ann", string sharingType = "desktop")
        {
            return "presenter:server=" + Uri.EscapeDataString("http://127.0.0.1:" + Port) + "&userid=" + user +
                "&conferenceid=" + conference + "&sharingtype=" + sharingType;
        }

        /// <summary>
        /// Points UCBCommands at this server, as the launch link does.
        /// </summary>
        public void Join(string conference, string user = "ann", string sharingType = "desktop")
        {
            UCBCommands.HandleLaunchString(Link(conference, user, sharingType));
        }

        /// <summary>
        /// The lines the server printed for a conference.
        /// </summary>
        public static string Printed(string conference)
        {
            StringBuilder lines = new StringBuilder();
            string text;
            lock (printed)
                text = printed.ToString();
            foreach (string line in text.Split('\n'))
                if (line.Contains(" conf=" + conference + " "))
                    lines.AppendLine(line);
            return lines.ToString();
        }

        public void Dispose()
        {
            server.Stop();
        }

        /// <summary>
        /// Keeps what is printed and passes it on.
        /// </summary>
        sealed class Tee : StringWriter
        {
            readonly TextWriter original;

            public Tee(TextWriter original)
            {
                this.original = original;
            }

            public override void Write(char value)
            {
                lock (this) { base.Write(value); original.Write(value); }
            }

            public override void Write(char[] buffer, int index, int count)
            {
                lock (this) { base.Write(buffer, index, count); original.Write(buffer, index, count); }
            }

            public override void Write(string value)
            {
                lock (this) { base.Write(value); original.Write(value); }
            }
        }
    }

    /// <summary>
    /// A server that answers every call with what the test gives, and keeps the paths it was asked.
    /// </summary>
    public sealed class FakeServer : IDisposable
    {
        public readonly string Url = "http://127.0.0.1:" + Server.FreePort();
        public readonly StringBuilder Asked = new StringBuilder();
        readonly HttpListener listener = new HttpListener();

        public FakeServer(Func<string, Tuple<int, string>> answer, int delay = 0)
        {
            listener.Prefixes.Add(Url + "/");
            listener.Start();
            new Thread(() =>
            {
                while (listener.IsListening)
                {
                    HttpListenerContext context;
                    try { context = listener.GetContext(); } catch { return; }
                    lock (Asked) Asked.AppendLine(context.Request.Url.AbsolutePath);
                    Tuple<int, string> reply = answer(context.Request.Url.AbsolutePath);
                    Thread.Sleep(delay);
                    byte[] body = Encoding.UTF8.GetBytes(reply.Item2);
                    try
                    {
                        context.Response.StatusCode = reply.Item1;
                        context.Response.OutputStream.Write(body, 0, body.Length);
                        context.Response.Close();
                    }
                    catch { }
                }
            }) { IsBackground = true }.Start();
        }

        public void Dispose()
        {
            listener.Close();
        }
    }

    static class Wait
    {
        /// <summary>
        /// Reports an exception that reaches a form's message loop, as Program does, in place of
        /// Mono ending the test process.
        /// </summary>
        static Wait()
        {
            Application.ThreadException += (sender, e) => Console.Error.WriteLine(e.Exception);
        }

        public static void For(Func<bool> condition, int seconds = 20)
        {
            Stopwatch watch = Stopwatch.StartNew();
            while (!condition())
            {
                Assert.True(watch.Elapsed.TotalSeconds < seconds, "timed out");
                Thread.Sleep(100);
            }
        }

        /// <summary>
        /// Runs a form's message loop on a thread of its own, as Program does.
        /// </summary>
        public static Thread RunForm(Func<Form> create, out Form form)
        {
            Form created = null;
            Thread thread = new Thread(() =>
            {
                created = create();
                Application.Run(created);
            });
            thread.SetApartmentState(ApartmentState.STA);
            thread.IsBackground = true;
            thread.Start();
            For(() => created != null && created.IsHandleCreated && created.Visible);
            form = created;
            return thread;
        }

        /// <summary>
        /// Calls a form's method on its own thread, as its controls' events do.
        /// </summary>
        public static object Call(Control control, string method, params object[] arguments)
        {
            return control.Invoke(new Func<object>(() => Find(control, method).Invoke(control, arguments)));
        }

        static System.Reflection.MethodInfo Find(object target, string method)
        {
            for (Type type = target.GetType(); type != null; type = type.BaseType)
            {
                System.Reflection.MethodInfo found = type.GetMethod(method, System.Reflection.BindingFlags.Instance |
                    System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.DeclaredOnly);
                if (found != null)
                    return found;
            }
            return null;
        }

        public static T Field<T>(object target, string name)
        {
            return (T)target.GetType().GetField(name, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(target);
        }

        /// <summary>
        /// Waits until every capture loop that FrameThread started since the log had the given
        /// length has finished, past its last call to the server, or has found the frame gone.
        /// </summary>
        public static void CaptureEnded(int logLength)
        {
            For(() =>
            {
                string log = LogText().Substring(logLength);
                return Regex.Matches(log, "CaptureRectWithCursor started").Count <=
                    Regex.Matches(log, "CaptureRectWithCursor Finished").Count + Regex.Matches(log, "Main Window Not Visible").Count;
            });
        }

        /// <summary>
        /// Today's log that Log.cs writes.
        /// </summary>
        public static string LogText()
        {
            ScreenshotCaptureWithMouse.Log.WriteLine("test reads the log");
            string path = Directory.GetFiles(Environment.GetEnvironmentVariable("LocalAppData"),
                "Presenter_" + DateTime.Now.ToString("yyMMdd") + ".log", SearchOption.AllDirectories)[0];
            using (FileStream stream = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            using (StreamReader reader = new StreamReader(stream))
                return reader.ReadToEnd();
        }
    }
}
