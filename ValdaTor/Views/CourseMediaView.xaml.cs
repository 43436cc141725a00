/*
 * Code-behind for the course media view; the constructor loads its XAML layout.
 */
using System.Windows.Controls;

namespace ValdaTor.Views
{
	/// <summary>
	/// CourseMediaView.xaml 的交互逻辑
	/// </summary>
	public partial class CourseMediaView : UserControl
	{
		public CourseMediaView()
		{
			InitializeComponent();
		}
	}
}
