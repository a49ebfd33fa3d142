/*
 * Runs as a Windows service that exports certificate data for each configured issuer. A daily
 * timer fires an export for every issuer that has its timer enabled. A loopback TCP listener on
 * port 4512 accepts one XML-serialized request per connection and dispatches it to the Visit
 * methods to get or replace settings, read the last status or run an export. An export gathers
 * certificates, aliases and extras from every data source of the issuer through the importer
 * factory, then hands them to an exporter from the exporter factory. Settings live as XML in a
 * shared application-data folder, are converted from older formats on load and are replaced by
 * defaults when unreadable. Status, crash dumps and error logs go to files next to them or to the
 * executable.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.ServiceProcess;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Xml;
using System.Xml.XPath;
using System.Xml.Serialization;
using System.Security.Authentication;
using Talrabex.ExportService.CertificateService;

namespace Talrabex.ExportService.Service
{
    public class ExportService : ServiceBase, IRequestVisitor
    {
        public const string DisplayName = "Talrabex Export Service";
        public const string ShortName = "TalrabexExport";
        /// <summary>
        /// Runs the accept loop in thread_OnStart; it is aborted on stop and on dispose.
        /// </summary>
        private Thread thread;
        /// <summary>
        /// Bound to the loopback address only, so only local clients can connect.
        /// </summary>
        private Socket socket;
        /// <summary>
        /// The current settings, replaced by a settings request and read again by each timer
        /// callback.
        /// </summary>
        private ExportToolSettings_v5 settings;
        /// <summary>
        /// Cached path of the settings file, filled on the first call of GetSettingsFileName.
        /// </summary>
        private string settingsFile;
        /// <summary>
        /// Fires the daily export; StartTimer disposes and replaces it whenever the export time may
        /// have changed.
        /// </summary>
        private System.Threading.Timer timer;
        private ICertificateImporterFactory ciFactory;
        private ICertificateExporterFactory ceFactory;
        private System.ComponentModel.Container components = null;

        public ExportService() {
            InitializeComponent();
            ciFactory = new CertificateImporterFactory();
            ceFactory = new CertificateExporterFactory();
        }

        /// <summary>
        /// Takes settings and factories from the caller, for example in a test. RealStart still
        /// loads settings from the file and replaces the ones supplied here.
        /// </summary>
        public ExportService(ExportToolSettings_v5 settings, ICertificateImporterFactory ciFactory, ICertificateExporterFactory ceFactory) {
            InitializeComponent();
            this.settings = settings;
            this.ciFactory = ciFactory;
            this.ceFactory = ceFactory;
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.ServiceName = "ExportService";
        }

        /// <summary>
        /// Appends a timestamped entry to crashdump.txt. A failure while writing is logged instead
        /// of thrown, so the request loop that calls this keeps running.
        /// </summary>
        private void CrashDump(Exception ex)
        {
            try {
                using(StreamWriter wtr = new StreamWriter(CrashDumpFile, true, UTF8Encoding.UTF8))
                {
                    wtr.WriteLine("=== Crash dump @ {0} ===", DateTime.Now);
                    wtr.WriteLine("Exception: {0}", ex.GetType().Name);
                    wtr.WriteLine(ex.Message);
                    wtr.WriteLine(ex.StackTrace);
                }
                EventLog.WriteEntry("Crash dump written", EventLogEntryType.Error);
            }
            catch (Exception e)
            {
                LogException("Failed to write crash dump.", e);
            }
        }

        protected override void Dispose( bool disposing )
        {
            if( disposing )
            {
                if (timer != null)
                {
                    timer.Dispose();
                    timer = null;
                }
                if (components != null)
                {
                    components.Dispose();
                    components = null;
                }
                if (thread != null)
                {
                    // The accept thread is aborted before the socket is closed, so the loop does
                    // not see the closed socket as an error.
                    thread.Abort();
                    thread = null;
                }
                if (socket != null)
                {
                    socket.Close();
                    socket = null;
                }
            }
            base.Dispose( disposing );
        }

        /// <summary>
        /// Each read of this path creates the application-data folder if it is missing.
        /// </summary>
        private string CrashDumpFile
        {
            get
            {
                return EnsureAppDataDirectory() + "/crashdump.txt";
            }
        }

        private string ErrorFile
        {
            get
            {
                return EnsureAppDataDirectory() + "/errors.txt";
            }
        }

        /// <summary>
        /// Matches the name exactly and case-sensitively. With duplicate names the first one wins,
        /// and it returns null if no issuer matches.
        /// </summary>
        private IssuerSettings_v5 FindIssuerSettings(string issuerName)
        {
            return settings.IssuerSettings.FirstOrDefault(i => i.IssuerName == issuerName);
        }

        protected override void OnStart(string[] args)
        {
            RealStart(args);
        }

        public void RealStart(string[] args)
        {
            EventLog.WriteEntry(string.Format("Starting Talrabex Export Service\r\nCurrent working directory: {0}\r\nLoading settings from: {1}", Directory.GetCurrentDirectory(), GetSettingsFileName()), EventLogEntryType.Information);
            // Settings must be loaded before the timer starts, because the timer reads ExportTime
            // from them.
            LoadSettings();
            StartTimer(settings.ExportTime);

            socket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
            IPEndPoint localEP = new IPEndPoint(IPAddress.Loopback, 4512);
            socket.Bind(localEP);
            // The backlog of 2 limits pending connections. Requests are handled one at a time by
            // the single accept thread.
            socket.Listen(2);

            thread = new Thread(new ThreadStart(thread_OnStart));
            thread.Start();
        }

        private ServiceResponse Invoke(ServiceRequest req)
        {
            return req.Visit(this);
        }

        /// <summary>
        /// Performs the same teardown as Dispose, except for the component container.
        /// </summary>
        protected override void OnStop()
        {
            if (timer != null)
            {
                timer.Dispose();
                timer = null;
            }
            if (thread != null)
            {
                thread.Abort();
                thread = null;
            }
            if (socket != null)
            {
                socket.Close();
                socket = null;
            }
        }

        /// <summary>
        /// Any failure, such as a missing file or unreadable XML, falls back to defaults: an export
        /// at 01:00 and one issuer named "New issuer 1". SaveSettings then writes them to the file,
        /// so the next start finds a readable file, and it also starts the timer.
        /// </summary>
        private void LoadSettings()
        {
            try
            {
                using (FileStream stm = new FileStream(GetSettingsFileName(), FileMode.Open, FileAccess.Read, FileShare.Read))
                {
                    settings = LoadSettings(stm);
                }
            }
            catch(Exception ex)
            {
                LogException("Unable to read settings file.", ex);
                settings = new ExportToolSettings_v5 {
                    ExportTime = new DateTime(DateTime.Today.Year, DateTime.Today.Month, DateTime.Today.Day, 1, 0, 0),
                    IssuerSettings = new IssuerSettings_v5[] { new IssuerSettings_v5 { IssuerName = "New issuer 1" } }
                };
                SaveSettings();             
            }
        }

        /// <summary>
        /// Loads the settings from a stream.
        /// </summary>
        /// <param name="stm">The stream to load the settings from.</param>
        /// <returns>The loaded settings object.</returns>
        /// <remarks>This method tries to figure out the format and version of the settings data,
        /// it automatically converts older version to the most recent format.</remarks>
        public ExportToolSettings_v5 LoadSettings(Stream stm)
        {
            XmlTextReader reader = new XmlTextReader(stm);
            // With no resolver, external entities and DTDs named in the settings XML are not
            // fetched.
            reader.XmlResolver = null;
            XmlSerializer ser = DetectSerializer(reader);
            ExportToolSettings_Base settings = (ExportToolSettings_Base)ser.Deserialize(reader);
            return settings.Accept(new SettingsLoader());
        }

        /// <summary>
        /// Detects the actual format of the given settings data.
        /// </summary>
        /// <param name="xml">The xml reader that is positioned at the start of the xml document and on which
        /// Read() has not been called yet.</param>
        /// <returns>The correct serializer for the settings data in the supplied xml.</returns>
        /// <remarks>By using try-and-fail approach it is possible to detect the actual version of the
        /// settings document. E.g. "ExportToolSettings_v5", "ExportToolSettings_v4" etc.
        /// Note that unknown attributes will just be ignored.</remarks>
        private static XmlSerializer DetectSerializer(XmlTextReader xml)
        {
            // CanDeserialize compares the root element with each type's expected root, newest
            // format first. The v2 serializer is the last resort and is returned unchecked, so a
            // document matching none of the formats fails later, in Deserialize.
            XmlSerializer ser = new XmlSerializer(typeof(ExportToolSettings_v5));
            if (ser.CanDeserialize(xml))
                return ser;
            ser = new XmlSerializer(typeof(ExportToolSettings_v4));
            if (ser.CanDeserialize(xml))
                return ser;
            ser = new XmlSerializer(typeof(ExportToolSettings_v3));
            if (ser.CanDeserialize(xml))
                return ser;
            ser = new XmlSerializer(typeof(ExportToolSettings_v2));
            return ser;
        }

        /// <summary>
        /// A missing or unreadable status file gives a status whose LastExport is
        /// DateTime.MinValue, which stands for no export recorded yet.
        /// </summary>
        private ServiceStatus LoadStatus()
        {
            try
            {
                using (FileStream stm = new FileStream(StatusFile, FileMode.Open, FileAccess.Read))
                {
                    XmlSerializer ser = new XmlSerializer(typeof(ServiceStatus));
                    return (ServiceStatus)ser.Deserialize(stm);
                }
            }
            catch
            {
                return new ServiceStatus { LastExport = DateTime.MinValue };
            }
        }

        /// <summary>
        /// Joins the messages of the whole inner-exception chain on one line. Only the outermost
        /// stack trace is written, both as text and as the entry's raw data bytes.
        /// </summary>
        private void LogException(string prefix, Exception ex)
        {
            StringBuilder message = new StringBuilder();
            message.Append(prefix);
            if (ex == null)
                message.Append("Null exception was logged. ");
            string stackTrace = ex.StackTrace; // Save the stack trace of the first exception to base it on to get the C# stack.
            while (ex != null)
            {
                message.Append(" ");
                message.Append(ex.Message);
                ex = ex.InnerException;
            }
            message.AppendLine();
            message.AppendLine(stackTrace);
            EventLog.WriteEntry(message.ToString(), EventLogEntryType.Error, 0, 0, UTF8Encoding.UTF8.GetBytes(stackTrace));
        }

        /// <summary>
        /// Collection runs outside the try, so importer failures, such as a database that cannot be
        /// opened, reach the caller without being written to errors.txt. Exporter failures are
        /// written there and then rethrown. SingleOrDefault throws if the exporter returns more
        /// than one Summary_v3_0.
        /// </summary>
        public ExportResponse PerformExport(IssuerSettings_v5 settings, bool fTest)
        {
            List<Diagnostic_v2_0> diags = new List<Diagnostic_v2_0>();
            Diagnostic_v2_0[] returnedDiags = new Diagnostic_v2_0[0]; // Cache for the error diags

            CollectedData collectedData = CollectFromAllDatasources(settings, diags);
            try
            {
                ICertificateExporter certExporter = ceFactory.CreateExporter(settings, collectedData.certs.ToArray(), collectedData.monikers.ToArray(), collectedData.extras.ToArray());
                returnedDiags = certExporter.ExportCertificates(fTest);
                // The importers' diagnostics and the exporter's diagnostics end up in one list,
                // which is counted for the status.
                diags.AddRange(returnedDiags);
            }
            catch (Exception ex)
            {
                SaveException(ex, settings);
                throw;
            }
            return new ExportResponse {
                Diagnostics = diags.ToArray(),
                Status = SummarizeDiagnostics(diags, returnedDiags.OfType<Summary_v3_0>().SingleOrDefault())
           };
        }

        /// <summary>
        /// Accumulates the rows of all data sources of one issuer before they go to the exporter
        /// together.
        /// </summary>
        public class CollectedData
        {
            public List<UploadedCertificate_v4_0> certs;
            public List<UploadedSiteMoniker_v4_0> monikers;
            public List<UploadedCertificationExtraValue_v4_0> extras;
            public CollectedData()
            {
                certs = new List<UploadedCertificate_v4_0>();
                monikers = new List<UploadedSiteMoniker_v4_0>();
                extras = new List<UploadedCertificationExtraValue_v4_0>();
            }
        }

        /// <summary>
        /// Every importer shares the same diagnostics list. Each importer is disposed right after
        /// its source is read, which closes its connection. Results are appended in data source
        /// order. An exception from any source stops the whole collection.
        /// </summary>
        private CollectedData CollectFromAllDatasources(IssuerSettings_v5 issuer, List<Diagnostic_v2_0> diags)
        {
            CollectedData data = new CollectedData();
            foreach (DataSource_v3 ds in issuer.DataSources)
            {
                using (ICertificateImporter importer = ciFactory.CreateImporter(diags, ds))
                {
                    UploadedCertificate_v4_0[] certs = importer.ImportAllCertificates();
                    EventLog.WriteEntry(string.Format("Imported {0} certificate records", certs.Length), EventLogEntryType.Information);
                    UploadedSiteMoniker_v4_0[] monikers = importer.ImportAllAliases();
                    EventLog.WriteEntry(string.Format("Imported {0} site alias records", monikers.Length), EventLogEntryType.Information);
                    UploadedCertificationExtraValue_v4_0[] extras = importer.ImportAllCertExtras();
                    EventLog.WriteEntry(string.Format("Imported {0} certificate extra records", extras.Length), EventLogEntryType.Information);
                    data.certs.AddRange(certs);
                    data.monikers.AddRange(monikers);
                    data.extras.AddRange(extras);
                }
            }
            return data;
        }

        /// <summary>
        /// Counts error and warning diagnostics. For example, two errors and one warning with no
        /// summary give Errors 2, Warnings 1 and LastExport now. A summary, when present, supplies
        /// the record count and replaces LastExport with its upload time.
        /// </summary>
        public ServiceStatus SummarizeDiagnostics(List<Diagnostic_v2_0> reports, Summary_v3_0 summary)
        {
            ServiceStatus status = new ServiceStatus { LastExport = DateTime.Now  };
            foreach (Diagnostic_v2_0 diag in reports)
            {
                if (diag is Error_v2_0)
                    status.Errors++;
                if (diag is Warning_v2_0)
                    status.Warnings++;
            }
            if (summary != null)
            {
                status.Records = summary.certCount;
                status.LastExport = summary.uploadTime;
            }
            return status;
        }

        /// <summary>
        /// Overwrites errors.txt, as UTF-8 without a byte-order mark, so it holds only the latest
        /// failure. The file shows the target URL, the proxy, the outer stack trace and each
        /// message in the inner-exception chain.
        /// </summary>
        private void SaveException(Exception ex, IssuerSettings_v5 issuer)
        {
            using(StreamWriter strm = new StreamWriter(ErrorFile, false, new UTF8Encoding(false)))
            {
                strm.WriteLine("Error log at {0}", DateTime.Now);
                strm.WriteLine("Failed to access {0}", issuer.WebServiceUrl);
                if (issuer.ProxySettings != null)
                {
                    strm.WriteLine("Proxy server: {0}", issuer.ProxySettings.ProxyServerUrl);
                }
                else
                {
                    strm.WriteLine("No proxy server configured");
                }
                strm.WriteLine("Stack trace:");
                strm.WriteLine(ex.StackTrace);
                do
                {
                    strm.WriteLine("Message: {0}, Source: {1}", ex.Message, ex.Source);
                    ex = ex.InnerException;
                } while (ex != null);
            }
        }

        /// <summary>
        /// Copies the current file to ".old" before overwriting it, replacing any earlier backup.
        /// The copy runs outside the try, so an error there reaches the caller, while errors while
        /// writing are only logged. The timer is restarted so that a changed ExportTime takes
        /// effect at once.
        /// </summary>
        public void SaveSettings()
        {
            string settingsFile = GetSettingsFileName();
            if (File.Exists(settingsFile))
                File.Copy(settingsFile, settingsFile + ".old", true);
            try
            {
                // FileMode.Create truncates an existing file, so a shorter document leaves no old
                // content behind.
                using (FileStream strm = new FileStream(settingsFile, FileMode.Create))
                {
                    SaveSettings(settings, strm);
                }
                StartTimer(this.settings.ExportTime);
            }
            catch (Exception ex)
            {
                LogException("Unable to save settings.", ex);
            }
        }

        public void SaveSettings(ExportToolSettings_v5 settings, Stream stm)
        {
            XmlSerializer ser = new XmlSerializer(typeof(ExportToolSettings_v5));
            ser.Serialize(stm, settings);
        }

        private void SaveStatus(ServiceStatus status)
        {
            using (FileStream stm = new FileStream(StatusFile, FileMode.Create))
            {
                XmlSerializer ser = new XmlSerializer(typeof(ServiceStatus));
                ser.Serialize(stm, status);
            }
        }

        public string GetSettingsFileName()
        {
            if (settingsFile == null)
            {
                // For systemwide services we want the path to point to the service's
                // application-data folder.
                string appDataFolder = EnsureAppDataDirectory();
                // The same folder holds the error log and the crash dump; the status file is kept
                // elsewhere.
                settingsFile = Path.Combine(appDataFolder, "ExportService.configuration");
            }
            return settingsFile;
        }

        /// <summary>
        /// Determines the path to the systemwide shared application-data folder,
        /// also known as CSIDL_COMMON_APPDATA. This is the directory
        /// in which this service looks for its configuration/settings-file.
        /// </summary>
        /// <returns>The path to the directory.</returns>
        /// <remarks>The folder is typically something like "C:/Documents and Settings/All Users/Application Data"</remarks>
        private static string EnsureAppDataDirectory()
        {
            string appData = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "Talrabex");
            // Creates the folder on first use, so the file operations that follow can assume it
            // exists.
            if (!Directory.Exists(appData))
                Directory.CreateDirectory(appData);
            return appData;
        }

        /// <summary>
        /// Uses only the time of day of exportTime. For example, at 14:30 with an export time of
        /// 01:00, today's 01:00 is 13.5 hours in the past, and adding 24 hours once gives a first
        /// run in 10.5 hours. The timer then repeats every 24 hours. A time exactly equal to now is
        /// also moved to the next day.
        /// </summary>
        private void StartTimer(DateTime exportTime)
        {
            if (timer != null)
            {
                timer.Dispose();
                timer = null;
            }
            if (timer == null)
            {
                DateTime current = DateTime.Now;
                DateTime schedule = new DateTime(current.Year, current.Month, current.Day, exportTime.Hour, exportTime.Minute, exportTime.Second);
                TimeSpan firstTime = schedule - DateTime.Now;
                TimeSpan ts = new TimeSpan(24, 0, 0);
                while (firstTime.TotalSeconds <= 0)
                {
                    firstTime = firstTime.Add(ts);
                }
                timer = new System.Threading.Timer(new TimerCallback(timer_TimerCallback), null, firstTime, ts);
            }
        }

        /// <summary>
        /// Kept next to the executing assembly rather than in the application-data folder.
        /// </summary>
        private string StatusFile
        {
            get
            {
                string folder = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
                return folder + "/ExportService.status";
            }
        }

        /// <summary>
        /// Handles one client per iteration: it reads one request, answers it and closes the
        /// connection. A failure inside the request handler becomes an ErrorResponse plus a crash
        /// dump. Failures in accepting, reading or answering are logged, and the loop goes on to
        /// the next client.
        /// </summary>
        private void thread_OnStart()
        {
            while (true)
            {
                try
                {
                    using (Socket client = socket.Accept())
                    {
                        using (NetworkStream stm = new NetworkStream(client))
                        {
                            XmlSerializer ser = new XmlSerializer(typeof(ExportServiceRequest));
                            ExportServiceRequest req = (ExportServiceRequest)ser.Deserialize(stm);
                            ExportServiceResponse resp = new ExportServiceResponse();
                            try
                            {
                                // The request picks the matching Visit method, through the
                                // IRequestVisitor interface this service implements.
                                resp.Response = req.Request.Visit(this);
                                EventLog.WriteEntry(string.Format("type of response {0}", resp.Response.GetType()), EventLogEntryType.Information);
                            }
                            catch (Exception ex)
                            {
                                CrashDump(ex);
                                resp.Response = new ErrorResponse(ex);
                            }
                            ReturnResponse(resp, stm);
                        }
                    }
                }
                catch(Exception ex)
                {
                   LogException("Internal error. ", ex);
                }
            }
        }

        private static XmlSerializer ReturnResponse(ExportServiceResponse resp, NetworkStream stm)
        {
            XmlSerializer ser = new XmlSerializer(typeof(ExportServiceResponse));
            ser.Serialize(stm, resp);
            // The flush sends the whole XML response before the using blocks dispose the stream
            // and the client socket.
            stm.Flush();
            return ser;
        }

        /// <summary>
        /// Runs on a thread-pool thread and reads the settings field as it is when the timer fires,
        /// so settings changed through a request are used by the next run.
        /// </summary>
        private void timer_TimerCallback(object o)
        {
            ExportAllIssuers(settings);
        }

        /// <summary>
        /// Issuers whose timer is disabled are skipped. Each issuer runs in its own try, so one
        /// failing export does not stop the rest. The status file is overwritten after each
        /// successful export, so it keeps the last successful issuer's result.
        /// </summary>
        public void ExportAllIssuers(ExportToolSettings_v5 settings)
        {            
            foreach (IssuerSettings_v5 issuer in settings.IssuerSettings)
            {
                if (!issuer.IsTimerEnabled)
                    continue;
                EventLog.WriteEntry(string.Format("Exporting {0} certificates to {1}", issuer.IssuerName, issuer.WebServiceUrl), EventLogEntryType.Information);

                try
                {
                    ExportResponse res = PerformExport(issuer, false);
                    SaveStatus(res.Status);
                    EventLog.WriteEntry(string.Format("Export of {0} certificates successful. {1} errors, {2} warnings, {3} certificates accepted.", 
                        issuer.IssuerName,
                        res.Status.Errors, 
                        res.Status.Warnings, 
                        res.Status.Records), EventLogEntryType.Information);
                }
                catch(Exception ex)
                {
                    LogException(string.Format("An error occurred during scheduled certificate export for {0}. ", issuer.IssuerName), ex);
                }
            }
        }
        /// <summary>
        /// A request without settings only reads the current ones. A request with settings replaces
        /// them, saves them and restarts the timer before the response returns them.
        /// </summary>
        public virtual SettingsResponse VisitSettings(SettingsRequest req)
        {
            if (req.Settings != null)
            {
                settings = req.Settings;
                SaveSettings();
            }
            SettingsResponse res = new SettingsResponse();
            res.Settings = settings;
            return res;
        }

        /// <summary>
        /// Returns the status saved by the last scheduled export, not the result of a
        /// request-driven export.
        /// </summary>
        public virtual GetStatusResponse VisitGetStatus(GetStatusRequest req)
        {
            GetStatusResponse res = new GetStatusResponse();
            res.Status = LoadStatus();
            return res;
        }

        /// <summary>
        /// An unknown issuer name throws, and the request loop turns that into an ErrorResponse.
        /// The issuer's timer setting is not checked here, and req.Test is passed on to the
        /// exporter.
        /// </summary>
        public virtual ExportResponse VisitExport(ExportRequest req)
        {
            IssuerSettings_v5 issuer = FindIssuerSettings(req.Issuer);
            if (issuer == null)
                throw new ApplicationException(string.Format("Unknown issuer name: '{0}'.", req.Issuer));
            return PerformExport(issuer, req.Test);
            
        }

    }

}
