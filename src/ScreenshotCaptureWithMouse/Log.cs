using System;
using System.Globalization;
using System.IO;

namespace ScreenshotCaptureWithMouse
{
	internal static class Log
	{
		/// <summary>
		/// An oject to sync access to the methods.
		/// </summary>
		private static readonly object _syncObject = new object();

		/// <summary>
		/// Defines the primitive method for how a logfile gets written.
		/// </summary>
		private static TextWriter textLogWriter = null;

		/// <summary>
		/// Opens up a new file writer for a logfile.
		/// </summary>
		static Log()
		{
			// Any failure while preparing the log leaves textLogWriter null. WriteLine then does
			// nothing, so logging problems never stop the class from loading.
			try
			{
				// Delete all but the last 7 days of log files.
				// Log files are maintained in a folder that is never changing, even after reinstall.
				// This results in growing log file size over a long period of time.
				// Deleting log files older than 7 days is the desired (acceptable) behaviour.
				string LogDir = Environment.GetEnvironmentVariable("LocalAppData") +
					@"\Mitel\Logs";
				Directory.CreateDirectory(LogDir);
				RemoveOldLogs(LogDir);
				// There is one file per day, named Presenter_ plus the yyMMdd date. AppendText
				// continues that day's file if it already exists.
				textLogWriter = File.AppendText(LogDir + @"\\" + @"Presenter_" +
					DateTime.Now.ToString("yyMMdd") + ".log");
			}
			catch // do not throw an exception and abandon logging
			{
				textLogWriter = null;
			}
		}
		static void RemoveOldLogs(string directory)
		{
			try
			{
				DateTime todayMinus7 = DateTime.Now.AddDays(-7);
				foreach (string file in Directory.GetFiles(directory, "*Presenter*.log"))
				{
					try
					{
						// A name that does not parse as yyMMdd throws and is skipped by the inner
						// catch, so one odd file does not stop cleanup of the others.
						string[] dateParts = Path.GetFileName(file).Replace("Presenter_", "").Replace(".log", "").Split('_');
						if (dateParts.Length > 1)
							continue; // Presenter_yyMMdd_1.log i.e. continued log file like Presenter_210205_1.log
						if (DateTime.ParseExact(dateParts[0], "yyMMdd", System.Globalization.CultureInfo.InvariantCulture) < todayMinus7)
							File.Delete(file);
					}
					catch { }
				}
			}
			catch { }
		}

		/// <summary>
		/// Writes a message to the logfile.
		/// </summary>
		/// <param name="logMessage">The message to write.</param>
		public static void WriteLine(String logMessage)
		{
			lock (_syncObject)
			{
				try
				{
					if (textLogWriter == null)
					{
						return;
					}
					textLogWriter.WriteLine("{0} {1}", DateTime.Now.ToString("HH:mm:ss.fff "), logMessage);
					// Each line is flushed so entries reach the file even if Close is never
					// called.
					textLogWriter.Flush();
				}
				catch // do not throw an exception and abandon logging
				{
					return;
				}
			}
		}

		/// <summary>
		/// Close the TextLogWriter.
		/// </summary>
		public static void Close()
		{
			// The closing line is written while the writer is still open. After Close, later
			// WriteLine calls return at the null check.
			WriteLine("**************** Presenter is closed ****************");
			lock (_syncObject)
			{
				if (textLogWriter != null)
				{
					textLogWriter.Close();
				}
				textLogWriter = null;
			}
		}
	}
}
