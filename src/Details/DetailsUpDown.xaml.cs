using TouchBasedUI.Common;

namespace TouchBasedUI.Details
{
    /// <summary>
    /// Interaction logic for DetailsUpDown.xaml
    /// </summary>
    public partial class DetailsUpDown
    {
        /// <summary>
        /// Only loads the XAML. The control has no logic of its own.
        /// </summary>
        public DetailsUpDown()
        {
            InitializeComponent();
        }
    }
}
