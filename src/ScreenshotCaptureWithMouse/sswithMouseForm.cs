/*
 * Shows an always-on-top frame around the area being shared: its black interior is made
 * see-through, and it carries a small bar for pausing, resuming and ending the share. The
 * constructor starts capture through FrameThread and hands it two callbacks, one that closes the
 * form with a message and one that repaints the border. All sharing state lives in static flags on
 * FrameThread, UCBCommands and UCBPacketHeader, which every drawing method reads. In window mode a
 * timer polls the tracked external window: the frame follows its size, state changes toggle pause,
 * and everything closes when the window disappears.
 */
using PresenterWinForms35.utils;
using ScreenshotCaptureWithMouse;
using ScreenshotCaptureWithMouse.ScreenCapture;
using ScreenshotCaptureWithMouse.UCB;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Net;
using System.Windows.Forms;
using CalleLioPresenter.Snap;
using ST.UCB;
using CalleLioPresenter.UCB;
using System.Security.Cryptography.X509Certificates;
using System.Net.Security;
using static ST.PInvoke.USER32;
using System.Drawing.Drawing2D;
using MinimizeCapture;
using ScreenshotCaptureWithMouse.Properties;
namespace ScreenshotCaptureWithMouse
{
    public class sswithMouseForm : Form
    {
        /// <summary>
        /// Created in the constructor; no method in this class reads it.
        /// </summary>
        ImageProcessingSafe imgPro;
        private Bitmap pauseImage;
        private Bitmap playImage;
        /// <summary>
        /// Polls the shared external window in window mode; started by onSelectedApp and stopped
        /// when the window vanishes or the form closes with an error.
        /// </summary>
        private Timer externalWindowFollowUpTimer;
        /// <summary>
        /// The window being shared. It may be null for desktop or rectangle sharing, but
        /// onSelectedApp, OnPaint and redrawShareWindow dereference it in window mode, so that mode
        /// needs a non-null value.
        /// </summary>
        private WindowSnap currentWindowSnap;
        /// <summary>
        /// Starts true, so changes in the tracked window's state are ignored until the user resumes
        /// sharing. A user resume sets it false and a user pause sets it back to true.
        /// </summary>
        private bool bIgnoreWindowStateChange = true;
        private string meetingTitle;
        /// <summary>
        /// One-shot timer started from Shown, so the first border paint happens about 100 ms after
        /// the form first appears.
        /// </summary>
        readonly Timer formLoadTimer = new Timer();
        /// <summary>
        /// Border colour while sharing is paused.
        /// </summary>
        private readonly Color ColorEvroTroOrange = Color.FromArgb(255, 121, 0);
        /// <summary>
        /// Border colour while sharing is active and the last packet succeeded.
        /// </summary>
        private readonly Color ColorEvroTroGreen = Color.FromArgb(003, 154, 15);
        /// <summary>
        /// Border colour after UCBPacketHeader.lastPacketFailed is set; the same RGB is used for
        /// the conference name text.
        /// </summary>
        private readonly Color ColorEvroTroGrey = Color.FromArgb(186, 193, 199);

        private IContainer components = null;
        private PictureBox ssWithMouseViewer;
        private Button SharingStartPauseButton;
        private Button SharingStopButton;
        private Panel conferenceNamePanel;
        private Panel combinedPanel;
        private Label conferenceNameLabel;
        private PictureBox shareExpandCollapse;
        private Label sharePauseLabel;
        private PictureBox animatedDotsPicBox;
        private PictureBox activelySharingGif;
        private Panel tooltipPanel;
        private TextBox tooltipTxtBox;
        private PictureBox trianglePicBox;
        private Panel sharingControlPanel;
        private Label activeSharingPausedLabel;
        private Panel dragPanel;

        /// <summary>
        /// Sets up timers and the certificate callback, builds the controls, and starts the capture
        /// before the form is shown. The final 5-second timer fires shareExpandCollapse_Click once,
        /// which collapses the control bar unless the user has already toggled it.
        /// </summary>
        public sswithMouseForm(string title, WindowSnap selectedApp = null)
        {
            this.AutoScaleMode = AutoScaleMode.None;
            this.Font = new System.Drawing.Font("Arial", 14F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Pixel, ((byte)(0)));

            this.meetingTitle = title;
            imgPro = new ImageProcessingSafe();
            externalWindowFollowUpTimer = new Timer();
            // An interval of 1 asks for the shortest period; ticks still run on the UI thread
            // between other messages.
            externalWindowFollowUpTimer.Interval = 1;
            externalWindowFollowUpTimer.Tick += OnExternalWindowFollowUpTimer;
            Icon = Resources.presenterIcon;
            // ServicePointManager is static, so this callback applies to every HTTPS request in
            // the process. It accepts a server certificate only when the policy check reported no
            // errors.
            ServicePointManager.ServerCertificateValidationCallback =
                    delegate (object s,
                        X509Certificate certificate,
                        X509Chain chain,
                        SslPolicyErrors sslPolicyErrors)
                    { return sslPolicyErrors == SslPolicyErrors.None; };

            currentWindowSnap = selectedApp;
            // InitializeComponent runs after currentWindowSnap is assigned and before
            // LaunchSharing, so the callbacks passed to FrameThread can already touch the
            // controls.
            InitializeComponent();
            LaunchSharing();

            timer = new System.Windows.Forms.Timer();
            timer.Interval = TimerInterval;
            timer.Tick += shareExpandCollapse_Click;
            timer.Start();
        }

        void LaunchSharing()
        {
            // GuiThread carries this form plus two callbacks: FormClose lets the capture side end
            // the session with a message, and FrameSendStatusChange repaints the border after each
            // send result.
            FrameThread.LaunchSharing(new GuiThread(this)
            {
                FormClose = ShowErrorAndClose,
                FrameSendStatusChange = FrameSendStatusChange
            });
        }

