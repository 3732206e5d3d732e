using System;
using Microsoft.Maui.Graphics;

namespace NordaVo.Models
{
    /// <summary>
    /// Calendar cell
    /// </summary>
    public class CalendarCell : BaseModel
    {
        #region Private Variables
        /// <summary>
        /// Only IsSelected and IsDisabled notify. Text, the color strings, the themes and
        /// FontFamily don't refresh bound views if changed after binding.
        /// </summary>
        private bool isSelected;
        private bool isDisabled;
        #endregion

        #region Custom Events
        /// <summary>
        /// Occurs when on selected change.
        /// </summary>
        public event EventHandler OnSelectionChanged;
        #endregion

        #region Public Properties
        /// <summary>
        /// Gets or sets the text.
        /// </summary>
        public string Text { get; set; }
        /// <summary>
        /// Gets or sets the text color.
        /// </summary>
        public string TextColor { get; set; }
        /// <summary>
        /// Gets or sets the color of the background.
        /// </summary>
        public string BackgroundColor { get; set; }
        /// <summary>
        /// Gets or sets the color of the border.
        /// </summary>
        public string BorderColor { get; set; }
        /// <summary>
        /// Gets or sets the text color theme.
        /// </summary>
        public DynamicTheme<Color> TextColorTheme { get; set; }
        /// <summary>
        /// Gets or sets the color of the background theme.
        /// </summary>
        public DynamicTheme<Color> BackgroundColorTheme { get; set; }
        /// <summary>
        /// Gets or sets the color of the border theme.
        /// </summary>
        public DynamicTheme<Color> BorderColorTheme { get; set; }
        /// <summary>
        /// Gets or sets the font family.
        /// </summary>
        public string FontFamily { get; set; }
        /// <summary>
        /// Gets or sets a value indicating whether this instance is indicate current date.
        /// </summary>
        public bool IsIndicateCurrentDate { get; set; }
        /// <summary>
        /// Gets or sets a value indicating whether this instance is selected.
        /// </summary>
        public bool IsSelected
        {
            get => isSelected;
            set
            {
                // The field is assigned before both notifications, so listeners read the new
                // value.
                isSelected = value;
                OnPropertyChanged(nameof(IsSelected));
                // Fires on every set, even with an unchanged value, and always after
                // PropertyChanged.
                OnSelectionChanged?.Invoke(this, new EventArgs());
            }
        } 
        /// <summary>
        /// Gets or sets a value indicating whether this instance is disabled.
        /// </summary>
        public bool IsDisabled
        {
            get => isDisabled;
            set
            {
                isDisabled = value;
                OnPropertyChanged(nameof(IsDisabled));
            }
        }
        #endregion

        #region Constructor
        /// <summary>
        /// Initializes a new instance of the <see cref="T:NordaVo.Models.CalendarCell"/> class.
        /// </summary>
        public CalendarCell()
        {

        }
        /// <summary>
        /// Initializes a new instance of the <see cref="T:NordaVo.Models.CalendarCell"/> class.
        /// </summary>
        /// <param name="text">Text.</param>
        /// <param name="txtLightColor">Text light color.</param>
        /// <param name="txtDarkColor">Text dark color.</param>
        /// <param name="bgdLightColor">Background light color.</param>
        /// <param name="bgdDarkColor">Background dark color.</param>
        /// <param name="bdrLightColor">Border light color.</param>
        /// <param name="bdrDarkColor">Border dark color.</param>
        public CalendarCell(string text, string txtLightColor = null, string txtDarkColor = null, string bgdLightColor = null, string bgdDarkColor = null, string bdrLightColor = null, string bdrDarkColor = null)
        {
            // The plain TextColor, BackgroundColor and BorderColor strings are not set here; only
            // the theme properties are filled.
            Text = text;
            // A theme is built only when at least one side of the pair is given. With both null
            // the theme property stays null, so readers must handle null.
            if (txtLightColor != null || txtDarkColor != null)
            {
                // A missing side becomes transparent. Light "#000000" with no dark gives Light
                // black and Dark Transparent.
                TextColorTheme = new DynamicTheme<Color>()
                {
                    Light = GetColor(txtLightColor),
                    Dark = GetColor(txtDarkColor)
                };
            }
            if (bgdLightColor != null || bgdDarkColor != null)
            {
                BackgroundColorTheme = new DynamicTheme<Color>()
                {
                    Light = GetColor(bgdLightColor),
                    Dark = GetColor(bgdDarkColor)
                };
            }
            if (bdrLightColor != null || bdrDarkColor != null)
            {
                BorderColorTheme = new DynamicTheme<Color>()
                {
                    Light = GetColor(bdrLightColor),
                    Dark = GetColor(bdrDarkColor)
                };
            }
        } 
        #endregion

        #region Methods
        /// <summary>
        /// Gets the color.
        /// </summary>
        /// <returns>The color.</returns>
        /// <param name="color">Color.</param>
        private static Color GetColor(string color)
        {
            // Null, empty or whitespace input yields Transparent without attempting a parse.
            if (string.IsNullOrWhiteSpace(color))
            {
                return Colors.Transparent;
            }
            // Color.FromArgb reads hex text in the form "#RRGGBB" or "#AARRGGBB".
            return Color.FromArgb(color);
        } 
        #endregion
    }
}
