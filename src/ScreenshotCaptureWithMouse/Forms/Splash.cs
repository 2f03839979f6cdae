/*
 * Shows a borderless splash while a background worker gathers OS details, requests sharing info,
 * posts a started event and fetches version update info. A timer appends a dot to the wait message
 * every second. When the work ends, the completion handler may show a required or optional upgrade
 * dialog and start the installer. It sets CloseApp where the program should stop, then closes the
 * splash.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using ScreenshotCaptureWithMouse.utils;
using ScreenshotCaptureWithMouse;
using NetworkInterface;
using ScreenshotCaptureWithMouse.Properties;
using CalleLioPresenter.UCB;

namespace ScreenshotCaptureWithMouse.Forms
{
    public class Splash : Form
    {
        /// <summary>
        /// Set when startup work fails or an upgrade is being applied. It is public so code outside
        /// the form can read it.
        /// </summary>
        public bool CloseApp = false;

        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Label labelSplash;
        private System.ComponentModel.BackgroundWorker backgroundWorkerSplash;
        private System.Windows.Forms.Timer timerSplash;

        public Splash()
        {
            InitializeComponent();
            labelSplash.Text = LocalizableStrings.WaitMessage;
            this.CenterToScreen();
            // The worker starts in the constructor, so the startup work begins before the form is
            // shown.
            this.backgroundWorkerSplash.RunWorkerAsync();
        }

        private void backgroundWorkerSplash_DoWork(object sender, System.ComponentModel.DoWorkEventArgs e)
        {
            // An exception skips the remaining steps. It is logged, shown to the user and turns
            // CloseApp on.
            try
            {
                OSInfo osInfo = new OSInfo();
                osInfo.GetInfo();
                HTTPRequestManager requestManager = new HTTPRequestManager();
                requestManager.GetSharingInfo();

                requestManager.PostPresenterStartedEvent();

                UCBCommands.GetVersionUpdateInfo(osInfo.AppAssemblyVersion);
            }
            catch (Exception exc)
            {
                Log.WriteLine(exc.ToString());
                MessageBox.Show(exc.Message);
                CloseApp = true;
            }
        }

        private void backgroundWorkerSplash_RunWorkerCompleted(object sender, System.ComponentModel.RunWorkerCompletedEventArgs e)
        {
            if (CloseApp)
            {
                this.Close(); //We don't want the app to keep waiting
            }

            // Update checks run only when IsEndo is false.
            if (UCBCommands.IsEndo == false)
            {
                if (UCBCommands.ucbUpdater.UpdateRequired)
                {
                    DialogResult answer;
                    using (UpgradeDialogBox dlg = new UpgradeDialogBox(UpgradeDialogBox.Option.Required))
                        answer = dlg.ShowDialog();
                    // Any result other than Cancel, including the Yes from the upgrade button,
                    // launches the installer from winPresenterInstallerURL.
                    if (answer != DialogResult.Cancel)
                    {
                        OSInfo os = new OSInfo();
                        os.RunPresenterMSI(UCBCommands.winPresenterInstallerURL);
                    }

                    // A required update ends the run whether the user upgraded or chose Exit.
                    CloseApp = true; //We don't want the app to keep waiting
                }
                else if (UCBCommands.ucbUpdater.UpdateOptional)
                {
                    DialogResult ret;
                    using (UpgradeDialogBox dlg = new UpgradeDialogBox(UpgradeDialogBox.Option.Optional))
                        ret = dlg.ShowDialog();
                    if (ret != DialogResult.Cancel)
                    {
                        OSInfo os = new OSInfo();
                        os.RunPresenterMSI(UCBCommands.winPresenterInstallerURL);
                        // Skipping an optional update leaves CloseApp unchanged, so startup
                        // carries on.
                        CloseApp = true; //Update will be applied
                    }
                }
            }

            this.Close();
        }

        private void timerSplash_Tick(object sender, EventArgs e)
        {
            // Grows by one dot on each one-second tick.
            labelSplash.Text += ".";
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.labelSplash = new System.Windows.Forms.Label();
            this.backgroundWorkerSplash = new System.ComponentModel.BackgroundWorker();
            this.timerSplash = new System.Windows.Forms.Timer(this.components);
            this.SuspendLayout();
            // 
            // labelSplash
            // 
            this.labelSplash.AutoSize = true;
            this.labelSplash.BackColor = System.Drawing.Color.Transparent;
            this.labelSplash.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.labelSplash.ForeColor = System.Drawing.Color.FromArgb(21, 50, 95);
            this.labelSplash.Location = new System.Drawing.Point(124, 426);
            this.labelSplash.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.labelSplash.Name = "labelSplash";
            this.labelSplash.Size = new System.Drawing.Size(317, 20);
            this.labelSplash.TabIndex = 1;
            this.labelSplash.Text = "Please Wait While Presenter is Starting...";
            // 
            // backgroundWorkerSplash
            // 
            this.backgroundWorkerSplash.DoWork += new System.ComponentModel.DoWorkEventHandler(this.backgroundWorkerSplash_DoWork);
            this.backgroundWorkerSplash.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(this.backgroundWorkerSplash_RunWorkerCompleted);
            // 
            // timerSplash
            // 
            this.timerSplash.Enabled = true;
            this.timerSplash.Interval = 1000;
            this.timerSplash.Tick += new System.EventHandler(this.timerSplash_Tick);
            // 
            // Splash
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 16F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackgroundImage = Resources.icon_for_alt_tab;
            this.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            this.ClientSize = new System.Drawing.Size(571, 537);
            this.Controls.Add(this.labelSplash);
            this.DoubleBuffered = true;
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "Splash";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.Text = "Splash";
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
