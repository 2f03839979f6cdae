// Stand-in for the conference server, for running and testing the Presenter on this machine.
// It answers the Presenter's calls from per-conference state (who shares, whether paused), serves
// an installer stand-in for the update check, rebuilds each uploaded frame and writes it as a PNG
// into a folder, and prints a line a request. See ../../../shared/design.md, "Stand-ins".
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.IO.Compression;
using System.Net;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;

namespace UcbServerStub
{
    public class UcbServer
    {
        class Conference { public string Holder; public bool Paused; public uint[] Key; public int Width, Height, Frames; }

        readonly int port;
        readonly string title, version, minVersion, outputFolder;
        readonly Dictionary<string, Conference> conferences = new Dictionary<string, Conference>();
        static readonly string[] Posts = { "/presenter/event", "/screensharing/start", "/screensharing/pause", "/screensharing/stop", "/screensharing/frame" };
        HttpListener listener;
        Thread thread;

        public UcbServer(int port, string title, string version, string minVersion, string outputFolder)
        {
            this.port = port; this.title = title; this.version = version;
            this.minVersion = minVersion; this.outputFolder = outputFolder;
        }

        public void Start()
        {
            Directory.CreateDirectory(outputFolder);
            listener = new HttpListener();
            listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
            listener.Prefixes.Add("http://localhost:" + port + "/");
            listener.Start();
            thread = new Thread(Serve) { IsBackground = true, Name = "ucb-server" };
            thread.Start(listener);
        }

        public void Stop()
        {
            var l = listener;
            listener = null;
            if (l == null) return;
            l.Close();
            thread.Join(5000);
        }

        // One request at a time, so the conference state needs no lock.
        void Serve(object state)
        {
            var l = (HttpListener)state;
            while (true)
            {
                HttpListenerContext ctx;
                try { ctx = l.GetContext(); }
                catch (Exception) { return; } // Stop()
                try { Handle(ctx); }
                catch (Exception e) { Print("request failed: " + e); try { ctx.Response.Abort(); } catch { } }
            }
        }

        void Handle(HttpListenerContext ctx)
        {
            var req = ctx.Request;
            string raw = req.RawUrl;
            int q = raw.IndexOf('?');
            string path = q < 0 ? raw : raw.Substring(0, q);
            var query = ParseQuery(q < 0 ? "" : raw.Substring(q + 1));
            string user = Get(query, "userid"), conf = Get(query, "conferenceid");
            if (req.HttpMethod == "POST" && req.Headers["Content-Length"] == null && req.Headers["Transfer-Encoding"] == null)
            {   // Mono's HttpListener has already answered this one itself, and closed the response.
                Print(string.Format("POST {0} user={1} conf={2} -> 411 Length Required (sent by Mono's HttpListener: a POST needs a Content-Length, 0 for no body)", path, user, conf));
                return;
            }
            byte[] body;
            using (var ms = new MemoryStream()) { req.InputStream.CopyTo(ms); body = ms.ToArray(); }

            int status = 200;
            string text = "OK", note = null, type = "text/plain; charset=utf-8";
            byte[] bytes = null;
            bool get = path == "/presenter/sharinginfo" || path == "/presenter/version" || path == "/presenter/installer/Presenter.msi";
            bool known = get || Array.IndexOf(Posts, path) >= 0;
            Conference c = null;
            if (conf != null && !conferences.TryGetValue(conf, out c)) conferences[conf] = c = new Conference();

            if (!known) { status = 404; text = "Not found"; }
            else if (req.HttpMethod != (get ? "GET" : "POST")) { status = 405; text = "Method not allowed"; }
            else if (path == "/presenter/installer/Presenter.msi")
            {
                bytes = Encoding.UTF8.GetBytes("Presenter installer stand-in " + version + "\n");
                type = "application/octet-stream";
                text = bytes.Length + " bytes";
            }
            else if (user == null || conf == null) { status = 400; text = "userid and conferenceid are required"; }
            else switch (path)
            {
                case "/presenter/sharinginfo":
                    text = "title=" + Uri.EscapeDataString(title);
                    break;
                case "/presenter/event":
                    string ev = Get(query, "event");
                    note = ev == "started" ? "presenter started event" : "unknown event " + ev;
                    break;
                case "/presenter/version":
                    string host = req.Headers["Host"] ?? req.Url.Authority;
                    text = "version=" + Uri.EscapeDataString(version) + "&minversion=" + Uri.EscapeDataString(minVersion)
                        + "&installer=" + Uri.EscapeDataString("http://" + host + "/presenter/installer/Presenter.msi");
                    note = "asked by version " + Get(query, "version");
                    break;
                case "/screensharing/start":
                    if (c.Holder != null && c.Holder != user)
                    {
                        status = 409; text = "ScreenSharing already in progress"; note = "shared by " + c.Holder;
                    }
                    else
                    {
                        note = c.Holder == null ? "now sharing" : c.Paused ? "resumed" : "was already sharing";
                        c.Holder = user; c.Paused = false;
                    }
                    break;
                case "/screensharing/pause":
                    if (c.Holder != user) { status = 409; text = "Not sharing"; note = "shared by " + (c.Holder ?? "nobody"); }
                    else { c.Paused = true; note = "paused"; }
                    break;
                case "/screensharing/stop":
                    note = c.Holder == null ? "nobody was sharing" : "ended the share of " + c.Holder;
                    c.Holder = null; c.Paused = false;
                    break;
                case "/screensharing/frame":
                    text = Frame(c, conf, user, body, Get(query, "keyframe"), out note);
                    break;
            }

            // Printed before the answer goes out, so the line is there once the caller has its answer.
            Print(string.Format("{0} {1} user={2} conf={3} -> {4} {5}{6}", req.HttpMethod, path, user, conf,
                status, text, note == null ? "" : " (" + note + ")"));
            bytes = bytes ?? Encoding.UTF8.GetBytes(text);
            var res = ctx.Response;
            res.StatusCode = status;
            res.ContentType = type;
            res.ContentLength64 = bytes.Length;
            res.OutputStream.Write(bytes, 0, bytes.Length);
            res.Close();
        }

