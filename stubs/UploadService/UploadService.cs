// Stand-in for the certificate upload web service (the maker's server): SOAP over HttpListener.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Xml;
using System.Xml.Serialization;

using Talrabex.ExportService.CertificateService;

namespace Talrabex.UploadService
{
    [XmlRoot(Namespace = UploadService.Namespace)]
    public class UploadCertificates
    {
        public string sessionKey;
        public string clientAgent;
        public bool test;
        public UploadedCertificate_v4_0[] certs;
        public UploadedSiteMoniker_v4_0[] aliases;
        public UploadedCertificationExtraValue_v4_0[] certExtras;
    }

    [XmlRoot(Namespace = UploadService.Namespace)]
    public class UploadCertificatesResponse
    {
        public Diagnostic_v2_0[] UploadCertificatesResult;
    }

    /// <summary>Usage: UploadService.exe URL USERID PASSWORD STOREFILE</summary>
    public class UploadService
    {
        public const string Namespace = "http://certregistry.example/CertificateUploadService/v4/";
        private const string SoapNamespace = "http://schemas.xmlsoap.org/soap/envelope/";

        private readonly string userId;
        private readonly string password;
        private readonly string storeFile;
        private readonly HashSet<string> sessions = new HashSet<string>();

        public UploadService(string userId, string password, string storeFile)
        {
            this.userId = userId;
            this.password = password;
            this.storeFile = storeFile;
        }

        public static void Main(string[] args)
        {
            if (args.Length != 4)
            {
                Console.Error.WriteLine("Usage: UploadService.exe URL USERID PASSWORD STOREFILE");
                Environment.Exit(2);
            }
            var service = new UploadService(args[1], args[2], args[3]);
            var listener = new HttpListener();
            listener.Prefixes.Add(new Uri(args[0]).GetLeftPart(UriPartial.Authority) + "/");
            listener.Start();
            Console.WriteLine("Upload service listening at {0}", args[0]);
            while (true)
                service.Handle(listener.GetContext());
        }

        private void Handle(HttpListenerContext context)
        {
            var body = new XmlDocument();
            body.Load(context.Request.InputStream);
            XmlElement call = body.GetElementsByTagName("Body", SoapNamespace).OfType<XmlElement>().First()
                .ChildNodes.OfType<XmlElement>().First();
            Console.WriteLine("{0} {1}", DateTime.Now, call.LocalName);
            object result;
            try
            {
                if (call.LocalName == "Login")
                    result = Login(call["userId", Namespace].InnerText, call["password", Namespace].InnerText);
                else if (call.LocalName == "UploadCertificates")
                    result = Upload((UploadCertificates)new XmlSerializer(typeof(UploadCertificates)).Deserialize(new XmlNodeReader(call)));
                else
                    throw new InvalidOperationException("Unknown operation " + call.LocalName);
            }
            catch (InvalidOperationException ex)
            {
                context.Response.StatusCode = 500;
                Reply(context, w =>
                {
                    w.WriteStartElement("soap", "Fault", SoapNamespace);
                    w.WriteElementString("faultcode", "soap:Client");
                    w.WriteElementString("faultstring", ex.Message);
                    w.WriteEndElement();
                });
                return;
            }
            Reply(context, w =>
            {
                if (result is string)
                {
                    w.WriteStartElement("LoginResponse", Namespace);
                    w.WriteElementString("LoginResult", Namespace, (string)result);
                    w.WriteEndElement();
                }
                else
                    new XmlSerializer(typeof(UploadCertificatesResponse)).Serialize(w, result);
            });
        }

        private static void Reply(HttpListenerContext context, Action<XmlWriter> writeBody)
        {
            context.Response.ContentType = "text/xml; charset=utf-8";
            using (XmlWriter w = XmlWriter.Create(context.Response.OutputStream, new XmlWriterSettings { Encoding = new UTF8Encoding(false) }))
            {
                w.WriteStartElement("soap", "Envelope", SoapNamespace);
                w.WriteStartElement("soap", "Body", SoapNamespace);
                writeBody(w);
                w.WriteEndElement();
                w.WriteEndElement();
            }
            context.Response.Close();
        }

        public string Login(string user, string pass)
        {
            if (user != userId || pass != password)
                throw new InvalidOperationException("Login failed: unknown user ID or wrong password.");
            string key = Guid.NewGuid().ToString();
            sessions.Add(key);
            return key;
        }

        public UploadCertificatesResponse Upload(UploadCertificates req)
        {
            if (!sessions.Contains(req.sessionKey ?? ""))
                throw new InvalidOperationException("Invalid session key.");
            var diags = new List<Diagnostic_v2_0>();
            var accepted = new List<UploadedCertificate_v4_0>();
            foreach (UploadedCertificate_v4_0 cert in req.certs ?? new UploadedCertificate_v4_0[0])
            {
                UploadedSite_v4_0 site = cert.site ?? new UploadedSite_v4_0();
                string missing = new[] {
                        Tuple.Create("certId", cert.certId), Tuple.Create("certType", cert.certType),
                        Tuple.Create("siteId", site.siteId), Tuple.Create("siteName", site.siteName),
                        Tuple.Create("countryCode", site.countryCode) }
                    .Where(f => string.IsNullOrEmpty(f.Item2)).Select(f => f.Item1).FirstOrDefault();
                if (missing == null)
                    accepted.Add(cert);
                else
                    diags.Add(new Error_v2_0 { certId = cert.certId, certType = cert.certType, siteId = site.siteId, siteName = site.siteName,
                        message = string.Format("Required field '{0}' is missing.", missing) });
            }
            var siteIds = new HashSet<string>((req.certs ?? new UploadedCertificate_v4_0[0]).Where(c => c.site != null && c.site.siteId != null).Select(c => c.site.siteId));
            foreach (UploadedSiteMoniker_v4_0 alias in (req.aliases ?? new UploadedSiteMoniker_v4_0[0]).Where(a => !siteIds.Contains(a.siteId ?? "")))
                diags.Add(new Warning_v2_0 { siteId = alias.siteId, message = string.Format("Alias {0} '{1}' names a site that was not uploaded.", alias.type, alias.id) });
            diags.Add(new Summary_v3_0 { certCount = accepted.Count, uploadTime = DateTime.Now });
            if (!req.test)
            {
                using (var stm = new FileStream(storeFile, FileMode.Create))
                    new XmlSerializer(typeof(UploadedCertificate_v4_0[])).Serialize(stm, accepted.ToArray());
            }
            return new UploadCertificatesResponse { UploadCertificatesResult = diags.ToArray() };
        }
    }
}
