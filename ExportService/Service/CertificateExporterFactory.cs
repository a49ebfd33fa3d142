/*
 * Builds a CertificateExporter from the given settings and arrays, so callers can depend on the
 * ICertificateExporter and ICertificateExporterFactory interfaces and not on the concrete class.
 */
using Talrabex.ExportService.Settings;
using Talrabex.ExportService.CertificateService;

namespace Talrabex.ExportService.Service
{
    public class CertificateExporterFactory : ICertificateExporterFactory
    {
        public ICertificateExporter CreateExporter(IssuerSettings_v5 settings,
            UploadedCertificate_v4_0[] certs,
            UploadedSiteMoniker_v4_0[] aliases,
            UploadedCertificationExtraValue_v4_0[] certExtras)
        {
            // Each call returns a new exporter that holds its own references to the arrays passed
            // in.
            return new CertificateExporter(settings, certs, aliases, certExtras);
        }
    }
}
