/*
 * Base window for the touch UI: it sizes itself from resources, lets the user drag it from any
 * point, and hosts a details panel beside its main content. When the template is applied, it fixes
 * the window size from the main and details panel resources and looks up its close, minimize,
 * details and content parts. A details container given to SetDetailsPanel is placed into the
 * panel. Its visibility changes show or hide the adorner and shift the window back onto its
 * monitor. When the window starts from a splash window, the startup context's sync event moves it
 * onto the splash window's placement, corrected for margins and right-to-left layout.
 */
using System;
using System.Printing;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;
using TouchBasedUI.Common;
using AppUtils = TouchBasedUI.Common.Helpers;
using FormsApplication = System.Windows.Forms.Application;


namespace TouchBasedUI
{
    public class TouchWindow : Window
    {
        /// <summary>
        /// DeviceModel and IsFavoritesOpened are plain dependency properties with no change
        /// handlers in this class.
        /// </summary>
        public static readonly DependencyProperty DeviceModelProperty =
            DependencyProperty.Register("DeviceModel", typeof(string), typeof(TouchWindow), new PropertyMetadata());
        public static readonly DependencyProperty IsFavoritesOpenedProperty =
            DependencyProperty.Register("IsFavoritesOpened", typeof(bool), typeof(TouchWindow), new PropertyMetadata(false));

        public readonly BaseApplication.StartupContext startupContext;
        private Grid DetailsAdorner;
        private Grid DetailsPanel;

        private ContentPresenter contentPresenter;

        /// <summary>
        /// startupContext must not be null, since its sync event is subscribed here.
        /// </summary>
        public TouchWindow(BaseApplication.StartupContext startupContext)
        {
            this.startupContext     = startupContext;
            this.MouseLeftButtonDown += TouchWindow_MouseLeftButtonDown;
            startupContext.OnSyncWithSplashWindow += startupContext_OnSyncWithSplashWindow;
        }

        /// <summary>
        /// Layout is set here because it reads resources and Margin once the template is applied.
        /// Each template part is optional: a missing one leaves its field null, which the code that
        /// uses it checks.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            SetWindowLayout();

            var tp = this.GetTemplateChild("PART_CloseButton");
            var button = tp as System.Windows.Controls.Button;
            if (button != null)
                button.Click += Button_Close_Click;

            tp = this.GetTemplateChild("PART_MinimizeButton");
            button = tp as System.Windows.Controls.Button;
            if (button != null)
                button.Click += Button_Minimize_Click;

            tp = GetTemplateChild("DetailsAdorner");
            var grid = tp as Grid;
            if (grid != null)
                DetailsAdorner = grid;


            tp = GetTemplateChild("DetailsPanel");
            grid = tp as Grid;
            if (grid != null)
                DetailsPanel = grid;

            contentPresenter = GetTemplateChild("PART_ContentPresenter") as ContentPresenter;
        }

        protected virtual void switchToLegacyUIButton_Click(object sender, RoutedEventArgs e)
        {
        }

        public string DeviceModel
        {
            set
            {
                SetValue(DeviceModelProperty, value);
            }
            get
            {
                return (string)GetValue(DeviceModelProperty);
            }
        }

        public bool IsFavoritesOpened
        {
            set
            {
                SetValue(IsFavoritesOpenedProperty, value);
            }
            get
            {
                return (bool)GetValue(IsFavoritesOpenedProperty);
            }
        }

        /// <summary>
        /// The container currently wired to DetailsPanel_VisibleChanged; null until SetDetailsPanel
        /// receives one.
        /// </summary>
        public DetailsContainer DetailsContainer { get; private set; }

        /// <summary>
        /// False when no language service is attached to the window.
        /// </summary>
        public bool IsRTL
        {
            get
            {
                var langService = LocalizedExtension.GetLangService(this);
                return langService != null && langService.IsRTL;
            }
        }

        /// <summary>
        /// A null container is ignored. Otherwise the panel's children are replaced and the
        /// visibility handler moves from the previous container to the new one, so only the current
        /// container drives the adorner.
        /// </summary>
        public void SetDetailsPanel(DetailsContainer container)
        {
            if (container != null)
            {
                if (DetailsPanel != null)
                {
                    DetailsPanel.Children.Clear();
                    DetailsPanel.Children.Add(container);
                }

                if (DetailsContainer != null)
                    DetailsContainer.VisibleChanged -= DetailsPanel_VisibleChanged;

                DetailsContainer = container;
                DetailsContainer.VisibleChanged += DetailsPanel_VisibleChanged;
            }
        }