        string Frame(Conference c, string conf, string user, byte[] body, string keyQuery, out string note)
        {
            note = null;
            if (c.Holder == null) { note = "nobody is sharing"; return "ERROR&code=800"; }
            if (c.Holder != user)
            {
                note = "shared by " + c.Holder;
                return "ERROR&code=800&event_type=EndScreenSharing&from_name=" + Uri.EscapeDataString(c.Holder);
            }
            try
            {
                if (body.Length < 12) throw new InvalidDataException("packet of " + body.Length + " bytes, shorter than its header");
                uint kind = BitConverter.ToUInt32(body, 0), size = BitConverter.ToUInt32(body, 4), length = BitConverter.ToUInt32(body, 8);
                if (length != body.Length - 12)
                    throw new InvalidDataException("header says " + length + " data bytes, packet has " + (body.Length - 12));
                var data = new MemoryStream(body, 12, (int)length);
                uint[] pixels;
                if (kind == 1)
                {
                    using (var bmp = new Bitmap(data)) { c.Width = bmp.Width; c.Height = bmp.Height; pixels = ReadPixels(bmp); }
                    c.Key = pixels;
                }
                else if (kind == 0)
                {
                    if (c.Key == null) throw new InvalidDataException("delta without a key frame");
                    byte[] rle;
                    using (var inflate = new DeflateStream(data, CompressionMode.Decompress))
                    using (var ms = new MemoryStream()) { inflate.CopyTo(ms); rle = ms.ToArray(); }
                    if (rle.Length != size || rle.Length % 8 != 0)
                        throw new InvalidDataException("inflated to " + rle.Length + " bytes, header says " + size + ", runs are 8 bytes");
                    pixels = new uint[c.Key.Length];
                    long at = 0;
                    for (int i = 0; i < rle.Length; i += 8)
                    {
                        uint count = BitConverter.ToUInt32(rle, i), value = BitConverter.ToUInt32(rle, i + 4);
                        if (at + count > pixels.Length) { at += count; continue; }
                        for (uint k = 0; k < count; k++, at++) pixels[at] = c.Key[at] ^ value;
                    }
                    if (at != pixels.Length)
                        throw new InvalidDataException("runs give " + at + " pixels, key frame has " + pixels.Length);
                }
                else throw new InvalidDataException("unknown frame kind " + kind);

                string file = Path.Combine(outputFolder, string.Format("{0}-{1:D5}.png", SafeName(conf), ++c.Frames));
                WritePixels(pixels, c.Width, c.Height, file);
                note = string.Format("{0} {1}x{2}{3}{4} -> {5}", kind == 1 ? "key frame" : "delta", c.Width, c.Height,
                    c.Paused ? ", while paused" : "", keyQuery == (kind == 1 ? "1" : "0") ? "" : ", but keyframe=" + keyQuery, file);
                return "OK";
            }
            catch (Exception e) when (e is InvalidDataException || e is ArgumentException)
            {
                note = e.Message;
                return "ERROR&code=900";
            }
        }

