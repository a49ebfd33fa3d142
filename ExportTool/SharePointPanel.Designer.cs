namespace Talrabex.ExportService.UI
{
    partial class SharePointPanel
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
            this.lblSiteUrl = new System.Windows.Forms.Label();
            this.SiteUrl = new System.Windows.Forms.TextBox();
            this.lblUserId = new System.Windows.Forms.Label();
            this.UserId = new System.Windows.Forms.TextBox();
            this.lblPassword = new System.Windows.Forms.Label();
            this.Password = new System.Windows.Forms.TextBox();
            this.Queries = new System.Windows.Forms.ListView();
            this.colQuery = new System.Windows.Forms.ColumnHeader();
            this.lblListTitle = new System.Windows.Forms.Label();
            this.ListTitle = new System.Windows.Forms.TextBox();
            this.QueryText = new System.Windows.Forms.TextBox();
            this.SuspendLayout();
            // 
            // lblSiteUrl
            // 
            this.lblSiteUrl.AutoSize = true;
            this.lblSiteUrl.Location = new System.Drawing.Point(0, 6);
            this.lblSiteUrl.Name = "lblSiteUrl";
            this.lblSiteUrl.Text = "Site URL:";
            // 
            // SiteUrl
            // 
            this.SiteUrl.Location = new System.Drawing.Point(120, 3);
            this.SiteUrl.Name = "SiteUrl";
            this.SiteUrl.Size = new System.Drawing.Size(353, 20);
            this.SiteUrl.TabIndex = 0;
            // 
            // lblUserId
            // 
            this.lblUserId.AutoSize = true;
            this.lblUserId.Location = new System.Drawing.Point(0, 32);
            this.lblUserId.Name = "lblUserId";
            this.lblUserId.Text = "User ID:";
            // 
            // UserId
            // 
            this.UserId.Location = new System.Drawing.Point(120, 29);
            this.UserId.Name = "UserId";
            this.UserId.Size = new System.Drawing.Size(200, 20);
            this.UserId.TabIndex = 1;
            // 
            // lblPassword
            // 
            this.lblPassword.AutoSize = true;
            this.lblPassword.Location = new System.Drawing.Point(0, 58);
            this.lblPassword.Name = "lblPassword";
            this.lblPassword.Text = "Password:";
            // 
            // Password
            // 
            this.Password.Location = new System.Drawing.Point(120, 55);
            this.Password.Name = "Password";
            this.Password.PasswordChar = '*';
            this.Password.Size = new System.Drawing.Size(200, 20);
            this.Password.TabIndex = 2;
            // 
            // Queries
            // 
            this.Queries.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.colQuery});
            this.Queries.FullRowSelect = true;
            this.Queries.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.None;
            this.Queries.HideSelection = false;
            this.Queries.Items.AddRange(new System.Windows.Forms.ListViewItem[] {
            new System.Windows.Forms.ListViewItem("Sites"),
            new System.Windows.Forms.ListViewItem("Certifications"),
            new System.Windows.Forms.ListViewItem("Site certifications"),
            new System.Windows.Forms.ListViewItem("Site aliases")});
            this.Queries.Location = new System.Drawing.Point(3, 84);
            this.Queries.MultiSelect = false;
            this.Queries.Name = "Queries";
            this.Queries.Size = new System.Drawing.Size(140, 155);
            this.Queries.TabIndex = 3;
            this.Queries.View = System.Windows.Forms.View.Details;
            // 
            // colQuery
            // 
            this.colQuery.Width = 130;
            // 
            // lblListTitle
            // 
            this.lblListTitle.AutoSize = true;
            this.lblListTitle.Location = new System.Drawing.Point(150, 87);
            this.lblListTitle.Name = "lblListTitle";
            this.lblListTitle.Text = "List:";
            // 
            // ListTitle
            // 
            this.ListTitle.Location = new System.Drawing.Point(190, 84);
            this.ListTitle.Name = "ListTitle";
            this.ListTitle.Size = new System.Drawing.Size(283, 20);
            this.ListTitle.TabIndex = 4;
            // 
            // QueryText
            // 
            this.QueryText.AcceptsReturn = true;
            this.QueryText.Location = new System.Drawing.Point(150, 110);
            this.QueryText.Multiline = true;
            this.QueryText.Name = "QueryText";
            this.QueryText.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.QueryText.Size = new System.Drawing.Size(323, 129);
            this.QueryText.TabIndex = 5;
            // 
            // SharePointPanel
            // 
            this.Controls.Add(this.lblSiteUrl);
            this.Controls.Add(this.SiteUrl);
            this.Controls.Add(this.lblUserId);
            this.Controls.Add(this.UserId);
            this.Controls.Add(this.lblPassword);
            this.Controls.Add(this.Password);
            this.Controls.Add(this.Queries);
            this.Controls.Add(this.lblListTitle);
            this.Controls.Add(this.ListTitle);
            this.Controls.Add(this.QueryText);
            this.Name = "SharePointPanel";
            this.Size = new System.Drawing.Size(476, 245);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        private System.Windows.Forms.Label lblSiteUrl;
        public System.Windows.Forms.TextBox SiteUrl;
        private System.Windows.Forms.Label lblUserId;
        public System.Windows.Forms.TextBox UserId;
        private System.Windows.Forms.Label lblPassword;
        public System.Windows.Forms.TextBox Password;
        public System.Windows.Forms.ListView Queries;
        private System.Windows.Forms.ColumnHeader colQuery;
        private System.Windows.Forms.Label lblListTitle;
        public System.Windows.Forms.TextBox ListTitle;
        public System.Windows.Forms.TextBox QueryText;
    }
}
