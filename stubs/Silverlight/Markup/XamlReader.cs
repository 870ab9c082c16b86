// Stand-in for Silverlight 4's System.Windows.Markup: a strict, case-sensitive XAML loader (headless).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using System.Xml;
using System.Xml.Linq;

namespace System.Windows.Markup
{
    [AttributeUsage(AttributeTargets.Class, Inherited = true)]
    public sealed class ContentPropertyAttribute : Attribute
    {
        public ContentPropertyAttribute(string name) { Name = name; }
        public string Name { get; private set; }
    }

    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    public sealed class XmlnsDefinitionAttribute : Attribute
    {
        public XmlnsDefinitionAttribute(string xmlNamespace, string clrNamespace) { XmlNamespace = xmlNamespace; ClrNamespace = clrNamespace; }
        public string XmlNamespace { get; private set; }
        public string ClrNamespace { get; private set; }
    }

    public class XamlParseException : Exception
    {
        public XamlParseException(string message, int lineNumber, int linePosition) : this(message, lineNumber, linePosition, null) { }
        internal XamlParseException(string message, int lineNumber, int linePosition, Exception inner)
            : base(message + " [Line: " + lineNumber + " Position: " + linePosition + "]", inner)
        {
            LineNumber = lineNumber;
            LinePosition = linePosition;
        }
        public int LineNumber { get; private set; }
        public int LinePosition { get; private set; }
    }

    public static class XamlReader
    {
        internal const string Presentation = "http://schemas.microsoft.com/winfx/2006/xaml/presentation";
        private const string X = "http://schemas.microsoft.com/winfx/2006/xaml";
        private const string Mc = "http://schemas.openxmlformats.org/markup-compatibility/2006";

        private static Dictionary<string, List<Tuple<Assembly, string>>> xmlns;
        private static int xmlnsCount;
        private static bool expanded;

        public static object Load(string xaml) { return new Loader(null).Run(xaml); }

        internal static void LoadInto(string xaml, object component) { new Loader(component).Run(xaml); }

        private sealed class Loader
        {
            private readonly object component;
            private readonly NameScope scope = new NameScope();
            private readonly HashSet<string> ignorable = new HashSet<string>();

            internal Loader(object component) { this.component = component; }

            internal object Run(string xaml)
            {
                XDocument doc;
                try { doc = XDocument.Parse(xaml, LoadOptions.SetLineInfo); }
                catch (XmlException ex) { throw new XamlParseException(ex.Message, ex.LineNumber, ex.LinePosition, ex); }
                object root = Create(doc.Root, component);
                DependencyObject d = root as DependencyObject;
                if (d != null) d.OwnScope = scope;
                return root;
            }

            private object Create(XElement e, object existing)
            {
                foreach (XAttribute a in e.Attributes().Where(a => a.Name.Namespace == Mc && a.Name.LocalName == "Ignorable"))
                    foreach (string p in a.Value.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries))
                    {
                        XNamespace ns = e.GetNamespaceOfPrefix(p);
                        if (ns != null) ignorable.Add(ns.NamespaceName);
                    }
                Type t = FindType(e.Name, e);
                if (existing != null && !t.IsInstanceOfType(existing)) throw Error("The root element '" + t.Name + "' does not match the type of " + existing.GetType().Name + ".", e);
                if (t.IsEnum || t.IsPrimitive) return Convert(e.Value.Trim(), t, Line(e));
                object obj = existing;
                if (obj == null)
                {
                    if (t.IsAbstract || t.GetConstructor(Type.EmptyTypes) == null) throw Error("The type '" + t.Name + "' cannot be created.", e);
                    try { obj = Activator.CreateInstance(t); }
                    catch (TargetInvocationException ex) { throw Error("Creating '" + t.Name + "' failed: " + ex.InnerException.Message, e, ex.InnerException); }
                }
                DependencyObject dobj = obj as DependencyObject;
                if (dobj != null) dobj.Scope = scope;

