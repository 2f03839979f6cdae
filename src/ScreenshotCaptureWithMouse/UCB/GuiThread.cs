/*
 * Lets the capture threads query and signal the main form. Size and visibility are read directly
 * and report empty or false once the form starts closing. Close and send-status notices run on the
 * UI thread through Form.Invoke, using the delegates assigned by the form's owner.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using CalleLioPresenter.UCB;

namespace ScreenshotCaptureWithMouse.UCB
{
	public class GuiThread
	{
		//Common.
		public Form _form;
		public DelegateFormClose FormClose;
		public DelegateFrameSendStatusChange FrameSendStatusChange;
		public bool _IsClosing = false;

		public GuiThread(Form form)
		{
			_form = form;
			_form.FormClosing += delegate { FormClosing(); };
		}

		/// <summary>
		/// Desktop sharing shrinks the form by 6 on each side. Rectangle sharing shrinks it by 8
		/// and also drops a 36-pixel title panel, so a form at (0, 0, 800, 600) yields (8, 44, 784,
		/// 548).
		/// </summary>
		public Rectangle GetMainWindowRect()
		{
			if (_IsClosing)
				return new Rectangle();
			try
			{
				Rectangle rect = new Rectangle(_form.Location.X, _form.Location.Y, _form.Width, _form.Height);
				switch (UCBCommands.sharingType)
				{
					case UCBCommands.SharingType.desktop:
						rect.Inflate(-6, -6); //window location passed by UCB
						break;
					case UCBCommands.SharingType.rect:
						rect.Inflate(-8, -8);
						rect.Y += 36;  //Title Panel
						rect.Height -= 36;
						break;
				}
				return rect;
			}
			catch { }
			return new Rectangle();
		}

		void FormClosing()
		{
			_IsClosing = true;
		}

		/// <summary>
		/// Failures of Invoke are swallowed, so a worker thread never throws from here.
		/// </summary>
		public void ShowMessageAndExit(String message)
		{
			if (_IsClosing)
				return;
			try
			{
				_form.Invoke(FormClose, new object[] { message });
			}
			catch { }
		}

		/// <summary>
		/// Unlike ShowMessageAndExit, this neither checks _IsClosing nor catches exceptions, so
		/// failures reach the capture loop.
		/// </summary>
		public void UpdateLastFrameSendStatusChange(Boolean fail)
		{
			_form.Invoke(FrameSendStatusChange, new object[] { fail });
		}

        public Boolean IsMainWindowVisible()
        {
            if (_IsClosing)
                return false;
            try
            {
                return _form.Visible;
            }
            catch { }
            return false;
        }

        public delegate void DelegateFormClose(String message);
		public delegate void DelegateFrameSendStatusChange(Boolean fail);
	}
}
