/*
 * Response members for setting the encoding and content type and writing the body and cookies.
 * They also add headers and clear, flush, end or close the output.
 */
namespace Talrabex.Library.Adapters {
	using System.IO;
	using System.Text;
	using System.Web;

	public interface IHttpResponse {
		Encoding ContentEncoding { 
			get;
			set;
		}

		string ContentType { 
			get; 
			set;
		}

		Stream OutputStream { get;  }
		HttpCookieCollection Cookies { get;  }
		void AddHeader(string name, string value);
		void Clear();
		void ClearContent();
		void ClearHeaders();
		void Close();
		void End();
		void Flush();
		void Write(string s);

	}
}
