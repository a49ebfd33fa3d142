/*
 * Reads certificates, site aliases and certificate extra values from a database for the export.
 * The constructor opens the connection from the data source settings, trying ODBC first and OLE DB
 * second. Each Import method runs one configured SQL query and turns every row into an upload
 * object through the typed Get helpers. The helpers report bad or missing fields with AddError
 * against the certificate being built, and ReadCertificate drops any row whose error flag is set
 * once all its fields are read. The connection is held for the importer's lifetime and is closed
 * in Dispose.
 */
using System;
using System.Collections.Generic;
using System.Data.Odbc;
using System.Data.OleDb;
using System.Data;
using System.Text.RegularExpressions;
using Talrabex.ExportService.CertificateService;

namespace Talrabex.ExportService.Service
{
    public class DbCertificateImporter : CertificateImporter
    {
        /// <summary>
        /// Supplies the connection string and the three SQL queries: certificates, aliases and
        /// extras.
        /// </summary>
        private DatabaseSource_v3 settings;
        /// <summary>
        /// Opened in a constructor and shared by every query this importer runs; Dispose disposes
        /// it.
        /// </summary>
        private IDbConnection dbConn;

        public DbCertificateImporter(List<Diagnostic_v2_0> reports, DatabaseSource_v3 settings) : base(reports)
        {
            this.settings = settings;

            // Connect to database
            try
            {
                // The same connection string is tried as an ODBC string first, so a string only
                // OLE DB understands still opens, through the fallback below.
                dbConn = new OdbcConnection(settings.ConnectionString);
                dbConn.Open();
            }
            catch (Exception dbOpenEx)
            {
                // Releases the ODBC connection that failed to open before the field is reused for
                // the OLE DB attempt.
                if (dbConn != null)
                    dbConn.Dispose();
                try
                {
                    dbConn = new OleDbConnection(settings.ConnectionString);
                    dbConn.Open();
                }
                catch (Exception otherWayToOpenEx)
                {
                    // Both provider messages go into the exception, so the caller can see why each
                    // way of opening failed.
                    throw new ApplicationException(string.Format("Couldn't open data source '{0}'. Using ODBC gives the error: {1}, using OleDB gives the error: {2}", settings.ConnectionString, dbOpenEx.Message, otherWayToOpenEx.Message));
                }
            }
        }

        /// <summary>
        /// Takes an already opened connection, for example one supplied by a test. The importer
        /// becomes its owner, and Dispose will dispose it.
        /// </summary>
        public DbCertificateImporter(List<Diagnostic_v2_0> diags, IDbConnection conn, DatabaseSource_v3 settings) : base(diags)
        {
            this.settings = settings;
            dbConn = conn;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && dbConn != null)
            {
                // The field is set to null afterwards, so a second Dispose call does nothing.
                dbConn.Dispose();
                dbConn = null;
            }
        }

        /// <summary>
        /// A missing column or a NULL gives false with no error. Convert.ToBoolean accepts a bool,
        /// a number (0 gives false, 5 gives true) or the text "True"/"False". Text such as "yes"
        /// throws FormatException, which is reported on the certificate, and false is returned.
        /// </summary>
        private bool GetBoolean(IDataReader rdr, string fieldName, UploadedCertificate_v4_0 cert, bool required)
        {
            int i = GetOrdinal(rdr, cert, fieldName);
            if (i < 0 || rdr.IsDBNull(i))
                return false;
            try
            {
                return Convert.ToBoolean(rdr.GetValue(i));
            }
            catch (Exception ex) when (ex is InvalidCastException || ex is FormatException)
            {
                AddError(cert, string.Format("Expected the field '{0}' to be a boolean, but it is a {1}", fieldName, rdr.GetFieldType(i)));
                return false;
            }
        }

        /// <summary>
        /// A missing column or a NULL gives DateTime.MinValue, reported only when the field is
        /// required. Any conversion failure is reported, and MinValue is returned as well.
        /// </summary>
        private DateTime GetDateTime(IDataReader rdr, string fieldName, UploadedCertificate_v4_0 cert, bool required)
        {
            int i = GetOrdinal(rdr, cert, fieldName);
            if (i < 0 || rdr.IsDBNull(i))
            {
                if (required)
                    AddError(cert, string.Format("The required field '{0}' is missing.", fieldName));
                return DateTime.MinValue;
            }
            try
            {
                return Convert.ToDateTime(rdr[fieldName]);
            }
            catch
            {
                AddError(cert, string.Format("Expected the field '{0}' to be a DateTime, but it is a {1}", fieldName, rdr.GetFieldType(i)));
                return DateTime.MinValue;
            }
        }

