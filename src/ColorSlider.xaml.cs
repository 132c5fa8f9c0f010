/*
 * A numeric entry control that joins a text box, a slider and increment and decrement commands
 * around a clamped Value dependency property. Typed text runs through DisplayedValue, which parses
 * and clamps it into Value while keeping a lone "-" or "-0" on screen so a negative number can be
 * typed; the box handler writes back any normalised text. Buttons, the mouse wheel and slider
 * drags clear those minus states and refresh the display through PropertyChanged, and every change
 * to Value raises ValueChanged later on the dispatcher.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace TouchBasedUI
{
    /// <summary>
    /// Interaction logic for ColorSlider.xaml
    /// </summary>
    public partial class ColorSlider : System.Windows.Controls.UserControl, INotifyPropertyChanged
    {
        ICommand incrementCommand;
        ICommand decrementCommand;

        public ColorSlider()
        {
            // Set before InitializeComponent so the markup's bindings resolve against this control
            // from the start.
            DataContext = this;
            InitializeComponent();
            // Raises the DisplayedValue change once loaded so the box shows the initial Value.
            this.Loaded += (sender, e) => OnPropertyChanged("DisplayedValue");
            this.PreviewTextInput += ColorSlider_PreviewTextInput;
            this.PreviewMouseWheel += (sender, e) =>
            {
                // The tunnelling preview runs before the MouseWheel handler, so the box gets a
                // LostFocus event before the wheel step changes Value.
                DisplayedValueTxt.RaiseEvent(new RoutedEventArgs(LostFocusEvent));
            };
            this.MouseWheel += ColorSlider_MouseWheel;
            DisplayedValueTxt.TextChanged += DisplayedValueTxt_TextChanged;
        }

        public ICommand IncrementCommand
        {
            get
            {
                return incrementCommand ?? (incrementCommand = new RelayCommand(o => Increment()));
            }
        }

        void Increment()
        {
            isMinus = isMinusZero = false;
            // Clamps to MaxValue: with Value 99.5, Step 1 and MaxValue 100, 100.5 is over the
            // limit, so Value becomes 100.
            if (Value + Step <= MaxValue)
                Value += Step;
            else
                Value = MaxValue;

            OnPropertyChanged("DisplayedValue");
        }

        public ICommand DecrementCommand
        {
            get
            {
                return decrementCommand ?? (decrementCommand = new RelayCommand(o => Decrement()));
            }
        }

        void Decrement()
        {
            isMinus = isMinusZero = false;
            // Clamps to MinValue the same way, e.g. Value 0.5, Step 1, MinValue 0 gives 0.
            if (Value - Step >= MinValue)
                Value -= Step;
            else
                Value = MinValue;

            OnPropertyChanged("DisplayedValue");
        }

        public event EventHandler<EventArgs> ValueChanged;

        void RaiseValueChanged()
        {
            if (ValueChanged != null)
                ValueChanged(this, new EventArgs());
        }

        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public string DisplayedValue
        {
            get
            {
                // Shows the partial entries "-" and "-0" while they are being typed, since Value
                // alone holds 0 for both.
                if (isMinus)
                {
                    return "-";
                }
                else
                {
                    if (isMinusZero)
                    {
                        return "-0";
                    }
                    else
                    {
                        return Value.ToString();
                    }
                }
            }
            set
            {
                var newValue = 0.0;
                // The handler is detached while Value changes, so refreshing the box does not call
                // back into this setter.
                DisplayedValueTxt.TextChanged -= DisplayedValueTxt_TextChanged;
                // A lone "-" is kept only when negatives are allowed; Value becomes 0, or MaxValue
                // if that is below 0.
                if (MinValue < 0 && value == "-")
                {
                    isMinus = true;
                    Value = Math.Min(0, MaxValue);
                }
                else
                {
                    if (MinValue < 0 && value == "-0")
                    {
                        isMinus = false;
                        isMinusZero = true;
                        Value = Math.Min(0, MaxValue);
                    }
                    else
                    {
                        isMinus = false;
                        isMinusZero = false;

                        // A failed parse leaves newValue at 0, so empty or unreadable text becomes
                        // 0 before clamping; with MinValue 10, "" ends as 10, and "250" with
                        // MaxValue 100 ends as 100.
                        double.TryParse(value, System.Globalization.NumberStyles.AllowLeadingSign | System.Globalization.NumberStyles.AllowDecimalPoint, System.Globalization.CultureInfo.CurrentCulture, out newValue);

                        if (newValue > MaxValue)
                            newValue = MaxValue;

                        if (newValue < MinValue)
                            newValue = MinValue;

                        Value = newValue;

                    }
                }
                DisplayedValueTxt.TextChanged += DisplayedValueTxt_TextChanged;
            }
        }

        public double Value
        {
            get { return (double)GetValue(ValueProperty); }
            set
            {
                // Bindings such as the slider's call SetValue directly and bypass this setter, so
                // Slider_ValueChanged refreshes the display for those changes. ValueChanged is
                // raised for every change by OnValueChanged.
                SetValue(ValueProperty, value);
                OnPropertyChanged("DisplayedValue");
            }
        }

        public double MinValue
        {
            get { return (double)GetValue(MinValueProperty); }
            set
            {
                SetValue(MinValueProperty, value);
            }
        }

        public double MaxValue
        {
            get { return (double)GetValue(MaxValueProperty); }
            set
            {
                SetValue(MaxValueProperty, value);
            }
        }

        public double Step
        {
            get { return (double)GetValue(StepProperty); }
            set
            {
                SetValue(StepProperty, value);
            }
        }

        public static readonly DependencyProperty ValueProperty =
            DependencyProperty.Register("Value", typeof(double), typeof(ColorSlider),
            new PropertyMetadata(50.00, OnValueChanged));

        /// <summary>
        /// Raises ValueChanged for a change from the box, the buttons, a drag of the slider or an
        /// outer binding alike. It is raised once the bindings have passed the change on, so a
        /// listener reads the new value from their source too.
        /// </summary>
        private static void OnValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var slider = (ColorSlider)d;
            // Deferred through the dispatcher so listeners run after the current change and its
            // bindings have finished.
            slider.Dispatcher.BeginInvoke(new Action(slider.RaiseValueChanged));
        }
        public static readonly DependencyProperty MinValueProperty =
            DependencyProperty.Register("MinValue", typeof(double), typeof(ColorSlider),
            new PropertyMetadata(0.0));
        public static readonly DependencyProperty MaxValueProperty =
            DependencyProperty.Register("MaxValue", typeof(double), typeof(ColorSlider),
            new PropertyMetadata(100.0));
        public static readonly DependencyProperty StepProperty =
            DependencyProperty.Register("Step", typeof(double), typeof(ColorSlider),
            new PropertyMetadata(1.0));

        /// <summary>
        /// Display-state flags read by DisplayedValue; buttons, wheel and slider changes clear
        /// both.
        /// </summary>
        public bool isMinus = false;
        public bool isMinusZero = false;
        private void ColorSlider_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // Lets through digits, optionally after one leading minus; a lone "-" passes because
            // All on an empty sequence is true, while letters, spaces and decimal separators are
            // rejected.
            char first = e.Text.FirstOrDefault();
            if (first == '-')
                e.Handled = !e.Text.Skip(1).All(cc => Char.IsNumber(cc));
            else
                e.Handled = !e.Text.All(cc => Char.IsNumber(cc));

            base.OnPreviewTextInput(e);
        }

        private void ColorSlider_MouseWheel(object sender, MouseWheelEventArgs e)
        {
            // Any positive Delta steps up once; zero or negative steps down once.
            if (e.Delta > 0)
                IncrementCommand.Execute(null);
            else
                DecrementCommand.Execute(null);
        }

        void DisplayedValueTxt_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Pushes the typed text through the parsing setter; if clamping changed it, e.g. "250"
            // read back as "100", the box is overwritten, which fires this handler once more with
            // text that already matches.
            this.DisplayedValue = DisplayedValueTxt.Text;
            if (this.DisplayedValue != DisplayedValueTxt.Text)
                DisplayedValueTxt.Text = this.DisplayedValue;
        }

        private void Slider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            // A slider change is always a plain number, so the minus states are dropped before the
            // display refreshes.
            isMinus = isMinusZero = false;
            OnPropertyChanged("DisplayedValue");
        }

        protected void OnPropertyChanged(string property)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(property));
        }

        public event PropertyChangedEventHandler PropertyChanged;
    }
}
