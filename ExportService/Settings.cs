/*
 * Holds every stored layout of the export settings, from v2 through v5, as XML-serializable
 * classes. Each version's Accept calls its own visitor method, so a loader can turn whatever
 * version was read into the current one. The v4 and v5 classes reuse the v3 properties unchanged.
 * Issuers from v3 on carry a timer flag and a list of data sources. Those sources are polymorphic,
 * database or SharePoint.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

using Talrabex.ExportService.Settings;

namespace Talrabex.ExportService
{
    public abstract class ExportToolSettings_Base
    {
        /// <summary>
        /// Calls the visitor method for the runtime version, so one visitor handles every version
        /// without type checks.
        /// </summary>
        public abstract T Accept<T>(ExportToolSettingsVisitor<T> visitor);
    }

    /// <summary>Settings before data sources: the issuers come with none.</summary>
    public class ExportToolSettings_v2 : ExportToolSettings_Base
    {
        public DateTime ExportTime { get; set; }
        /// <summary>
        /// These issuers have neither a timer flag nor data sources; the upgrade to v5 turns the
        /// timer flag on.
        /// </summary>
        public IssuerSettings_v2[] IssuerSettings { get; set; }

        public override T Accept<T>(ExportToolSettingsVisitor<T> visitor)
        {
            return visitor.Visit_v2(this);
        }
    }

    /// <summary>Settings written before the issuers' timer flag.</summary>
    public class ExportToolSettings_v3 : ExportToolSettings_Base
    {
        public DateTime ExportTime { get; set; }
        /// <summary>
        /// The element type is already the v5 issuer. When v3 XML has no timer element,
        /// IsTimerEnabled stays false after reading, which is why the loader sets it to true.
        /// </summary>
        public IssuerSettings_v5[] IssuerSettings { get; set; }

        public override T Accept<T>(ExportToolSettingsVisitor<T> visitor)
        {
            return visitor.Visit_v3(this);
        }
    }

    /// <summary>The layout of v5 under its own root name.</summary>
    public class ExportToolSettings_v4 : ExportToolSettings_v3
    {
        /// <summary>
        /// Has exactly the v3 properties; the only difference is which visitor method Accept calls.
        /// </summary>
        public override T Accept<T>(ExportToolSettingsVisitor<T> visitor)
        {
            return visitor.Visit_v4(this);
        }
    }

    public class ExportToolSettings_v5 : ExportToolSettings_v4
    {
        public override T Accept<T>(ExportToolSettingsVisitor<T> visitor)
        {
            return visitor.Visit_v5(this);
        }
    }

    public class IssuerSettings_v2
    {
        public string IssuerName { get; set; }
        public string WebServiceUrl { get; set; }
        public string UserId { get; set; }
        public string Password { get; set; }
        public ProxySettings ProxySettings { get; set; }
    }

    public class IssuerSettings_v5 : IssuerSettings_v2
    {
        /// <summary>
        /// Starts with an empty list, so a new issuer, or one whose XML has no DataSources element,
        /// never holds a null list.
        /// </summary>
        public IssuerSettings_v5()
        {
            DataSources = new List<DataSource_v3>();
        }

        /// <summary>
        /// Defaults to false; settings upgraded from v2 or v3 get true.
        /// </summary>
        public bool IsTimerEnabled { get; set; }
        public List<DataSource_v3> DataSources { get; set; }
    }

    /// <summary>
    /// Lists the concrete source types so XmlSerializer can write and read them through the
    /// abstract element type of DataSources.
    /// </summary>
    [XmlInclude(typeof(DatabaseSource_v3))]
    [XmlInclude(typeof(SharePointSource_v3))]
    public abstract class DataSource_v3
    {
        public abstract T Accept<T>(DataSourceSettingsVisitor<T> visitor);
    }

    public class DatabaseSource_v3 : DataSource_v3
    {
        public string ConnectionString { get; set; }
        public string SqlQuery { get; set; }
        public string SqlQueryAliases { get; set; }
        public string SqlQueryCertExtra { get; set; }

        public override T Accept<T>(DataSourceSettingsVisitor<T> visitor)
        {
            return visitor.VisitDatabase(this);
        }

        public override string ToString()
        {
            return ConnectionString;
        }
    }

    public class SharePointSource_v3 : DataSource_v3
    {
        public string SiteUrl { get; set; }
        public string UserId { get; set; }
        public string Password { get; set; }
        public SharePointQuery_v3 Sites { get; set; }
        public SharePointQuery_v3 Certifications { get; set; }
        public SharePointQuery_v3 SiteCertifications { get; set; }
        public SharePointQuery_v3 SiteAliases { get; set; }

        public override T Accept<T>(DataSourceSettingsVisitor<T> visitor)
        {
            return visitor.VisitSharePoint(this);
        }

        public override string ToString()
        {
            return SiteUrl;
        }
    }

    /// <summary>
    /// Names one SharePoint list by its title and pairs each actual field name in it with a logical
    /// name.
    /// </summary>
    public class SharePointQuery_v3
    {
        public string ListTitle { get; set; }
        public FieldMapping_v3[] FieldMappings { get; set; }
    }

    public class FieldMapping_v3
    {
        public string ActualName { get; set; }
        public string LogicalName { get; set; }
    }
}

namespace Talrabex.ExportService.Settings
{
    public class ProxySettings
    {
        public string ProxyServerUrl { get; set; }
        public string Username { get; set; }
        public string Password { get; set; }
        public string Domain { get; set; }
    }
}
