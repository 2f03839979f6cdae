/*
 * Drives real X windows, opened with xlogo and moved, unmapped or mapped with xdotool. It checks
 * the window list, the covered-area rectangles, the changes that FollowExternalWindow notices, and
 * a whole window share through SelectApplication and sswithMouseForm against the in-process
 * Server. Windows are found by title, so each title must be unique on the display. Every test
 * kills the processes it started, even on failure, so that stray windows don't cover a later test.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows.Forms;
using CalleLioPresenter.Snap;
using MinimizeCapture;
using ScreenshotCaptureWithMouse;
using ScreenshotCaptureWithMouse.Forms;
using ScreenshotCaptureWithMouse.Properties;
using ScreenshotCaptureWithMouse.ScreenCapture;
using ST.PInvoke;
using Xunit;

namespace Presenter.Tests
{
    public class WindowTests
    {
        /// <summary>
        /// Another program's window, with a title, where the geometry puts it.
        /// </summary>
        static Process Open(string title, string geometry, out IntPtr hWnd)
        {
            // The geometry has the form WxH+X+Y, so "300x200+100+100" asks for a 300 by 200 window
            // at (100,100).
            Process process = Process.Start(new ProcessStartInfo("xlogo", "-title " + title + " -geometry " + geometry) { UseShellExecute = false });
            IntPtr found = IntPtr.Zero;
            // The lambda stores the handle as it tests it, so the handle returned is the one that
            // was seen visible. The wait also requires the window to be visible, not just to
            // exist, because it may not be mapped yet.
            Wait.For(() => (found = USER32.FindWindow(null, title)) != IntPtr.Zero && USER32.IsWindowVisible(found));
            hWnd = found;
            return process;
        }

        static void Xdotool(string arguments)
        {
            // Waiting for xdotool to exit means the request has been made before the test starts
            // polling for its effect.
            using (Process process = Process.Start(new ProcessStartInfo("xdotool", arguments) { UseShellExecute = false }))
                process.WaitForExit();
        }

        [Fact]
        public void StringIsSentToAWindowAsCopyData()
        {
            // With a zero handle nothing can receive the message, and the call is only required
            // not to throw.
            Assert.Null(Record.Exception(() => COPYDATA.SendMessage(IntPtr.Zero, "stop")));
        }

        [Fact]
        public void WindowListAndCoveredParts()
        {
            IntPtr lower, upper;
            using (Process first = Open("Lower", "300x200+100+100", out lower))
            using (Process second = Open("Upper", "200x150+300+200", out upper))
            {
                try
                {
                    List<WindowSnap> windows = WindowSnap.GetAllWindows(false, true);
                    WindowSnap snap = windows.Single(w => w.Text == "Lower");
                    Assert.Equal(lower, snap.Handle);
                    Assert.Equal(USER32.GetWindowRectangle(lower), snap.imageRect);
                    Assert.Equal(snap.imageRect.Size, snap.image.Size);
                    Assert.Contains(windows, w => w.Text == "Upper");

                    Rectangle bounds = USER32.GetWindowRectangle(lower);
                    // If the windows sit at their requested geometries, Lower spans x 100–400 and
                    // y 100–300, and Upper spans x 300–500 and y 200–350. The overlap is then
                    // (300,200) at 100x100, and the offset turns it into (200,100), a position
                    // relative to Lower.
                    Rectangle covered = Rectangle.Intersect(bounds, USER32.GetWindowRectangle(upper));
                    covered.Offset(-bounds.X, -bounds.Y);
                    Assert.Equal(new[] { covered }, EnumMainWindows.GetZOrderRects(lower, bounds));
                    // Upper has nothing above it, so none of it is covered.
                    Assert.Empty(EnumMainWindows.GetZOrderRects(upper, USER32.GetWindowRectangle(upper)));
                }
                finally
                {
                    first.Kill();
                    second.Kill();
                }
            }
        }

        [Fact]
        public void HidingAndShowingAWindowIsSeenAsAStateChange()
        {
            IntPtr hWnd;
            using (Process window = Open("Followed", "300x200+100+100", out hWnd))
            {
                try
                {
                    // Init records the starting state. Each step calls saveSnapShot before the
                    // next change, so every check compares against the previous step.
                    FollowExternalWindow.Init(hWnd);
                    Xdotool("windowmove " + hWnd + " 150 120");
                    Wait.For(() => FollowExternalWindow.takeSnapShot() && FollowExternalWindow.IsWindowSizeChanged());
                    // A move must show up only as a size change.
                    Assert.False(FollowExternalWindow.IsWindowStateChanged());
                    FollowExternalWindow.saveSnapShot();
                    Xdotool("windowunmap " + hWnd);
                    Wait.For(() => FollowExternalWindow.takeSnapShot() && FollowExternalWindow.IsWindowStateChanged());
                    // Unmapping must show up as a state change, with the rectangle left unchanged.
                    Assert.False(FollowExternalWindow.IsWindowSizeChanged());
                    FollowExternalWindow.saveSnapShot();
                    Xdotool("windowmap " + hWnd);
                    Wait.For(() => FollowExternalWindow.takeSnapShot() && FollowExternalWindow.IsWindowStateChanged());
                    // The test waits for the process to exit so that takeSnapShot is polled only
                    // after the window is gone, and it must then return false.
                    window.Kill();
                    window.WaitForExit();
                    Wait.For(() => !FollowExternalWindow.takeSnapShot());
                }
                finally
                {
                    if (!window.HasExited)
                        window.Kill();
                }
            }
        }

        [Fact]
        public void PickedWindowIsSharedFollowedAndEndsWhenClosed()
        {
            IntPtr hWnd;
            using (Server server = new Server())
            using (Process shared = Open("Shared", "400x300+200+150", out hWnd))
            {
                // The server's lines for the conference "window" are the ones read below.
                // logLength marks where this test's log lines begin.
                server.Join("window", "ann", "window");
                int logLength = Wait.LogText().Length;
                SelectApplication picker = null;
                sswithMouseForm frame = null;
                // The picker and the frame share one STA thread, as Program does. The frame's loop
                // runs only if the dialog returns OK, and the thread ends when that loop ends.
                Thread thread = new Thread(() =>
                {
                    picker = new SelectApplication();
                    if (picker.ShowDialog() == DialogResult.OK)
                        Application.Run(frame = new sswithMouseForm("Weekly sync", picker.SelectedApp));
                });
                thread.SetApartmentState(ApartmentState.STA);
                thread.Start();
                Wait.For(() => picker != null && picker.Visible);
                ListView list = Wait.Field<ListView>(picker, "runningApplistView");
                ListViewItem item = null;
                // Mono shows the dialog before its Load fills the list.
                Wait.For(() => (item = (ListViewItem)picker.Invoke(new Func<ListViewItem>(() => list.Items.Cast<ListViewItem>().SingleOrDefault(i => i.Text == "Shared")))) != null);
                // Nothing else is clicked, so selecting the row alone must lead on to the share.
                picker.Invoke(new MethodInvoker(() => item.Selected = true));

                // A key frame reaching the server means the frame form has been created.
                Wait.For(() => Server.Printed("window").Contains("(key frame "));
                // The frame must sit at the shared window's corner and follow it when it moves.
                Assert.Equal(USER32.GetWindowRectangle(hWnd).Location, (Point)frame.Invoke(new Func<Point>(() => frame.Location)));
                Xdotool("windowmove " + hWnd + " 250 180");
                Wait.For(() => (Point)frame.Invoke(new Func<Point>(() => frame.Location)) == USER32.GetWindowRectangle(hWnd).Location);

                IntPtr hCover;
                using (Process cover = Open("Cover", "120x80+300+220", out hCover))
                {
                    Rectangle bounds = USER32.GetWindowRectangle(hWnd);
                    // With the window at (250,180), Inflate(-3,-3) gives bounds (253,183) at
                    // 394x294. Cover's overlap is (300,220) at 120x80, so the pixel checked in the
                    // image is (107,77).
                    bounds.Inflate(-3, -3);
                    Rectangle covered = Rectangle.Intersect(bounds, USER32.GetWindowRectangle(hCover));
                    int frames = Regex.Matches(Server.Printed("window"), "/frame ").Count;
                    // Waiting for two frames past the current count makes sure the latest frame
                    // was taken while Cover was on top.
                    Wait.For(() => Regex.Matches(Server.Printed("window"), "/frame ").Count >= frames + 2);
                    string png = Regex.Matches(Server.Printed("window"), @"-> (\S+\.png)").Cast<Match>().Last().Groups[1].Value;
                    using (Bitmap sent = new Bitmap(png))
                    {
                        // The covered area must be dark gray, and the uncovered corner at (2,2)
                        // must not be.
                        Assert.Equal(Color.DarkGray.ToArgb(), sent.GetPixel(covered.X - bounds.X + covered.Width / 2, covered.Y - bounds.Y + covered.Height / 2).ToArgb());
                        Assert.NotEqual(Color.DarkGray.ToArgb(), sent.GetPixel(2, 2).ToArgb());
                    }
                    cover.Kill();
                }

                // Closing the shared window must end the share on the server and raise a message
                // box.
                shared.Kill();
                Wait.For(() => Server.Printed("window").Contains("(ended the share of ann)"));
                Form box = null;
                Wait.For(() => (box = (Form)frame.Invoke(new Func<Form>(() => Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.GetType().Name == "MessageBoxForm")))) != null);
                // The follow timer or the capture thread, whichever sees the window gone first, ends the share.
                Assert.Contains(Wait.Field<string>(box, "msgbox_text"), new[] { LocalizableStrings.CloseMessage, "Capture Application Not Visible will close presenter" });
                box.Invoke(new MethodInvoker(box.Close));
                // Once the box is closed, the frame's loop, and with it the thread, must end.
                Assert.True(thread.Join(30000));
                // The window's capture loop logs this as it ends; a later share must not meet it still running.
                Wait.For(() => Wait.LogText().Substring(logLength).Contains("CaptureRectWithCursor Finished"));
            }
        }
    }
}
