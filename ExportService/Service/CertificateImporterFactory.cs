/*
 * Builds an importer by visiting the data source: CreateImporter parks the report list in a field,
 * and Accept dispatches to VisitDatabase or VisitSharePoint, which pass that list to the new
 * importer.
 */
using System.Collections.Generic;

using Talrabex.ExportService.CertificateService;

namespace Talrabex.ExportService.Service
{
	public class CertificateImporterFactory : ICertificateImporterFactory,
		DataSourceSettingsVisitor<ICertificateImporter>
	{
		private List<Diagnostic_v2_0> reports;

		public ICertificateImporter CreateImporter(
			List<Diagnostic_v2_0> reports, DataSource_v3 dataSrc)
		{
			this.reports = reports;

			ICertificateImporter importer = dataSrc.Accept(this);

			// Cleared after each call, so a Visit method called directly afterwards passes a null
			// list.
			this.reports = null;

			return importer;
		}

		public ICertificateImporter VisitDatabase(DatabaseSource_v3 db)
		{
			return new DbCertificateImporter(reports, db);
		}

		public ICertificateImporter VisitSharePoint(SharePointSource_v3 sp)
		{
			return new SharePointImporter(reports, sp);
		}
	}
}
