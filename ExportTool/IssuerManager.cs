/*
 * Lets the user keep the list of export issuers and their data sources through a tree dialog, and
 * saves every change to the export service. Attach stores the dialog, creates the service proxy
 * and wires the tree and button events. The dialog's Load event then fetches the settings and
 * builds the tree, so Attach has to run before the dialog loads. Top-level nodes hold an
 * IssuerSettings_v5 in their Tag and child nodes hold DataSource_v3 objects, and the selection
 * helpers tell them apart by Tag type. Add, edit, delete and move change the shared settings or
 * the tree, then SaveSettings rebuilds the issuer array from the tree and sends it to the service.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.Drawing;
using System.Linq;
using System.Text;
using System.Windows.Forms;

using Talrabex.ExportService.CertificateService;
using ServiceProxy = Talrabex.ExportService.CertificateService.CertificateService;

namespace Talrabex.ExportService.UI
{
    public class IssuerManager
    {
        private IssuerManagerDialog dlg;
        /// <summary>
        /// Null until dlg_Load gets settings from the service; SaveSettings does nothing while it
        /// is null.
        /// </summary>
        private ExportToolSettings_v5 settings;
        private IServiceProxy serviceProxy;

        /// <summary>
        /// Call once, before the dialog is shown; a second call would subscribe every handler again
        /// and each event would then run twice.
        /// </summary>
        public void Attach(IssuerManagerDialog dlg)
        {
            this.dlg = dlg;
            this.dlg.Text = "Talrabex Export Tool - version 5.0.0.0";
            serviceProxy = CreateServiceProxy();
            dlg.Issuers.DoubleClick += new EventHandler(listIssuers_DoubleClick);
            dlg.Issuers.AfterSelect += new TreeViewEventHandler(IssuerList_AfterSelect);
            dlg.AddButton.Click += new EventHandler(btnAdd_Click);
            dlg.EditButton.Click += new EventHandler(btnEdit_Click);
            dlg.DeleteButton.Click += new EventHandler(btnDelete_Click);
            dlg.CloseButton.Click += new EventHandler(CloseButton_Click);
            dlg.TestExportButton.Click += new EventHandler(TestExportButton_Click);
            dlg.MoveUpButton.Click += new EventHandler(MoveUpButton_Click);
            dlg.MoveDownButton.Click += new EventHandler(MoveDownButton_Click);
            dlg.Load += new EventHandler(dlg_Load);
        }

        void dlg_Load(object sender, EventArgs e)
        {
            try
            {
                // If this throws, settings stays null and the tree stays empty; the message box
                // then lists the inner exception messages too.
                settings = serviceProxy.GetSettings();

                // invalid time stored in configuration
                try
                {
                    this.dlg.ExportTime.Value = settings.ExportTime;
                }
                catch
                {
                    // Falls back to the current time so the rest of the load still fills the tree.
                    this.dlg.ExportTime.Value = DateTime.Now;
                }
                PopulateIssuerList();
                EnableControls();
            }
            catch (Exception ex)
            {
                this.ErrorBox(
                    "Unable to load settings from Talrabex Export Service. " +
                    "Make sure the Talrabex Export Service is running and that " +
                    "any firewalls are opened to allow local network traffic on TCP port 4512.", ex, true);
            }
        }

        /// <summary>
        /// Virtual, so a subclass can return another IServiceProxy; the default is the
        /// CertificateService class imported under the ServiceProxy alias.
        /// </summary>
        protected virtual IServiceProxy CreateServiceProxy()
        {
            return new ServiceProxy();
        }

        protected IssuerManagerDialog Dialog { get { return dlg; } }
        
        /// <summary>
        /// Shows the form modally, owned by the managed issuer dialog rather than by the form
        /// passed in.
        /// </summary>
        public virtual DialogResult ShowDialog(Form dlg)
        {
            return dlg.ShowDialog(Dialog);
        }

        protected virtual void ShowMessageBox(string message)
        {
            MessageBox.Show(this.dlg, message, "Talrabex Export Tool", MessageBoxButtons.OK, MessageBoxIcon.Error);
        }

        /// <summary>
        /// Joins the prefix and the messages with single spaces: with prefix "P.", an outer message
        /// "A" and an inner "B", it shows "P. A B" when inner exceptions are requested and "P. A"
        /// when not.
        /// </summary>
        public void ErrorBox(string prefix, Exception ex, bool showInnerExceptions)
        {
            var sb = new StringBuilder();
            sb.Append(prefix);
            sb.AppendFormat(" {0}", ex.Message);
            if (showInnerExceptions)
            {
                while (ex.InnerException != null)
                {
                    ex = ex.InnerException;
                    sb.AppendFormat(" {0}", ex.Message);
                }
            }

            this.ShowMessageBox(sb.ToString());
        }

        /// <summary>
        /// The tree, not settings.IssuerSettings, is the source, so the issuer order and data
        /// source order on screen are what gets stored. Errors are shown without inner messages and
        /// are not rethrown.
        /// </summary>
        public void SaveSettings()
        {
            try
            {
                if (settings != null)
                {
                    settings.IssuerSettings = this.BuildIssuersFromUserInterface();
                    settings.ExportTime = dlg.ExportTime.Value;
                    serviceProxy.SaveSettings(settings);
                }
            }
            catch (Exception ex)
            {
                ErrorBox("An error occurred while saving settings - make sure the Talrabex Export Service is running.", ex, false);
            }
        }

        /// <summary>
        /// One entry per top-level node, in tree order, which PopulateIssuerList sorts by name.
        /// </summary>
        private IssuerSettings_v5[] BuildIssuersFromUserInterface()
        {
            IEnumerable<IssuerSettings_v5> settings =
                from issuerNode in dlg.Issuers.Nodes.OfType<TreeNode>()
                select BuildFromTreeNode(issuerNode);

            return settings.ToArray();
        }

        /// <summary>
        /// Changes the issuer object held in the node Tag in place, replacing its DataSources with
        /// the child-node tags in display order, and returns that same object. A tag of any other
        /// type makes the cast throw.
        /// </summary>
        private static IssuerSettings_v5 BuildFromTreeNode(TreeNode issuerNode)
        {
            var ret = (IssuerSettings_v5)issuerNode.Tag;
            ret.DataSources = issuerNode.Nodes.OfType<TreeNode>().Select(n => (DataSource_v3)n.Tag).ToList();
            return ret;
        }

        /// <summary>
        /// Edit, Delete and Test need an issuer node to be selected. The move buttons need a data
        /// source node that has a sibling, with Up off on the first child and Down off on the last:
        /// with three sources and the middle one selected, both are enabled.
        /// </summary>
        public void EnableControls()
        {
            bool fSelection = (SelectedIssuer() != null);
            dlg.EditButton.Enabled = fSelection;
            dlg.DeleteButton.Enabled = fSelection;
            dlg.TestExportButton.Enabled = fSelection;
            TreeNode node = SelectedDataSourceNode();
            // Parent is never null here, because data source nodes are only created as children of
            // issuer nodes.
            bool fGroup = (node != null) && (node.Parent.Nodes.Count >= 2);
            dlg.MoveUpButton.Enabled = (fGroup && (node.Parent.FirstNode != node));
            dlg.MoveDownButton.Enabled = (fGroup && (node.Parent.LastNode != node));
        }

        /// <summary>
        /// Picks the next sibling, or else the previous one, to select before the removal. When the
        /// last issuer is deleted, nextNode is null and the selection is cleared. The issuer is
        /// removed from the settings array by reference.
        /// </summary>
        public void DeleteSelectedIssuer()
        {
            IssuerSettings_v5 issuer = SelectedIssuer();
            if (issuer == null)
                return;

            TreeNode nextNode = dlg.Issuers.SelectedNode.NextNode;
            if (nextNode == null)
            {
                nextNode = dlg.Issuers.SelectedNode.PrevNode;
            }

            settings.IssuerSettings = settings.IssuerSettings.Where(i => i != issuer).ToArray();

            // Fix problem that after pressing delete issuer the tree view selects 
            // an issuer on another page with is unexpected.

            TreeNode oldNode = dlg.Issuers.SelectedNode;
            dlg.Issuers.SelectedNode = nextNode;
            dlg.Issuers.Nodes.Remove(oldNode);
        }

        /// <summary>
        /// Returns true only when the user confirms the settings dialog; a cancel leaves the
        /// settings unchanged. The local dlg hides the field, and ShowDialog passes the Dialog
        /// property as owner.
        /// </summary>
        private bool AddNewIssuer()
        {
            IssuerSettings_v5 issuer = CreateIssuer();
            using (var dlg = new SettingsDialog())
            {
                dlg.IssuerSettings = issuer;
                dlg.ServiceProxy = serviceProxy;
                if (DialogResult.OK == ShowDialog(dlg))
                {
                    // Copies the array into a list to append, then rebuilds the sorted tree and
                    // reselects the new issuer by reference.
                    List<IssuerSettings_v5> issuers = new List<IssuerSettings_v5>(settings.IssuerSettings);
                    issuers.Add(dlg.IssuerSettings);
                    settings.IssuerSettings = issuers.ToArray();
                    PopulateIssuerList();
                    SelectItem(dlg.IssuerSettings);
                    EnableControls();
                    return true;
                }
                return false;
            }
        }

        /// <summary>
        /// Whatever object the settings dialog hands back replaces the original by reference. This
        /// works whether the dialog edits the instance in place or returns a new one.
        /// </summary>
        public bool EditSelectedIssuer()
        {
            IssuerSettings_v5 issuer = SelectedIssuer();
            if (issuer == null)
                return false;

            using (var dlg = new SettingsDialog())
            {
                dlg.IssuerSettings = issuer;
                dlg.ServiceProxy = serviceProxy;
                if (DialogResult.OK != this.ShowDialog(dlg))
                    return false;

                List<IssuerSettings_v5> issuers = new List<IssuerSettings_v5>(settings.IssuerSettings);
                issuers.Remove(issuer);
                issuers.Add(dlg.IssuerSettings);
                settings.IssuerSettings = issuers.ToArray();
                PopulateIssuerList();
                this.SelectItem(dlg.IssuerSettings);
                this.EnableControls();
                return true;
            }
        }

        /// <summary>
        /// Starts with an empty data source list, so the new issuer shows in red with the "no
        /// datasources" marker until sources are added.
        /// </summary>
        private IssuerSettings_v5 CreateIssuer()
        {
            IssuerSettings_v5 ret = new IssuerSettings_v5();
            ret.IssuerName = GenerateUniqueName();
            ret.DataSources = new List<DataSource_v3>();
            return ret;
        }

        /// <summary>
        /// Needs a selected issuer node. The tree is rebuilt because the node text and its sort
        /// position both depend on the name.
        /// </summary>
        private void ChangeIssuerName(string newName)
        {
            IssuerSettings_v5 issuer = SelectedIssuer();
            issuer.IssuerName = newName;
            PopulateIssuerList();
            SelectItem(issuer);
        }

        /// <summary>
        /// Returns null when nothing is selected or when an issuer node is selected.
        /// </summary>
        private TreeNode SelectedDataSourceNode()
        {
            TreeNode node = dlg.Issuers.SelectedNode;
            return (node != null && node.Tag is DataSource_v3) ? node : null;
        }

        private IssuerSettings_v5 SelectedIssuer()
        {
            TreeNode node = dlg.Issuers.SelectedNode;
            if (node == null)
                return null;

            return node.Tag as IssuerSettings_v5;
        }

        /// <summary>
        /// Matches by reference among the top-level nodes only; if nothing matches, the selection
        /// stays as it was.
        /// </summary>
        private void SelectItem(IssuerSettings_v5 issuer)
        {
            foreach (TreeNode node in dlg.Issuers.Nodes)
            {
                if (node.Tag == issuer)
                {
                    dlg.Issuers.SelectedNode = node;
                    break;
                }            
            }
        }

        /// <summary>
        /// Returns one past the highest number found in names of the form "New issuer N", and gaps
        /// are not reused. With "New issuer 2" and "New issuer 7", the last space of "New issuer 7"
        /// is at 10, Remove gives "New issuer", the suffix 7 parses, and the result is "New issuer
        /// 8". Names like "New issuer x" or "Other 3" are skipped, and with no match the result is
        /// "New issuer 1". Only tags of type IssuerSettings_v2 are looked at.
        /// </summary>
        private string GenerateUniqueName()
        {
            int i = 1;
            foreach (TreeNode node in dlg.Issuers.Nodes)
            {
                IssuerSettings_v2 s = node.Tag as IssuerSettings_v2;
                if (s == null || String.IsNullOrEmpty(s.IssuerName))
                    continue;

                int pos = s.IssuerName.LastIndexOf(' ');
                if (pos < 0)
                    continue;
                if (s.IssuerName.Remove(pos) != "New issuer")
                    continue;

                String suffix = s.IssuerName.Substring(pos + 1);
                if (suffix.Length == 0)
                    continue;
                int number;
                if (!int.TryParse(suffix, out number))
                    continue;
                if (number >= i)
                    i = number + 1;
            }
            return "New issuer " + i;
        }

        /// <summary>
        /// Clears and rebuilds the whole tree, which drops the selection. Issuers are sorted
        /// case-insensitively in the current culture, and the array order in settings is not
        /// changed.
        /// </summary>
        private void PopulateIssuerList()
        {
            dlg.Issuers.Nodes.Clear();
            dlg.Issuers.Nodes.AddRange(
                settings.IssuerSettings
                    .OrderBy(i => i.IssuerName, StringComparer.CurrentCultureIgnoreCase)
                    .Select(i => this.CreateIssuerNode(i))
                    .ToArray());
        }

        /// <summary>
        /// An issuer without data sources gets only the red marker, whatever its timer setting.
        /// Otherwise its sources are added as expanded children, and a disabled timer greys the
        /// text and adds its own marker.
        /// </summary>
        private TreeNode CreateIssuerNode(IssuerSettings_v5 issuer)
        {
            Debug.Assert(issuer != null);

            TreeNode node = new TreeNode
            {
                Text = issuer.IssuerName,
                Tag = issuer,
                ImageIndex = 0,
                SelectedImageIndex = 0,
            };

            if (issuer.DataSources.Count == 0)
            {
                node.Text += " (no datasources configured)";
                node.ForeColor = Color.Red;
            }
            else
            {
                node.Nodes.AddRange(
                    issuer.DataSources
                        .Select(ds => this.CreateDataSourceNode(ds))
                        .ToArray());

                node.Expand();
                if (!issuer.IsTimerEnabled)
                {
                    node.Text += " (automatic daily export disabled)";
                    node.ForeColor = SystemColors.GrayText;
                }
            }
            return node;
        }

        private TreeNode CreateDataSourceNode(DataSource_v3 ds)
        {
            // Image 1 is for DatabaseSource_v3 and image 2 for every other data source type.
            int imageIndex = (ds is DatabaseSource_v3) ? 1 : 2;

            TreeNode node = new TreeNode
            {
                Text = ds.ToString(),
                ImageIndex = imageIndex,
                SelectedImageIndex = imageIndex,
                Tag = ds,
            };

            return node;
        }

        /// <summary>
        /// Saves right after deleting. EnableControls runs even after a failure, so the buttons
        /// match whatever selection is left.
        /// </summary>
        protected void btnDelete_Click(object sender, EventArgs e)
        {
            try
            {
                this.DeleteSelectedIssuer();
                this.SaveSettings();
            }
            catch (Exception ex)
            {
                this.ErrorBox("An error occurred while trying to delete an issuer setting.", ex, true);
            }
            EnableControls();
        }

        protected void btnAdd_Click(object sender, EventArgs e)
        {
            try
            {
                // Saves only when the user confirmed the new issuer.
                if (this.AddNewIssuer())
                {
                    this.SaveSettings();
                }
            }
            catch (Exception ex)
            {
                this.ErrorBox("An error occurred while trying to add an issuer setting.", ex, true);
            }
            EnableControls();
        }

        protected void btnEdit_Click(object sender, EventArgs e)
        {
            try
            {
                if (this.EditSelectedIssuer())
                    this.SaveSettings();
            }
            catch (Exception ex)
            {
                this.ErrorBox("An error occurred while trying to edit an issuer setting.", ex, true);
            }
            EnableControls();
        }

        /// <summary>
        /// Only the issuer's name is passed on; the export dialog calls the service itself. The
        /// locals settings and dlg hide the fields, so this.dlg is the owner.
        /// </summary>
        private void TestExportButton_Click(object sender, EventArgs e)
        {
            IssuerSettings_v5 settings = SelectedIssuer();
            if (settings == null || String.IsNullOrEmpty(settings.IssuerName))
                return;

            using (var dlg = new PerformExportDialog())
            {
                dlg.ServiceProxy = this.serviceProxy;
                dlg.IssuerName = settings.IssuerName;
                dlg.ShowDialog(this.dlg);
            }
        }

        /// <summary>
        /// Behaves the same as the Edit button.
        /// </summary>
        protected void listIssuers_DoubleClick(object sender, EventArgs e)
        {
            try
            {
                if (this.EditSelectedIssuer())
                    this.SaveSettings();
            }
            catch (Exception ex)
            {
                this.ErrorBox("An error occurred while trying to edit an issuer setting.", ex, true);
            }
            EnableControls();
        }

        private void IssuerList_AfterSelect(object sender, TreeViewEventArgs e)
        {
            this.EnableControls();
        }

        private void CloseButton_Click(object sender, EventArgs e)
        {
            // A save failure is shown in a message box but the dialog still closes.
            this.SaveSettings();
            dlg.Close();
        }

        /// <summary>
        /// Removing and then inserting at i - 1 moves the node up one place: the third of three
        /// goes to index 1. It is then reselected, and the save stores the new order because
        /// SaveSettings reads the tree.
        /// </summary>
        private void MoveUpButton_Click(object sender, EventArgs e)
        {
            TreeNode node = SelectedDataSourceNode();
            if (node == null)
                return;

            TreeNode parentNode = node.Parent;
            if (parentNode.Nodes.Count < 2)
                return;

            if (parentNode.FirstNode == node)
                return;

            int i = node.Index;
            parentNode.Nodes.Remove(node);
            parentNode.Nodes.Insert(i - 1, node);
            dlg.Issuers.SelectedNode = node;

            SaveSettings();
        }

        /// <summary>
        /// After Remove, later siblings shift down by one, so inserting at i + 1 puts the node
        /// after its former next sibling: the first of three ends up at index 1.
        /// </summary>
        private void MoveDownButton_Click(object sender, EventArgs e)
        {
            TreeNode node = SelectedDataSourceNode();
            if (node == null)
                return;

            TreeNode parentNode = node.Parent;
            if (parentNode.Nodes.Count < 2)
                return;

            if (parentNode.LastNode == node)
                return;

            int i = node.Index;
            parentNode.Nodes.Remove(node);
            parentNode.Nodes.Insert(i + 1, node);
            dlg.Issuers.SelectedNode = node;

            SaveSettings();
        }
    }
}
