/*
 * A ToggleButton drawn as a sliding switch whose template part Thumb sits at Canvas.Left 0 when
 * off. When on, it sits at the full travel, which is SwitchButtonWidth plus the two inner border
 * margins. OnApplyTemplate reads these measures and the template parts, then snaps the thumb to
 * the current state. A mouse or touch press on the thumb captures input, tracks moves through
 * DoDrag and ends in DoDrop, which either changes IsChecked or animates the thumb back. Each
 * IsChecked change runs a storyboard whose Completed handler fixes the final position, masks and
 * grids. A 150 ms timer tells a tap from a drag, and right-to-left layouts reverse the direction
 * tests.
 */
namespace TouchBasedUI
{
    using System;
    using System.ComponentModel;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using System.Windows.Input;
    using System.Windows.Media.Animation;
    using System.Windows.Threading;

    using TouchBasedUI.Common;

    public class TouchSwitcher : ToggleButton
    {
        /// <summary>
        /// Resolved against the executing assembly as a component path; an assembly named A gives
        /// /A;component/Styles/TouchSwitcherStyle.xaml.
        /// </summary>
        private const string StyleFilePath = "Styles/TouchSwitcherStyle.xaml";
        private const string InchStyle = "TouchInchSwitcherStyle";

        private FrameworkElement Root;
        private FrameworkElement Thumb;
        private FrameworkElement OnGrid;
        private FrameworkElement OffGrid;
        private FrameworkElement OnMask;
        private FrameworkElement OffMask;
        private readonly DispatcherTimer DispTimer;
        /// <summary>
        /// Set by the timer once a press lasts past 150 ms. DoDrop uses it to decide whether to
        /// release capture, and the touch-up handler uses it to recognise a tap.
        /// </summary>
        private bool _clickExpired;
        /// <summary>
        /// Stays false until the dispatcher reaches ContextIdle after construction; until then,
        /// state changes snap the thumb instead of animating it.
        /// </summary>
        private bool _loaded;
        /// <summary>
        /// Press position relative to the window, since positions are read with a null relative
        /// element.
        /// </summary>
        private Point _initPos;

        private Storyboard _onStrb;
        private Storyboard _offStrb;
        /// <summary>
        /// Marks that a press started on the thumb, and guards the move and up handlers until
        /// release.
        /// </summary>
        private bool _subscribed;

        private double _butWidth;
        private Thickness _butLeftMargin;
        private Thickness _butRightMargin;
        private Duration _duration;

        public TouchSwitcher()
        {
            string asmName = System.Reflection.Assembly.GetExecutingAssembly().GetName().Name;
            string styleFileUri = string.Format("/{0};component/{1}", asmName, StyleFilePath);
            // Merged into the control's own resources so that FindResource in OnApplyTemplate and
            // UseInchStyle can look in this dictionary.
            Resources.MergedDictionaries.Add(new ResourceDictionary { Source = new Uri(styleFileUri, UriKind.Relative) });

            DispTimer = new DispatcherTimer();
            DispTimer.Tick += DispTimer_Tick;
            DispTimer.Interval = new TimeSpan(0, 0, 0, 0, 150);

            this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.ContextIdle,
                (Action)(() =>
                {
                    _loaded = true;
                }));

            Checked += Switch_Checked;
            Unchecked += Switch_Unchecked;
        }

        public void UseInchStyle()
        {
            // If this style brings its own template, OnApplyTemplate runs again, rereading the
            // widths and margins and clearing the storyboards.
            Style = (Style)FindResource(InchStyle);
        }

