using System.Linq;

namespace Talrabex.Library.Adapters {
	/// <summary>
	/// Event id values; keep them distinct so entries can be told apart by id.
	/// </summary>
	public class EventId {
		/// <summary>Info received from partner. </summary>
		public const int InfoPartnerErrors = 1;
		/// <summary>Status info from partner</summary>
		public const int InfoPartnerStatus = 2;
		
		/// <summary>Unhandled exception, i.e. someone was forgotten a try-catch clause somewhere</summary>
		public const int UnhandledException = 3;	
	}
}
