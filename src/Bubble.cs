/*
 * Shows a styled tooltip bubble beside its PlacementTarget, either on a fixed side and corner or,
 * in Auto mode, on one picked from where the target sits on its monitor's working area. Whenever
 * the bubble opens, resizes or gets a new BubblePlacement, SetBubblePosition calls
 * CalculatePlacement for the placement and a horizontal correction, then turns both into
 * HorizontalOffset and VerticalOffset using the target's and bubble's sizes. Both methods share
 * the combined shadow and notch margin, read once from the style in the constructor, and the
 * cached right-hand menu setting. While the bubble is loaded, a hook on the host window closes it
 * on a left button press there, and clearing PlacementTarget closes it as well.
 */
using Microsoft.Win32;
using System;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Threading;
using forms = System.Windows.Forms;
using drawing = System.Drawing;

namespace TouchBasedUI
{
    /// <summary>
    /// A ToolTip-based control that allows you to position a Bubble around any UI element 
    /// in 12 directions (i.e., TopLeft, TopCenter, TopRight, RightTop, RightCenter, etc...)   
    /// </summary>
    public class Bubble : ToolTip
    {
        /// <summary>
        /// Indicates the actual placement of the control once it is opened
        /// </summary>
        public BubblePlacements ActualPlacement
        {
            // Read-only to callers: CalculatePlacement writes it on every repositioning, from
            // BubblePlacement or from the Auto screen checks.
            get { return (BubblePlacements)GetValue(ActualPlacementProperty); }
            private set { SetValue(ActualPlacementProperty, value); }
        }
        private const string StyleFilePath = "Styles/BubbleStyle.xaml";
        /// <summary>
        /// Width of the style's left shadow margin plus its notch area margin; the placement math
        /// shifts by this amount so the bubble's body, not its outer margin, lines up with the
        /// target's edges.
        /// </summary>
        private readonly double tooltipOffset;

        public Bubble()
        {
            // The pack URI names the assembly that contains Bubble, so the style dictionary
            // resolves from that assembly even when the bubble is used from another one.
            string path = "/" + Assembly.GetExecutingAssembly().GetName().Name + ";component/"
                     + StyleFilePath;
            this.Resources.MergedDictionaries.Add(
                new ResourceDictionary() { Source = new Uri(path, UriKind.Relative) });

            // FindResource must come after the merged dictionary is added, because both margins
            // are defined there; it throws if either key is missing, and the cast needs Thickness
            // values.
            var shadowMargin = (Thickness)this.FindResource("ShadowMargin");
            var notchAreaMargin = (Thickness)this.FindResource("NotchAreaMargin");
            tooltipOffset = shadowMargin.Left + notchAreaMargin.Left;

            Loaded += Bubble_Loaded;
            Unloaded += Bubble_Unloaded;
            // Opened and SizeChanged both reposition, because ActualWidth and ActualHeight used by
            // the offsets are only right once the bubble has been laid out.
            Opened += (s, e) => SetBubblePosition();

            SizeChanged += (s, e) => SetBubblePosition();
        }

