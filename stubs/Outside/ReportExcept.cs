// Stand-in for the outside error logger (ReportExcept): appends each report to a log file.
using System;
using System.IO;

namespace ErrorLogging
{
	public static class ReportExcept
	{
		/// <summary>The log beside the program: ReportExcept.log.</summary>
		public static string LogFile => Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ReportExcept.log");

		public static void ReportException(Exception exc, string stContext, bool bFatal = false)
		{
			File.AppendAllText(LogFile, string.Format("{0:u} {1}{2}: {3}{4}", DateTime.Now, bFatal ? "fatal " : string.Empty, stContext, exc, Environment.NewLine));
		}
	}
}
