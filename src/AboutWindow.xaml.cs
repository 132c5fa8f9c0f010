/*
 * Hosts the about box in a PopupWindow. It adds the given elements to the content panel in
 * enumeration order, then applies the language service. A null sequence is rejected before
 * anything is added.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using TouchBasedUI.Common;

namespace TouchBasedUI
{
    /// <summary>
    /// Interaction logic for AboutWindow.xaml
    /// </summary>
    public partial class AboutWindow : PopupWindow
    {
        public AboutWindow() : base()
        {
            InitializeComponent();
        }

        public AboutWindow(IEnumerable<UIElement> els, LangService langService) 
            : this()
        {
            if (els == null) 
                throw new ArgumentNullException("els");

            foreach (var el in els)
                this.spContent.Children.Add(el);

            this.SetLangService(langService);
        }
    }
}
