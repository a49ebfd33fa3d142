/*
 * Client calls to export an issuer's certificates, load or save v5 settings, and query status.
 */
namespace Talrabex.ExportService.UI {

    public interface IServiceProxy {
        ExportResponse ExportCertificates(string issuerName, bool test);
        ExportToolSettings_v5 GetSettings();
        ServiceStatus GetStatus();
        void SaveSettings(ExportToolSettings_v5 s);
    }

}
