/*
 * Integration tests for the export service. They export an issuer's test data through the
 * importers and exporter to the upload service that TestData starts. They import from the SQLite
 * database and from the CSV-backed list source. They load settings written in older formats as the
 * current type, and they host the service for its client on port 4512. ExportTests and
 * ImporterTests rely on TestData's static setup, which creates the data the first time any
 * TestData member is used. ServiceHostTests run in a fixed order on one service instance and
 * rewrite the shared settings file, restoring the earlier one at the end when there was one.
 */
using System;
using System.Collections.Generic;
using System.Data.Odbc;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Web.Services.Protocols;
using System.Xml.Serialization;
using NUnit.Framework;

using Talrabex.ExportService;
using Talrabex.ExportService.CertificateService;
using Talrabex.ExportService.Service;
using ServiceProxy = Talrabex.ExportService.CertificateService.CertificateService;

namespace Talrabex.Tests
{
    [TestFixture]
    public class ExportTests
    {
        private static readonly string AppData = "/usr/share/Talrabex";

        /// <summary>
        /// The service gets one issuer and real importer and exporter factories, so VisitExport
        /// drives the whole path from the data sources to the upload service.
        /// </summary>
        private static ExportService.Service.ExportService Service(IssuerSettings_v5 issuer)
        {
            var settings = new ExportToolSettings_v5 { IssuerSettings = new[] { issuer } };
            return new ExportService.Service.ExportService(settings, new CertificateImporterFactory(), new CertificateExporterFactory());
        }

        [Test]
        public void TestThenRealExportAnswersDiagnosticsAndUploads()
        {
            var service = Service(TestData.Issuer());
            // The store file is deleted first, so the later check proves that the test export
            // wrote nothing.
            File.Delete(TestData.StoreFile);

            ExportResponse test = service.VisitExport(new ExportRequest { Issuer = "Acme Cert", Test = true });
            var messages = test.Diagnostics.Select(d => d.GetType().Name + " " + d.certId + d.siteId + ": " + d.message).ToArray();
            // Diagnostics come from three places. The database gives C4's text date and C3's
            // missing certType, and the site list gives S11's empty country. The upload service
            // adds its own error for C11, whose site has no country, and a warning for alias S9,
            // whose site was not uploaded. AreEquivalent ignores order.
            CollectionAssert.AreEquivalent(new[] {
                "Error_v2_0 C4: Expected the field 'dateIssued' to be a DateTime, but it is a System.String",
                "Error_v2_0 S11: Required string 'countryCode' in list 'Sites' is missing.",
                "Error_v2_0 C3: The required field 'certType' is missing.",
                "Error_v2_0 C11S11: Required field 'countryCode' is missing.",
                "Warning_v2_0 S9: Alias DUNS '999999' names a site that was not uploaded.",
                "Summary_v3_0 : " }, messages);
            // Four errors, one warning and four records, the same number as the certificates the
            // real export stores below.
            Assert.AreEqual(new[] { 4, 1, 4 }, new[] { test.Status.Errors, test.Status.Warnings, test.Status.Records });
            // With Test set, the upload service skips writing its store file.
            Assert.IsFalse(File.Exists(TestData.StoreFile));

            service.VisitExport(new ExportRequest { Issuer = "Acme Cert", Test = false });
            using (var stm = File.OpenRead(TestData.StoreFile))
            {
                var stored = (UploadedCertificate_v4_0[])new XmlSerializer(typeof(UploadedCertificate_v4_0[])).Deserialize(stm);
                // Only certificates with every required field reach the store: C1 and C2 from the
                // database, and C10 twice, once per certificate type. C11 is dropped by the upload
                // service, and C12, which no site-certification row names, never gets that far.
                CollectionAssert.AreEqual(new[] { "C1", "C2", "C10", "C10" }, stored.Select(c => c.certId));
            }
        }

