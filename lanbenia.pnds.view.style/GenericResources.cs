/*
 * Returns each reference brush by looking up its property name in the running application's
 * resources, where Theme.ApplyTheme puts theme brushes. When there is no application, or no brush
 * under that key, it builds the brush from the default theme's colour.
 */
using System.Windows;
using System.Windows.Media;
using lanbenia.pnds.view.style.Themes;

namespace lanbenia.pnds.view.style
{
    /// <summary>
    /// The reference brushes of the applied theme (the application's resources), or of the default theme before one is applied.
    /// </summary>
    public static class GenericResources
    {
        public static Brush ReferencePrimaryBrush => Get(nameof(ReferencePrimaryBrush));

        public static Brush ReferenceHighlightBrush => Get(nameof(ReferenceHighlightBrush));

        public static Brush ReferenceSuccessBrush => Get(nameof(ReferenceSuccessBrush));

        public static Brush ReferenceWarningBrush => Get(nameof(ReferenceWarningBrush));

        public static Brush ReferenceErrorBrush => Get(nameof(ReferenceErrorBrush));

        public static Brush ReferenceShadeBrush2 => Get(nameof(ReferenceShadeBrush2));

        public static Brush ReferenceShadeBrush3 => Get(nameof(ReferenceShadeBrush3));

        private static Brush Get(string key)
        {
            // The lookup also falls through to the default when the key holds something other than
            // a Brush.
            if (Application.Current?.TryFindResource(key) is Brush brush)
            {
                return brush;
            }

            // Every property's key is in DefaultColors. The fallback is built anew and frozen on
            // each call, so it cannot be changed and can be used on any thread.
            var fallback = new SolidColorBrush((Color)ColorConverter.ConvertFromString(Theme.DefaultColors[key]));
            fallback.Freeze();
            return fallback;
        }
    }
}
