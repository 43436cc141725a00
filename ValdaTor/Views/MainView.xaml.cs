/*
 * Code-behind for the home page window, whose constructor only loads its XAML layout.
 */
using System.Windows;

namespace ValdaTor.Views
{
    /// <summary>
    /// 首页
    /// </summary>
    public partial class MainView : Window
    {
        public MainView()
        {
            InitializeComponent();
        }
    }
}
