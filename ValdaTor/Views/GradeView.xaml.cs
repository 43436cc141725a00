using System.Windows.Controls;

namespace ValdaTor.Views
{
	/// <summary>
	/// Interaction logic for GradeView.xaml
	/// </summary>
	public partial class GradeView : UserControl
	{
		public GradeView()
		{
			// Loads the markup layout; named elements stay null until this runs.
			this.InitializeComponent();
		}
	}
}
