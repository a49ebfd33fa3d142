/*
 * Windows Forms dialog that holds a service proxy, an issuer name and a diagnostics array; the
 * constructor builds its controls before passing the form to the interactor's Attach, and setting
 * Diagnostics raises DiagnosticsChanged.
 */
using System;
using System.Windows.Forms;

using Talrabex.ExportService.CertificateService;

namespace Talrabex.ExportService.UI
{
    public partial class PerformExportDialog : Form
    {
        /// <summary>
        /// Starts empty so readers get an empty array, not null, before any set.
        /// </summary>
        private Diagnostic_v2_0[] diagnostics = new Diagnostic_v2_0[0];

        public PerformExportDialog() : this(new PerformExportInteractor())
        {
        }

        public PerformExportDialog(PerformExportInteractor interactor)
        {
            InitializeComponent();
            interactor.Attach(this);
        }

        public event EventHandler DiagnosticsChanged;

        public IServiceProxy ServiceProxy { get; set; }

        public string IssuerName { get; set; }

        public Diagnostic_v2_0[] Diagnostics
        {
            get { return diagnostics; }
            set
            {
                diagnostics = value;
                if (DiagnosticsChanged != null)
                    DiagnosticsChanged(this, EventArgs.Empty);
            }
        }
    }
}
