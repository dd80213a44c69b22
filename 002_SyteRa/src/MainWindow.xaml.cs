using System.Windows;

namespace SyteRa
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml, shown after a successful sign-in
    /// </summary>
    public partial class MainWindow : Window
    {
        public MainWindow()
        {
            InitializeComponent();
        }
    }
}
