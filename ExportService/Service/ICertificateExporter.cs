/*
 * Defines importers that read certificates, site monikers and certificate extra values from a data
 * source, and exporters built from issuer settings plus arrays of those same three types,
 * returning diagnostics.
 */
namespace Talrabex.ExportService.Service {
    using CertificateService;
    using System;

    public interface ICertificateExporter {
        Diagnostic_v2_0[] ExportCertificates(bool test);
    }

    public interface ICertificateExporterFactory {
        ICertificateExporter CreateExporter(IssuerSettings_v5 settings, UploadedCertificate_v4_0[] certs, UploadedSiteMoniker_v4_0[] aliases, UploadedCertificationExtraValue_v4_0[] certExtras);
    }

    /// <summary>
    /// Implements IDisposable, so each importer should be disposed once its imports are done.
    /// </summary>
    public interface ICertificateImporter : IDisposable {
        UploadedCertificate_v4_0[] ImportAllCertificates();
        UploadedSiteMoniker_v4_0[] ImportAllAliases();
        UploadedCertificationExtraValue_v4_0[] ImportAllCertExtras();
    }

    public interface ICertificateImporterFactory {
        ICertificateImporter CreateImporter(System.Collections.Generic.List<Diagnostic_v2_0> reports, DataSource_v3 dataSrc);
    }

}
