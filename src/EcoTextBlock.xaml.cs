/*
 * A user control exposing Text, IsEco and EcoPosition as dependency properties; only EcoPosition
 * has code behind it, which swaps the control's template between two resources.
 */
using System.Windows;
using System.Windows.Controls;


namespace TouchBasedUI
{
    public partial class EcoTextBlock : UserControl
    {
        public static readonly DependencyProperty TextProperty =
            DependencyProperty.Register("Text",
                                        typeof(string),
                                        typeof(EcoTextBlock),
                                        new PropertyMetadata(""));
        
        public static readonly DependencyProperty IsEcoProperty =
            DependencyProperty.Register("IsEco",
                                        typeof (bool),
                                        typeof (EcoTextBlock),
                                        new PropertyMetadata(false));
        
        public static readonly DependencyProperty EcoPositionProperty =
			DependencyProperty.Register("EcoPosition",
										typeof (EcoPositions),
										typeof (EcoTextBlock),
										new PropertyMetadata(EcoPositions.Right, (d, e) => ((EcoTextBlock)d).UpdateEcoPosition()));

        public EcoTextBlock()
        {
            InitializeComponent();
        }

        public string Text
        {
            get { return (string) GetValue(TextProperty); }
            set { SetValue(TextProperty, value);}
        }

        public bool IsEco
        {
            get { return (bool) GetValue(IsEcoProperty); }
            set { SetValue(IsEcoProperty, value); }
        }
        
		/// <summary>
		/// FindResource looks up the resource key for Right or Top and assigns that template. The
		/// callback fires only when the value changes, so at the default Right this code installs
		/// no template.
		/// </summary>
		private void UpdateEcoPosition()
		{
			ControlTemplate template = (ControlTemplate)FindResource(EcoPosition == EcoPositions.Right ? "EcoRightTemplate" : "EcoTopTemplate");
			if (template != null)
			{
				Template = template;
			}
		}
        public EcoPositions EcoPosition
		{
			get { return (EcoPositions) GetValue(EcoPositionProperty); }
			// The change callback swaps the template, so markup, bindings and styles swap it too.
			set { SetValue(EcoPositionProperty, value); }
		}

		public enum EcoPositions { Top, Right }
	}
}
