/*
 * Builds shared test data once, on the first use of the class. The static constructor creates a
 * temporary folder, fills a SQLite database over ODBC with certificate, alias and extra-value
 * tables, and writes four CSV files that serve as the list source's lists. Database, SharePoint
 * and Issuer each return new settings objects pointing at that data. The first call to Issuer also
 * starts the upload service on a background thread. The folder name holds a new GUID, so each run
 * gets its own database and store file.
 */
using System;
using System.Data.Odbc;
using System.IO;
using System.Threading;

using Talrabex.ExportService;

namespace Talrabex.Tests
{
    /// <summary>
    /// An issuer's data made for the tests: a SQLite database over ODBC, a SharePoint site of CSV lists,
    /// and the upload stand-in that the issuer exports to.
    /// </summary>
    public static class TestData
    {
        /// <summary>
        /// The upload service listens on this URL's scheme, host and port with the path dropped, so
        /// any path on that port reaches the same handler.
        /// </summary>
        public const string UploadUrl = "http://localhost:59797/velvato/CertificateUploadService4.asmx";
        public static readonly string Folder = Path.Combine(Path.GetTempPath(), "talrabex-tests-" + Guid.NewGuid());
        /// <summary>
        /// On a non-test upload, the upload service writes the accepted certificates here,
        /// replacing the file each time.
        /// </summary>
        public static readonly string StoreFile = Path.Combine(Folder, "accepted.xml");
        /// <summary>
        /// Read and set only inside the lock in StartUploadService.
        /// </summary>
        private static bool started;

        static TestData()
        {
            Directory.CreateDirectory(Path.Combine(Folder, "sp"));
            using (var conn = new OdbcConnection(DatabaseConnection))
            {
                conn.Open();
                // C1 and C2 are valid, C3 has no certType and C4's date is not a date, which gives
                // the database's two errors. Alias S9 names a site that no certificate has, which
                // later becomes the upload warning.
                foreach (string sql in new[] {
                    "CREATE TABLE certs (certId TEXT, certType TEXT, scope TEXT, dateIssued TEXT, siteId TEXT, siteName TEXT, countryCode TEXT)",
                    "INSERT INTO certs VALUES ('C1', 'ISO9001', 'Welding', '2020-01-15', 'S1', 'Acme Works', 'SE')",
                    "INSERT INTO certs VALUES ('C2', 'ISO14001', 'Painting', '2021-03-01', 'S2', 'Beta Paint', 'SE')",
                    "INSERT INTO certs VALUES ('C3', NULL, 'Steel', '2021-05-01', 'S3', 'Gamma Steel', 'NO')",
                    "INSERT INTO certs VALUES ('C4', 'ISO9001', 'Wood', 'not a date', 'S4', 'Delta', 'SE')",
                    "CREATE TABLE aliases (siteId TEXT, aliasType TEXT, aliasId TEXT)",
                    "INSERT INTO aliases VALUES ('S1', 'DUNS', '123456')",
                    "INSERT INTO aliases VALUES ('S9', 'DUNS', '999999')",
                    "CREATE TABLE extras (certId TEXT, certType TEXT, siteId TEXT, valueName TEXT, value TEXT)",
                    "INSERT INTO extras VALUES ('C1', 'ISO9001', 'S1', 'auditor', 'Eva')" })
                {
                    using (var cmd = new OdbcCommand(sql, conn))
                        cmd.ExecuteNonQuery();
                }
            }
            // S11 has an empty Country. C10 appears twice with different types and a ';#'-prefixed
            // Issued value. C11 has a type only in SiteCerts, and C12 has no SiteCerts row.
            WriteList("Sites", "SiteID,Title,Country", "S10,Epsilon AB,SE", "S11,Zeta AB,");
            WriteList("Certs", "CertID,Type,Issued,Expires", "C10,ISO9001,3;#2022-03-03,2028-01-01", "C10,ISO14001,2022-03-04,2028-01-01", "C11,,2022-04-04,2028-01-01", "C12,ISO9001,2022-05-05,2028-01-01");
            WriteList("SiteCerts", "SiteID,CertID,Type,Body", "S10,C10,,SWEDAC", "S11,C11,ISO14001,SWEDAC");
            WriteList("Aliases", "siteId,aliasType,aliasId", "S10,VAT,SE556");
        }

        public static string DatabaseConnection
        {
            get { return "Driver=SQLite3;Database=" + Path.Combine(Folder, "certs.db"); }
        }

        private static void WriteList(string title, params string[] lines)
        {
            // Each list is one CSV file named after its title in the sp folder, the folder given
            // as SiteUrl below.
            File.WriteAllLines(Path.Combine(Folder, "sp", title + ".csv"), lines);
        }

        public static DatabaseSource_v3 Database()
        {
            return new DatabaseSource_v3
            {
                ConnectionString = DatabaseConnection,
                SqlQuery = "SELECT * FROM certs",
                SqlQueryAliases = "SELECT * FROM aliases",
                SqlQueryCertExtra = "SELECT * FROM extras"
            };
        }

        public static SharePointSource_v3 SharePoint()
        {
            // SiteUrl is a local folder rather than a web address. Each query maps list columns to
            // logical field names, and Aliases gets no mappings because its CSV headers already
            // use the logical names.
            return new SharePointSource_v3
            {
                SiteUrl = Path.Combine(Folder, "sp"),
                UserId = "spuser",
                Password = "sppass",
                Sites = Query("Sites", "SiteID,siteId", "Title,siteName", "Country,countryCode"),
                Certifications = Query("Certs", "CertID,certId", "Type,certType", "Issued,dateIssued", "Expires,dateExpired"),
                SiteCertifications = Query("SiteCerts", "SiteID,siteId", "CertID,certId", "Type,certType", "Body,accreditationBody"),
                SiteAliases = Query("Aliases")
            };
        }

        /// <summary>
        /// Each mapping is 'ActualName,LogicalName', split at the comma: 'CertID,certId' maps the
        /// list column CertID to certId. With no mappings the array is empty.
        /// </summary>
        private static SharePointQuery_v3 Query(string title, params string[] mappings)
        {
            return new SharePointQuery_v3
            {
                ListTitle = title,
                FieldMappings = Array.ConvertAll(mappings, m => new FieldMapping_v3 { ActualName = m.Split(',')[0], LogicalName = m.Split(',')[1] })
            };
        }

        /// <summary>
        /// The default password is the one the upload service is started with, so any other, such
        /// as 'wrong', makes Login fail. Each call returns a new issuer with new sources.
        /// </summary>
        public static IssuerSettings_v5 Issuer(string password = "secret")
        {
            StartUploadService();
            var issuer = new IssuerSettings_v5 { IssuerName = "Acme Cert", WebServiceUrl = UploadUrl, UserId = "exporter", Password = password, IsTimerEnabled = true };
            issuer.DataSources.Add(Database());
            issuer.DataSources.Add(SharePoint());
            return issuer;
        }

        private static void StartUploadService()
        {
            // The lock and the started flag start the upload service only once, even when issuers
            // are built from several threads.
            lock (Folder)
            {
                if (started)
                    return;
                // Main blocks in its request loop, so it runs on a background thread, which does
                // not keep the test process alive.
                new Thread(() => UploadService.UploadService.Main(new[] { UploadUrl, "exporter", "secret", StoreFile })) { IsBackground = true }.Start();
                // A fixed half-second pause gives the listener time to start before the first
                // request is sent.
                Thread.Sleep(500);
                started = true;
            }
        }
    }
}
