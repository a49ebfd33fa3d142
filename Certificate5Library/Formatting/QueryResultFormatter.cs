/*
 * Base for result writers. The FormatQuery overloads loop over a data reader or an object sequence
 * and hand each row to the subclass. Each row is counted in RowsFormatted, and Flush is called
 * once at the end, even for empty input.
 */
namespace Talrabex.Library.Formatting {
	using System;
	using System.Collections;
	using System.Collections.Generic;
	using System.Data;
	using System.Reflection;
	using Talrabex.Library.Adapters;
	
	public abstract class QueryResultFormatter {
		private int rows = 0;
		public abstract void FormatItem(PropertyInfo[] properties, object item);

		public abstract void FormatRow(IDataReader rdr);

		public void FormatQuery(IDataReader rdr) {
			while (rdr.Read()) {
				FormatRow(rdr);
				rows++;
			}
			Flush();
		}

		public void FormatQuery(IEnumerable items) {
			PropertyInfo[] properties = null; 
			foreach (object item in items) {
				if (properties == null)
					properties = item.GetType().GetProperties();
				FormatItem(properties, item);
				rows++;
			}
			Flush();
		}

		public void FormatQuery<T>(IEnumerable<T> items) {
			// Uses the declared type T, so properties that exist only on derived runtime types are
			// not written.
			var properties = typeof(T).GetProperties(); 
			foreach (T item in items) {
				FormatItem(properties, item);
				rows++;
			}
			Flush();
		}

		public virtual void FormatRow(params object[] data) {
			throw new NotSupportedException();
		}

		/// <summary>
		/// Counts rows across all FormatQuery calls; direct FormatRow calls are not counted.
		/// </summary>
		public int RowsFormatted {
			get {
				return rows;
			}
		}
		
		public abstract void Flush();
		public abstract void SetOutputContentType(IHttpResponse response);
	}
}
