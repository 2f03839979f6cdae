using System;
using System.IO;
using System.Net;
using System.Text;
using CalleLioPresenter.UCB;
using ScreenshotCaptureWithMouse.UCB;
using ST.UCB;

namespace NetworkInterface
{
	/// <summary>
	/// Makes the conference server's calls. Answers are text; a call the server refuses throws
	/// its WebException.
	/// </summary>
	public class HTTPRequestManager
	{
		/// <summary>
		/// How long a frame upload may take before it counts as failed, in milliseconds.
		/// </summary>
		public static int UploadTimeout = 10000;

		public void GetSharingInfo()
		{
			UCBCommands.meetingTitle = UCBCommands.GetValue(UCBCommands.ParseValues(
				HttpRequest("GET", UCBCommands.GetUrl("/presenter/sharinginfo"))), "title");
		}

		public void PostPresenterStartedEvent()
		{
			HttpRequest("POST", UCBCommands.GetUrl("/presenter/event?event=started"));
		}

		public void StartScreenSharing()
		{
			HttpRequest("POST", UCBCommands.GetUrl("/screensharing/start"));
		}

		public void PauseScreenSharing()
		{
			HttpRequest("POST", UCBCommands.GetUrl("/screensharing/pause"));
		}

		public void StopScreenSharing()
		{
			HttpRequest("POST", UCBCommands.GetUrl("/screensharing/stop"));
		}

		public static string HttpRequest(string method, string url, byte[] body = null, int timeout = 100000)
		{
			HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
			request.Method = method;
			request.Timeout = timeout;
			if (method == "POST")
			{
				request.ContentType = "application/octet-stream";
				request.ContentLength = body == null ? 0 : body.Length;
				if (body != null)
					using (Stream stream = request.GetRequestStream())
						stream.Write(body, 0, body.Length);
			}
			using (WebResponse response = request.GetResponse())
			using (StreamReader reader = new StreamReader(response.GetResponseStream(), Encoding.UTF8))
				return reader.ReadToEnd();
		}

		/// <summary>
		/// Uploads a frame packet. A timed-out upload answers "" and sets lastPacketFailed.
		/// </summary>
		public static string HttpPOSTRawBytes(string url, byte[] bytes)
		{
			try
			{
				string response = HttpRequest("POST", url, bytes, UploadTimeout);
				UCBPacketHeader.lastPacketFailed = false;
				return response;
			}
			catch (WebException ex)
			{
				if (ex.Status != WebExceptionStatus.Timeout)
					throw;
				UCBPacketHeader.lastPacketFailed = true;
				return "";
			}
		}

		/// <summary>
		/// The text a user should read for a failed call: the server's message where it sent one,
		/// else the exception's.
		/// </summary>
		public static string HandleWebException(WebException ex)
		{
			string body = "";
			try
			{
				if (ex.Response != null)
					using (StreamReader reader = new StreamReader(ex.Response.GetResponseStream()))
						body = reader.ReadToEnd();
			}
			catch { }
			UCBFrameResponse frameResponse = new UCBFrameResponse(body);
			if (frameResponse.exception != null)
				return frameResponse.exception.Message;
			return String.IsNullOrEmpty(body) ? ex.Message : body;
		}
	}
}
