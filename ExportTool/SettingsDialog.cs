using System.Windows.Forms;

namespace Talrabex.ExportService.UI
{
    public partial class SettingsDialog : Form
    {
        public SettingsDialog() : this(new SettingsInteractor())
        {
        }

        public SettingsDialog(SettingsInteractor interactor)
        {
            InitializeComponent();
            // Mono keeps a list view's selection only once its handle exists, and the data sources page is hidden on load.
            DataSourceList.Handle.ToInt64();
            // The query list on the SharePoint panel needs its handle for the same reason.
            SharePoint.Queries.Handle.ToInt64();
            interactor.Attach(this);
        }

        public IssuerSettings_v5 IssuerSettings { get; set; }

        public IServiceProxy ServiceProxy { get; set; }

        /// <summary>
        /// Null when nothing is selected; otherwise the first selected item.
        /// </summary>
        public ListViewItem GetSelectedDataSourceItem()
        {
            if (DataSourceList.SelectedItems.Count == 0)
                return null;

            return DataSourceList.SelectedItems[0];
        }
    }
}
