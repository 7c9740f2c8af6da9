// Stand-in for SkiaSharp.Views.Forms: an SKCanvasView that draws through the real SkiaSharp on a surface of its size
// (two pixels a unit) when it has one, raising PaintSurface.
using System;
using SkiaSharp;
using Xamarin.Forms;

namespace SkiaSharp.Views.Forms
{
    public class SKPaintSurfaceEventArgs : EventArgs
    {
        public SKPaintSurfaceEventArgs(SKSurface surface, SKImageInfo info) { Surface = surface; Info = info; }
        public SKSurface Surface { get; }
        public SKImageInfo Info { get; }
    }

    public class SKCanvasView : View
    {
        const double Density = 2;
        public event EventHandler<SKPaintSurfaceEventArgs> PaintSurface;
        public SKSize CanvasSize => new SKSize((float)(Width * Density), (float)(Height * Density));

        public void InvalidateSurface()
        {
            if (Width <= 0 || Height <= 0) return;
            var info = new SKImageInfo((int)CanvasSize.Width, (int)CanvasSize.Height);
            using (var surface = SKSurface.Create(info))
                PaintSurface?.Invoke(this, new SKPaintSurfaceEventArgs(surface, info));
        }
    }

    public static class Extensions
    {
        public static SKColor ToSKColor(this Color color) =>
            new SKColor((byte)(color.R * 255), (byte)(color.G * 255), (byte)(color.B * 255), (byte)(color.A * 255));
    }
}