        public override void OnApplyTemplate()
        {
            // In a designer the method returns before base.OnApplyTemplate, so no part is looked
            // up and every element field stays null.
            if (DesignerProperties.GetIsInDesignMode(new DependencyObject()))
                return;

            base.OnApplyTemplate();

            // FindResource throws if SwitchButtonWidth or SwitchingDuration cannot be found.
            _butWidth = (double)FindResource("SwitchButtonWidth");
            // Only OffBorder's right margin and OnBorder's left margin enter the travel; a missing
            // border counts as zero.
            var left = (System.Windows.Controls.Border)GetTemplateChild("OffBorder");

            if (left != null)
            {
                _butLeftMargin = left.Margin;
            }
            else
            {
                _butLeftMargin = new Thickness(0);
            }

            var right = (System.Windows.Controls.Border)GetTemplateChild("OnBorder");

            if (right != null)
            {
                _butRightMargin = right.Margin;
            }
            else
            {
                _butRightMargin = new Thickness(0);
            }

            _duration = (Duration)FindResource("SwitchingDuration");

            Root = GetTemplateChild("Root") as FrameworkElement;

            // The storyboards are built again for the new thumb and margins.
            _onStrb = _offStrb = null;

            Thumb = GetTemplateChild("Thumb") as FrameworkElement;
            if (Thumb != null)
            {
                Thumb.MouseLeftButtonDown += Thumb_PreviewMouseLeftButtonDown;
                Thumb.TouchDown += Thumb_PreviewTouchDown;
            }

            OnGrid = GetTemplateChild("OnGrid") as FrameworkElement;
            OffGrid = GetTemplateChild("OffGrid") as FrameworkElement;
            OnMask = GetTemplateChild("OnMask") as FrameworkElement;
            OffMask = GetTemplateChild("OffMask") as FrameworkElement;

            // Both masks are needed because the Completed handlers call SetMask; here the thumb is
            // placed without animation.
            if (OnMask != null && OffMask != null)
            {
                if (IsChecked == true)
                {
                    onStrb_Completed(this, new EventArgs());
                }
                else
                {
                    offStrb_Completed(this, new EventArgs());
                }
            }
        }

        /// <summary>
        /// Exactly one mask is visible: OnMask for true and OffMask for false.
        /// </summary>
        private void SetMask(bool state)
        {
            OnMask.Visibility = state ? Visibility.Visible : Visibility.Collapsed;
            OffMask.Visibility = state ? Visibility.Collapsed : Visibility.Visible;
        }

        /// <summary>
        /// Moves the thumb with the pointer. Travel is _butWidth plus the two inner margins, the
        /// same as the on position: width 40 with margins 4 and 4 gives 48. The thumb follows only
        /// while the offset is strictly between 0 and 48, and the masks flip once it passes 24.
        /// </summary>
        private void DoDrag(System.Windows.Point curPos)
        {
            if (!double.IsNaN(Root.ActualWidth))
            {
                // Because == binds tighter than ^, this reads (IsChecked == true) XOR IsRTL, and
                // dif measures leftward movement. In left-to-right with a checked switch and a
                // travel of 48, a press at x 100 with the pointer at 90 gives dif 10 and
                // Canvas.Left 38.
                if (IsChecked == true ^ IsRTL)
                {
                    var dif = _initPos.X - curPos.X;
                    if (dif > 0 && dif < _butWidth + (_butLeftMargin.Right + _butRightMargin.Left))
                    {
                        Canvas.SetLeft(Thumb, IsRTL ? dif : _butWidth + (_butLeftMargin.Right + _butRightMargin.Left) - dif);
                    }
                    // The comparison binds tighter than ^, so in right-to-left the outcome of dif
                    // exceeding half the travel is inverted.
                    if (dif > (_butWidth + (_butLeftMargin.Right + _butRightMargin.Left)) / 2 ^ IsRTL)
                    {
                        SetMask(false);
                    }
                    else
                    {
                        SetMask(true);
                    }
                }
                else
                {
                    // Here dif measures rightward movement; in left-to-right with an unchecked
                    // switch, a pointer 10 right of the press gives Canvas.Left 10.
                    var dif = curPos.X - _initPos.X;
                    if (dif > 0 && dif < _butWidth + (_butLeftMargin.Right + _butRightMargin.Left))
                    {
                        Canvas.SetLeft(Thumb, IsRTL ? _butWidth + (_butLeftMargin.Right + _butRightMargin.Left) - dif : dif);
                    }
                    if (dif > (_butWidth + (_butLeftMargin.Right + _butRightMargin.Left)) / 2 ^ IsRTL)
                    {
                        SetMask(true);
                    }
                    else
                    {
                        SetMask(false);
                    }
                }
            }
        }

