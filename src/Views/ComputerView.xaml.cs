using System.Windows;
using System.Windows.Controls;

namespace RetroUIStart.Views
{
	/// <summary>
	/// Interaction logic for ComputerView.xaml
	/// </summary>
	public partial class ComputerView : WrapPanel
	{
		/// <summary>
		/// Loads the panel and its cv_ListBox from ComputerView.xaml.
		/// </summary>
		public ComputerView()
		{
			InitializeComponent();
		}
	}
}
