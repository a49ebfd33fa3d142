/*
 * Tests drive the export tool's two Windows Forms dialogs against an in-memory service proxy. They
 * click buttons in code and check both the tree and list contents and what the proxy recorded.
 * MemoryProxy serves settings, keeps the last saved settings and the test flag of each export
 * call, and gets diagnostics from a delegate each test can replace. Each fixture subclasses the
 * dialog's helper to swap modal dialogs, message boxes and save dialogs for recorders and scripts.
 * SetUp builds a fresh dialog and TearDown disposes it, and the STA apartment satisfies Windows
 * Forms.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using NUnit.Framework;

using Talrabex.ExportService;
using Talrabex.ExportService.CertificateService;
using Talrabex.ExportService.UI;

namespace Talrabex.Tests
{
    /// <summary>The service as the tool sees it, kept in memory.</summary>
    public class MemoryProxy : IServiceProxy
    {
        /// <summary>
        /// Settings starts with an empty issuer array, so an unconfigured proxy still returns
        /// non-null IssuerSettings.
        /// </summary>
        public ExportToolSettings_v5 Settings = new ExportToolSettings_v5 { IssuerSettings = new IssuerSettings_v5[0] };
        /// <summary>
        /// Saved holds only the latest SaveSettings argument and stays null until the first save,
        /// so SavedIssuers throws if nothing was saved.
        /// </summary>
        public ExportToolSettings_v5 Saved;
        /// <summary>
        /// Export must be assigned before ExportCertificates runs, or invoking the null delegate
        /// throws NullReferenceException.
        /// </summary>
        public Func<Diagnostic_v2_0[]> Export;
        public List<bool> Exports = new List<bool>();

        public ExportResponse ExportCertificates(string issuerName, bool test)
        {
            // The flag is recorded before Export runs, so a throwing Export still leaves an entry.
            Exports.Add(test);
            return new ExportResponse { Diagnostics = Export() };
        }

        public ExportToolSettings_v5 GetSettings()
        {
            return Settings;
        }

        public ServiceStatus GetStatus()
        {
            // Any path that reaches GetStatus fails with NotSupportedException.
            throw new NotSupportedException();
        }

        public void SaveSettings(ExportToolSettings_v5 s)
        {
            Saved = s;
        }
    }

    [TestFixture, Apartment(ApartmentState.STA)]
    public class IssuerManagerTests
    {
        private class TestIssuerManager : IssuerManager
        {
            private readonly IServiceProxy proxy;
            public Action<SettingsDialog> Script;
            public List<string> Messages = new List<string>();

            public TestIssuerManager(IServiceProxy proxy)
            {
                this.proxy = proxy;
            }

            protected override IServiceProxy CreateServiceProxy()
            {
                // A null proxy falls back to the base proxy, which the service-down test uses to
                // reach the real connection path and its error message.
                return proxy ?? base.CreateServiceProxy();
            }

            protected override void ShowMessageBox(string message)
            {
                Messages.Add(message);
            }

            /// <summary>
            /// The settings dialog is shown modelessly, the test's Script edits it, and clicking OK
            /// lets the dialog's own handler set the DialogResult returned here. Script must be set
            /// before anything opens a settings dialog, or the null invoke throws.
            /// </summary>
            public override DialogResult ShowDialog(Form dlg)
            {
                var settings = (SettingsDialog)dlg;
                settings.Show();
                Script(settings);
                settings.OkButton.PerformClick();
                return settings.DialogResult;
            }
        }

        private MemoryProxy proxy;
        private TestIssuerManager manager;
        private IssuerManagerDialog dlg;

        private void Open(IServiceProxy serviceProxy)
        {
            manager = new TestIssuerManager(serviceProxy);
            dlg = new IssuerManagerDialog(manager);
            dlg.Show();
        }

        [SetUp]
        public void SetUp()
        {
            // The fixture has three issuers: TestData.Issuer() ("Acme Cert", with a database and a
            // SharePoint source), "Empty" with no sources, and "Manual" with one database source.
            var manual = new IssuerSettings_v5 { IssuerName = "Manual" };
            manual.DataSources.Add(TestData.Database());
            proxy = new MemoryProxy();
            // Only the time of day, 03:15, is checked against the dialog's ExportTime picker.
            proxy.Settings.ExportTime = new DateTime(2020, 1, 1, 3, 15, 0);
            proxy.Settings.IssuerSettings = new[] { TestData.Issuer(), new IssuerSettings_v5 { IssuerName = "Empty" }, manual };
            Open(proxy);
        }

        [TearDown]
        public void TearDown()
        {
            dlg.Dispose();
        }

        private TreeNode Node(string text)
        {
            // Prefix matching is needed because labels carry status suffixes such as " (no
            // datasources configured)". Single throws if zero top-level nodes match, or more than
            // one.
            return dlg.Issuers.Nodes.OfType<TreeNode>().Single(n => n.Text.StartsWith(text));
        }

        private string[] SavedIssuers()
        {
            // Each saved issuer becomes "Name:source1|source2" using each data source's string
            // form, sorted. For example, after a rename "Acme Renamed:…" sorts before "Empty:" and
            // "Manual:…".
            return proxy.Saved.IssuerSettings.Select(i => i.IssuerName + ":" + string.Join("|", i.DataSources)).OrderBy(s => s).ToArray();
        }

        [Test]
        public void OpenListsIssuersWithDataSourcesAndExportTime()
        {
            CollectionAssert.AreEqual(new[] { "Acme Cert", "Empty (no datasources configured)", "Manual (automatic daily export disabled)" },
                dlg.Issuers.Nodes.OfType<TreeNode>().Select(n => n.Text));
            CollectionAssert.AreEqual(new[] { TestData.DatabaseConnection, TestData.SharePoint().SiteUrl },
                Node("Acme").Nodes.OfType<TreeNode>().Select(n => n.Text));
            Assert.AreEqual(Color.Red, Node("Empty").ForeColor);
            Assert.AreEqual(SystemColors.GrayText, Node("Manual").ForeColor);
            Assert.AreEqual(new TimeSpan(3, 15, 0), dlg.ExportTime.Value.TimeOfDay);
        }

        [Test]
        public void OpenWithServiceDownNamesItsPort()
        {
            dlg.Dispose();
            Open(null);

            StringAssert.Contains("any firewalls are opened to allow local network traffic on TCP port 4512.", manager.Messages.Single());
        }

        [Test]
        public void AddedIssuerIsSaved()
        {
            // The saved entry expected below, "New issuer 1:DSN=certs", shows that the first data
            // source type produces a source whose string is the typed connection string.
            manager.Script = settings =>
            {
                settings.Pages.SelectedTab = settings.DatasourcePage;
                settings.DataSourceTypes.SelectedIndex = 0;
                settings.AddDataSourceButton.PerformClick();
                settings.Database.ConnectionString.Text = "DSN=certs";
                settings.Database.SqlQuery.Text = "SELECT * FROM certs";
                settings.WebServiceUrl.Text = TestData.UploadUrl;
                settings.UserID.Text = "exporter";
                settings.Password.Text = "secret";
            };
            dlg.AddButton.PerformClick();

            CollectionAssert.Contains(SavedIssuers(), "New issuer 1:DSN=certs");
            StringAssert.StartsWith("New issuer 1", dlg.Issuers.SelectedNode.Text);
        }

        [Test]
        public void EditedIssuerIsSaved()
        {
            manager.Script = settings => settings.IssuerName.Text = "Acme Renamed";
            dlg.Issuers.SelectedNode = Node("Acme");
            dlg.EditButton.PerformClick();

            // Index 0 is the renamed issuer because "Acme Renamed" sorts ahead of "Empty" and
            // "Manual".
            Assert.AreEqual("Acme Renamed", SavedIssuers()[0].Split(':')[0]);
        }

        [Test]
        public void DeletedIssuerIsSaved()
        {
            dlg.Issuers.SelectedNode = Node("Empty");
            dlg.DeleteButton.PerformClick();

            // Deleting "Empty" leaves two saved issuers, compared here by name only.
            CollectionAssert.AreEqual(new[] { "Acme Cert", "Manual" }, SavedIssuers().Select(s => s.Split(':')[0]));
        }

        [Test]
        public void MovedDataSourceIsSaved()
        {
            // Acme's first child is the database connection, shown first in the open test, so
            // moving it down puts the SharePoint URL first.
            dlg.Issuers.SelectedNode = Node("Acme").FirstNode;
            dlg.MoveDownButton.PerformClick();

            Assert.AreEqual("Acme Cert:" + TestData.SharePoint().SiteUrl + "|" + TestData.DatabaseConnection, SavedIssuers()[0]);
        }

        [Test]
        public void CloseSavesExportTime()
        {
            // 4.75 hours past midnight is 04:45, the time expected in the saved settings.
            dlg.ExportTime.Value = DateTime.Today.AddHours(4.75);
            dlg.CloseButton.PerformClick();

            Assert.AreEqual(new TimeSpan(4, 45, 0), proxy.Saved.ExportTime.TimeOfDay);
        }
    }

    [TestFixture, Apartment(ApartmentState.STA)]
    public class PerformExportTests
    {
        private class TestExportInteractor : PerformExportInteractor
        {
            /// <summary>
            /// Save output goes to a fixed file under the test data folder, which later reads
            /// check.
            /// </summary>
            public string SaveFile = Path.Combine(TestData.Folder, "diagnostics.csv");
            public List<string> Errors = new List<string>();

            protected override void ErrorBox(string prefix, Exception ex, bool showInnerExceptions)
            {
                // The prefix is joined directly to the message, so the expected text shows whether
                // the prefix ends with a space. showInnerExceptions is ignored.
                Errors.Add(prefix + ex.Message);
            }

            protected override DialogResult ShowSaveFileDialog()
            {
                // Returning OK without showing anything lets the save go on straight to
                // CreateSaveDialogFileStream.
                return DialogResult.OK;
            }

            protected override Stream CreateSaveDialogFileStream()
            {
                return File.Create(SaveFile);
            }
        }

        private MemoryProxy proxy;
        private TestExportInteractor interactor;
        private PerformExportDialog dlg;

        [SetUp]
        public void SetUp()
        {
            proxy = new MemoryProxy();
            // Diagnostics come back as warning, error, summary. The tests expect the error listed
            // before the warning and the summary not listed as a row.
            proxy.Export = () => new Diagnostic_v2_0[] {
                new Warning_v2_0 { siteId = "S9", message = "Unknown site" },
                new Error_v2_0 { certId = "C3", certType = "ISO9001", siteId = "S3", message = "Missing country",
                    address = new DiagnosticAddress_v2_0 { line1 = "Main St 1", postalCode = "22100", city = "Lund", country = "SE" } },
                new Summary_v3_0 { certCount = 2 } };
            interactor = new TestExportInteractor();
            dlg = new PerformExportDialog(interactor) { ServiceProxy = proxy, IssuerName = "Acme Cert" };
            dlg.Show();
        }

        [TearDown]
        public void TearDown()
        {
            dlg.Dispose();
        }

        [Test]
        public void ExportsListErrorsFirstAndShowDetails()
        {
            // Test then Export should record the flags true then false in that order.
            dlg.TestButton.PerformClick();
            dlg.ExportButton.PerformClick();

            CollectionAssert.AreEqual(new[] { true, false }, proxy.Exports);
            // Subitem texts are joined with spaces. The warning row's empty cert id and type
            // columns produce its two leading spaces.
            CollectionAssert.AreEqual(new[] { "C3 ISO9001 S3 Missing country", "  S9 Unknown site" },
                dlg.DiagnosticList.Items.OfType<ListViewItem>().Select(i => string.Join(" ", i.SubItems.OfType<ListViewItem.ListViewSubItem>().Select(s => s.Text))));
            // Both Focused and Selected are set on the first row before the Details text is
            // checked.
            dlg.DiagnosticList.Items[0].Focused = true;
            dlg.DiagnosticList.Items[0].Selected = true;
            StringAssert.StartsWith("Error: Missing country", dlg.Details.Text);
            StringAssert.EndsWith("Address: Main St 1, 22100 Lund, SE", dlg.Details.Text);
        }

        [Test]
        public void FailedExportShowsErrorAndWritesCrashDump()
        {
            // The delegate throws inside ExportCertificates, after the call's flag has already
            // been recorded.
            proxy.Export = () => { throw new ApplicationException("Unknown issuer name: 'Acme Cert'."); };
            dlg.TestButton.PerformClick();

            Assert.AreEqual("An error occurred while exporting certificates. Unknown issuer name: 'Acme Cert'.", interactor.Errors.Single());
            // The crash dump is expected beside the assembly that contains
            // PerformExportInteractor, not in the test data folder.
            string dump = Path.Combine(Path.GetDirectoryName(typeof(PerformExportInteractor).Assembly.Location), "crashdump_cmd.txt");
            StringAssert.Contains("Unknown issuer name: 'Acme Cert'.", File.ReadAllText(dump));
        }

        [Test]
        public void SaveWritesDiagnosticsAsCsv()
        {
            dlg.TestButton.PerformClick();
            dlg.SaveButton.PerformClick();

            // Columns run message, certId, certType, siteId, two empty fields, then address line1,
            // postal code, city and country. In the expected output, values with spaces are
            // quoted, and no summary line appears.
            CollectionAssert.AreEqual(new[] {
                "\"Missing country\",C3,ISO9001,S3,,,\"Main St 1\",22100,Lund,SE",
                "\"Unknown site\",,,S9,,,,,," }, File.ReadAllLines(interactor.SaveFile));
        }
    }
}
