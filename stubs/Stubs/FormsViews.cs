// Stand-in for Xamarin.Forms' views and layouts: their properties and events, without drawing or measuring.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Xamarin.Forms
{
    public class Span : BindableObject
    {
        public static readonly BindableProperty TextProperty = BindableProperty.Create(nameof(Text), typeof(string), typeof(Span), null);
        public static readonly BindableProperty TextColorProperty = BindableProperty.Create(nameof(TextColor), typeof(Color), typeof(Span), Color.Default);
        /// <summary>
        /// The default size is a fixed 14 here, as in Label, Button and InputView; Xamarin.Forms
        /// takes its default font size from the platform's Default named size.
        /// </summary>
        public static readonly BindableProperty FontSizeProperty = BindableProperty.Create(nameof(FontSize), typeof(double), typeof(Span), 14d);
        public static readonly BindableProperty FontAttributesProperty = BindableProperty.Create(nameof(FontAttributes), typeof(FontAttributes), typeof(Span), FontAttributes.None);
        public string Text { get => Get<string>(); set => Set(value); }
        public Color TextColor { get => Get(Color.Default); set => Set(value); }
        public double FontSize { get => Get(14d); set => Set(value); }
        public FontAttributes FontAttributes { get => Get(FontAttributes.None); set => Set(value); }
    }

    public class FormattedString
    {
        public IList<Span> Spans { get; } = new List<Span>();
        public override string ToString() => string.Concat(Spans.Select(s => s.Text));
    }

    public class Label : View
    {
        public static readonly BindableProperty TextProperty = BindableProperty.Create(nameof(Text), typeof(string), typeof(Label), null);
        public static readonly BindableProperty TextColorProperty = BindableProperty.Create(nameof(TextColor), typeof(Color), typeof(Label), Color.Default);
        public static readonly BindableProperty FontSizeProperty = BindableProperty.Create(nameof(FontSize), typeof(double), typeof(Label), 14d);
        public static readonly BindableProperty FontAttributesProperty = BindableProperty.Create(nameof(FontAttributes), typeof(FontAttributes), typeof(Label), FontAttributes.None);
        public static readonly BindableProperty FormattedTextProperty = BindableProperty.Create(nameof(FormattedText), typeof(FormattedString), typeof(Label), null);

        public string Text { get => Get<string>(); set => Set(value); }
        public Color TextColor { get => Get(Color.Default); set => Set(value); }
        public double FontSize { get => Get(14d); set => Set(value); }
        public FontAttributes FontAttributes { get => Get(FontAttributes.None); set => Set(value); }
        public FormattedString FormattedText { get => Get<FormattedString>(); set => Set(value); }
        public TextAlignment HorizontalTextAlignment { get => Get(TextAlignment.Start); set => Set(value); }
        public Thickness Padding { get => Get<Thickness>(); set => Set(value); }
        public TextDecorations TextDecorations { get => Get(TextDecorations.None); set => Set(value); }
        public Font Font { get => new Font { FontSize = FontSize, FontAttributes = FontAttributes }; set { FontSize = value.FontSize; FontAttributes = value.FontAttributes; } }
    }

    public class Button : View
    {
        public static readonly BindableProperty TextProperty = BindableProperty.Create(nameof(Text), typeof(string), typeof(Button), null);
        public static readonly BindableProperty TextColorProperty = BindableProperty.Create(nameof(TextColor), typeof(Color), typeof(Button), Color.Default);
        public static readonly BindableProperty FontSizeProperty = BindableProperty.Create(nameof(FontSize), typeof(double), typeof(Button), 14d);
        /// <summary>
        /// Both radii default to 0 here, while Xamarin.Forms' Button uses -1 to mean the platform's
        /// own radius.
        /// </summary>
        public static readonly BindableProperty BorderRadiusProperty = BindableProperty.Create(nameof(BorderRadius), typeof(int), typeof(Button), 0);
        public static readonly BindableProperty CornerRadiusProperty = BindableProperty.Create(nameof(CornerRadius), typeof(int), typeof(Button), 0);

        public string Text { get => Get<string>(); set => Set(value); }
        public Color TextColor { get => Get(Color.Default); set => Set(value); }
        public double FontSize { get => Get(14d); set => Set(value); }
        public int BorderRadius { get => Get(0); set => Set(value); }
        public int CornerRadius { get => Get(0); set => Set(value); }

        public event EventHandler Clicked, Pressed, Released;
        public void SendPressed() => Pressed?.Invoke(this, EventArgs.Empty);
        /// <summary>
        /// Only raises Clicked. Xamarin.Forms' Button also executes its Command, which this stub
        /// does not have.
        /// </summary>
        public void SendClicked() => Clicked?.Invoke(this, EventArgs.Empty);
        public void SendReleased() => Released?.Invoke(this, EventArgs.Empty);
    }

    public class ImageButton : View
    {
        public static readonly BindableProperty SourceProperty = BindableProperty.Create(nameof(Source), typeof(ImageSource), typeof(ImageButton), null);
        public ImageSource Source { get => Get<ImageSource>(); set => Set(value); }

        public event EventHandler Clicked, Pressed, Released;
        public void SendPressed() => Pressed?.Invoke(this, EventArgs.Empty);
        public void SendClicked() => Clicked?.Invoke(this, EventArgs.Empty);
        public void SendReleased() => Released?.Invoke(this, EventArgs.Empty);
    }

    public class Image : View
    {
        public static readonly BindableProperty SourceProperty = BindableProperty.Create(nameof(Source), typeof(ImageSource), typeof(Image), null);
        public static readonly BindableProperty AspectProperty = BindableProperty.Create(nameof(Aspect), typeof(Aspect), typeof(Image), Aspect.AspectFit);
        public ImageSource Source { get => Get<ImageSource>(); set => Set(value); }
        public Aspect Aspect { get => Get(Aspect.AspectFit); set => Set(value); }
    }

    public class BoxView : View { }

    /// <summary>Entry and SearchBar: setting Text raises TextChanged.</summary>
    public class InputView : View
    {
        public string Text
        {
            get => Get<string>();
            set
            {
                var old = Text;
                if (Set(value)) TextChanged?.Invoke(this, new TextChangedEventArgs(old, value));
            }
        }
        public string Placeholder { get => Get<string>(); set => Set(value); }
        public Color TextColor { get => Get(Color.Default); set => Set(value); }
        public double FontSize { get => Get(14d); set => Set(value); }
        public int MaxLength { get => Get(int.MaxValue); set => Set(value); }
        public TextAlignment HorizontalTextAlignment { get => Get(TextAlignment.Start); set => Set(value); }
        public event EventHandler<TextChangedEventArgs> TextChanged;
    }

    public class Entry : InputView { }

    public class SearchBar : InputView
    {
        public event EventHandler SearchButtonPressed;
        public void OnSearchButtonPressed() => SearchButtonPressed?.Invoke(this, EventArgs.Empty);
    }

    public abstract class Layout : View
    {
        public static readonly BindableProperty PaddingProperty = BindableProperty.Create(nameof(Padding), typeof(Thickness), typeof(Layout), default(Thickness));
        public static readonly BindableProperty IsClippedToBoundsProperty = BindableProperty.Create(nameof(IsClippedToBounds), typeof(bool), typeof(Layout), false);
        public Thickness Padding { get => Get<Thickness>(); set => Set(value); }
        public bool IsClippedToBounds { get => Get(false); set => Set(value); }
    }

    public class ContentView : Layout
    {
        public View Content { get => Get<View>(); set => Set(Adopt(value)); }
        public override IEnumerable<Element> LogicalChildren => new Element[] { Content };
    }

    public class Frame : ContentView
    {
        public static readonly BindableProperty BorderColorProperty = BindableProperty.Create(nameof(BorderColor), typeof(Color), typeof(Frame), Color.Default);
        public static readonly BindableProperty CornerRadiusProperty = BindableProperty.Create(nameof(CornerRadius), typeof(float), typeof(Frame), -1f);
        public static readonly BindableProperty HasShadowProperty = BindableProperty.Create(nameof(HasShadow), typeof(bool), typeof(Frame), true);
        public Color BorderColor { get => Get(Color.Default); set => Set(value); }
        public float CornerRadius { get => Get(-1f); set => Set(value); }
        public bool HasShadow { get => Get(true); set => Set(value); }
    }

    public class ScrollView : Layout
    {
        public static readonly BindableProperty OrientationProperty = BindableProperty.Create(nameof(Orientation), typeof(ScrollOrientation), typeof(ScrollView), ScrollOrientation.Vertical);
        public View Content { get => Get<View>(); set => Set(Adopt(value)); }
        public ScrollOrientation Orientation { get => Get(ScrollOrientation.Vertical); set => Set(value); }
        /// <summary>
        /// Read from Content's Bounds each time it is asked for; in Xamarin.Forms ContentSize is a
        /// bindable property that the layout pass sets.
        /// </summary>
        public Size ContentSize => Content?.Bounds.Size ?? default;
        public event EventHandler<ScrolledEventArgs> Scrolled;
        public override IEnumerable<Element> LogicalChildren => new Element[] { Content };

        public void SendScrolled(double x, double y)
        {
            // Only raises Scrolled. Xamarin.Forms' ScrollView also records the position in ScrollX
            // and ScrollY, which this stub lacks.
            Scrolled?.Invoke(this, new ScrolledEventArgs(x, y));
        }
    }

    /// <summary>A layout's children: adding one adopts it.</summary>
    public class ElementCollection<T> : IList<T> where T : Element
    {
        readonly List<T> items = new List<T>();
        readonly Element owner;
        internal ElementCollection(Element owner) { this.owner = owner; }

        public T this[int index] { get => items[index]; set => items[index] = owner.Adopt(value); }
        public int Count => items.Count;
        public bool IsReadOnly => false;
        public void Add(T item) => items.Add(owner.Adopt(item));
        public void Insert(int index, T item) => items.Insert(index, owner.Adopt(item));
        /// <summary>
        /// Clear, Remove and RemoveAt only drop items from the list, whereas Xamarin.Forms also
        /// detaches each removed child by setting its Parent to null.
        /// </summary>
        public void Clear() => items.Clear();
        public bool Contains(T item) => items.Contains(item);
        public void CopyTo(T[] array, int arrayIndex) => items.CopyTo(array, arrayIndex);
        public int IndexOf(T item) => items.IndexOf(item);
        public bool Remove(T item) => items.Remove(item);
        public void RemoveAt(int index) => items.RemoveAt(index);
        public IEnumerator<T> GetEnumerator() => items.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => items.GetEnumerator();
    }

    public abstract class Layout<T> : Layout where T : View
    {
        protected Layout() { Children = new ElementCollection<T>(this); }
        public virtual IList<T> Children { get; }
        public override IEnumerable<Element> LogicalChildren => Children;
    }

    public class StackLayout : Layout<View>
    {
        public static readonly BindableProperty OrientationProperty = BindableProperty.Create(nameof(Orientation), typeof(StackOrientation), typeof(StackLayout), StackOrientation.Vertical);
        public StackOrientation Orientation { get => Get(StackOrientation.Vertical); set => Set(value); }
        public double Spacing { get => Get(6d); set => Set(value); }
    }

    public class AbsoluteLayout : Layout<View>
    {
        public static readonly BindableProperty LayoutBoundsProperty = BindableProperty.CreateAttached("LayoutBounds", typeof(Rectangle), typeof(AbsoluteLayout), default(Rectangle));
        public static readonly BindableProperty LayoutFlagsProperty = BindableProperty.CreateAttached("LayoutFlags", typeof(AbsoluteLayoutFlags), typeof(AbsoluteLayout), AbsoluteLayoutFlags.None);
    }

    public class RowDefinition : BindableObject
    {
        public static readonly BindableProperty HeightProperty = BindableProperty.Create(nameof(Height), typeof(GridLength), typeof(RowDefinition), GridLength.Star);
        public GridLength Height { get => Get(GridLength.Star); set => Set(value); }
    }

    public class ColumnDefinition : BindableObject
    {
        public static readonly BindableProperty WidthProperty = BindableProperty.Create(nameof(Width), typeof(GridLength), typeof(ColumnDefinition), GridLength.Star);
        public GridLength Width { get => Get(GridLength.Star); set => Set(value); }
    }

    public class RowDefinitionCollection : List<RowDefinition> { }
    public class ColumnDefinitionCollection : List<ColumnDefinition> { }

    public class Grid : Layout<View>
    {
        public static readonly BindableProperty RowProperty = BindableProperty.CreateAttached("Row", typeof(int), typeof(Grid), 0);
        public static readonly BindableProperty ColumnProperty = BindableProperty.CreateAttached("Column", typeof(int), typeof(Grid), 0);
        public static readonly BindableProperty RowSpanProperty = BindableProperty.CreateAttached("RowSpan", typeof(int), typeof(Grid), 1);
        public static readonly BindableProperty ColumnSpanProperty = BindableProperty.CreateAttached("ColumnSpan", typeof(int), typeof(Grid), 1);
        public static readonly BindableProperty RowSpacingProperty = BindableProperty.Create(nameof(RowSpacing), typeof(double), typeof(Grid), 6d);
        public static readonly BindableProperty ColumnSpacingProperty = BindableProperty.Create(nameof(ColumnSpacing), typeof(double), typeof(Grid), 6d);

        public Grid() { Children = new GridChildren(this); }
        public new IGridList<View> Children { get; }
        public RowDefinitionCollection RowDefinitions { get; set; } = new RowDefinitionCollection();
        public ColumnDefinitionCollection ColumnDefinitions { get; set; } = new ColumnDefinitionCollection();
        public double RowSpacing { get => Get(6d); set => Set(value); }
        public double ColumnSpacing { get => Get(6d); set => Set(value); }
        public override IEnumerable<Element> LogicalChildren => Children;

        public static int GetRow(BindableObject bindable) => (int)bindable.GetValue(RowProperty);
        public static int GetColumn(BindableObject bindable) => (int)bindable.GetValue(ColumnProperty);
        public static void SetRow(BindableObject bindable, int value) => bindable.SetValue(RowProperty, value);
        public static void SetColumn(BindableObject bindable, int value) => bindable.SetValue(ColumnProperty, value);
        public static void SetColumnSpan(BindableObject bindable, int value) => bindable.SetValue(ColumnSpanProperty, value);

        public interface IGridList<T> : IList<T> where T : View
        {
            void Add(View view, int left, int top);
        }

        class GridChildren : ElementCollection<View>, IGridList<View>
        {
            internal GridChildren(Element owner) : base(owner) { }
            /// <summary>
            /// A negative left or top is stored as given; Xamarin.Forms' Grid throws
            /// ArgumentOutOfRangeException for it.
            /// </summary>
            public void Add(View view, int left, int top)
            {
                SetColumn(view, left);
                SetRow(view, top);
                Add(view);
            }
        }
    }
}
