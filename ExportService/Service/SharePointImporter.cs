using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Security;

using Talrabex.ExportService.CertificateService;

using Microsoft.SharePoint.Client;

namespace Talrabex.ExportService.Service
{
	public class SharePointImporter : CertificateImporter
	{
		private SharePointSource_v3 sp;
		private ClientContext ctx;
		private Dictionary<string, SpSite> siteDict;
		private ILookup<string, SpCertification> certLookup;

		public SharePointImporter(List<Diagnostic_v2_0> reports,
			SharePointSource_v3 sp) : base(reports)
		{
			this.sp = sp;

			// This only builds the context; no request reaches SharePoint until ExecuteQuery in
			// GetQueryItems.
			this.ctx = ConnectToSharePointOnline();
		}

		protected override void Dispose(bool disposing)
		{
			// Nulling ctx makes a repeated Dispose do nothing.
			if (disposing && ctx != null)
			{
				ctx.Dispose();
				ctx = null;
			}
		}

		public override UploadedCertificate_v4_0[] ImportAllCertificates()
		{
			// Sites, then certifications, must be read before site certifications, because
			// ReadSiteCertification looks up siteDict and certLookup and writes orgNumber and
			// scope fields into those objects.
			SpSite[] spSites = GetQueryItems(sp.Sites,
				new Func<ListItem, SharePointQuery_v3, SpSite>(ReadSite));
			// ToDictionary throws on two sites with the same non-empty siteId; sites with an empty
			// siteId are left out here but still take part in the joins below.
			this.siteDict = spSites
				.Where(s => !string.IsNullOrEmpty(s.siteId))
				.ToDictionary(s => s.siteId);

			// Distinct compares only certId and certType, so rows agreeing on both collapse to the
			// first one even if their dates or numbers differ.
			SpCertification[] spCerts = GetQueryItems(sp.Certifications,
				new Func<ListItem, SharePointQuery_v3, SpCertification>(ReadCertification))
				.Distinct()
				.OrderBy(c => c.certId)
				.ToArray();
			DumpCerts(spCerts);
			// A lookup rather than a dictionary, because one certId can survive Distinct several
			// times with different certTypes, and each of those certs gets the scope fields.
			this.certLookup = spCerts
				.Where(c => !string.IsNullOrEmpty(c.certId))
				.ToLookup(c => c.certId);

			SpSiteCertification[] spSiteCerts = GetQueryItems(sp.SiteCertifications,
				new Func<ListItem, SharePointQuery_v3, SpSiteCertification>(ReadSiteCertification));

			//
			// Join the site certifications with the certifications and then the two with the sites.
			//
			var query = spSiteCerts.GroupJoin(spCerts, sc => sc.certId, ce => ce.certId, (sc, ces) => new { sc, ces }).SelectMany(a => a.ces.DefaultIfEmpty(), (a, ce) => new { a, ce })
				.GroupJoin(spSites, a => a.a.sc.siteId, si => si.siteId, (a, sis) => new { a, sis })
				.SelectMany(a => a.sis.DefaultIfEmpty(), (a, si) => new { a, si })
				.OrderBy(a => a.a.a.a.sc.certId)
				.Select(a => new
				{
					SiteId = a.a.a.a.sc.siteId,
					CertId = a.a.a.a.sc.certId,
					ScName = a.a.a.a.sc.Name,
					CeCertID = a.a.a.ce != null ? a.a.a.ce.certId : "(null)",
					SiteName = a.si != null ? a.si.Name : "(null)"
				});
			// The query is lazy and runs here; its left joins keep unmatched site certifications,
			// shown as "(null)", so broken links appear in the debug output.
			foreach (var ax in query)
			{
				Debug.Print("{0,10} {1,15} \"{2}\" \"{3}\" \"{4}\"", ax.SiteId,
					ax.CertId, ax.CeCertID, ax.ScName, ax.SiteName);
			}

			// Inner joins drop a cert with no site certification, and a site certification that
			// names an unknown site; a cert linked to two sites yields two records.
			UploadedCertificate_v4_0[] result =
				(from cert in spCerts
				 join siteCert in spSiteCerts on cert.certId equals siteCert.certId
				 join site in spSites on siteCert.siteId equals site.siteId
				 select new UploadedCertificate_v4_0
				 {
					 certId = cert.certId,

					 // Cert type may be given both in the Cert and Site_Cert tables. Preferably
					 // in Cert, but if that is NULL we have to get it from Site_Cert.
					 certType = string.IsNullOrEmpty(cert.certType) ? siteCert.certType : cert.certType,

					 certNumber = cert.certNumber,
					 dateIssued = cert.dateIssued,
					 dateExpired = cert.dateExpired,
					 disabled = cert.disabled,

					 // Accreditation body is both a Cert and Site_Cert field. Again preferably
					 // Cert but if NULL take from Site_Cert.
					 accreditationBody = string.IsNullOrEmpty(cert.accreditationBody) ?
						siteCert.accreditationBody : cert.accreditationBody,

					 scope = cert.scope,
					 scopeEn = cert.scopeEn,
					 languageCode = cert.languageCode,

					 site = new UploadedSite_v4_0
					 {
						 siteId = site.siteId,
						 siteName = site.siteName,
						 orgNumber = site.orgNumber,
						 countryCode = site.countryCode,
						 visitingAddress = site.visitingAddress,
						 visitingCity = site.visitingCity,
						 postalCode = site.postalCode
					 }
				 }).ToArray();

			return result;
		}

