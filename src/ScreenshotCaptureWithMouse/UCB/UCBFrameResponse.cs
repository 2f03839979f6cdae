/*
 * Turns a text reply from the server into an error flag plus a UCBFrameResponseException that
 * carries a localized message and the reply's code. A reply counts as an error only when it
 * contains "ERROR&"; the rest is read as name=value pairs joined by '&'. Any parsing failure still
 * produces an exception, with an unknown-error message and an empty code.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace ScreenshotCaptureWithMouse.UCB
{
	class UCBFrameResponseException : Exception
	{
		public string code = "";

		public UCBFrameResponseException(string message, string number)
			: base(message)
		{
			code = number;
		}
	}

	class UCBFrameResponse
	{
		public bool IsError;
		public int errorCode;
		public UCBFrameResponseException exception;

		/// <summary>
		/// "ERROR&amp;code=800&amp;event_type=EndMeeting" gives the pairs code=800 and
		/// event_type=EndMeeting, so the exception carries code "800" and the conference-ended
		/// text. A pair without '=', a repeated name or a missing code throws and falls to the
		/// catch below.
		/// </summary>
		public UCBFrameResponse(String response)
		{
			try
			{
				// Null or empty replies, and replies without "ERROR&", leave IsError false and
				// exception null.
				if (String.IsNullOrEmpty(response))
					return;
				if (!response.Contains("ERROR&"))
					return;

				IsError = true;
				String errorMessage = Properties.LocalizableStrings.UnKnown; //default unknown error.

				string[] pairs = response.Replace("ERROR&", "").Split('&');
				Dictionary<string, string> dicNV = new Dictionary<string, string>();
				foreach (string item in pairs)
				{
					string[] nameValue = item.Split('=');
					dicNV.Add(nameValue[0], nameValue[1]);
				}

				//Generate Error Message
				errorMessage = GetErrorMessageString(dicNV);
				errorMessage = errorMessage + ", " + Properties.LocalizableStrings.ClosePresenter;

				exception = new UCBFrameResponseException(errorMessage, dicNV["code"]);
			}
			catch
			{
				exception = new UCBFrameResponseException(Properties.LocalizableStrings.UnKnown + ", " + Properties.LocalizableStrings.ClosePresenter, "");
			}
		}

		/// <summary>
		/// Codes 100 to 900, in steps of 100, map to localized texts; for 800 the event_type and
		/// from_name entries can replace that text. Any other code is returned as it is.
		/// </summary>
		string GetErrorMessageString(Dictionary<string, string> dicNV)
		{
			string errorCode = dicNV["code"];
			string errorMessage = "";

			if (errorCode == "100")
			{
				errorMessage = Properties.LocalizableStrings.UCBErrorMessage100;
			}
			else if (errorCode == "200")
			{
				errorMessage = Properties.LocalizableStrings.UCBErrorMessage200;
			}
			else if (errorCode == "300")
			{
				errorMessage = Properties.LocalizableStrings.UCBErrorMessage300;
			}
			else if (errorCode == "400")
			{
				errorMessage = Properties.LocalizableStrings.UCBErrorMessage400;
			}
			else if (errorCode == "500")
			{
				errorMessage = Properties.LocalizableStrings.UCBErrorMessage500;
			}
			else if (errorCode == "600")
			{
				errorMessage = Properties.LocalizableStrings.UCBErrorMessage600;
			}
			else if (errorCode == "700")
			{
				errorMessage = Properties.LocalizableStrings.UCBErrorMessage700;
			}
			else if (errorCode == "800")
			{
				errorMessage = Properties.LocalizableStrings.UCBErrorMessage800;
				if (dicNV.ContainsKey("event_type"))
				{
					switch (dicNV["event_type"])
					{
						case "EndMeeting":
							errorMessage = Properties.LocalizableStrings.ConferenceEndedMessage;
							break;
						case "EndScreenSharing":
							if (dicNV.ContainsKey("from_name"))
								errorMessage = Properties.LocalizableStrings.PresenterStoppedSharing + "\n" + dicNV["from_name"] + " " + Properties.LocalizableStrings.StartSharing;
							break;
					}
				}
			}
			else if (errorCode == "900")
			{
				errorMessage = Properties.LocalizableStrings.UCBErrorMessage900;
			}
			else
			{
				errorMessage = errorCode;
			}
			return errorMessage;
		}
	}
}
