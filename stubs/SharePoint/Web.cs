// Stand-in for the SharePoint 2010 client object model for Silverlight (Microsoft.SharePoint.Client): site, lists, fields, content types, files.
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml.Linq;
using IOFile = System.IO.File;

namespace Microsoft.SharePoint.Client
{
    /// <summary>
    /// Imitates the SharePoint client object model on the local file system. Each list is a folder
    /// under Store.Root holding an XML file with its attributes, fields and content types. Writes
    /// such as creating a list, field or file are queued on the context to run later, while reads
    /// happen in Fetch.
    /// </summary>
    public enum QuickLaunchOptions { Off, On }

    public enum AddFieldOptions { AddToAllContentTypes = 2 }

    public enum FileSystemObjectType { File = 0, Folder = 1 }

    public class Site : ClientObject
    {
        Site() : base(null) { }
    }

    public class Web : ClientObject
    {
        internal Web(ClientContext context) : base(context)
        {
            Lists = new ListCollection(context);
            ContentTypes = new ContentTypeCollection(context, null);
            CurrentUser = new User(context);
        }

        public ListCollection Lists { get; private set; }
        public ContentTypeCollection ContentTypes { get; private set; }
        public User CurrentUser { get; private set; }

        /// <summary>
        /// Unlike SharePoint, which queues the web's changed properties for the next query, Update
        /// does nothing here.
        /// </summary>
        public void Update()
        {
        }
    }

    public class User : ClientObject
    {
        internal User(ClientContext context) : base(context) { }

        public string LoginName { get; private set; }

        internal override void Fetch(Retrieval retrieval)
        {
            // The stub reports the local machine's domain and user name, not the login name the
            // SharePoint server holds for the caller.
            LoginName = Environment.UserDomainName + "\\" + Environment.UserName;
        }
    }

    public class ListCreationInformation
    {
        public string Title { get; set; }
        public string Description { get; set; }
        public int TemplateType { get; set; }
        public int DocumentTemplateType { get; set; }
        public QuickLaunchOptions? QuickLaunchOption { get; set; }
    }

    public class ListCollection : ClientObjectCollection<List>
    {
        internal ListCollection(ClientContext context) : base(context) { }

        public List GetByTitle(string title)
        {
            return new List(Context, title);
        }

        public List Add(ListCreationInformation parameters)
        {
            Context.Queue(() =>
            {
                if (Directory.Exists(Path.Combine(Store.Root, parameters.Title)))
                    throw new ServerException("A list, survey, discussion board, or document library with the specified title already exists in this Web site.  Please choose another title.");
                string dir = Directory.CreateDirectory(Path.Combine(Store.Root, parameters.Title)).FullName;
                new XElement("List", new XAttribute("Title", parameters.Title), new XAttribute("Description", parameters.Description ?? ""),
                    new XAttribute("TemplateType", parameters.TemplateType), new XAttribute("DocumentTemplateType", parameters.DocumentTemplateType),
                    new XAttribute("QuickLaunch", parameters.QuickLaunchOption ?? QuickLaunchOptions.Off), new XAttribute("NextID", 1)).Save(Store.ListFile(dir));
            });
            return new List(Context, parameters.Title);
        }

        internal override void Fetch(Retrieval retrieval)
        {
            Fill(Store.ListDirs().Select(d => new List(Context, (string)XElement.Load(Store.ListFile(d)).Attribute("Title"))));
        }
    }

    public class List : ClientObject
    {
        bool? contentTypesEnabled;

        internal List(ClientContext context, string title) : base(context)
        {
            Title = title;
            Fields = new FieldCollection(this);
            ContentTypes = new ContentTypeCollection(context, this);
            RootFolder = new Folder(this);
        }

        public string Title { get; private set; }
        public FieldCollection Fields { get; private set; }
        public ContentTypeCollection ContentTypes { get; private set; }
        public Folder RootFolder { get; private set; }

        /// <summary>
        /// The client library lets this flag be read as well as set, but the stub has only a
        /// setter. Update writes it into the list file only once it has been set.
        /// </summary>
        public bool ContentTypesEnabled
        {
            set { contentTypesEnabled = value; }
        }

        internal string Dir()
        {
            return Store.ListDirs().FirstOrDefault(d => string.Equals((string)XElement.Load(Store.ListFile(d)).Attribute("Title"), Title, StringComparison.OrdinalIgnoreCase))
                ?? throw new ServerException("List '" + Title + "' does not exist at site with URL '" + Context.Url + "'.");
        }

        internal void Change(Action<XElement> change)
        {
            string file = Store.ListFile(Dir());
            XElement list = XElement.Load(file);
            change(list);
            list.Save(file);
        }

        public void Update()
        {
            bool? enabled = contentTypesEnabled;
            if (enabled != null)
                Context.Queue(() => Change(l => l.SetAttributeValue("ContentTypesEnabled", enabled)));
        }

        public ListItemCollection GetItems(CamlQuery query)
        {
            return new ListItemCollection(this, query);
        }

        public ListItem AddItem(ListItemCreationInformation parameters)
        {
            return new ListItem(this, parameters);
        }

        internal override void Fetch(Retrieval retrieval)
        {
            Title = (string)XElement.Load(Store.ListFile(Dir())).Attribute("Title");
        }
    }

    public class Field : ClientObject
    {
        internal Field(ClientContext context, XElement definition) : base(context)
        {
            StaticName = (string)definition.Attribute("StaticName") ?? (string)definition.Attribute("Name");
        }

        public string StaticName { get; private set; }
    }

    public class FieldCollection : ClientObjectCollection<Field>
    {
        readonly List list;

