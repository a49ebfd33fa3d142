namespace Talrabex.ExportService.UI
{
    partial class DatabasePanel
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

        #region Component Designer generated code

        private void InitializeComponent()
        {
            this.lblConnectionString = new System.Windows.Forms.Label();
            this.ConnectionString = new System.Windows.Forms.TextBox();
            this.lblSqlQuery = new System.Windows.Forms.Label();
            this.SqlQuery = new System.Windows.Forms.TextBox();
            this.lblSqlQueryAliases = new System.Windows.Forms.Label();
            this.SqlQueryAliases = new System.Windows.Forms.TextBox();
            this.lblSqlQueryCertExtra = new System.Windows.Forms.Label();
            this.SqlQueryCertExtra = new System.Windows.Forms.TextBox();
            this.SuspendLayout();
            // 
            // lblConnectionString
            // 
            this.lblConnectionString.AutoSize = true;
            this.lblConnectionString.Location = new System.Drawing.Point(0, 6);
            this.lblConnectionString.Name = "lblConnectionString";
            this.lblConnectionString.Text = "Connection string:";
            // 
            // ConnectionString
            // 
            this.ConnectionString.Location = new System.Drawing.Point(120, 3);
            this.ConnectionString.Name = "ConnectionString";
            this.ConnectionString.Size = new System.Drawing.Size(353, 20);
            this.ConnectionString.TabIndex = 0;
            // 
            // lblSqlQuery
            // 
            this.lblSqlQuery.AutoSize = true;
            this.lblSqlQuery.Location = new System.Drawing.Point(0, 32);
            this.lblSqlQuery.Name = "lblSqlQuery";
            this.lblSqlQuery.Text = "Certificates query:";
            // 
            // SqlQuery
            // 
            this.SqlQuery.AcceptsReturn = true;
            this.SqlQuery.Location = new System.Drawing.Point(120, 29);
            this.SqlQuery.Multiline = true;
            this.SqlQuery.Name = "SqlQuery";
            this.SqlQuery.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.SqlQuery.Size = new System.Drawing.Size(353, 70);
            this.SqlQuery.TabIndex = 1;
            // 
            // lblSqlQueryAliases
            // 
            this.lblSqlQueryAliases.AutoSize = true;
            this.lblSqlQueryAliases.Location = new System.Drawing.Point(0, 108);
            this.lblSqlQueryAliases.Name = "lblSqlQueryAliases";
            this.lblSqlQueryAliases.Text = "Site aliases query:";
            // 
            // SqlQueryAliases
            // 
            this.SqlQueryAliases.AcceptsReturn = true;
            this.SqlQueryAliases.Location = new System.Drawing.Point(120, 105);
            this.SqlQueryAliases.Multiline = true;
            this.SqlQueryAliases.Name = "SqlQueryAliases";
            this.SqlQueryAliases.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.SqlQueryAliases.Size = new System.Drawing.Size(353, 60);
            this.SqlQueryAliases.TabIndex = 2;
            // 
            // lblSqlQueryCertExtra
            // 
            this.lblSqlQueryCertExtra.AutoSize = true;
            this.lblSqlQueryCertExtra.Location = new System.Drawing.Point(0, 174);
            this.lblSqlQueryCertExtra.Name = "lblSqlQueryCertExtra";
            this.lblSqlQueryCertExtra.Text = "Extras query:";
            // 
            // SqlQueryCertExtra
            // 
            this.SqlQueryCertExtra.AcceptsReturn = true;
            this.SqlQueryCertExtra.Location = new System.Drawing.Point(120, 171);
            this.SqlQueryCertExtra.Multiline = true;
            this.SqlQueryCertExtra.Name = "SqlQueryCertExtra";
            this.SqlQueryCertExtra.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.SqlQueryCertExtra.Size = new System.Drawing.Size(353, 60);
            this.SqlQueryCertExtra.TabIndex = 3;
            // 
            // DatabasePanel
            // 
            this.Controls.Add(this.lblConnectionString);
            this.Controls.Add(this.ConnectionString);
            this.Controls.Add(this.lblSqlQuery);
            this.Controls.Add(this.SqlQuery);
            this.Controls.Add(this.lblSqlQueryAliases);
            this.Controls.Add(this.SqlQueryAliases);
            this.Controls.Add(this.lblSqlQueryCertExtra);
            this.Controls.Add(this.SqlQueryCertExtra);
            this.Name = "DatabasePanel";
            this.Size = new System.Drawing.Size(476, 245);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        private System.Windows.Forms.Label lblConnectionString;
        public System.Windows.Forms.TextBox ConnectionString;
        private System.Windows.Forms.Label lblSqlQuery;
        public System.Windows.Forms.TextBox SqlQuery;
        private System.Windows.Forms.Label lblSqlQueryAliases;
        public System.Windows.Forms.TextBox SqlQueryAliases;
        private System.Windows.Forms.Label lblSqlQueryCertExtra;
        public System.Windows.Forms.TextBox SqlQueryCertExtra;
    }
}
