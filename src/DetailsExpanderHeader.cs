using System.Windows.Controls;

namespace TouchBasedUI
{
	/// <summary>
	/// Interaction logic for DetailsExpanderHeader.xaml
	/// </summary>
	public partial class DetailsExpanderHeader : UserControl
	{
		/// <summary>
		/// This is the section header in DetailsContainer. Its text comes from the section's Tag.
		/// </summary>
		public DetailsExpanderHeader(string text)
		{
			
			this.InitializeComponent();
			this.tb.Text = text;
					
		}
	}
}