        internal FieldCollection(List list) : base(list.Context)
        {
            this.list = list;
        }

        /// <summary>
        /// addToDefaultView and options are ignored here, unlike SharePoint, which can add the
        /// field to the default view and to content types. The field is only appended to the list
        /// file, under the name built by InternalName.
        /// </summary>
        public Field AddFieldAsXml(string schemaXml, bool addToDefaultView, AddFieldOptions options)
        {
            XElement field = XElement.Parse(schemaXml);
            string name = InternalName((string)field.Attribute("DisplayName") ?? (string)field.Attribute("Name"));
            Context.Queue(() => list.Change(l => l.Add(new XElement("Field", new XAttribute("Name", name), new XAttribute("StaticName", (string)field.Attribute("StaticName") ?? name),
                new XAttribute("DisplayName", (string)field.Attribute("DisplayName") ?? name), new XAttribute("Type", (string)field.Attribute("Type") ?? "Text")))));
            field.SetAttributeValue("Name", name);
            return new Field(Context, field);
        }

        static string InternalName(string displayName)
        {
            var name = new StringBuilder();
            foreach (char c in displayName)
                name.Append(char.IsAsciiLetterOrDigit(c) || c == '_' ? c.ToString() : "_x" + ((int)c).ToString("x4") + "_");
            return name.Length > 32 ? name.ToString(0, 32) : name.ToString();
        }

        internal override void Fetch(Retrieval retrieval)
        {
            Fill(Store.Fields(list.Dir()).Select(f => new Field(Context, f)));
        }
    }

    public class ContentTypeId
    {
        readonly string value;

        internal ContentTypeId(string value)
        {
            this.value = value;
        }

        public override string ToString()
        {
            return value;
        }
    }

    public class ContentType : ClientObject
    {
        internal ContentType(ClientContext context, string id) : base(context)
        {
            Id = new ContentTypeId(id);
        }

        public string Name { get; private set; }
        public ContentTypeId Id { get; private set; }

        internal XElement Definition()
        {
            return Store.SiteContentTypes.Elements().FirstOrDefault(c => (string)c.Attribute("Id") == Id.ToString())
                ?? throw new ServerException("The content type with Id " + Id + " was not found.");
        }

        internal override void Fetch(Retrieval retrieval)
        {
            Name = (string)Definition().Attribute("Name");
        }
    }

    public class ContentTypeCollection : ClientObjectCollection<ContentType>
    {
        readonly List list;

        internal ContentTypeCollection(ClientContext context, List list) : base(context)
        {
            this.list = list;
        }

        public ContentType GetById(string contentTypeId)
        {
            return new ContentType(Context, contentTypeId);
        }

        public ContentType AddExistingContentType(ContentType contentType)
        {
            Context.Queue(() => list.Change(l =>
            {
                XElement definition = contentType.Definition();
                if (l.Elements("ContentType").Any(c => (string)c.Attribute("Id") == contentType.Id.ToString()))
                    return;
                l.Add(new XElement("ContentType", definition.Attributes()));
                foreach (XElement field in definition.Elements("Field").Where(f => !l.Elements("Field").Any(x => (string)x.Attribute("Name") == (string)f.Attribute("Name"))))
                    l.Add(new XElement(field));
            }));
            return contentType;
        }

        internal override void Fetch(Retrieval retrieval)
        {
            var types = list == null ? Store.SiteContentTypes.Elements() : XElement.Load(Store.ListFile(list.Dir())).Elements("ContentType");
            Fill(types.Select(c =>
            {
                var type = new ContentType(Context, (string)c.Attribute("Id"));
                type.Fetch(retrieval);
                return type;
            }));
        }
    }

    public class Folder : ClientObject
    {
        internal Folder(List list) : base(list.Context)
        {
            Files = new FileCollection(list);
        }

        public FileCollection Files { get; private set; }
    }

    public class FileCreationInformation
    {
        public byte[] Content { get; set; }
        public bool Overwrite { get; set; }
        public string Url { get; set; }
    }

    public class File : ClientObject
    {
        internal File(ClientContext context) : base(context) { }

        internal string Path { get; set; }

        internal override void Fetch(Retrieval retrieval)
        {
            if (!IOFile.Exists(Path))
                throw new ServerException("File Not Found.");
        }
    }

    public class FileCollection : ClientObjectCollection<File>
    {
        readonly List list;

        internal FileCollection(List list) : base(list.Context)
        {
            this.list = list;
        }

        public File Add(FileCreationInformation parameters)
        {
            var file = new File(Context);
            Context.Queue(() =>
            {
                string listDir = list.Dir();
                string url = parameters.Url;
                if (Uri.TryCreate(url, UriKind.Absolute, out Uri absolute) && absolute.Scheme.StartsWith("http"))
                    url = Uri.UnescapeDataString(absolute.AbsolutePath);
                // Files go to the local disk. A server-relative URL is mapped under Store.Root
                // after the site path, and a plain name goes into the list's folder.
                string path = url.StartsWith("/")
                    ? System.IO.Path.Combine(Store.Root, url.Substring(Context.SitePath.Length).TrimStart('/'))
                    : System.IO.Path.Combine(listDir, url);
                if (!Directory.Exists(System.IO.Path.GetDirectoryName(path)))
                    throw new ServerException("File Not Found.");
                if (IOFile.Exists(path) && !parameters.Overwrite)
                    throw new ServerException("A file with the name " + url + " already exists.");
                IOFile.WriteAllBytes(path, parameters.Content);
                Store.Register(Store.Root, path);
                file.Path = path;
            });
            return file;
        }
    }
}