        /// <summary>
        /// Re-applies the font and the None scaling mode because InitializeComponent switched
        /// scaling to Font. It starts the frame at half the primary working area; window mode then
        /// resizes it to the tracked window in onSelectedApp.
        /// </summary>
        void sswithMouseForm_Load(object sender, EventArgs e)
        {
            this.AutoScaleMode = AutoScaleMode.None;
            this.Font = new System.Drawing.Font("Arial", 14F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Pixel, ((byte)(0)));
            this.Width = Screen.PrimaryScreen.WorkingArea.Width / 2;
            this.Height = Screen.PrimaryScreen.WorkingArea.Height / 2;
            // Sets the native caption directly through Win32; OnPaint clears Text and restores
            // this caption on every paint.
            ST.PInvoke.USER32.SetWindowText(this.Handle, "DalriNor");
            if (UCBCommands.sharingType == UCBCommands.SharingType.rect)
            {
                // Centres the control bar horizontally. For example, a form width of 960 with a
                // bar width of 250 gives x = 480 - 125 - 7 = 348. The offsets -7/14, 0/6 and 0/10
                // per sharing type match sswithMouseForm_Resize and must stay in step with it.
                combinedPanel.Location = new Point(this.Width / 2 - combinedPanel.Width / 2 - 7, 14);
            }
            else if (UCBCommands.sharingType == UCBCommands.SharingType.window)
            {
                combinedPanel.Location = new Point(this.Width / 2 - combinedPanel.Width / 2, 6);
            }
            else
            { 
                combinedPanel.Location = new Point(this.Width / 2 - combinedPanel.Width / 2, 10);
            }
           
           
            animatedDotsPicBox.Visible = false;
            conferenceNameLabel.Text = meetingTitle;
            activeSharingPausedLabel.Text = LocalizableStrings.ActiveSharing;
            setRoundedRectRegionForPanel(combinedPanel);
            tooltipPanel.Visible = false;
            trianglePicBox.Visible = false;
            pauseImage = Resources.pause;
            playImage = Resources.start;
            if (UCBCommands.sharingType == UCBCommands.SharingType.window)
            {
                // Window mode only: sizes the frame to the tracked window and starts following it.
                onSelectedApp();
            }
            dragPanel.Width = this.Width;
            // Top is -10, so part of the drag strip sits above the client area. The strip stays
            // hidden here and is shown only for rectangle sharing in OnPaint.
            dragPanel.Top = -10;
            dragPanel.Left = 0;
            dragPanel.Hide();
            // If capture was already paused, this resumes it as a user action, which also arms
            // pause-on-window-state-change.
            if (FrameThread.isPaused)
            {
                DoStartPauseSharing(true);
            }

        }
        /// <summary>
        /// Points capture at the selected window's handle, copies its size and position, marks
        /// capture as running, and starts the follow-up timer. Order matters:
        /// FollowExternalWindow.Init must run before the timer's first tick calls takeSnapShot.
        /// </summary>
        void onSelectedApp()
        {
            FrameThread.HwndAppSharing = currentWindowSnap.hWnd;
            RECT r;
            GetWindowRect(currentWindowSnap.Handle, out r);
            // A window whose left and right edges coincide has zero width, and in that case the
            // application is asked to exit.
            if ((r.left - r.right) == 0)
            {
                Application.Exit();
            }
            this.Width = r.Width;
            this.Height = r.Height;
            Location = currentWindowSnap.Location;
            FrameThread.isCapturing = true;
            SharingStartPauseButton.Image = pauseImage;
            SharingStartPauseButton.Enabled = true;
            FollowExternalWindow.Init(
                currentWindowSnap.Handle);
            this.Invalidate();
            externalWindowFollowUpTimer.Start();
        }

        /// <summary>
        /// On each tick it takes a snapshot of the tracked window. A state change (such as minimise
        /// or restore) toggles pause, but only once the user has resumed at least once. Otherwise a
        /// size change makes the frame follow the window. The snapshot is then saved as the
        /// baseline for the next comparison. A failed snapshot means the window is gone, so capture
        /// stops and the form closes with a message.
        /// </summary>
        void OnExternalWindowFollowUpTimer(object sender, EventArgs e)
        {
            if (FollowExternalWindow.takeSnapShot())
            {
                if (FollowExternalWindow.IsWindowStateChanged()) 
                {
                    if (!bIgnoreWindowStateChange)
                    {
                        // Passes false so bIgnoreWindowStateChange is left alone; the next state
                        // change toggles sharing back again.
                        DoStartPauseSharing(false);
                    }
                }
                else if (FollowExternalWindow.IsWindowSizeChanged())
                {
                    redrawShareWindow();           
                }
                FollowExternalWindow.saveSnapShot();
            }
            else
            {
                // The timer is stopped first so no further tick runs while the modal message box
                // is open.
                externalWindowFollowUpTimer.Stop();
                Log.WriteLine("ERROR: Capture Application Closed");
                FrameThread.StopSharing();
                Hide();
                ShowErrorAndClose(LocalizableStrings.CloseMessage);
            }
        }

        protected override void WndProc(ref System.Windows.Forms.Message m)
        {
            const int WM_GETICON = 0x007F;
            const int WM_ACTIVATEAPP = 0x001C;
            const int WM_ACTIVATE = 0x0006;
            const int WM_DPICHANGED = 0x02E0;

            // The base handler runs first, so the extra handling below only adjusts state after
            // normal processing.
            base.WndProc(ref m);

            // Once closing has started, the form stops forcing itself on top, so the error message
            // box shown by ShowErrorAndClose is not pushed behind it.
            if(FrameThread.closingApp)
                return;
            // Non-short-circuit | on bools: any of these three activation-related messages
            // re-asserts TopMost.
            if (m.Msg == WM_GETICON |
                m.Msg == WM_ACTIVATEAPP |
                m.Msg == WM_ACTIVATE)
            {
                TopMost = true;
            }
            else if (m.Msg == WM_DPICHANGED)
            {
                IntPtr wParam = m.WParam;
                // WM_DPICHANGED packs the new X DPI in the low word of wParam and the Y DPI in the
                // high word. For example, 0x00780078 gives x = 120 and y = 120, which are stored
                // for the capture code.
                int loWord = unchecked((short) unchecked((int) wParam));
                int hiWord = unchecked((short) unchecked(((uint) wParam) >> 16));
                
                CaptureScreen.DPIX = loWord;
                CaptureScreen.DPIY = hiWord;
                Log.WriteLine("Screen DPI was changed to x=" + loWord + " y=" + hiWord);
                return;
            }
        }

        /// <summary>
        /// Shows the splash dialog modally and reports whether it asked the application to close;
        /// nothing in this class calls it.
        /// </summary>
        static bool RunSplash()
        {
            Forms.Splash s = new Forms.Splash();
            s.ShowDialog();
            return s.CloseApp;
        }

