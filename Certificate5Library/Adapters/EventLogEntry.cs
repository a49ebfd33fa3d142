/*
 * Read-only view of one log entry, exposing only its message text.
 */
namespace Talrabex.Library.Adapters {
	public interface EventLogEntry {
		string Message { get;  }
	}
}
