/*
 * Abstract logging base. Subclasses supply the raw WriteEntry overloads and the entry list. The
 * helpers here build the message text and choose the entry type. The information and warning
 * helpers always use event id 0 and category 0.
 */
namespace Talrabex.Library.Adapters {
	using System;
	using System.Collections.Generic;
	using System.Diagnostics;
	using System.Text;
		
	public abstract class EventLogger {
		public abstract void WriteEntry(string message, EventLogEntryType entryType, int eventId, short category);
		public abstract void WriteEntry(string message, EventLogEntryType entryType, int eventId, short category, byte[] rawData);
		public abstract IEnumerable<EventLogEntry> Entries { get; }

		public virtual void Inform(string format, params object[] args) {
			WriteEntry(string.Format(format, args), EventLogEntryType.Information, 0, 0);
		}

		public void Warn(string format, params object[] args) {
			WriteEntry(string.Format(format, args), EventLogEntryType.Warning, 0, 0);
		}

		/// <summary>
		/// Prefixes the message with "method: from &lt;client address&gt;" and a line break;
		/// request is dereferenced, so it must not be null.
		/// </summary>
		public void Warn(string method, IHttpRequest request, string format, params object[] args) {
			StringBuilder sb = new StringBuilder();
			sb.AppendFormat("{0}: from {1}", method, request.UserHostAddress);
			sb.AppendLine();
			sb.AppendFormat(format, args);
			WriteEntry(sb.ToString(), EventLogEntryType.Warning, 0, 0);
		}
		
		public void LogException(string strAction, Exception ex) {
			// The empty format makes the overload below skip its formatted-text part.
			LogException(strAction, "(unknown host)", ex, "");	
		}

		public void LogException(string method, string userHostAddress, Exception ex, string format, params object[] args) {
			StringBuilder sb = new StringBuilder();
			sb.AppendFormat("{0}: from {1}", method, userHostAddress);
			sb.AppendLine();
			if (!string.IsNullOrEmpty(format)) {
				sb.AppendFormat(format, args);
			}
			
			// Appends every message in the inner-exception chain, each after a space; for an outer
			// "A" wrapping an inner "B", the text ends with " A B".
			for (Exception e = ex; e != null; e = e.InnerException) {
				sb.AppendFormat(" ");
				sb.Append(e.Message);
			}

			byte[] rawData = new byte[0];
			if (ex != null) {
				// Only the outermost exception's stack trace is kept, as UTF-8 bytes in the
				// entry's raw data; a null exception leaves the raw data empty.
				rawData = Encoding.UTF8.GetBytes(ex.StackTrace ?? "");
			}

			try {
				// Failures while writing are swallowed, so logging an exception never throws to
				// the caller.
				WriteEntry(sb.ToString(), EventLogEntryType.Error, 0, 0, rawData);
			} catch { }
		}
	}
}