        /// <summary>
        /// Paints the border directly on the window DC, which includes the non-client area, under
        /// FrameThread.mutexPaused so the paused flag cannot change mid-paint. The colour follows
        /// the flag order: paused is orange, else a failed packet is grey and hides every status
        /// indicator, else green. While green, the indicators shown depend on whether the control
        /// bar is expanded or collapsed. The finally block always releases both the DC and the
        /// mutex, even if drawing throws.
        /// </summary>
        void drawBorderRect()
        {
            IntPtr hdc = IntPtr.Zero;
            try
            {
                FrameThread.mutexPaused.WaitOne();
                hdc = GetWindowDC(this.Handle);
                if (hdc != IntPtr.Zero)
                {
                    using (Graphics g = Graphics.FromHdc(hdc))
                    {
                        Color borderColor;
                        if (FrameThread.isPaused)
                        {
                            borderColor = ColorEvroTroOrange;
                        }
                        else
                        {
                            if (UCBPacketHeader.lastPacketFailed)
                            {
                                borderColor = ColorEvroTroGrey;
                                activelySharingGif.Visible = false;
                                activeSharingPausedLabel.Visible = false;
                                sharePauseLabel.Visible = false;
                                animatedDotsPicBox.Visible = false;
                            }
                            else
                            {
                                if (sharingControlPanel.Visible)
                                {
                                    activelySharingGif.Visible = true;
                                    activeSharingPausedLabel.Visible = true;
                                    sharePauseLabel.Visible = false;
                                    animatedDotsPicBox.Visible = false;
                                }
                                else
                                {
                                    activelySharingGif.Visible = false;
                                    activeSharingPausedLabel.Visible = false;
                                    sharePauseLabel.Visible = true;
                                    animatedDotsPicBox.Visible = true;
                                }
                                borderColor = ColorEvroTroGreen;
                            }
                        }
                        // Pen width and inset differ by sharing type: rectangle mode draws a
                        // 24-pixel pen inset by (8,5), window mode a 22-pixel pen inset by 2, and
                        // desktop mode a 22-pixel pen on the full bounds.
                        using (Pen p = new Pen(borderColor, 22))
                        {
                            if (UCBCommands.sharingType == UCBCommands.SharingType.rect)
                            {
                                using (Pen pen = new Pen(borderColor, 24))
                                    g.DrawRectangle(pen, 8, 5, this.Width - 15,this.Height - 12);
                            }
                            else if (UCBCommands.sharingType == UCBCommands.SharingType.window)
                            {
                                
                                g.DrawRectangle(p, 2, 2, this.Width - 4, this.Height - 4);
                            }
                            else
                            {
                                g.DrawRectangle(p, 0, 0, this.Width, this.Height);
                            }
                        }
                        // The drag strip takes the border colour so it reads as part of the frame.
                        dragPanel.BackColor = borderColor;
                    }
                }
            }
            catch (Exception e)
            {
                Log.WriteLine(e.ToString());
            }
            finally
            {
                if (hdc != IntPtr.Zero)
                    ReleaseDC(this.Handle, hdc);
                FrameThread.mutexPaused.ReleaseMutex();
            }
        }
       
        /// <summary>
        /// Runs on every paint and re-asserts the window style for the current sharing type.
        /// TransparencyKey is black, so the black viewer becomes see-through and only the border
        /// and bar stay visible. While capturing, desktop mode spans the whole virtual screen and
        /// window mode tracks the shared window's rectangle.
        /// </summary>
        protected override void OnPaint(PaintEventArgs e)
        {
            this.Text = string.Empty;
            ControlBox = false;
            TopMost = true;
            switch (UCBCommands.sharingType)
            {
                case UCBCommands.SharingType.desktop:
                    FormBorderStyle = System.Windows.Forms.FormBorderStyle.Fixed3D;
                    WindowState = FormWindowState.Maximized;
                    ssWithMouseViewer.BackColor = Color.Black;
                    TransparencyKey = Color.Black;
                    animatedDotsPicBox.BackColor = Color.Black;
                    break;

                case UCBCommands.SharingType.window:
                    FormBorderStyle = FormBorderStyle.Fixed3D;
                    ssWithMouseViewer.BackColor = Color.Black;
                    TransparencyKey = Color.Black;
                    break;

                case UCBCommands.SharingType.rect:
                    FormBorderStyle = System.Windows.Forms.FormBorderStyle.SizableToolWindow;
                    ssWithMouseViewer.BackColor = Color.Black;
                    TransparencyKey = Color.Black;
                    dragPanel.Show();
                    break;


            }
            if (FrameThread.isCapturing)
            {
                switch (UCBCommands.sharingType)
                {
                    case UCBCommands.SharingType.desktop:

                        SharingStartPauseButton.Image = pauseImage;
                        Size = new Size(SystemInformation.VirtualScreen.Width,
                                        SystemInformation.VirtualScreen.Height);
                        break;
                    case UCBCommands.SharingType.window:
                        RECT rect;
                        GetWindowRect(currentWindowSnap.Handle, out rect);
                        // If the tracked window has a negative top or left, as a maximised window
                        // often does, only the local copy is zeroed. The frame is neither moved
                        // nor resized in that case.
                        if ((rect.top < 0) || (rect.left < 0))
                        {
                            rect.top = 0;
                            rect.left = 0;
                        }
                        else
                        {
                            Location = new Point(rect.left, rect.top);
                            Size = new Size(rect.right - rect.left,
                                            rect.bottom - rect.top);
                        }


                        break;
                }
            }
            ST.PInvoke.USER32.SetWindowText(this.Handle, "DalriNor");
            if (UCBCommands.sharingType == UCBCommands.SharingType.window)
            {
                // Only window mode repaints the border from here; the other modes get it from the
                // Shown timer, Resize and status changes.
                drawBorderRect();
            }
        }

        /// <summary>
        /// KeyPreview is enabled, so these keys reach the form even when a child control has focus:
        /// S starts desktop capture, C clears the viewer image and E closes the form.
        /// </summary>
        void sswithMouseForm_KeyUp(object sender, KeyEventArgs e)
        {
            if (e.KeyData == Keys.S)
            {
                FrameThread.StartDesktopCapturing();
            }
            else if (e.KeyData == Keys.C)
            {
                ClearViewer();
            }
            else if (e.KeyData == Keys.E)
            {
                Close();
            }
        }

        void ClearViewer()
        {
            ssWithMouseViewer.Image = null;
        }

        void SharingStartPauseButton_Click(object sender, EventArgs e)
        {
            tooltipPanel.Visible = false;
            tooltipTxtBox.Visible = false;
            trianglePicBox.Visible = false;

            DoStartPauseSharing(true);
        }

        /// <summary>
        /// Toggles between sharing and paused. "Not capturing" counts as paused, so the first call
        /// starts sharing. The collapsed-bar label and dots change only while the control bar is
        /// hidden. When UserAction is true, the window-state flag is also set: after a resume,
        /// later state changes of the shared window will pause; after a pause, they are ignored.
        /// The border is always redrawn at the end to reflect the new colour.
        /// </summary>
        void DoStartPauseSharing(bool UserAction = false)
        {
            if (FrameThread.isPaused || !FrameThread.isCapturing)
            {
                FrameThread.StartSharing();
                SharingStartPauseButton.Image = pauseImage;
                tooltipTxtBox.Text = LocalizableStrings.PauseTooltip;
                activeSharingPausedLabel.Text = LocalizableStrings.ActiveSharing;
                activelySharingGif.Visible = true;
                if (!sharingControlPanel.Visible)
                {
                    sharePauseLabel.Text = LocalizableStrings.SharingText;
                    animatedDotsPicBox.Visible = true;
                }
                if (UserAction) { 
                     bIgnoreWindowStateChange = false;
                }
            }
            else
            {
                FrameThread.PauseSharing();
                SharingStartPauseButton.Image = playImage;
                tooltipTxtBox.Text = LocalizableStrings.ResumeTooltip;
                activeSharingPausedLabel.Text = LocalizableStrings.PausedSharing;
                activelySharingGif.Visible = false;
                if (!sharingControlPanel.Visible)
                {
                    sharePauseLabel.Text = LocalizableStrings.PausedText;
                    animatedDotsPicBox.Visible = false;
                }
                if (UserAction)
                {
                    bIgnoreWindowStateChange = true;
                 }
            }
            if (UCBCommands.sharingType == UCBCommands.SharingType.window)
            {
                this.Invalidate();
            }
            drawBorderRect();
        }

