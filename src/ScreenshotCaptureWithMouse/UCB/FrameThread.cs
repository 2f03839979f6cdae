/*
 * Runs the screen-sharing capture loops and the start, pause and stop steps around them. Each loop
 * runs on a thread-pool thread. It captures a frame and sends it through ucbDisplay, and it
 * reports send-status changes and fatal errors to the form through GuiThread. The loops read
 * isCapturing, isPaused and captureRun on every pass, so clearing isCapturing, setting isPaused or
 * starting a newer loop ends a running one. LaunchSharing must run first, since it sets
 * _guiThread, ucbDisplay and the request manager that the loops use.
 */
using ST.UCB;
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Threading;
using CalleLioPresenter.Snap;
using CalleLioPresenter.UCB;
using NetworkInterface;
using ScreenshotCaptureWithMouse.ScreenCapture;
using ScreenshotCaptureWithMouse.utils;
using PresenterWinForms35.Networking;

namespace ScreenshotCaptureWithMouse.UCB
{
	static class FrameThread
	{
		/// <summary>
		/// Set by the start methods and cleared by StopSharing; the loops read it without locking.
		/// </summary>
		public static bool isCapturing = false;
		public static bool isPaused = false;
		public static HTTPRequestManager httpReqManager = new HTTPRequestManager();
		public static Mutex mutexPaused = new Mutex();
		public static UCBDisplay ucbDisplay = null;
		public static GuiThread _guiThread;

		public static bool closingApp = false;
		public static IntPtr HwndAppSharing;
		static int captureRun = 0; // the newest capture loop; an older one ends at its next check

		/// <summary>
		/// Leaves sharing paused, so StartDesktopCapturing and StartRectCapturing do nothing until
		/// StartSharing clears isPaused.
		/// </summary>
		public static void LaunchSharing(GuiThread form)
		{
			_guiThread = form;
			httpReqManager = new HTTPRequestManager();
			ucbDisplay = new UCBDisplay(httpReqManager);
			isPaused = true; // start/pause processing is the same flag as setting up for sharing.
		}

		public static void StartSharing()
		{
			// skip if starting a new process when already processing, and not changing the flag isPaused 
			if (!isPaused && isCapturing) return;

			// If the server says another share is in progress, that share is stopped and the start
			// is tried once more; any other web error reaches the caller.
			try
			{
				httpReqManager.StartScreenSharing();
			}
			catch (System.Net.WebException webEx) //screen sharing already in progress
			{
				using (System.Net.WebResponse response = webEx.Response)
				{
					if (response != null && new System.IO.StreamReader(response.GetResponseStream()).ReadToEnd().Contains("ScreenSharing already in progress"))
					{
						Log.WriteLine("Screen sharing by another presenter is already in progress. End that screen share and we'll try again.");
						httpReqManager.StopScreenSharing();
						httpReqManager.StartScreenSharing();
					}
					else throw webEx;
				}
			}

			// isPaused is cleared before each start call because StartDesktopCapturing and
			// StartRectCapturing return at once while it is set.
			if (UCBCommands.sharingType == UCBCommands.SharingType.desktop)
			{
				isPaused = false;
				StartDesktopCapturing();
			}
			else if (UCBCommands.sharingType == UCBCommands.SharingType.rect)
			{
				isPaused = false;
				StartRectCapturing();
			}
			else // windows App sharing
			{
				isCapturing = true;
				isPaused = false;
				StartAppWindowSharing(HwndAppSharing);
				EnumMainWindows.WindowShow(HwndAppSharing);
			}
			isPaused = false;
		}

		/// <summary>
		/// A running loop exits at its next check; StartSharing later queues a new one.
		/// </summary>
		public static void PauseSharing()
		{
			isPaused = true;
			httpReqManager.PauseScreenSharing();
		}

		/// <summary>
		/// Clearing isCapturing first means only the first call per session stops the server share;
		/// errors from the request are swallowed.
		/// </summary>
		public static void StopSharing()
		{
			try
			{
				if (isCapturing && httpReqManager != null)
				{
					isCapturing = false;
					httpReqManager.StopScreenSharing();
				}
			}
			catch { }

		}

