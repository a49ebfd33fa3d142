namespace Talrabex.ExportService.UI
{
    partial class SettingsDialog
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
            this.Pages = new System.Windows.Forms.TabControl();
            this.GeneralPage = new System.Windows.Forms.TabPage();
            this.lblIssuerName = new System.Windows.Forms.Label();
            this.IssuerName = new System.Windows.Forms.TextBox();
            this.IsTimerEnabled = new System.Windows.Forms.CheckBox();
            this.EventLogButton = new System.Windows.Forms.Button();
            this.DatasourcePage = new System.Windows.Forms.TabPage();
            this.DataSourceTypes = new System.Windows.Forms.ComboBox();
            this.AddDataSourceButton = new System.Windows.Forms.Button();
            this.RemoveDataSourceButton = new System.Windows.Forms.Button();
            this.DataSourceList = new System.Windows.Forms.ListView();
            this.colDataSource = new System.Windows.Forms.ColumnHeader();
            this.Database = new Talrabex.ExportService.UI.DatabasePanel();
            this.SharePoint = new Talrabex.ExportService.UI.SharePointPanel();
            this.WebServicePage = new System.Windows.Forms.TabPage();
            this.lblWebServiceUrl = new System.Windows.Forms.Label();
            this.WebServiceUrl = new System.Windows.Forms.TextBox();
            this.lblUserID = new System.Windows.Forms.Label();
            this.UserID = new System.Windows.Forms.TextBox();
            this.lblPassword = new System.Windows.Forms.Label();
            this.Password = new System.Windows.Forms.TextBox();
            this.UseProxy = new System.Windows.Forms.CheckBox();
            this.ProxyServer = new System.Windows.Forms.TextBox();
            this.ProxyCredentials = new System.Windows.Forms.CheckBox();
            this.lblProxyUsername = new System.Windows.Forms.Label();
            this.ProxyUsername = new System.Windows.Forms.TextBox();
            this.lblProxyPassword = new System.Windows.Forms.Label();
            this.ProxyPassword = new System.Windows.Forms.TextBox();
            this.lblProxyDomain = new System.Windows.Forms.Label();
            this.ProxyDomain = new System.Windows.Forms.TextBox();
            this.OkButton = new System.Windows.Forms.Button();
            this.Pages.SuspendLayout();
            this.GeneralPage.SuspendLayout();
            this.DatasourcePage.SuspendLayout();
            this.WebServicePage.SuspendLayout();
            this.SuspendLayout();
            // 
            // Pages
            // 
            this.Pages.Controls.Add(this.GeneralPage);
            this.Pages.Controls.Add(this.DatasourcePage);
            this.Pages.Controls.Add(this.WebServicePage);
            this.Pages.Location = new System.Drawing.Point(12, 12);
            this.Pages.Name = "Pages";
            this.Pages.SelectedIndex = 0;
            this.Pages.Size = new System.Drawing.Size(496, 400);
            this.Pages.TabIndex = 0;
            // 
            // GeneralPage
            // 
            this.GeneralPage.Controls.Add(this.lblIssuerName);
            this.GeneralPage.Controls.Add(this.IssuerName);
            this.GeneralPage.Controls.Add(this.IsTimerEnabled);
            this.GeneralPage.Controls.Add(this.EventLogButton);
            this.GeneralPage.Name = "GeneralPage";
            this.GeneralPage.Padding = new System.Windows.Forms.Padding(3);
            this.GeneralPage.TabIndex = 0;
            this.GeneralPage.Text = "General";
            // 
            // lblIssuerName
            // 
            this.lblIssuerName.AutoSize = true;
            this.lblIssuerName.Location = new System.Drawing.Point(8, 15);
            this.lblIssuerName.Name = "lblIssuerName";
            this.lblIssuerName.Text = "Issuer name:";
            // 
            // IssuerName
            // 
            this.IssuerName.Location = new System.Drawing.Point(120, 12);
            this.IssuerName.Name = "IssuerName";
            this.IssuerName.Size = new System.Drawing.Size(350, 20);
            this.IssuerName.TabIndex = 0;
            // 
            // IsTimerEnabled
            // 
            this.IsTimerEnabled.AutoSize = true;
            this.IsTimerEnabled.Location = new System.Drawing.Point(120, 45);
            this.IsTimerEnabled.Name = "IsTimerEnabled";
            this.IsTimerEnabled.TabIndex = 1;
            this.IsTimerEnabled.Text = "Export automatically every day";
            // 
            // EventLogButton
            // 
            this.EventLogButton.Location = new System.Drawing.Point(120, 80);
            this.EventLogButton.Name = "EventLogButton";
            this.EventLogButton.Size = new System.Drawing.Size(110, 25);
            this.EventLogButton.TabIndex = 2;
            this.EventLogButton.Text = "&Event log...";
            // 
            // DatasourcePage
            // 
            this.DatasourcePage.Controls.Add(this.DataSourceTypes);
            this.DatasourcePage.Controls.Add(this.AddDataSourceButton);
            this.DatasourcePage.Controls.Add(this.RemoveDataSourceButton);
            this.DatasourcePage.Controls.Add(this.DataSourceList);
            this.DatasourcePage.Controls.Add(this.Database);
            this.DatasourcePage.Controls.Add(this.SharePoint);
            this.DatasourcePage.Name = "DatasourcePage";
            this.DatasourcePage.Padding = new System.Windows.Forms.Padding(3);
            this.DatasourcePage.TabIndex = 1;
            this.DatasourcePage.Text = "Data sources";
            // 
            // DataSourceTypes
            // 
            this.DataSourceTypes.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.DataSourceTypes.Items.AddRange(new object[] {
            "Database",
            "SharePoint"});
            this.DataSourceTypes.Location = new System.Drawing.Point(6, 8);
            this.DataSourceTypes.Name = "DataSourceTypes";
            this.DataSourceTypes.Size = new System.Drawing.Size(150, 21);
            this.DataSourceTypes.TabIndex = 0;
            // 
            // AddDataSourceButton
            // 
            this.AddDataSourceButton.Location = new System.Drawing.Point(162, 6);
            this.AddDataSourceButton.Name = "AddDataSourceButton";
            this.AddDataSourceButton.Size = new System.Drawing.Size(75, 25);
            this.AddDataSourceButton.TabIndex = 1;
            this.AddDataSourceButton.Text = "&Add";
            // 
            // RemoveDataSourceButton
            // 
            this.RemoveDataSourceButton.Location = new System.Drawing.Point(243, 6);
            this.RemoveDataSourceButton.Name = "RemoveDataSourceButton";
            this.RemoveDataSourceButton.Size = new System.Drawing.Size(75, 25);
            this.RemoveDataSourceButton.TabIndex = 2;
            this.RemoveDataSourceButton.Text = "&Remove";
            // 
            // DataSourceList
            // 
            this.DataSourceList.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.colDataSource});
            this.DataSourceList.FullRowSelect = true;
            this.DataSourceList.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.None;
            this.DataSourceList.HideSelection = false;
            this.DataSourceList.Location = new System.Drawing.Point(6, 37);
            this.DataSourceList.MultiSelect = false;
            this.DataSourceList.Name = "DataSourceList";
            this.DataSourceList.Size = new System.Drawing.Size(476, 80);
            this.DataSourceList.TabIndex = 3;
            this.DataSourceList.View = System.Windows.Forms.View.Details;
            // 
            // colDataSource
            // 
            this.colDataSource.Width = 450;
            // 
            // Database
            // 
            this.Database.Location = new System.Drawing.Point(6, 123);
            this.Database.Name = "Database";
            this.Database.Size = new System.Drawing.Size(476, 245);
            this.Database.TabIndex = 4;
            // 
            // SharePoint
            // 
            this.SharePoint.Location = new System.Drawing.Point(6, 123);
            this.SharePoint.Name = "SharePoint";
            this.SharePoint.Size = new System.Drawing.Size(476, 245);
            this.SharePoint.TabIndex = 5;
            // 
            // WebServicePage
            // 
            this.WebServicePage.Controls.Add(this.lblWebServiceUrl);
            this.WebServicePage.Controls.Add(this.WebServiceUrl);
            this.WebServicePage.Controls.Add(this.lblUserID);
            this.WebServicePage.Controls.Add(this.UserID);
            this.WebServicePage.Controls.Add(this.lblPassword);
            this.WebServicePage.Controls.Add(this.Password);
            this.WebServicePage.Controls.Add(this.UseProxy);
            this.WebServicePage.Controls.Add(this.ProxyServer);
            this.WebServicePage.Controls.Add(this.ProxyCredentials);
            this.WebServicePage.Controls.Add(this.lblProxyUsername);
            this.WebServicePage.Controls.Add(this.ProxyUsername);
            this.WebServicePage.Controls.Add(this.lblProxyPassword);
            this.WebServicePage.Controls.Add(this.ProxyPassword);
            this.WebServicePage.Controls.Add(this.lblProxyDomain);
            this.WebServicePage.Controls.Add(this.ProxyDomain);
            this.WebServicePage.Name = "WebServicePage";
            this.WebServicePage.Padding = new System.Windows.Forms.Padding(3);
            this.WebServicePage.TabIndex = 2;
            this.WebServicePage.Text = "Web service";
            // 
            // lblWebServiceUrl
            // 
            this.lblWebServiceUrl.AutoSize = true;
            this.lblWebServiceUrl.Location = new System.Drawing.Point(8, 15);
            this.lblWebServiceUrl.Name = "lblWebServiceUrl";
            this.lblWebServiceUrl.Text = "Address:";
            // 
            // WebServiceUrl
            // 
            this.WebServiceUrl.Location = new System.Drawing.Point(120, 12);
            this.WebServiceUrl.Name = "WebServiceUrl";
            this.WebServiceUrl.Size = new System.Drawing.Size(360, 20);
            this.WebServiceUrl.TabIndex = 0;
            // 
            // lblUserID
            // 
            this.lblUserID.AutoSize = true;
            this.lblUserID.Location = new System.Drawing.Point(8, 41);
            this.lblUserID.Name = "lblUserID";
            this.lblUserID.Text = "User ID:";
            // 
            // UserID
            // 
            this.UserID.Location = new System.Drawing.Point(120, 38);
            this.UserID.Name = "UserID";
            this.UserID.Size = new System.Drawing.Size(200, 20);
            this.UserID.TabIndex = 1;
            // 
            // lblPassword
            // 
            this.lblPassword.AutoSize = true;
            this.lblPassword.Location = new System.Drawing.Point(8, 67);
            this.lblPassword.Name = "lblPassword";
            this.lblPassword.Text = "Password:";
            // 
            // Password
            // 
            this.Password.Location = new System.Drawing.Point(120, 64);
            this.Password.Name = "Password";
            this.Password.PasswordChar = '*';
            this.Password.Size = new System.Drawing.Size(200, 20);
            this.Password.TabIndex = 2;
            // 
            // UseProxy
            // 
            this.UseProxy.AutoSize = true;
            this.UseProxy.Location = new System.Drawing.Point(11, 105);
            this.UseProxy.Name = "UseProxy";
            this.UseProxy.TabIndex = 3;
            this.UseProxy.Text = "Use proxy server:";
            // 
            // ProxyServer
            // 
            this.ProxyServer.Location = new System.Drawing.Point(140, 103);
            this.ProxyServer.Name = "ProxyServer";
            this.ProxyServer.Size = new System.Drawing.Size(340, 20);
            this.ProxyServer.TabIndex = 4;
            // 
            // ProxyCredentials
            // 
            this.ProxyCredentials.AutoSize = true;
            this.ProxyCredentials.Location = new System.Drawing.Point(30, 131);
            this.ProxyCredentials.Name = "ProxyCredentials";
            this.ProxyCredentials.TabIndex = 5;
            this.ProxyCredentials.Text = "Proxy server needs credentials";
            // 
            // lblProxyUsername
            // 
            this.lblProxyUsername.AutoSize = true;
            this.lblProxyUsername.Location = new System.Drawing.Point(46, 160);
            this.lblProxyUsername.Name = "lblProxyUsername";
            this.lblProxyUsername.Text = "User name:";
            // 
            // ProxyUsername
            // 
            this.ProxyUsername.Location = new System.Drawing.Point(140, 157);
            this.ProxyUsername.Name = "ProxyUsername";
            this.ProxyUsername.Size = new System.Drawing.Size(200, 20);
            this.ProxyUsername.TabIndex = 6;
            // 
            // lblProxyPassword
            // 
            this.lblProxyPassword.AutoSize = true;
            this.lblProxyPassword.Location = new System.Drawing.Point(46, 186);
            this.lblProxyPassword.Name = "lblProxyPassword";
            this.lblProxyPassword.Text = "Password:";
            // 
            // ProxyPassword
            // 
            this.ProxyPassword.Location = new System.Drawing.Point(140, 183);
            this.ProxyPassword.Name = "ProxyPassword";
            this.ProxyPassword.PasswordChar = '*';
            this.ProxyPassword.Size = new System.Drawing.Size(200, 20);
            this.ProxyPassword.TabIndex = 7;
            // 
            // lblProxyDomain
            // 
            this.lblProxyDomain.AutoSize = true;
            this.lblProxyDomain.Location = new System.Drawing.Point(46, 212);
            this.lblProxyDomain.Name = "lblProxyDomain";
            this.lblProxyDomain.Text = "Domain:";
            // 
            // ProxyDomain
            // 
            this.ProxyDomain.Location = new System.Drawing.Point(140, 209);
            this.ProxyDomain.Name = "ProxyDomain";
            this.ProxyDomain.Size = new System.Drawing.Size(200, 20);
            this.ProxyDomain.TabIndex = 8;
            // 
            // OkButton
            // 
            this.OkButton.Location = new System.Drawing.Point(433, 420);
            this.OkButton.Name = "OkButton";
            this.OkButton.Size = new System.Drawing.Size(75, 25);
            this.OkButton.TabIndex = 1;
            this.OkButton.Text = "OK";
            // 
            // SettingsDialog
            // 
            this.ClientSize = new System.Drawing.Size(520, 457);
            this.Controls.Add(this.Pages);
            this.Controls.Add(this.OkButton);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "SettingsDialog";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Export settings";
            this.Pages.ResumeLayout(false);
            this.GeneralPage.ResumeLayout(false);
            this.GeneralPage.PerformLayout();
            this.DatasourcePage.ResumeLayout(false);
            this.WebServicePage.ResumeLayout(false);
            this.WebServicePage.PerformLayout();
            this.ResumeLayout(false);
        }

        #endregion

        public System.Windows.Forms.TabControl Pages;
        public System.Windows.Forms.TabPage GeneralPage;
        private System.Windows.Forms.Label lblIssuerName;
        public System.Windows.Forms.TextBox IssuerName;
        public System.Windows.Forms.CheckBox IsTimerEnabled;
        public System.Windows.Forms.Button EventLogButton;
        public System.Windows.Forms.TabPage DatasourcePage;
        public System.Windows.Forms.ComboBox DataSourceTypes;
        public System.Windows.Forms.Button AddDataSourceButton;
        public System.Windows.Forms.Button RemoveDataSourceButton;
        public System.Windows.Forms.ListView DataSourceList;
        private System.Windows.Forms.ColumnHeader colDataSource;
        public Talrabex.ExportService.UI.DatabasePanel Database;
        public Talrabex.ExportService.UI.SharePointPanel SharePoint;
        public System.Windows.Forms.TabPage WebServicePage;
        private System.Windows.Forms.Label lblWebServiceUrl;
        public System.Windows.Forms.TextBox WebServiceUrl;
        private System.Windows.Forms.Label lblUserID;
        public System.Windows.Forms.TextBox UserID;
        private System.Windows.Forms.Label lblPassword;
        public System.Windows.Forms.TextBox Password;
        public System.Windows.Forms.CheckBox UseProxy;
        public System.Windows.Forms.TextBox ProxyServer;
        public System.Windows.Forms.CheckBox ProxyCredentials;
        private System.Windows.Forms.Label lblProxyUsername;
        public System.Windows.Forms.TextBox ProxyUsername;
        private System.Windows.Forms.Label lblProxyPassword;
        public System.Windows.Forms.TextBox ProxyPassword;
        private System.Windows.Forms.Label lblProxyDomain;
        public System.Windows.Forms.TextBox ProxyDomain;
        public System.Windows.Forms.Button OkButton;
    }
}
