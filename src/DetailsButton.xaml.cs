/*
 * A user control showing a name in tbName; the string constructor sets it after
 * InitializeComponent, and the parameterless one keeps the markup text.
 */
using System.Windows;
using System.Windows.Controls;

namespace TouchBasedUI
{
    /// <summary>
    /// Interaction logic for DetailsButton.xaml
    /// </summary>
    public partial class DetailsButton : UserControl
    {
        public DetailsButton()
        {
            InitializeComponent();
        }

        public DetailsButton(string text)
        {
            InitializeComponent();
            tbName.Text = text;
        }
    }
}
