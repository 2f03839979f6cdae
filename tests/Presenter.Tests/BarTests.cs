using System.Drawing;
using System.Net;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows.Forms;
using NetworkInterface;
using ScreenshotCaptureWithMouse;
using ScreenshotCaptureWithMouse.UCB;
using Xunit;

namespace Presenter.Tests
{
    public class BarTests
    {
        static void Click(Form form, string button)
        {
            Button control = Wait.Field<Button>(form, button);
            // PerformClick goes through Invoke so the click, and the handler it fires, run on the
            // form's own thread rather than the test thread.
            form.Invoke(new MethodInvoker(control.PerformClick));
        }

        static void Key(Form form, Keys key)
        {
            Wait.Call(form, "OnKeyUp", new KeyEventArgs(key));
        }

        [Fact]
        public void BarPausesResumesAndStopsTheShareAfterEndingAnothers()
        {
            using (Server server = new Server())
            {
                server.Join("bar");
                HTTPRequestManager.HttpRequest("POST", "http://127.0.0.1:" + server.Port + "/screensharing/start?userid=bob&conferenceid=bar");
                int logLength = Wait.LogText().Length;
                Form form;
                Thread thread = Wait.RunForm(() => new sswithMouseForm("Weekly sync"), out form);
                Wait.For(() => Server.Printed("bar").Contains("(key frame "));
                string printed = Server.Printed("bar");
                Assert.Contains("POST /screensharing/start user=ann conf=bar -> 409", printed);
                Assert.Contains("POST /screensharing/stop user=ann conf=bar -> 200 OK (ended the share of bob)", printed);
                Assert.Contains("POST /screensharing/start user=ann conf=bar -> 200 OK (now sharing)", printed);

                Click(form, "SharingStartPauseButton");
                Wait.For(() => Server.Printed("bar").Contains("POST /screensharing/pause user=ann conf=bar -> 200 OK (paused)"));
                Click(form, "SharingStartPauseButton");
                Wait.For(() => Server.Printed("bar").Contains("POST /screensharing/start user=ann conf=bar -> 200 OK (resumed)"));
                Click(form, "SharingStopButton");
                // Join returns false if the form's thread is still running after 30 seconds, which
                // fails the test.
                Assert.True(thread.Join(30000));
                Assert.Contains("POST /screensharing/stop user=ann conf=bar -> 200 OK (ended the share of ann)", Server.Printed("bar"));
                Assert.False(FrameThread.isCapturing);
                Wait.CaptureEnded(logLength);
            }
        }

        [Fact]
        public void KeysStartClearAndEnd()
        {
            using (Server server = new Server())
            {
                server.Join("keys");
                int logLength = Wait.LogText().Length;
                Form form;
                Thread thread = Wait.RunForm(() => new sswithMouseForm("Weekly sync"), out form);
                Wait.For(() => Server.Printed("keys").Contains("(key frame "));
                Click(form, "SharingStartPauseButton");
                Wait.For(() => Server.Printed("keys").Contains("(paused)"));
                Key(form, Keys.S);
                Assert.True(FrameThread.isPaused);

                PictureBox viewer = Wait.Field<PictureBox>(form, "ssWithMouseViewer");
                // The viewer gets a 4×4 bitmap on the form's thread so that C has an image to
                // clear; the null check then shows that C removed it.
                form.Invoke(new MethodInvoker(() => viewer.Image = new Bitmap(4, 4)));
                Key(form, Keys.C);
                Assert.Null(viewer.Image);

                Click(form, "SharingStartPauseButton");
                Wait.For(() => Server.Printed("keys").Contains("(resumed)"));
                Key(form, Keys.E);
                Assert.True(thread.Join(30000));
                Wait.CaptureEnded(logLength);
                // Each capture loop that found the frame gone stops the share.
                Wait.For(() => Regex.Matches(Server.Printed("keys"), "/screensharing/stop ").Count ==
                    Regex.Matches(Wait.LogText().Substring(logLength), "Main Window Not Visible").Count);
                Assert.Contains("(ended the share of ann)", Server.Printed("keys"));
            }
        }
    }
}
