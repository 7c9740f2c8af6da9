// Stand-in for Xamarin.Forms' XAML loader: reads a page's XAML (embedded in the app) at run time,
// creates its elements and sets their properties, events, resources, references and bindings.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;

namespace Xamarin.Forms.Internals
{
    public static class ResourceLoader
    {
        public class ResourceLoadingQuery
        {
            public AssemblyName AssemblyName { get; set; }
            public string ResourcePath { get; set; }
            public object Instance { get; set; }
        }

        /// <summary>No resource provider is installed here: pages take their own loading path.</summary>
        public static bool CanProvideContentFor(ResourceLoadingQuery query) => false;
    }
}

namespace Xamarin.Forms.Xaml.Internals
{
    public static class XamlLoader
    {
        /// <summary>
        /// Nothing in this stub reads XamlFileProvider, whereas Xamarin.Forms' loader asks it for a
        /// type's XAML when it is set.
        /// </summary>
        public static Func<Type, string> XamlFileProvider { get; set; }
    }
}

namespace Xamarin.Forms.Xaml
{
    public static class Extensions
    {
        public static TXaml LoadFromXaml<TXaml>(this TXaml view, Type callingType)
        {
            new XamlReader(view).Load(XamlReader.Find(callingType));
            return view;
        }
    }

    class XamlReader
    {
        static readonly XNamespace Forms = "http://xamarin.com/schemas/2014/forms";
        static readonly XNamespace X = "http://schemas.microsoft.com/winfx/2009/xaml";
        static readonly Dictionary<Type, XElement> cache = new Dictionary<Type, XElement>();

        readonly object root;
        readonly Xamarin.Forms.Internals.INameScope scope = new Xamarin.Forms.Internals.NameScope();
        readonly List<Action> references = new List<Action>();

        public XamlReader(object root) { this.root = root; }

        /// <summary>The XAML whose x:Class is the type, among the .xaml files embedded in its assembly.</summary>
        public static XElement Find(Type type)
        {
            if (cache.TryGetValue(type, out var found)) return found;
            foreach (var name in type.Assembly.GetManifestResourceNames().Where(n => n.EndsWith(".xaml")))
                using (var reader = new StreamReader(type.Assembly.GetManifestResourceStream(name)))
                {
                    var element = XDocument.Parse(reader.ReadToEnd()).Root;
                    if ((string)element.Attribute(X + "Class") == type.FullName) return cache[type] = element;
                }
            throw new InvalidOperationException("No XAML for " + type.FullName);
        }

        public void Load(XElement element)
        {
            if (root is BindableObject bindable) Xamarin.Forms.Internals.NameScope.SetNameScope(bindable, scope);
            Populate(root, element);
            references.ForEach(a => a());
        }

        static Type ResolveType(XName name)
        {
            var ns = name.NamespaceName;
            var full = ns == Forms.NamespaceName ? "Xamarin.Forms." + name.LocalName
                : ns.StartsWith("clr-namespace:") ? ns.Substring(14).Split(';')[0] + "." + name.LocalName : null;
            return AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(full ?? name.LocalName)).FirstOrDefault(t => t != null)
                ?? throw new InvalidOperationException("Unknown XAML type " + name);
        }

        object Create(XElement element, object parent)
        {
            var type = ResolveType(element.Name);
            if (type == typeof(Style))
            {
                // TargetType is resolved only among Xamarin.Forms types, and each setter Value is
                // converted from its text without markup extensions; Xamarin.Forms also accepts
                // prefixed types and markup values.
                var style = new Style(ResolveType(Forms + (string)element.Attribute("TargetType")));
                foreach (var setter in element.Elements())
                {
                    var property = FindProperty(style.TargetType, (string)setter.Attribute("Property"));
                    style.Setters.Add(new Setter { Property = property, Value = Convert((string)setter.Attribute("Value"), property.ReturnType) });
                }
                return style;
            }
            var created = Activator.CreateInstance(type);
            Populate(created, element);
            return created;
        }

        static BindableProperty FindProperty(Type type, string name) =>
            (BindableProperty)type.GetField(name + "Property", BindingFlags.Public | BindingFlags.Static | BindingFlags.FlattenHierarchy)?.GetValue(null)
            ?? BindableProperty.Create(name, type.GetProperty(name).PropertyType, type);