                foreach (XAttribute a in e.Attributes())
                {
                    if (a.IsNamespaceDeclaration || a.Name.Namespace == XNamespace.Xml || a.Name.Namespace == Mc || ignorable.Contains(a.Name.NamespaceName)) continue;
                    string local = a.Name.LocalName;
                    if (a.Name.Namespace == X)
                    {
                        if (local == "Name") Register(obj, a.Value, a);
                        else if (local != "Class" && local != "Key" && local != "ClassModifier" && local != "FieldModifier" && local != "Uid")
                            throw Error("Unknown attribute 'x:" + local + "'.", a);
                        continue;
                    }
                    int dot = local.IndexOf('.');
                    if (dot > 0)
                    {
                        XNamespace ns = a.Name.Namespace == XNamespace.None ? e.GetDefaultNamespace() : a.Name.Namespace;
                        Type owner = FindType(ns + local.Substring(0, dot), a);
                        SetAttached(obj, owner, local.Substring(dot + 1), a.Value, a);
                    }
                    else if (a.Name.Namespace != XNamespace.None) throw Error("Unknown attribute '" + a.Name + "'.", a);
                    else SetAttribute(obj, t, local, a.Value, a);
                }

                List<object> content = new List<object>();
                XObject contentAt = null;
                foreach (XNode n in e.Nodes())
                {
                    XElement c = n as XElement;
                    if (c != null)
                    {
                        if (ignorable.Contains(c.Name.NamespaceName)) continue;
                        int dot = c.Name.LocalName.IndexOf('.');
                        if (dot > 0) PropertyElement(obj, t, c, dot);
                        else { content.Add(Create(c, null)); contentAt = contentAt ?? c; }
                    }
                    else if (n is XText && !string.IsNullOrWhiteSpace(((XText)n).Value))
                    {
                        content.Add(((XText)n).Value.Trim());
                        contentAt = contentAt ?? n;
                    }
                }
                if (content.Count > 0)
                {
                    ContentPropertyAttribute cp = (ContentPropertyAttribute)Attribute.GetCustomAttribute(t, typeof(ContentPropertyAttribute), true);
                    if (cp == null) throw Error("The type '" + t.Name + "' does not support content.", contentAt);
                    SetContent(obj, FindProperty(t, cp.Name), content, contentAt);
                }
                return obj;
            }

            private void Register(object obj, string name, XObject at)
            {
                if (scope.ContainsKey(name)) throw Error("The name '" + name + "' is already defined in this scope.", at);
                scope[name] = obj;
                FrameworkElement fe = obj as FrameworkElement;
                if (fe != null) fe.Name = name;
            }

            private void SetAttribute(object obj, Type t, string name, string value, XObject at)
            {
                EventInfo ev = t.GetEvent(name, BindingFlags.Public | BindingFlags.Instance);
                if (ev != null)
                {
                    if (component == null) throw Error("Event '" + name + "' cannot be set by XamlReader.Load.", at);
                    MethodInfo m = null;
                    for (Type ct = component.GetType(); m == null && ct != null; ct = ct.BaseType)
                        m = ct.GetMethod(value, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.DeclaredOnly);
                    Delegate d = m == null ? null : Delegate.CreateDelegate(ev.EventHandlerType, component, m, false);
                    if (d == null) throw Error("Failed to assign to event '" + name + "': no handler '" + value + "'.", at);
                    ev.AddEventHandler(obj, d);
                    return;
                }
                PropertyInfo p = FindProperty(t, name);
                if (p == null || p.GetSetMethod() == null) throw Error("Unknown attribute '" + name + "' on element '" + t.Name + "'.", at);
                Assign(obj, p, Convert(value, p.PropertyType, Line(at), at), at);
                if (name == "Name" && obj is FrameworkElement) Register(obj, value, at);
            }