		private void DumpSites(SpSite[] sites, TextWriter writer)
		{
			foreach (SpSite site in sites.OrderBy(s => s.siteId))
			{
				writer.WriteLine("Site, {0}, {1}", site.siteId, site.siteName);
			}
		}

		private void DumpCerts(SpCertification[] certs)
		{
			StringWriter strWriter = new StringWriter();

			DumpCerts(certs, strWriter);

			Debug.Print(strWriter.ToString());
		}

		private void DumpCerts(SpCertification[] certs, TextWriter writer)
		{
			foreach (SpCertification cert in certs.OrderBy(c => c.certId))
			{
				writer.WriteLine("Cert, {0}, {1}", cert.certId, cert.certType);
			}
		}

		private void DumpSiteCerts(SpSiteCertification[] siteCerts, TextWriter writer)
		{
			foreach (SpSiteCertification siteCert in siteCerts.OrderBy(sc => sc.siteId))
			{
				writer.WriteLine("SiteCert, {0}, {1}", siteCert.siteId, siteCert.certId);
			}
		}

		public override UploadedSiteMoniker_v4_0[] ImportAllAliases()
		{
			SpSiteMoniker[] aliases = GetQueryItems(sp.SiteAliases,
				new Func<ListItem, SharePointQuery_v3, SpSiteMoniker>(ReadAlias));
			return aliases.Select(a => new UploadedSiteMoniker_v4_0
			{
				siteId = a.siteId,
				type = a.type,
				id = a.id,
				ExtraData= a.extraData
			}).ToArray();
		}

		public override UploadedCertificationExtraValue_v4_0[] ImportAllCertExtras()
		{
			// SharePointSource_v3 defines no list for certificate extras, so this source always
			// yields none.
			return new UploadedCertificationExtraValue_v4_0[0];
			
		}

		public T[] GetQueryItems<T>(SharePointQuery_v3 querySpec,
			Func<ListItem, SharePointQuery_v3, T> constructor)
		{
			// A list without a title or mappings is skipped without a request and reads as empty.
			if ((string.IsNullOrEmpty(querySpec.ListTitle)) ||
				(querySpec.FieldMappings == null))
			{
				return new T[0];
			}

			List targetList = ctx.Web.Lists.GetByTitle(querySpec.ListTitle);
			CamlQuery camlQuery = new CamlQuery();
			ListItemCollection targetCollection = targetList.GetItems(camlQuery);
			var qTargetCollection = ctx.LoadQuery(targetCollection);
			// One round trip per list; a failure here throws out of the import uncaught.
			ctx.ExecuteQuery();
			// The constructor runs once per item in list order, and the fill-ins in
			// ReadSiteCertification depend on that order.
			return qTargetCollection.ToArray().Select(
				item => constructor(item, querySpec)).ToArray();
		}

		/// <summary>
		/// This method creates an SpCertification object from a row in the SharePoint list.
		/// </summary>
		/// <param name="item">SharePoint list item from which we should create an object.</param>
		/// <param name="query">A simple description of a query into the SharePoint list.</param>
		/// <returns>An SpCertification object constructed from the list item.</returns>
		public SpCertification ReadCertification(ListItem item, SharePointQuery_v3 query)
		{
			SpCertification cert = new SpCertification();

			// The following members are required.
			cert.certId = GetString(query, item, "certId", cert, true);
			cert.certType = GetString(query, item, "certType", cert, false);
			cert.certNumber = GetString(query, item, "certNumber", cert, false);
			// A missing or unconvertible required date is reported and left as DateTime.MinValue.
			cert.dateIssued = this.GetValue<DateTime>(
				query, item, "dateIssued", Convert.ToDateTime, cert, true);
			cert.dateExpired = this.GetValue<DateTime>(
				query, item, "dateExpired", Convert.ToDateTime, cert, true);

			// A missing flag reads as false without an error.
			cert.disabled = this.GetValue<bool>(
				query, item, "disabled", Convert.ToBoolean, cert, false);

			cert.accreditationBody = GetString(query, item, "accreditationBody", cert, false);

			// The following member are optional.
			cert.accreditationBody = GetString(query, item, "accreditationBody", cert, false);
			cert.groupEntity = GetString(query, item, "groupEntity", cert, false);

			return cert;
		}

