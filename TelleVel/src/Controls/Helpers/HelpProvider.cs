using System.Linq;
using System.Windows;
using System.Windows.Input;
using GalaSoft.MvvmLight.Messaging;

namespace TelleVel.Controls.Helpers
{
    /// <summary>
    /// This class is our Open Help command registry. It allows anyone in the application to 
    /// attach help to a control with simple property settings. This class is a good starting
    /// point if you need to do more with your help registry.
    /// </summary>
    public static class HelpProvider
    {
        public static readonly DependencyProperty HelpTopicProperty;
        private const string HelpFileName = "help/pnds3.chm";

        /// <summary>
        /// Static constructor
        /// </summary>
        static HelpProvider()
        {
            // Register the attached property 
            HelpTopicProperty =
                DependencyProperty.RegisterAttached(
                    "HelpTopic",
                    typeof(string),
                    typeof(HelpProvider),
                    new PropertyMetadata(null, OnHelpIndexPropertyChanged));

            // Register the Show Help Command binding for all objects derived from FrameworkElement
            CommandManager.RegisterClassCommandBinding(
                typeof(FrameworkElement),
                new CommandBinding(ApplicationCommands.Help, ShowHelpExecuted, ShowHelpCanExecute));
        }

        public static string GetHelpTopic(DependencyObject obj)
        {
            return (string)obj.GetValue(HelpTopicProperty);
        }

        public static void SetHelpTopic(DependencyObject obj, string value)
        {
            obj.SetValue(HelpTopicProperty, value);
        }

        /// <summary>
        /// Static helper method to open the help file at its table of contents.
        /// </summary>
        public static void ShowHelpTableOfContents()
        {
            System.Windows.Forms.Help.ShowHelp(null, HelpFileName, System.Windows.Forms.HelpNavigator.TableOfContents);
        }

        /// <summary>
        /// Static helper method to request display of a help topic.
        /// </summary>
        /// <param name="helpTopic">Help topic expected by the Help file being loaded.</param>
        public static void ShowHelpTopic(string helpTopic)
        {
            if ((helpTopic != null) && (!string.IsNullOrEmpty(helpTopic)))
            {
                Messenger.Default.Send(new GalaSoft.MvvmLight.Messaging.NotificationMessage<string>(helpTopic, "ShowHelpByIndex"));
            }
        }

        /// <summary>
        /// Event handler for the Help Command execution check event.
        /// </summary>
        static void ShowHelpCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            FrameworkElement element = sender as FrameworkElement;
            if (GetHelpTopic(element) != null)
            {
                e.CanExecute = true;
            }
        }

        /// <summary>
        /// Event handler for the Help Command execution event.
        /// </summary>
        static void ShowHelpExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            HelpProvider.ShowHelpTopic(HelpProvider.GetHelpTopic(sender as FrameworkElement));
        }

        /// <summary>
        /// Invoked whenever the value of the attached help topic property has been updated.
        /// </summary>
        static void OnHelpIndexPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            DependencyObject element = e.NewValue as DependencyObject;
            if (element != null)
            {
                ShowHelpTopic(HelpProvider.GetHelpTopic(element));
            }
        }
    }
}
