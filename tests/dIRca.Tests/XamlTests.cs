/*
 * Checks every .xaml file under the dIRca source folder against the compiled WP7 assembly by
 * reflection. For each file it loads the type named by x:Class and then scans every attribute.
 * StaticResource keys that don't start with Phone must be x:Key values in App.xaml. Handler
 * attributes must name a non-public instance method on that type. Bindings outside a DataTemplate
 * must resolve as a property path on the view model that the root's DataContext picks from
 * ViewModelLocator.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using dIRca.WP7;
using dIRca.WP7.ViewModels;
using Xunit;

namespace dIRca.Tests
{
    /// <summary>
    /// XAML is not loaded here, so the names that the pages bind and handle are read against the
    /// real members.
    /// </summary>
    public class XamlTests
    {
        /// <summary>
        /// The XAML namespace that holds the Class and Key attributes.
        /// </summary>
        private static readonly XNamespace X = "http://schemas.microsoft.com/winfx/2006/xaml";
        /// <summary>
        /// Attributes with these names are read as event handler method names, unless the value
        /// starts with a brace, which makes it a markup extension.
        /// </summary>
        private static readonly string[] Handlers = { "Click", "KeyDown", "SelectionChanged", "Launching", "Closing", "Activated", "Deactivated" };

        private static string Source
        {
            get
            {
                var folder = AppContext.BaseDirectory;
                // Climbs from the test output folder to the folder holding dIRca.slnx. TrimEnd
                // lets GetDirectoryName drop the last folder instead of only a trailing slash.
                while (!File.Exists(Path.Combine(folder, "dIRca.slnx")))
                    folder = Path.GetDirectoryName(folder.TrimEnd('/'));
                return Path.Combine(folder, "dIRca");
            }
        }

        public static IEnumerable<object[]> Files
        {
            // Paths are made relative to Source, so each theory case is shown with a short name.
            get { return Directory.GetFiles(Source, "*.xaml", SearchOption.AllDirectories).Select(f => new object[] { Path.GetRelativePath(Source, f) }); }
        }

        [Theory]
        [MemberData(nameof(Files))]
        public void BindingsResourcesAndHandlersMatchRealMembers(string file)
        {
            var root = XDocument.Load(Path.Combine(Source, file)).Root;
            var page = typeof(App).Assembly.GetType((string)root.Attribute(X + "Class"));
            Assert.NotNull(page);
            // Collects every x:Key in App.xaml; elements without a key add null.
            var keys = XDocument.Load(Path.Combine(Source, "WP7", "App.xaml")).Descendants().Select(e => (string)e.Attribute(X + "Key")).ToList();
            var dataContext = (string)root.Attribute("DataContext");
            // The first word after Binding in the root's DataContext names a ViewModelLocator
            // property, and that property's type becomes the context for the page's bindings; a
            // page without DataContext leaves context null.
            var context = dataContext == null ? null : Resolve(typeof(ViewModelLocator), Regex.Match(dataContext, @"Binding (\w+)").Groups[1].Value);

            foreach (var element in root.DescendantsAndSelf())
                foreach (var attribute in element.Attributes())
                {
                    var value = attribute.Value;
                    foreach (Match resource in Regex.Matches(value, @"StaticResource (\w+)"))
                        if (!resource.Groups[1].Value.StartsWith("Phone")) Assert.Contains(resource.Groups[1].Value, keys);
                    if (Handlers.Contains(attribute.Name.LocalName) && !value.StartsWith("{"))
                        Assert.True(page.GetMethod(value, BindingFlags.NonPublic | BindingFlags.Instance) != null, page.Name + " has no " + value);
                    // Bindings inside a template bind the items; those outside bind the page's view model.
                    var binding = Regex.Match(value, @"^\{Binding ([\w.]+)[,}]");
                    // The pattern takes a leading dotted path ending at a comma or closing brace,
                    // so {Binding A.B} yields A.B. The DataContext attribute is skipped because it
                    // was already resolved against the locator.
                    if (binding.Success && attribute.Name.LocalName != "DataContext" && !element.AncestorsAndSelf().Any(a => a.Name.LocalName == "DataTemplate"))
                        Resolve(context, binding.Groups[1].Value);
                }
        }

        /// <summary>
        /// Follows a dotted path one public property at a time, fails the test at the first missing
        /// name, and returns the type of the last property.
        /// </summary>
        private static Type Resolve(Type type, string path)
        {
            foreach (var name in path.Split('.'))
            {
                var property = type.GetProperty(name);
                Assert.True(property != null, type.Name + " has no " + name);
                type = property.PropertyType;
            }
            return type;
        }
    }
}