        private void startupContext_OnSyncWithSplashWindow(Common.WINDOWPLACEMENT placement)
        {
            // The shifts below are in WPF units, so they are scaled to device pixels before they
            // are taken from the placement.
            var source = PresentationSource.FromVisual(this);
            // TransformFromDevice maps device pixels to WPF units, for example 0.667 at 150%
            // scaling, so dividing by it gives pixels: a 20-unit margin becomes 30 pixels. Without
            // a presentation source the factor is 1.
            var coef_x = source != null ? source.CompositionTarget.TransformFromDevice.M11 : 1;
            var coef_y = source != null ? source.CompositionTarget.TransformFromDevice.M22 : 1;

            // In right-to-left layout the details panel sits left of the main panel, so the normal
            // position is also moved left by the panel's width.
            if (IsRTL)
            {
                double pWidth = (double)FindResource("DetailsPanelWidth");

                placement.rcNormalPosition.left -= (int)(pWidth / coef_x);
            }

            placement.ptMaxPosition.x -= (int)(Margin.Left / coef_x);
            placement.ptMaxPosition.y -= (int)(Margin.Top / coef_y);

            placement.rcNormalPosition.left -= (int)(Margin.Left / coef_x);
            placement.rcNormalPosition.top -= (int)(Margin.Top / coef_y);

            // The corrected pixel position is converted back to WPF units for Left and Top.
            Left = placement.rcNormalPosition.left * coef_x;
            Top = placement.rcNormalPosition.top * coef_y;

            // A minimized placement only minimizes after the move; any other show command restores
            // the normal state.
            if (placement.showCmd == WindowShowStyle.ShowMinimized)
            {
                WindowState = WindowState.Minimized;
                return;
            }

            WindowState = WindowState.Normal;
        }

        private void SetWindowLayout()
        {
            double mWidth = (double)FindResource("MainPanelWidth");
            double pWidth = (double)FindResource("DetailsPanelWidth");
            double mHeight = (double)FindResource("MainPanelHeight");

            // Width and height are pinned, with minimum, actual and maximum all equal to margins
            // plus panels. For example, margins of 10 and 10 with panels of 800 and 300 give 1120.
            MinWidth = Margin.Left + mWidth + pWidth + Margin.Right;
            MinHeight = Margin.Top + mHeight + Margin.Bottom;

            Width = MinWidth;
            Height = MinHeight;

            MaxWidth = Width;
            MaxHeight = Height;

            var workArea = SystemParameters.WorkArea;
            // When the main panel is taller than the work area, the height becomes the work area
            // height plus margins.
            if (mHeight > workArea.Height)
            {
                Height = MinHeight = MaxHeight = Margin.Top + workArea.Height + Margin.Bottom;
            }

            // A window started with a splash window is positioned later by
            // startupContext_OnSyncWithSplashWindow, and in speed launcher mode no position is set
            // here.
            if (startupContext.StartedWithSplashWindow)
                return;

            if (!startupContext.IsSpeedLauncherMode)
            {
                // Centers the main panel in the work area, minus the margin and, in right-to-left
                // layout, minus the details panel width. Example: width 1920, main 800 and margin
                // 10 give 550; in right-to-left with a 300 panel they give 250, floored at -300.
                // Top subtracts the margin after the floor at 0.
                Left = Math.Max((workArea.Width - mWidth) / 2 - (IsRTL ? pWidth : 0) - Margin.Left, IsRTL ? -pWidth: 0);
                Top = Math.Max((workArea.Height - mHeight) / 2, 0) - Margin.Top;
            }
        }

        /// <summary>
        /// Runs only when both the content presenter and the details container exist, and throws
        /// when the window has no handle yet. While the details are visible, it pulls the window
        /// back inside its monitor. In right-to-left layout the left edge moves to the monitor's
        /// left, otherwise the right edge moves to the monitor's right. Monitor pixels are
        /// converted to WPF units with the M11 factor.
        /// </summary>
        private void AdjustWindowLayout()
        {
            if (contentPresenter == null || DetailsContainer == null)
                return;

            var windowHandle = new WindowInteropHelper(this).Handle;
            if (windowHandle == IntPtr.Zero)
                throw new Exception("System.Windows.Interop.WindowInteropHelper.Handle is zero");

            var source = PresentationSource.FromVisual(this);
            if (source != null)
            {
                var monitorBounds = MonitorHelper.GetMonitorScreenBoundsFromWindow(windowHandle);

                if (!monitorBounds.IsEmpty && DetailsContainer.Visible)
                {
                    var coef = source.CompositionTarget.TransformFromDevice.M11;
                    if (IsRTL)
                    {
                        if (coef * monitorBounds.X > Left)
                            Left = coef * monitorBounds.X;
                    }
                    else
                    {
                        if (coef * (monitorBounds.X + monitorBounds.Width) < Left + this.ActualWidth)
                            Left = coef * (monitorBounds.X + monitorBounds.Width) - this.ActualWidth;
                    }
                }
            }
        }

        private void DetailsPanel_VisibleChanged(object sender, EventArgs e)
        {
            if (DetailsAdorner == null)
                return;

            // Follows Visible, because the container raises VisibleChanged on every assignment,
            // also when the value stays (the eco button shows a page of an open panel).
            DetailsAdorner.Visibility =
                DetailsContainer.Visible ? Visibility.Visible : Visibility.Collapsed;

            AdjustWindowLayout();
        }

        /// <summary>
        /// Any left press not handled by a child starts a window drag.
        /// </summary>
        private void TouchWindow_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            DragMove();
        }

        private void Button_Minimize_Click(object sender, RoutedEventArgs e)
        {
            // Minimizes through the native window handle with ShowWindow.
            WindowInteropHelper interopWindow = new WindowInteropHelper(this);
            WindowHelper.ShowWindow(
                interopWindow.Handle, WindowShowStyle.Minimize);
        }

        private void Button_Close_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
