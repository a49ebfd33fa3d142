using System.Windows.Forms;

namespace Talrabex.ExportService.UI
{
    /// <summary>
    /// The settings of a database data source.
    /// </summary>
    public partial class DatabasePanel : UserControl
    {
        /// <summary>
        /// The controls are public fields so that DatabaseInteractor can read and fill them.
        /// </summary>
        public DatabasePanel()
        {
            InitializeComponent();
        }
    }
}
