/*
 * Runs the settings dialog. Attach hooks handlers onto the dialog's controls and creates one
 * editor per data-source kind. Opening the dialog fills the controls through UiSettingsLoader. OK
 * validates, saves the open source's panel, builds new issuer settings and rebuilds their
 * data-source list from the list view. Each list item's Tag holds its DataSource_v3. The field
 * dsCurrent is the source whose values the shared editing panel shows, and it is written back
 * before another source is loaded or the dialog closes.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Security.Cryptography;
using System.Windows.Forms;

using Talrabex.ExportService.Settings;
using Talrabex.ExportService.UI;

namespace Talrabex.ExportService.UI
{
    public class SettingsInteractor
    {
        private SettingsDialog dlg;
        private DatabaseInteractor dbInteractor;
        private SharePointInteractor spInteractor;
        private DataSource_v3 dsCurrent;

        /// <summary>
        /// Must run before the dialog loads, because the Load handler wired here is what fills the
        /// controls. The two editors get the dialog's database and SharePoint panels, which are
        /// shared by every source of that kind.
        /// </summary>
        public void Attach(SettingsDialog dlg)
        {
            this.dlg = dlg;

            this.dbInteractor = new DatabaseInteractor(dlg, dlg.Database);
            this.spInteractor = new SharePointInteractor(dlg, dlg.SharePoint);

            dlg.OkButton.Click += btnOK_Click;
            dlg.IssuerName.TextChanged += IssuerName_TextChanged;
            dlg.ProxyServer.TextChanged += txtProxyServer_TextChanged;
            dlg.ProxyCredentials.CheckedChanged += chkProxyCredentials_CheckedChanged;
            dlg.UseProxy.CheckedChanged += chkUseProxy_CheckedChanged;
            dlg.EventLogButton.Click += btnEventLog_Click;

            dlg.Load += SettingsDlg_Load;
            dlg.Pages.SelectedIndexChanged += Pages_SelectedIndexChanged;
            dlg.AddDataSourceButton.Click += btnAddDataSource_Click;
            dlg.RemoveDataSourceButton.Click += btnRemoveDataSource_Click;
            dlg.DataSourceList.SelectedIndexChanged += listDataSources_SelectedIndexChanged;
        }

        protected SettingsDialog Dialog
        {
            get { return dlg; }
        }

        private void LoadSettings()
        {
            var visitor = new UiSettingsLoader(Dialog, this);
            visitor.Load();
            
            EnableControls();
        }

        /// <summary>
        /// Resolves the editor from the selected list item's Tag. It returns null when nothing is
        /// selected or when the Tag is not a DataSource_v3.
        /// </summary>
        public DataSourceInteractor CurrentInteractor()
        {
            var li = dlg.GetSelectedDataSourceItem();
            if (li == null)
                return null;

            return GetInteractor(li.Tag as DataSource_v3);
        }

        private DataSourceInteractor GetInteractor(DataSource_v3 item)
        {
            if (item == null)
                return null;

            // Any source that is not a DatabaseSource_v3 goes to the SharePoint editor, so a new
            // source kind would need a branch here.
            if(item is DatabaseSource_v3)
                return dbInteractor;
            else
                return spInteractor;
        }
        
        /// <summary>
        /// The proxy fields follow the "use proxy" box. The user, password and domain fields need
        /// both boxes checked: if proxy is on but credentials are off, the server field is enabled
        /// and the three credential fields are not.
        /// </summary>
        private void EnableControls()
        {
            bool enable = dlg.UseProxy.Checked;
            dlg.ProxyServer.Enabled = enable;
            dlg.ProxyCredentials.Enabled = enable;
            enable = enable && dlg.ProxyCredentials.Checked;
            dlg.ProxyUsername.Enabled = enable;
            dlg.ProxyPassword.Enabled = enable;
            dlg.ProxyDomain.Enabled = enable;
        }

        /// <summary>
        /// Each failed check stores its text in message and returns false, and the finally block
        /// then shows that text. One click therefore reports only the first problem, in this order:
        /// issuer name, at least one data source, service URL, user, password, then the selected
        /// source's own check. Only the selected data source is validated.
        /// </summary>
        private bool ValidateControls()
        {
            string message = null;
            try
            {
                if (dlg.IssuerName.TextLength <= 0)
                {
                    message = "You must specify an issuer name.";
                    dlg.Pages.SelectTab(dlg.GeneralPage);
                    return false;
                }

                if (dlg.IssuerSettings.DataSources.Count == 0)
                {
                    message = "You must specify at least one data source.";
                    dlg.Pages.SelectTab(dlg.DatasourcePage);
                    return false;
                }

                if (dlg.WebServiceUrl.Text.Length <= 0)
                {
                    message = "You must specify the address of the Talrabex web service.";
                    dlg.Pages.SelectTab(dlg.WebServicePage);
                    dlg.WebServiceUrl.Focus();
                    return false;
                }

                if (dlg.UserID.Text.Length <= 0)
                {
                    message = "You must specify a user name.";
                    dlg.Pages.SelectTab(dlg.WebServicePage);
                    dlg.UserID.Focus();
                    return false;
                }

                if (dlg.Password.Text.Length <= 0)
                {
                    message = "You must specify a password.";
                    dlg.Pages.SelectTab(dlg.WebServicePage);
                    dlg.Password.Focus();
                    return false;
                }


                var iface = CurrentInteractor();
                if (iface != null)
                {
                    // A source editor returns null when it is valid. Otherwise it returns the text
                    // to show, after moving the focus itself.
                    message = iface.Validate();
                }

                if (message != null)
                    return false;

                return true;
            }
            finally
            {
                if (message != null)
                    ShowMessageBox(message);
            }
        }

        protected virtual void ShowMessageBox(string s)
        {
            MessageBox.Show(dlg, s);
        }

        /// <summary>
        /// The order matters. The open panel is saved into dsCurrent first. SaveSettings then
        /// replaces dlg.IssuerSettings with a new object that has no data sources, so the list must
        /// be rebuilt from the list-view Tags afterwards, or the sources would be lost.
        /// </summary>
        protected void btnOK_Click(object sender, EventArgs e)
        {
            if (ValidateControls())
            {
                if (dsCurrent != null)
                    GetInteractor(dsCurrent).Save(dsCurrent);
                new UiSettingsLoader(dlg, this).SaveSettings();

                dlg.IssuerSettings.DataSources = dlg
                    .DataSourceList.Items.OfType<ListViewItem>()
                    .Select(i => (DataSource_v3)i.Tag)
                    .ToList();

                dlg.DialogResult = DialogResult.OK;
                dlg.Close();
            }
        }

        protected void IssuerName_TextChanged(object sender, EventArgs e)
        {
            dlg.IssuerSettings.IssuerName = dlg.IssuerName.Text;
        }

        void chkUseProxy_CheckedChanged(object sender, EventArgs e)
        {
            EnableControls();
        }

        void SettingsDlg_Load(object sender, EventArgs e)
        {
            LoadSettings();          
        }

        void chkProxyCredentials_CheckedChanged(object sender, EventArgs e)
        {
            EnableControls();
        }

        void txtProxyServer_TextChanged(object sender, EventArgs e)
        {
        }

        void EnableTimer(bool fEnabled)
        {
        }

        void StartEventViewer()
        {
            System.Diagnostics.Process.Start("eventvwr.exe");
        }

        void chkTimer_CheckedChanged(object sender, EventArgs e)
        {
            EnableTimer(dlg.IsTimerEnabled.Checked);
        }

        void btnEventLog_Click(object sender, EventArgs e)
        {
            StartEventViewer();
        }

        private void btnAddDataSource_Click(object sender, EventArgs e)
        {
            DataSource_v3 item;
            int image;

            // The default label falls through to case 0. Every index other than 1, including -1
            // when nothing is picked, creates a database source with placeholder text.
            switch (dlg.DataSourceTypes.SelectedIndex)
            {
                default:
                case 0:
                    item = new DatabaseSource_v3 { ConnectionString = "<new database source>" };
                    image = 0;
                    break;
                case 1:
                    // A new SharePoint source starts with four empty queries, so the editor's four
                    // query slots always have an object to edit.
                    item = new SharePointSource_v3 {SiteUrl = "<new SharePoint source>",
                                   Sites = new SharePointQuery_v3(),
                                   Certifications = new SharePointQuery_v3(), 
                                   SiteCertifications = new SharePointQuery_v3(),
                                   SiteAliases = new SharePointQuery_v3()};
                    image = 1;
                    break;
            }

            // The new source goes into the settings list and also gets a list-view item.
            // UiSettingsLoader calls only AddDataSourceListItem, because the sources it shows are
            // already in the list.
            AddDataSource(item, image);
            AddDataSourceListItem(item, image);
        }
        
        public void AddDataSource(DataSource_v3 dataSource, int imageIndex)
        {
            dlg.IssuerSettings.DataSources.Add(dataSource);
        }

        /// <summary>
        /// The new item becomes the only selection, which can raise the list's selection-changed
        /// handler and save the panel of the previously open source. The source is then loaded into
        /// its panel, and the panel's name field gets the focus for typing.
        /// </summary>
        public void AddDataSourceListItem(DataSource_v3 dataSource, int imageIndex)
        {
            var li = new ListViewItem
            {
                Text = dataSource.ToString(),
                Tag = dataSource,
                ImageIndex = imageIndex
            };
            dlg.DataSourceList.Items.Add(li);
            dlg.DataSourceList.SelectedItems.Clear();
            dlg.DataSourceList.SelectedIndices.Add(dlg.DataSourceList.Items.Count - 1);

            var dsInteractor = CurrentInteractor();
            if (dsInteractor != null)
            {
                dsInteractor.Load(dataSource);
                dsInteractor.SelectSourceName();
                dsInteractor.Show();
            }

        }

        /// <summary>
        /// The outgoing source is saved first. Without this, Load below would overwrite the panel
        /// and drop its unsaved edits. When the selection becomes empty, dsCurrent keeps the old
        /// source.
        /// </summary>
        void listDataSources_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (dsCurrent != null)
            {
                var iface = GetInteractor(dsCurrent);
                iface.Save(dsCurrent);
            }

            var lsi = dlg.GetSelectedDataSourceItem();

            var dsInteractor = CurrentInteractor();
            if (dsInteractor != null )
            {
                // lsi cannot be null here, because a non-null editor means an item is selected.
                dsCurrent = (DataSource_v3)lsi.Tag;
                dsInteractor.Load(dsCurrent);
                dsInteractor.Show();
            }
        }

        void btnRemoveDataSource_Click(object sender, EventArgs e)
        {
            if (dlg.DataSourceList.SelectedItems.Count == 0)
                return;

            // The selection is copied into an array first, because removing items changes
            // SelectedItems while it is being enumerated.
            var selected = dlg
                .DataSourceList.SelectedItems.OfType<ListViewItem>()
                .ToArray();
            foreach(var li in selected)
            {
                var ds = li.Tag as DataSource_v3;
                dlg.DataSourceList.Items.Remove(li);
                if (ds != null && dlg.IssuerSettings != null && dlg.IssuerSettings.DataSources != null)
                    dlg.IssuerSettings.DataSources.Remove(ds);
            }
        }

        void Pages_SelectedIndexChanged(object sender, EventArgs e)
        {
        }
    } 
}
