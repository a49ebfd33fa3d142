/*
 * Abstract base for certificate importers: subclasses supply the three ImportAll methods, and this
 * class collects diagnostics into the report list handed in at construction, which the caller
 * keeps. The certificate overload of AddError also sets fError; the item overload does not.
 * Dispose suppresses finalization, then calls the virtual Dispose(true) hook, and the finalizer
 * calls Dispose(false).
 */
using System;
using System.Collections.Generic;

using Talrabex.ExportService.CertificateService;

namespace Talrabex.ExportService.Service
{
	public abstract class CertificateImporter : ICertificateImporter, IDisposable
	{
		protected bool fError = false;
		/// <summary>
		/// Caller-owned list; every Add method here except AddDiagnostic appends to it.
		/// </summary>
		private List<Diagnostic_v2_0> reports;

		public abstract UploadedCertificate_v4_0[] ImportAllCertificates();
		public abstract UploadedSiteMoniker_v4_0[] ImportAllAliases();
		public abstract UploadedCertificationExtraValue_v4_0[] ImportAllCertExtras();

		private readonly char[] crLf = new char[] { '\r', '\n' };

		public CertificateImporter(List<Diagnostic_v2_0> reports)
		{
			this.reports = reports;
		}

		public void Dispose()
		{
			System.GC.SuppressFinalize(this);
			Dispose(true);
		}

		protected virtual void Dispose(bool disposing)
		{
		}

		~CertificateImporter()
		{
			Dispose(false);
		}

		/// <summary>
		/// Appends to the list passed as argument, not the stored one; only Error, Warning and
		/// Summary diagnostics are accepted, and any other type throws ArgumentException naming it.
		/// </summary>
		public void AddDiagnostic(Diagnostic_v2_0 diag, List<Diagnostic_v2_0> reports)
		{
			if ((diag is Error_v2_0) || (diag is Warning_v2_0) || (diag is Summary_v3_0))
			{
				reports.Add(diag);
			}
			else
				throw new ArgumentException(
					string.Format("Unknown diagnostic type '{0}'.", diag.GetType().FullName));
		}

		/// <summary>
		/// A null item gives an empty certId and certType; this overload does not set fError.
		/// </summary>
		public void AddError(SpItem item, string message)
		{
			reports.Add(new Error_v2_0
			{
				certId = item != null ? item.Identifier : "",
				certType = item != null ? item.Name : "",
				message = message
			});
		}

		public void AddError(UploadedCertificate_v4_0 cert, string message)
		{
			fError = true;

			Error_v2_0 error = new Error_v2_0();

			// A null certId is replaced by "" on the passed certificate itself, so later readers
			// of cert see the empty string too.
			if ((cert.certId == null) || (cert.certId.Length <= 0))
			{
				cert.certId = "";
				error.certId = cert.certId;
			}
			else
			{
				error.certId = cert.certId;
			}

			error.certType = cert.certType;
			error.message = message;

			reports.Add(error);
		}

		public void AddWarning(SpItem item, string message)
		{
			reports.Add(new Warning_v2_0
			{
				certId = item.Identifier,
				certType = item.Name,
				message = message
			});
		}

		public void AddWarning(UploadedCertificate_v4_0 cert, string message)
		{
			reports.Add(new Warning_v2_0
			{
				certId = cert.certId,
				certType = cert.certType,
				message = message
			});
		}
	}
}