        /// <summary>
        /// Stops capture before exiting so the frame thread is told to stop before the message loop
        /// ends.
        /// </summary>
        void DoStopSharing()
        {
            FrameThread.StopSharing();
            this.Hide();
            Application.Exit();
        }

        void SharingStopButton_Click(object sender, EventArgs e)
        {
            DoStopSharing();
        }
       
        /// <summary>
        /// Grab offset for whole-form dragging, in the coordinates of the control that received
        /// MouseDown.
        /// </summary>
        Point _start_point = new Point(0, 0);
        /// <summary>
        /// The borderPanel handlers are not wired to any control in InitializeComponent; dragPanel
        /// uses its own copies below.
        /// </summary>
        void borderPanel_MouseDown(object sender, MouseEventArgs e)
        {
            _dragging = true;
            _start_point = new Point(e.X, e.Y);
            Cursor = Cursors.NoMove2D;
        }

        void borderPanel_MouseUp(object sender, MouseEventArgs e)
        {
            _dragging = false;
            Cursor = Cursors.Default;
        }

        void borderPanel_MouseMove(object sender, MouseEventArgs e)
        {
            if (_dragging)
            {
                Point p = PointToScreen(e.Location);
                Location = new Point(p.X - this._start_point.X, p.Y - this._start_point.Y);
            }
        }
        /// <summary>
        /// Wired to both Resize and ResizeEnd. It re-centres the bar with the same per-type offsets
        /// as Load, widens the drag strip to the form, and repaints the border. Strip height is 49
        /// - 27 = 22 with the designer's bar height.
        /// </summary>
        void sswithMouseForm_Resize(object sender, EventArgs e)
        {
            if (UCBCommands.sharingType == UCBCommands.SharingType.window)
            {
                combinedPanel.Location = new Point(this.Width / 2 - combinedPanel.Width / 2, 6);
            }
            else if (UCBCommands.sharingType == UCBCommands.SharingType.rect)
            {
                combinedPanel.Location = new Point(this.Width / 2 - combinedPanel.Width / 2 - 7, 14);
            }
            else
            {
                combinedPanel.Location = new Point(this.Width / 2 - combinedPanel.Width / 2, 10);
            }
            dragPanel.Width = this.Width;
            dragPanel.Height = sharingControlPanel.Height - 27;
            drawBorderRect();
            
        }

        /// <summary>
        /// Shown fires once per form, so the Tick handler is attached only once.
        /// </summary>
        void sswithMouseForm_Shown(object sender, EventArgs e)
        {
            formLoadTimer.Tick += new EventHandler(formLoadTimer_Tick);
            formLoadTimer.Interval = 100;
            formLoadTimer.Start();
        }
        /// <summary>
        /// Stopped on the first tick, so this runs a single time about 100 ms after the form
        /// appears.
        /// </summary>
        void formLoadTimer_Tick(object sender, EventArgs e)
        {
            formLoadTimer.Stop();
            if (UCBCommands.sharingType == UCBCommands.SharingType.window)
            { 
                redrawShareWindow();
            }
            drawBorderRect();
        }

        /// <summary>
        /// Matches the frame's size and position to the shared window, then draws a 34-pixel border
        /// straight onto the window DC. Indicator visibility follows the same rules as
        /// drawBorderRect. The Invalidate queues a normal paint, which later runs OnPaint and
        /// drawBorderRect again.
        /// </summary>
        void redrawShareWindow()
        {
            RECT r = GetWindowRectangle(currentWindowSnap.Handle);
            
            this.Width = r.Width;
            this.Height = r.Height;
            Location = r.Location;
            IntPtr hdc = GetWindowDC(this.Handle);
            Graphics formgraphics = Graphics.FromHdc(hdc);
            Color borderColor;
            if (FrameThread.isPaused)
            {
                borderColor = ColorEvroTroOrange;
            }
            else
            {
                if (UCBPacketHeader.lastPacketFailed)
                {
                    borderColor = ColorEvroTroGrey;
                    activelySharingGif.Visible = false;
                    activeSharingPausedLabel.Visible = false;
                    sharePauseLabel.Visible = false;
                    animatedDotsPicBox.Visible = false;
                }
                else
                {
                    if (sharingControlPanel.Visible)
                    {
                        activelySharingGif.Visible = true;
                        activeSharingPausedLabel.Visible = true;
                        sharePauseLabel.Visible = false;
                        animatedDotsPicBox.Visible = false;
                    }
                    else
                    {
                        activelySharingGif.Visible = false;
                        activeSharingPausedLabel.Visible = false;
                        sharePauseLabel.Visible = true;
                        animatedDotsPicBox.Visible = true;
                    }
                    borderColor = ColorEvroTroGreen;
                }
            }
            Invalidate();
            using (Pen p = new Pen(borderColor, 34))
                formgraphics.DrawRectangle(p, 0, 0, this.Width + 10, this.Height);
            formgraphics.Dispose();
            ReleaseDC(this.Handle, hdc);


        }

        void appToFront_Click(object sender, EventArgs e)
        {
            EnumMainWindows.ShowEndo();
        }

        /// <summary>
        /// The fail argument is not read; drawBorderRect reads UCBPacketHeader.lastPacketFailed
        /// itself.
        /// </summary>
        void FrameSendStatusChange(bool fail)
        {
            drawBorderRect();
        }

