/*
 * Helpers for logging runtime details, installing a downloaded MSI package and measuring elapsed
 * time.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Reflection;

namespace ScreenshotCaptureWithMouse.utils
{
	public class OSInfo
	{
		public string AppAssemblyVersion = "";

		private string GetAppAssemblyVersion()
		{
			var localAssemblyVersion = FileVersionInfo.GetVersionInfo(Assembly.GetExecutingAssembly().Location);

			// Also caches the file version in AppAssemblyVersion.
			return AppAssemblyVersion = localAssemblyVersion.FileVersion;
		}

		public void GetInfo()
		{
			Log.WriteLine(
				String.Format(".Net framework: {0}", Environment.Version.ToString()));

			Log.WriteLine("Application Version: " + GetAppAssemblyVersion());

			Log.WriteLine(
				String.Format("OS: {0}", Environment.OSVersion.ToString()));
		}

		/// <summary>
		/// The file keeps the name from the URL path, so a path ending in Setup.msi is saved as
		/// Setup.msi in the temp folder. It is then handed to msiexec /i without waiting for the
		/// installer.
		/// </summary>
		public void RunPresenterMSI(string downloadURL)
		{
			//download URL
			string tempPath = Path.Combine(Path.GetTempPath(), Path.GetFileName(new Uri(downloadURL).LocalPath));
			using (WebClient webClient = new WebClient())
			{
				webClient.DownloadFile(downloadURL, tempPath);
			}
			Log.WriteLine(String.Format("Downloaded to {0} from {1}", tempPath, downloadURL));

			// run tempPath
			using (Process process = new Process { StartInfo = { FileName = "msiexec", Arguments = "/i \"" + tempPath + "\"" } })
				process.Start();
		}

	}

	public class TimeDiff
	{
		DateTime _initialTime;
		public void Reset()
		{
			_initialTime = new DateTime();
		}
		public void SetInitialTimeToNow()
		{
			_initialTime = DateTime.Now;
		}
		/// <summary>
		/// A new or reset instance holds the default DateTime, which equals DateTime.MinValue, so
		/// the first call starts timing and returns 0.
		/// </summary>
		public double GetDiffTimeNowInMilliseconds()
		{
			if (_initialTime.Equals(DateTime.MinValue))
			{
				SetInitialTimeToNow();
				return 0.0;
			}
			return (DateTime.Now - _initialTime).TotalMilliseconds;
		}
	}
}
