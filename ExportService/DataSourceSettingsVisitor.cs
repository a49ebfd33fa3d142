namespace Talrabex.ExportService
{
    /// <summary>
    /// Visitor "values" from the DataSource objects.
    /// </summary>
    /// <typeparam name="T"></typeparam>
    public interface DataSourceSettingsVisitor<T>
    {
        /// <summary>
        /// One method per source kind; each returns the visitor's T.
        /// </summary>
        T VisitDatabase(DatabaseSource_v3 db);
        T VisitSharePoint(SharePointSource_v3 sp);
    }
}
