/*
 * Client side of the service protocol. Each public method builds one request and passes it to
 * Invoke. Invoke opens a new TCP connection to the local service, sends the request as XML, reads
 * one XML reply and raises an error reply as an exception. Callers then cast the reply to the
 * response type they expect.
 */
using System;
using System.Net.Sockets;
using System.Xml.Serialization;

using Talrabex.ExportService.UI;

namespace Talrabex.ExportService.CertificateService
{
    /// <summary>
    /// The tool's client of the export service: one request a connection to TCP port 4512 on this machine.
    /// </summary>
    public class CertificateService : IServiceProxy
    {
        public const int Port = 4512;

        public ExportResponse ExportCertificates(string issuerName, bool test)
        {
            // The cast throws InvalidCastException if the service answers with a different
            // response type.
            return (ExportResponse)Invoke(new ExportRequest { Issuer = issuerName, Test = test });
        }

        public ExportToolSettings_v5 GetSettings()
        {
            return ((SettingsResponse)Invoke(new SettingsRequest())).Settings;
        }

        public ServiceStatus GetStatus()
        {
            return ((GetStatusResponse)Invoke(new GetStatusRequest())).Status;
        }

        /// <summary>
        /// The reply is discarded, but Invoke still throws if the service returned an error.
        /// </summary>
        public void SaveSettings(ExportToolSettings_v5 s)
        {
            Invoke(new SettingsRequest { Settings = s });
        }

        private ServiceResponse Invoke(ServiceRequest request)
        {
            using (var client = new TcpClient("localhost", Port))
            using (NetworkStream stm = client.GetStream())
            {
                new XmlSerializer(typeof(ExportServiceRequest)).Serialize(stm, new ExportServiceRequest { Request = request });
                // Closing only the send direction lets the peer's read reach end of stream after
                // the request, while this socket can still receive the reply.
                client.Client.Shutdown(SocketShutdown.Send);
                var response = ((ExportServiceResponse)new XmlSerializer(typeof(ExportServiceResponse)).Deserialize(stm)).Response;
                var error = response as ErrorResponse;
                // An error reply becomes an ApplicationException carrying the service's message
                // instead of being returned.
                if (error != null)
                    throw new ApplicationException(error.Message);
                return response;
            }
        }
    }
}
