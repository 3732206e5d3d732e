namespace NordaVo.Models
{
    /// <summary>
    /// Dynamic theme.
    /// </summary>
    public class DynamicTheme<T>
    {
        /// <summary>
        /// Gets or sets the light.
        /// </summary>
        public T Light { get; set; }
        /// <summary>
        /// Gets or sets the dark.
        /// </summary>
        public T Dark { get; set; }
    }
}
