/*
 * Defines the XML messages that pass between the tool and the service. Each exchange wraps one
 * ServiceRequest subclass in ExportServiceRequest and gets back one ServiceResponse subclass in
 * ExportServiceResponse. The receiver dispatches a request by calling Visit, which routes it to
 * the matching IRequestVisitor method. Adding a request kind therefore needs a subclass, a visitor
 * method and an XmlInclude entry. Failures come back as an ErrorResponse that carries only a
 * message.
 */
using System;
using System.Xml.Serialization;

using Talrabex.ExportService.CertificateService;

namespace Talrabex.ExportService
{
    /// <summary>The message the tool sends on TCP port 4512, one a connection.</summary>
    public class ExportServiceRequest
    {
        public ServiceRequest Request { get; set; }
    }

    /// <summary>The service's answer to an <see cref="ExportServiceRequest"/>.</summary>
    public class ExportServiceResponse
    {
        public ServiceResponse Response { get; set; }
    }

    /// <summary>
    /// XmlSerializer only sees the abstract declared type of Request, so every concrete request
    /// must be listed here or serializing it fails as an unexpected type.
    /// </summary>
    [XmlInclude(typeof(SettingsRequest))]
    [XmlInclude(typeof(GetStatusRequest))]
    [XmlInclude(typeof(ExportRequest))]
    public abstract class ServiceRequest
    {
        /// <summary>
        /// Double dispatch: each subclass calls the visitor method for its own type, so the handler
        /// picks the right code without type checks.
        /// </summary>
        public abstract ServiceResponse Visit(IRequestVisitor visitor);
    }

    /// <summary>Gets the settings, and saves them first when <see cref="Settings"/> is set.</summary>
    public class SettingsRequest : ServiceRequest
    {
        public ExportToolSettings_v5 Settings { get; set; }

        public override ServiceResponse Visit(IRequestVisitor visitor)
        {
            return visitor.VisitSettings(this);
        }
    }

    public class GetStatusRequest : ServiceRequest
    {
        public override ServiceResponse Visit(IRequestVisitor visitor)
        {
            return visitor.VisitGetStatus(this);
        }
    }

    public class ExportRequest : ServiceRequest
    {
        public string Issuer { get; set; }
        public bool Test { get; set; }

        public override ServiceResponse Visit(IRequestVisitor visitor)
        {
            return visitor.VisitExport(this);
        }
    }

    /// <summary>
    /// ErrorResponse is listed next to the normal replies, so a failure can be sent in place of any
    /// of them.
    /// </summary>
    [XmlInclude(typeof(SettingsResponse))]
    [XmlInclude(typeof(GetStatusResponse))]
    [XmlInclude(typeof(ExportResponse))]
    [XmlInclude(typeof(ErrorResponse))]
    public abstract class ServiceResponse
    {
    }

    public class SettingsResponse : ServiceResponse
    {
        public ExportToolSettings_v5 Settings { get; set; }
    }

    public class GetStatusResponse : ServiceResponse
    {
        public ServiceStatus Status { get; set; }
    }

    public class ExportResponse : ServiceResponse
    {
        public Diagnostic_v2_0[] Diagnostics { get; set; }
        public ServiceStatus Status { get; set; }
    }

    public class ErrorResponse : ServiceResponse
    {
        /// <summary>
        /// XmlSerializer needs a public parameterless constructor to deserialize this type.
        /// </summary>
        public ErrorResponse()
        {
        }

        /// <summary>
        /// Only the exception's Message is kept; the stack trace and any inner exceptions are not
        /// sent.
        /// </summary>
        public ErrorResponse(Exception ex)
        {
            Message = ex.Message;
        }

        public string Message { get; set; }
    }

    public class ServiceStatus
    {
        public DateTime LastExport { get; set; }
        public int Errors { get; set; }
        public int Warnings { get; set; }
        public int Records { get; set; }
    }
}
