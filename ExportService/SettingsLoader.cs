/*
 * Upgrades settings of any version to ExportToolSettings_v5. The caller passes a SettingsLoader to
 * Accept and gets a v5 object back.
 */
using System.Linq;

namespace Talrabex.ExportService
{
    /// <summary>
    /// Turns settings of any version into the current version.
    /// </summary>
    public class SettingsLoader : ExportToolSettingsVisitor<ExportToolSettings_v5>
    {
        /// <summary>
        /// Copies each v2 issuer into a new v5 issuer with the timer on and an empty source list.
        /// The ProxySettings object is shared, not copied. A null IssuerSettings array makes Select
        /// throw.
        /// </summary>
        public ExportToolSettings_v5 Visit_v2(ExportToolSettings_v2 settings)
        {
            return new ExportToolSettings_v5
            {
                ExportTime = settings.ExportTime,
                IssuerSettings = settings.IssuerSettings.Select(i => new IssuerSettings_v5
                {
                    IssuerName = i.IssuerName,
                    WebServiceUrl = i.WebServiceUrl,
                    UserId = i.UserId,
                    Password = i.Password,
                    ProxySettings = i.ProxySettings,
                    IsTimerEnabled = true
                }).ToArray()
            };
        }

        /// <summary>
        /// Changes the input's issuers in place, then shares that same array with the result.
        /// </summary>
        public ExportToolSettings_v5 Visit_v3(ExportToolSettings_v3 settings)
        {
            foreach (IssuerSettings_v5 issuer in settings.IssuerSettings)
                issuer.IsTimerEnabled = true;
            return Current(settings);
        }

        public ExportToolSettings_v5 Visit_v4(ExportToolSettings_v4 settings)
        {
            return Current(settings);
        }

        /// <summary>
        /// Returns the same object, not a copy.
        /// </summary>
        public ExportToolSettings_v5 Visit_v5(ExportToolSettings_v5 settings)
        {
            return settings;
        }

        /// <summary>
        /// Wraps the settings in a new v5 object that shares the issuer array, so a later Accept on
        /// it dispatches to Visit_v5.
        /// </summary>
        private static ExportToolSettings_v5 Current(ExportToolSettings_v3 settings)
        {
            return new ExportToolSettings_v5 { ExportTime = settings.ExportTime, IssuerSettings = settings.IssuerSettings };
        }
    }
}
