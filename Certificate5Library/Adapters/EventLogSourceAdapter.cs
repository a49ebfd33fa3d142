/*
 * Writes to and reads from the Windows Application event log under one named source. The
 * constructor registers the source if it is missing, and every write passes that source name to
 * the static EventLog.WriteEntry. Entries returns a wrapper that walks the whole Application log
 * each time it is enumerated. It yields only records whose source matches, each wrapped so callers
 * see just the message.
 */
namespace Talrabex.Library.Adapters {
	using System;
	using System.Collections;
	using System.Collections.Generic;
	using System.Diagnostics;

	public class EventLogSourceAdapter : EventLogger {
		private string sourceName;
		private EventLogEntryCollectionAdapter entries;

		public EventLogSourceAdapter(string sourceName) {
			if (string.IsNullOrEmpty(sourceName))
				throw new ArgumentException("Source name must be non-empty.", "sourceName");
			this.sourceName = sourceName;
			if (!EventLog.SourceExists(sourceName)) {
				EventLog.CreateEventSource(sourceName, "Application");
			}
			entries = new EventLogEntryCollectionAdapter(new EventLog("Application").Entries, sourceName);
		}

		public override void WriteEntry(string message, EventLogEntryType entryType, int eventId, short category) {
			EventLog.WriteEntry(sourceName, message, entryType, eventId, category);
		}

		public override void WriteEntry(string message, EventLogEntryType entryType, int eventId, short category, byte[] rawData) {
			EventLog.WriteEntry(sourceName, message, entryType, eventId, category, rawData);
		}

		public override IEnumerable<EventLogEntry> Entries {
			get { return entries; }
		}

		/// <summary>
		/// Overrides the base version so that formatted messages also reach the debug-output trace
		/// in Inform(string).
		/// </summary>
		public override void Inform(string format, params object[] args) {
			Inform(string.Format(format, args));
		}

		public void Inform(string message) {
			Debug.Print("I: {0}", message);
			// Informational messages always use event id 0 and category 0.
			WriteEntry(message, EventLogEntryType.Information, 0, 0);
		}

	}

	public class EventLogEntryCollectionAdapter : IEnumerable<EventLogEntry> {
		private EventLogEntryCollection items;
		private string eventSource;

		public EventLogEntryCollectionAdapter(EventLogEntryCollection items, string eventSource) {
			this.items = items;
			this.eventSource = eventSource;
		}

		/// <summary>
		/// Filtering is lazy: nothing is read until enumeration starts, and each enumeration
		/// rescans every entry in the Application log.
		/// </summary>
		public IEnumerator<EventLogEntry> GetEnumerator() {
			foreach (System.Diagnostics.EventLogEntry item in items)
				if (item.Source == eventSource)
					yield return new EventLogEntryAdapter(item);
		}

		IEnumerator IEnumerable.GetEnumerator() {
			return this.GetEnumerator();
		}

	}

	public class EventLogEntryAdapter : EventLogEntry {
		private System.Diagnostics.EventLogEntry item;

		public EventLogEntryAdapter(System.Diagnostics.EventLogEntry e) {
			this.item = e;
		}

		public string Message { 
			get { return item.Message; } 
		}
	}
}
