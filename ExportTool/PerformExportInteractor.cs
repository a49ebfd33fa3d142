/*
 * Runs an export or test export for one issuer and shows the diagnostics the service returns. The
 * caller sets ServiceProxy and IssuerName on the dialog, Attach wires the events, and Test and
 * Export both call ExportCertificates with a testing flag. The diagnostics are stored on the
 * dialog and listed errors first, then warnings. Selecting a row fills the details box, and Save
 * writes the rows to CSV in the same order. An exporting flag turns the buttons off during the
 * call, and failures are appended to a crash dump file next to the assembly.
 */
using System.Diagnostics;
using System.IO;
using System.Text;
using System;
using System.Collections.Generic;
using System.Windows.Forms;

using Talrabex.ExportService.CertificateService;
using Talrabex.Library.Formatting;
using System.Linq;
using ServiceProxy = Talrabex.ExportService.CertificateService.CertificateService;


namespace Talrabex.ExportService.UI
{
    public class PerformExportInteractor
    {
        private PerformExportDialog dlg;
        /// <summary>
        /// True only while DoExport waits for the service; EnableControls reads it.
        /// </summary>
        private bool exporting;

        public void Attach(PerformExportDialog dlg)
        {
            this.dlg = dlg;

            dlg.Load += new EventHandler(dlg_Load);
            dlg.TestButton.Click += new EventHandler(btnTest_Click);
            dlg.ExportButton.Click += new EventHandler(btnExport_Click);
            dlg.SaveButton.Click += new EventHandler(btnSave_Click);
            dlg.DiagnosticList.SelectedIndexChanged += new EventHandler(DiagnosticList_SelectedIndexChanged);
            dlg.DiagnosticsChanged += new EventHandler(Dlg_DiagnosticsChanged);
        }

        /// <summary>
        /// Relists whenever the dialog reports new diagnostics, so the list follows the Diagnostics
        /// property.
        /// </summary>
        void Dlg_DiagnosticsChanged(object sender, EventArgs e)
        {
            PopulateDiagnostics(dlg.Diagnostics);
        }

        protected PerformExportDialog Dialog { get { return dlg; } }

        /// <summary>
        /// Two passes put errors before warnings; a diagnostic of any other type is not shown. The
        /// columns are certId, certType, siteId and message. Image 0 marks an error and image 1 a
        /// warning, and Tag keeps the diagnostic for SetDetails.
        /// </summary>
        private void PopulateDiagnostics(IEnumerable<Diagnostic_v2_0> diags)
        {
            dlg.DiagnosticList.Items.Clear();

            foreach (var d in diags)
            {
                var e = d as Error_v2_0;
                if (e != null)
                {
                    var item = new ListViewItem(new[] { d.certId, d.certType, d.siteId, d.message });
                    item.ImageIndex = 0;
                    item.Tag = d;
                    dlg.DiagnosticList.Items.Add(item);
                }
            }
            foreach (var d in diags)
            {
                var w = d as Warning_v2_0;
                if (w != null)
                {
                    var item = new ListViewItem(new[] { d.certId, d.certType, d.siteId, d.message });
                    item.ImageIndex = 1;
                    item.Tag = d;
                    dlg.DiagnosticList.Items.Add(item);
                }
            }
        }

        /// <summary>
        /// Gets null when no item has focus. Writes one labelled line per field, then the address
        /// as a last line without a newline.
        /// </summary>
        private void SetDetails(ListViewItem item)
        {
            if (item == null)
                return;

            var diag = (Diagnostic_v2_0)item.Tag;
            var sb = new StringBuilder();

            var w = diag as Warning_v2_0;
            if (w != null)
            {
                this.AddLine(sb, "Warning:", w.message); 
            }

            var error = diag as Error_v2_0;
            if (error != null)
            {
                this.AddLine(sb, "Error:", error.message);
            }

            AddLine(sb, "Certificate:", diag.certId);
            AddLine(sb, "Certificate type:", diag.certType);
            AddLine(sb, "Site ID:", diag.siteId);
            AddLine(sb, "Site Name:", diag.siteName);
            AddLine(sb, "Division:", diag.division);
            if (diag.address != null) this.FormatAddress(diag.address, sb);
            dlg.Details.Text = sb.ToString();
        }

        /// <summary>
        /// Writes the form "Address: line1, postalCode city, country".
        /// </summary>
        private void FormatAddress(DiagnosticAddress_v2_0 addr, StringBuilder sb)
        {
            sb.Append("Address: ");
            sb.Append(addr.line1);
            sb.Append(", ");
            sb.Append(addr.postalCode);
            sb.Append(" ");
            sb.Append(addr.city);
            sb.Append(", ");
            sb.Append(addr.country);
        }

        private void AddLine(StringBuilder sb, string label, string value)
        {
            sb.Append(label);
            sb.Append(" ");
            sb.Append(value);
            sb.AppendLine();
        }

        /// <summary>
        /// Returns without writing when the file dialog is cancelled. UTF8Encoding(false) writes no
        /// byte order mark, and the rows follow the list order, errors then warnings.
        /// </summary>
        protected void btnSave_Click(object sender, EventArgs e)
        {
            if (DialogResult.OK != this.ShowSaveFileDialog())
                return;

            using (var stream = this.CreateSaveDialogFileStream())
            {
                var csv = new CsvResultFormatter(stream, ",", new UTF8Encoding(false));

                foreach (var d in dlg.Diagnostics)
                    if (d is Error_v2_0)
                        this.FormatCsvRow(d, csv);

                foreach (var d in dlg.Diagnostics)
                    if (d is Warning_v2_0)
                        this.FormatCsvRow(d, csv);

                csv.Flush();
            }
            dlg.OkButton.Focus();
        }

