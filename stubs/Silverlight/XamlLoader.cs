// Stand-in for Silverlight's XAML parser behind Application.LoadComponent: builds a page's elements from its
// embedded XAML, sets their properties and then hooks their handlers, so that no handler runs while a page
// loads. Attributes with no matching member here are skipped.
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Controls;
using System.Xml.Linq;

namespace System.Windows
{
    internal static class XamlLoader
    {
        private static readonly XNamespace _xaml = "http://schemas.microsoft.com/winfx/2006/xaml";

        internal static void Load(object component, Uri resourceLocator)
        {
            string strLocator = resourceLocator.OriginalString;
            string strName = strLocator.Substring(strLocator.IndexOf(";component/") + ";component/".Length);
            XElement root;
            using (Stream stream = component.GetType().Assembly.GetManifestResourceStream(strName))
                root = XElement.Load(stream);

            List<Action> hooks = new List<Action>();
            Fill(component, root, component, hooks);
            foreach (Action hook in hooks)
                hook();
        }

        private static void Fill(object target, XElement xml, object component, List<Action> hooks)
        {
            Type type = target.GetType();
            foreach (XAttribute attribute in xml.Attributes())
            {
                if (attribute.Name == _xaml + "Name")
                    ((FrameworkElement)target).Name = attribute.Value;
                if (attribute.IsNamespaceDeclaration || attribute.Name.Namespace != XNamespace.None)
                    continue;

                EventInfo eventInfo = type.GetEvent(attribute.Name.LocalName);
                PropertyInfo property = type.GetProperty(attribute.Name.LocalName);
                if (eventInfo != null)
                {
                    MethodInfo handler = component.GetType().GetMethod(attribute.Value, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                    hooks.Add(() => eventInfo.AddEventHandler(target, Delegate.CreateDelegate(eventInfo.EventHandlerType, component, handler)));
                }
                else if (property?.SetMethod?.IsPublic == true)
                {
                    // A value whose conversion throws InvalidCastException is dropped silently
                    // here, whereas Silverlight's own parser throws a XamlParseException for it.
                    try
                    {
                        property.SetValue(target, ConvertValue(attribute.Value, property.PropertyType));
                    }
                    catch (InvalidCastException)
                    {
                    }
                }
            }

            foreach (XElement child in xml.Elements().Where(element => !element.Name.LocalName.Contains('.')))
            {
                Type childType = typeof(XamlLoader).Assembly.GetTypes().First(t => t.Name == child.Name.LocalName && typeof(UIElement).IsAssignableFrom(t));
                UIElement element = (UIElement)Activator.CreateInstance(childType);
                Fill(element, child, component, hooks);
                if (element is FrameworkElement frameworkElement)
                    frameworkElement.Parent = target as FrameworkElement;

                if (target is Panel panel)
                    panel.Children.Add(element);
                else if (target is Border border)
                    border.Child = element;
                else if (target is UserControl userControl)
                    userControl.Content = element;
                else if (target is ContentControl contentControl)
                    contentControl.Content = element;
            }
        }

        private static object ConvertValue(string strValue, Type type)
        {
            type = Nullable.GetUnderlyingType(type) ?? type;
            if (type.IsEnum)
                return Enum.Parse(type, strValue);
            return type == typeof(object) ? strValue : Convert.ChangeType(strValue, type, CultureInfo.InvariantCulture);
        }
    }
}