		public static void StartDesktopCapturing()
		{
			if (isPaused)
				return;

			isCapturing = true;
			isPaused = false;
			Log.WriteLine("StartDesktopCapturing");
			StartRectCapturing();
		}

		public static void StartRectCapturing()
		{
			if (isPaused)
				return;
			isCapturing = true;
			bool bForceKeyFrame = true;
			bool lastFrameFailStatus = false;
			// The loop keeps this number and exits at its next check once a newer start increments
			// captureRun, so after a restart only the newest loop goes on.
			int run = ++captureRun;
			ThreadPool.QueueUserWorkItem(new WaitCallback(state =>
			{
				Log.WriteLine("CaptureRectWithCursor started isCapturing:" + isCapturing);
				try
				{
					// A foreground thread keeps the process alive while the loop runs.
					Thread.CurrentThread.IsBackground = false;
					while (isCapturing && !isPaused && run == captureRun)
					{
						if (!_guiThread.IsMainWindowVisible())
						{
							Log.WriteLine("Main Window Not Visible");
							SendStopSharingMessageToUCB("Main Window Not Visible");
							return;
						}

						//Get window Drawing rect.
						var rect = _guiThread.GetMainWindowRect();
						// For rectangle sharing, a main window rect of (100, 100, 800, 600)
						// becomes (112, 78, 776, 610).
						if (UCBCommands.sharingType == UCBCommands.SharingType.rect)
						{
							rect.X += 12;
							rect.Y -= 22;
							rect.Width -= 24;
							rect.Height += 10;
						}
						else if (UCBCommands.sharingType == UCBCommands.SharingType.desktop)
						{
							rect.X += 12;
							rect.Y += 7;
							rect.Width -= 24;
							rect.Height -= 20;
						}
						Log.WriteLine(String.Format("CaptureRectWithCursor {0} {1} {2} {3}", rect.X, rect.Y, rect.Width, rect.Height));
						using (Bitmap bmpScreenCapture = CaptureScreen.CaptureRectWithCursor(rect.X, rect.Y, rect.Width, rect.Height))
						{
							// Only the first frame of a loop is a forced key frame; bForceKeyFrame
							// is cleared after each full pass.
							UCBFrameResponse response = new UCBFrameResponse(ucbDisplay.SendToUCB(bmpScreenCapture, bForceKeyFrame));

							if (response.IsError)
							{
								throw response.exception;
							}
						}

						// The form is notified only when the last packet's failure flag flips, not
						// on every frame.
						if (lastFrameFailStatus != UCBPacketHeader.lastPacketFailed)
						{
							lastFrameFailStatus = UCBPacketHeader.lastPacketFailed;
							//Notify GUI frame send status change.
							_guiThread.UpdateLastFrameSendStatusChange(lastFrameFailStatus);
						}
						bForceKeyFrame = false;
					}
				}
				catch (UCBFrameResponseException ex)
				{
					Log.WriteLine(ex.ToString());
					if (ex.code != "800") // 800 is the message from UCB when the presenter has stopped sharing
					{
						SendStopSharingMessageToUCB(ex.Message);
					}
					// Code 400 ends the whole application; any other code passes the message to
					// ShowMessageAndExit.
					if (ex.code == "400")//UCB return Shut down
					{
						System.Windows.Forms.Application.Exit();
					}
					else
						_guiThread.ShowMessageAndExit(ex.Message);
				}
				catch (System.Net.WebException wEx)
				{
					Log.WriteLine(wEx.ToString());

					// The server is told to stop unless the connection itself failed or was
					// closed.
					if (wEx.Status != System.Net.WebExceptionStatus.ConnectFailure && wEx.Status != System.Net.WebExceptionStatus.ConnectionClosed)
						SendStopSharingMessageToUCB(wEx.Message);
					String errorMessage = HTTPRequestManager.HandleWebException(wEx);
					_guiThread.ShowMessageAndExit(errorMessage);
				}
				catch (Exception ex)
				{
					Log.WriteLine(ex.ToString());
					SendStopSharingMessageToUCB(ex.Message);
					_guiThread.ShowMessageAndExit(ex.Message);
				}
				Log.WriteLine("CaptureRectWithCursor Finished isCapturing:" + isCapturing);

			}), null);
		}