        /// <summary>
        /// Called from the capture side through GuiThread and from the follow-up timer. Setting
        /// closingApp before the modal box stops WndProc from forcing TopMost while the message is
        /// shown.
        /// </summary>
        void ShowErrorAndClose(string message)
        {
            if (externalWindowFollowUpTimer.Enabled)
            {
                externalWindowFollowUpTimer.Stop();
            }
            FrameThread.closingApp = true;
            MessageBox.Show(this,message);
            Close();
        }


       
        private void SharingStopButton_MouseHover(object sender, EventArgs e)
        {
            tooltipPanel.Visible = true;
            trianglePicBox.Visible = true;
            tooltipTxtBox.Visible = true;

            SharingStopButton.Image = Resources.stop_hover;
            SharingStopButton.BackColor = Color.FromArgb(50, 58, 69);
            tooltipTxtBox.Text = LocalizableStrings.EndTooltip;

            setRoundedRectRegionForPanel(tooltipPanel);
            // The triangle sits 214 pixels right and 66 below the bar's origin, with the tooltip
            // 50 left and 10 below it. For example, a bar at (300,10) puts the triangle at
            // (514,76) and the tooltip at (464,86).
            trianglePicBox.Location = new Point(combinedPanel.Location.X + 214, combinedPanel.Location.Y + 66);
            tooltipPanel.Location = new Point(trianglePicBox.Location.X - 50, trianglePicBox.Location.Y + 10);
        }
        /// <summary>
        /// Delay before the control bar collapses by itself.
        /// </summary>
        const int TimerInterval = 5 * 1000;
        System.Windows.Forms.Timer timer;
        /// <summary>
        /// Called by the one-shot auto-collapse timer and by clicks on the arrow; the first call of
        /// either kind stops and disposes the timer. If the bar is expanded, it collapses it,
        /// moving the status text and dots into the name strip and giving that strip rounded top
        /// corners. Otherwise it expands the bar and rounds the whole combined panel. In both
        /// branches a failed last packet hides every status indicator.
        /// </summary>
        void shareExpandCollapse_Click(object sender, EventArgs e)
        { 
            if (timer.Enabled) {
                timer.Stop();
                timer.Dispose();
            }
            if (sharingControlPanel.Visible)
            {
                shareExpandCollapse.BackgroundImage = Resources.fold_down;
                if (!FrameThread.isPaused)
                {
                    sharePauseLabel.Text = LocalizableStrings.SharingText;
                    animatedDotsPicBox.BackColor = Color.FromArgb(20, 20, 20);
                    animatedDotsPicBox.Visible = true;
                    activeSharingPausedLabel.Visible = true;
                    activelySharingGif.Visible = true;
                }
                else
                {
                    sharePauseLabel.Text = LocalizableStrings.PausedText;
                    animatedDotsPicBox.Visible = false;
                    activeSharingPausedLabel.Visible = true;
                    activelySharingGif.Visible = false;
                }

                GraphicsPath gp = new GraphicsPath();
                gp.StartFigure();
                // Arcs in a 10x10 box give 5-pixel rounded top corners. The bottom edge is
                // straight because the collapsed strip is the bottom of the visible bar.
                gp.AddArc(0, 0, 10, 10, 180, 90);
                gp.AddLine(10, 0, conferenceNamePanel.Width - 10, 0);
                gp.AddArc(conferenceNamePanel.Width - 10, 0, 10, 10, 271, 90);
                gp.AddLine(conferenceNamePanel.Width, 10, conferenceNamePanel.Width, conferenceNamePanel.Height - 10);
                gp.AddLine(conferenceNamePanel.Width, conferenceNamePanel.Height, 0, conferenceNamePanel.Height);
                gp.AddLine(0, 10, 0, conferenceNamePanel.Height - 10);
                gp.CloseFigure();
                conferenceNamePanel.Region = new Region(gp);
                if (UCBCommands.sharingType == UCBCommands.SharingType.rect)
                {
                    combinedPanel.Region = new Region(gp);
                }
                sharePauseLabel.Visible = true;


                sharingControlPanel.Visible = false;
                sharingControlPanel.Region = null;
                combinedPanel.Region = null;

                if (UCBPacketHeader.lastPacketFailed)
                {
                    activelySharingGif.Visible = false;
                    activeSharingPausedLabel.Visible = false;
                    sharePauseLabel.Visible = false;
                    animatedDotsPicBox.Visible = false;
                }
            }
            else
            {
                if (!FrameThread.isPaused)
                {
                    activelySharingGif.Visible = true;
                }
                else
                {
                    activelySharingGif.Visible = false;
                }

                shareExpandCollapse.BackgroundImage = Resources.fold;
                shareExpandCollapse.BackgroundImageLayout = ImageLayout.Center;

                sharePauseLabel.Visible = false;
                activeSharingPausedLabel.Visible = true;
                animatedDotsPicBox.Visible = false;
                sharingControlPanel.Visible = true;
                setRoundedRectRegionForPanel(combinedPanel);
                conferenceNamePanel.Region = null;

                if (UCBPacketHeader.lastPacketFailed)
                {
                    activelySharingGif.Visible = false;
                    activeSharingPausedLabel.Visible = false;
                    sharePauseLabel.Visible = false;
                    animatedDotsPicBox.Visible = false;
                }
            }
        }

        /// <summary>
        /// Clips the panel to a rounded rectangle using a 10x10 arc box, so the corner radius is 5
        /// at each corner. For a 250x75 panel, the straight top edge runs from x = 10 to 240.
        /// </summary>
        void setRoundedRectRegionForPanel(Panel panelName)
        {
            GraphicsPath gp = new GraphicsPath();
            gp.StartFigure();
            gp.AddArc(0, 0, 10, 10, 180, 90);
            gp.AddLine(10, 0, panelName.Width - 10, 0);
            gp.AddArc(panelName.Width - 10, 0, 10, 10, 271, 90);
            gp.AddLine(panelName.Width, 10, panelName.Width, panelName.Height - 10);
            gp.AddArc(panelName.Width - 10, panelName.Height - 10, 10, 10, 0, 89);
            gp.AddLine(panelName.Width - 10, panelName.Height , 10, panelName.Height);
            gp.AddArc(0, panelName.Height - 10, 10, 10, 90, 90);
            gp.AddLine(0, 10, 0, panelName.Height - 10);
            gp.CloseFigure();
            panelName.Region = new Region(gp);
        }

        private void SharingStartPauseButton_MouseHover(object sender, EventArgs e)
        {
            tooltipPanel.Visible = true;
            trianglePicBox.Visible = true;
            tooltipTxtBox.Visible = true;

            // The tooltip names the action a click would take, matching the branch
            // DoStartPauseSharing will choose.
            if (FrameThread.isPaused || !FrameThread.isCapturing)
                tooltipTxtBox.Text = LocalizableStrings.ResumeTooltip;
            else
                tooltipTxtBox.Text = LocalizableStrings.PauseTooltip;

            setRoundedRectRegionForPanel(tooltipPanel);
            // Same layout as the stop tooltip, but 44 pixels further left, under the start/pause
            // button.
            trianglePicBox.Location = new Point(combinedPanel.Location.X + 170, combinedPanel.Location.Y + 66);
            tooltipPanel.Location = new Point(trianglePicBox.Location.X - 50, trianglePicBox.Location.Y + 10);
        }

        private void SharingStartPauseButton_MouseLeave(object sender, EventArgs e)
        {
            tooltipTxtBox.Visible = false;
            tooltipPanel.Visible = false;
            trianglePicBox.Visible = false;
        }

        private void SharingStopButton_MouseLeave(object sender, EventArgs e)
        {
            SharingStopButton.Image = Resources.stop;
            tooltipTxtBox.Visible = false;
            tooltipPanel.Visible = false;
            trianglePicBox.Visible = false;
        }
        /// <summary>
        /// Shared by the drag handlers; set only between MouseDown and MouseUp.
        /// </summary>
        bool _dragging = false;
        private void dragPanel_MouseDown(object sender, MouseEventArgs e)
        {
            _dragging = true;
            _start_point = new Point(e.X, e.Y);
            Cursor = Cursors.NoMove2D;
        }

        private void dragPanel_MouseMove(object sender, MouseEventArgs e)
        {
            if (_dragging)
            {
                Point p = PointToScreen(e.Location);
                // The form's new location is the cursor's screen point minus the grab offset, so
                // the grabbed point stays under the cursor.
                Location = new Point(p.X - this._start_point.X, p.Y - this._start_point.Y);
            }
        }