        [Test]
        public void FailedUploadThrowsAndWritesErrorsFile()
        {
            // A wrong password makes the upload service's Login throw, and the SOAP fault it
            // returns reaches the caller as a SoapException.
            var service = Service(TestData.Issuer("wrong"));

            var ex = Assert.Catch<SoapException>(() => service.PerformExport(TestData.Issuer("wrong"), true));
            StringAssert.Contains("Login failed", ex.Message);
            // The failure is also expected in errors.txt in the application data folder, together
            // with the URL that failed.
            string errors = File.ReadAllText(Path.Combine(AppData, "errors.txt"));
            StringAssert.Contains("Failed to access " + TestData.UploadUrl, errors);
            StringAssert.Contains("Login failed", errors);
        }

        [Test]
        public void UnknownIssuerIsRefused()
        {
            var ex = Assert.Throws<ApplicationException>(() => Service(TestData.Issuer()).VisitExport(new ExportRequest { Issuer = "Nobody" }));
            Assert.AreEqual("Unknown issuer name: 'Nobody'.", ex.Message);
        }

        [Test]
        public void ClientAgentNamesTheFileVersion()
        {
            // The exporter is built from nulls because only GetClientAgent is used; the result is
            // expected to carry the tool's file version.
            Assert.AreEqual("Talrabex Export Tool - 5.0.0.0", new CertificateExporter(null, null, null, null).GetClientAgent());
        }
    }

    [TestFixture]
    public class ImporterTests
    {
        [Test]
        public void DatabaseRowWithBadFieldIsReportedAndSkipped()
        {
            var diags = new List<Diagnostic_v2_0>();
            // Three rows joined by UNION ALL. C1 is valid and has disabled = 1, C2's scope ends in
            // a BEL control character, and C3's dateIssued is not a date.
            var source = new DatabaseSource_v3
            {
                ConnectionString = TestData.DatabaseConnection,
                SqlQuery = "SELECT 'C1' AS certId, 'ISO9001' AS certType, 'Welding' AS scope, '2020-01-15' AS dateIssued, 1 AS disabled, 'S1' AS siteId, 'Acme' AS siteName, 'SE' AS countryCode" +
                    " UNION ALL SELECT 'C2', 'ISO9001', 'Bell' || char(7), '2020-01-15', 0, 'S1', 'Acme', 'SE' UNION ALL SELECT 'C3', 'ISO9001', 'Wood', 'soon', 0, 'S1', 'Acme', 'SE'"
            };
            using (var importer = new DbCertificateImporter(diags, source))
            {
                // Single checks that both bad rows are skipped rather than imported, and C1's
                // integer 1 is expected to read as disabled = True.
                UploadedCertificate_v4_0 cert = importer.ImportAllCertificates().Single();

                Assert.AreEqual("C1 Welding True 2020-01-15", string.Join(" ", cert.certId, cert.scope, cert.disabled, cert.dateIssued.ToString("yyyy-MM-dd")));
                CollectionAssert.AreEqual(new[] {
                    "C2: The field 'scope' contains invalid non-printable characters.",
                    "C3: Expected the field 'dateIssued' to be a DateTime, but it is a System.String" },
                    diags.Select(d => d.certId + ": " + d.message));
            }
        }

        [Test]
        public void ImporterOnAnOpenConnectionRunsTheSourcesQueries()
        {
            var conn = new OdbcConnection(TestData.DatabaseConnection);
            conn.Open();
            // This constructor takes an already open connection plus the source's queries. Of the
            // four certificate rows, C3 lacks certType and C4's date is text, so only C1 and C2
            // come back. Both alias rows are returned, even S9, which names no imported site.
            using (var importer = new DbCertificateImporter(new List<Diagnostic_v2_0>(), conn, TestData.Database()))
            {
                CollectionAssert.AreEqual(new[] { "C1", "C2" }, importer.ImportAllCertificates().Select(c => c.certId));
                Assert.AreEqual(2, importer.ImportAllAliases().Length);
            }
        }