        /// <summary>
        /// Columns: message, certId, certType, siteId, siteName, division, then the four address
        /// parts, which are empty strings when there is no address.
        /// </summary>
        private void FormatCsvRow(Diagnostic_v2_0 d, CsvResultFormatter csv)
        {
            csv.FormatRow(new object[]{
                    d.message,
                    d.certId, d.certType,
                    d.siteId, d.siteName, d.division,
                    d.address != null ? d.address.line1 : "",
                    d.address != null ? d.address.postalCode : "",
                    d.address != null ? d.address.city : "",
                    d.address != null ? d.address.country : "",
                });
        }


        /// <summary>
        /// Virtual, together with CreateSaveDialogFileStream, so a subclass can replace the file
        /// dialog and the output stream.
        /// </summary>
        protected virtual System.Windows.Forms.DialogResult ShowSaveFileDialog()
        {
            return dlg.SaveDialog.ShowDialog(this.Dialog);
        }

        protected virtual System.IO.Stream CreateSaveDialogFileStream()
        {
            return dlg.SaveDialog.OpenFile();
        }


        protected void dlg_Load(object sender, EventArgs e)
        {
        }

        private void DiagnosticList_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Uses the focused item, which can be null when nothing has focus.
            SetDetails(this.Dialog.DiagnosticList.FocusedItem);
        }

        private void btnTest_Click(object sender, EventArgs e)
        {
            this.DoExport(true);
        }

        private void btnExport_Click(object sender, EventArgs e)
        {
            this.DoExport(false);
        }

        /// <summary>
        /// The service call blocks the UI thread. Update repaints the cleared list, the
        /// "Loading..." row and the disabled buttons first; without it they would not show until
        /// the call returned. On failure the list is cleared, the crash dump is written and the
        /// message leaves out inner exceptions. The cursor is restored in finally, and the buttons
        /// are turned back on after either outcome.
        /// </summary>
        private void DoExport(bool fTesting)
        {
            var oldCursor = Cursor.Current;
            Cursor.Current = Cursors.WaitCursor; 
            var ws = dlg.ServiceProxy;
            Debug.Assert(ws != null);
            Debug.Assert(dlg.IssuerName != null);

            dlg.DiagnosticList.Items.Clear();
            this.AddWorkingItem();
            exporting = true;
            EnableControls();
            dlg.Update();

            try
            {
                dlg.Diagnostics = ws.ExportCertificates(dlg.IssuerName, fTesting).Diagnostics;
                // PopulateDiagnostics clears the list first, which removes the placeholder row.
                this.PopulateDiagnostics(dlg.Diagnostics);
            }
            catch (Exception ex)
            {
                dlg.DiagnosticList.Items.Clear();
                CrashDump(ex);
                ErrorBox("An error occurred while exporting certificates. ", ex, false);
            }
            finally
            {
                Cursor.Current = oldCursor;
            }

            exporting = false;
            EnableControls();
        }

        private void EnableControls()
        {
            dlg.SaveButton.Enabled = !exporting;
            dlg.TestButton.Enabled = !exporting;
            dlg.ExportButton.Enabled = !exporting;
        }

        /// <summary>
        /// The placeholder is a Warning_v2_0, so selecting it goes through the normal details path.
        /// </summary>
        private void AddWorkingItem()
        {
            var item = new Warning_v2_0
            {
                certId = "Loading...",
                certType = "",
                siteId = "",
                message = "",
            };

            var listItem = new ListViewItem(new[] { item.certId, item.certType, item.siteId, item.message });
            listItem.ImageIndex = 1;
            listItem.Tag = item;
            dlg.DiagnosticList.Items.Add(listItem);
        }

        /// <summary>
        /// Appends to the file, and any error while writing is swallowed so the original failure
        /// can still be shown.
        /// </summary>
        private void CrashDump(Exception ex)
        {
            try
            {
                using (var s = new StreamWriter(CrashDumpFile, true, Encoding.UTF8))
                {
                    s.WriteLine("=== Crash dump @ {0} ===", DateTime.Now);
                    s.WriteLine("Exception: {0}", ex.GetType().Name);
                    s.WriteLine(ex.Message);
                    s.WriteLine(ex.StackTrace);
                }
            }
            catch
            {
            }
        }


        private string CrashDumpFile
        {
            get
            {
                var path = System.IO.Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location);
                return path + "/crashdump_cmd.txt";
            }
        }

        /// <summary>
        /// Unlike IssuerManager.ErrorBox, the first message follows the prefix with no space, so
        /// callers end the prefix with one, as DoExport does. Inner messages are each preceded by a
        /// space.
        /// </summary>
        protected virtual void ErrorBox(string prefix, Exception ex, bool showInnerExceptions)
        {
            var sb = new StringBuilder();
            sb.Append(prefix);
            sb.Append(ex.Message);
            if (showInnerExceptions)
            {
                while (ex.InnerException != null)
                {
                    ex = ex.InnerException;
                    sb.AppendFormat(" {0}", ex.Message);
                }
            }

            MessageBox.Show(dlg, sb.ToString(), "Talrabex Export Tool", MessageBoxButtons.OK, MessageBoxIcon.Error);
        }
    }
}
