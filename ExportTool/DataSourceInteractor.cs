namespace Talrabex.ExportService.UI
{
    /// <summary>
    /// Shows one kind of data source in its panel of the settings dialog.
    /// </summary>
    public abstract class DataSourceInteractor
    {
        public abstract void Load(DataSource_v3 src);
        public abstract void Save(DataSource_v3 oDst);
        public abstract void SelectSourceName();
        public abstract void Show();
        public abstract string TextOf(DataSource_v3 src);
        /// <summary>
        /// Returns null when the input passes; otherwise it returns a message for the user, as
        /// DatabaseInteractor does.
        /// </summary>
        public abstract string Validate();
    }
}
