/*
 * Draws a horizontal dashed line across the full width of a SkiaSharp canvas, in LineColor, which
 * is silver unless set.
 */
using SkiaSharp;
using SkiaSharp.Views.Maui;
using SkiaSharp.Views.Maui.Controls;

namespace NordaVo.Controls;

public class DashedLine : ContentView
{
    public static readonly BindableProperty LineColorProperty = BindableProperty.Create(
        nameof(LineColor),
        typeof(Color),
        typeof(DashedLine),
        Colors.Silver,
        BindingMode.TwoWay);

    public Color LineColor
    {
        get => (Color)GetValue(LineColorProperty);
        set => SetValue(LineColorProperty, value);
    }

    public DashedLine()
    {
        // The canvas is only 2 units tall. The 10-pixel stroke is centered on y 0, so only its
        // lower half falls inside the surface.
        var canvasView = new SKCanvasView()
        {
            HeightRequest = 2
        };
        canvasView.PaintSurface += OnCanvasViewPaintSurface;
        Content = canvasView;
    }

    private void OnCanvasViewPaintSurface(object sender, SKPaintSurfaceEventArgs args)
    {
        SKImageInfo info = args.Info;
        SKCanvas canvas = args.Surface.Canvas;

        canvas.Clear();
        // Dashes are 10 pixels on and 10 off. A phase of 10 starts the pattern at its off
        // interval, so the line begins with a gap.
        SKPaint paint = new SKPaint
        {
            Style = SKPaintStyle.Stroke,
            Color = LineColor.ToSKColor(),
            StrokeWidth = 10f,
            StrokeCap = SKStrokeCap.Butt,
            PathEffect = SKPathEffect.CreateDash([10f, 10f], 10),
        };
        using SKPath path = new SKPath();
        path.MoveTo(0, 0);
        path.LineTo(info.Width, 0);
        canvas.DrawPath(path, paint);
    }
}
