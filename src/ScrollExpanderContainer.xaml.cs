/*
 * Lays out header buttons, each paired with a content element, plus a list of fixed elements, as
 * one tall vertical stack. Headers are pinned to the top or bottom of a window-sized view so they
 * stay visible while the stack scrolls. The host supplies the view height and the scroll position,
 * as a percentage, through SetWindowHeight and SetOffsetPercentage. Header clicks are split into
 * single and double clicks by a timer set to the system double-click time. Either kind raises
 * NeedScrollTo with a fraction that GetRatioForDispl works out from desired heights, so a measure
 * pass must have run first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Threading;

namespace TouchBasedUI
{
    /// <summary>
    /// Interaction logic for ScrollExpanderContainer.xaml
    /// </summary>
    public partial class ScrollExpanderContainer : Panel
    {
        /// <summary>
        /// Fires once the double-click interval has passed after a first click; its Tick handler is
        /// attached only while a second click is awaited.
        /// </summary>
        DispatcherTimer timer = new DispatcherTimer();
        /// <summary>
        /// True from the first click until the timer fires or a double-click arrives; Key_Click
        /// uses it so the Tick handler is never attached twice.
        /// </summary>
        private bool IsWaitingSecondClick;
        private object clickedElement;
        /// <summary>
        /// Set by a double-click so that the next Click event is ignored.
        /// </summary>
        private bool doubleClicked;
        private int count;
        /// <summary>
        /// Each pair is a generated header Button and its content, in stack order from top to
        /// bottom.
        /// </summary>
        private List<KeyValuePair<Button, FrameworkElement>> Items;
        private List<FrameworkElement> FixedItems;

        public ScrollExpanderContainer(List<KeyValuePair<FrameworkElement, FrameworkElement>> items, List<FrameworkElement> topFixed)
        {
            if (items == null)
            {
                throw new ArgumentNullException("items");
            }

            if (topFixed == null)
            {
                throw new ArgumentNullException("topFixed");
            }
            
            this.InitializeComponent();
            // DoubleClickTime is in milliseconds, so the wait matches the system's double-click
            // setting.
            timer.Interval = new TimeSpan(0, 0, 0, 0, System.Windows.Forms.SystemInformation.DoubleClickTime);

            // Each supplied key becomes the Content of a new Button styled with the headerStyle
            // resource, and that Button is what gets laid out and clicked.
            Items = items.Select(el => new KeyValuePair<Button, FrameworkElement>(
                new Button() { Style = Resources["headerStyle"] as Style, Content = el.Key },
                el.Value)).ToList();

            // The raised ZIndex lets a header pinned over another section's content draw above it.
            // Each header is added just before its content, and the fixed items come last.
            Items.ForEach(el => { el.Key.SetValue(Panel.ZIndexProperty, 100); Children.Add(el.Key); Children.Add(el.Value); });
            FixedItems = new List<FrameworkElement>(topFixed);
            FixedItems.ForEach(el => { Children.Add(el); });

            Items.ForEach(el => { el.Key.Click += Key_Click; });

            Items.ForEach(el => { el.Key.MouseDoubleClick += Key_MouseDoubleClick; });
        }

        /// <summary>
        /// A single click is confirmed here, because no double-click stopped the wait first.
        /// </summary>
        void DoubleClickTimerHandler(object sender, EventArgs e)
        {
            if (IsWaitingSecondClick)
            {
                StopWaitSecondClick();
                // Only content heights above the clicked header are summed. With contents of 200
                // and 300 above it, displ is 500.
                var displ = Items.TakeWhile(el => !object.Equals(el.Key, clickedElement)).Sum(ee => ee.Value.DesiredSize.Height);
                CallNeedScrollTo(GetRatioForDispl(displ));
            }
        }

        /// <summary>
        /// Remembers the clicked header for DoubleClickTimerHandler.
        /// </summary>
        void WaitSecondClick(object sender)
        {
            clickedElement = sender;
            timer.Tick += DoubleClickTimerHandler;
            count++;
            IsWaitingSecondClick = true;
            timer.Start();
        }

        void StopWaitSecondClick()
        {
            IsWaitingSecondClick = false;
            timer.Tick -= DoubleClickTimerHandler;
            timer.Stop();
        }

        /// <summary>
        /// On a double-click the handler below runs before the Click for the second press, so the
        /// flag swallows that Click and resets itself.
        /// </summary>
        void Key_Click(object sender, RoutedEventArgs e)
        {
            if (doubleClicked)
            {
                doubleClicked = false;
                return;
            }
            if (!IsWaitingSecondClick)
            {
                WaitSecondClick(sender);
            }
        }

        /// <summary>
        /// Cancels any pending single-click scroll, then scrolls so the clicked section's content
        /// comes into view.
        /// </summary>
        void Key_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            StopWaitSecondClick();
            var elmnt = Items.FirstOrDefault(el => object.Equals(el.Key, sender));
            if (elmnt.Key != null && elmnt.Value != null)
            {
                var displ = Items.TakeWhile(el => !object.Equals(el.Key, sender)).Sum(ee => ee.Value.DesiredSize.Height + ee.Key.DesiredSize.Height);
                var headersAbove = Items.TakeWhile(el => !object.Equals(el.Key, sender)).Sum(ee => ee.Key.DesiredSize.Height);
                var valueHeight = elmnt.Value.DesiredSize.Height;
                // Headers are subtracted back out, leaving content above plus this content. With
                // sections (40 + 200) and (40 + 300) above and a content of 100, displ is 580,
                // headersAbove is 80 and displHeight is 600.
                var displHeight = displ - headersAbove + valueHeight;
                var posNeedToScroll = GetRatioForDispl(displHeight);
                // GetRatioForDispl clamps to the range 0 to 100, so this case means a fraction
                // above 1.
                if (posNeedToScroll < 0 || posNeedToScroll > 1)
                {
                    // Height of the headers after this section, which are the ones that can be
                    // stacked at the bottom of the view.
                    var sum = Items.SkipWhile(el => !object.Equals(el.Key, sender)).Skip(1).Sum(ee => ee.Key.DesiredSize.Height);

                    // Falls back to placing the section's end (below the fixed items, the sections
                    // above, its header and its content) just above the headers pinned at the
                    // bottom.
                    var displAbove = FixedItems.Sum(el => el.DesiredSize.Height) + displ + elmnt.Key.DesiredSize.Height + valueHeight + sum - windowHeight;
                    var posNeedToScrollAbove = GetRatioForDispl(displAbove);
                    if (posNeedToScrollAbove >= 0 && posNeedToScrollAbove <= 1)
                    {
                        posNeedToScroll = posNeedToScrollAbove;
                    }
                    
                    // offset is a percentage, so dividing by 100 matches the fraction from
                    // GetRatioForDispl. This branch only scrolls back, and the else branch only
                    // scrolls forward, so content already in view doesn't move.
                    if (posNeedToScroll < offset / 100)
                    {
                        CallNeedScrollTo(posNeedToScroll);
                    }
                }
                else
                {
                    // The forward scroll happens only when the target is beyond the current
                    // position.
                    if (posNeedToScroll > offset / 100)
                    {
                        CallNeedScrollTo(posNeedToScroll);
                    }
                }
            }
            // Set even when sender isn't one of the headers.
            doubleClicked = true;
        }

        /// <summary>
        /// Turns a pixel displacement into a fraction of the scroll range. With fixed items of 50,
        /// sections totalling 950 and a window of 400, the range is 600, and a displ of 300 gives
        /// 0.5.
        /// </summary>
        private double GetRatioForDispl(double displ)
        {
            double fixedHeight = FixedItems.Sum(el => el.DesiredSize.Height);
            double height = Items.Sum(el => el.Key.DesiredSize.Height + el.Value.DesiredSize.Height);
            height += fixedHeight;
            var scrollRange = height - windowHeight;
            // A zero range would divide by zero. A negative range, with content shorter than the
            // window, yields a negative value that the next line lifts to 0.
            double expectedPos = scrollRange == 0 ? 0 : displ / scrollRange;
            expectedPos = Math.Max(expectedPos, 0);
            // The cap of 100 is the same bound NeedScrollToEventArgs checks, so values from here
            // never make it throw.
            expectedPos = Math.Min(expectedPos, 100);
            return expectedPos;
        }

        /// <summary>
        /// Sums content heights before the content equal to itm. An itm that isn't found sums every
        /// content, and null gives 0.
        /// </summary>
        public double GetRatio(object itm)
        {
            if (itm == null)
            {
                return 0;
            }
            var displ = Items.TakeWhile(el => !object.Equals(el.Value, itm)).Sum(ee => ee.Value.DesiredSize.Height);
            return GetRatioForDispl(displ);
        }

        public event EventHandler<NeedScrollToEventArgs> NeedScrollTo;

        private void CallNeedScrollTo(double val)
        {
            NeedScrollToEventArgs e = new NeedScrollToEventArgs(val);
            // The delegate is read once, so the null check and the call use the same value.
            var handler = NeedScrollTo;

            if (handler != null)
            {
                handler(this, e);
            }
        }

        /// <summary>
        /// Both stay 0 until their setters are called. offset is a percentage from 0 to 100, not
        /// pixels.
        /// </summary>
        double windowHeight, offset;
        /// <summary>
        /// Rejects negative and NaN heights, then invalidates layout so pinned headers are
        /// repositioned for the new view.
        /// </summary>
        public void SetWindowHeight(double height)
        {
            if (height < 0 || double.IsNaN(height))
            {
                throw new ArgumentOutOfRangeException("height", height, "out of range");
            }
            windowHeight = height;
            InvalidateMeasure();
            InvalidateArrange();
        }

        public void SetOffsetPercentage(double perc)
        {
            if (perc < 0 || perc > 100 )
            {
                throw new ArgumentOutOfRangeException("perc",perc,"out of range");
            }
            offset = perc;
            InvalidateMeasure();
            InvalidateArrange();
        }

        /// <summary>
        /// Stacks every header, content and fixed item at the given width with unlimited height.
        /// The result is the full height, not the window height.
        /// </summary>
        protected override Size MeasureOverride(Size constraint)
        {
            if (Items != null)
            {
                Size resultSize = new Size(constraint.Width, 0);

                Size childConstraint = new Size(resultSize.Width, double.PositiveInfinity);

                foreach (var el in Items)
                {
                    var header = el.Key;
                    var content = el.Value;
                    header.Measure(childConstraint);
                    content.Measure(childConstraint);
                    // NaN heights count as 0 so one bad child doesn't make the total NaN.
                    resultSize.Height += ((double.IsNaN(header.DesiredSize.Height)) ? 0 : header.DesiredSize.Height) + ((double.IsNaN(content.DesiredSize.Height)) ? 0 : content.DesiredSize.Height);
                }

                foreach (var el in FixedItems)
                {
                    el.Measure(childConstraint);
                    resultSize.Height += (double.IsNaN(el.DesiredSize.Height)) ? 0 : el.DesiredSize.Height;
                }

                return resultSize;
            }
            // Items is null only before the constructor has built it.
            return base.MeasureOverride(constraint);
        }

        protected override Size ArrangeOverride(Size arrangeBounds)
        {
            if (Items == null)
            {
                return base.ArrangeOverride(arrangeBounds);
            }

            Size size = new Size(arrangeBounds.Width, 0);
            double height = Items.Sum(el => el.Key.DesiredSize.Height + el.Value.DesiredSize.Height);
            double fixedHeight = FixedItems.Sum(el => el.DesiredSize.Height);
            height += fixedHeight;
            size.Height = height;

            // These are in pixels. With a height of 1000, a window of 400 and an offset of 50, the
            // view spans 300 to 700. contentTop is where content begins below the fixed items, and
            // it grows as headers are pinned on top.
            double viewTop = (height - windowHeight) * offset / 100;
            double viewBottom = viewTop + windowHeight;// закончится
            double contentTop = viewTop + fixedHeight;//начнется

            // Because each header adds its height back in the loop below, at each step this equals
            // viewBottom minus the heights of the current header and every later one. That is
            // where the bottom stack would put the current header, so a header is pinned once its
            // natural top reaches that point.
            double visibleHeight = viewBottom - Items.Sum(el => el.Key.DesiredSize.Height);

            double totalDisplacement = 0;

            List<FrameworkElement> topList = new List<FrameworkElement>();
            List<FrameworkElement> bottomList = new List<FrameworkElement>();

            foreach (var el in Items)
            {
                // Contents always keep their natural place in the stack; only headers move.
                Rect valueRect = new Rect(0, fixedHeight + totalDisplacement + el.Key.DesiredSize.Height, arrangeBounds.Width, el.Value.DesiredSize.Height);
                el.Value.Arrange(valueRect);

                // A header whose natural top is at or above the pinned area is pinned on top.
                // contentTop then grows by its height, so the next header is compared against the
                // bottom of the stack.
                if (totalDisplacement + fixedHeight <= contentTop)
                {
                    topList.Add(el.Key);
                    contentTop += el.Key.DesiredSize.Height;
                }
                else if (fixedHeight + totalDisplacement >= visibleHeight)
                {
                    bottomList.Add(el.Key);
                }
                else
                {
                    Rect keyRect = new Rect(0, fixedHeight + totalDisplacement, arrangeBounds.Width, el.Key.DesiredSize.Height);
                    el.Key.Arrange(keyRect);
                }
                visibleHeight += el.Key.DesiredSize.Height;
                totalDisplacement += el.Key.DesiredSize.Height + el.Value.DesiredSize.Height;
            }
            double topStacked = 0;
            foreach (var el in topList)
            {
                Rect headerRect = new Rect(0, viewTop + topStacked + fixedHeight, arrangeBounds.Width, el.DesiredSize.Height);
                el.Arrange(headerRect);
                topStacked += el.DesiredSize.Height;
            }
            double bottomStacked = 0;
            // Reversed so the last header sits at the very bottom. With viewBottom 700 and headers
            // of 40, the last goes at 660 and the one before it at 620.
            bottomList.Reverse();
            foreach (var el in bottomList)
            {
                Rect headerRect = new Rect(0, viewBottom - bottomStacked - el.DesiredSize.Height, arrangeBounds.Width, el.DesiredSize.Height);
                el.Arrange(headerRect);
                bottomStacked += el.DesiredSize.Height;
            }

            double fixedStacked = 0;
            foreach (var el in FixedItems)
            {
                // Fixed items are placed last at viewTop, above the top-pinned headers, which
                // start at viewTop plus fixedHeight.
                Rect headerRect = new Rect(0, viewTop + fixedStacked, arrangeBounds.Width, el.DesiredSize.Height);
                el.Arrange(headerRect);
                fixedStacked += el.DesiredSize.Height;
            }
            return size;
        }
    }
    /// <summary>
    /// Data for NeedScrollTo event
    /// </summary>
    public class NeedScrollToEventArgs : EventArgs
    {
        public double Ratio { get; private set; }
        /// <summary>
        /// Accepts 0 to 100, the range GetRatioForDispl clamps to, and stores the value unchanged.
        /// </summary>
        public NeedScrollToEventArgs(double perc)
        {
            if (perc < 0 || perc > 100)
            {
                throw new ArgumentOutOfRangeException("perc");
            }
            this.Ratio = perc;
        }
    }
}
