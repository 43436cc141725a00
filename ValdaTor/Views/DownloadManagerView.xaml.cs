/*
 * Code-behind for the download manager view; the constructor loads its XAML layout.
 */
using System.Windows.Controls;

namespace ValdaTor.Views
{
	/// <summary>
	/// DownloadManagerView.xaml 的交互逻辑
	/// </summary>
	public partial class DownloadManagerView : UserControl
	{
		public DownloadManagerView()
		{
			InitializeComponent();
		}
	}
}
