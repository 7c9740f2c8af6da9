// Stand-in for Xamarin.Forms' core: bindable objects, the element tree, pages, navigation and Device.
// No rendering and no layout engine: properties hold values, events fire, navigation stacks pages.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows.Input;
using Stubs;

namespace Xamarin.Forms
{
    public class BindableProperty
    {
        public string PropertyName { get; private set; }
        public Type ReturnType { get; private set; }
        public Type DeclaringType { get; private set; }
        public object DefaultValue { get; private set; }
        public bool IsAttached { get; private set; }

        public static BindableProperty Create(string propertyName, Type returnType, Type declaringType, object defaultValue = null) =>
            new BindableProperty { PropertyName = propertyName, ReturnType = returnType, DeclaringType = declaringType, DefaultValue = defaultValue };

        public static BindableProperty CreateAttached(string propertyName, Type returnType, Type declaringType, object defaultValue) =>
            new BindableProperty { PropertyName = propertyName, ReturnType = returnType, DeclaringType = declaringType, DefaultValue = defaultValue, IsAttached = true };

        internal object Coerce(object value)
        {
            if (value == null || ReturnType.IsInstanceOfType(value)) return value;
            if (ReturnType.IsEnum) return Enum.ToObject(ReturnType, value);
            var implicitOp = ReturnType.GetMethods().FirstOrDefault(m => m.Name == "op_Implicit" && m.ReturnType == ReturnType
                && m.GetParameters()[0].ParameterType.IsInstanceOfType(value));
            if (implicitOp != null) return implicitOp.Invoke(null, new[] { value });
            return Convert.ChangeType(value, ReturnType, System.Globalization.CultureInfo.InvariantCulture);
        }
    }

    public class Binding
    {
        public Binding(string path) { Path = path; }
        public string Path { get; }
    }

    /// <summary>Values live in a dictionary by property name; CLR properties read and write it, and changes are announced.</summary>
    public class BindableObject : INotifyPropertyChanged
    {
        /// <summary>
        /// Xamarin.Forms keys stored values by the BindableProperty itself; this stub keys them by
        /// property name, so two properties with one name share a value.
        /// </summary>
        readonly Dictionary<string, object> values = new Dictionary<string, object>();
        readonly Dictionary<BindableProperty, Binding> bindings = new Dictionary<BindableProperty, Binding>();
        INotifyPropertyChanged boundSource;
        object bindingContext;

        public event PropertyChangedEventHandler PropertyChanged;

        protected T Get<T>(T fallback = default, [CallerMemberName] string name = null) =>
            values.TryGetValue(name, out var v) ? (T)v : fallback;

