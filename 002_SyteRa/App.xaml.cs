using System.Windows;

namespace SyteRa
{
    /// <summary>
    /// Interaction logic for App.xaml; the app starts at the sign-in window.
    /// </summary>
    public partial class App : Application
    {
    }
}
