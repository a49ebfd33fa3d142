/*
 * Uploads certificate data to a remote upload service. The constructor stores the issuer settings
 * and the three arrays. ExportCertificates then builds the service client, sets its URL, proxy and
 * timeout, logs in with the configured user, and passes the session key, a client-agent string and
 * the arrays to one upload call. The settings' ProxySettings decides whether a proxy is set and
 * which credentials it uses.
 */
using System;
using System.Linq;

using Talrabex.ExportService.Settings;
using Talrabex.ExportService.CertificateService;
using System.Net;
using System.Reflection;

namespace Talrabex.ExportService.Service
{
    public class CertificateExporter : ICertificateExporter
    {
        /// <summary>
        /// 1000 ms × 60 × 100 = 6,000,000 ms, which is 100 minutes. A single upload call carries
        /// every array, so it can run for a long time.
        /// </summary>
        private const int WebServiceTimeout = 1000 * 60 * 100; // 100 mins

        IssuerSettings_v5 settings;
        UploadedCertificate_v4_0[] certs;
        UploadedSiteMoniker_v4_0[] aliases;
        UploadedCertificationExtraValue_v4_0[] certExtras;

        public CertificateExporter(IssuerSettings_v5 settings,
            UploadedCertificate_v4_0[] certs,
            UploadedSiteMoniker_v4_0[] aliases,
            UploadedCertificationExtraValue_v4_0[] certExtras)
        {
            this.settings = settings;
            this.certs = certs;
            this.aliases = aliases;
            this.certExtras = certExtras;
        }

        public Diagnostic_v2_0[] ExportCertificates(bool test)
        {
            var svc = new CertificateUploadService_v4_0();
            // Login is the first remote call, so the URL, proxy and timeout must all be set before
            // it.
            svc.Url = settings.WebServiceUrl;

            this.InitializeWebProxy(settings.ProxySettings, svc);
            svc.Timeout = WebServiceTimeout;

            // The session key returned here is the only link between the login and the upload.
            // Each export logs in again, because no key is kept between calls.
            string sessionKey = svc.Login(settings.UserId, settings.Password);
            return svc.UploadCertificates(sessionKey, GetClientAgent(), test, this.certs, this.aliases, certExtras);
        }

        /// <summary>
        /// The parameter named settings hides the field of the same name, so every read in this
        /// method uses the proxy settings. When the settings are null or the server URL is empty,
        /// svc.Proxy is not touched.
        /// </summary>
        private void InitializeWebProxy(ProxySettings settings, CertificateUploadService_v4_0 svc)
        {
            if (settings == null)
                return;

            if (!string.IsNullOrEmpty(settings.ProxyServerUrl))
            {
                var wp = new WebProxy(settings.ProxyServerUrl);
                // A non-empty user name registers the same NetworkCredential under both Negotiate
                // and NTLM for the proxy's address. The proxy can then pick either scheme.
                if (!string.IsNullOrEmpty(settings.Username))
                {
                    // We have user credentials to configure.
                    var cc = new CredentialCache();
                    cc.Add(wp.Address, "Negotiate", new NetworkCredential(settings.Username, settings.Password, settings.Domain));
                    cc.Add(wp.Address, "NTLM", new NetworkCredential(settings.Username, settings.Password, settings.Domain));
                    wp.Credentials = cc;
                }
                else
                {
                    // Use the default credential.
                    wp.Credentials = CredentialCache.DefaultCredentials;
                }
                svc.Proxy = wp;
            }
        }

        public string GetClientAgent()
        {
            // get version from binary
            var attributes = this.GetType().Assembly.GetCustomAttributes(typeof(AssemblyFileVersionAttribute), true);
            AssemblyFileVersionAttribute fvAttr = (AssemblyFileVersionAttribute)attributes[0];

            return string.Format("Talrabex Export Tool - {0}", fvAttr.Version);
        }

    }
}
