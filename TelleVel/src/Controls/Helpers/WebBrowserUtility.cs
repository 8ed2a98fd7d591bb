using System;
using System.Windows;
using System.Windows.Controls;

namespace TelleVel.Controls.Helpers
{
    /// <summary>
    /// Lets a view bind the address of a WebBrowser (BindableSource) and keeps the browser that was
    /// bound last, so the help view model can reach it.
    /// </summary>
    public static class WebBrowserUtility
    {
        public static readonly DependencyProperty BindableSourceProperty = DependencyProperty.RegisterAttached(
            "BindableSource", typeof(string), typeof(WebBrowserUtility), new UIPropertyMetadata(null, BindableSourcePropertyChanged));

        public static WebBrowser TheWebBrowser { get; set; }

        public static string GetBindableSource(DependencyObject obj) => (string)obj.GetValue(BindableSourceProperty);

        public static void SetBindableSource(DependencyObject obj, string value) => obj.SetValue(BindableSourceProperty, value);

        private static void BindableSourcePropertyChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            if (o is WebBrowser browser)
            {
                TheWebBrowser = browser;
                var uri = e.NewValue as string;
                browser.Source = string.IsNullOrEmpty(uri) ? null : new Uri(uri, UriKind.RelativeOrAbsolute);
            }
        }
    }
}
