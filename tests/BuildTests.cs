/*
 * Checks that constructing each listed view of the controls library fills a field for every x:Name
 * in its XAML. A headless AppHost is started around an empty application before the views are
 * made, and it is stopped in the finally block. For each view, its XAML is read from the library
 * assembly's manifest resources and its x:Name values are gathered. The private instance field of
 * each name is then read by reflection and must hold a value whose Name, for elements, matches.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Xml.Linq;
using eldevia.silverlight.controls;
using eldevia.silverlight.controls.children;
using eldevia.silverlight.controls.controls;
using Silverlight.Hosting;
using Xunit;

public class BuildTests
{
    class TestApp : Application
    {
    }

    [Fact]
    public void LibraryViews_InitializeComponent_SetsAFieldForEveryXamlName()
    {
        AppHost host = AppHost.Start(() => new TestApp(), new Uri("http://127.0.0.1/ClientBin/Tests.xap"), null, null, 1920, 1080);
        try
        {
            var views = new (object View, string Xaml)[]
            {
                (new CatalogItemControl(), "controls/CatalogItemControl.xaml"),
                (new GalleryItemControl(), "controls/GalleryItemControl.xaml"),
                (new SmoothStreamingGraph(), "SmoothStreamingGraph.xaml"),
                (new ChildAddNewCatalog(), "children/ChildAddNewCatalog.xaml"),
                (new ChildAddNewMedia(), "children/ChildAddNewMedia.xaml"),
            };
            XNamespace x = "http://schemas.microsoft.com/winfx/2006/xaml";
            foreach (var (view, xaml) in views)
            {
                using Stream stream = typeof(SmoothStreamingGraph).Assembly.GetManifestResourceStream(xaml);
                string[] names = XDocument.Load(stream).Descendants().Select(e => (string)e.Attribute(x + "Name")).Where(n => n != null).ToArray();
                Assert.NotEmpty(names);
                foreach (string name in names)
                {
                    // GetField gives null for a name with no such field, so GetValue then throws
                    // and the test fails with an exception, not the assertion message.
                    object value = view.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(view);
                    Assert.True(value != null, xaml + ": " + name);
                    // A field whose value is not a FrameworkElement falls back to its own name, so
                    // only elements face the Name comparison.
                    Assert.Equal(name, (value as FrameworkElement)?.Name ?? name);
                }
            }
        }
        finally
        {
            host.Stop();
        }
    }
}
