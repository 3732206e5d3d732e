// Stand-in for CommunityToolkit.Maui (not served by NuGet here): hiding the soft keyboard, which on this
// host means taking the focus from the entry.
using Microsoft.Maui;
using Microsoft.Maui.Controls;

namespace CommunityToolkit.Maui.Core.Platform
{
    /// <summary>
    /// The keyboard of a text input.
    /// </summary>
    public static class KeyboardExtensions
    {
        /// <summary>
        /// Hides the keyboard of the input; true when the input had the focus.
        /// </summary>
        public static Task<bool> HideKeyboardAsync(this ITextInput targetView, CancellationToken token)
        {
            if (targetView is not VisualElement element || !element.IsFocused)
            {
                return Task.FromResult(false);
            }

            element.Unfocus();
            return Task.FromResult(true);
        }
    }
}
