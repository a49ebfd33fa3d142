// Stand-in for Microsoft.SharePoint.Client (CSOM): the site URL names a local folder, a list is <ListTitle>.csv there.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Security;
using System.Text;

namespace Microsoft.SharePoint.Client
{
    public class ClientContext : IDisposable
    {
        private readonly List<ListItemCollection> pending = new List<ListItemCollection>();

        public ClientContext(string siteUrl)
        {
            Uri uri;
            string folder = Uri.TryCreate(siteUrl, UriKind.Absolute, out uri) && uri.IsFile ? uri.LocalPath : siteUrl;
            Web = new Web { Lists = new ListCollection(folder) };
        }

        public Web Web { get; private set; }
        public ICredentials Credentials { get; set; }

        public IEnumerable<ListItem> LoadQuery(ListItemCollection items)
        {
            pending.Add(items);
            return items;
        }

        /// <summary>Drops the queries loaded and not yet executed.</summary>
        public void Dispose()
        {
            pending.Clear();
        }

        /// <summary>Reads every list that a query was loaded for: first row the field names, "id;#text" a lookup value, empty a null.</summary>
        public void ExecuteQuery()
        {
            foreach (ListItemCollection items in pending)
            {
                string path = Path.Combine(items.List.Folder, items.List.Title + ".csv");
                // A missing list throws ArgumentException here, while CSOM's ExecuteQuery throws
                // ServerException.
                if (!System.IO.File.Exists(path))
                    throw new ArgumentException(string.Format("List '{0}' does not exist at site with URL '{1}'.", items.List.Title, items.List.Folder));
                List<string[]> rows = ReadCsv(System.IO.File.ReadAllText(path, Encoding.UTF8));
                foreach (string[] row in rows.Skip(1))
                {
                    var item = new ListItem();
                    // Every value is a string, a FieldLookupValue or null, where CSOM gives typed
                    // values such as numbers and dates; cells past a row's end become null and
                    // extra cells are dropped.
                    for (int i = 0; i < rows[0].Length; i++)
                        item.FieldValues[rows[0][i]] = i < row.Length ? ParseValue(row[i]) : null;
                    items.Add(item);
                }
            }
            pending.Clear();
        }

        private static object ParseValue(string cell)
        {
            if (cell.Length == 0)
                return null;
            int pos = cell.IndexOf(";#", StringComparison.Ordinal);
            int id;
            if (pos > 0 && int.TryParse(cell.Substring(0, pos), out id))
                return new FieldLookupValue { LookupValue = cell.Substring(pos + 2) };
            return cell;
        }

        private static List<string[]> ReadCsv(string text)
        {
            var rows = new List<string[]>();
            var row = new List<string>();
            var field = new StringBuilder();
            bool quoted = false;
            for (int i = 0; i < text.Length; i++)
            {
                char ch = text[i];
                if (quoted)
                {
                    if (ch != '"')
                        field.Append(ch);
                    else if (i + 1 < text.Length && text[i + 1] == '"')
                        field.Append(text[++i]);
                    else
                        quoted = false;
                }
                else if (ch == '"')
                    quoted = true;
                else if (ch == ',')
                {
                    row.Add(field.ToString());
                    field.Clear();
                }
                else if (ch == '\n')
                {
                    row.Add(field.ToString().TrimEnd('\r'));
                    field.Clear();
                    rows.Add(row.ToArray());
                    row.Clear();
                }
                else
                    field.Append(ch);
            }
            if (field.Length > 0 || row.Count > 0)
            {
                row.Add(field.ToString());
                rows.Add(row.ToArray());
            }
            return rows;
        }
    }

    public class Web
    {
        public ListCollection Lists { get; internal set; }
    }

    public class ListCollection
    {
        private readonly string folder;

        internal ListCollection(string folder)
        {
            this.folder = folder;
        }

        public List GetByTitle(string title)
        {
            return new List { Folder = folder, Title = title };
        }
    }

    public class List
    {
        internal string Folder;
        internal string Title;

        public ListItemCollection GetItems(CamlQuery query)
        {
            // The query is ignored and every row of the file comes back, where CSOM filters by the
            // CamlQuery's view XML; CamlQuery here has no members.
            return new ListItemCollection { List = this };
        }
    }

    public class CamlQuery
    {
    }

    public class ListItemCollection : IEnumerable<ListItem>
    {
        private readonly List<ListItem> items = new List<ListItem>();
        internal List List;

        internal void Add(ListItem item)
        {
            items.Add(item);
        }

        public IEnumerator<ListItem> GetEnumerator()
        {
            return items.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }

    public class ListItem
    {
        private readonly Dictionary<string, object> fieldValues = new Dictionary<string, object>();

        public Dictionary<string, object> FieldValues
        {
            get { return fieldValues; }
        }
    }

    /// <summary>
    /// Carries only LookupValue; the CSOM class also has LookupId, which ParseValue reads from the
    /// cell and drops.
    /// </summary>
    public class FieldLookupValue
    {
        public string LookupValue { get; set; }
    }

    /// <summary>Holds the sign-in; SharePoint Online's sign-in can't be had here, so nothing checks it.</summary>
    public class SharePointOnlineCredentials : ICredentials
    {
        private readonly NetworkCredential credential;

        public SharePointOnlineCredentials(string username, SecureString password)
        {
            credential = new NetworkCredential(username, password);
        }

        public NetworkCredential GetCredential(Uri uri, string authType)
        {
            return credential;
        }
    }
}
