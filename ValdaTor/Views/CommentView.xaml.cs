/*
 * Code-behind for the comment view; its constructor calls InitializeComponent, which loads the
 * XAML layout once and ignores later calls.
 */
using System.Windows;
using System.Windows.Automation;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Ink;
using System.Windows.Media.Animation;

namespace ValdaTor.Views
{
	/// <summary>
	/// CommentView.xaml 的交互逻辑
	/// </summary>
	public partial class CommentView : UserControl
	{
		public CommentView()
		{
			InitializeComponent();
		}
	}
}
