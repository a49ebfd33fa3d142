/*
 * Unit tests for the CSV and XML result formatters, the CSV encoder and the event-log source
 * adapter. Each test builds its input in memory and checks the exact bytes, text or entries
 * produced. The formatting tests share a two-row DataTable reader whose second row has a null
 * date, so both the value path and the empty-value path run. They also use a fake HTTP response
 * that records content type, headers, output and whether it was closed. The event-log test points
 * the log at a new temporary directory through an environment variable, which it sets before any
 * adapter is created.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Text;
using System.Web;
using System.Xml.Linq;
using NUnit.Framework;
using Talrabex.Library.Adapters;
using Talrabex.Library.Formatting;

namespace Talrabex.Library.Tests
{
    [TestFixture]
    public class FormattingTests
    {
        private static readonly string NL = Environment.NewLine;

        /// <summary>
        /// Each call builds a new table and reader, so a test that reads rows from it cannot
        /// disturb another test. Row C2 holds DBNull in the DateTime column, which the CSV test
        /// expects as an empty field.
        /// </summary>
        private static IDataReader Reader()
        {
            var table = new DataTable();
            table.Columns.Add("certId");
            table.Columns.Add("issued", typeof(DateTime));
            table.Columns.Add("count", typeof(int));
            table.Rows.Add("C1", new DateTime(2020, 1, 15, 10, 30, 0), 3);
            table.Rows.Add("C2", DBNull.Value, 4);
            return table.CreateDataReader();
        }

        /// <summary>
        /// Object with two string properties, used to check that formatters take property names as
        /// headers or element names and take values from the getters.
        /// </summary>
        private class Cert
        {
            public string Id { get; set; }
            public string Scope { get; set; }
        }

        [Test]
        public void CsvFormatsReaderRowsWithHeaderAndCountsThem()
        {
            var stm = new MemoryStream();
            var csv = new CsvResultFormatter(stm, ";", new UTF8Encoding(false)) { FormatColumnHeaders = true };
            csv.FormatQuery(Reader());
            Assert.AreEqual(2, csv.RowsFormatted);
            // Expected text: the header is the column names joined by ';' and the date field is
            // quoted while 'C1' and 3 are not. DBNull becomes an empty field, giving 'C2;;4', and
            // every row ends with Environment.NewLine.
            Assert.AreEqual("certId;issued;count" + NL + "C1;\"01/15/2020 10:30:00\";3" + NL + "C2;;4" + NL,
                Encoding.UTF8.GetString(stm.ToArray()));
        }

        [Test]
        public void CsvFormatsObjectsPropertiesAndPlainRows()
        {
            var stm = new MemoryStream();
            var csv = new CsvResultFormatter(stm) { FormatColumnHeaders = true };
            // On a list of objects, FormatQuery writes one header from the property names and one
            // row per object. The ASCII decoding below works because every character written is
            // ASCII, and the default separator is a comma.
            csv.FormatQuery(new List<Cert> { new Cert { Id = "C1", Scope = "Build" } });
            Assert.AreEqual(1, csv.RowsFormatted);
            Assert.AreEqual("Id,Scope" + NL + "C1,Build" + NL, Encoding.ASCII.GetString(stm.ToArray()));
            // The first assert reads the stream without calling Flush, so FormatQuery is expected
            // to leave its output written. The row added by FormatRow is checked only after Flush.
            csv.FormatRow("C2", 7);
            csv.Flush();
            Assert.AreEqual("Id,Scope" + NL + "C1,Build" + NL + "C2,7" + NL, Encoding.ASCII.GetString(stm.ToArray()));
        }

        [Test]
        public void CsvFieldsQuotedDoubledAndLineBreaksReplaced()
        {
            var stm = new MemoryStream();
            var csv = new CsvResultFormatter(stm);
            csv.FormatField("a,b");
            csv.FormatField("say \"hi\"");
            csv.FormatField("x\r\ny");
            csv.FormatField("Åre");
            csv.Flush();
            CollectionAssert.AreEqual(Encoding.GetEncoding("ISO-8859-1").GetBytes("\"a,b\"\"say \"\"hi\"\"\"x  y\u00C5re"), stm.ToArray());
        }

        [Test]
        public void CsvSetsResponseTypeAndReturnsAttachment()
        {
            var response = new RecordingResponse();
            var csv = new CsvResultFormatter(new MemoryStream());
            // SetOutputContentType is expected to set text/csv and the same ISO-8859-1 encoding
            // that the previous test sees in the bytes.
            csv.SetOutputContentType(response);
            Assert.AreEqual("text/csv", response.ContentType);
            Assert.AreEqual("iso-8859-1", response.ContentEncoding.WebName);

            // ContentType is cleared, so the next assert proves that ReturnDataAsAttachment sets
            // it again by itself.
            response.ContentType = null;
            // The callback gets the response's output stream and writes one byte. The response is
            // then expected to carry a Content-Disposition header naming results.csv, hold that
            // byte, and be closed.
            CsvResultFormatter.ReturnDataAsAttachment(s => s.WriteByte((byte)'x'), response);
            Assert.AreEqual("text/csv", response.ContentType);
            Assert.AreEqual("attachment; filename=results.csv", response.Headers["Content-Disposition"]);
            Assert.AreEqual("x", Encoding.ASCII.GetString(response.Output.ToArray()));
            Assert.IsTrue(response.Closed);
        }

        [Test]
        public void XmlWritesItemsInNamespaceWithoutEmptyValues()
        {
            var stm = new MemoryStream();
            // The names after the namespace label the positional values given to FormatRow. 'C4'
            // becomes a certId element, and the null given for scope writes no element.
            var xml = new XmlResultFormatter(stm, "urn:certs", "certId", "scope");
            var rdr = Reader();
            // Read comes first because FormatRow formats the reader's current row, here C1.
            rdr.Read();
            xml.FormatRow(rdr);
            // Scope is an empty string, and the item is expected to hold only an Id element. Empty
            // strings are left out as well as nulls.
            xml.FormatItem(typeof(Cert).GetProperties(), new Cert { Id = "C3", Scope = "" });
            xml.FormatRow("C4", null);
            xml.Flush();

            XNamespace ns = "urn:certs";
            // The output may begin with a UTF-8 byte-order mark, which is trimmed so the text
            // handed to XDocument.Parse starts with the XML itself.
            var items = XDocument.Parse(Encoding.UTF8.GetString(stm.ToArray()).TrimStart('\uFEFF')).Root.Elements(ns + "item").ToArray();
            // A DateTime column is expected to be written as the date alone, without the time of
            // day held in the row.
            Assert.AreEqual("2020-01-15", (string)items[0].Element(ns + "issued"));
            Assert.AreEqual("3", (string)items[0].Element(ns + "count"));
            Assert.AreEqual(new[] { "Id" }, items[1].Elements().Select(e => e.Name.LocalName).ToArray());
            Assert.AreEqual(new[] { "certId" }, items[2].Elements().Select(e => e.Name.LocalName).ToArray());
            Assert.AreEqual("C4", (string)items[2].Element(ns + "certId"));
        }

        [Test]
        public void CsvEncoderQuotesAndStartsNewRecords()
        {
            var writer = new StringWriter();
            var enc = new CsvEncoder(writer);
            enc.WriteField("a");
            enc.WriteField("b,c");
            enc.WriteField("say \"x\"");
            enc.WriteLine();
            enc.WriteField("d\ne");
            enc.Flush();
            // Unlike the formatter's single fields, the encoder puts commas between fields and
            // starts a new record with WriteLine. It keeps the newline of 'd\ne' inside quotes
            // instead of replacing it.
            Assert.AreEqual("a,\"b,c\",\"say \"\"x\"\"\"" + NL + "\"d\ne\"", writer.ToString());
        }
    }

    [TestFixture]
    public class EventLogTests
    {
        [Test]
        public void AdapterWritesAndReadsBackEntriesOfItsSource()
        {
            // A unique directory for each run keeps entries from earlier runs out of the count of
            // three checked below.
            string dir = Path.Combine(Path.GetTempPath(), "talrabex-eventlog-" + Guid.NewGuid());
            Environment.SetEnvironmentVariable("MONO_EVENTLOG_TYPE", "local:" + dir);
            var log = new EventLogSourceAdapter("TalrabexTests");
            // An entry from another source goes into the same log. Entries is expected to leave it
            // out, which is why exactly three messages remain.
            new EventLogSourceAdapter("OtherSource").Inform("not mine");
            log.Inform("exported {0}", 3);
            log.Warn("slow {0}", "upload");
            // The message for an exception is expected to start with the context and an
            // unknown-host marker. It should end with the outer and then the inner exception
            // message, joined by a space.
            log.LogException("Export", new InvalidOperationException("boom", new Exception("inner")));

            var messages = log.Entries.Select(e => e.Message).ToArray();
            Assert.AreEqual(3, messages.Length);
            Assert.AreEqual("exported 3", messages[0]);
            Assert.AreEqual("slow upload", messages[1]);
            StringAssert.Contains("Export: from (unknown host)", messages[2]);
            StringAssert.EndsWith(" boom inner", messages[2]);
        }

        [Test]
        public void AdapterRefusesEmptySourceName()
        {
            // An empty source name is expected to be refused by the constructor itself, before
            // anything is written.
            Assert.Throws<ArgumentException>(() => new EventLogSourceAdapter(""));
        }
    }

    /// <summary>
    /// Fake response. AddHeader overwrites a name already present, Close only sets Closed, and
    /// Cookies gives null. Clear, ClearContent, End, Flush and Write do nothing, so text passed to
    /// Write is not recorded.
    /// </summary>
    internal class RecordingResponse : IHttpResponse
    {
        public MemoryStream Output = new MemoryStream();
        public Dictionary<string, string> Headers = new Dictionary<string, string>();
        public bool Closed;
        public Encoding ContentEncoding { get; set; }
        public string ContentType { get; set; }
        public Stream OutputStream { get { return Output; } }
        public HttpCookieCollection Cookies { get { return null; } }
        public void AddHeader(string name, string value) { Headers[name] = value; }
        public void Clear() { }
        public void ClearContent() { }
        public void ClearHeaders() { Headers.Clear(); }
        public void Close() { Closed = true; }
        public void End() { }
        public void Flush() { }
        public void Write(string s) { }
    }
}