        void Populate(object target, XElement element)
        {
            foreach (var attribute in element.Attributes().Where(a => !a.IsNamespaceDeclaration))
            {
                if (attribute.Name == X + "Name")
                {
                    scope.RegisterName(attribute.Value, target);
                    if (target is Element e && e.StyleId == null) e.StyleId = attribute.Value;
                }
                else if (attribute.Name.Namespace == XNamespace.None && attribute.Name.LocalName != "TargetType")
                    SetMember(target, attribute.Name.LocalName, attribute.Value);
            }
            foreach (var child in element.Elements())
            {
                var dot = child.Name.LocalName.IndexOf('.');
                if (dot < 0) AddContent(target, Create(child, target), (string)child.Attribute(X + "Key"));
                else
                {
                    var property = target.GetType().GetProperties().First(p => p.Name == child.Name.LocalName.Substring(dot + 1));
                    if (property.GetValue(target) is IList list && !(property.GetValue(target) is ResourceDictionary))
                        foreach (var item in child.Elements()) list.Add(Create(item, target));
                    else foreach (var item in child.Elements())
                        {
                            var value = Create(item, target);
                            if (value is ResourceDictionary && property.GetValue(target) is ResourceDictionary resources)
                                foreach (var pair in (ResourceDictionary)value) resources[pair.Key] = pair.Value;
                            else property.SetValue(target, value);
                        }
                }
            }
        }

        static void AddContent(object target, object content, string key)
        {
            switch (target)
            {
                case ResourceDictionary resources: resources[key] = content; break;
                case Grid grid: grid.Children.Add((View)content); break;
                case Layout<View> layout: layout.Children.Add((View)content); break;
                case CarouselPage carousel: carousel.Children.Add((ContentPage)content); break;
                // Any other parent gets its child through a property named Content; Xamarin.Forms
                // picks the property from the type's ContentProperty attribute instead.
                default: target.GetType().GetProperty("Content").SetValue(target, content); break;
            }
        }

        void SetMember(object target, string name, string value)
        {
            var dot = name.IndexOf('.');
            if (dot > 0)
            {
                var attached = FindProperty(ResolveType(Forms + name.Substring(0, dot)), name.Substring(dot + 1));
                SetBindable((BindableObject)target, attached, value);
                return;
            }
            var type = target.GetType();
            var evt = type.GetEvent(name);
            if (evt != null)
            {
                var handler = root.GetType().GetMethod(value, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                evt.AddEventHandler(target, Delegate.CreateDelegate(evt.EventHandlerType, root, handler));
                return;
            }
            var property = type.GetProperties().FirstOrDefault(p => p.Name == name)
                ?? throw new InvalidOperationException(type.Name + " has no property " + name);
            if (value.StartsWith("{Binding") || value.StartsWith("{x:Reference") && target is BindableObject)
                SetBindable((BindableObject)target, FindProperty(type, name), value);
            else property.SetValue(target, Markup(value, property.PropertyType));
        }

        void SetBindable(BindableObject target, BindableProperty property, string value)
        {
            // All text after {Binding up to the closing brace becomes the path, so named parts
            // such as Mode or Converter are not parsed the way Xamarin.Forms parses them.
            if (value.StartsWith("{Binding")) target.SetBinding(property, new Binding(value.Substring(8).Trim(' ', '}')));
            else if (value.StartsWith("{x:Reference"))
            {
                var name = value.Substring(12).Trim(' ', '}');
                references.Add(() => target.SetValue(property, scope.FindByName(name)));
            }
            else target.SetValue(property, Markup(value, property.ReturnType));
        }

        object Markup(string value, Type type)
        {
            if (!value.StartsWith("{StaticResource")) return Convert(value, type);
            var key = value.Substring(15).Trim(' ', '}');
            // Only the root page's resources and then the application's are searched;
            // Xamarin.Forms also searches resources declared on the enclosing elements.
            if (root is Page page && page.Resources.TryGetValue(key, out var local)) return local;
            return Application.Current.Resources[key];
        }

        static object Convert(string value, Type type)
        {
            if (type == typeof(string) || type == typeof(object)) return value;
            // Named sizes are always resolved for Label, whatever the target is; Xamarin.Forms
            // resolves them for the target's own type.
            if (type == typeof(double) && Enum.TryParse(value, out NamedSize named)) return Device.GetNamedSize(named, typeof(Label));
            if (type.IsEnum) return Enum.Parse(type, value);
            if (type == typeof(Color)) return Color.Parse(value);
            if (type == typeof(Thickness)) return Thickness.Parse(value);
            if (type == typeof(GridLength)) return new GridLengthTypeConverter().ConvertFromInvariantString(value);
            if (type == typeof(ImageSource)) return (ImageSource)value;
            if (type == typeof(Font)) return Font.Parse(value);
            if (type == typeof(LayoutOptions) || type == typeof(Easing))
                return type.GetField(value, BindingFlags.Public | BindingFlags.Static).GetValue(null);
            return System.Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
        }
    }
}
