namespace Talrabex.ExportService.UI
{
    partial class IssuerManagerDialog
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
            this.Issuers = new System.Windows.Forms.TreeView();
            this.AddButton = new System.Windows.Forms.Button();
            this.EditButton = new System.Windows.Forms.Button();
            this.DeleteButton = new System.Windows.Forms.Button();
            this.MoveUpButton = new System.Windows.Forms.Button();
            this.MoveDownButton = new System.Windows.Forms.Button();
            this.TestExportButton = new System.Windows.Forms.Button();
            this.CloseButton = new System.Windows.Forms.Button();
            this.ExportTime = new System.Windows.Forms.DateTimePicker();
            this.lblExportTime = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // Issuers
            // 
            this.Issuers.HideSelection = false;
            this.Issuers.Location = new System.Drawing.Point(12, 12);
            this.Issuers.Name = "Issuers";
            this.Issuers.Size = new System.Drawing.Size(420, 300);
            this.Issuers.TabIndex = 0;
            // 
            // AddButton
            // 
            this.AddButton.Location = new System.Drawing.Point(444, 12);
            this.AddButton.Name = "AddButton";
            this.AddButton.Size = new System.Drawing.Size(110, 25);
            this.AddButton.TabIndex = 1;
            this.AddButton.Text = "&Add...";
            // 
            // EditButton
            // 
            this.EditButton.Location = new System.Drawing.Point(444, 43);
            this.EditButton.Name = "EditButton";
            this.EditButton.Size = new System.Drawing.Size(110, 25);
            this.EditButton.TabIndex = 2;
            this.EditButton.Text = "&Edit...";
            // 
            // DeleteButton
            // 
            this.DeleteButton.Location = new System.Drawing.Point(444, 74);
            this.DeleteButton.Name = "DeleteButton";
            this.DeleteButton.Size = new System.Drawing.Size(110, 25);
            this.DeleteButton.TabIndex = 3;
            this.DeleteButton.Text = "&Delete";
            // 
            // MoveUpButton
            // 
            this.MoveUpButton.Location = new System.Drawing.Point(444, 117);
            this.MoveUpButton.Name = "MoveUpButton";
            this.MoveUpButton.Size = new System.Drawing.Size(110, 25);
            this.MoveUpButton.TabIndex = 4;
            this.MoveUpButton.Text = "Move &up";
            // 
            // MoveDownButton
            // 
            this.MoveDownButton.Location = new System.Drawing.Point(444, 148);
            this.MoveDownButton.Name = "MoveDownButton";
            this.MoveDownButton.Size = new System.Drawing.Size(110, 25);
            this.MoveDownButton.TabIndex = 5;
            this.MoveDownButton.Text = "Move do&wn";
            // 
            // TestExportButton
            // 
            this.TestExportButton.Location = new System.Drawing.Point(444, 191);
            this.TestExportButton.Name = "TestExportButton";
            this.TestExportButton.Size = new System.Drawing.Size(110, 25);
            this.TestExportButton.TabIndex = 6;
            this.TestExportButton.Text = "E&xport...";
            // 
            // lblExportTime
            // 
            this.lblExportTime.AutoSize = true;
            this.lblExportTime.Location = new System.Drawing.Point(12, 329);
            this.lblExportTime.Name = "lblExportTime";
            this.lblExportTime.Text = "Daily export time:";
            // 
            // ExportTime
            // 
            this.ExportTime.Format = System.Windows.Forms.DateTimePickerFormat.Time;
            this.ExportTime.Location = new System.Drawing.Point(130, 325);
            this.ExportTime.Name = "ExportTime";
            this.ExportTime.ShowUpDown = true;
            this.ExportTime.Size = new System.Drawing.Size(110, 20);
            this.ExportTime.TabIndex = 7;
            // 
            // CloseButton
            // 
            this.CloseButton.Location = new System.Drawing.Point(444, 323);
            this.CloseButton.Name = "CloseButton";
            this.CloseButton.Size = new System.Drawing.Size(110, 25);
            this.CloseButton.TabIndex = 8;
            this.CloseButton.Text = "&Close";
            // 
            // IssuerManagerDialog
            // 
            this.ClientSize = new System.Drawing.Size(566, 360);
            this.Controls.Add(this.Issuers);
            this.Controls.Add(this.AddButton);
            this.Controls.Add(this.EditButton);
            this.Controls.Add(this.DeleteButton);
            this.Controls.Add(this.MoveUpButton);
            this.Controls.Add(this.MoveDownButton);
            this.Controls.Add(this.TestExportButton);
            this.Controls.Add(this.lblExportTime);
            this.Controls.Add(this.ExportTime);
            this.Controls.Add(this.CloseButton);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.Name = "IssuerManagerDialog";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        public System.Windows.Forms.TreeView Issuers;
        public System.Windows.Forms.Button AddButton;
        public System.Windows.Forms.Button EditButton;
        public System.Windows.Forms.Button DeleteButton;
        public System.Windows.Forms.Button MoveUpButton;
        public System.Windows.Forms.Button MoveDownButton;
        public System.Windows.Forms.Button TestExportButton;
        public System.Windows.Forms.Button CloseButton;
        public System.Windows.Forms.DateTimePicker ExportTime;
        private System.Windows.Forms.Label lblExportTime;
    }
}
