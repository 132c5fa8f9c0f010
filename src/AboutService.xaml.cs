/*
 * Shows the service section of the about box: a title plus up to two hyperlinks, filled from an
 * AboutServiceInfo. Link clicks go to hl_RequestNavigate, which opens the address outside the
 * application.
 */
using TouchBasedUI.Common;
using System;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Windows.Navigation;
using System.Diagnostics;

namespace TouchBasedUI
{
    /// <summary>
    /// Interaction logic for AboutService.xaml
    /// </summary>
    public partial class AboutService : UserControl, IComponentConnector
    {
        public AboutService()
        {
            InitializeComponent();
        }

        public AboutService(AboutServiceInfo info) : this()
        {
            if (info == null)
                throw new ArgumentNullException("info");

            this.tbService.Text = info.Title;
            // Each link is filled only when its address is not blank; otherwise the hyperlink
            // keeps its XAML values. A non-blank address that is not a valid absolute URI makes
            // new Uri throw here.
            if (String.IsNullOrWhiteSpace(info.SECServiceLink) == false)
            {
                this.hlBuySuppl.NavigateUri = new Uri(info.SECServiceLink);
                this.rBuySuppl.Text = info.SECServiceText;
            }
            if (String.IsNullOrWhiteSpace(info.SECWebSiteLink) == false)
            {
                this.hlSECWeb.NavigateUri = new Uri(info.SECWebSiteLink);
                this.rSECWeb.Text = info.SECWebSiteText;
            }
        }

        private void hl_RequestNavigate(object sender, RequestNavigateEventArgs e)
        {
            // UseShellExecute lets the shell open the absolute URI with its registered handler
            // instead of starting it as an executable.
            Process.Start(new ProcessStartInfo(e.Uri.AbsoluteUri) { UseShellExecute = true });
        }
    }
}
