using System.Windows;
using System.Windows.Controls;

namespace ValdaTor.Views
{
    /// <summary>
    /// Interaction logic for HomeView.xaml
    /// </summary>
    public partial class HomeView : UserControl
    {
        public HomeView()
        {
            // Builds the XAML tree, including the ActiveItem host Caliburn.Micro binds by name.
            InitializeComponent();
        }
    }
}
