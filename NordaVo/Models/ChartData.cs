using Microsoft.Maui.Graphics;
using SkiaSharp;
using SkiaSharp.Views.Maui;

namespace NordaVo.Models
{
    /// <summary>
    /// Chart data.
    /// </summary>
    public class ChartData
    {
        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="T:NordaVo.Models.ChartData"/> class.
        /// </summary>
        /// <param name="value">Value.</param>
        /// <param name="color">Color.</param>
        /// <param name="title">Title.</param>
        public ChartData(double value, Color color, string title = "")
        {
            // Title is empty, not null, when omitted.
            Title = title;
            Value = value;
            Color = color;
            // SKColor is computed once here from color. Both setters are private, so Color and
            // SKColor can't drift apart after construction.
            SKColor = color.ToSKColor();
        }
        #endregion

        #region Public Properties

        /// <summary>
        /// Gets the title.
        /// </summary>
        public string Title { get; private set; }
        /// <summary>
        /// Gets the value.
        /// </summary>
        public double Value { get; private set; }
        /// <summary>
        /// Gets the color.
        /// </summary>
        public Color Color { get; private set; }
        /// <summary>
        /// Gets the S K color.
        /// </summary>
        public SKColor SKColor { get; private set; } 
        #endregion
    }
}
