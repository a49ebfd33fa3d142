namespace Talrabex.ExportService.UI
{
    partial class PerformExportDialog
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            this.DiagnosticList = new System.Windows.Forms.ListView();
            this.colCertificate = new System.Windows.Forms.ColumnHeader();
            this.colType = new System.Windows.Forms.ColumnHeader();
            this.colSite = new System.Windows.Forms.ColumnHeader();
            this.colMessage = new System.Windows.Forms.ColumnHeader();
            this.Details = new System.Windows.Forms.TextBox();
            this.TestButton = new System.Windows.Forms.Button();
            this.ExportButton = new System.Windows.Forms.Button();
            this.SaveButton = new System.Windows.Forms.Button();
            this.OkButton = new System.Windows.Forms.Button();
            this.SaveDialog = new System.Windows.Forms.SaveFileDialog();
            this.SuspendLayout();
            // 
            // DiagnosticList
            // 
            this.DiagnosticList.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.colCertificate,
            this.colType,
            this.colSite,
            this.colMessage});
            this.DiagnosticList.FullRowSelect = true;
            this.DiagnosticList.HideSelection = false;
            this.DiagnosticList.Location = new System.Drawing.Point(12, 12);
            this.DiagnosticList.MultiSelect = false;
            this.DiagnosticList.Name = "DiagnosticList";
            this.DiagnosticList.Size = new System.Drawing.Size(600, 250);
            this.DiagnosticList.TabIndex = 0;
            this.DiagnosticList.View = System.Windows.Forms.View.Details;
            // 
            // colCertificate
            // 
            this.colCertificate.Text = "Certificate";
            this.colCertificate.Width = 90;
            // 
            // colType
            // 
            this.colType.Text = "Type";
            this.colType.Width = 80;
            // 
            // colSite
            // 
            this.colSite.Text = "Site";
            this.colSite.Width = 70;
            // 
            // colMessage
            // 
            this.colMessage.Text = "Message";
            this.colMessage.Width = 350;
            // 
            // Details
            // 
            this.Details.Location = new System.Drawing.Point(12, 268);
            this.Details.Multiline = true;
            this.Details.Name = "Details";
            this.Details.ReadOnly = true;
            this.Details.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.Details.Size = new System.Drawing.Size(600, 110);
            this.Details.TabIndex = 1;
            // 
            // TestButton
            // 
            this.TestButton.Location = new System.Drawing.Point(12, 390);
            this.TestButton.Name = "TestButton";
            this.TestButton.Size = new System.Drawing.Size(100, 25);
            this.TestButton.TabIndex = 2;
            this.TestButton.Text = "&Test export";
            // 
            // ExportButton
            // 
            this.ExportButton.Location = new System.Drawing.Point(118, 390);
            this.ExportButton.Name = "ExportButton";
            this.ExportButton.Size = new System.Drawing.Size(100, 25);
            this.ExportButton.TabIndex = 3;
            this.ExportButton.Text = "&Export";
            // 
            // SaveButton
            // 
            this.SaveButton.Location = new System.Drawing.Point(224, 390);
            this.SaveButton.Name = "SaveButton";
            this.SaveButton.Size = new System.Drawing.Size(100, 25);
            this.SaveButton.TabIndex = 4;
            this.SaveButton.Text = "&Save...";
            // 
            // OkButton
            // 
            this.OkButton.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.OkButton.Location = new System.Drawing.Point(537, 390);
            this.OkButton.Name = "OkButton";
            this.OkButton.Size = new System.Drawing.Size(75, 25);
            this.OkButton.TabIndex = 5;
            this.OkButton.Text = "OK";
            // 
            // SaveDialog
            // 
            this.SaveDialog.DefaultExt = "csv";
            this.SaveDialog.Filter = "CSV files (*.csv)|*.csv";
            // 
            // PerformExportDialog
            // 
            this.ClientSize = new System.Drawing.Size(624, 427);
            this.Controls.Add(this.DiagnosticList);
            this.Controls.Add(this.Details);
            this.Controls.Add(this.TestButton);
            this.Controls.Add(this.ExportButton);
            this.Controls.Add(this.SaveButton);
            this.Controls.Add(this.OkButton);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "PerformExportDialog";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Export certificates";
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        public System.Windows.Forms.ListView DiagnosticList;
        private System.Windows.Forms.ColumnHeader colCertificate;
        private System.Windows.Forms.ColumnHeader colType;
        private System.Windows.Forms.ColumnHeader colSite;
        private System.Windows.Forms.ColumnHeader colMessage;
        public System.Windows.Forms.TextBox Details;
        public System.Windows.Forms.Button TestButton;
        public System.Windows.Forms.Button ExportButton;
        public System.Windows.Forms.Button SaveButton;
        public System.Windows.Forms.Button OkButton;
        public System.Windows.Forms.SaveFileDialog SaveDialog;
    }
}