        /// <summary>
        /// Decides the final state from the horizontal distance since the press, compared with half
        /// the travel.
        /// </summary>
        private void DoDrop(System.Windows.Point curPos)
        {
            DispTimer.Stop();

            var dif = curPos.X - _initPos.X;
            // Parsed as (dif > sign * travel / 2) XOR IsRTL, with sign -1 when (IsChecked == true)
            // XOR IsRTL. With a travel of 48 in left-to-right, a checked switch released 30 to the
            // left has dif -30, not above -24, so it turns off. Released 10 to the left, it stays
            // on and animates back. An unchecked switch needs dif above 24 to turn on.
            if (dif > (IsChecked == true ^ IsRTL ? -1 : 1) * (_butWidth + (_butLeftMargin.Right + _butRightMargin.Left)) / 2 ^ IsRTL)
            {
                if (IsChecked == true)
                {
                    OnAnimation();

                    // When the state stays the same and the press was short, capture is kept, so
                    // the ToggleButton's own mouse-up handling can still treat the press as a
                    // click.
                    if (_clickExpired)
                        Mouse.Capture(null);
                }
                else
                {
                    IsChecked = true;
                    Mouse.Capture(null);
                }
            }
            else
            {
                if (IsChecked == true)
                {
                    IsChecked = false;
                    Mouse.Capture(null);
                }
                else
                {
                    OffAnimation();

                    if (_clickExpired)
                        Mouse.Capture(null);
                }
            }

            // Reset so that the next press starts out as a tap.
            _clickExpired = false;
        }

        /// <summary>
        /// Before _loaded the thumb is placed directly; afterwards each change animates.
        /// </summary>
        private void Switch_Checked(object sender, RoutedEventArgs e)
        {
            if (_loaded)
            {
                OnAnimation();
            }
            else
            {
                onStrb_Completed(this, new EventArgs());
            }
        }

        private void Switch_Unchecked(object sender, RoutedEventArgs e)
        {
            if (_loaded)
            {
                OffAnimation();
            }
            else
            {
                offStrb_Completed(this, new EventArgs());
            }
        }

        /// <summary>
        /// The timer repeats until DoDrop stops it. OnGrid and OffGrid stay hidden during a long
        /// press until a storyboard Completed handler shows them again.
        /// </summary>
        private void DispTimer_Tick(object sender, EventArgs e)
        {
            _clickExpired = true;
            OnGrid.Visibility = Visibility.Collapsed;
            OffGrid.Visibility = Visibility.Collapsed;
        }
        
        /// <summary>
        /// Built once per template, since OnApplyTemplate clears it. The animation has only a To
        /// value, so it starts from wherever a drag left the thumb.
        /// </summary>
        private void OnAnimation()
        {
            if (_onStrb == null && Thumb != null)
            {
                _onStrb = new Storyboard();

                var animation = new DoubleAnimation(_butWidth + (_butLeftMargin.Right + _butRightMargin.Left), _duration);

                Storyboard.SetTarget(animation, Thumb);
                Storyboard.SetTargetProperty(animation, new PropertyPath("(Canvas.Left)"));
                _onStrb.Children.Add(animation);

                // With FillBehavior.Stop, Canvas.Left returns to its local value when the
                // animation ends. onStrb_Completed then sets that value, so later drag writes are
                // not hidden by a held animated value.
                _onStrb.FillBehavior = FillBehavior.Stop;
                _onStrb.Completed += onStrb_Completed;
            }

            if (_onStrb != null)
            {
                this.BeginStoryboard(_onStrb);
            }
        }