        [Test]
        public void DatabaseThatCannotOpenNamesBothDrivers()
        {
            // The connection string names a driver that does not exist, so opening fails. The
            // message is expected to carry the error from both the ODBC and the OleDB attempt.
            var ex = Assert.Throws<ApplicationException>(() => new DbCertificateImporter(new List<Diagnostic_v2_0>(),
                new DatabaseSource_v3 { ConnectionString = "Driver=NoSuchDriver;Database=x" }));
            StringAssert.Contains("Using ODBC gives the error:", ex.Message);
            StringAssert.Contains("using OleDB gives the error:", ex.Message);
        }

        [Test]
        public void SharePointListsAreMappedAndJoined()
        {
            var diags = new List<Diagnostic_v2_0>();
            using (var importer = new SharePointImporter(diags, TestData.SharePoint()))
            {
                var certs = importer.ImportAllCertificates();

                // Certificates are joined to their sites through the SiteCerts list. The SiteCerts
                // row for C10 has no type, and both C10 rows from Certs come back with site S10.
                // C11 keeps site S11 although S11 has no country. C12, with no SiteCerts row, is
                // left out.
                CollectionAssert.AreEqual(new[] { "C10 ISO9001 S10 Epsilon AB SE SWEDAC", "C10 ISO14001 S10 Epsilon AB SE SWEDAC", "C11 ISO14001 S11 Zeta AB  SWEDAC" },
                    certs.Select(c => string.Join(" ", c.certId, c.certType, c.site.siteId, c.site.siteName, c.site.countryCode, c.accreditationBody)));
                // C10's Issued value carries text before ';#', which is expected to be dropped
                // when the date is read.
                Assert.AreEqual(new DateTime(2022, 3, 3), certs[0].dateIssued);
                // The empty country is reported as a diagnostic against the Sites list, yet the
                // certificate is still returned.
                CollectionAssert.AreEqual(new[] { "S11: Required string 'countryCode' in list 'Sites' is missing." },
                    diags.Select(d => d.certId + ": " + d.message));

                // The alias's type and id are read from the aliasType and aliasId columns of the
                // Aliases list.
                var alias = importer.ImportAllAliases().Single();
                Assert.AreEqual("S10 VAT SE556", string.Join(" ", alias.siteId, alias.type, alias.id));
            }
        }
    }

    [TestFixture]
    public class SettingsTests
    {
        /// <summary>
        /// The service is built with null settings and factories; only LoadSettings is used,
        /// reading the XML from a UTF-8 stream.
        /// </summary>
        private static ExportToolSettings_v5 Load(string xml)
        {
            var service = new ExportService.Service.ExportService(null, null, null);
            return service.LoadSettings(new MemoryStream(Encoding.UTF8.GetBytes(xml)));
        }

