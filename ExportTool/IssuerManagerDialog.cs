/*
 * Issuer list form whose behaviour an IssuerManager attaches once InitializeComponent has created
 * the controls.
 */
using System.Windows.Forms;

namespace Talrabex.ExportService.UI
{
    public partial class IssuerManagerDialog : Form
    {
        public IssuerManagerDialog() : this(new IssuerManager())
        {
        }

        public IssuerManagerDialog(IssuerManager interactor)
        {
            InitializeComponent();
            interactor.Attach(this);
        }
    }
}
