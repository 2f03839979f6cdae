using System;
using System.Drawing;
using System.Net;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows.Forms;
using CalleLioPresenter.UCB;
using NetworkInterface;
using ScreenshotCaptureWithMouse.Properties;
using ScreenshotCaptureWithMouse.UCB;
using ST.UCB;
using Xunit;

namespace Presenter.Tests
{
    public class ServerAnswerTests
    {
        static void AssertMessage(string response, string code, string message)
        {
            UCBFrameResponse frameResponse = new UCBFrameResponse(response);
            Assert.True(frameResponse.IsError);
            Assert.Equal(code, frameResponse.exception.code);
            // Every error message is the text for its code followed by ", " and the ClosePresenter
            // text.
            Assert.Equal(message + ", " + LocalizableStrings.ClosePresenter, frameResponse.exception.Message);
        }

        [Fact]
        public void ErrorAnswersBecomeMessages()
        {
            Assert.False(new UCBFrameResponse("OK").IsError);
            Assert.False(new UCBFrameResponse("").IsError);
            AssertMessage("ERROR&code=300", "300", LocalizableStrings.UCBErrorMessage300);
            AssertMessage("ERROR&code=800", "800", LocalizableStrings.UCBErrorMessage800);
            // EndMeeting replaces the code 800 text with the conference-ended text.
            // EndScreenSharing keeps the 800 text unless from_name is given; then the message
            // names the other presenter after a newline. An unknown code such as 123 is shown as
            // the code itself.
            AssertMessage("ERROR&code=800&event_type=EndMeeting", "800", LocalizableStrings.ConferenceEndedMessage);
            AssertMessage("ERROR&code=800&event_type=EndScreenSharing", "800", LocalizableStrings.UCBErrorMessage800);
            AssertMessage("ERROR&code=800&event_type=EndScreenSharing&from_name=bob", "800",
                LocalizableStrings.PresenterStoppedSharing + "\nbob " + LocalizableStrings.StartSharing);
            AssertMessage("ERROR&code=123", "123", "123");
        }

        [Fact]
        public void FailedCallsGiveTheServersMessage()
        {
            using (Server server = new Server())
            {
                server.Join("busy", "bob");
                new HTTPRequestManager().StartScreenSharing();
                server.Join("busy", "ann");
                WebException busy = Assert.Throws<WebException>(() => new HTTPRequestManager().PauseScreenSharing());
                Assert.Equal("Not sharing", HTTPRequestManager.HandleWebException(busy));
            }
            // The FakeServer answers every path with status 500 and "ERROR&code=200". The message
            // is then the code 200 text, built as it is for frame answers.
            using (FakeServer fake = new FakeServer(path => Tuple.Create(500, "ERROR&code=200")))
            {
                UCBCommands.serverURL = fake.Url;
                WebException refused = Assert.Throws<WebException>(() => new HTTPRequestManager().StopScreenSharing());
                Assert.Equal(LocalizableStrings.UCBErrorMessage200 + ", " + LocalizableStrings.ClosePresenter, HTTPRequestManager.HandleWebException(refused));
            }
            // With nothing answering this port, HandleWebException falls back to the
            // WebException's own message.
            UCBCommands.serverURL = "http://127.0.0.1:" + Server.FreePort();
            WebException unreachable = Assert.Throws<WebException>(() => new HTTPRequestManager().StopScreenSharing());
            Assert.Equal(unreachable.Message, HTTPRequestManager.HandleWebException(unreachable));
            // serverURL still points at the unreachable port here, and stays so after the test.
            FrameThread.LaunchSharing(null);
            Assert.Throws<WebException>(() => FrameThread.StartSharing()); // the network error, not one of its own
        }

        [Fact]
        public void TimedOutUploadMarksTheLastPacketFailed()
        {
            int timeout = HTTPRequestManager.UploadTimeout;
            // UploadTimeout is static, so the finally block puts the saved value back for the
            // tests that follow.
            HTTPRequestManager.UploadTimeout = 1000;
            try
            {
                // The FakeServer is given 3000 as its delay, against an UploadTimeout of 1000. The
                // post therefore gives "" and sets lastPacketFailed; the quick server's "OK"
                // clears the flag again.
                using (FakeServer slow = new FakeServer(path => Tuple.Create(200, "OK"), 3000))
                    Assert.Equal("", HTTPRequestManager.HttpPOSTRawBytes(slow.Url + "/screensharing/frame", new byte[] { 1 }));
                Assert.True(UCBPacketHeader.lastPacketFailed);
                using (FakeServer quick = new FakeServer(path => Tuple.Create(200, "OK")))
                    Assert.Equal("OK", HTTPRequestManager.HttpPOSTRawBytes(quick.Url + "/screensharing/frame", new byte[] { 1 }));
                Assert.False(UCBPacketHeader.lastPacketFailed);
            }
            finally
            {
                HTTPRequestManager.UploadTimeout = timeout;
            }
        }