		private static void SendStopSharingMessageToUCB(string message)
		{
			httpReqManager.StopScreenSharing();
		}

		/// <summary>
		/// Follows the same loop pattern as StartRectCapturing, but each frame comes from the
		/// shared window's screen rectangle through CaptureAppRectWithCursor.
		/// </summary>
		public static void StartAppWindowSharing(IntPtr hWnd)
		{
			isCapturing = true;
			bool bForceKeyFrame = true;
			int run = ++captureRun;

			ThreadPool.QueueUserWorkItem(new WaitCallback(state =>
			{
				try
				{
					Thread.CurrentThread.IsBackground = false;
					Boolean lastFrameFailedStatus = false;
					while (isCapturing && !isPaused && run == captureRun)
					{
						Rectangle rect = ST.PInvoke.USER32.GetWindowRectangle(hWnd);
						Boolean frameSkipDueToVisibility = false;

						rect.Inflate(-3, -3);	// space between application window and snap window on window maximated to the screen
						using (Bitmap bmpScreenCapture = CaptureScreen.CaptureAppRectWithCursor(HwndAppSharing, rect, ref frameSkipDueToVisibility))
						{
							if (bmpScreenCapture == null)
							{
								Log.WriteLine("ERROR: CaptureAppRectWithCursor returned null");
								// A null frame, from a too-small window or covering windows that
								// changed during the copy, is not sent, and the loop captures
								// again at once. bForceKeyFrame stays set until a pass completes.
								continue;
							}
							if (isCapturing && !isPaused && run == captureRun) // in-flight thread after stop sharing? don't send anything then!
							{
								UCBFrameResponse response = new UCBFrameResponse(ucbDisplay.SendToUCB(bmpScreenCapture, bForceKeyFrame));

								if (response.IsError)
								{
									throw response.exception;
								}
							}
						}

						if (lastFrameFailedStatus != UCBPacketHeader.lastPacketFailed)
						{
							lastFrameFailedStatus = UCBPacketHeader.lastPacketFailed;
							//Notify GUI frame send status change.
							_guiThread.UpdateLastFrameSendStatusChange(lastFrameFailedStatus);
						}
						bForceKeyFrame = false;
					}
				}
				catch (System.ComponentModel.Win32Exception e)
				{
					Log.WriteLine(e.ToString());
					var message = e.Message;
					if (e.NativeErrorCode == 6) //IE will be closed with this message and presenter wont understand
						message = "Capture Application Not Visible will close presenter";
					SendStopSharingMessageToUCB(message);
					_guiThread.ShowMessageAndExit(message);
				}
				catch (UCBFrameResponseException ex)
				{
					Log.WriteLine(ex.ToString());
					if (ex.code != "800") // 800 is the message from UCB when the presenter has stopped sharing
					{
						SendStopSharingMessageToUCB(ex.Message);
					}
					if (ex.code == "400")//UCB return Shut down
					{
						System.Windows.Forms.Application.Exit();
					}
					else
						_guiThread.ShowMessageAndExit(ex.Message);
				}
				catch (System.Net.WebException wEx)
				{
					Log.WriteLine(wEx.ToString());
					if (wEx.Status != System.Net.WebExceptionStatus.ConnectFailure && wEx.Status != System.Net.WebExceptionStatus.ConnectionClosed)
						SendStopSharingMessageToUCB(wEx.Message);
					String errorMessage = HTTPRequestManager.HandleWebException(wEx);
					_guiThread.ShowMessageAndExit(errorMessage);
				}
				catch (Exception ex)
				{
					Log.WriteLine(ex.ToString());
					SendStopSharingMessageToUCB("ERROR: Exception");
					_guiThread.ShowMessageAndExit(ex.Message);
				}
				Log.WriteLine("CaptureRectWithCursor Finished isCapturing:" + isCapturing);
			}), null);
		}
	}
}
