using System.Windows;
using System.Windows.Controls;

namespace SyteRa
{
    /// <summary>
    /// Interaction logic for CloseWindow.xaml
    /// </summary>
    public partial class CloseWindow : Window
    {
        /// <summary>
        /// Only loads the XAML; the window has no content or handlers.
        /// </summary>
        public CloseWindow()
        {
            InitializeComponent();
        }
    }
}
