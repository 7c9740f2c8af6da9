/*
 * Converts canvas pixel points, sizes and rectangles into SKCanvasView view units; the Rectangle
 * and Size overloads both route through the Point overload, which divides by the pixel-per-unit
 * ratio.
 */
using Xamarin.Forms;
using SkiaSharp;
using SkiaSharp.Views.Forms;
namespace QuanoVel
{
    static class SkiaSharpTools
    {
        public static Xamarin.Forms.Rectangle FromPixels(this SKCanvasView skCanvasView,
                                                Xamarin.Forms.Rectangle rc)
        {
            return new Xamarin.Forms.Rectangle(skCanvasView.FromPixels(rc.Location),
                                  skCanvasView.FromPixels(rc.Size));
        }

        public static Xamarin.Forms.Size FromPixels(this SKCanvasView skCanvasView,
                                                             Xamarin.Forms.Size rc)
        {
            // Width and height travel as a point's coordinates, so each axis gets its own scale.
            return (Xamarin.Forms.Size)skCanvasView.FromPixels(new Xamarin.Forms.Point(rc.Width, rc.Height));
        }
       
        public static Xamarin.Forms.Point FromPixels(this SKCanvasView skCanvasView,
                                                          Xamarin.Forms.Point pt)
        {
            // A CanvasSize width of 600 over a view Width of 200 gives 3, so pixel x 300 becomes
            // 100.
            double scaleX = skCanvasView.CanvasSize.Width / skCanvasView.Width;
            double scaleY = skCanvasView.CanvasSize.Height / skCanvasView.Height;

            return new Xamarin.Forms.Point(pt.X / scaleX, pt.Y / scaleY);
        }
    }
}
