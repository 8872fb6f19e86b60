using System;
using System.Diagnostics;

namespace LanveTec.EvneRex.ChemDrawExcelAddIn
{
	/// <summary>
	/// Writes the add-in's log entries to the trace listeners (the log file of the command line
	/// option "log", or whatever the host attached).
	/// </summary>
	internal static class Logger
	{
		/// <summary>
		/// Makes every entry reach the listeners at once, so nothing is lost when the host ends.
		/// </summary>
		public static void Init()
		{
			Trace.AutoFlush = true;
		}

		public static void WriteLog(string source, Exception exception, EventLogEntryType type)
		{
			WriteLog(source, exception.ToString(), type);
		}

		public static void WriteLog(string source, string message, EventLogEntryType type)
		{
			string entry = source + ": " + message;
			switch (type)
			{
				case EventLogEntryType.Error:
				case EventLogEntryType.FailureAudit:
					Trace.TraceError(entry);
					break;
				case EventLogEntryType.Warning:
					Trace.TraceWarning(entry);
					break;
				default:
					Trace.TraceInformation(entry);
					break;
			}
		}

		/// <summary>
		/// Traces an exception that the caller handles (not an error entry).
		/// </summary>
		public static void TraceException(string source, Exception exception)
		{
			Trace.WriteLine(source + "> " + exception.Message);
		}
	}
}
