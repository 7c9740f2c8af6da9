// Stand-in for Xamarin.Forms' value types, enums, styles and type converters.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace Xamarin.Forms
{
    public struct Color
    {
        /// <summary>
        /// Components are stored as given; Xamarin.Forms clamps each to the range 0 to 1.
        /// </summary>
        public Color(double r, double g, double b, double a) { R = r; G = g; B = b; A = a; IsDefault = false; }
        public Color(double r, double g, double b) : this(r, g, b, 1) { }
        public double R { get; }
        public double G { get; }
        public double B { get; }
        public double A { get; }
        public bool IsDefault { get; private set; }

        /// <summary>
        /// Default here has R, G, B and A of 0; in Xamarin.Forms they are -1.
        /// </summary>
        public static readonly Color Default = new Color { IsDefault = true };
        public static readonly Color Transparent = new Color(1, 1, 1, 0);
        public static readonly Color Black = FromHex("#000000");
        public static readonly Color White = FromHex("#FFFFFF");
        public static readonly Color Red = FromHex("#FF0000");
        public static readonly Color Green = FromHex("#008000");
        public static readonly Color Blue = FromHex("#0000FF");
        public static readonly Color DodgerBlue = FromHex("#1E90FF");

        static Color FromRgba(int r, int g, int b, int a) => new Color(r / 255.0, g / 255.0, b / 255.0, a / 255.0);

        public static Color FromHex(string hex)
        {
            hex = hex.TrimStart('#');
            // Three digits double each one, so "F80" reads as "FF8800"; a four-digit #ARGB form,
            // which Xamarin.Forms accepts, is read here as RGB with full alpha.
            if (hex.Length == 3) hex = string.Concat(hex.Select(c => new string(c, 2)));
            var v = uint.Parse(hex, NumberStyles.HexNumber);
            return hex.Length == 8
                ? FromRgba((int)(v >> 16) & 255, (int)(v >> 8) & 255, (int)v & 255, (int)(v >> 24))
                : FromRgba((int)(v >> 16) & 255, (int)(v >> 8) & 255, (int)v & 255, 255);
        }

        /// <summary>
        /// Opaque colours give six digits and others #AARRGGBB, e.g. red at alpha 0.5 gives
        /// "#80FF0000"; Xamarin.Forms' ToHex always gives eight digits, and its ToString does not
        /// return hex.
        /// </summary>
        public string ToHex() => IsDefault ? "default"
            : A >= 1 ? $"#{(int)Math.Round(R * 255):X2}{(int)Math.Round(G * 255):X2}{(int)Math.Round(B * 255):X2}"
            : $"#{(int)Math.Round(A * 255):X2}{(int)Math.Round(R * 255):X2}{(int)Math.Round(G * 255):X2}{(int)Math.Round(B * 255):X2}";

        public override string ToString() => ToHex();

        public static Color Parse(string value)
        {
            var field = typeof(Color).GetField(value.Trim(), System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Static);
            return field != null ? (Color)field.GetValue(null) : FromHex(value.Trim());
        }
    }

    public struct Thickness
    {
        public Thickness(double uniform) : this(uniform, uniform, uniform, uniform) { }
        public Thickness(double horizontal, double vertical) : this(horizontal, vertical, horizontal, vertical) { }
        public Thickness(double left, double top, double right, double bottom) { Left = left; Top = top; Right = right; Bottom = bottom; }
        public double Left { get; }
        public double Top { get; }
        public double Right { get; }
        public double Bottom { get; }

        public static Thickness Parse(string value)
        {
            var p = value.Split(',').Select(s => double.Parse(s, CultureInfo.InvariantCulture)).ToArray();
            return p.Length == 1 ? new Thickness(p[0]) : p.Length == 2 ? new Thickness(p[0], p[1]) : new Thickness(p[0], p[1], p[2], p[3]);
        }
    }

    public enum LayoutAlignment { Start, Center, End, Fill }

    public struct LayoutOptions
    {
        public LayoutOptions(LayoutAlignment alignment, bool expands) { Alignment = alignment; Expands = expands; }
        public LayoutAlignment Alignment { get; }
        public bool Expands { get; }
        public static readonly LayoutOptions Start = new LayoutOptions(LayoutAlignment.Start, false);
        public static readonly LayoutOptions Center = new LayoutOptions(LayoutAlignment.Center, false);
        public static readonly LayoutOptions End = new LayoutOptions(LayoutAlignment.End, false);
        public static readonly LayoutOptions Fill = new LayoutOptions(LayoutAlignment.Fill, false);
        public static readonly LayoutOptions StartAndExpand = new LayoutOptions(LayoutAlignment.Start, true);
        public static readonly LayoutOptions CenterAndExpand = new LayoutOptions(LayoutAlignment.Center, true);
        public static readonly LayoutOptions EndAndExpand = new LayoutOptions(LayoutAlignment.End, true);
        public static readonly LayoutOptions FillAndExpand = new LayoutOptions(LayoutAlignment.Fill, true);
    }

    public enum GridUnitType { Absolute, Star, Auto }

    public struct GridLength
    {
        public GridLength(double value, GridUnitType type = GridUnitType.Absolute) { Value = value; GridUnitType = type; }
        public double Value { get; }
        public GridUnitType GridUnitType { get; }
        public static readonly GridLength Auto = new GridLength(1, GridUnitType.Auto);
        public static readonly GridLength Star = new GridLength(1, GridUnitType.Star);
    }

    public struct Point
    {
        public Point(double x, double y) { X = x; Y = y; }
        public double X { get; set; }
        public double Y { get; set; }
        public static explicit operator Size(Point pt) => new Size(pt.X, pt.Y);
    }

    public struct Size
    {
        public Size(double width, double height) { Width = width; Height = height; }
        public double Width { get; set; }
        public double Height { get; set; }
        public static bool operator ==(Size a, Size b) => a.Width == b.Width && a.Height == b.Height;
        public static bool operator !=(Size a, Size b) => !(a == b);
        public override bool Equals(object obj) => obj is Size s && s == this;
        public override int GetHashCode() => (Width, Height).GetHashCode();
    }

    public struct Rectangle
    {
        public Rectangle(double x, double y, double width, double height) { X = x; Y = y; Width = width; Height = height; }
        public Rectangle(Point location, Size size) : this(location.X, location.Y, size.Width, size.Height) { }
        public double X { get; set; }
        public double Y { get; set; }
        public double Width { get; set; }
        public double Height { get; set; }
        public double Left => X;
        public double Top => Y;
        public double Right => X + Width;
        public double Bottom => Y + Height;
        public Point Location => new Point(X, Y);
        public Size Size => new Size(Width, Height);
    }

    public class Easing
    {
        readonly Func<double, double> ease;
        public Easing(Func<double, double> easingFunc) { ease = easingFunc; }
        public double Ease(double v) => ease(v);

        public static readonly Easing SinIn = new Easing(x => 1 - Math.Cos(x * Math.PI / 2));
        public static readonly Easing SinOut = new Easing(x => Math.Sin(x * Math.PI / 2));
        public static readonly Easing CubicInOut = new Easing(x => x < 0.5 ? 4 * x * x * x : Math.Pow(2 * x - 2, 3) / 2 + 1);
    }

    public enum NamedSize { Default, Micro, Small, Medium, Large, Body, Header, Title, Subtitle, Caption }
    [Flags] public enum FontAttributes { None = 0, Bold = 1, Italic = 2 }
    [Flags] public enum TextDecorations { None = 0, Underline = 1, Strikethrough = 2 }
    public enum TextAlignment { Start, Center, End }
    public enum StackOrientation { Vertical, Horizontal }
    public enum ScrollOrientation { Vertical, Horizontal, Both, Neither }
    public enum Aspect { AspectFit, AspectFill, Fill }
    public enum FlowDirection { MatchParent, LeftToRight, RightToLeft }
    [Flags] public enum AbsoluteLayoutFlags { None = 0, XProportional = 1, YProportional = 2, WidthProportional = 4, HeightProportional = 8, PositionProportional = 3, SizeProportional = 12, All = 15 }

    public struct Font
    {
        public double FontSize { get; set; }
        public FontAttributes FontAttributes { get; set; }

        public static Font Parse(string value)
        {
            var font = new Font { FontSize = Device.GetNamedSize(NamedSize.Default, typeof(Label)) };
            foreach (var part in value.Split(',').Select(p => p.Trim()))
                if (double.TryParse(part, NumberStyles.Float, CultureInfo.InvariantCulture, out var size)) font.FontSize = size;
                else font.FontAttributes |= (FontAttributes)Enum.Parse(typeof(FontAttributes), part);
            return font;
        }
    }

    public class ImageSource
    {
        /// <summary>
        /// Every string becomes a FileImageSource; Xamarin.Forms turns an absolute non-file URI
        /// into a UriImageSource.
        /// </summary>
        public static implicit operator ImageSource(string file) => file == null ? null : new FileImageSource { File = file };
    }

    public class FileImageSource : ImageSource
    {
        public string File { get; set; }
        public override string ToString() => File;
    }

    public class Setter
    {
        public BindableProperty Property { get; set; }
        public object Value { get; set; }
    }

    public class Style
    {
        public Style(Type targetType) { TargetType = targetType; }
        public Type TargetType { get; }
        public IList<Setter> Setters { get; } = new List<Setter>();
    }

    public class ResourceDictionary : Dictionary<string, object> { }

    public class TypeConverter
    {
        public virtual object ConvertFromInvariantString(string value) => value;
    }

    public class GridLengthTypeConverter : TypeConverter
    {
        public override object ConvertFromInvariantString(string value)
        {
            value = value.Trim();
            if (value.Equals("auto", StringComparison.OrdinalIgnoreCase)) return GridLength.Auto;
            if (value.EndsWith("*"))
                return new GridLength(value.Length == 1 ? 1 : double.Parse(value.TrimEnd('*'), CultureInfo.InvariantCulture), GridUnitType.Star);
            return new GridLength(double.Parse(value, CultureInfo.InvariantCulture));
        }
    }

    public class ImageSourceConverter : TypeConverter
    {
        public override object ConvertFromInvariantString(string value) => (ImageSource)value;
    }

    public class FontAttributesConverter : TypeConverter
    {
        public override object ConvertFromInvariantString(string value) =>
            value.Split(',').Aggregate(FontAttributes.None, (a, p) => a | (FontAttributes)Enum.Parse(typeof(FontAttributes), p.Trim()));
    }

    public class FlowDirectionConverter : TypeConverter
    {
        public override object ConvertFromInvariantString(string value) => Enum.Parse(typeof(FlowDirection), value.Trim());
    }
}
