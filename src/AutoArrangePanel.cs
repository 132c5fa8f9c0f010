/*
 * Lays out children in one row of columns. Measure gives each child the same share of the
 * available width. Arrange places visible children at their desired widths and spreads the
 * leftover width evenly between them. The column count is worked out on the first measure and kept
 * in a field that both passes read.
 */
using System.Windows;
using System.Windows.Controls;

namespace TouchBasedUI
{
    public class AutoArrangePanel : Panel
    {
        /// <summary>
        /// Cached column count, where zero means not yet computed. Once it is nonzero it is kept,
        /// so later changes to the children or their visibility do not alter it.
        /// </summary>
        private int _columns;

        public AutoArrangePanel()
        {

        }

        private void UpdateComputedValues()
        {
            // Runs only while the count is still unset.
            if (_columns == 0)
            {
                //Skip Collapsed items
                var visibleCount = 0;

                for (int i = 0, count = this.InternalChildren.Count; i < count; ++i)
                {
                    var child = this.InternalChildren[i];

                    if (child.Visibility != Visibility.Collapsed)
                    {
                        visibleCount++;
                    }
                }

                // With no visible children the count falls back to 1, so the division in
                // MeasureOverride never divides by zero.
                if (visibleCount == 0)
                {
                    visibleCount = 1;
                }
                if (_columns == 0)
                {
                    _columns = visibleCount;
                }
            }
        }

        protected override Size MeasureOverride(Size constraint)
        {
            this.UpdateComputedValues();
            //Divide the space to each panel
            var layoutSlotSize = new Size(constraint.Width / _columns, constraint.Height);

            double maxChildDesiredWidth = 0.0;
            double maxChildDesiredHeight = 0.0;

            for (int i = 0, count = InternalChildren.Count; i < count; ++i)
            {
                System.Windows.UIElement child = InternalChildren[i];

                // Collapsed children are measured as well, but WPF reports a zero desired size for
                // them, so they do not change the maxima.
                child.Measure(layoutSlotSize);

                Size childDesiredSize = child.DesiredSize;

                if (maxChildDesiredWidth < childDesiredSize.Width)
                {
                    maxChildDesiredWidth = childDesiredSize.Width;
                }

                if (maxChildDesiredHeight < childDesiredSize.Height)
                {
                    maxChildDesiredHeight = childDesiredSize.Height;
                }
            }

            // Asks for enough width to give every column the widest child. For example, three
            // columns with a widest child of 80 ask for 240 wide, at the height of the tallest
            // child.
            return new Size(maxChildDesiredWidth * _columns, maxChildDesiredHeight);
        }

        protected override System.Windows.Size ArrangeOverride(System.Windows.Size arrangeSize)
        {
            double sumOfDesiredWidth = 0.0;
            int i, count;
            Visibility visibility;
            System.Windows.UIElement child;

            for (i = 0, count = InternalChildren.Count; i < count; ++i)
            {
                child = InternalChildren[i];
                visibility = child.Visibility;

                if (visibility != System.Windows.Visibility.Collapsed)
                {
                    sumOfDesiredWidth += child.DesiredSize.Width;
                }
            }
            //The extra margin and divided margin
            double pExtraWidth = arrangeSize.Width - sumOfDesiredWidth;
            // Leftover width is split into the gaps between columns. With width 300 and three
            // visible children 60 wide, the sum is 180, the extra is 120 and each gap is 60, so
            // the children land at x = 0, 120 and 240. With one column there is no gap and the
            // child stays at the left.
            double pSectionWidth = _columns > 1 ? pExtraWidth / (_columns - 1) : 0.0;

            double offsetX = 0.0;
            
            System.Windows.Rect rc;
            foreach(System.Windows.UIElement item in this.InternalChildren)
            {
                // Every child is arranged, collapsed ones included, but only visible children
                // advance the offset.
                rc = new System.Windows.Rect(offsetX, 0.0F, item.DesiredSize.Width, arrangeSize.Height);
                item.Arrange(rc);

                if(item.Visibility != Visibility.Collapsed)
                {
                    offsetX += item.DesiredSize.Width + pSectionWidth;
                }

            }

            return arrangeSize;
        }
    }
}