        /// <summary>
        /// GetInt32 does no conversion, so a column of another type throws InvalidCastException.
        /// That case is reported and 0 is returned, the same value a missing column or a NULL
        /// gives.
        /// </summary>
        private int GetInt(IDataReader rdr, string fieldName, UploadedCertificate_v4_0 cert, bool required)
        {
            int i = GetOrdinal(rdr, cert, fieldName);
            if (i < 0 || rdr.IsDBNull(i))
                return 0;
            try
            {
                return rdr.GetInt32(i);
            }
            catch (InvalidCastException)
            {
                AddError(cert, string.Format("Expected the field '{0}' to be a integer, but it is a {1}", fieldName, rdr.GetFieldType(i)));
                return 0;
            }
        }

        /// <summary>
        /// Turns the IndexOutOfRangeException that IDataReader.GetOrdinal throws for an unknown
        /// column name into -1. Callers then treat a missing column like a NULL value.
        /// </summary>
        private int GetOrdinal(IDataReader rdr, UploadedCertificate_v4_0 cert, string fieldName)
        {
            try
            {
                return rdr.GetOrdinal(fieldName);
            }
            catch (IndexOutOfRangeException)
            {
                return -1;
            }
        }

        /// <summary>
        /// Gets every value as text through ToString, so a numeric id column also gives a string. A
        /// null cert suppresses the missing-field error, which lets ReadAlias and ReadCertExtra
        /// accept rows with gaps.
        /// </summary>
        private string GetString(IDataReader rdr, string fieldName, UploadedCertificate_v4_0 cert, bool required)
        {
            int i = GetOrdinal(rdr, cert, fieldName);
            if (i < 0 || rdr.IsDBNull(i))
            {
                if (required && cert != null)
                    AddError(cert, string.Format("The required field '{0}' is missing.", fieldName));
                return null;
            }
            string s;
            try
            {
                s = rdr.GetValue(i).ToString();
            }
            catch (InvalidCastException)
            {
                AddError(cert, string.Format("Expected the field '{0}' to be a string, but it is a {1}", fieldName, rdr.GetFieldType(i)));
                return null;
            }
            // Text that fails the character check is reported and replaced by null, so the row is
            // rejected instead of sending unusable text.
            if (ContainsInvalidCharacters(s))
            {
                AddError(cert, string.Format("The field '{0}' contains invalid non-printable characters.", fieldName));
                return null;
            }
            return s;
        }

        public bool ContainsInvalidCharacters(string str)
        {
            if (str == null)
                return false;
            Regex regex = new Regex(@"[^" +                                           // not one of
                                          @"\u0009" +  // Tab
                                          @"\u000A" +  // Line feed
                                          @"\u000D" +  // Carriage return
                                          @"\u0020-\uD7FF" +
                                          @"\uE000-\uFFFD" +
                                        @"]");
            return regex.IsMatch(str);
        }


        public override UploadedCertificate_v4_0[] ImportAllCertificates()
        {
            List<UploadedCertificate_v4_0> certs = new List<UploadedCertificate_v4_0>();
            // This method builds its own command instead of calling ExecuteSqlDataReader, so
            // overriding that method affects only the alias and extra queries.
            IDbCommand cmd = dbConn.CreateCommand();
            cmd.CommandType = CommandType.Text;
            cmd.CommandText = settings.SqlQuery;
            using(cmd)
            using(IDataReader rdr = cmd.ExecuteReader())
            {
                while(rdr.Read())
                {
                    // The flag is inherited from the base class, and ReadCertificate checks it
                    // after reading a row. Without this reset, one bad row would also cause every
                    // later row to be dropped.
                    fError = false; // clear the error-flag at the beginning of each processed row
                    UploadedCertificate_v4_0 cert = ReadCertificate(rdr);
                    if (cert != null)
                    {
                        certs.Add(cert);
                    }
                }
                return certs.ToArray();
            }
        }

        public override UploadedSiteMoniker_v4_0[] ImportAllAliases()
        {
            // A null or all-whitespace alias query makes this step optional: it returns an empty
            // array and runs no command.
            if (settings.SqlQueryAliases == null || settings.SqlQueryAliases.Trim().Length == 0)
                return new UploadedSiteMoniker_v4_0[0];
            List<UploadedSiteMoniker_v4_0> monikers = new List<UploadedSiteMoniker_v4_0>();
            using(IDataReader rdr = ExecuteSqlDataReader(settings.SqlQueryAliases))
            {
                while (rdr.Read())
                {
                    monikers.Add(ReadAlias(rdr));
                }
                return monikers.ToArray();
            }
        }

        public override UploadedCertificationExtraValue_v4_0[] ImportAllCertExtras()
        {
            // As with aliases, an empty extra query gives an empty array.
            if (settings.SqlQueryCertExtra == null || settings.SqlQueryCertExtra.Trim().Length == 0)
                return new UploadedCertificationExtraValue_v4_0[0];
            List<UploadedCertificationExtraValue_v4_0> extras = new List<UploadedCertificationExtraValue_v4_0>();
            using (IDataReader rdr = ExecuteSqlDataReader(settings.SqlQueryCertExtra))
            {
                while (rdr.Read())
                {
                    extras.Add(ReadCertExtra(rdr));
                }
                return extras.ToArray();
            }
        }