            private void SetAttached(object obj, Type owner, string name, object value, XObject at)
            {
                MethodInfo set = owner.GetMethod("Set" + name, BindingFlags.Public | BindingFlags.Static);
                if (set != null && set.GetParameters().Length == 2 && set.GetParameters()[0].ParameterType.IsInstanceOfType(obj))
                {
                    Type pt = set.GetParameters()[1].ParameterType;
                    if (value is string && pt != typeof(object)) value = Convert((string)value, pt, Line(at), at);
                    try { set.Invoke(null, new[] { obj, value }); }
                    catch (TargetInvocationException ex) { throw Error(ex.InnerException.Message, at, ex.InnerException); }
                    return;
                }
                if (owner.IsInstanceOfType(obj) && value is string) { SetAttribute(obj, obj.GetType(), name, (string)value, at); return; }
                throw Error("Unknown attribute '" + owner.Name + "." + name + "'.", at);
            }

            private void PropertyElement(object obj, Type t, XElement c, int dot)
            {
                Type owner = FindType(c.Name.Namespace + c.Name.LocalName.Substring(0, dot), c);
                string name = c.Name.LocalName.Substring(dot + 1);
                List<object> items = new List<object>();
                foreach (XNode n in c.Nodes())
                {
                    if (n is XElement) items.Add(Create((XElement)n, null));
                    else if (n is XText && !string.IsNullOrWhiteSpace(((XText)n).Value)) items.Add(((XText)n).Value.Trim());
                }
                if (!owner.IsAssignableFrom(t))
                {
                    if (items.Count != 1) throw Error("Attached property element '" + c.Name.LocalName + "' needs one value.", c);
                    SetAttached(obj, owner, name, items[0], c);
                    return;
                }
                PropertyInfo p = FindProperty(t, name);
                if (p == null) throw Error("Unknown property element '" + c.Name.LocalName + "'.", c);
                SetContent(obj, p, items, c);
            }

            private void SetContent(object obj, PropertyInfo p, List<object> items, XObject at)
            {
                bool single = items.Count == 1 && (items[0] == null || p.PropertyType.IsInstanceOfType(items[0])) && p.GetSetMethod() != null;
                object current = p.GetGetMethod() != null ? p.GetValue(obj) : null;
                if (!single && current is IDictionary)
                {
                    foreach (object item in items)
                    {
                        object key = scope.FirstOrDefault(kv => kv.Value == item).Key;
                        // Here each resource is keyed by the name it was registered under through
                        // x:Name; x:Key is accepted on the element but never read, so an item with
                        // only x:Key fails. Silverlight keys resource dictionary entries by x:Key.
                        if (key == null) throw Error("A resource needs x:Name.", at);
                        ((IDictionary)current)[key] = item;
                    }
                    return;
                }
                if (!single && current is IList && !(current is string))
                {
                    foreach (object item in items)
                    {
                        try { ((IList)current).Add(item); }
                        catch (InvalidCastException) { throw Error("'" + item.GetType().Name + "' cannot be added to '" + p.Name + "'.", at); }
                        catch (InvalidOperationException ex) { throw Error(ex.Message, at, ex); }
                    }
                    return;
                }
                if (items.Count != 1 || p.GetSetMethod() == null) throw Error("Property '" + p.Name + "' takes one value.", at);
                object v = items[0] is string ? Convert((string)items[0], p.PropertyType, Line(at), at) : items[0];
                if (v != null && !p.PropertyType.IsInstanceOfType(v)) throw Error("'" + v.GetType().Name + "' cannot be assigned to '" + p.Name + "'.", at);
                Assign(obj, p, v, at);
            }

            private static void Assign(object obj, PropertyInfo p, object v, XObject at)
            {
                try { p.SetValue(obj, v); }
                catch (TargetInvocationException ex) { throw Error(ex.InnerException.Message, at, ex.InnerException); }
            }
        }

        internal static PropertyInfo FindProperty(Type t, string name)
        {
            for (; t != null; t = t.BaseType)
            {
                PropertyInfo p = t.GetProperty(name, BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly);
                if (p != null && p.GetIndexParameters().Length == 0) return p;
            }
            return null;
        }

