using System.Windows.Controls;

namespace TouchBasedUI.Details
{
    /// <summary>
    /// Interaction logic for DetailsEco.xaml
    /// </summary>
    public partial class DetailsEco : UserControl
    {
        /// <summary>
        /// Layout only: all eco controls are declared in XAML.
        /// </summary>
        public DetailsEco()
        {
            this.InitializeComponent();
        }
    }
}
