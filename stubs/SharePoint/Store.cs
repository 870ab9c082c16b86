// Stand-in for the SharePoint content database: the site is a folder, with hidden .list.xml and .items.xml files beside the content.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using IOFile = System.IO.File;

namespace Microsoft.SharePoint.Client
{
    internal static class Store
    {
        internal static readonly object Gate = new object();

        /// <summary>
        /// Only these seven built-in fields exist here. A SharePoint list also has others, such as
        /// Created, Modified, Author and Editor, so those can be neither read nor queried in this
        /// stub.
        /// </summary>
        internal static readonly XElement[] BuiltInFields = XElement.Parse(
            "<Fields><Field Name='ID' Type='Counter'/><Field Name='Title' Type='Text'/><Field Name='FileLeafRef' Type='File'/>" +
            "<Field Name='FileRef' Type='Lookup'/><Field Name='FileDirRef' Type='Lookup'/><Field Name='FSObjType' Type='Integer'/>" +
            "<Field Name='ContentTypeId' Type='ContentTypeId'/></Fields>").Elements().ToArray();

        internal static readonly XElement SiteContentTypes = XElement.Parse(
            "<ContentTypes><ContentType Name='Document' Id='0x0101'/><ContentType Name='Folder' Id='0x0120'/>" +
            "<ContentType Name='Video' Id='0x0101009148F5A04DDD49CBA7127AADA5FB792B00291D173ECE694D56B19D111489C4369D'>" +
            "<Field Name='_Comments' StaticName='_Comments' DisplayName='Comments' Type='Note'/>" +
            "<Field Name='Keywords' StaticName='Keywords' DisplayName='Keywords' Type='Note'/>" +
            "<Field Name='AlternateThumbnailUrl' StaticName='AlternateThumbnailUrl' DisplayName='Preview Image URL' Type='URL'/>" +
            "</ContentType></ContentTypes>");

        internal static string Root
        {
            get
            {
                string root = Path.GetFullPath(Environment.GetEnvironmentVariable("SHAREPOINT_ROOT") ?? "sharepoint-site");
                Directory.CreateDirectory(root);
                return root;
            }
        }

        internal static string ListFile(string dir) { return Path.Combine(dir, ".list.xml"); }

        static string ItemsFile(string dir) { return Path.Combine(dir, ".items.xml"); }

        internal static IEnumerable<string> ListDirs()
        {
            return Directory.GetDirectories(Root).Where(d => IOFile.Exists(ListFile(d))).OrderBy(d => d, StringComparer.Ordinal);
        }

        internal static XElement Items(string dir)
        {
            return IOFile.Exists(ItemsFile(dir)) ? XElement.Load(ItemsFile(dir)) : new XElement("Items");
        }

        internal static XElement Entry(string path)
        {
            return Items(Path.GetDirectoryName(path)).Elements("Item").FirstOrDefault(e => (string)e.Attribute("Name") == Path.GetFileName(path));
        }

        internal static void Edit(string path, Action<XElement> change)
        {
            string dir = Path.GetDirectoryName(path);
            XElement items = Items(dir);
            XElement entry = items.Elements("Item").FirstOrDefault(e => (string)e.Attribute("Name") == Path.GetFileName(path));
            if (entry == null)
                items.Add(entry = new XElement("Item", new XAttribute("Name", Path.GetFileName(path))));
            change(entry);
            items.Save(ItemsFile(dir));
        }

        internal static void Register(string root, string path)
        {
            string relative = Path.GetRelativePath(root, path);
            string listDir = Path.Combine(root, relative.Split(Path.DirectorySeparatorChar)[0]);
            if (!IOFile.Exists(ListFile(listDir)) || relative.IndexOf(Path.DirectorySeparatorChar) < 0)
                return;
            Edit(path, entry =>
            {
                if (entry.Attribute("ID") != null)
                    return;
                XElement list = XElement.Load(ListFile(listDir));
                int id = (int?)list.Attribute("NextID") ?? 1;
                list.SetAttributeValue("NextID", id + 1);
                list.Save(ListFile(listDir));
                entry.SetAttributeValue("ID", id);
            });
        }

        internal static void Move(string from, string to)
        {
            XElement entry = Entry(from);
            if (Directory.Exists(from))
                Directory.Move(from, to);
            else
                IOFile.Move(from, to);
            if (entry == null)
                return;
            Edit(from, e => e.Remove());
            entry.SetAttributeValue("Name", Path.GetFileName(to));
            Edit(to, e => e.ReplaceWith(entry));
        }

        internal static void Delete(string path)
        {
            if (Directory.Exists(path))
                Directory.Delete(path, true);
            else
                IOFile.Delete(path);
            Edit(path, e => e.Remove());
        }

        internal static IEnumerable<string> Children(string dir, bool recursive)
        {
            foreach (string path in Directory.GetFileSystemEntries(dir).Where(p => !Path.GetFileName(p).StartsWith(".")))
            {
                yield return path;
                if (recursive && Directory.Exists(path))
                    foreach (string child in Children(path, true))
                        yield return child;
            }
        }

        internal static IEnumerable<XElement> Fields(string listDir)
        {
            return BuiltInFields.Concat(XElement.Load(ListFile(listDir)).Elements("Field"));
        }

        internal static Dictionary<string, string> Values(string listDir, string path, string sitePath)
        {
            XElement entry = Entry(path);
            var values = Fields(listDir).ToDictionary(f => (string)f.Attribute("Name"),
                f => (string)entry?.Elements("Field").FirstOrDefault(v => (string)v.Attribute("Name") == (string)f.Attribute("Name")));
            string fileRef = sitePath + "/" + Path.GetRelativePath(Root, path).Replace(Path.DirectorySeparatorChar, '/');
            bool folder = Directory.Exists(path);
            values["ID"] = (string)entry?.Attribute("ID");
            values["FileLeafRef"] = Path.GetFileName(path);
            values["FileRef"] = fileRef;
            values["FileDirRef"] = fileRef.Substring(0, fileRef.LastIndexOf('/'));
            values["FSObjType"] = folder ? "1" : "0";
            values["ContentTypeId"] = values["ContentTypeId"] ?? (folder ? "0x0120" : "0x0101");
            return values;
        }
    }
}
