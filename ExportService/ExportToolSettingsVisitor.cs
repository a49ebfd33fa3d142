/*
 * Visitor over export tool settings versions v2 through v5, each visit returning a caller-chosen
 * T.
 */
namespace Talrabex.ExportService {

    public interface ExportToolSettingsVisitor<T> {
        T Visit_v2(ExportToolSettings_v2 settings);
        T Visit_v3(ExportToolSettings_v3 settings);
        T Visit_v4(ExportToolSettings_v4 settings);
        T Visit_v5(ExportToolSettings_v5 settings);
    }

}
