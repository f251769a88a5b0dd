// Stands in for SkiaSharp.Views.Forms: the canvas view paints on a real SkiaSharp surface of its
// size (in pixels unless IgnorePixelScaling) when it is sized or invalidated.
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
        public event EventHandler<SKPaintSurfaceEventArgs> PaintSurface;

        public bool IgnorePixelScaling { get; set; }

        /// <summary>The size of the last surface painted, in pixels.</summary>
        public SKSize CanvasSize { get; private set; }

        public void InvalidateSurface()
        {
            if (Width <= 0 || Height <= 0)
                return;
            var scale = IgnorePixelScaling ? 1 : Bravatec.Stubs.Device.Density;
            var info = new SKImageInfo((int)Math.Ceiling(Width * scale), (int)Math.Ceiling(Height * scale));
            using (var surface = SKSurface.Create(info))
            {
                CanvasSize = info.Size;
                OnPaintSurface(new SKPaintSurfaceEventArgs(surface, info));
            }
        }

        protected virtual void OnPaintSurface(SKPaintSurfaceEventArgs e) => PaintSurface?.Invoke(this, e);

        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);
            InvalidateSurface();
        }
    }

    public static class Extensions
    {
        public static SKColor ToSKColor(this Color color) =>
            new SKColor((byte)(color.R * 255), (byte)(color.G * 255), (byte)(color.B * 255), (byte)(color.A * 255));
    }
}
