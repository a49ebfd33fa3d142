namespace Talrabex.ExportService.CertificateService {

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.0.30319.33440")]
    public delegate void UploadCertificatesCompletedEventHandler(object sender, UploadCertificatesCompletedEventArgs e);

}