        private void OffAnimation()
        {
            if (_offStrb == null && Thumb != null)
            {
                _offStrb = new Storyboard();

                // Animates Canvas.Left to 0, the off position, with the same build-once and Stop
                // fill rules as the on storyboard.
                var animation = new DoubleAnimation(0, _duration);

                Storyboard.SetTarget(animation, Thumb);
                Storyboard.SetTargetProperty(animation, new PropertyPath("(Canvas.Left)"));
                _offStrb.Children.Add(animation);

                _offStrb.FillBehavior = FillBehavior.Stop;
                _offStrb.Completed += offStrb_Completed;
            }

            if (_offStrb != null)
            {
                this.BeginStoryboard(_offStrb);
            }
        }

        /// <summary>
        /// Fixes the thumb at full travel, shows the on mask and restores the grids hidden by the
        /// timer; it also serves to snap without animation.
        /// </summary>
        private void onStrb_Completed(object sender, EventArgs e)
        {
            if (Thumb == null)
                return;

            Canvas.SetLeft(Thumb, _butWidth + (_butLeftMargin.Right + _butRightMargin.Left));
            SetMask(true);
            OnGrid.Visibility = Visibility.Visible;
            OffGrid.Visibility = Visibility.Visible;
        }

        private void offStrb_Completed(object sender, EventArgs e)
        {
            if (Thumb == null)
                return;
            
            Canvas.SetLeft(Thumb, 0);
            SetMask(false);
            OnGrid.Visibility = Visibility.Visible;
            OffGrid.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// The move and up handlers go on the whole control and the mouse is captured, so dragging
        /// off the thumb is still tracked; the timer starts timing the press.
        /// </summary>
        private void Thumb_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            this.PreviewMouseLeftButtonUp += Thumb_PreviewMouseLeftButtonUp;
            this.PreviewMouseMove += Thumb_PreviewMouseMove;
            _subscribed = true;
            _initPos = Mouse.GetPosition(null);
            Mouse.Capture(this);

            DispTimer.Start();
        }

        private void Thumb_PreviewMouseMove(object sender, MouseEventArgs e)
        {
            if (_subscribed)
                DoDrag(Mouse.GetPosition(null));
        }

        private void Thumb_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (_subscribed)
            {
                DoDrop(Mouse.GetPosition(null));
                // Detached after each release, so the next press on the thumb attaches them
                // exactly once again.
                this.PreviewMouseLeftButtonUp -= Thumb_PreviewMouseLeftButtonUp;
                this.PreviewMouseMove -= Thumb_PreviewMouseMove;
                _subscribed = false;
            }
        }

        private void Thumb_PreviewTouchDown(object sender, TouchEventArgs e)
        {
            this.TouchUp += Thumb_PreviewTouchUp;
            this.TouchMove += Thumb_PreviewTouchMove;
            _subscribed = true;
            // The touch is captured by its device so that moves outside the control still arrive.
            _initPos = e.GetTouchPoint(null).Position;
            this.CaptureTouch(e.TouchDevice);

            DispTimer.Start();

            // Marked handled so WPF does not promote this touch to mouse input and run the mouse
            // handlers as well.
            e.Handled = true;
        }

        private void Thumb_PreviewTouchMove(object sender, TouchEventArgs e)
        {
            if (_subscribed)
            {
                DoDrag(e.TouchDevice.GetTouchPoint(null).Position);
                e.Handled = true;
            }
        }

        private void Thumb_PreviewTouchUp(object sender, TouchEventArgs e)
        {
            if (_subscribed)
            {
                // The touch is not promoted to a click, so a short tap that left the state alone
                // toggles here, as a mouse click does.
                bool tap = !_clickExpired;
                // Saved before DoDrop so that a state change made by the drop can be told apart
                // from an unchanged tap.
                bool? state = IsChecked;
                DoDrop(e.GetTouchPoint(null).Position);
                if (tap && IsChecked == state)
                    OnClick();
                this.TouchUp -= Thumb_PreviewTouchUp;
                this.TouchMove -= Thumb_PreviewTouchMove;
                _subscribed = false;
                e.Handled = true;
            }
        }

        // Return true if we are in RTL
        bool IsRTL
        {
            get
            {
                // Read on each access; without a language service, the layout counts as
                // left-to-right.
                var langService = this.GetLangService();
                return langService != null && langService.IsRTL;
            }
        }
    }
}
