using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace TouchBasedUI
{
    /// <summary>
    /// A number for touch: the - and + buttons change Value by Step (held down, they repeat), and
    /// the text box takes a typed number on Enter or when it loses focus. Value is kept between
    /// MinValue and MaxValue, which default to no limit. ValueChanged follows every change of
    /// Value, whether from the user, a binding or code.
    /// </summary>
    public partial class NumSpinner : UserControl
    {
        public static readonly DependencyProperty ValueProperty =
            DependencyProperty.Register("Value", typeof(double), typeof(NumSpinner),
                new FrameworkPropertyMetadata(0.0, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnValueChanged, CoerceValue));

        public static readonly DependencyProperty MinValueProperty =
            DependencyProperty.Register("MinValue", typeof(double), typeof(NumSpinner), new PropertyMetadata(double.MinValue, OnRangeChanged));

        public static readonly DependencyProperty MaxValueProperty =
            DependencyProperty.Register("MaxValue", typeof(double), typeof(NumSpinner), new PropertyMetadata(double.MaxValue, OnRangeChanged));

        public static readonly DependencyProperty StepProperty =
            DependencyProperty.Register("Step", typeof(double), typeof(NumSpinner), new PropertyMetadata(1.0));

        public NumSpinner()
        {
            InitializeComponent();
            ShowValue();
        }

        public event EventHandler<EventArgs> ValueChanged;

        public double Value
        {
            get { return (double)GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }

        public double MinValue
        {
            get { return (double)GetValue(MinValueProperty); }
            set { SetValue(MinValueProperty, value); }
        }

        public double MaxValue
        {
            get { return (double)GetValue(MaxValueProperty); }
            set { SetValue(MaxValueProperty, value); }
        }

        public double Step
        {
            get { return (double)GetValue(StepProperty); }
            set { SetValue(StepProperty, value); }
        }

        /// <summary>
        /// The assigned value is kept as the base value, so a value set before its range comes
        /// back when a later range allows it.
        /// </summary>
        private static object CoerceValue(DependencyObject d, object baseValue)
        {
            var spinner = (NumSpinner)d;
            return Math.Max(spinner.MinValue, Math.Min(spinner.MaxValue, (double)baseValue));
        }

        private static void OnRangeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            d.CoerceValue(ValueProperty);
        }

        private static void OnValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var spinner = (NumSpinner)d;
            spinner.ShowValue();
            var handler = spinner.ValueChanged;
            if (handler != null)
            {
                handler(spinner, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Whole numbers show without decimals, inches with up to two.
        /// </summary>
        private void ShowValue()
        {
            tbValue.Text = Value.ToString("0.##", CultureInfo.CurrentCulture);
        }

        private void btnUp_Click(object sender, RoutedEventArgs e)
        {
            Value += Step;
        }

        private void btnDown_Click(object sender, RoutedEventArgs e)
        {
            Value -= Step;
        }

        private void tbValue_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter)
            {
                Commit();
            }
        }

        private void tbValue_LostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            Commit();
        }

        /// <summary>
        /// A number is taken and clamped into the range; any other text is replaced by the current
        /// value.
        /// </summary>
        private void Commit()
        {
            double typed;
            if (double.TryParse(tbValue.Text, NumberStyles.Float, CultureInfo.CurrentCulture, out typed))
            {
                Value = typed;
            }
            ShowValue();
        }
    }
}
