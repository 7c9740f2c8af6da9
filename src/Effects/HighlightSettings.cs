/*
 * Plain settable stroke width, start and end colours, and animation duration and easing, with no
 * checks.
 */
using System;
using Xamarin.Forms;

namespace QuanoVel
{
    public class HighlightSettings
    {
        public float StrokeWidth { get; set; }
        public Color StrokeStartColor { get; set; }
        public Color StrokeEndColor { get; set; }
        public TimeSpan AnimationDuration { get; set; }
        public Easing AnimationEasing { get; set; }
    }
}