        private void dragPanel_MouseUp(object sender, MouseEventArgs e)
        {
            _dragging = false;
            Cursor = Cursors.Default;
        }
        /// <summary>
        /// Set while the control bar is being slid sideways via the name strip, its label or the
        /// status label.
        /// </summary>
        bool _panelDragging = false;
        private void conferenceNamePanel_MouseUp(object sender, MouseEventArgs e)
        {
            _panelDragging = false;
            conferenceNamePanel.Cursor = Cursors.Default;
        }

        private void conferenceNamePanel_MouseMove(object sender, MouseEventArgs e)
        {
            if (_panelDragging)
            {
                // Moves the bar horizontally only, clamped between 20 from the left and 30 from
                // the right. For example, a form width of 800 and bar width of 250 allow x from 20
                // to 520.
                var panelChange = Math.Min(Math.Max(combinedPanel.Left + e.X - _start_point_panel.X, 20), this.Width - combinedPanel.Width - 30);
                combinedPanel.Location = new Point(panelChange, combinedPanel.Top);
            }
        }

        /// <summary>
        /// Grab offset shared by the three bar-drag sources; each MouseDown overwrites it.
        /// </summary>
        Point _start_point_panel = new Point(0, 0);
        private void conferenceNamePanel_MouseDown(object sender, MouseEventArgs e)
        {
            _panelDragging = true;
            _start_point_panel = new Point(e.X, e.Y);
            conferenceNamePanel.Cursor = Cursors.NoMove2D;
        }

        private void conferenceNameLabel_MouseDown(object sender, MouseEventArgs e)
        {
            _panelDragging = true;
            _start_point_panel = new Point(e.X, e.Y);
            conferenceNameLabel.Cursor = Cursors.NoMove2D;
        }

        private void conferenceNameLabel_MouseMove(object sender, MouseEventArgs e)
        {
            if (_panelDragging)
            {
                var panelChange = Math.Min(Math.Max(combinedPanel.Left + e.X - _start_point_panel.X, 20), this.Width - combinedPanel.Width - 30);
                combinedPanel.Location = new Point(panelChange, combinedPanel.Top);
            }
        }

        private void conferenceNameLabel_MouseUp(object sender, MouseEventArgs e)
        {
            _panelDragging = false;
            conferenceNameLabel.Cursor = Cursors.Default;
        }

        private void sharePauseLabel_MouseDown(object sender, MouseEventArgs e)
        {
            _panelDragging = true;
            _start_point_panel = new Point(e.X, e.Y);
            sharePauseLabel.Cursor = Cursors.NoMove2D;
        }

        private void sharePauseLabel_MouseMove(object sender, MouseEventArgs e)
        {
            if (_panelDragging)
            {
                var panelChange = Math.Min(Math.Max(combinedPanel.Left + e.X -_start_point_panel.X, 20), this.Width - combinedPanel.Width - 30);
                combinedPanel.Location = new Point(panelChange, combinedPanel.Top);
            }
        }

