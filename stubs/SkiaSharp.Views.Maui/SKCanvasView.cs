// Stand-in for SkiaSharp.Views.Maui (not served by NuGet here): a view that paints through SkiaSharp on a
// real surface of its own size whenever it is invalidated or resized.
using Microsoft.Maui.Controls;

namespace SkiaSharp.Views.Maui
{
    /// <summary>
    /// The surface a canvas view paints on, and its size.
    /// </summary>
    public class SKPaintSurfaceEventArgs : EventArgs
    {
        public SKPaintSurfaceEventArgs(SKSurface surface, SKImageInfo info)
        {
            Surface = surface;
            Info = info;
        }

        public SKSurface Surface { get; }

        public SKImageInfo Info { get; }
    }
}

namespace SkiaSharp.Views.Maui.Controls
{
    /// <summary>
    /// A view that raises PaintSurface with a SkiaSharp surface of its size, one pixel a unit.
    /// </summary>
    public class SKCanvasView : View
    {
        public SKCanvasView()
        {
            SizeChanged += (sender, e) => InvalidateSurface();
        }

        /// <summary>
        /// Occurs when the view paints its surface.
        /// </summary>
        public event EventHandler<SKPaintSurfaceEventArgs> PaintSurface;

        /// <summary>
        /// Paints the view again; a view that has no size yet has nothing to paint.
        /// </summary>
        public void InvalidateSurface()
        {
            if (Width <= 0 || Height <= 0)
            {
                return;
            }

            var info = new SKImageInfo((int)Math.Ceiling(Width), (int)Math.Ceiling(Height));
            using SKSurface surface = SKSurface.Create(info);
            PaintSurface?.Invoke(this, new SKPaintSurfaceEventArgs(surface, info));
            surface.Canvas.Flush();
        }
    }
}
