using System.Windows;
using PhotoFrame.Resources;

namespace PhotoFrame
{
    /// <summary>
    /// The class the plug-in creates; its start-up shows MainPage.
    /// </summary>
    public class App : Application
    {
        public Strings _ResourcesStrins = new Strings();

        public App()
        {
            this.Startup += this.Application_Startup;
        }

        private void Application_Startup(object sender, StartupEventArgs e)
        {
            this.RootVisual = new MainPage();
        }
    }
}
