using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace TouchBasedUI
{
    /// <summary>
    /// A slider with one position per item of a list: ItemsCount items give the positions 0 to
    /// ItemsCount - 1, and SelectedValue is the index of the chosen item. -1 (nothing chosen)
    /// leaves the thumb where it is. A tap moves the thumb straight to the tapped position.
    /// </summary>
    public class TouchSlider : Slider
    {
        public static readonly DependencyProperty ItemsCountProperty =
            DependencyProperty.Register("ItemsCount", typeof(int), typeof(TouchSlider), new PropertyMetadata(0, OnItemsCountChanged));

        public static readonly DependencyProperty SelectedValueProperty =
            DependencyProperty.Register("SelectedValue", typeof(int), typeof(TouchSlider),
                new FrameworkPropertyMetadata(-1, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnSelectedValueChanged));

        /// <summary>
        /// Set while the thumb follows SelectedValue, so that move is not reported back.
        /// </summary>
        private bool isSelecting;

        public TouchSlider()
        {
            Minimum = 0;
            Maximum = 0;
            SmallChange = 1;
            LargeChange = 1;
            TickFrequency = 1;
            TickPlacement = TickPlacement.BottomRight;
            IsSnapToTickEnabled = true;
            IsMoveToPointEnabled = true;
        }

        public int ItemsCount
        {
            get { return (int)GetValue(ItemsCountProperty); }
            set { SetValue(ItemsCountProperty, value); }
        }

        public int SelectedValue
        {
            get { return (int)GetValue(SelectedValueProperty); }
            set { SetValue(SelectedValueProperty, value); }
        }

        private static void OnItemsCountChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var slider = (TouchSlider)d;
            slider.Maximum = Math.Max(0, slider.ItemsCount - 1);
        }

        private static void OnSelectedValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var slider = (TouchSlider)d;
            if (slider.SelectedValue >= 0)
            {
                slider.isSelecting = true;
                slider.Value = slider.SelectedValue;
                slider.isSelecting = false;
            }
        }

        protected override void OnValueChanged(double oldValue, double newValue)
        {
            base.OnValueChanged(oldValue, newValue);
            if (!isSelecting)
            {
                SelectedValue = (int)Math.Round(newValue);
            }
        }
    }
}