        private void sharePauseLabel_MouseUp(object sender, MouseEventArgs e)
        {
            _panelDragging = false;
            sharePauseLabel.Cursor = Cursors.Default;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the controls. Earlier Controls.Add calls sit higher in z-order, so the drag
        /// strip, tooltip and bar stay above the viewer, which fills the form. This sets
        /// AutoScaleMode to Font, which Load switches back to None. Both Resize and ResizeEnd use
        /// the same handler.
        /// </summary>
        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(sswithMouseForm));
            this.ssWithMouseViewer = new PictureBox();
            this.SharingStartPauseButton = new Button();
            this.SharingStopButton = new Button();
            this.activelySharingGif = new PictureBox();
            this.conferenceNamePanel = new Panel();
            this.animatedDotsPicBox = new PictureBox();
            this.sharePauseLabel = new Label();
            this.shareExpandCollapse = new PictureBox();
            this.conferenceNameLabel = new Label();
            this.combinedPanel = new Panel();
            this.sharingControlPanel = new Panel();
            this.activeSharingPausedLabel = new Label();
            this.tooltipPanel = new Panel();
            this.tooltipTxtBox = new TextBox();
            this.trianglePicBox = new PictureBox();
            this.dragPanel = new Panel();
            ((ISupportInitialize)(this.ssWithMouseViewer)).BeginInit();
            ((ISupportInitialize)(this.activelySharingGif)).BeginInit();
            this.conferenceNamePanel.SuspendLayout();
            ((ISupportInitialize)(this.animatedDotsPicBox)).BeginInit();
            ((ISupportInitialize)(this.shareExpandCollapse)).BeginInit();
            this.combinedPanel.SuspendLayout();
            this.sharingControlPanel.SuspendLayout();
            this.tooltipPanel.SuspendLayout();
            ((ISupportInitialize)(this.trianglePicBox)).BeginInit();
            this.SuspendLayout();
            // 
            // ssWithMouseViewer
            // 
            this.ssWithMouseViewer.BackColor = Color.Black;
            this.ssWithMouseViewer.BackgroundImageLayout = ImageLayout.None;
            this.ssWithMouseViewer.Dock = DockStyle.Fill;
            this.ssWithMouseViewer.Location = new Point(0, 0);
            this.ssWithMouseViewer.Name = "ssWithMouseViewer";
            this.ssWithMouseViewer.Size = new Size(689, 257);
            this.ssWithMouseViewer.TabIndex = 1;
            this.ssWithMouseViewer.TabStop = false;
            // 
            // SharingStartPauseButton
            // 
            this.SharingStartPauseButton.Anchor = AnchorStyles.None;
            this.SharingStartPauseButton.BackColor = Color.FromArgb(50, 58, 69);
            this.SharingStartPauseButton.FlatAppearance.BorderColor = Color.FromArgb(50, 58, 69);
            this.SharingStartPauseButton.FlatStyle = FlatStyle.Flat;
            this.SharingStartPauseButton.ForeColor = Color.Transparent;
            this.SharingStartPauseButton.Image = Resources.start;
            this.SharingStartPauseButton.Location = new Point(152, 2);
            this.SharingStartPauseButton.Margin = new Padding(4);
            this.SharingStartPauseButton.Name = "SharingStartPauseButton";
            this.SharingStartPauseButton.Size = new Size(48, 44);
            this.SharingStartPauseButton.TabIndex = 2;
            this.SharingStartPauseButton.UseVisualStyleBackColor = false;
            this.SharingStartPauseButton.Click += new EventHandler(this.SharingStartPauseButton_Click);
            this.SharingStartPauseButton.MouseLeave += new EventHandler(this.SharingStartPauseButton_MouseLeave);
            this.SharingStartPauseButton.MouseHover += new EventHandler(this.SharingStartPauseButton_MouseHover);
            // 
            // SharingStopButton
            // 
            this.SharingStopButton.Anchor = AnchorStyles.None;
            this.SharingStopButton.BackColor = Color.FromArgb(50, 58, 69);
            this.SharingStopButton.FlatAppearance.BorderColor = Color.FromArgb(50, 58, 69);
            this.SharingStopButton.FlatAppearance.BorderSize = 0;
            this.SharingStopButton.FlatStyle = FlatStyle.Flat;
            this.SharingStopButton.ForeColor = Color.Transparent;
            this.SharingStopButton.Image = Resources.stop;
            this.SharingStopButton.Location = new Point(198, 2);
            this.SharingStopButton.Margin = new Padding(4);
            this.SharingStopButton.Name = "SharingStopButton";
            this.SharingStopButton.Size = new Size(48, 44);
            this.SharingStopButton.TabIndex = 4;
            this.SharingStopButton.UseVisualStyleBackColor = false;
            this.SharingStopButton.Click += new EventHandler(this.SharingStopButton_Click);
            this.SharingStopButton.MouseLeave += new EventHandler(this.SharingStopButton_MouseLeave);
            this.SharingStopButton.MouseHover += new EventHandler(this.SharingStopButton_MouseHover);
            // 
            // activelySharingGif
            // 
            this.activelySharingGif.Anchor = AnchorStyles.None;
            this.activelySharingGif.BackgroundImageLayout = ImageLayout.None;
            this.activelySharingGif.Image = Resources.Animated_dot_grey_bg_lower_resolution_20px;
            this.activelySharingGif.Location = new Point(106, 25);
            this.activelySharingGif.Margin = new Padding(0);
            this.activelySharingGif.Name = "activelySharingGif";
            this.activelySharingGif.Size = new Size(20, 10);
            this.activelySharingGif.TabIndex = 15;
            this.activelySharingGif.TabStop = false;
            // 
            // conferenceNamePanel
            // 
            this.conferenceNamePanel.Anchor = AnchorStyles.None;
            this.conferenceNamePanel.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            this.conferenceNamePanel.BackColor = Color.FromArgb(20, 20, 20);
            this.conferenceNamePanel.BackgroundImageLayout = ImageLayout.None;
            this.conferenceNamePanel.Controls.Add(this.animatedDotsPicBox);
            this.conferenceNamePanel.Controls.Add(this.sharePauseLabel);
            this.conferenceNamePanel.Controls.Add(this.shareExpandCollapse);
            this.conferenceNamePanel.Controls.Add(this.conferenceNameLabel);
            this.conferenceNamePanel.Cursor = Cursors.Default;
            this.conferenceNamePanel.ForeColor = Color.White;
            this.conferenceNamePanel.Location = new Point(0, 0);
            this.conferenceNamePanel.Margin = new Padding(0);
            this.conferenceNamePanel.Name = "conferenceNamePanel";
            this.conferenceNamePanel.RightToLeft = RightToLeft.Yes;
            this.conferenceNamePanel.Size = new Size(250, 26);
            this.conferenceNamePanel.TabIndex = 11;
            this.conferenceNamePanel.MouseDown += new MouseEventHandler(this.conferenceNamePanel_MouseDown);
            this.conferenceNamePanel.MouseMove += new MouseEventHandler(this.conferenceNamePanel_MouseMove);
            this.conferenceNamePanel.MouseUp += new MouseEventHandler(this.conferenceNamePanel_MouseUp);
            // 
            // animatedDotsPicBox
            // 
            this.animatedDotsPicBox.BackColor = Color.FromArgb(20, 20, 20);
            this.animatedDotsPicBox.BackgroundImageLayout = ImageLayout.Center;
            this.animatedDotsPicBox.Image = Resources.Animated_dot_rgb_20_20_20__bg_lower_resolution_20px;
            this.animatedDotsPicBox.Location = new Point(198, 11);
            this.animatedDotsPicBox.Margin = new Padding(0);
            this.animatedDotsPicBox.Name = "animatedDotsPicBox";
            this.animatedDotsPicBox.Size = new Size(20, 10);
            this.animatedDotsPicBox.TabIndex = 13;
            this.animatedDotsPicBox.TabStop = false;
            // 
            // sharePauseLabel
            // 
            this.sharePauseLabel.Font = new Font("Microsoft Sans Serif", 11F, FontStyle.Regular, GraphicsUnit.Pixel, ((byte)(0)));
            this.sharePauseLabel.ForeColor = Color.White;
            this.sharePauseLabel.Location = new Point(152, 5);
            this.sharePauseLabel.Margin = new Padding(0);
            this.sharePauseLabel.Name = "sharePauseLabel";
            this.sharePauseLabel.RightToLeft = RightToLeft.No;
            this.sharePauseLabel.Size = new Size(50, 15);
            this.sharePauseLabel.TabIndex = 13;
            this.sharePauseLabel.MouseDown += new MouseEventHandler(this.sharePauseLabel_MouseDown);
            this.sharePauseLabel.MouseMove += new MouseEventHandler(this.sharePauseLabel_MouseMove);
            this.sharePauseLabel.MouseUp += new MouseEventHandler(this.sharePauseLabel_MouseUp);
            // 
            // shareExpandCollapse
            // 
            this.shareExpandCollapse.BackColor = Color.FromArgb(20, 20, 20);
            this.shareExpandCollapse.BackgroundImage = Resources.fold;
            this.shareExpandCollapse.BackgroundImageLayout = ImageLayout.Center;
            this.shareExpandCollapse.Cursor = Cursors.Default;
            this.shareExpandCollapse.Location = new Point(228, 5);
            this.shareExpandCollapse.Margin = new Padding(0);
            this.shareExpandCollapse.Name = "shareExpandCollapse";
            this.shareExpandCollapse.Size = new Size(20, 15);
            this.shareExpandCollapse.SizeMode = PictureBoxSizeMode.CenterImage;
            this.shareExpandCollapse.TabIndex = 13;
            this.shareExpandCollapse.TabStop = false;
            this.shareExpandCollapse.Click += new EventHandler(this.shareExpandCollapse_Click);
            // 
            // conferenceNameLabel
            // 
            this.conferenceNameLabel.Anchor = AnchorStyles.None;
            this.conferenceNameLabel.AutoEllipsis = true;
            this.conferenceNameLabel.Font = new Font("Microsoft Sans Serif", 11F, FontStyle.Regular, GraphicsUnit.Pixel, ((byte)(0)));
            this.conferenceNameLabel.ForeColor = Color.FromArgb(186, 193, 199);
            this.conferenceNameLabel.Location = new Point(8, 6);
            this.conferenceNameLabel.Margin = new Padding(0);
            this.conferenceNameLabel.Name = "conferenceNameLabel";
            this.conferenceNameLabel.RightToLeft = RightToLeft.No;
            this.conferenceNameLabel.Size = new Size(131, 15);
            this.conferenceNameLabel.TabIndex = 1;
            this.conferenceNameLabel.UseMnemonic = false;
            this.conferenceNameLabel.MouseDown += new MouseEventHandler(this.conferenceNameLabel_MouseDown);
            this.conferenceNameLabel.MouseMove += new MouseEventHandler(this.conferenceNameLabel_MouseMove);
            this.conferenceNameLabel.MouseUp += new MouseEventHandler(this.conferenceNameLabel_MouseUp);
            // 
            // combinedPanel
            // 
            this.combinedPanel.BackColor = Color.Black;
            this.combinedPanel.Controls.Add(this.conferenceNamePanel);
            this.combinedPanel.Controls.Add(this.sharingControlPanel);
            this.combinedPanel.Location = new Point(39, 101);
            this.combinedPanel.Margin = new Padding(0);
            this.combinedPanel.Name = "combinedPanel";
            this.combinedPanel.Size = new Size(250, 75);
            this.combinedPanel.TabIndex = 12;
            // 
            // sharingControlPanel
            // 
            this.sharingControlPanel.Anchor = AnchorStyles.None;
            this.sharingControlPanel.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            this.sharingControlPanel.BackColor = Color.FromArgb(50, 58, 69);
            this.sharingControlPanel.Controls.Add(this.activelySharingGif);
            this.sharingControlPanel.Controls.Add(this.activeSharingPausedLabel);
            this.sharingControlPanel.Controls.Add(this.SharingStopButton);
            this.sharingControlPanel.Controls.Add(this.SharingStartPauseButton);
            this.sharingControlPanel.Location = new Point(0, 26);
            this.sharingControlPanel.Margin = new Padding(0);
            this.sharingControlPanel.Name = "sharingControlPanel";
            this.sharingControlPanel.Size = new Size(250, 49);
            this.sharingControlPanel.TabIndex = 6;
            // 
            // activeSharingPausedLabel
            // 
            this.activeSharingPausedLabel.Anchor = AnchorStyles.None;
            this.activeSharingPausedLabel.Font = new Font("Microsoft Sans Serif", 12F, FontStyle.Regular, GraphicsUnit.Pixel, ((byte)(0)));
            this.activeSharingPausedLabel.ForeColor = Color.White;
            this.activeSharingPausedLabel.Location = new Point(8, 17);
            this.activeSharingPausedLabel.Margin = new Padding(0);
            this.activeSharingPausedLabel.Name = "activeSharingPausedLabel";
            this.activeSharingPausedLabel.Size = new Size(110, 17);
            this.activeSharingPausedLabel.TabIndex = 14;
            // 
            // tooltipPanel
            // 
            this.tooltipPanel.Anchor = AnchorStyles.None;
            this.tooltipPanel.BackColor = Color.FromArgb(20, 20, 20);
            this.tooltipPanel.Controls.Add(this.tooltipTxtBox);
            this.tooltipPanel.Location = new Point(463, 112);
            this.tooltipPanel.Margin = new Padding(0);
            this.tooltipPanel.Name = "tooltipPanel";
            this.tooltipPanel.Size = new Size(115, 35);
            this.tooltipPanel.TabIndex = 13;
            // 
            // tooltipTxtBox
            // 
            this.tooltipTxtBox.Anchor = AnchorStyles.None;
            this.tooltipTxtBox.BackColor = Color.FromArgb(20, 20, 20);
            this.tooltipTxtBox.BorderStyle = BorderStyle.None;
            this.tooltipTxtBox.Cursor = Cursors.WaitCursor;
            this.tooltipTxtBox.Font = new Font("Microsoft Sans Serif", 12F, FontStyle.Regular, GraphicsUnit.Pixel, ((byte)(0)));
            this.tooltipTxtBox.ForeColor = Color.White;
            this.tooltipTxtBox.Location = new Point(3, 6);
            this.tooltipTxtBox.Margin = new Padding(0);
            this.tooltipTxtBox.Multiline = true;
            this.tooltipTxtBox.Name = "tooltipTxtBox";
            this.tooltipTxtBox.Size = new Size(110, 28);
            this.tooltipTxtBox.TabIndex = 0;
            this.tooltipTxtBox.TextAlign = HorizontalAlignment.Center;
            this.tooltipTxtBox.UseWaitCursor = true;
            // 
            // trianglePicBox
            // 
            this.trianglePicBox.Anchor = AnchorStyles.None;
            this.trianglePicBox.BackColor = Color.FromArgb(60, 69, 82);
            this.trianglePicBox.BackgroundImageLayout = ImageLayout.Stretch;
            this.trianglePicBox.Image = Resources.Triangle;
            this.trianglePicBox.Location = new Point(511, 103);
            this.trianglePicBox.Margin = new Padding(0);
            this.trianglePicBox.Name = "trianglePicBox";
            this.trianglePicBox.Size = new Size(15, 10);
            this.trianglePicBox.TabIndex = 1;
            this.trianglePicBox.TabStop = false;
            // 
            // dragPanel
            // 
            this.dragPanel.AutoSize = true;
            this.dragPanel.BackColor = Color.Red;
            this.dragPanel.Location = new Point(0, 0);
            this.dragPanel.Name = "dragPanel";
            this.dragPanel.Size = new Size(745, 10);
            this.dragPanel.TabIndex = 14;
            this.dragPanel.MouseDown += new MouseEventHandler(this.dragPanel_MouseDown);
            this.dragPanel.MouseMove += new MouseEventHandler(this.dragPanel_MouseMove);
            this.dragPanel.MouseUp += new MouseEventHandler(this.dragPanel_MouseUp);
            // 
            // sswithMouseForm
            // 
            this.AccessibleDescription = "ScreenshotCaptureWithMouse";
            this.AccessibleName = "ScreenshotCaptureWithMouse";
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(689, 257);
            this.ControlBox = false;
            this.Controls.Add(this.dragPanel);
            this.Controls.Add(this.trianglePicBox);
            this.Controls.Add(this.tooltipPanel);
            this.Controls.Add(this.combinedPanel);
            this.Controls.Add(this.ssWithMouseViewer);
            this.FormBorderStyle = FormBorderStyle.FixedSingle;
            this.Icon = ((Icon)(resources.GetObject("$this.Icon")));
            this.KeyPreview = true;
            this.Margin = new Padding(4);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.MinimumSize = new Size(127, 113);
            this.Name = "sswithMouseForm";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Text = "DalriNor";
            this.TopMost = true;
            this.Load += new EventHandler(this.sswithMouseForm_Load);
            this.Shown += new EventHandler(this.sswithMouseForm_Shown);
            this.ResizeEnd += new EventHandler(this.sswithMouseForm_Resize);
            this.KeyUp += new KeyEventHandler(this.sswithMouseForm_KeyUp);
            this.Resize += new EventHandler(this.sswithMouseForm_Resize);
            ((ISupportInitialize)(this.ssWithMouseViewer)).EndInit();
            ((ISupportInitialize)(this.activelySharingGif)).EndInit();
            this.conferenceNamePanel.ResumeLayout(false);
            ((ISupportInitialize)(this.animatedDotsPicBox)).EndInit();
            ((ISupportInitialize)(this.shareExpandCollapse)).EndInit();
            this.combinedPanel.ResumeLayout(false);
            this.sharingControlPanel.ResumeLayout(false);
            this.tooltipPanel.ResumeLayout(false);
            this.tooltipPanel.PerformLayout();
            ((ISupportInitialize)(this.trianglePicBox)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
