/*
 * Streams CSV one field at a time. Each WriteField adds a comma before the field unless it is the
 * first on the line. WriteLine ends the record and resets that state.
 */
namespace Talrabex.Library.Formatting {
	using System;
	using System.IO;

	public class CsvEncoder {
		private TextWriter writer;
		private bool firstField;
		private readonly char[] quotables = new char[]{'"', ',', '\r', '\n'};

		public CsvEncoder(TextWriter writer) {
			this.writer = writer;
			firstField = true;
		}

		public void Flush() {
			writer.Flush();
		}

		private bool NeedsQuoting(string s) { 
			return s.IndexOfAny(quotables) >= 0;
		}
		
		public void WriteField(string s) {
			WriteFieldSeparator();

			// A field holding a quote, comma, CR or LF is wrapped in quotes and its inner quotes
			// are doubled, so a"b is written as "a""b".
			bool needsQuoting = NeedsQuoting(s);
			if (needsQuoting) 
				writer.Write('"');
			for (int i = 0; i < s.Length; i++) {
				char ch = s[i];
				if (ch == '"') 
					writer.Write(ch);
				writer.Write(ch);
			}
			if (needsQuoting) 
				writer.Write('"');
		}
	
		private void WriteFieldSeparator() {
			if (!firstField)
				writer.Write(",");
			else
				firstField = false;
		}

		public void WriteLine() {
			writer.WriteLine();
			firstField = true;
			
		}
	}
}
