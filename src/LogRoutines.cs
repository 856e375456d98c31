/*
 * Writes log lines either to a text file, tagged with the current request URL, or to the Windows
 * event log under a source named after the caller. The file methods append to the file and return
 * the text they wrote.
 */
using System;
using System.Web;
using System.IO;
using System.Diagnostics;

namespace Klasses
{
	public static class LogRoutines
	{
		public static string LogWebError(string fileName, string message, Exception ex)
		{
			string output = string.Empty;

			// Passing append true creates the file if it is absent and otherwise adds to its end.
			using (StreamWriter errorLogWriter = new StreamWriter(fileName, true))
			{
				// Fields are tab-separated: time, level, request URL, message, then exception
				// text; HttpContext.Current must be set, so this only works during a web request.
				output = DateTime.Now.ToString()
				  + "\tERROR:\t"
				  + HttpContext.Current.Request.Url.ToString()
				  + "\t"
				  + message
				  + "\t";

				if (ex != null)
				{
					// Line breaks are stripped from the exception text and stack trace so each
					// entry stays on one line of the file.
					output += ExceptionRoutines.GetEntireExceptionMessage(ex).Replace("\n", string.Empty).Replace("\r", string.Empty);
					output += ", stack: " + (ex.StackTrace ?? string.Empty).Replace("\r", string.Empty).Replace("\n", string.Empty);
				}

				errorLogWriter.WriteLine(output);
			}

			return output;
		}

		public static string LogWebNotification(string fileName, string message)
		{
			string output = string.Empty;
			using (StreamWriter errorLogWriter = new StreamWriter(fileName, true))
			{
				output = DateTime.Now.ToString()
				  + "\tNOTIFICATION:\t"
				  + HttpContext.Current.Request.Url.ToString()
				  + "\t"
				  + message
				  + "\t";

				errorLogWriter.WriteLine(output);
			}

			return output;
		}

		public static void WriteEventLogError(string callerName, string logText)
		{
			WriteEventLog(callerName, logText, EventLogEntryType.Error);
		}

		public static void WriteEventLogInfo(string callerName, string logText)
		{
			WriteEventLog(callerName, logText, EventLogEntryType.Information);
		}

		public static void WriteEventLogWarning(string callerName, string logText)
		{
			WriteEventLog(callerName, logText, EventLogEntryType.Warning);
		}

		public static void WriteEventLog(string callerName, string logText, EventLogEntryType entryType)
		{
			// The source is registered under the Application log the first time a caller name is
			// seen; creating a source needs administrative rights.
			if (!EventLog.SourceExists(callerName))
			{
				EventLog.CreateEventSource(callerName, "Application");
			}

			using (EventLog logger = new EventLog())
			{
				logger.Source = callerName;
				logger.WriteEntry(logText, entryType);
			}
		}
	}
}
