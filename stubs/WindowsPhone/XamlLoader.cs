// Stand-in for the phone runtime's XAML reader: builds a page's element tree from its XAML file, embedded in
// the app assembly, under the object whose x:Class it is.
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Windows.Controls;
using System.Xml.Linq;

namespace System.Windows
{
    internal static class XamlLoader
    {
        private static readonly XNamespace X = "http://schemas.microsoft.com/winfx/2006/xaml";
        private const string Presentation = "http://schemas.microsoft.com/winfx/2006/xaml/presentation";
        private static readonly string[] PresentationNamespaces = { "System.Windows.Controls", "System.Windows" };

        // The root element of the XAML file at path ("/MainPage.xaml") in the assembly, or null if there is none.
        private static XElement Read(Assembly assembly, string path)
        {
            using (Stream stream = assembly.GetManifestResourceStream(path.TrimStart('/')))
                return stream == null ? null : XDocument.Load(stream).Root;
        }

        // The x:Class of the XAML file at path, or null if the assembly holds no such file.
        internal static Type ClassOf(Assembly assembly, string path)
        {
            XElement root = Read(assembly, path);
            return root == null ? null : assembly.GetType((string)root.Attribute(X + "Class"), true);
        }

        // uri: "/Assembly;component/Path.xaml", as InitializeComponent names its own XAML file.
        internal static void Load(object component, Uri uri)
        {
            string[] parts = uri.OriginalString.TrimStart('/').Split(";component/");
            XElement root = Read(Assembly.Load(parts[0]), parts[1])
                ?? throw new IOException("No XAML resource " + uri.OriginalString);
            var names = new Dictionary<string, object>();
            Build(component, root, component, names);
            if (component is FrameworkElement element)
                element.names = names;
        }

        // Sets the target's attributes from xml and adds the objects its child elements make.
        private static void Build(object target, XElement xml, object component, Dictionary<string, object> names)
        {
            Type type = target.GetType();
            foreach (XAttribute attribute in xml.Attributes())
            {
                if (attribute.IsNamespaceDeclaration || attribute.Name == X + "Class")
                    continue;
                if (attribute.Name == X + "Name")
                {
                    ((FrameworkElement)target).Name = attribute.Value;
                    names.Add(attribute.Value, target);
                    continue;
                }
                EventInfo ev = type.GetEvent(attribute.Name.LocalName);
                PropertyInfo property = type.GetProperty(attribute.Name.LocalName);
                if (ev != null)
                {
                    MethodInfo handler = component.GetType().GetMethod(attribute.Value,
                        BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                    ev.AddEventHandler(target, Delegate.CreateDelegate(ev.EventHandlerType, component, handler));
                }
                else if (property != null)
                {
                    property.SetValue(target, property.PropertyType.IsEnum
                        ? Enum.Parse(property.PropertyType, attribute.Value)
                        : Convert.ChangeType(attribute.Value, property.PropertyType, CultureInfo.InvariantCulture));
                }
                // Anything else lays out or styles (rows, alignment, wrapping, orientation): nothing here draws.
            }
            foreach (XElement child in xml.Elements())
            {
                string[] propertyElement = child.Name.LocalName.Split('.');
                if (propertyElement.Length == 2)
                {
                    // Such as Application.ApplicationLifetimeObjects; a layout one (Grid.RowDefinitions) is passed over.
                    if (type.GetProperty(propertyElement[1])?.GetValue(target) is IList list)
                        foreach (XElement item in child.Elements())
                            list.Add(Create(item, component, names));
                    continue;
                }
                object made = Create(child, component, names);
                if (target is Panel panel)
                    panel.Children.Add((UIElement)made);
                else
                    ((ContentControl)target).Content = made;
            }
        }

        private static object Create(XElement xml, object component, Dictionary<string, object> names)
        {
            object made = Activator.CreateInstance(TypeOf(xml.Name));
            Build(made, xml, component, names);
            return made;
        }

        // The default namespace stands for the runtime's element namespaces; "clr-namespace:N;assembly=A" names N.
        private static Type TypeOf(XName name)
        {
            string ns = name.NamespaceName;
            string[] candidates = ns == Presentation
                ? PresentationNamespaces
                : new[] { ns.Substring("clr-namespace:".Length).Split(';')[0] };
            foreach (string candidate in candidates)
            {
                Type type = typeof(XamlLoader).Assembly.GetType(candidate + "." + name.LocalName);
                if (type != null)
                    return type;
            }
            throw new InvalidOperationException("Unknown XAML element " + name);
        }
    }
}
