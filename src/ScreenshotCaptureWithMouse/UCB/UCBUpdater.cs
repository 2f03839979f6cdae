/*
 * Compares dotted four-part versions to decide whether an update is required or only optional.
 */
using System;
using System.Linq;

namespace ScreenshotCaptureWithMouse.UCB
{
	public class UCBUpdater
	{
		public bool UpdateRequired = false;
		public bool UpdateOptional = false;

		/// <summary>
		/// Required means the minimum version is above the assembly version; optional means the
		/// current version is. A null input or a parse error returns false, and a parse error is
		/// also logged.
		/// </summary>
		public bool CheckVersion(String mnhVersion, String mnhMinVersion, String assemblyVersion)
		{
			try
			{
				if (mnhVersion == null || mnhMinVersion == null)
					return false;

				//Check if UpdateRequired
				UpdateRequired = IsFirstGreaterSecond(GetVersionArray(mnhMinVersion), GetVersionArray(assemblyVersion));

				//Check if UpdateOptional
				UpdateOptional = IsFirstGreaterSecond(GetVersionArray(mnhVersion), GetVersionArray(assemblyVersion));

				return UpdateRequired || UpdateOptional;
			}
			catch (Exception ex)
			{
				Log.WriteLine(ex.ToString());
				return false;
			}
		}

		bool IsFirstGreaterSecond(int[] first, int[] second)
		{
			if (first.Count() != 4 || second.Count() != 4)
				return false;

			for (int index = 0; index < 4; index++)
			{
				if (first[index] > second[index])
					return true;

				if (first[index] < second[index])
					return false;
			}
			return false;
		}

		int[] GetVersionArray(String version)
		{
			int[] resultVersion = new int[4];
			String[] sVer = version.Split('.');

			// A version without exactly four parts becomes 0.0.0.0.
			if (sVer.Count() != 4)
				return resultVersion;

			for (int index = 0; index < sVer.Count(); index++)
			{
				resultVersion[index] = int.Parse(sVer[index]);
			}
			return resultVersion;
		}
	}
}
