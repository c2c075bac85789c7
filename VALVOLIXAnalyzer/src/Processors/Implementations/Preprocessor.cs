/*
 * Splits a raw log line into date, host, program and message fields of an EventInfo. ExtractEvent
 * passes EventLog items through whole; for other items it tries the syslog header, then the dotted
 * numeric timestamp, and otherwise uses the whole line as Log, with each check writing into the
 * same EventInfo. CheckXferLog stands apart and only returns the matched timestamp text or null.
 */
namespace VALVOLIX.Analyzer.Processors.Implementations
{
	using System;
	using System.Collections.Generic;
	using System.Text.RegularExpressions;
	using VALVOLIX.Analyzer.DataContracts;

	using NLog;

	public static class Preprocessor
	{
		private static readonly Logger log = LogManager.GetLogger(typeof(Preprocessor).ToString());

		/// <summary>
		/// Maps the three-letter month text of a syslog timestamp to its number; the keys are
		/// case-sensitive.
		/// </summary>
		private static readonly SortedList<string, int> months = new SortedList<string, int>
		{ 
			{ "Jan", 1 }, { "Feb", 2 }, { "Mar", 3 }, { "Apr", 4 }, { "May", 5 }, { "Jun", 6 },
			{ "Jul", 7 }, { "Aug", 8 }, { "Sep", 9 }, { "Oct", 10 }, { "Nov", 11 }, { "Dec", 12 }
		};

		/// <summary>
		/// Not anchored, so the timestamp is found anywhere in the line; its letter classes also
		/// admit triples that are not months, which CheckSyslog maps to January.
		/// </summary>
		private static readonly Regex syslogDateRegex =
			new Regex(@"[ADFJMNOS][aceopu][bcglnprtvy] [0-3][0-9] [0-2][0-9]:[0-6][0-9]:[0-6][0-9]", RegexOptions.Compiled);

		private static readonly Regex winEvtLogDateRegex =
			new Regex(@"^[0-3][0-9].[01][0-9].[0-9][0-9][0-9][0-9] [0-2][0-9]:[0-6][0-9]:[0-6][0-9] ", RegexOptions.Compiled);

		private static readonly Regex xferlogDateRegex =
			new Regex(@"(Mon|Tue|Wed|Thu|Fri|Sat|Sun) [ADFJMNOS][aceopu][bcglnprtvy] [0-9]{1,2} [0-9]{1,2}:[0-9]{1,2}:[0-9]{1,2} [0-9]{4}", RegexOptions.Compiled);

		/// <summary>
		/// Returns true when the dotted date pattern is found and TryParse takes it; otherwise Log
		/// and Date stay as they were. TryParse uses the current culture.
		/// </summary>
		public static bool CheckRussianEventLog(string msg, EventInfo lf)
		{
			Match match = winEvtLogDateRegex.Match(msg);
			if (match.Success)
			{
				DateTime resultDateTime;
				if (DateTime.TryParse(match.Value, out resultDateTime))
				{
					lf.Log = msg.Substring(match.Index + match.Value.Length);
					lf.Date = resultDateTime;
					return true;
				}
			}

			return false;
		}

		public static bool CheckSyslog(string msg, EventInfo lf)
		{
			Match match = syslogDateRegex.Match(msg);
			if (match.Success)
			{
				// The syslog timestamp carries no year, so the current year is assumed.
				int year = DateTime.Now.Year;
				string month = match.Value.Substring(0, 3);
				int monthNumber;
				if (!months.TryGetValue(month, out monthNumber))
				{
					monthNumber = 1;
				}

				// Fixed offsets in the matched text: 0-2 month, 4-5 day, from 7 the time of day.
				int day = int.Parse(match.Value.Substring(4, 2));
				DateTime time = DateTime.Parse(match.Value.Substring(7));
				lf.Date = new DateTime(year, monthNumber, day);
				lf.Date = lf.Date.Add(time.TimeOfDay);

				// если время больше текущего то хренов Новый год
				if (lf.Date > DateTime.Now)
				{
					lf.Date = lf.Date.AddYears(-1);
				}

				// The rest is split at its first two spaces: 'host1 sshd: Failed login' gives
				// HostName host1, ProgramName sshd and Log 'Failed login', each name losing a
				// trailing colon.
				msg = msg.Substring(match.Index + match.Length).Trim();
				// A date without a host, a program and a message after it is no syslog header.
				int end = msg.IndexOf(' ');
				// Date, and HostName on the second early return, stay set even when false is
				// returned, and ExtractEvent then tries the next format on the same object.
				if (end < 0) return false;
				lf.HostName = msg.Substring(0, end).TrimEnd(':');
				msg = msg.Substring(end).Trim();
				end = msg.IndexOf(' ');
				if (end < 0) return false;
				lf.ProgramName = msg.Substring(0, end).TrimEnd(':');
				lf.Log = msg.Substring(end).Trim();
				return true;
			}

			return false;
		}

		public static string CheckXferLog(string msg)
		{
			Match match = xferlogDateRegex.Match(msg);
			return match.Success ? match.Value : null;
		}

		public static EventInfo ExtractEvent(LogCacheItem logItem)
		{
			var logEvent = new EventInfo { FullLog = logItem.Value };

			if (logItem.LogType == LogCacheType.EventLog)
			{
				logEvent.Log = logEvent.FullLog;
				return logEvent;
			}

			if (CheckSyslog(logItem.Value, logEvent))
			{
				return logEvent;
			}

			if (CheckRussianEventLog(logItem.Value, logEvent))
			{
				return logEvent;
			}

			logEvent.Log = logEvent.FullLog;
			return logEvent;
		}
	}
}