        protected bool Set(object value, [CallerMemberName] string name = null)
        {
            if (values.TryGetValue(name, out var old) && Equals(old, value)) return false;
            values[name] = value;
            OnPropertyChanged(name);
            return true;
        }

        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null) =>
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));

        PropertyInfo ClrProperty(BindableProperty property) => property.IsAttached ? null
            : GetType().GetProperty(property.PropertyName, BindingFlags.Public | BindingFlags.Instance);

        /// <summary>
        /// Unlike Xamarin.Forms, which writes the value store directly, this stub calls a writable
        /// public CLR property of the same name when one exists, so that setter's logic runs.
        /// </summary>
        public void SetValue(BindableProperty property, object value)
        {
            value = property.Coerce(value);
            var clr = ClrProperty(property);
            if (clr != null && clr.CanWrite) clr.SetValue(this, value);
            else Set(value, property.PropertyName);
        }

        /// <summary>
        /// When a CLR property exists its getter answers, so the getter's own fallback wins over
        /// DefaultValue, which only non-CLR and attached properties see; Xamarin.Forms returns
        /// DefaultValue for any unset property.
        /// </summary>
        public object GetValue(BindableProperty property)
        {
            var clr = ClrProperty(property);
            if (clr != null) return clr.GetValue(this);
            return values.TryGetValue(property.PropertyName, out var v) ? v : property.DefaultValue;
        }

        /// <summary>
        /// Xamarin.Forms passes a BindingContext on to child elements; here it stays on this object
        /// and only rebinds this object's own bindings.
        /// </summary>
        public object BindingContext
        {
            get => bindingContext;
            set { bindingContext = value; ApplyBindings(); }
        }

        public void SetBinding(BindableProperty property, Binding binding)
        {
            bindings[property] = binding;
            ApplyBindings();
        }

        void ApplyBindings()
        {
            if (boundSource != null) boundSource.PropertyChanged -= SourceChanged;
            boundSource = bindingContext as INotifyPropertyChanged;
            if (boundSource != null) boundSource.PropertyChanged += SourceChanged;
            foreach (var pair in bindings) Pull(pair.Key, pair.Value);
        }

        void SourceChanged(object sender, PropertyChangedEventArgs e)
        {
            foreach (var pair in bindings.Where(b => b.Value.Path == e.PropertyName).ToList()) Pull(pair.Key, pair.Value);
        }

        void Pull(BindableProperty target, Binding binding)
        {
            // The path is read as one property name, so a dotted path such as "A.B" finds nothing
            // and leaves the target unchanged, whereas Xamarin.Forms follows dotted paths.
            var source = bindingContext?.GetType().GetProperty(binding.Path);
            if (source != null) SetValue(target, source.GetValue(bindingContext));
        }
    }

    namespace Internals
    {
        public interface INameScope
        {
            object FindByName(string name);
            void RegisterName(string name, object scopedElement);
        }

        public class NameScope : INameScope
        {
            readonly Dictionary<string, object> names = new Dictionary<string, object>();
            static readonly ConditionalWeakTable<BindableObject, INameScope> scopes = new ConditionalWeakTable<BindableObject, INameScope>();

            public object FindByName(string name) => names.TryGetValue(name, out var o) ? o : null;
            /// <summary>
            /// A repeated name replaces the earlier entry; Xamarin.Forms throws ArgumentException
            /// instead.
            /// </summary>
            public void RegisterName(string name, object scopedElement) => names[name] = scopedElement;

            public static INameScope GetNameScope(BindableObject bindable) => scopes.TryGetValue(bindable, out var s) ? s : null;
            public static void SetNameScope(BindableObject bindable, INameScope value)
            {
                scopes.Remove(bindable);
                scopes.Add(bindable, value);
            }
        }
    }

    public static class NameScopeExtensions
    {
        public static T FindByName<T>(this Element element, string name)
        {
            for (var e = element; e != null; e = e.Parent)
            {
                var scope = Internals.NameScope.GetNameScope(e);
                if (scope != null) return (T)scope.FindByName(name);
            }
            return default;
        }
    }

    public class Element : BindableObject
    {
        public Element Parent { get; internal set; }
        public string StyleId { get; set; }

        /// <summary>The elements this one shows, in tree order.</summary>
        public virtual IEnumerable<Element> LogicalChildren => Enumerable.Empty<Element>();

        public IEnumerable<Element> Descendants() =>
            LogicalChildren.Where(c => c != null).SelectMany(c => new[] { c }.Concat(c.Descendants()));

        internal T Adopt<T>(T child) where T : Element
        {
            if (child != null) child.Parent = this;
            return child;
        }
    }

    public class FocusEventArgs : EventArgs
    {
        public FocusEventArgs(VisualElement visualElement, bool isFocused) { VisualElement = visualElement; IsFocused = isFocused; }
        public VisualElement VisualElement { get; }
        public bool IsFocused { get; }
    }

    public class VisualElement : Element
    {
        public static readonly BindableProperty BackgroundColorProperty = BindableProperty.Create(nameof(BackgroundColor), typeof(Color), typeof(VisualElement), Color.Default);
        public static readonly BindableProperty IsEnabledProperty = BindableProperty.Create(nameof(IsEnabled), typeof(bool), typeof(VisualElement), true);
        public static readonly BindableProperty IsVisibleProperty = BindableProperty.Create(nameof(IsVisible), typeof(bool), typeof(VisualElement), true);
        public static readonly BindableProperty OpacityProperty = BindableProperty.Create(nameof(Opacity), typeof(double), typeof(VisualElement), 1d);
        public static readonly BindableProperty WidthRequestProperty = BindableProperty.Create(nameof(WidthRequest), typeof(double), typeof(VisualElement), -1d);
        public static readonly BindableProperty HeightRequestProperty = BindableProperty.Create(nameof(HeightRequest), typeof(double), typeof(VisualElement), -1d);
        public static readonly BindableProperty TabIndexProperty = BindableProperty.Create(nameof(TabIndex), typeof(int), typeof(VisualElement), 0);
        public static readonly BindableProperty FlowDirectionProperty = BindableProperty.Create(nameof(FlowDirection), typeof(FlowDirection), typeof(VisualElement), FlowDirection.MatchParent);

        public Color BackgroundColor { get => Get(Color.Default); set => Set(value); }
        public bool IsEnabled { get => Get(true); set => Set(value); }
        public bool IsVisible { get => Get(true); set => Set(value); }
        public double Opacity { get => Get(1d); set => Set(value); }
        public double WidthRequest { get => Get(-1d); set => Set(value); }
        public double HeightRequest { get => Get(-1d); set => Set(value); }
        public int TabIndex { get => Get(0); set => Set(value); }
        public FlowDirection FlowDirection { get => Get(FlowDirection.MatchParent); set => Set(value); }
        public double Scale { get => Get(1d); set => Set(value); }
        public double Rotation { get => Get(0d); set => Set(value); }
        public double RotationY { get => Get(0d); set => Set(value); }
        public double TranslationX { get => Get(0d); set => Set(value); }
        public double TranslationY { get => Get(0d); set => Set(value); }

        public Style Style
        {
            get => Get<Style>();
            // Setters are applied once on assignment; replacing or clearing the style leaves
            // earlier values in place, whereas Xamarin.Forms unapplies the old style.
            set { Set(value); if (value != null) foreach (var setter in value.Setters) SetValue(setter.Property, setter.Value); }
        }

        public Rectangle Bounds { get; private set; }
        public double X => Bounds.X;
        public double Y => Bounds.Y;
        public double Width => Bounds.Width;
        public double Height => Bounds.Height;
        public event EventHandler SizeChanged;
        public event EventHandler<FocusEventArgs> Focused;

        /// <summary>Places the element (its position relative to its parent); nothing lays out by itself.</summary>
        public void Layout(Rectangle bounds)
        {
            var resized = bounds.Size != Bounds.Size;
            Bounds = bounds;
            if (resized) OnSizeChanged();
        }

        protected virtual void OnSizeChanged() => SizeChanged?.Invoke(this, EventArgs.Empty);

        /// <summary>
        /// Always raises Focused and returns true; Xamarin.Forms asks the platform and can return
        /// false.
        /// </summary>
        public bool Focus()
        {
            Focused?.Invoke(this, new FocusEventArgs(this, true));
            return true;
        }
    }

    public class View : VisualElement
    {
        public static readonly BindableProperty HorizontalOptionsProperty = BindableProperty.Create(nameof(HorizontalOptions), typeof(LayoutOptions), typeof(View), LayoutOptions.Fill);
        public static readonly BindableProperty VerticalOptionsProperty = BindableProperty.Create(nameof(VerticalOptions), typeof(LayoutOptions), typeof(View), LayoutOptions.Fill);
        public static readonly BindableProperty MarginProperty = BindableProperty.Create(nameof(Margin), typeof(Thickness), typeof(View), default(Thickness));

        public LayoutOptions HorizontalOptions { get => Get(LayoutOptions.Fill); set => Set(value); }
        public LayoutOptions VerticalOptions { get => Get(LayoutOptions.Fill); set => Set(value); }
        public Thickness Margin { get => Get<Thickness>(); set => Set(value); }
        public IList<IGestureRecognizer> GestureRecognizers { get; } = new List<IGestureRecognizer>();
    }

    public interface IGestureRecognizer { }

    public class TapGestureRecognizer : Element, IGestureRecognizer
    {
        public ICommand Command { get; set; }

        /// <summary>
        /// Only the command runs, with a null parameter; Xamarin.Forms also raises a Tapped event
        /// and passes CommandParameter.
        /// </summary>
        internal void SendTapped() => Command?.Execute(null);
    }

    public class Command : ICommand
    {
        readonly Action<object> execute;
        public Command(Action execute) { this.execute = _ => execute(); }
        public Command(Action<object> execute) { this.execute = execute; }
        public event EventHandler CanExecuteChanged;
        public bool CanExecute(object parameter) => true;
        public void Execute(object parameter) => execute(parameter);
    }

    public interface INavigation
    {
        Task PushModalAsync(Page page);
        Task PushModalAsync(Page page, bool animated);
        Task<Page> PopModalAsync();
        Task<Page> PopModalAsync(bool animated);
    }

    /// <summary>The app's one modal stack: a push covers the top page, a pop uncovers it.</summary>
    class ModalNavigation : INavigation
    {
        internal static readonly List<Page> Stack = new List<Page>();

        static Page Top => Stack.Count > 0 ? Stack[Stack.Count - 1] : Application.Current?.MainPage;

        public Task PushModalAsync(Page page) => PushModalAsync(page, true);
        /// <summary>
        /// The animated flag is ignored and the task is already complete when returned; in
        /// Xamarin.Forms it completes after the platform shows the page.
        /// </summary>
        public Task PushModalAsync(Page page, bool animated)
        {
            Top?.SendDisappearing();
            Stack.Add(page);
            page.SendAppearing();
            return Task.CompletedTask;
        }

        public Task<Page> PopModalAsync() => PopModalAsync(true);
        public Task<Page> PopModalAsync(bool animated)
        {
            if (Stack.Count == 0) return Task.FromException<Page>(new InvalidOperationException("PopModalAsync: the modal stack is empty"));
            var page = Top;
            Stack.RemoveAt(Stack.Count - 1);
            page.SendDisappearing();
            Top?.SendAppearing();
            return Task.FromResult(page);
        }
    }

    public class Page : VisualElement
    {
        public static readonly BindableProperty TitleProperty = BindableProperty.Create(nameof(Title), typeof(string), typeof(Page), null);
        public string Title { get => Get<string>(); set => Set(value); }
        public INavigation Navigation { get; } = new ModalNavigation();
        public ResourceDictionary Resources { get; set; } = new ResourceDictionary();

        protected virtual void OnAppearing() { }
        protected virtual void OnDisappearing() { }
        protected virtual bool OnBackButtonPressed() => false;
        public bool SendBackButtonPressed() => OnBackButtonPressed();

        public virtual void SendAppearing()
        {
            OnAppearing();
            foreach (var animation in Descendants().OfType<Lottie.Forms.AnimationView>().Where(a => a.AutoPlay).ToList()) animation.Play();
        }

        public virtual void SendDisappearing() => OnDisappearing();

        public Task DisplayAlert(string title, string message, string cancel) =>
            Phone.OpenAlert(new Alert(title, message, null, cancel));

        public async Task<bool> DisplayAlert(string title, string message, string accept, string cancel) =>
            await Phone.OpenAlert(new Alert(title, message, accept, cancel)) == accept;

        /// <summary>
        /// placeholder, maxLength and initialValue are ignored here; Xamarin.Forms applies them to
        /// the prompt's entry.
        /// </summary>
        public Task<string> DisplayPromptAsync(string title, string message, string accept = "OK", string cancel = "Cancel",
            string placeholder = null, int maxLength = -1, string initialValue = "") =>
            Phone.OpenAlert(new Alert(title, message, accept, cancel) { IsPrompt = true });
    }

    public class ContentPage : Page
    {
        public View Content { get => Get<View>(); set => Set(Adopt(value)); }
        public override IEnumerable<Element> LogicalChildren => new Element[] { Content };
    }

    public class CarouselPage : Page
    {
        public CarouselPage()
        {
            Children.CollectionChanged += (s, e) =>
            {
                foreach (var page in Children) Adopt(page);
                if (CurrentPage == null && Children.Count > 0) CurrentPage = Children[0];
            };
        }

        public ObservableCollection<ContentPage> Children { get; } = new ObservableCollection<ContentPage>();
        public ContentPage CurrentPage { get => Get<ContentPage>(); set => Set(value); }
        /// <summary>
        /// Only the current page counts as a logical child, so Descendants skips the others;
        /// Xamarin.Forms lists every child page.
        /// </summary>
        public override IEnumerable<Element> LogicalChildren => new Element[] { CurrentPage };
    }

    public class Application : Element
    {
        public Application() { Current = this; }
        public static Application Current { get; set; }
        public Page MainPage { get => Get<Page>(); set => Set(Adopt(value)); }
        public ResourceDictionary Resources { get; set; } = new ResourceDictionary();
        protected virtual void OnStart() { }
        public void SendStart() => OnStart();
    }

    public static class Device
    {
        public static void StartTimer(TimeSpan interval, Func<bool> callback) => UiLoop.StartTimer(interval.TotalSeconds, callback);
        public static void BeginInvokeOnMainThread(Action action) => UiLoop.Post(action);

        /// <summary>
        /// Fixed sizes for every platform, with targetElementType ignored; Xamarin.Forms asks the
        /// platform, so real sizes vary by device.
        /// </summary>
        public static double GetNamedSize(NamedSize size, Type targetElementType)
        {
            switch (size)
            {
                case NamedSize.Micro: return 10;
                case NamedSize.Small: return 14;
                case NamedSize.Medium: return 17;
                case NamedSize.Large: return 22;
                case NamedSize.Title: return 24;
                case NamedSize.Subtitle: return 16;
                case NamedSize.Caption: return 12;
                default: return 14;
            }
        }
    }

    public class ScrolledEventArgs : EventArgs
    {
        public ScrolledEventArgs(double x, double y) { ScrollX = x; ScrollY = y; }
        public double ScrollX { get; }
        public double ScrollY { get; }
    }

    public class TextChangedEventArgs : EventArgs
    {
        public TextChangedEventArgs(string oldTextValue, string newTextValue) { OldTextValue = oldTextValue; NewTextValue = newTextValue; }
        public string OldTextValue { get; }
        public string NewTextValue { get; }
    }

    /// <summary>View animations: the end value is set at once and the task finishes after the animation's length.</summary>
    public static class ViewExtensions
    {
        /// <summary>
        /// The easing argument of each caller is never used; as in Xamarin.Forms, a run that
        /// reaches its end gives false.
        /// </summary>
        static Task<bool> Animate(VisualElement view, uint length, Action apply)
        {
            apply();
            var done = new TaskCompletionSource<bool>();
            UiLoop.After(length / 1000.0, () => done.SetResult(false), settle: true);
            return done.Task;
        }

        public static Task<bool> ScaleTo(this VisualElement view, double scale, uint length = 250, Easing easing = null) =>
            Animate(view, length, () => view.Scale = scale);
        public static Task<bool> RelRotateTo(this VisualElement view, double drotation, uint length = 250, Easing easing = null) =>
            Animate(view, length, () => view.Rotation += drotation);
        public static Task<bool> RotateYTo(this VisualElement view, double rotation, uint length = 250, Easing easing = null) =>
            Animate(view, length, () => view.RotationY = rotation);
        public static Task<bool> TranslateTo(this VisualElement view, double x, double y, uint length = 250, Easing easing = null) =>
            Animate(view, length, () => { view.TranslationX = x; view.TranslationY = y; });
    }
}

namespace Xamarin.Forms.Xaml
{
    public enum XamlCompilationOptions { Skip = 1, Compile = 2 }

    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Module | AttributeTargets.Assembly)]
    public sealed class XamlCompilationAttribute : Attribute
    {
        public XamlCompilationAttribute(XamlCompilationOptions xamlCompilationOptions) { XamlCompilationOptions = xamlCompilationOptions; }
        public XamlCompilationOptions XamlCompilationOptions { get; set; }
    }
}