        private static int Line(XObject at) { return at == null ? 0 : ((IXmlLineInfo)at).LineNumber; }

        private static XamlParseException Error(string message, XObject at, Exception inner = null)
        {
            IXmlLineInfo li = at;
            return new XamlParseException(message, li == null ? 0 : li.LineNumber, li == null ? 0 : li.LinePosition, inner);
        }

        internal static Type FindType(XName name, XObject at)
        {
            Type t = FindType(name.NamespaceName, name.LocalName);
            if (t == null) throw Error("The type '" + name.LocalName + "' was not found in namespace '" + name.NamespaceName + "'.", at);
            return t;
        }

        internal static Type FindType(string ns, string local)
        {
            if (ns.StartsWith("clr-namespace:", StringComparison.Ordinal))
            {
                string[] parts = ns.Substring("clr-namespace:".Length).Split(';');
                string full = parts[0].Trim() + "." + local;
                string asmName = parts.Skip(1).Select(s => s.Trim()).Where(s => s.StartsWith("assembly=", StringComparison.Ordinal)).Select(s => s.Substring(9)).FirstOrDefault();
                Assembly asm = asmName == null ? null : Application.FindAssembly(asmName);
                Type t = asm == null ? null : asm.GetType(full, false);
                if (t != null && t.IsPublic) return t;
                for (int pass = 0; pass < 2; pass++)
                {
                    foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies())
                    {
                        t = a.GetType(full, false);
                        if (t != null && t.IsPublic) return t;
                    }
                    if (!Expand()) break;
                }
                return null;
            }
            for (int pass = 0; pass < 2; pass++)
            {
                List<Tuple<Assembly, string>> list;
                if (Namespaces().TryGetValue(ns, out list))
                    foreach (Tuple<Assembly, string> d in list)
                    {
                        Type t = d.Item1.GetType(d.Item2 + "." + local, false);
                        if (t != null && t.IsPublic) return t;
                    }
                if (!Expand()) break;
            }
            return null;
        }

        private static bool Expand()
        {
            if (expanded) return false;
            expanded = true;
            foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies().ToList())
                foreach (AssemblyName r in a.GetReferencedAssemblies())
                    try { Assembly.Load(r); } catch (Exception) { }
            HashSet<string> loaded = new HashSet<string>(AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetName().Name), StringComparer.OrdinalIgnoreCase);
            foreach (string dll in Directory.GetFiles(AppContext.BaseDirectory, "*.dll"))
                if (!loaded.Contains(Path.GetFileNameWithoutExtension(dll)))
                    try { Assembly.Load(AssemblyName.GetAssemblyName(dll)); } catch (Exception) { }
            return true;
        }

        private static Dictionary<string, List<Tuple<Assembly, string>>> Namespaces()
        {
            Assembly[] all = AppDomain.CurrentDomain.GetAssemblies();
            if (xmlns != null && xmlnsCount == all.Length) return xmlns;
            Dictionary<string, List<Tuple<Assembly, string>>> map = new Dictionary<string, List<Tuple<Assembly, string>>>();
            foreach (Assembly a in all)
            {
                if (a.IsDynamic) continue;
                IEnumerable<XmlnsDefinitionAttribute> defs;
                try { defs = a.GetCustomAttributes<XmlnsDefinitionAttribute>(); } catch (Exception) { continue; }
                foreach (XmlnsDefinitionAttribute d in defs)
                {
                    List<Tuple<Assembly, string>> list;
                    if (!map.TryGetValue(d.XmlNamespace, out list)) map[d.XmlNamespace] = list = new List<Tuple<Assembly, string>>();
                    list.Add(Tuple.Create(a, d.ClrNamespace));
                }
            }
            xmlnsCount = all.Length;
            return xmlns = map;
        }

        internal static object Convert(string text, Type t, int line, XObject at = null)
        {
            try { return ConvertCore(text, t); }
            catch (Exception ex) when (ex is FormatException || ex is ArgumentException || ex is OverflowException || ex is InvalidCastException)
            {
                throw at != null ? Error("Cannot convert '" + text + "' to " + t.Name + ".", at, ex) : new XamlParseException("Cannot convert '" + text + "' to " + t.Name + ".", line, 0, ex);
            }
        }

        private static object ConvertCore(string text, Type t)
        {
            CultureInfo inv = CultureInfo.InvariantCulture;
            if (text == "{x:Null}") return null;
            if (text.StartsWith("{}", StringComparison.Ordinal)) text = text.Substring(2);
            else if (text.StartsWith("{", StringComparison.Ordinal)) throw new FormatException("Markup extensions are not supported.");
            if (t == typeof(string) || t == typeof(object)) return text;
            Type under = Nullable.GetUnderlyingType(t);
            if (under != null) t = under;
            string s = text.Trim();
            if (t.IsEnum)
            {
                if (!Enum.GetNames(t).Any(n => string.Equals(n, s, StringComparison.OrdinalIgnoreCase))) throw new FormatException(s);
                return Enum.Parse(t, s, true);
            }
            if (t == typeof(double))
            {
                if (s == "Auto") return double.NaN;
                return double.Parse(s, NumberStyles.Float, inv);
            }
            if (t == typeof(bool)) return bool.Parse(s);
            if (t.IsPrimitive) return System.Convert.ChangeType(s, t, inv);
            if (t == typeof(Color)) return ParseColor(s);
            if (t.IsAssignableFrom(typeof(SolidColorBrush))) return new SolidColorBrush(ParseColor(s));
            if (t == typeof(Thickness))
            {
                double[] n = s.Split(new[] { ',', ' ' }, StringSplitOptions.RemoveEmptyEntries).Select(v => double.Parse(v, NumberStyles.Float, inv)).ToArray();
                if (n.Length == 1) return new Thickness(n[0]);
                if (n.Length == 2) return new Thickness(n[0], n[1], n[0], n[1]);
                if (n.Length == 4) return new Thickness(n[0], n[1], n[2], n[3]);
                throw new FormatException(s);
            }
            if (t == typeof(TimeSpan)) return TimeSpan.Parse(s, inv);
            if (t == typeof(Duration)) return s == "Automatic" ? Duration.Automatic : s == "Forever" ? Duration.Forever : new Duration(TimeSpan.Parse(s, inv));
            if (t == typeof(KeyTime)) return KeyTime.FromTimeSpan(TimeSpan.Parse(s, inv));
            if (t == typeof(RepeatBehavior))
            {
                if (s == "Forever") return RepeatBehavior.Forever;
                if (s.EndsWith("x", StringComparison.Ordinal)) return new RepeatBehavior(double.Parse(s.Substring(0, s.Length - 1), NumberStyles.Float, inv));
                return new RepeatBehavior(TimeSpan.Parse(s, inv));
            }
            if (t == typeof(GridLength))
            {
                if (s == "Auto") return GridLength.Auto;
                if (s.EndsWith("*", StringComparison.Ordinal)) return new GridLength(s == "*" ? 1 : double.Parse(s.TrimEnd('*'), NumberStyles.Float, inv), GridUnitType.Star);
                return new GridLength(double.Parse(s, NumberStyles.Float, inv));
            }
            if (t == typeof(Uri)) return new Uri(s, UriKind.RelativeOrAbsolute);
            if (t.IsAssignableFrom(typeof(BitmapImage))) return new BitmapImage(new Uri(s, UriKind.RelativeOrAbsolute));
            if (t == typeof(PropertyPath)) return new PropertyPath(s);
            if (t == typeof(FontFamily)) return new FontFamily(s);
            if (t == typeof(FontWeight)) return Named(typeof(FontWeights), s);
            if (t == typeof(FontStyle)) return Named(typeof(FontStyles), s);
            if (t == typeof(Cursor)) return Named(typeof(Cursors), s);
            if (t == typeof(Geometry)) return new Geometry { text = text };
            throw new FormatException("No conversion to " + t.Name + ".");
        }

        private static object Named(Type holder, string name)
        {
            PropertyInfo p = holder.GetProperty(name, BindingFlags.Public | BindingFlags.Static);
            if (p == null) throw new FormatException(name);
            return p.GetValue(null);
        }

        internal static Color ParseColor(string s)
        {
            if (s.StartsWith("#", StringComparison.Ordinal))
            {
                string h = s.Substring(1);
                if (h.Length == 3 || h.Length == 4) h = string.Concat(h.Select(c => new string(c, 2)));
                if (h.Length == 6) h = "FF" + h;
                if (h.Length != 8) throw new FormatException(s);
                uint v = uint.Parse(h, NumberStyles.HexNumber, CultureInfo.InvariantCulture);
                return Color.FromArgb((byte)(v >> 24), (byte)(v >> 16), (byte)(v >> 8), (byte)v);
            }
            System.Drawing.Color known = System.Drawing.Color.FromName(s);
            if (!known.IsKnownColor) throw new FormatException(s);
            return Color.FromArgb(known.A, known.R, known.G, known.B);
        }
    }

    internal sealed class XamlMember
    {
        internal object Owner;
        internal string Key;
        internal Type Type;
        private Func<object> get;
        private Action<object> set;

        internal object Get() { return get(); }

        internal void Set(object value)
        {
            if (value != null && !Type.IsInstanceOfType(value) && value is IConvertible && typeof(IConvertible).IsAssignableFrom(Type))
                value = System.Convert.ChangeType(value, Type, CultureInfo.InvariantCulture);
            set(value);
        }

        internal static XamlMember Resolve(object target, string path)
        {
            List<string> parts = new List<string>();
            int depth = 0, start = 0;
            for (int i = 0; i <= path.Length; i++)
            {
                if (i == path.Length || (path[i] == '.' && depth == 0))
                {
                    if (i > start) parts.Add(path.Substring(start, i - start).Trim());
                    start = i + 1;
                }
                else if (path[i] == '(') depth++;
                else if (path[i] == ')') depth--;
            }
            object obj = target;
            XamlMember m = null;
            foreach (string seg in parts)
            {
                if (m != null) obj = m.Get();
                if (obj == null) throw new InvalidOperationException("Cannot resolve TargetProperty " + path + ".");
                m = Member(obj, seg.Trim('(', ')'), path);
            }
            if (m == null) throw new InvalidOperationException("Cannot resolve TargetProperty " + path + ".");
            return m;
        }

        private static XamlMember Member(object obj, string seg, string path)
        {
            int dot = seg.LastIndexOf('.');
            string name = dot < 0 ? seg : seg.Substring(dot + 1);
            if (dot > 0)
            {
                string owner = seg.Substring(0, dot);
                int colon = owner.IndexOf(':');
                Type ot = XamlReader.FindType(XamlReader.Presentation, colon < 0 ? owner : owner.Substring(colon + 1));
                if (ot != null)
                {
                    MethodInfo g = ot.GetMethod("Get" + name, BindingFlags.Public | BindingFlags.Static);
                    MethodInfo s = ot.GetMethod("Set" + name, BindingFlags.Public | BindingFlags.Static);
                    if (g != null && s != null && s.GetParameters()[0].ParameterType.IsInstanceOfType(obj))
                        return new XamlMember { Owner = obj, Key = ot.Name + "." + name, Type = g.ReturnType, get = () => g.Invoke(null, new[] { obj }), set = v => s.Invoke(null, new[] { obj, v }) };
                }
            }
            PropertyInfo p = XamlReader.FindProperty(obj.GetType(), name);
            if (p == null || p.GetGetMethod() == null) throw new InvalidOperationException("Cannot resolve TargetProperty " + path + ".");
            return new XamlMember { Owner = obj, Key = name, Type = p.PropertyType, get = () => p.GetValue(obj), set = v => p.SetValue(obj, v) };
        }
    }
}
