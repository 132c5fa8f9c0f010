using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using TouchBasedUI.Common;

namespace TouchBasedUI
{
    /// <summary>
    /// Interaction logic for AboutLogo.xaml
    /// </summary>
    public partial class AboutLogo : UserControl
    {
        public AboutLogo()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Fills the text blocks once from info; later changes to info are not shown. The image is
        /// left as the markup sets it.
        /// </summary>
        public AboutLogo(AboutLogoInfo info) : this()
        {
            if (info == null)
                throw new ArgumentNullException("info");

            tbOEMName.Text = info.OEM;
            tbModelName.Text = info.PrinterModel;
            tbPrinterType.Text = info.PrinterType;
            tbVersion.Text = info.GetFormatedVersion();
            tbCopyright.Text = info.AboutCopyright;
        }
    }
}
