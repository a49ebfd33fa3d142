/*
 * Visits status, settings and export requests, each returning its own matching response type.
 */
namespace Talrabex.ExportService {

    public interface IRequestVisitor {
        GetStatusResponse VisitGetStatus(GetStatusRequest req);
        SettingsResponse VisitSettings(SettingsRequest req);
        ExportResponse VisitExport(ExportRequest req);
    }

}
