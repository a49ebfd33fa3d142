/*
 * Bundles the cache, application state, request and response abstractions for one request.
 */
namespace Talrabex.Library.Adapters {
	public interface IHttpContext {
		ICache Cache { get; }
		IHttpApplicationState Application { get; } 

		IHttpRequest Request { get; }
		IHttpResponse Response { get;  }

	}
}