        /// <summary>
        /// Three older formats. The v2 file has one issuer with a proxy and no data sources. The v3
        /// and v4 files wrap a v5 issuer with one database source, given by xsi:type. The timer
        /// flag is expected true for v2 and v3 and false for v4, and the export time carries over
        /// unchanged in every case.
        /// </summary>
        [TestCase("<ExportToolSettings_v2><ExportTime>2020-01-01T02:30:00</ExportTime><IssuerSettings><IssuerSettings_v2><IssuerName>A</IssuerName>" +
            "<ProxySettings><ProxyServerUrl>http://proxy:8080</ProxyServerUrl></ProxySettings></IssuerSettings_v2></IssuerSettings></ExportToolSettings_v2>", true, 0)]
        [TestCase("<ExportToolSettings_v3 xmlns:xsi='http://www.w3.org/2001/XMLSchema-instance'><ExportTime>2020-01-01T02:30:00</ExportTime><IssuerSettings><IssuerSettings_v5><IssuerName>A</IssuerName>" +
            "<DataSources><DataSource_v3 xsi:type='DatabaseSource_v3'><ConnectionString>DSN=x</ConnectionString></DataSource_v3></DataSources></IssuerSettings_v5></IssuerSettings></ExportToolSettings_v3>", true, 1)]
        [TestCase("<ExportToolSettings_v4 xmlns:xsi='http://www.w3.org/2001/XMLSchema-instance'><ExportTime>2020-01-01T02:30:00</ExportTime><IssuerSettings><IssuerSettings_v5><IssuerName>A</IssuerName>" +
            "<DataSources><DataSource_v3 xsi:type='DatabaseSource_v3'><ConnectionString>DSN=x</ConnectionString></DataSource_v3></DataSources></IssuerSettings_v5></IssuerSettings></ExportToolSettings_v4>", false, 1)]
        public void OlderSettingsLoadAsCurrent(string xml, bool timer, int dataSources)
        {
            ExportToolSettings_v5 settings = Load(xml);

            Assert.AreEqual(new DateTime(2020, 1, 1, 2, 30, 0), settings.ExportTime);
            IssuerSettings_v5 issuer = settings.IssuerSettings.Single();
            Assert.AreEqual("A", issuer.IssuerName);
            Assert.AreEqual(timer, issuer.IsTimerEnabled);
            Assert.AreEqual(dataSources, issuer.DataSources.Count);
        }

        [Test]
        public void SavedSettingsLoadWithBothKindsOfDataSource()
        {
            var service = new ExportService.Service.ExportService(null, null, null);
            var stm = new MemoryStream();
            // Round trip through SaveSettings and LoadSettings with TestData.Issuer, which holds a
            // database source first and a list source second. The data sources are expected to
            // keep their order and concrete types, with the extras query, list credentials and
            // field mappings intact.
            service.SaveSettings(new ExportToolSettings_v5 { IssuerSettings = new[] { TestData.Issuer() } }, stm);

            IssuerSettings_v5 issuer = Load(Encoding.UTF8.GetString(stm.ToArray())).IssuerSettings.Single();
            var db = (DatabaseSource_v3)issuer.DataSources[0];
            var sp = (SharePointSource_v3)issuer.DataSources[1];
            Assert.AreEqual("SELECT * FROM extras", db.SqlQueryCertExtra);
            Assert.AreEqual("spuser sppass", sp.UserId + " " + sp.Password);
            Assert.AreEqual("Body", sp.SiteCertifications.FieldMappings.Single(m => m.LogicalName == "accreditationBody").ActualName);
        }
    }

    /// <summary>
    /// The service started as mono-service starts it, and the tool's client talking to it on port 4512.
    /// The service's settings file is put back as it was afterwards.
    /// </summary>
    [TestFixture, NonParallelizable]
    public class ServiceHostTests
    {
        private static readonly string SettingsFile = "/usr/share/Talrabex/ExportService.configuration";
        private static readonly string ErrorsFile = "/usr/share/Talrabex/errors.txt";
        /// <summary>
        /// The status file sits next to the service's assembly. Deleting it lets the second test
        /// poll for its return as the sign that a scheduled export has finished.
        /// </summary>
        private static readonly string StatusFile = Path.Combine(Path.GetDirectoryName(typeof(ExportResponse).Assembly.Location), "ExportService.status");
        private ExportService.Service.ExportService service;
        /// <summary>
        /// The settings file as it was before the fixture ran, or null if there was none. Stop
        /// writes it back, and when it was null the file the tests wrote stays in place.
        /// </summary>
        private byte[] saved;

        [OneTimeSetUp]
        public void Start()
        {
            // Removing the settings and status files makes the service start from its defaults,
            // which the first test checks.
            saved = File.Exists(SettingsFile) ? File.ReadAllBytes(SettingsFile) : null;
            File.Delete(SettingsFile);
            File.Delete(StatusFile);
            service = new ExportService.Service.ExportService();
            service.RealStart(new string[0]);
        }

