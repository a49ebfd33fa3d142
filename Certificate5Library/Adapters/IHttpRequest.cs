/*
 * Request data that callers read: query string, URL, client host address, cookies, and whether the
 * connection is secure.
 */
namespace Talrabex.Library.Adapters {
	using System;
	using System.Collections.Specialized;
	using System.Web;

	public interface IHttpRequest {
		NameValueCollection QueryString { get;  }
		Uri Url { get;  }
		string UserHostAddress { get; }
		HttpCookieCollection Cookies { get;  }
		bool IsSecureConnection { get;  }

	}
}