        /// <summary>
        /// Shares the desktop through FrameThread, with a plain form standing for the frame, until
        /// the frame is told to close with a message or the share has ended; gives that message.
        /// </summary>
        static string Share(Func<bool> ended)
        {
            string message = null;
            int logLength = Wait.LogText().Length;
            Form form;
            Wait.RunForm(() => new Form(), out form);
            FrameThread.LaunchSharing(new GuiThread(form)
            {
                FormClose = text => { message = text; form.Close(); },
                FrameSendStatusChange = fail => { }
            });
            FrameThread.StartSharing();
            Wait.For(() => message != null || ended());
            Wait.CaptureEnded(logLength);
            // Clearing the static flag leaves FrameThread not capturing for the next share.
            FrameThread.isCapturing = false;
            return message;
        }

        [Fact]
        public void RectShareSendsTheInsideOfTheFrame()
        {
            using (Server server = new Server())
            {
                server.Join("rect", "ann", "rect");
                Cursor.Position = Point.Empty; // the pointer outside the shared part
                int logLength = Wait.LogText().Length;
                Form form;
                // The part of the form that a rect share sends: GetMainWindowRect's inside (8 px in, 36 px less at
                // the top), moved as StartRectCapturing does for rect; the margin around it is another colour.
                Wait.RunForm(() =>
                {
                    Form created = new Form { FormBorderStyle = FormBorderStyle.None, StartPosition = FormStartPosition.Manual,
                        Bounds = new Rectangle(300, 200, 640, 400), BackColor = Color.Maroon, Padding = new Padding(20, 22, 20, 20) };
                    created.Controls.Add(new Panel { Dock = DockStyle.Fill, BackColor = Color.Teal });
                    return created;
                }, out form);
                // Refresh paints the teal panel and the maroon margin before any frame is
                // captured.
                form.Invoke(new MethodInvoker(form.Refresh));
                FrameThread.LaunchSharing(new GuiThread(form));
                FrameThread.StartSharing();
                Wait.For(() => Server.Printed("rect").Contains("(key frame "));
                FrameThread.StopSharing();
                Wait.CaptureEnded(logLength);
                form.Invoke(new MethodInvoker(form.Close));

                // 600x358 is exactly the teal panel: 640 − 20 − 20 wide and 400 − 22 − 20 high.
                // Since every pixel must be teal, none of the maroon padding may appear in the
                // frame.
                Match frame = Regex.Match(Server.Printed("rect"), @"key frame 600x358 -> (\S+\.png)");
                Assert.True(frame.Success, Server.Printed("rect"));
                using (Bitmap sent = new Bitmap(frame.Groups[1].Value))
                    for (int y = 0; y < sent.Height; y++)
                        for (int x = 0; x < sent.Width; x++)
                            Assert.Equal(Color.Teal.ToArgb(), sent.GetPixel(x, y).ToArgb());
            }
        }

        [Theory]
        [InlineData("ERROR&code=400", true, false)]
        [InlineData("ERROR&code=700", true, true)]
        [InlineData("ERROR&code=800&event_type=EndMeeting", false, true)]
        public void FrameErrorsStopTheShareOrEndThePresenter(string answer, bool stops, bool showsMessage)
        {
            using (FakeServer fake = new FakeServer(path => Tuple.Create(200, path.EndsWith("/frame") ? answer : "OK")))
            {
                // The launch string points the desktop share at the FakeServer, so only frame
                // uploads get the row's answer and every other call gets "OK".
                UCBCommands.HandleLaunchString("server=" + Uri.EscapeDataString(fake.Url) + "&userid=ann&conferenceid=1&sharingtype=desktop");
                string message = Share(() => fake.Asked.ToString().Contains("/screensharing/stop"));
                Assert.Equal(stops, fake.Asked.ToString().Contains("/screensharing/stop"));
                Assert.Equal(showsMessage ? new UCBFrameResponse(answer).exception.Message : null, message);
            }
        }

        [Fact]
        public void ShareTakenOverEndsWithTheMessageNamingTheOther()
        {
            using (Server server = new Server())
            {
                server.Join("takeover");
                string bob = "http://127.0.0.1:" + server.Port + "/screensharing/{0}?userid=bob&conferenceid=takeover";
                new Thread(() =>
                {
                    try
                    {
                        Wait.For(() => Server.Printed("takeover").Contains("(key frame "));
                        HTTPRequestManager.HttpRequest("POST", string.Format(bob, "stop"));
                        HTTPRequestManager.HttpRequest("POST", string.Format(bob, "start"));
                    }
                    catch (Exception) { }
                }).Start();
                string message = Share(() => false);
                Assert.Equal(new UCBFrameResponse("ERROR&code=800&event_type=EndScreenSharing&from_name=bob").exception.Message, message);
                // The stop bob sent was noted as ending ann's share; no such line for bob shows
                // that ann's Presenter did not stop his share afterwards.
                Assert.DoesNotContain("(ended the share of bob)", Server.Printed("takeover"));
            }
        }
    }
}
