using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using NUnit.Framework;

using Talrabex.ExportService.Settings;
using Talrabex.Tests;

namespace Talrabex.ExportService.UI
{
    [TestFixture, Apartment(ApartmentState.STA)]
    public class SettingsInteractorTests
    {
        private class RecordingInteractor : SettingsInteractor
        {
            public List<string> Messages = new List<string>();

            protected override void ShowMessageBox(string s)
            {
                Messages.Add(s);
            }
        }

        [Test]
        public void OkValidatesTheIssuerAndKeepsWhatWasTyped()
        {
            var interactor = new RecordingInteractor();
            using (var dlg = new SettingsDialog(interactor) { IssuerSettings = new IssuerSettings_v5(), ServiceProxy = new MemoryProxy() })
            {
                dlg.Show();
                // Each OK click below adds exactly one message. This first one fails on the empty
                // issuer name.
                dlg.OkButton.PerformClick();
                dlg.IssuerName.Text = "Acme Cert";
                // The issuer name is now set, so this click fails on the empty data-source list.
                dlg.OkButton.PerformClick();
                dlg.Pages.SelectedTab = dlg.DatasourcePage;
                dlg.DataSourceTypes.SelectedIndex = 1;
                // Type index 1 adds a SharePoint source that has placeholder site text, and the
                // source is selected.
                dlg.AddDataSourceButton.PerformClick();
                // The source exists now, so this click fails on the empty web-service URL.
                dlg.OkButton.PerformClick();
                dlg.WebServiceUrl.Text = TestData.UploadUrl;
                dlg.UserID.Text = "exporter";
                dlg.Password.Text = "secret";
                dlg.UseProxy.Checked = true;
                dlg.ProxyServer.Text = "http://proxy.example:8080";
                // The general checks pass, and the selected SharePoint source fails on its empty
                // user ID, since its site URL still holds the placeholder.
                dlg.OkButton.PerformClick();
                dlg.SharePoint.SiteUrl.Text = "/srv/sharepoint";
                dlg.SharePoint.UserId.Text = "spuser";
                dlg.SharePoint.Password.Text = "sppass";
                // Selecting slot 1 makes the list-title and mapping text below edit the
                // Certifications query.
                dlg.SharePoint.Queries.Items[1].Selected = true;
                dlg.SharePoint.ListTitle.Text = "Certs";
                dlg.SharePoint.QueryText.Text = "CertID,certId\r\nType,certType";
                dlg.OkButton.PerformClick();

                CollectionAssert.AreEqual(new[] {
                    "You must specify an issuer name.",
                    "You must specify at least one data source.",
                    "You must specify the address of the Talrabex web service.",
                    "You must specify a user ID for SharePoin." }, interactor.Messages);
                Assert.AreEqual(System.Windows.Forms.DialogResult.OK, dlg.DialogResult);
                IssuerSettings_v5 issuer = dlg.IssuerSettings;
                Assert.AreEqual("Acme Cert exporter secret http://proxy.example:8080",
                    string.Join(" ", issuer.IssuerName, issuer.UserId, issuer.Password, issuer.ProxySettings.ProxyServerUrl));
                // Exactly one source is expected, because OK rebuilds the list from the single
                // list-view item after SaveSettings.
                var sp = (SharePointSource_v3)issuer.DataSources.Single();
                Assert.AreEqual("/srv/sharepoint spuser sppass Certs", string.Join(" ", sp.SiteUrl, sp.UserId, sp.Password, sp.Certifications.ListTitle));
                CollectionAssert.AreEqual(new[] { "CertID=certId", "Type=certType" }, sp.Certifications.FieldMappings.Select(m => m.ActualName + "=" + m.LogicalName));
            }
        }

        [Test]
        public void EventLogButtonStartsTheEventViewer()
        {
            string bin = Path.Combine(TestData.Folder, "bin"), marker = Path.Combine(TestData.Folder, "eventvwr-started");
            Directory.CreateDirectory(bin);
            File.WriteAllText(Path.Combine(bin, "eventvwr.exe"), "#!/bin/sh\ntouch " + marker + "\n");
            System.Diagnostics.Process.Start("chmod", "+x " + Path.Combine(bin, "eventvwr.exe")).WaitForExit();
            string path = Environment.GetEnvironmentVariable("PATH");
            Environment.SetEnvironmentVariable("PATH", bin + ":" + path);
            try
            {
                using (var dlg = new SettingsDialog { IssuerSettings = new IssuerSettings_v5(), ServiceProxy = new MemoryProxy() })
                {
                    dlg.Show();
                    dlg.EventLogButton.PerformClick();
                }
                // Polls up to 50 times at 100 ms each, about 5 seconds in all, for the started
                // script to create the marker file.
                for (int i = 0; i < 50 && !File.Exists(marker); i++)
                    Thread.Sleep(100);
                Assert.IsTrue(File.Exists(marker));
            }
            finally
            {
                // PATH is restored even when the assertion fails, so later tests see the original
                // search path.
                Environment.SetEnvironmentVariable("PATH", path);
            }
        }
    }
}
