// Stand-in for the SharePoint 2010 client object model for Silverlight (Microsoft.SharePoint.Client): list items and CAML queries.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace Microsoft.SharePoint.Client
{
    public class CamlQuery
    {
        public string ViewXml { get; set; }
        public string FolderServerRelativeUrl { get; set; }
    }

    public class ListItemCreationInformation
    {
        public FileSystemObjectType UnderlyingObjectType { get; set; }
        public string LeafName { get; set; }
    }

    public class ListItemCollection : ClientObjectCollection<ListItem>
    {
        readonly List list;
        readonly CamlQuery query;

        internal ListItemCollection(List list, CamlQuery query) : base(list.Context)
        {
            this.list = list;
            this.query = query;
        }

        internal override void Fetch(Retrieval retrieval)
        {
            string listDir = list.Dir();
            string folder = listDir;
            if (!string.IsNullOrEmpty(query.FolderServerRelativeUrl))
            {
                string rootUrl = Context.SitePath + "/" + Path.GetFileName(listDir);
                string url = Uri.UnescapeDataString(query.FolderServerRelativeUrl).TrimEnd('/');
                if (!(url + "/").StartsWith(rootUrl + "/", StringComparison.OrdinalIgnoreCase))
                    throw new ServerException("Value does not fall within the expected range.");
                folder = Path.Combine(listDir, url.Substring(rootUrl.Length).TrimStart('/'));
            }
            // Of the view, only Scope and Query's Where and OrderBy are read here. RowLimit and
            // ViewFields are ignored, whereas SharePoint applies them, so every matching row comes
            // back.
            XElement view = string.IsNullOrEmpty(query.ViewXml) ? new XElement("View") : XElement.Parse(query.ViewXml);
            // Only Scope='RecursiveAll' descends into subfolders here. Scope='Recursive', which in
            // SharePoint returns the files of all subfolders without the folders themselves, is
            // treated like the default single-folder scope.
            var paths = Directory.Exists(folder) ? Store.Children(folder, (string)view.Attribute("Scope") == "RecursiveAll") : Enumerable.Empty<string>();
            var types = Store.Fields(listDir).ToDictionary(f => (string)f.Attribute("Name"), f => (string)f.Attribute("Type"));
            var rows = paths.Select(p => new ListItem(list, p)).ToList();
            XElement where = view.Element("Query")?.Element("Where")?.Elements().FirstOrDefault();
            if (where != null)
                rows = rows.Where(r => Matches(where, r.Data)).ToList();
            IOrderedEnumerable<ListItem> ordered = rows.OrderBy(r => 0);
            foreach (XElement field in view.Element("Query")?.Element("OrderBy")?.Elements("FieldRef") ?? Enumerable.Empty<XElement>())
            {
                string name = (string)field.Attribute("Name");
                var comparer = Comparer<string>.Create((a, b) => Compare(a, b, types[name]));
                ordered = string.Equals((string)field.Attribute("Ascending"), "FALSE", StringComparison.OrdinalIgnoreCase)
                    ? ordered.ThenByDescending(r => Value(r.Data, name), comparer)
                    : ordered.ThenBy(r => Value(r.Data, name), comparer);
            }
            rows = ordered.ThenBy(r => r.Data["ID"] == null).ThenBy(r => int.Parse(r.Data["ID"] ?? "0")).ThenBy(r => r.Path, StringComparer.Ordinal).ToList();
            foreach (ListItem row in rows)
                row.Fill(retrieval);
            Fill(rows);
        }

        static string Value(Dictionary<string, string> data, string name)
        {
            if (!data.TryGetValue(name, out string value))
                throw new ServerException("One or more field types are not installed properly. Go to the list settings page to delete these fields.");
            return value;
        }

        static int Compare(string a, string b, string type)
        {
            if (a == null || b == null)
                return (a == null ? 0 : 1) - (b == null ? 0 : 1);
            if (type == "Integer" || type == "Number" || type == "Counter")
                return double.Parse(a).CompareTo(double.Parse(b));
            return string.Compare(a, b, StringComparison.OrdinalIgnoreCase);
        }

        static bool Matches(XElement condition, Dictionary<string, string> data)
        {
            if (condition.Name.LocalName == "And")
                return condition.Elements().All(c => Matches(c, data));
            // Only Eq and And are evaluated in this stub. Any other CAML element, such as Or, Neq,
            // Lt, Contains or IsNull, throws ServerException, though SharePoint supports them.
            if (condition.Name.LocalName != "Eq")
                throw new ServerException("Cannot complete this action.\n\nPlease try again.");
            string value = Value(data, (string)condition.Element("FieldRef").Attribute("Name"));
            XElement expected = condition.Element("Value");
            return value != null && Compare(value, expected.Value, (string)expected.Attribute("Type")) == 0;
        }
    }

    public class ListItem : ClientObject
    {
        readonly List list;
        ListItemCreationInformation creation;
        readonly Dictionary<string, object> values = new Dictionary<string, object>();
        readonly Dictionary<string, object> changes = new Dictionary<string, object>();
        string displayName;
        FileSystemObjectType? type;
        Dictionary<string, string> data;

        internal ListItem(List list, string path) : base(list.Context)
        {
            this.list = list;
            Path = path;
        }

        internal ListItem(List list, ListItemCreationInformation creation) : base(list.Context)
        {
            this.list = list;
            this.creation = creation;
        }

        internal string Path { get; private set; }

        internal Dictionary<string, string> Data { get { return data ?? (data = Store.Values(list.Dir(), Path, Context.SitePath)); } }

        public object this[string fieldName]
        {
            // Reading a field that was neither loaded nor set on this object throws
            // KeyNotFoundException here, where the library throws
            // PropertyOrFieldNotInitializedException.
            get { return values[fieldName]; }
            set
            {
                values[fieldName] = value;
                changes[fieldName] = value;
            }
        }

        public string DisplayName { get { return displayName ?? throw new PropertyOrFieldNotInitializedException("DisplayName"); } }

        public FileSystemObjectType FileSystemObjectType { get { return type ?? throw new PropertyOrFieldNotInitializedException("FileSystemObjectType"); } }

        internal override void Fetch(Retrieval retrieval)
        {
            data = null;
            Fill(retrieval);
        }

        internal void Fill(Retrieval retrieval)
        {
            foreach (var field in Data)
                if (retrieval.Has(field.Key))
                    values[field.Key] = field.Value;
            bool folder = Data["FSObjType"] == "1";
            if (retrieval.Names.Contains("DisplayName"))
                displayName = folder ? Data["FileLeafRef"] : System.IO.Path.GetFileNameWithoutExtension(Data["FileLeafRef"]);
            if (retrieval.Has("FileSystemObjectType"))
                type = folder ? FileSystemObjectType.Folder : FileSystemObjectType.File;
        }

        public void Update()
        {
            var changed = new Dictionary<string, object>(changes);
            changes.Clear();
            Context.Queue(() => Save(changed));
        }

        void Save(Dictionary<string, object> changed)
        {
            string listDir = list.Dir();
            var fields = Store.Fields(listDir).Select(f => (string)f.Attribute("Name")).ToList();
            string missing = changed.Keys.FirstOrDefault(k => !fields.Contains(k));
            if (missing != null)
                throw new ServerException("Column '" + missing + "' does not exist. It may have been deleted by another user.");
            if (creation != null)
            {
                if (creation.UnderlyingObjectType != FileSystemObjectType.Folder)
                    throw new ServerException("To add an item to a document library, use SPFileCollection.Add()");
                string path = System.IO.Path.Combine(listDir, creation.LeafName);
                if (Directory.Exists(path) || System.IO.File.Exists(path))
                    throw new ServerException("A file or folder with the name " + creation.LeafName + " already exists.");
                Directory.CreateDirectory(path);
                Store.Register(Store.Root, path);
                Path = path;
                creation = null;
            }
            if (changed.TryGetValue("FileLeafRef", out object leaf))
            {
                string renamed = System.IO.Path.Combine(System.IO.Path.GetDirectoryName(Path), leaf.ToString());
                Store.Move(Path, renamed);
                Path = renamed;
                changed.Remove("FileLeafRef");
            }
            Store.Edit(Path, entry =>
            {
                foreach (var change in changed)
                {
                    entry.Elements("Field").Where(f => (string)f.Attribute("Name") == change.Key).Remove();
                    if (!string.IsNullOrEmpty(change.Value?.ToString()))
                        entry.Add(new XElement("Field", new XAttribute("Name", change.Key), change.Value.ToString()));
                }
            });
            data = null;
        }

        public Guid Recycle()
        {
            Guid id = Guid.NewGuid();
            Context.Queue(() =>
            {
                string bin = Directory.CreateDirectory(System.IO.Path.Combine(Store.Root, ".recyclebin", id.ToString())).FullName;
                Store.Move(Path, System.IO.Path.Combine(bin, System.IO.Path.GetFileName(Path)));
            });
            return id;
        }

        public void DeleteObject()
        {
            Context.Queue(() => Store.Delete(Path));
        }
    }
}
