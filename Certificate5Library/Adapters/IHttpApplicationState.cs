/*
 * Application-wide state, read and written by name through an indexer.
 */
namespace Talrabex.Library.Adapters {
	using System.Web.SessionState;

	public interface IHttpApplicationState {
		object this[string property] {
			get;
			set;
		}

	}
}
