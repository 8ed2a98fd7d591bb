using System.Linq;
using System.Windows;
using CommonServiceLocator;
using lanbenia.pnds.service.files;
using lanbenia.pnds.view.style.Themes;
using TelleVel.ViewModels;
using TelleVel.Views;

namespace TelleVel
{
    /// <summary>
    /// The program. Its resources hold the <see cref="ViewModelLocator"/> (key "Locator"), whose
    /// static constructor registers the services and view models. At start the theme last chosen is
    /// applied (the first saved theme when there is none), the main window is made the
    /// application's main window before anything asks for the dialog services, which take it as
    /// owner, and it is shown with the start-up assistant over it.
    /// </summary>
    public partial class App : Application
    {
        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);

            var locator = (ViewModelLocator)Resources["Locator"];

            string themeName = ServiceLocator.Current.GetInstance<RecentProjectsManagementService>().ThemeName;
            if (themeName == null || !Theme.ApplyTheme(themeName))
            {
                Theme.ApplyTheme(Theme.LoadThemes().First());
            }

            MainWindow = new MainWindow();
            MainWindow.DataContext = locator.Main;
            MainWindow.Show();

            locator.Main.StartUpAssistantCommand.Execute(null);
        }
    }
}