        /// <summary>
        /// Virtual so that a subclass can supply its own reader. The caller disposes the returned
        /// reader.
        /// </summary>
        protected virtual IDataReader ExecuteSqlDataReader(string query)
        {
            IDbCommand cmd = dbConn.CreateCommand();
            cmd.CommandType = CommandType.Text;
            cmd.CommandText = query;
            return cmd.ExecuteReader();
        }

        /// <summary>
        /// Takes the first run of digits in the field's text. For example, "50-99" gives 50,
        /// "approx. 200" gives 200, and "none" or a DBNull, which becomes "", gives 0. A run of
        /// digits too long for Int32 makes Convert.ToInt32 throw OverflowException.
        /// </summary>
        private int ParseEmployeeCount(IDataReader rdr, string fieldName, UploadedCertificate_v4_0 cert)
        {
            // Parse for a raw integer in the string.
            string empCountBound = rdr[fieldName].ToString();
            Regex rx = new Regex("([0-9]+)"); // matches a run of digit characters [0-9]
            Match match = rx.Match(empCountBound);
            if (!match.Success)
                return 0;
            return Convert.ToInt32(match.Captures[0].Value);
        }

        /// <summary>
        /// The required fields are certId, certType, dateIssued, siteId, siteName and countryCode.
        /// Every field is read even after an error, so each problem in the row is reported. Then
        /// the whole certificate is discarded if the error flag is set. Callers outside
        /// ImportAllCertificates must clear the flag first.
        /// </summary>
        public UploadedCertificate_v4_0 ReadCertificate(IDataReader rdr)
        {
            UploadedCertificate_v4_0 cert = new UploadedCertificate_v4_0();
            cert.certId = GetString(rdr, "certId", cert, true);
            cert.certType = GetString(rdr, "certType", cert, true);
            cert.certNumber = GetString(rdr, "certNumber", cert, false);
            cert.division = GetString(rdr, "division", cert, false);
            cert.scope = GetString(rdr, "scope", cert, false);
            cert.scopeEn = GetString(rdr, "scopeEn", cert, false);
            cert.limitations = GetString(rdr, "limitations", cert, false);
            cert.limitationsEn = GetString(rdr, "limitationsEn", cert, false);
            cert.languageCode = GetString(rdr, "languageCode", cert, false);
            cert.disabled = GetBoolean(rdr, "disabled", cert, false);
            cert.accreditationBody = GetString(rdr, "accreditationBody", cert, false);
            cert.groupEntity = GetString(rdr, "groupEntity", cert, false);
            cert.dateIssued = GetDateTime(rdr, "dateIssued", cert, true);
            cert.dateExpired = GetDateTime(rdr, "dateExpired", cert, false);
            cert.site = new UploadedSite_v4_0();
            cert.site.siteId = GetString(rdr, "siteId", cert, true);
            cert.site.siteName = GetString(rdr, "siteName", cert, true);
            cert.site.orgNumber = GetString(rdr, "orgNumber", cert, false);
            cert.site.countryCode = GetString(rdr, "countryCode", cert, true);
            ReadSiteAddress(rdr, cert);
            if (fError)
                cert = null;
            return cert;
        }

        /// <summary>
        /// Passes a null certificate, so missing values are not reported and the moniker is
        /// returned with null members.
        /// </summary>
        public UploadedSiteMoniker_v4_0 ReadAlias(IDataReader rdr)
        {
            UploadedSiteMoniker_v4_0 moniker = new UploadedSiteMoniker_v4_0 {
                siteId = GetString(rdr, "siteId", null, true),
                type = GetString(rdr, "aliasType", null, true),
                id = GetString(rdr, "aliasId", null, true),
                ExtraData = GetString(rdr, "extraData", null, false)
            };
            return moniker;
        }

        /// <summary>
        /// A missing or NULL cultureName becomes an empty string rather than null. The other
        /// members stay null when their columns are absent.
        /// </summary>
        public UploadedCertificationExtraValue_v4_0 ReadCertExtra(IDataReader rdr)
        {
            UploadedCertificationExtraValue_v4_0 certExtra = new UploadedCertificationExtraValue_v4_0
            {
                certId = GetString(rdr, "certId", null, true),
                certType = GetString(rdr, "certType", null, true),
                siteId = GetString(rdr, "siteId", null, true),
                cultureName = GetString(rdr, "cultureName", null, false) ?? "",
                valueName = GetString(rdr, "valueName", null, false),
                value = GetString(rdr, "value", null, false)
            };
            return certExtra;
        }

        /// <summary>
        /// All three address fields are optional, so a missing column leaves the member null
        /// without an error.
        /// </summary>
        private void ReadSiteAddress(IDataReader rdr, UploadedCertificate_v4_0 cert)
        {
            cert.site.visitingAddress = GetString(rdr, "visitingAddress", cert, false);
            cert.site.visitingCity = GetString(rdr, "visitingCity", cert, false);
            cert.site.postalCode = GetString(rdr, "postalCode", cert, false);
        }
    }

}
