/*
 * Binds a DatabaseSource_v3 to the DatabasePanel inside the settings dialog. Load copies the
 * source's fields into the text boxes and Save copies them back. Validate checks the two required
 * boxes. Editing the connection string immediately updates both the selected list item's caption
 * and the source object in its Tag.
 */
using System;

namespace Talrabex.ExportService.UI
{
    public class DatabaseInteractor : DataSourceInteractor
    {
        private SettingsDialog dlg;
        private DatabasePanel databasePanel;

        public DatabaseInteractor(SettingsDialog dlg, DatabasePanel databasePanel)
        {
            this.dlg = dlg;
            this.databasePanel = databasePanel;

            // TextChanged also fires when Load assigns the text, so loading updates the selected
            // list item too.
            this.databasePanel.ConnectionString.TextChanged += ConnectionString_TextChanged;
        }

        public override void Load(DataSource_v3 src)
        {
            // The cast throws if src is not a database source; the caller must use the interactor
            // that matches the source type.
            var dbSrc = (DatabaseSource_v3)src;

            // Selects the first entry of the dialog's source type list to match this kind of
            // source.
            dlg.DataSourceTypes.SelectedIndex = 0;
            databasePanel.ConnectionString.Text = dbSrc.ConnectionString;
            databasePanel.SqlQuery.Text = dbSrc.SqlQuery;
            databasePanel.SqlQueryAliases.Text = dbSrc.SqlQueryAliases;
            databasePanel.SqlQueryCertExtra.Text = dbSrc.SqlQueryCertExtra;
        }

        public override void Save(DataSource_v3 oDst)
        {
            var dbSrc = (DatabaseSource_v3)oDst;
            dbSrc.ConnectionString = databasePanel.ConnectionString.Text;
            dbSrc.SqlQuery = databasePanel.SqlQuery.Text;
            dbSrc.SqlQueryAliases = databasePanel.SqlQueryAliases.Text;
            dbSrc.SqlQueryCertExtra = databasePanel.SqlQueryCertExtra.Text;
        }

        public override void SelectSourceName()
        {
            databasePanel.ConnectionString.SelectAll();
            databasePanel.ConnectionString.Focus();
        }

        public override void Show()
        {
            databasePanel.BringToFront();
        }

        public override string TextOf(DataSource_v3 src)
        {
            return ((DatabaseSource_v3)src).ConnectionString;
        }

        public override string Validate()
        {
            // Checks run in order and stop at the first failure, showing the data source tab and
            // focusing the empty box. The method returns that message, or null when both boxes
            // have text. The alias and extras queries may stay empty.
            if (databasePanel.ConnectionString.Text.Length <= 0)
            {
                dlg.Pages.SelectTab(dlg.DatasourcePage);
                databasePanel.ConnectionString.Focus();
                return "You must specify a connection string to the database.";
            }

            if (databasePanel.SqlQuery.Text.Length <= 0)
            {
                dlg.Pages.SelectTab(dlg.DatasourcePage);
                databasePanel.SqlQuery.Focus();
                return "You must specify an SQL query for the certificates.";
            }

            return null;
        }

        private void ConnectionString_TextChanged(object sender, EventArgs e)
        {
            // With no selected item there is nothing to keep in step, so the edit only stays in
            // the box.
            var li = dlg.GetSelectedDataSourceItem();
            if (li == null)
                return;

            string connectionString = databasePanel.ConnectionString.Text;
            // Sets the caption and the tagged source on each keystroke; the item's Tag must hold a
            // DatabaseSource_v3 or the cast below throws.
            li.Text = connectionString;

            ((DatabaseSource_v3)li.Tag).ConnectionString = connectionString;
        }
    }
}
