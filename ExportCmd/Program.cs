/*
 * Runs the export tool's Windows Forms UI through an issuer manager dialog and shows any escaped
 * exception's message in an error box. It also defines an IssuerManager subclass whose service
 * proxy returns fixed, locally built results.
 */
using System;
using System.Windows.Forms;

using Talrabex.ExportService;
using Talrabex.ExportService.CertificateService;
using Talrabex.ExportService.UI;

namespace Talrabex.ExportCmd
{
	public class Program
	{
		/// <summary>
		/// Windows Forms expects the UI thread to run in a single-threaded apartment.
		/// </summary>
		[STAThread]
		static void Main()
		{
			try
			{
				Application.Run(new IssuerManagerDialog());
			}
			catch (Exception ex)
			{
				MessageBox.Show(ex.Message, "Talrabex Export Tool", MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
		}
	}

	public class FakeIssuerManager : IssuerManager
	{
		protected override IServiceProxy CreateServiceProxy()
		{
			return new FakeServiceProxy();
		}
	}

	public class FakeServiceProxy : IServiceProxy
	{
		public ExportResponse ExportCertificates(string issuerName, bool test)
		{
			// Each call yields one default Error_v2_0 diagnostic.
			return new ExportResponse
				   {
						Diagnostics = new Diagnostic_v2_0[]
									  {
										  new Error_v2_0(),
									  }
				   };
		}

		public ExportToolSettings_v5 GetSettings()
		{
			return new ExportToolSettings_v5();
		}

		public ServiceStatus GetStatus()
		{
			// Any status query through this proxy throws.
			throw new NotSupportedException();
		}

		public void SaveSettings(ExportToolSettings_v5 s)
		{
		}
	}
}
