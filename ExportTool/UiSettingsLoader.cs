/*
 * Moves settings between an IssuerSettings_v5 and the dialog's controls. Load copies the dialog's
 * current settings into the fields and adds one list item per data source through the visitor
 * callbacks: image 0 for database sources and image 1 for SharePoint sources. SaveSettings builds
 * a new settings object from the fields and sets it on the dialog. It does not copy data sources;
 * the OK handler fills them in afterwards.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Talrabex.ExportService.Settings;
using Talrabex.ExportService.UI;

namespace Talrabex.ExportService.UI
{
    public class UiSettingsLoader : DataSourceSettingsVisitor<bool>
    {
        private SettingsDialog dlg;
        private SettingsInteractor interactor;

        public UiSettingsLoader(SettingsDialog dlg, SettingsInteractor interactor)
        {
            this.dlg = dlg;
            this.interactor = interactor;
        }

        /// <summary>
        /// A missing ServiceProxy throws before anything else is checked. Null settings leave every
        /// control as the dialog created it.
        /// </summary>
        public void Load()
        {
            if (dlg.ServiceProxy == null)
                throw new InvalidOperationException("SettingsDialog.ServiceProxy property not set.");

            var settings = dlg.IssuerSettings;
            if (settings == null)
            {
                return;
            }

            dlg.IssuerName.Text = settings.IssuerName;
            if (!string.IsNullOrEmpty(settings.IssuerName))
            {
                dlg.Text = "Export settings for " + settings.IssuerName;
            }

            // The URL box is overwritten only when a non-empty URL is stored, so otherwise it
            // keeps its current text.
            if (settings.WebServiceUrl != null && settings.WebServiceUrl.Length > 0)
            {
                dlg.WebServiceUrl.Text = settings.WebServiceUrl;
            }

            dlg.UserID.Text = settings.UserId;
            dlg.Password.Text = settings.Password;
            dlg.IsTimerEnabled.Checked = settings.IsTimerEnabled;

            // A null source list is replaced with an empty one, so later adds from the settings
            // dialog have a list to add to.
            if (settings.DataSources == null)
                settings.DataSources = new List<DataSource_v3>();

            PopulateDataSources(settings.DataSources);
            if (dlg.DataSourceList.Items.Count > 0)
            {
                dlg.DataSourceList.SelectedIndices.Clear();
                dlg.DataSourceList.SelectedIndices.Add(0);
            }

            // NOTE: ProxySettings we use are not the same as WebProxy's ProxySettings!
            if (settings.ProxySettings != null)
            {
                dlg.UseProxy.Checked = true;
                dlg.ProxyServer.Text = settings.ProxySettings.ProxyServerUrl;
                if (settings.ProxySettings.Username != null && settings.ProxySettings.Username.Length > 0)
                {
                    dlg.ProxyCredentials.Checked = true;
                    dlg.ProxyUsername.Text = settings.ProxySettings.Username;
                    dlg.ProxyPassword.Text = settings.ProxySettings.Password;
                    dlg.ProxyDomain.Text = settings.ProxySettings.Domain;
                }
                else
                {
                    dlg.ProxyCredentials.Checked = false;
                    dlg.ProxyUsername.Text = "";
                    dlg.ProxyPassword.Text = "";
                    dlg.ProxyDomain.Text = "";
                }
            }
            else
            {
                dlg.UseProxy.Checked = false;
            }
        }

        private void PopulateDataSources(List<DataSource_v3> dataSources)
        {
            // Iterates a snapshot of the list while each source dispatches to the Visit method for
            // its kind.
            foreach (var ds in dataSources.ToList())
            {
                ds.Accept(this);
            }
        }

        /// <summary>
        /// When credentials are unchecked, the user, password and domain are stored as null, so the
        /// exporter falls back to default credentials. When the proxy box is unchecked,
        /// ProxySettings is null and the exporter leaves the client's proxy as it is.
        /// </summary>
        public void SaveSettings()
        {
            // Go get the new settings from the display
            var settings = new IssuerSettings_v5();
            settings.IssuerName = dlg.IssuerName.Text;
            settings.WebServiceUrl = dlg.WebServiceUrl.Text;
            settings.UserId = dlg.UserID.Text;
            settings.Password = dlg.Password.Text;
            settings.IsTimerEnabled = dlg.IsTimerEnabled.Checked;

            if (dlg.UseProxy.Checked)
            {
                // NOTE: ProxySettings we use are not the same as WebProxy's ProxySettings!
                settings.ProxySettings = new ProxySettings();
                settings.ProxySettings.ProxyServerUrl = dlg.ProxyServer.Text;
                if (dlg.ProxyCredentials.Checked)
                {
                    settings.ProxySettings.Username = dlg.ProxyUsername.Text;
                    settings.ProxySettings.Password = dlg.ProxyPassword.Text;
                    settings.ProxySettings.Domain = dlg.ProxyDomain.Text;
                }
                else
                {
                    settings.ProxySettings.Username = null;
                    settings.ProxySettings.Password = null;
                    settings.ProxySettings.Domain = null;
                }
            }
            else
            {
                settings.ProxySettings = null;
            }

            dlg.IssuerSettings = settings;
        }

        /// <summary>
        /// The bool result is required by the visitor base type and is not read by
        /// PopulateDataSources.
        /// </summary>
        public bool VisitDatabase(DatabaseSource_v3 db)
        {
            interactor.AddDataSourceListItem(db, 0);
            return false;
        }

        public bool VisitSharePoint(SharePointSource_v3 sp)
        {
            interactor.AddDataSourceListItem(sp, 1);
            return false;
        }
    }
}
