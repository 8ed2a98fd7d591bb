/*
 * Holds the small WPF helpers for showing object access rights and picking tree templates. The two
 * ObjectAccess converters map the same four access states to a short label or to a theme brush.
 * Null or unknown input gives empty text or a transparent brush, and neither converts back. The
 * template selector picks a tree node template by view-model type.
 */
using System;
using System.Globalization;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using lanbenia.pnds.model.enums;
using lanbenia.pnds.view.style;
using TelleVel.Models.Helpers;
using TelleVel.Properties;
using TelleVel.ViewModels.ProjectTree;

namespace TelleVel.Converters
{
    public class AccessToStringConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Null gives empty text, so no label appears instead of a binding error.
            if (value == null) return string.Empty;

            if (value is ObjectAccess objectAccess)
            {
                switch (objectAccess)
                {
                    case ObjectAccess.NoAccess:
                        return Resources.AccessToStringConverter_Convert_N_A;
                    case ObjectAccess.ReadOnly:
                        return Resources.AccessToStringConverter_Convert_R;
                    case ObjectAccess.ReadWrite:
                        return Resources.AccessToStringConverter_Convert_R_W;
                    case ObjectAccess.WriteOnly:
                        return Resources.AccessToStringConverter_Convert_W;
                    // Enum values outside the four named states, such as combined or cast
                    // integers, show no label.
                    default:
                        return string.Empty;
                }
            }
            // Any value that isn't an ObjectAccess, including its underlying integer, also gives
            // empty text.
            return string.Empty;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }

    /// <summary>
    /// Colours the four access states with theme brushes. Null, non-enum and unnamed values fall
    /// back to Transparent, so nothing is drawn.
    /// </summary>
    public class AccessToBrushConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null) return Brushes.Transparent;

            if (value is ObjectAccess objectAccess)
            {
                switch (objectAccess)
                {
                    case ObjectAccess.NoAccess:
                        return GenericResources.ReferencePrimaryBrush;
                    case ObjectAccess.ReadOnly:
                        return GenericResources.ReferenceErrorBrush;
                    case ObjectAccess.ReadWrite:
                        return GenericResources.ReferenceSuccessBrush;
                    case ObjectAccess.WriteOnly:
                        return GenericResources.ReferenceHighlightBrush;
                    default:
                        return Brushes.Transparent;
                }
            }
            return Brushes.Transparent;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }

    public class LeafDataTemplateSelector : DataTemplateSelector
    {
        /// <summary>
        /// FindResource searches upward from the container and throws if the key isn't found, so
        /// both template keys must be reachable from where the tree is hosted.
        /// </summary>
        public override System.Windows.DataTemplate SelectTemplate(object item, System.Windows.DependencyObject container)
        {
            // The container must be a FrameworkElement, because that is where FindResource is
            // available. Items of any other view-model type get null.
            if (container is System.Windows.FrameworkElement frameworkElement && item != null)
            {
                if (item is ModulesGroupTreeViewModel)
                {
                    return frameworkElement.FindResource("ModulesGroupTemplate") as System.Windows.DataTemplate;
                }
                if (item is ModuleTreeViewModel)
                {
                    return frameworkElement.FindResource("ModulesTemplate") as System.Windows.DataTemplate;
                }
            }
            return null;
        }
    }
}