        /// <summary>
        /// Lets the bubble react when its PlacementTarget is changed or cleared, without a
        /// property descriptor that would keep every bubble alive.
        /// </summary>
        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);
            if (e.Property == PlacementTargetProperty)
                Bubble_PlacementTargetChanged(this, EventArgs.Empty);
        }

        public Bubble(object content) : this() { this.Content = content; }

        /// <summary>
        /// Identifies the BubblePlacement dependency property
        /// </summary>
        public static readonly DependencyProperty BubblePlacementProperty =
            DependencyProperty.Register("BubblePlacement", typeof(BubblePlacements), typeof(Bubble),
                new System.Windows.PropertyMetadata(BubblePlacements.Auto));

        /// <summary>
        /// Identifies the ActualPlacement dependency property
        /// </summary>
        public static readonly DependencyProperty ActualPlacementProperty =
            DependencyProperty.Register("ActualPlacement", typeof(BubblePlacements), typeof(Bubble),
                new System.Windows.PropertyMetadata(BubblePlacements.BottomLeft));

        /// <summary>
        /// Position Bubble around the specified target.
        /// If BubblePlacement is Auto (the default) the Bubble placement is set dynamically 
        /// depending on the placement target position on the screen.
        /// If a value is specified for BubblePlacement, the Bubble is set at the specified position, 
        /// relative to the placement target.
        /// </summary>
        public BubblePlacements BubblePlacement
        {
            get { return (BubblePlacements)GetValue(BubblePlacementProperty); }
            set
            {
                SetValue(BubblePlacementProperty, value);
                SetBubblePosition();
            }
        }

        /// <summary>
        /// Nudges HorizontalOffset to make the open bubble reposition, for example after its target
        /// moves. The sign alternates, so two calls go +0.00001 then -0.00001 and leave the offset
        /// where it began.
        /// </summary>
        public void UpdateBubbleLocation()
        {
            HorizontalOffset += _offsetFlag ? 0.00001 : -0.00001;
            _offsetFlag = !_offsetFlag;
        }

        private bool _offsetFlag;

        #region private members

        void Bubble_Loaded(object sender, RoutedEventArgs e)
        {
            // The hook listens to the host window's messages, so a left press anywhere in that
            // window reaches WndProc.
            Window window = Window.GetWindow(this);
            HwndSource source = PresentationSource.FromVisual(window) as HwndSource;
            source.AddHook(this.WndProc);
            hookedSource = source;
        }

        // The hook is removed when the bubble closes, and added again when it opens.
        private HwndSource hookedSource;

        void Bubble_Unloaded(object sender, RoutedEventArgs e)
        {
            if (hookedSource != null)
            {
                // Removing the hook on unload stops the window from calling into this bubble once
                // it has left the tree.
                hookedSource.RemoveHook(this.WndProc);
                hookedSource = null;
            }
        }

        private IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            const int WM_LBUTTONDOWN = 0x0201;

            if (msg == WM_LBUTTONDOWN)
            {
                // The message is not marked handled and zero is returned, so the window still
                // processes the click normally after the bubble closes.
                IsOpen = false;
            }
            return IntPtr.Zero;
        }

        void Bubble_PlacementTargetChanged(object sender, EventArgs e)
        {
            // A new non-null target leaves the bubble open; only clearing it closes the bubble.
            if (PlacementTarget == null)
                IsOpen = false;
        }

        /// <summary>
        /// Computes offsets for ActualPlacement, which CalculatePlacement has just set. Left and
        /// Right cases put the bubble beside the target: Top aligns it tooltipOffset above the
        /// target's top, Center centres it vertically, and Bottom aligns it tooltipOffset below the
        /// target's bottom. Top and Bottom cases put it above or below the target, with Left,
        /// Center and Right doing the same horizontally. Only the TopLeft, TopRight, BottomLeft and
        /// BottomRight cases apply the returned correction.
        /// </summary>
        private void SetBubblePosition()
        {
            const double delta = 0;

            double dpiAdjustment = CalculatePlacement();

            var tt = PlacementTarget as FrameworkElement;

            // Without a FrameworkElement target the offsets are left unchanged, though the
            // right-hand width shift below still applies.
            if (tt != null)
            {
                switch (ActualPlacement)
                {
                    case BubblePlacements.LeftTop:
                        HorizontalOffset = -this.ActualWidth;
                        VerticalOffset = -tooltipOffset;
                        break;
                    case BubblePlacements.LeftCenter:
                        HorizontalOffset = -this.ActualWidth;
                        VerticalOffset = tt.ActualHeight / 2 - this.ActualHeight / 2;
                        break;
                    case BubblePlacements.LeftBottom:
                        HorizontalOffset = -this.ActualWidth;
                        VerticalOffset = tt.ActualHeight - this.ActualHeight + tooltipOffset;
                        break;

                    case BubblePlacements.TopLeft:
                        HorizontalOffset = -tooltipOffset - delta + dpiAdjustment;
                        VerticalOffset = -this.ActualHeight;
                        break;
                    case BubblePlacements.TopCenter:
                        HorizontalOffset = tt.ActualWidth / 2 - this.ActualWidth / 2;
                        VerticalOffset = -this.ActualHeight;
                        break;
                    case BubblePlacements.TopRight:
                        HorizontalOffset = tt.ActualWidth - this.ActualWidth
                                         + tooltipOffset + delta + dpiAdjustment;
                        VerticalOffset = -this.ActualHeight;
                        break;

                    case BubblePlacements.RightTop:
                        HorizontalOffset = tt.ActualWidth;
                        VerticalOffset = -tooltipOffset;
                        break;
                    case BubblePlacements.RightCenter:
                        HorizontalOffset = tt.ActualWidth;
                        VerticalOffset = tt.ActualHeight / 2 - this.ActualHeight / 2;
                        break;
                    case BubblePlacements.RightBottom:
                        HorizontalOffset = tt.ActualWidth;
                        VerticalOffset = tt.ActualHeight - this.ActualHeight + tooltipOffset;
                        break;

                    case BubblePlacements.BottomLeft:
                        HorizontalOffset = -tooltipOffset - delta + dpiAdjustment;
                        VerticalOffset = tt.ActualHeight;
                        break;
                    case BubblePlacements.BottomCenter:
                        HorizontalOffset = tt.ActualWidth / 2 - this.ActualWidth / 2;
                        VerticalOffset = tt.ActualHeight;
                        break;
                    case BubblePlacements.BottomRight:
                        HorizontalOffset = tt.ActualWidth - this.ActualWidth
                                                + tooltipOffset + delta + dpiAdjustment;
                        VerticalOffset = tt.ActualHeight;
                        break;
                }
            }

            // Applies to every placement, adding the bubble's full width to whatever offset was
            // set above.
            if (IsRightHandMode)
                HorizontalOffset += this.ActualWidth;
        }

        /// <summary>
        /// Returns a horizontal correction in device-independent units and sets ActualPlacement. An
        /// explicit BubblePlacement wins and returns 0; otherwise the target's screen position
        /// decides. TransformFromDevice scales device pixels to device-independent units: at 150%
        /// scaling M11 is 96/144, about 0.667, so a 300-pixel distance becomes 200 units.
        /// </summary>
        private double CalculatePlacement()
        {
            double xScale = 1;
            double yScale = 1;

            var source = PresentationSource.FromVisual(this);

            if (source != null)
            {
                xScale = source.CompositionTarget.TransformFromDevice.M11;
                yScale = source.CompositionTarget.TransformFromDevice.M22;
            }

            if (BubblePlacement != BubblePlacements.Auto)
            {
                ActualPlacement = BubblePlacement;
                return 0;
            }

            // Default when the target fits: BottomRight for right-hand menus, BottomLeft
            // otherwise, with no correction.
            BubblePlacements bp = IsRightHandMode ? BubblePlacements.BottomRight
                                                  : BubblePlacements.BottomLeft;
            double dpiAdjustment = 0;
            var tt = PlacementTarget as FrameworkElement;
            if (tt != null)
            {
                // PointToScreen returns device pixels, so distances to the working area below are
                // multiplied by xScale or yScale, and the target size is divided by them to get
                // pixels.
                Point pt = tt.PointToScreen(new Point(0, 0));

                drawing.Point drawingPoint = new drawing.Point((int)pt.X, (int)pt.Y);
                drawing.Size drawingSize = new drawing.Size(
                    Convert.ToInt32(tt.ActualWidth / xScale),
                    Convert.ToInt32(tt.ActualHeight / yScale));
                drawing.Rectangle drawingRect = new drawing.Rectangle(drawingPoint, drawingSize);

                forms.Screen currentScreenByRect = GetScreenFromRect(drawingRect);
                forms.Screen currentScreenByPoint = GetScreenFromPoint(drawingPoint);

                // True when the centre of the target lies in one monitor's working area but its
                // top-left corner lies on another, that is, the target spans two monitors.
                bool notRightScreen = currentScreenByRect != null
                                      && !object.Equals(currentScreenByPoint, currentScreenByRect);

                bool currentScreenXOutside = true;

                if (IsRightHandMode)
                {
                    // Compares the target width plus the margin minus the bubble width with the
                    // gap from the working area's left edge to the target's left edge.
                    currentScreenXOutside = tt.ActualWidth + tooltipOffset - this.ActualWidth
                                            > (currentScreenByPoint.WorkingArea.X - pt.X) * xScale;

                    bool notScreenRightOutside = tt.ActualWidth + tooltipOffset
                                                    < ((currentScreenByPoint.WorkingArea.X
                                                          + currentScreenByPoint.WorkingArea.Width)
                                                          - pt.X) * xScale;

                    // When the target plus margin reaches past the working area's right edge, the
                    // result depends on whether the target spans two monitors.
                    if (notScreenRightOutside == false)
                    {
                        currentScreenXOutside = notRightScreen == false;

                        if (notRightScreen == false)
                        {
                            var area = currentScreenByPoint.WorkingArea;

                            // Negative correction that pulls the bubble left to end 1 unit inside
                            // the working area. Example: right edge 100 units from the target's
                            // left, target 95 wide, margin 10: 100 - 95 - 10 - 1 = -6.
                            dpiAdjustment = ((area.X + currentScreenByPoint.WorkingArea.Width) - pt.X) * xScale
                                                - tt.ActualWidth - tooltipOffset - 1;
                        }
                    }
                }
                else
                {
                    // True when the target's left edge is more than tooltipOffset to the right of
                    // the working area's left edge.
                    bool notScreenLeftOutside = -tooltipOffset
                                                    > (currentScreenByPoint.WorkingArea.X - pt.X) * xScale;

                    if (notScreenLeftOutside == false)
                    {
                        // Shifts right by the missing room. Example: margin 10, target 4 units
                        // from the left edge: 10 - 4 = 6, so a BottomLeft offset of -10 + 6 = -4
                        // puts the bubble on that edge.
                        dpiAdjustment = (tooltipOffset - (pt.X - currentScreenByPoint.WorkingArea.X) * xScale);
                    }

                    // True when the bubble, less the margin, fits between the target's left edge
                    // and the working area's right edge.
                    bool notScreenRightOutside = this.ActualWidth - tooltipOffset
                                                    < ((currentScreenByPoint.WorkingArea.X
                                                        + currentScreenByPoint.WorkingArea.Width)
                                                        - pt.X) * xScale;

                    if (notScreenRightOutside == false)
                    {
                        currentScreenXOutside = notRightScreen;

                        if (notRightScreen)
                        {
                            var area = currentScreenByRect.WorkingArea;

                            // For a target spanning two monitors the correction is taken from the
                            // working area containing the target's centre, measured from its left
                            // edge plus the margin.
                            dpiAdjustment = (area.X - pt.X) * xScale + tooltipOffset;
                        }
                    }
                }

                // True when the target height plus the bubble height, less the margin, fits
                // between the target's top and the working area's bottom, that is, when the bubble
                // fits below.
                bool currentScreenYOutside = tt.ActualHeight + this.ActualHeight - tooltipOffset
                                            < ((currentScreenByPoint.WorkingArea.Y
                                                + currentScreenByPoint.WorkingArea.Height) - pt.Y) * yScale;

                // With both flags false the bubble goes beside the target; with only the
                // horizontal flag false it stays below on the opposite corner; with only the
                // vertical flag false it goes beside on the other side. When both are true the
                // default chosen above stays.
                if (currentScreenXOutside == false && currentScreenYOutside == false)
                {
                    bp = IsRightHandMode ? BubblePlacements.LeftBottom : BubblePlacements.RightBottom;
                }
                else if (currentScreenXOutside == false)
                {
                    bp = IsRightHandMode ? BubblePlacements.BottomLeft : BubblePlacements.BottomRight;
                }
                else if (currentScreenYOutside == false)
                {
                    bp = IsRightHandMode ? BubblePlacements.RightBottom : BubblePlacements.LeftBottom;
                }
            }
            ActualPlacement = bp;
            return dpiAdjustment;
        }

        /// <summary>
        /// Reads the Windows MenuDropAlignment setting; a registry error, a missing value or a
        /// non-integer all give false, and only the value 1 gives true.
        /// </summary>
        private bool InitRightHandMode()
        {
            object key = null;
            try
            {
                key = Registry.GetValue("HKEY_CURRENT_USER\\Software\\Microsoft\\Windows NT\\CurrentVersion\\Windows",
                    "MenuDropAlignment", null);
            }
            catch
            {
            }

            int k = 0;
            return key != null && int.TryParse(key.ToString(), out k) && k == 1;
        }

        /// <summary>
        /// Tests full monitor bounds in order and takes the first match; a point on no monitor
        /// falls back to the primary screen, so the result is never null.
        /// </summary>
        private forms.Screen GetScreenFromPoint(drawing.Point point)
        {
            forms.Screen result = null;
            foreach (var screen in forms.Screen.AllScreens)
            {
                var testBounds = screen.Bounds;
                if (testBounds.Contains(point.X, point.Y))
                {
                    result = screen;
                    break;
                }
            }

            if (result == null)
            {
                result = forms.Screen.PrimaryScreen;
            }

            return result;
        }

        /// <summary>
        /// Tests the centre of the rectangle against working areas rather than bounds, and returns
        /// null when no working area holds it; the caller treats null as "not spanning monitors".
        /// </summary>
        private forms.Screen GetScreenFromRect(drawing.Rectangle rect)
        {
            forms.Screen result = null;
            foreach (var screen in forms.Screen.AllScreens)
            {
                var testBounds = screen.WorkingArea;
                if (testBounds.Contains(Convert.ToInt32(rect.X + rect.Width / 2d),
                        Convert.ToInt32(rect.Y + rect.Height / 2d)))
                {
                    result = screen;
                    break;
                }
            }

            return result;
        }

        private bool IsRightHandMode
        {
            // Reads the registry only on first use and caches the answer for the life of this
            // bubble, so a later change to the setting is not picked up.
            get { return _rightHand ?? (bool)(_rightHand = InitRightHandMode()); }
        }

        private bool? _rightHand = null;

        #endregion
    }
}
