/*
 * Base window for popup dialogs. It takes the application's PopupWindowStyle when that resource
 * exists, can be dragged with the left mouse button, and centres itself over an owning MainWindow
 * once its content has rendered. OnApplyTemplate looks up optional named template parts: it shows
 * or hides the help panel, bottom toolbar and cancel button from the Show properties, and wires
 * the buttons. Close and Cancel end the dialog with false. OK runs through a RelayCommand bound to
 * the virtual btn_OK_Execute and btn_OK_CanExecute, which subclasses can override.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using TouchBasedUI.Common;

namespace TouchBasedUI
{
    public class PopupWindow : Window
    {
        public static readonly DependencyProperty ShowHelpProperty =
            DependencyProperty.Register("ShowHelp", typeof(bool), typeof(PopupWindow), new PropertyMetadata(false));
        public static readonly DependencyProperty ShowCancelProperty =
            DependencyProperty.Register("ShowCancel", typeof(bool), typeof(PopupWindow), new PropertyMetadata(true));
        public static readonly DependencyProperty ShowBottomProperty =
            DependencyProperty.Register("ShowBottom", typeof(bool), typeof(PopupWindow), new PropertyMetadata(true));

        /// <summary>
        /// Template parts kept so ShowHelp can update the help panel after the template is applied;
        /// null when the template lacks them.
        /// </summary>
        UIElement _titleHelpPanel = null;
        UIElement _bottomToolbarPanel = null;

        public PopupWindow()
            : base()
        {
            var stl = (Style)Application.Current.TryFindResource("PopupWindowStyle");
            if (stl != null)
                this.Style = stl;

            // DragMove works only while the left button is held, which is why it is started from
            // this event.
            this.MouseLeftButtonDown += PopupWindow_MouseLeftButtonDown;
            // Positioning waits until content is rendered so Measure can size the window from its
            // filled content.
            this.ContentRendered += (s, e) =>
                {
                    SetWindowPosition();
                };
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            var el = this.GetTemplateChild("PART_Help");
            _titleHelpPanel = el as UIElement;
            if (_titleHelpPanel != null)
                _titleHelpPanel.Visibility = ShowHelp ? Visibility.Visible : Visibility.Collapsed;

            el = this.GetTemplateChild("PART_BottomToolbar");
            _bottomToolbarPanel = el as UIElement;
            if(_bottomToolbarPanel != null)
                _bottomToolbarPanel.Visibility = ShowBottom ? Visibility.Visible : Visibility.Collapsed;

            el = this.GetTemplateChild("PART_CloseButton");
            var btn = el as Button;
            if (btn != null)
                btn.Click += Button_Close_Click;

            el = this.GetTemplateChild("PART_Button_OK");
            btn = el as Button;
            if (btn != null)
            {
                btn.Command = new RelayCommand(o => btn_OK_Execute(),
                    o => btn_OK_CanExecute());
            }

            el = this.GetTemplateChild("PART_Button_Cancel");
            btn = el as Button;
            if (btn != null)
            {
                btn.Visibility = ShowCancel ? Visibility.Visible : Visibility.Collapsed;
                btn.Click += Button_Close_Click;
            }
        }

        /// <summary>
        /// Unlike ShowCancel and ShowBottom, a change here reaches the template part after
        /// OnApplyTemplate. It does so only through this setter, not through SetValue or a binding.
        /// </summary>
        public bool ShowHelp
        {
            get { return (bool)this.GetValue(ShowHelpProperty); }
            set
            {
                this.SetValue(ShowHelpProperty, value);
                if (_titleHelpPanel != null)
                    _titleHelpPanel.Visibility = value ? Visibility.Visible : Visibility.Collapsed;
            }
        }

        public bool ShowCancel
        {
            get { return (bool)this.GetValue(ShowCancelProperty); }
            set { this.SetValue(ShowCancelProperty, value); }
        }

        public bool ShowBottom
        {
            get { return (bool)this.GetValue(ShowBottomProperty); }
            set { this.SetValue(ShowBottomProperty, value); }
        }

        /// <summary>
        /// Centres over the owner only when it is a MainWindow, using the desired size from an
        /// unconstrained Measure. Example: an owner at Left 0 and 1000 wide with a popup 400 wide
        /// gives Left 300. When the details panel is absent or hidden, the popup shifts by half of
        /// DetailsPanelWidth: left for left-to-right, right for RTL. A width of 200 gives 200 or
        /// 400.
        /// </summary>
        private void SetWindowPosition()
        {
            MainWindow mw = this.Owner as MainWindow;
            if (mw != null)
            {
                this.Measure(new Size(Double.PositiveInfinity, Double.PositiveInfinity));
                this.WindowStartupLocation = WindowStartupLocation.Manual;
                this.Top = mw.Top + (mw.ActualHeight - this.DesiredSize.Height) / 2;
                double left = mw.Left + (mw.ActualWidth - this.DesiredSize.Width) / 2;
                if (mw.DetailsContainer == null ||
                    mw.DetailsContainer.Visible == false)
                {
                    var dpWidth = (double)this.FindResource("DetailsPanelWidth");
                    left += (mw.IsRTL ? 1 : -1) * dpWidth / 2;
                }
                this.Left = left;
            }
        }

        /// <summary>
        /// Ends the dialog with true. WPF allows setting DialogResult only on a window shown with
        /// ShowDialog and throws InvalidOperationException otherwise; the same holds for
        /// Button_Close_Click.
        /// </summary>
        protected virtual void btn_OK_Execute()
        {
            DialogResult = true;
        }

        protected virtual bool btn_OK_CanExecute()
        {
            return true;
        }

        void PopupWindow_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            this.DragMove();
        }

        void Button_Close_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }
    }
}
