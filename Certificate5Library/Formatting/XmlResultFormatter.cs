/*
 * Writes results as an indented UTF-8 XML document. The root "result" element carries the given
 * default namespace and holds one "item" element per row. The constructor already writes the
 * declaration and opens the root, and Flush closes them, so Flush must run once, after the last
 * row. Each field becomes a child element named after its column or property, and missing values
 * produce no element.
 */
namespace Talrabex.Library.Formatting {
	using System;
	using System.Data;
	using System.Globalization;
	using System.IO;
	using System.Reflection;
	using System.Text;
	using System.Xml;
	using Talrabex.Library.Adapters;

	public class XmlResultFormatter : QueryResultFormatter {
		private XmlTextWriter writer;
		private string defaultNamespace;
		private string[] columns;

		public XmlResultFormatter(Stream stm, string defaultNamespace) : this(stm, defaultNamespace, new string[0]) { 
		}

		/// <summary>
		/// columns supplies element names by position for FormatRow(object[]); the two-argument
		/// constructor passes none, so that overload needs this constructor.
		/// </summary>
		public XmlResultFormatter(Stream stm, string defaultNamespace, params string[] columns) {
			this.defaultNamespace = defaultNamespace;
			this.columns = columns;
			this.writer = new XmlTextWriter(stm, Encoding.UTF8);
			this.writer.Formatting = System.Xml.Formatting.Indented;
			this.writer.Namespaces = true;
			this.writer.WriteStartDocument();
			this.writer.WriteStartElement("result");
			this.writer.WriteAttributeString("xmlns", defaultNamespace);
		}

		public override void FormatRow(IDataReader rdr) {
			this.writer.WriteStartElement("item");
			for (int i = 0; i < rdr.FieldCount; i++) {
				// Only DBNull columns are skipped here; an empty string still yields an empty
				// element.
				if (rdr.IsDBNull(i))
					continue;
				string fieldName = rdr.GetName(i);
				object o = rdr.GetValue(i);

				FormatField(fieldName, o);

			}
			this.writer.WriteEndElement();
		}

		private void FormatField(string fieldName, object o) {
			writer.WriteStartElement(fieldName);
			
			if (o is DateTime) {
				DateTime dt = (DateTime) o;
				// Dates keep only the day part: a value at 14:30 is written in yyyy-MM-dd form and
				// the time is dropped.
				writer.WriteString(dt.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture));
			} else {
				// Other values use invariant-culture text with surrounding whitespace trimmed.
				writer.WriteString(string.Format(CultureInfo.InvariantCulture, "{0}", o).Trim());
			}

			writer.WriteEndElement();
		}

		public override void FormatRow(params object[] data) {
			this.writer.WriteStartElement("item");

			for (int i = 0; i < data.Length; i++) {
				object o = data[i];
				
				if (o == null || (o is string && ((string) o).Length == 0))
					continue;
				
				FormatField(columns[i], o);
			}

			this.writer.WriteEndElement();
		}

		public override void FormatItem(PropertyInfo[] properties, object item) {
			this.writer.WriteStartElement("item");
			for (int i = 0; i < properties.Length; i++) {
				object o = properties[i].GetValue(item, null);
				
				if (o == null || (o is string && ((string) o).Length == 0))
					continue;
				
				FormatField(properties[i].Name, o);
			}
			this.writer.WriteEndElement();
		}

		public override void Flush() {
			this.writer.WriteEndElement();
			this.writer.WriteEndDocument();
			this.writer.Flush();
		}

		/// <summary>
		/// Leaves the response untouched; the caller sets any content type.
		/// </summary>
		public override void SetOutputContentType(IHttpResponse response) {
		}
	}
}