        static uint[] ReadPixels(Bitmap bmp)
        {
            int w = bmp.Width, h = bmp.Height;
            var pixels = new uint[w * h];
            var row = new byte[w * 4];
            var d = bmp.LockBits(new Rectangle(0, 0, w, h), ImageLockMode.ReadOnly, PixelFormat.Format32bppArgb);
            try
            {
                for (int y = 0; y < h; y++)
                {
                    Marshal.Copy(d.Scan0 + y * d.Stride, row, 0, row.Length);
                    Buffer.BlockCopy(row, 0, pixels, y * row.Length, row.Length);
                }
            }
            finally { bmp.UnlockBits(d); }
            return pixels;
        }

        static void WritePixels(uint[] pixels, int w, int h, string file)
        {
            using (var bmp = new Bitmap(w, h, PixelFormat.Format32bppArgb))
            {
                var row = new byte[w * 4];
                var d = bmp.LockBits(new Rectangle(0, 0, w, h), ImageLockMode.WriteOnly, PixelFormat.Format32bppArgb);
                try
                {
                    for (int y = 0; y < h; y++)
                    {
                        Buffer.BlockCopy(pixels, y * row.Length, row, 0, row.Length);
                        Marshal.Copy(row, 0, d.Scan0 + y * d.Stride, row.Length);
                    }
                }
                finally { bmp.UnlockBits(d); }
                bmp.Save(file, ImageFormat.Png);
            }
        }

        static Dictionary<string, string> ParseQuery(string query)
        {
            var d = new Dictionary<string, string>();
            foreach (string pair in query.Split('&'))
            {
                if (pair.Length == 0) continue;
                int eq = pair.IndexOf('=');
                d[Unescape(eq < 0 ? pair : pair.Substring(0, eq))] = eq < 0 ? "" : Unescape(pair.Substring(eq + 1));
            }
            return d;
        }

        static string Unescape(string s) => Uri.UnescapeDataString(s.Replace('+', ' '));

        static string Get(Dictionary<string, string> d, string key) => d.TryGetValue(key, out string v) ? v : null;

        static string SafeName(string s)
        {
            foreach (char ch in Path.GetInvalidFileNameChars()) s = s.Replace(ch, '_');
            return s;
        }

        static void Print(string line)
        {
            lock (Console.Out) { Console.WriteLine(line); Console.Out.Flush(); }
        }
    }

    static class Program
    {
        static int Main(string[] args)
        {
            if (args.Length != 5 || !int.TryParse(args[0], out int port) || !IsVersion(args[2]) || !IsVersion(args[3]))
            {
                Console.Error.WriteLine("usage: ucb-server.exe <port> <meeting title> <current version> <minimum version> <frames output folder>"
                    + "\n  (versions are a.b.c.d)");
                return 2;
            }
            try { new UcbServer(port, args[1], args[2], args[3], args[4]).Start(); }
            catch (Exception e) { Console.Error.WriteLine("ucb-server: cannot listen on port " + port + ": " + e.Message); return 1; }
            Console.WriteLine("ucb-server stand-in listening on http://127.0.0.1:{0}/ and http://localhost:{0}/, frames into {1}",
                port, Path.GetFullPath(args[4]));
            Console.Out.Flush();
            Thread.Sleep(Timeout.Infinite);
            return 0;
        }

        static bool IsVersion(string v) => Version.TryParse(v, out Version p) && p.Revision >= 0;
    }
}
