/*
 * Shows a top-most dialog that lists the windows returned by WindowSnap.GetAllWindows and hands
 * back the one the user picks. On load, each window's title becomes a list item, and its position
 * in the list matches its index in appArray. The owner-drawn DrawItem handler uses that same index
 * to paint the window's small icon, its title and a scaled preview. Selecting an item stores the
 * matching WindowSnap, sets DialogResult to OK and closes the form, and SelectedApp then returns
 * it.
 */
using ScreenshotCaptureWithMouse.Properties;
using System;
using System.Drawing;
using System.Windows.Forms;
using MinimizeCapture;

namespace ScreenshotCaptureWithMouse.Forms
{
    /// <summary>
    /// A dialog form which shows all the application windows currently running on the desktop
    /// and allows the user to select one.
    /// </summary>
    public class SelectApplication : Form
    {
        /// <summary>
        /// Windows shown in the list. Item i always describes appArray[i], so the drawing and
        /// selection handlers index into it directly.
        /// </summary>
        WindowSnap[] appArray;
        /// <summary>
        /// Stock preview drawn when a window has no image or sits at -32000 on either axis.
        /// </summary>
        Bitmap winImage;
        private WindowSnap selectedApp;
        private System.ComponentModel.IContainer components;
        ListView runningApplistView;
        /// <summary>
        /// Constructor
        /// </summary>
        public SelectApplication()
        {
            winImage = Resources.win_window_preview;
            Text = Resources.SelectApp;
            appArray = WindowSnap.GetAllWindows(true, true).ToArray();

            this.InitializeComponent();
            // With owner drawing on, an item shows only what runningApplistView_DrawItem paints.
            runningApplistView.OwnerDraw = true;

            this.Load += new System.EventHandler(this.SelectApplication_Load);
            this.runningApplistView.DrawItem += new System.Windows.Forms.DrawListViewItemEventHandler(this.runningApplistView_DrawItem);
        }
        private void SelectApplication_Load(object sender, EventArgs e)
        {
            ImageList imgList = new ImageList();
            imgList.ImageSize = new Size(200, 200);
            imgList.ColorDepth = ColorDepth.Depth32Bit;

            // Rebuilds the array that every later index lookup uses, so the list items match this
            // result and not the constructor's.
            appArray = WindowSnap.GetAllWindows(false, true).ToArray();

            for (int i = 0; i < appArray.Length; i++)
            {
                if (appArray[i].image != null)
                {
                    // A window whose X or Y is -32000 gets the stock image instead of its own
                    // capture.
                    if (appArray[i].imageRect.X != -32000 && appArray[i].imageRect.Y != -32000)
                        imgList.Images.Add(appArray[i].image);
                    else
                        imgList.Images.Add(winImage);
                }

                runningApplistView.Items.Add(appArray[i].Text);
                runningApplistView.Items[i].ImageIndex = i;
            }


            runningApplistView.LargeImageList = imgList;
    
        }

        private void runningApplistView_DrawItem(System.Object sender, System.Windows.Forms.DrawListViewItemEventArgs e)
        {
            const uint WM_GETICON = 0x007F;
            const int IDI_APPLICATION = 32512;
            IntPtr ICON_SMALL = new IntPtr(2);
            // Asks the window for its small icon with WM_GETICON. A zero handle means none came
            // back, so the system's default application icon is loaded instead.
            IntPtr hIcon = ST.PInvoke.USER32.SendMessage(appArray[e.ItemIndex].Handle, WM_GETICON, ICON_SMALL, IntPtr.Zero);

            if (hIcon == IntPtr.Zero)
                hIcon = ST.PInvoke.USER32.LoadIcon(IntPtr.Zero, (IntPtr)IDI_APPLICATION);

            Bitmap appIcon;
            // The icon is copied into a 30 by 30 bitmap so the Icon and the intermediate bitmap
            // can be disposed right away.
            using (Icon icon = System.Drawing.Icon.FromHandle(hIcon))
            using (Bitmap iconImage = icon.ToBitmap())
                appIcon = new Bitmap(iconImage, 30, 30);
            Image preview;
            
            if (appArray[e.ItemIndex].image == null || (appArray[e.ItemIndex].imageRect.X == -32000 || appArray[e.ItemIndex].imageRect.Y == -32000))
                preview = winImage;
            else
                preview = appArray[e.ItemIndex].image;

            Font font = new Font("Arial", 10);
            // Shrinks the preview to 50 pixels less than the item bounds on each axis unless that
            // would be zero or less. For example, 200 by 200 bounds give a 150 by 150 thumbnail,
            // while a width of 40 stays 40. The thumbnail is a new image, which is why it is
            // disposed at the end.
            preview = preview.GetThumbnailImage(e.Bounds.Width - 50 > 0 ? e.Bounds.Width - 50 : e.Bounds.Width, e.Bounds.Height - 50 > 0 ? e.Bounds.Height - 50 : e.Bounds.Height, null, new IntPtr());
            // Layout inside the item: icon at (20, 20), title in a 150 by 50 box from (50, 10)
            // with an ellipsis when too long, and preview from (10, 60).
            e.Graphics.DrawImage(appIcon, e.Bounds.X+20, e.Bounds.Y+20);

            TextRenderer.DrawText(e.Graphics, appArray[e.ItemIndex].Text, font, new Rectangle(e.Bounds.X + 50, e.Bounds.Y + 10, 150, 50), Color.Black, Color.White, TextFormatFlags.VerticalCenter | TextFormatFlags.EndEllipsis | TextFormatFlags.WordBreak);
            e.Graphics.DrawImage(preview, e.Bounds.X + 10, e.Bounds.Y + 60);
            appIcon.Dispose();
            preview.Dispose();
            font.Dispose();
        }
        void OnItemSelected(object sender, System.EventArgs e)
        {
            // Deselecting also raises SelectedIndexChanged. With no selected index nothing happens
            // and the dialog stays open.
            if (runningApplistView.SelectedIndices.Count > 0)
            {
                int selectedIndex = runningApplistView.SelectedIndices[0];
                this.selectedApp = appArray[selectedIndex];
               
                DialogResult = DialogResult.OK;
                this.Close();
            }
        }

        /// <summary>
        /// Returns the application window of the selected application or null otherwise
        /// </summary>
        public WindowSnap SelectedApp
        {
            get
            {
                // Null until an item has been selected.
                return selectedApp;
            }
        }
        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Required method for Designer support
        /// </summary>
        private void InitializeComponent()
        {
            this.runningApplistView = new System.Windows.Forms.ListView();
            this.SuspendLayout();
            // 
            // runningApplistView
            // 
            this.runningApplistView.BackColor = System.Drawing.SystemColors.HighlightText;
            this.runningApplistView.Dock = System.Windows.Forms.DockStyle.Fill;
            this.runningApplistView.ForeColor = System.Drawing.Color.Black;
            this.runningApplistView.Location = new System.Drawing.Point(0, 0);
            this.runningApplistView.MultiSelect = false;
            this.runningApplistView.Name = "runningApplistView";
            this.runningApplistView.Size = new System.Drawing.Size(993, 425);
            this.runningApplistView.TabIndex = 8;
            this.runningApplistView.UseCompatibleStateImageBehavior = false;
            this.runningApplistView.SelectedIndexChanged += new System.EventHandler(this.OnItemSelected);
            // 
            // SelectApplication
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(993, 425);
            this.Controls.Add(this.runningApplistView);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "SelectApplication";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Select an application to share";
            this.TopMost = true;
            this.ResumeLayout(false);

        }

    }
}