		/// <summary>
		/// This method creates an SpSite object from a row in the SharePoint list.
		/// </summary>
		/// <param name="item">SharePoint list item from which we should create an object.</param>
		/// <param name="query">A simple description of a query into the SharePoint list.</param>
		/// <returns>An SpSite object constructed from the list item.</returns>
		public SpSite ReadSite(ListItem item, SharePointQuery_v3 query)
		{
			SpSite site = new SpSite();

			// The following members are required.
			site.siteId = GetString(query, item, "siteId", site, true);
			site.siteName = GetString(query, item, "siteName", site, true);

			// The following members are optional.
			site.orgNumber = GetString(query, item, "orgNumber", site, false);

			// The following field is required.
			// We will test whether it is missing, and add an error to the
			// list of reports if so.
			site.countryCode = GetString(query, item, "countryCode", site, true);

			// The following members are optional.
			site.visitingAddress = GetString(query, item, "visitingAddress", site, false);
			site.visitingCity = GetString(query, item, "visitingCity", site, false);
			site.postalCode = GetString(query, item, "postalCode", site, false);

			return site;
		}

		/// <summary>
		/// This method creates an SpSiteCertification object from a row in the SharePoint from a row in
		/// the Site_Cert table.
		/// </summary>
		/// <param name="item">SharePoint list item from which we should create an object.</param>
		/// <param name="query">A simple description of a query into the SharePoint list.</param>
		/// <returns>An SpSiteCertification object constructed from the list item.</returns>
		private SpSiteCertification ReadSiteCertification(ListItem item, SharePointQuery_v3 query)
		{
			SpSiteCertification siteCert = new SpSiteCertification();

			siteCert.siteId = GetString(query, item, "siteId", siteCert, true);
			siteCert.certId = GetString(query, item, "certId", siteCert, true);

			// Cert type may be given both in the Cert and Site_Cert tables. Preferably
			// in Cert, but if that is NULL we have to get it from Site_Cert.
			if (string.IsNullOrEmpty(siteCert.certType))
				siteCert.certType = GetString(query, item, "certType", siteCert, false);

			siteCert.accreditationBody = GetString(query, item, "accreditationBody", siteCert, true);

			SpSite site;
			// The site object is shared with spSites, so an orgNumber set here appears in the
			// exported site; the first site certification with a value wins.
			if (!string.IsNullOrEmpty(siteCert.siteId) && this.siteDict.TryGetValue(siteCert.siteId, out site))
			{
				if (string.IsNullOrEmpty(site.orgNumber))
				{
					site.orgNumber = GetString(query, item, "orgNumber", siteCert, false);
				}
			}

			// Debug 

			if (siteCert.siteId != null && siteCert.siteId.StartsWith("{AC98D787"))
				siteCert.ToString();



			// A certId absent from the lookup, including an empty one, gives an empty sequence.
			// Each field takes the first non-empty value among this cert's site certifications, in
			// list order, and the final join reads these same objects.
			foreach (SpCertification cert in this.certLookup[siteCert.certId])
			{
				if (string.IsNullOrEmpty(cert.scope))
					cert.scope = GetString(query, item, "scope", cert, false);
				if (string.IsNullOrEmpty(cert.scopeEn))
					cert.scopeEn = GetString(query, item, "scopeEn", cert, false);
				if (string.IsNullOrEmpty(cert.limitations))
					cert.limitations = GetString(query, item, "limitations", cert, false);
				if (string.IsNullOrEmpty(cert.limitationsEn))
					cert.limitationsEn = GetString(query, item, "limitationsEn", cert, false);
				if (string.IsNullOrEmpty(cert.languageCode))
					cert.languageCode = GetString(query, item, "languageCode", cert, false);
			}

			return siteCert;
		}

		public SpSiteMoniker ReadAlias(ListItem item, SharePointQuery_v3 query)
		{
			SpSiteMoniker siteAlias = new SpSiteMoniker
				{
					siteId = GetString(query, item, "siteId", null, true),
					type = GetString(query, item, "aliasType", null, true),
					id = GetString(query, item, "aliasId", null, true),
					extraData = GetString(query, item, "extraData", null, false)
				};
			return siteAlias;
		}

