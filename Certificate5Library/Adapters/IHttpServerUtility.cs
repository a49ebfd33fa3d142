/*
 * Maps a virtual URL path to a physical file path on the server.
 */
namespace Talrabex.Library.Adapters {
	using System.Web;

	public interface IHttpServerUtility {
		string MapPath(string url);
	}
}
