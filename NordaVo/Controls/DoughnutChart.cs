/*
 * Draws a ring chart with SkiaSharp. Each ChartData entry becomes an arc whose share of 360
 * degrees equals its Value's share of the total. Arcs are drawn clockwise from the top in list
 * order, each in the entry's SKColor. Ring thickness is Stroke in view units, scaled to pixels.
 * Only replacing the ChartData list requests a redraw.
 */
using System.Runtime.CompilerServices;
using NordaVo.Models;
using SkiaSharp;
using SkiaSharp.Views.Maui;
using SkiaSharp.Views.Maui.Controls;

namespace NordaVo.Controls;

public class DoughnutChart : ContentView
{
    public static readonly BindableProperty StrokeProperty = BindableProperty.Create(
            nameof(Stroke),
            typeof(int),
            typeof(DoughnutChart),
            16,
            BindingMode.TwoWay);

    public static readonly BindableProperty ChartDataProperty = BindableProperty.Create(
        nameof(ChartData),
        typeof(List<ChartData>),
        typeof(DoughnutChart),
        null,
        BindingMode.TwoWay);

    public int Stroke
    {
        get => (int)GetValue(StrokeProperty);
        set => SetValue(StrokeProperty, value);
    }

    public List<ChartData> ChartData
    {
        get => (List<ChartData>)GetValue(ChartDataProperty);
        set => SetValue(ChartDataProperty, value);
    }

    public DoughnutChart()
    {
        var canvasView = new SKCanvasView();
        canvasView.PaintSurface += OnCanvasViewPaintSurface;
        Content = canvasView;
    }

    protected override void OnPropertyChanged([CallerMemberName] string propertyName = null)
    {
        base.OnPropertyChanged(propertyName);

        if (propertyName == ChartDataProperty.PropertyName)
        {
            ((SKCanvasView)Content).InvalidateSurface();
        }
    }

    private void OnCanvasViewPaintSurface(object sender, SKPaintSurfaceEventArgs args)
    {
        if (ChartData == null)
        {
            return;
        }

        SKImageInfo info = args.Info;
        SKSurface surface = args.Surface;
        SKCanvas canvas = surface.Canvas;
        canvas.Clear();

        // Pixels per view unit: a 600-pixel surface on a view 200 units wide gives 3, so a Stroke
        // of 16 draws 48 pixels thick.
        float currentScale = (float)((SKCanvasView)sender).Width;
        float pixelScale = info.Width / currentScale;
        float strokeWidth = pixelScale * Stroke;

        // -90 degrees points straight up, because Skia angles grow clockwise from the positive x
        // axis.
        float startAngle = -90;
        // The radius is pulled in by half the stroke so the thick arc stays on the canvas. For
        // 600x400 pixels with a 48-pixel stroke, the radius is 200-24=176.
        float radius = Math.Min(info.Width / 2, info.Height / 2) - strokeWidth / 2;
        SKPoint center = new SKPoint(info.Width / 2, info.Height / 2);
        SKRect rect = new SKRect(center.X - radius, center.Y - radius,
                                 center.X + radius, center.Y + radius);

        double totalValues = ChartData.Sum(item => item.Value);

        ChartData.ForEach(item =>
        {
            // A zero total gives every arc a sweep of 0 instead of dividing by zero.
            float sweepAngle = totalValues != 0 ? (float)(360 * item.Value / totalValues) : 0;
            using SKPath path = new SKPath();
            using SKPaint paint = new SKPaint
            {
                Style = SKPaintStyle.Stroke,
                StrokeWidth = strokeWidth,
                Color = item.SKColor
            };
            path.ArcTo(rect, startAngle, sweepAngle, true);

            canvas.Save();
            canvas.DrawPath(path, paint);
            canvas.Restore();

            startAngle += sweepAngle;
        });
    }
}
