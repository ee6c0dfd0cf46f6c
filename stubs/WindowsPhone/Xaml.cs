// Stand-in for the Silverlight XAML parser: builds the element tree of an embedded .xaml file on its component.
using System.Collections;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Xml.Linq;

namespace System.Windows.Markup
{
    public static class XamlReader
    {
        private static readonly XNamespace X = "http://schemas.microsoft.com/winfx/2006/xaml";

        private static XElement Read(Assembly assembly, string path)
        {
            using var stream = assembly.GetManifestResourceStream(path) ?? throw new ArgumentException("no XAML at " + path);
            return XDocument.Load(stream).Root;
        }

        /// <summary>The x:Class of the XAML that the assembly embeds at that path.</summary>
        public static string ClassOf(Assembly assembly, string path) => (string)Read(assembly, path).Attribute(X + "Class");

        internal static void Load(object component, Uri resourceLocator)
        {
            string[] parts = resourceLocator.OriginalString.TrimStart('/').Split(";component/");
            Assembly assembly = AppDomain.CurrentDomain.GetAssemblies().First(a => a.GetName().Name == parts[0]);
            Fill(component, Read(assembly, parts[1]), component);
        }

        private static object Create(XElement element, object component)
        {
            object created = Activator.CreateInstance(TypeOf(element.Name));
            Fill(created, element, component);
            return created;
        }

        private static void Fill(object target, XElement element, object component)
        {
            Type type = target.GetType();
            foreach (XAttribute a in element.Attributes().Where(a => !a.IsNamespaceDeclaration))
            {
                if (a.Name == X + "Name")
                    ((FrameworkElement)target).Name = a.Value;
                if (a.Name.Namespace == X)
                    continue;
                EventInfo e = type.GetEvent(a.Name.LocalName);
                PropertyInfo p = type.GetProperty(a.Name.LocalName);
                if (e != null)
                {
                    MethodInfo handler = component.GetType().GetMethod(a.Value, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                        ?? throw new MissingMethodException(component.GetType().FullName, a.Value);
                    e.AddEventHandler(target, Delegate.CreateDelegate(e.EventHandlerType, component, handler));
                }
                else if (p != null && p.CanWrite)
                {
                    p.SetValue(target, Convert(a.Value, p.PropertyType));
                }
            }
            foreach (XElement child in element.Elements())
            {
                if (child.Name.LocalName.Contains('.'))
                {
                    // A property element: filled where the stand-in type has that member, else skipped (row definitions and the like).
                    PropertyInfo p = type.GetProperty(child.Name.LocalName.Split('.')[1]);
                    if (p?.GetValue(target) is IList list)
                        foreach (XElement item in child.Elements())
                            list.Add(Create(item, component));
                    else if (p != null && p.CanWrite)
                        p.SetValue(target, Create(child.Elements().First(), component));
                    continue;
                }
                object created = Create(child, component);
                switch (target)
                {
                    case Panel panel: panel.Children.Add((UIElement)created); break;
                    case UserControl control: control.Content = (UIElement)created; break;
                    case ContentControl control: control.Content = created; break;
                    case Popup popup: popup.Child = (UIElement)created; break;
                    default: throw new NotSupportedException(type.Name + " holds no child elements");
                }
            }
        }

        /// <summary>The default namespace maps to System.Windows and System.Windows.Controls; clr-namespace:NS;assembly=A to NS in any loaded assembly.</summary>
        private static Type TypeOf(XName name)
        {
            string ns = name.NamespaceName;
            string[] candidates = ns.StartsWith("clr-namespace:")
                ? new[] { ns.Substring(14).Split(';')[0] + "." + name.LocalName }
                : new[] { "System.Windows." + name.LocalName, "System.Windows.Controls." + name.LocalName };
            return AppDomain.CurrentDomain.GetAssemblies().SelectMany(a => candidates.Select(a.GetType)).FirstOrDefault(t => t != null)
                ?? throw new TypeLoadException("no type for XAML element " + name);
        }

        private static object Convert(string value, Type type)
        {
            if (type.IsEnum)
                return Enum.Parse(type, value, true);
            if (type == typeof(Uri))
                return new Uri(value, UriKind.RelativeOrAbsolute);
            if (type == typeof(object))
                return value;
            // Only enums, Uri, object and IConvertible targets are converted here, while the
            // Silverlight parser also applies type converters for values such as brushes and
            // thicknesses, and markup extensions such as StaticResource, which this stub does not
            // handle.
            return System.Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
        }
    }
}
