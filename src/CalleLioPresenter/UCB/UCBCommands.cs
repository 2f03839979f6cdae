using System;
using System.Collections.Generic;
using NetworkInterface;
using ScreenshotCaptureWithMouse.UCB;

namespace CalleLioPresenter.UCB
{
	/// <summary>
	/// What the launch link says about the sharing, and the addresses of the conference server's
	/// calls that are built from it.
	/// </summary>
	public static class UCBCommands
	{
		public enum SharingType { desktop, window, rect };

		public static SharingType sharingType = SharingType.desktop;
		public static string serverURL = "";
		public static string userID = "";
		public static string conferenceID = "";
		public static string meetingTitle = "";
		public static bool IsEndo = false;
		public static UCBUpdater ucbUpdater = new UCBUpdater();
		public static string winPresenterInstallerURL = "";

		/// <summary>
		/// Reads the still-escaped launch link: an optional scheme, then key=value pairs joined by
		/// '&amp;' with percent-escaped values; a trailing '/' is dropped.
		/// </summary>
		public static void HandleLaunchString(string launchString)
		{
			string link = launchString.Trim().TrimEnd('/');
			int colon = link.IndexOf(':');
			int equals = link.IndexOf('=');
			if (colon != -1 && (equals == -1 || colon < equals))
				link = link.Substring(colon + 1).TrimStart('/');

			Dictionary<string, string> values = ParseValues(link);
			serverURL = GetValue(values, "server").TrimEnd('/');
			userID = GetValue(values, "userid");
			conferenceID = GetValue(values, "conferenceid");
			IsEndo = GetValue(values, "--client") == "endo";
			sharingType = (SharingType)Enum.Parse(typeof(SharingType), GetValue(values, "sharingtype", "desktop"), true);
		}

		/// <summary>
		/// Splits key=value pairs joined by '&amp;' and unescapes the values.
		/// </summary>
		public static Dictionary<string, string> ParseValues(string text)
		{
			Dictionary<string, string> values = new Dictionary<string, string>();
			foreach (string pair in text.Split('&'))
			{
				int equals = pair.IndexOf('=');
				if (equals > 0)
					values[pair.Substring(0, equals).ToLowerInvariant()] = Uri.UnescapeDataString(pair.Substring(equals + 1));
			}
			return values;
		}

		public static string GetValue(Dictionary<string, string> values, string key, string fallback = "")
		{
			string value;
			return values.TryGetValue(key, out value) ? value : fallback;
		}

		/// <summary>
		/// The address of a server call, with who shares and into which conference in its query.
		/// </summary>
		public static string GetUrl(string path)
		{
			return serverURL + path + (path.Contains("?") ? "&" : "?") + "userid=" + Uri.EscapeDataString(userID) +
				"&conferenceid=" + Uri.EscapeDataString(conferenceID);
		}

		public static void GetVersionUpdateInfo(string assemblyVersion)
		{
			Dictionary<string, string> values = ParseValues(HTTPRequestManager.HttpRequest("GET",
				GetUrl("/presenter/version?version=" + Uri.EscapeDataString(assemblyVersion ?? ""))));
			winPresenterInstallerURL = GetValue(values, "installer");
			ucbUpdater.CheckVersion(GetValue(values, "version", null), GetValue(values, "minversion", null), assemblyVersion);
		}

		public static string GetUploadScreenUrl(bool isKeyFrame)
		{
			return GetUrl("/screensharing/frame?keyframe=" + (isKeyFrame ? "1" : "0"));
		}
	}
}
