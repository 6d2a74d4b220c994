// Stand-in for the XAML loading of Xamarin.Forms, which is not served here. InitializeComponent,
// as the XAML build step (Xamarin.Forms.targets) writes it, calls Load: it builds the element tree
// from the embedded .xaml, sets the x:Name fields, wires the event handlers, takes
// {StaticResource} from the application's resources and keeps each {Binding} for BindingContext.
using System;
using System.Collections;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;

namespace Xamarin.Forms.Xaml
{
    public enum XamlCompilationOptions
    {
        Compile
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class XamlCompilationAttribute : Attribute
    {
        public XamlCompilationAttribute(XamlCompilationOptions options)
        {
        }
    }

    public static class XamlLoader
    {
        static readonly XNamespace X = "http://schemas.microsoft.com/winfx/2009/xaml";
        const BindingFlags AnyInstance = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

        public static void Load(object view, Type type)
        {
            foreach (var name in type.Assembly.GetManifestResourceNames().Where(n => n.EndsWith(".xaml")))
            {
                var root = XDocument.Load(type.Assembly.GetManifestResourceStream(name)).Root;
                if ((string)root.Attribute(X + "Class") == type.FullName)
                {
                    Fill(view, root, view);
                    return;
                }
            }
            throw new InvalidOperationException("No XAML holds " + type.FullName);
        }

        static object Create(XElement element, object root)
        {
            var type = Resolve(element.Name);
            if (type == typeof(DataTemplate))
            {
                return new DataTemplate(() => Create(element.Elements().Single(), null));
            }
            var created = Activator.CreateInstance(type);
            Fill(created, element, root ?? created);
            return created;
        }

        static void Fill(object target, XElement element, object root)
        {
            foreach (var attribute in element.Attributes().Where(a => !a.IsNamespaceDeclaration))
            {
                var name = attribute.Name.LocalName;
                var text = attribute.Value;
                var handler = target.GetType().GetEvent(name);
                if (attribute.Name.Namespace == X)
                {
                    if (name == "Name")
                    {
                        root.GetType().GetField(text, AnyInstance).SetValue(root, target);
                    }
                }
                else if (handler != null)
                {
                    handler.AddEventHandler(target, Delegate.CreateDelegate(handler.EventHandlerType, root, text));
                }
                else if (text.StartsWith("{StaticResource "))
                {
                    SetMember(target, name, Application.Current.Resources[Argument(text)], element);
                }
                else if (text.StartsWith("{Binding "))
                {
                    var path = Argument(text);
                    ((BindableObject)root).Bindings.Add(context =>
                        SetMember(target, name, context?.GetType().GetProperty(path).GetValue(context), element));
                }
                else
                {
                    SetMember(target, name, text, element);
                }
            }
            foreach (var child in element.Elements())
            {
                var dot = child.Name.LocalName.IndexOf('.');
                if (dot > 0)
                {
                    SetMember(target, child.Name.LocalName.Substring(dot + 1), Create(child.Elements().Single(), root), child);
                }
                else if (target is ResourceDictionary resources)
                {
                    resources[(string)child.Attribute(X + "Key")] = Create(child, root);
                }
                else
                {
                    var content = target.GetType().GetCustomAttribute<ContentPropertyAttribute>().Name;
                    var property = target.GetType().GetProperty(content);
                    if (property.GetValue(target) is IList list)
                    {
                        list.Add(Create(child, root));
                    }
                    else
                    {
                        property.SetValue(target, Create(child, root));
                    }
                }
            }
        }

        // Sets the member called name to value, text converted to the member's type; a name that
        // no member holds is a layout-only value, kept as given.
        internal static void SetMember(object target, string name, object value, XElement scope)
        {
            var property = target.GetType().GetProperty(name);
            if (property == null)
            {
                ((BindableObject)target).PlainValues[name] = value;
                return;
            }
            var type = property.PropertyType;
            if (value is string text && type != typeof(string) && type != typeof(object))
            {
                if (type == typeof(Type))
                {
                    var colon = text.IndexOf(':');
                    var ns = colon < 0 ? scope.GetDefaultNamespace() : scope.GetNamespaceOfPrefix(text.Substring(0, colon));
                    value = Resolve(ns + text.Substring(colon + 1));
                }
                else if (type.IsEnum)
                {
                    value = Enum.Parse(type, text);
                }
                else if (type.GetProperty(text, BindingFlags.Public | BindingFlags.Static) is PropertyInfo named && named.PropertyType == type)
                {
                    value = named.GetValue(null);
                }
                else
                {
                    value = Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
                }
            }
            property.SetValue(target, value);
        }

        static Type Resolve(XName name)
        {
            var ns = name.NamespaceName;
            var fullName = (ns.StartsWith("clr-namespace:") ? ns.Substring(14).Split(';')[0] : "Xamarin.Forms") + "." + name.LocalName;
            return AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(fullName)).First(t => t != null);
        }

        static string Argument(string markup)
        {
            return markup.Substring(markup.IndexOf(' ') + 1).TrimEnd('}').Trim();
        }
    }
}