		private T GetValue<T>(SharePointQuery_v3 query, ListItem item, string name,
			Func<object, T> converter, SpItem spItem, bool isRequired)
		{
			// MapName never returns null, so an unmapped name is looked up as it stands.
			string mappedName = MapName(query, name);

			// We require that all fields that have no mapped name be present in the original query.
			object value;
			if (!item.FieldValues.TryGetValue(mappedName, out value) || (value == null))
			{
				if (isRequired)
					AddError(spItem, string.Format("Required {0} '{1}' is missing.", typeof(T).Name, name));
				return default(T);
			}

			try
			{
				// Lookup columns come back as FieldLookupValue, and its display text is what gets
				// converted.
				FieldLookupValue fieldValue = value as FieldLookupValue;
				if (fieldValue != null)
					value = fieldValue.LookupValue;
				return converter(value);
			}
			catch
			{
				AddError(spItem, string.Format("Unable to convert '{0}', the value of {1}, to {2}.",
					value, name, typeof(T).Name));
				return default(T);
			}
		}

		private string GetString(SharePointQuery_v3 query, ListItem item, string name,
			SpItem spItem, bool isRequired)
		{
			object value;
			string mappedName = MapName(query, name);

			if (mappedName == null)
			{
				if (isRequired)
					AddError(spItem, string.Format("Required {0} '{1}' in list '{2}' is missing.", "string", name, query.ListTitle));
				return "";
			}

			// This method never returns null: a missing or null field gives an empty string, with
			// an error only when the field is required.
			if (!item.FieldValues.TryGetValue(mappedName, out value) || (value == null))
			{
				if (isRequired)
					AddError(spItem, string.Format("Required {0} '{1}' in list '{2}' is missing.", "string", name, query.ListTitle));
				return "";
			}

			return value.ToString();
		}

		/// <summary>
		/// Simple convenience method to map a 'logical' field name to an 'actual' field name.
		/// </summary>
		/// <param name="query">A SharePointQuery_v3 object with a table of mappings.</param>
		/// <param name="name">A 'logical' field name to be mapped to an 'actual' field name.</param>
		/// <returns>The 'actual' field name mapped from the 'logical' field name.</returns>
		private static string MapName(SharePointQuery_v3 query, string name)
		{
			// SingleOrDefault throws InvalidOperationException if a logical name is mapped twice;
			// a name with no mapping passes through unchanged.
			string mappedName = (from FieldMapping_v3 fm in query.FieldMappings
								 where fm.LogicalName == name
								 select fm.ActualName).SingleOrDefault();

			if (mappedName != null)
				name = mappedName;

			return name;
		}

		public ClientContext ConnectToSharePointOnline()
		{
			var clientContext = new ClientContext(sp.SiteUrl);

			// SharePointOnlineCredentials takes only a SecureString, so the plain setting is
			// copied into one; a null Password throws here.
			var passWord = new SecureString();
			foreach (char c in sp.Password)
				passWord.AppendChar(c);

			clientContext.Credentials = new SharePointOnlineCredentials(sp.UserId, passWord);

			return clientContext;
		}
	}

	/// <summary>
	/// Base for the rows read from SharePoint, passed to AddError with each problem found in them.
	/// </summary>
	public abstract class SpItem
	{
		public abstract string Identifier { get; }
		public abstract string Name { get; }
	}

	public class SpSite : SpItem
	{
		public string siteId;
		public string siteName;
		public string orgNumber;
		public string countryCode;
		public string visitingAddress;
		public string visitingCity;
		public string postalCode;

		public override string Identifier
		{
			get { return this.siteId; }
		}

		public override string Name
		{
			get { return this.siteName; }
		}
	}

	public class SpCertification : SpItem
	{
		public string certId;
		public string certType;
		public string certNumber;
		public DateTime dateIssued;
		public DateTime dateExpired;
		public bool disabled;
		public string accreditationBody;

		public string division;
		public string divisionEn;
		public string scope;
		public string scopeEn;
		public string limitations;
		public string limitationsEn;
		public string languageCode;

		// New members for database changes 20160919.
		public string groupEntity;

		public override string Identifier
		{
			get { return this.certId; }
		}

		public override string Name
		{
			get { return this.certType; }
		}

		/// <summary>
		/// Equality on certId and certType only, matching GetHashCode; Distinct relies on the two
		/// agreeing.
		/// </summary>
		public override bool Equals(object obj)
		{
			SpCertification other = obj as SpCertification;
			if (other == null)
				return false;

			return (this.certId == other.certId) &&
				(this.certType == other.certType);
		}

		public override int GetHashCode()
		{
			// This throws if either field is null; items from ReadCertification always hold
			// strings there because GetString never returns null.
			return this.certType.GetHashCode() ^ (this.certId.GetHashCode() * 17);
		}
	}

	public class SpSiteCertification : SpItem
	{
		public string siteId;
		public string certId;
		public string certType;

		public string accreditationBody;

		public override string Identifier
		{
			// A site certification has no single key, so the pair of ids identifies it.
			get { return string.Format("{0} -  {1}", this.siteId, this.certId); }
		}

		public override string Name
		{
			get { return ""; }
		}
	}

	public class SpSiteMoniker
	{
		public string siteId;
		public string type;
		public string id;
		public string extraData;
	}
}
