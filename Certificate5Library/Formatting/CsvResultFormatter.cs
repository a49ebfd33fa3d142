/*
 * Writes query results as delimited text with a configurable separator and encoding, which default
 * to comma and ISO-8859-1. Each row overload writes its fields joined by the separator, followed
 * by a line end. The reader and property overloads first write a header line of names when
 * FormatColumnHeaders is set. Output is buffered in a StreamWriter over the given stream, so Flush
 * must run before the stream is used further.
 */
namespace Talrabex.Library.Formatting {
	using System;
	using System.Data;
	using System.Globalization;
	using System.IO;
	using System.Reflection;
	using Talrabex.Library.Adapters;
	
	public class CsvResultFormatter : QueryResultFormatter {
		public const string MimeType = "text/csv";

		private StreamWriter writer;
		private System.Text.Encoding encoding;
		private string separator;
		private bool firstRow = true;

		public CsvResultFormatter(Stream stm, string separator, System.Text.Encoding encoding) {
			this.encoding = encoding;
			this.writer = new StreamWriter(stm, encoding);
			this.separator = separator;
		}

		public CsvResultFormatter(Stream stm, string separator) : this(stm, separator, System.Text.Encoding.GetEncoding("ISO-8859-1")) { 
		}

		public CsvResultFormatter(Stream stm) : this(stm, ",") {
		}

		/// <summary>
		/// The response's buffers and headers are cleared before the content type and attachment
		/// header are set. Both happen before the callback writes the body, and the stream and
		/// response are then flushed and closed. The content encoding is not set here.
		/// </summary>
		public static void ReturnDataAsAttachment(Action<Stream> outputFormatter, IHttpResponse response) {
			response.Clear();
			response.ClearContent();
			response.ClearHeaders();
			response.ContentType = MimeType;
			response.AddHeader("Content-Disposition", "attachment; filename=results.csv");
			outputFormatter(response.OutputStream);
			response.OutputStream.Flush();
			response.Flush();
			response.Close();
		}

		public override void Flush() {
			writer.Flush();
		}

		public bool FormatColumnHeaders { get; set; }
		
		public override void FormatRow(IDataReader rdr) {
			// firstRow is shared with FormatItem, so at most one header line is written per
			// formatter. It is written before the next row once the flag is true.
			if (FormatColumnHeaders && firstRow) {
				FormatHeaders(rdr);
				firstRow = false;
			}
				
			string sep = "";
			for (int i = 0; i < rdr.FieldCount; i++) {
				writer.Write(sep);
				sep = separator;
				FormatField(rdr.GetValue(i));
			}

			writer.WriteLine();
		}
		
		private void FormatHeaders(IDataReader rdr) {
			string sep = "";
			for (int i = 0; i < rdr.FieldCount; i++) {
				writer.Write(sep);
				sep = separator;
				// Header names are written as given, without the quoting that FormatField applies.
				writer.Write(rdr.GetName(i));
			}

			writer.WriteLine();
		}
		
		private void FormatHeaders(PropertyInfo[] properties) {
			string sep = "";
			for (int i = 0; i < properties.Length; i++) {
				writer.Write(sep);
				sep = separator;
				writer.Write(properties[i].Name);
			}

			writer.WriteLine();
		}

		/// <summary>
		/// Writes no header line; callers pass the values in column order.
		/// </summary>
		public override void FormatRow(params object[] data) {
			string sep = "";
			for (int i = 0; i < data.Length; i++) {
				writer.Write(sep);
				sep = separator;
				FormatField(data[i]);
			}

			writer.WriteLine();
		}

		public override void FormatItem(PropertyInfo[] properties, object item) {
			if (FormatColumnHeaders && firstRow) {
				FormatHeaders(properties);
				firstRow = false;
			}
			
			string sep = "";
			foreach (PropertyInfo pi in properties) {
				writer.Write(sep);
				sep = separator;
				FormatField(pi.GetValue(item, null));
			}

			writer.WriteLine();
		}

		public void FormatField(Object o) {
			// A null value becomes an empty field; numbers and dates use invariant-culture text.
			string s = string.Format(CultureInfo.InvariantCulture, "{0}", o);
			System.Text.StringBuilder sb = new System.Text.StringBuilder();
			bool quote = false;
			for (int i = 0; i < s.Length; i++) {
				char ch = s[i];
				if (char.IsLetterOrDigit(ch)) {
					sb.Append(ch);
				} else if (ch == '\r' || ch == '\n') {
					// just replace CR and LF with space 
					sb.Append(' ');			
				} else {
					// Any character that is not a letter or digit forces quoting, so "1.5" and "a
					// b" are both quoted. A quote is also doubled, so x"y is written as "x""y".
					quote = true;
					sb.Append(ch);
					if (ch == '"')
						sb.Append("\"");
				}
			}

			if (quote)
				writer.Write('"');
			writer.Write(sb.ToString());
			if (quote)
				writer.Write('"');

		}

		public override void SetOutputContentType(IHttpResponse response) {
			response.ContentEncoding = encoding;
			response.ContentType = MimeType;
		}
	}
}
