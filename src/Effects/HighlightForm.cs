/*
 * Moves a gradient-stroked rectangle over a form. HighlightElement computes the chosen view's
 * bounds in canvas pixels; the first call jumps straight there, and later calls ease _current from
 * where it is toward the new bounds on a 16 ms timer that invalidates the canvas each tick. Draw,
 * called from the canvas's paint handler, strokes _current. Invalidate snaps to the element's
 * recomputed bounds. The timer callback runs on the UI thread and shares _from, _to, _current and
 * _moving with the other methods.
 */
using System;
using System.Diagnostics;
using SkiaSharp;
using SkiaSharp.Views.Forms;
using Xamarin.Forms;

namespace QuanoVel
{
    /// <summary>Draws a gradient stroke around the focused or tapped element of a form, moving from one element to the next.</summary>
    public class HighlightForm
    {
        private readonly HighlightSettings _settings;
        private View _element;
        private Rectangle _from;
        private Rectangle _to;
        private Rectangle _current;
        private Stopwatch _moving;

        public HighlightForm(HighlightSettings settings)
        {
            _settings = settings;
        }

        public void HighlightElement(View element, SKCanvasView canvasView, Layout<View> formLayout)
        {
            // A null _element means nothing has been highlighted yet, so the first call skips the
            // animation: _from would only hold the default rectangle at 0,0.
            bool first = _element == null;
            _element = element;
            _from = _current;
            _to = ElementRect(element, canvasView, formLayout);
            if (first)
            {
                _current = _to;
                canvasView.InvalidateSurface();
                return;
            }
            // Older timers read these same fields. A call during a move therefore restarts the
            // clock from the midway _current, and the old timers follow the new move and stop with
            // it.
            _moving = Stopwatch.StartNew();
            Device.StartTimer(TimeSpan.FromMilliseconds(16), () =>
            {
                // Example: with a 250 ms duration, 125 ms elapsed gives progress 0.5; if Ease
                // returns 0.5, an X going from 0 to 100 is drawn at 50. The cap at 1 makes the
                // last tick land exactly on _to.
                double progress = Math.Min(1, _moving.Elapsed.TotalMilliseconds / _settings.AnimationDuration.TotalMilliseconds);
                double eased = _settings.AnimationEasing.Ease(progress);
                _current = new Rectangle(
                    _from.X + (_to.X - _from.X) * eased,
                    _from.Y + (_to.Y - _from.Y) * eased,
                    _from.Width + (_to.Width - _from.Width) * eased,
                    _from.Height + (_to.Height - _from.Height) * eased);
                canvasView.InvalidateSurface();
                return progress < 1;
            });
        }

        public void Draw(SKCanvasView canvasView, SKCanvas canvas)
        {
            canvas.Clear();
            if (_element == null)
            {
                return;
            }
            var rect = new SKRect((float)_current.Left, (float)_current.Top, (float)_current.Right, (float)_current.Bottom);
            using (var paint = new SKPaint
            {
                Style = SKPaintStyle.Stroke,
                StrokeWidth = _settings.StrokeWidth,
                IsAntialias = true,
                Shader = SKShader.CreateLinearGradient(
                    new SKPoint(rect.Left, rect.Top),
                    new SKPoint(rect.Right, rect.Bottom),
                    new[] { _settings.StrokeStartColor.ToSKColor(), _settings.StrokeEndColor.ToSKColor() },
                    null,
                    SKShaderTileMode.Clamp)
            })
            {
                canvas.DrawRect(rect, paint);
            }
        }

        public void Invalidate(SKCanvasView canvasView, Layout<View> formLayout)
        {
            if (_element != null)
            {
                _current = _to = ElementRect(_element, canvasView, formLayout);
            }
            canvasView.InvalidateSurface();
        }

        /// <summary>The element's bounds relative to the form layout, in canvas pixels.</summary>
        private static Rectangle ElementRect(View element, SKCanvasView canvasView, Layout<View> formLayout)
        {
            // Summing each ancestor's X and Y up to formLayout gives the offset within the form.
            // If formLayout is not an ancestor the sum runs to the root, and an ancestor that is
            // not a VisualElement throws InvalidCastException.
            double x = 0, y = 0;
            for (Element e = element; e != null && e != formLayout; e = e.Parent)
            {
                x += ((VisualElement)e).X;
                y += ((VisualElement)e).Y;
            }
            // Converts units to pixels: a 720-pixel canvas 360 units wide gives 2; a zero Width
            // makes the scale infinite or NaN.
            double scaleX = canvasView.CanvasSize.Width / canvasView.Width;
            double scaleY = canvasView.CanvasSize.Height / canvasView.Height;
            return new Rectangle(x * scaleX, y * scaleY, element.Width * scaleX, element.Height * scaleY);
        }
    }
}
