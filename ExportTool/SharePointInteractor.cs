/*
 * Edits a SharePointSource_v3 through the shared SharePoint panel. The panel's four query items
 * hold, in their Tags, the Sites, Certifications, SiteCertifications and SiteAliases query
 * objects. The list-title and query-text handlers change whichever query is selected in place, and
 * Save copies the four objects and the text fields back to the source. Load selects the first
 * query, and the panel's selection handler fills the title and mapping text from it.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Windows.Forms;

using Talrabex.ExportService.Settings;
using Talrabex.ExportService.UI;

namespace Talrabex.ExportService.UI
{
    public class SharePointInteractor : DataSourceInteractor
    {
        private SettingsDialog dlg;
        private SharePointPanel sharePointPanel;

        /// <summary>
        /// The panel passed in is dlg.SharePoint, so Load writing through dlg.SharePoint and Save
        /// reading sharePointPanel use the same controls.
        /// </summary>
        public SharePointInteractor(SettingsDialog dlg, SharePointPanel sharePointPanel)
        {
            this.dlg = dlg;
            this.sharePointPanel = sharePointPanel;

            this.sharePointPanel.Queries.SelectedIndexChanged += Queries_SelectedIndexChanged;
            this.sharePointPanel.QueryText.TextChanged += QueryText_TextChanged;
            this.sharePointPanel.ListTitle.TextChanged += ListTitle_TextChanged;
            this.sharePointPanel.SiteUrl.TextChanged += SiteUrl_TextChanged;
        }

        /// <summary>
        /// The cast fails with an exception for any source that is not a SharePoint source. Setting
        /// the type combo to index 1 makes it show the SharePoint kind.
        /// </summary>
        public override void Load(DataSource_v3 src)
        {
            var spSrc = (SharePointSource_v3)src;

            dlg.DataSourceTypes.SelectedIndex = 1;
            dlg.SharePoint.SiteUrl.Text = spSrc.SiteUrl;
            dlg.SharePoint.UserId.Text = spSrc.UserId;
            dlg.SharePoint.Password.Text = spSrc.Password;

            // A missing query becomes an empty one, so the selection handlers and Save always find
            // a query object in each of the four slots.
            dlg.SharePoint.Queries.Items[0].Tag = spSrc.Sites ?? new SharePointQuery_v3();
            dlg.SharePoint.Queries.Items[1].Tag = spSrc.Certifications ?? new SharePointQuery_v3();
            dlg.SharePoint.Queries.Items[2].Tag = spSrc.SiteCertifications ?? new SharePointQuery_v3();
            dlg.SharePoint.Queries.Items[3].Tag = spSrc.SiteAliases ?? new SharePointQuery_v3();

            // The selection is cleared and set again so slot 0 becomes the selected query and its
            // title and mappings are shown.
            dlg.SharePoint.Queries.SelectedIndices.Clear();
            dlg.SharePoint.Queries.SelectedIndices.Add(0);
            dlg.SharePoint.Queries.Items[0].Focused = true;
        }

        public override void Save(DataSource_v3 oDst)
        {
            var spSrc = (SharePointSource_v3)oDst;
            spSrc.SiteUrl = sharePointPanel.SiteUrl.Text;
            spSrc.UserId = sharePointPanel.UserId.Text;
            spSrc.Password = sharePointPanel.Password.Text;
            spSrc.Sites = (SharePointQuery_v3)sharePointPanel.Queries.Items[0].Tag;
            spSrc.Certifications = (SharePointQuery_v3)sharePointPanel.Queries.Items[1].Tag;
            spSrc.SiteCertifications = (SharePointQuery_v3)sharePointPanel.Queries.Items[2].Tag;
            spSrc.SiteAliases = (SharePointQuery_v3)sharePointPanel.Queries.Items[3].Tag;
        }

        public override void SelectSourceName()
        {
            dlg.SharePoint.SiteUrl.SelectAll();
            dlg.SharePoint.SiteUrl.Focus();
        }

        public override void Show()
        {
            sharePointPanel.BringToFront();
        }

        public override string TextOf(DataSource_v3 src)
        {
            return ((SharePointSource_v3)src).SiteUrl;
        }

        /// <summary>
        /// Returns null when valid. Otherwise it returns the message and first brings the
        /// data-source tab and the empty field into view. The order of the checks is site URL, user
        /// ID, password.
        /// </summary>
        public override string Validate()
        {
            if (sharePointPanel.SiteUrl.Text.Length <= 0)
            {
                dlg.Pages.SelectTab(dlg.DatasourcePage);
                sharePointPanel.SiteUrl.Focus();
                return "You must specify a URL to the SharePoint site.";
            }

            if (sharePointPanel.UserId.Text.Length <= 0)
            {
                dlg.Pages.SelectTab(dlg.DatasourcePage);
                sharePointPanel.UserId.Focus();
                return "You must specify a user ID for SharePoin.";
            }

            if (sharePointPanel.Password.Text.Length <= 0)
            {
                dlg.Pages.SelectTab(dlg.DatasourcePage);
                sharePointPanel.Password.Focus();
                return "You must specify a password for SharePoint.";
            }

            return null;
        }

        /// <summary>
        /// Null when no query slot is selected, and the title and text handlers then do nothing.
        /// </summary>
        SharePointQuery_v3 SelectedQuery
        {
            get
            {
                if (sharePointPanel.Queries.SelectedItems.Count == 0)
                    return null;

                return (SharePointQuery_v3)sharePointPanel.Queries.SelectedItems[0].Tag;
            }
        }

        /// <summary>
        /// Each keystroke copies the URL into the selected list item's label and into its source,
        /// so the list follows the typing before any Save.
        /// </summary>
        private void SiteUrl_TextChanged(object sender, EventArgs e)
        {
            var li = dlg.GetSelectedDataSourceItem();
            if (li == null)
                return;

            string url = sharePointPanel.SiteUrl.Text;
            li.Text = url;

            ((SharePointSource_v3)li.Tag).SiteUrl = url;
        }

        /// <summary>
        /// Renders the selected query as one "actual,logical" line per mapping, joined with CRLF. A
        /// mapping with ActualName CertID and LogicalName certId becomes the line "CertID,certId".
        /// Setting these texts also raises the title and text handlers below, which write the same
        /// values back into the same query.
        /// </summary>
        private void Queries_SelectedIndexChanged(object sender, EventArgs e)
        {
            Debug.Print("Selected items {0}", sharePointPanel.Queries.SelectedItems.Count);
            var query = SelectedQuery;
            if (query == null)
                return;

            sharePointPanel.ListTitle.Text = query.ListTitle;
            if (query.FieldMappings == null)
            {
                sharePointPanel.QueryText.Text = "";
            }
            else
            {
                sharePointPanel.QueryText.Text = String.Join("\r\n",
                    query.FieldMappings.Select(fm => string.Format("{0},{1}", fm.ActualName, fm.LogicalName))
                );
            }
        }

        void ListTitle_TextChanged(object sender, EventArgs e)
        {
            var query = SelectedQuery;
            if (query == null)
                return;

            query.ListTitle = sharePointPanel.ListTitle.Text;
        }

        /// <summary>
        /// Reparses the whole text into the selected query on every change. Each line is split on
        /// commas and must give exactly two parts. "Type,certType" gives Type → certType, while
        /// "a,b,c", an empty line or a line without a comma is dropped. Parts are not trimmed, so
        /// "a, b" keeps the space before b.
        /// </summary>
        void QueryText_TextChanged(object sender, EventArgs e)
        {
            var query = SelectedQuery;
            if (query == null)
                return;

            query.FieldMappings =
                 sharePointPanel.QueryText.Lines
                    .Select(line =>
                    {
                        if (line == null)
                            return null;

                        string[] data = line.Split(',');
                        if (data.Length != 2)
                            return null;
                        return new FieldMapping_v3()
                        {
                            ActualName = data[0],
                            LogicalName = data[1]
                        };
                    })
                    .Where(l => l != null)
                    .ToArray();
        }
    }
}
