using System.Windows.Forms;

namespace Talrabex.ExportService.UI
{
    /// <summary>
    /// The settings of a SharePoint data source: the site, its sign-in and the four list queries.
    /// </summary>
    public partial class SharePointPanel : UserControl
    {
        /// <summary>
        /// The designer fixes the four query rows and their order.
        /// </summary>
        public SharePointPanel()
        {
            InitializeComponent();
        }
    }
}