        [OneTimeTearDown]
        public void Stop()
        {
            service.Dispose();
            if (saved != null)
                File.WriteAllBytes(SettingsFile, saved);
        }

        /// <summary>
        /// Order keeps these three tests in sequence. Each one depends on the state left by the one
        /// before, and the last leaves the service stopped.
        /// </summary>
        [Test, Order(1)]
        public void StartWritesDefaultSettingsAndAnswersOnPort4512()
        {
            // The proxy is built with no URL, so its default endpoint is expected to reach this
            // service on port 4512.
            var proxy = new ServiceProxy();

            Assert.AreEqual("New issuer 1", proxy.GetSettings().IssuerSettings.Single().IssuerName);
            StringAssert.Contains("<IssuerName>New issuer 1</IssuerName>", File.ReadAllText(SettingsFile));
            // No export has run yet, so LastExport is expected to be DateTime.MinValue.
            Assert.AreEqual(DateTime.MinValue, proxy.GetStatus().LastExport);
            var ex = Assert.Throws<ApplicationException>(() => proxy.ExportCertificates("Nobody", true));
            Assert.AreEqual("Unknown issuer name: 'Nobody'.", ex.Message);
            // The listener on port 4512 is expected to be bound only to the loopback address.
            Assert.AreEqual(IPAddress.Loopback, IPGlobalProperties.GetIPGlobalProperties().GetActiveTcpListeners().Single(e => e.Port == 4512).Address);
        }

        [Test, Order(2)]
        public void SavedSettingsAreKeptAndExportedDailyAtTheExportTime()
        {
            var proxy = new ServiceProxy();
            File.Delete(StatusFile);
            File.Delete(ErrorsFile);
            // The first issuer has its timer off and the wrong password. If the daily run exported
            // it anyway, the failed login would create the errors file checked at the end.
            IssuerSettings_v5 idle = TestData.Issuer("wrong");
            idle.IssuerName = "Fjord Idle";
            idle.IsTimerEnabled = false;

            // ExportTime is two seconds ahead, so the daily export of the second issuer fires
            // while the test waits.
            proxy.SaveSettings(new ExportToolSettings_v5 { ExportTime = DateTime.Now.AddSeconds(2), IssuerSettings = new[] { idle, TestData.Issuer() } });

            CollectionAssert.AreEqual(new[] { "Fjord Idle", "Acme Cert" }, proxy.GetSettings().IssuerSettings.Select(i => i.IssuerName));
            StringAssert.Contains("<IssuerName>Acme Cert</IssuerName>", File.ReadAllText(SettingsFile));
            // Saving is expected to keep the previous settings file under an .old suffix.
            Assert.IsTrue(File.Exists(SettingsFile + ".old"));
            // Polls for up to 100 × 200 ms = 20 s until the status file appears, then waits half a
            // second more before reading the status.
            for (int i = 0; i < 100 && !File.Exists(StatusFile); i++)
                Thread.Sleep(200);
            Thread.Sleep(500);
            ServiceStatus status = proxy.GetStatus();
            // The same counts as the direct test export in ExportTests, because the scheduled run
            // exports the same issuer data.
            Assert.AreEqual(new[] { 4, 1, 4 }, new[] { status.Errors, status.Warnings, status.Records });
            Assert.IsFalse(File.Exists(ErrorsFile), "the issuer whose daily export is disabled was exported");
        }

        [Test, Order(3)]
        public void StopClosesPort4512()
        {
            // Stop runs here, and the fixture's tear-down still calls Dispose on the stopped
            // service afterwards.
            service.Stop();

            // With nothing listening on 4512 any more, the client call is expected to fail with a
            // SocketException.
            Assert.Throws<SocketException>(() => new ServiceProxy().GetSettings());
        }
    }
}
