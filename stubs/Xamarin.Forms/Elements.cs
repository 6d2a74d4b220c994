// Stand-in for the Xamarin.Forms package, which is not served here. It keeps the element tree and
// its values for the host (the example or a test) and draws nothing; layout-only values (margins,
// sizes, options) are kept as given. The host's input comes through Click, Tap, TapItem and Activate.
using System;
using System.Collections;
using System.Collections.Generic;

namespace Xamarin.Forms
{
    public class BindableProperty
    {
        BindableProperty(object defaultValue)
        {
            DefaultValue = defaultValue;
        }

        public object DefaultValue { get; }

        public static BindableProperty Create(string propertyName, Type returnType, Type declaringType, object defaultValue)
        {
            return new BindableProperty(defaultValue);
        }
    }

    public class BindableObject
    {
        readonly Dictionary<BindableProperty, object> _values = new Dictionary<BindableProperty, object>();
        object _bindingContext;

        // Layout-only values that no member here holds, by their XAML name.
        internal Dictionary<string, object> PlainValues { get; } = new Dictionary<string, object>();

        // The {Binding} of this element and of the elements that its XAML holds.
        internal List<Action<object>> Bindings { get; } = new List<Action<object>>();

        public object BindingContext
        {
            get { return _bindingContext; }
            set
            {
                _bindingContext = value;
                foreach (var apply in Bindings)
                {
                    apply(value);
                }
            }
        }

        public object GetValue(BindableProperty property)
        {
            return _values.TryGetValue(property, out var value) ? value : property.DefaultValue;
        }

        public void SetValue(BindableProperty property, object value)
        {
            _values[property] = value;
        }
    }

    public class VisualElement : BindableObject
    {
        Style _style;

        public bool IsVisible { get; set; } = true;

        public Style Style
        {
            get { return _style; }
            set
            {
                _style = value;
                value?.ApplyTo(this);
            }
        }
    }

    public class View : VisualElement
    {
        public IList<TapGestureRecognizer> GestureRecognizers { get; } = new List<TapGestureRecognizer>();
    }

    public class Label : View
    {
        public string Text { get; set; }
        public Color TextColor { get; set; } = Color.Default;
    }

    public class Button : View
    {
        public string Text { get; set; }
        public event EventHandler Clicked;

        public void Click()
        {
            Clicked?.Invoke(this, EventArgs.Empty);
        }
    }

    public class Image : View
    {
        public string Source { get; set; }
    }

    [ContentProperty("Children")]
    public class StackLayout : View
    {
        public IList<View> Children { get; } = new List<View>();
    }

    [ContentProperty("Content")]
    public class ScrollView : View
    {
        public View Content { get; set; }
    }

    public class WebView : View
    {
        public WebViewSource Source { get; set; }
    }

    public class WebViewSource
    {
    }

    public class HtmlWebViewSource : WebViewSource
    {
        public string Html { get; set; }
    }

    public class ListView : View
    {
        public IEnumerable ItemsSource { get; set; }
        public DataTemplate ItemTemplate { get; set; }
        public object SelectedItem { get; set; }
        public event EventHandler<ItemTappedEventArgs> ItemTapped;

        public void TapItem(object item)
        {
            SelectedItem = item;
            ItemTapped?.Invoke(this, new ItemTappedEventArgs(item));
        }
    }

    public class ItemTappedEventArgs : EventArgs
    {
        public ItemTappedEventArgs(object item)
        {
            Item = item;
        }

        public object Item { get; }
    }

    public class Cell : BindableObject
    {
    }

    [ContentProperty("View")]
    public class ViewCell : Cell
    {
        public View View { get; set; }
    }

    public class DataTemplate
    {
        readonly Func<object> _loadTemplate;

        public DataTemplate(Func<object> loadTemplate)
        {
            _loadTemplate = loadTemplate;
        }

        public object CreateContent()
        {
            return _loadTemplate();
        }
    }

    public class TapGestureRecognizer
    {
        public event EventHandler Tapped;

        public void Tap(View view)
        {
            Tapped?.Invoke(view, EventArgs.Empty);
        }
    }

    public class ToolbarItem
    {
        readonly Action _activated;

        public ToolbarItem(string text, string icon, Action activated)
        {
            Text = text;
            _activated = activated;
        }

        public string Text { get; }

        public void Activate()
        {
            _activated();
        }
    }

    public struct Color
    {
        public Color(double r, double g, double b, double a)
        {
            R = r;
            G = g;
            B = b;
            A = a;
        }

        public double R { get; }
        public double G { get; }
        public double B { get; }
        public double A { get; }

        // No colour of its own: the platform's.
        public static Color Default => default(Color);
        public static Color White => new Color(1, 1, 1, 1);

        public static Color FromRgba(double r, double g, double b, double a)
        {
            return new Color(r, g, b, a);
        }
    }

    [ContentProperty("Setters")]
    public class Style
    {
        public Type TargetType { get; set; }
        public IList<Setter> Setters { get; } = new List<Setter>();

        internal void ApplyTo(BindableObject target)
        {
            foreach (var setter in Setters)
            {
                Xaml.XamlLoader.SetMember(target, setter.Property, setter.Value, null);
            }
        }
    }

    public class Setter
    {
        public string Property { get; set; }
        public object Value { get; set; }
    }

    public class ResourceDictionary : Dictionary<string, object>
    {
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ContentPropertyAttribute : Attribute
    {
        public ContentPropertyAttribute(string name)
        {
            Name = name;
        }

        public string Name { get; }
    }

    public static class Device
    {
        public const string Android = "Android";
        public const string iOS = "iOS";

        // Set by the host, as a phone's platform does.
        public static string RuntimePlatform { get; set; }

        public static void BeginInvokeOnMainThread(Action action)
        {
            action();
        }
    }
}
