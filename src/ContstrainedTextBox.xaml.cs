/*
 * A WPF user control that keeps a templated TextBox or PasswordBox in step with a validator and a
 * string Value dependency property. Once OnApplyTemplate finds PART_TextBox and wires its input
 * handlers, each edit goes through UpdateValidator. SetToUIFromValidator then writes the
 * validator's text back into the box with the handlers detached, and Value takes that text. Every
 * assignment to Value passes the coerce callback, which feeds the string to the validator the same
 * way and substitutes the validator's text. Until the template is applied the property callbacks
 * do nothing, and a refused input opens a bubble tooltip that closes after five seconds.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Markup;
using System.ComponentModel;
using System.Windows.Threading;
using TouchBasedUI.Common;

namespace TouchBasedUI
{
    internal class ContstrainedTextBox : UserControl
    {
        
        #region Public Properties

        /* for using of property, use field */
        public static readonly DependencyPropertyKey ShowErrorMessagePropertyKey =
            DependencyProperty.RegisterReadOnly("ShowErrorMessage", typeof(bool), typeof(ContstrainedTextBox), new PropertyMetadata(false));
        public static readonly DependencyProperty ShowErrorMessageProperty =
            ShowErrorMessagePropertyKey.DependencyProperty;

        /// <summary>
        /// Message and Comment are copied from the validator's ErrorMessage and Info each time
        /// SetToUIFromValidator runs, and only this class can write them.
        /// </summary>
        private static readonly DependencyPropertyKey MessagePropertyKey =
            DependencyProperty.RegisterReadOnly("Message", typeof(string), typeof(ContstrainedTextBox), new PropertyMetadata(string.Empty));
        public static readonly DependencyProperty MessageProperty =
            MessagePropertyKey.DependencyProperty;

        private static readonly DependencyPropertyKey CommentPropertyKey =
            DependencyProperty.RegisterReadOnly("Comment", typeof(string), typeof(ContstrainedTextBox), new PropertyMetadata(string.Empty)); 
        public static readonly DependencyProperty CommentProperty =
            CommentPropertyKey.DependencyProperty;

        /// <summary>
        /// Coercion runs before the change callback and can swap the incoming string for the
        /// validator's text. With a validator that refuses '!', setting "ab!" while Value is "ab"
        /// coerces back to "ab". The effective value then does not change, and ValueChanged is not
        /// raised.
        /// </summary>
        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register("Value",
            typeof(string), typeof(ContstrainedTextBox), new PropertyMetadata(string.Empty, ValuePropertyChangedCallback, CoerceValueCallback));

        /// <summary>
        /// The default is created once, when this static field is initialized, so every control
        /// left without its own Validator shares that one VoidTextValidator object.
        /// </summary>
        public static readonly DependencyProperty ValidatorProperty = DependencyProperty.Register("Validator",
            typeof(ITextValidator), typeof(ContstrainedTextBox), new PropertyMetadata(VoidTextValidator.GetInstance(), ValidatorPropertyChangedCallback));
       
        #region GetSet Props

        public bool ShowErrorMessage
        {
            get
            {
                return (bool)GetValue(ShowErrorMessageProperty);
            }
            private set
            {
                SetValue(ShowErrorMessagePropertyKey, value);
            }
        }

        public string Message
        {
            get
            {
                return (string)GetValue(MessageProperty);
            }
            private set
            {
                SetValue(MessagePropertyKey, value);
            }
        }

        public string Comment
        {
            get
            {
                return (string)GetValue(CommentProperty);
            }
            private set
            {
                SetValue(CommentPropertyKey, value);
            }
        }

        public string Value
        {
            get
            {
                return (string)GetValue(ValueProperty);
            }
            set
            {
                SetValue(ValueProperty, value);
            }
        }
        #endregion
        #region Control Event

        /// <summary>
        /// Before the template is applied the value is stored unchanged. Afterwards
        /// UpdateTextFromDP runs, which also refreshes the box, Comment and Message, and its result
        /// becomes the stored value. A null Value at that point makes UpdateTextFromDP throw.
        /// </summary>
        static object CoerceValueCallback(DependencyObject d, object baseValue )
        {
            var contrTextBox = d as ContstrainedTextBox;
            object newVal = baseValue;
            if (contrTextBox != null && contrTextBox.templateApplied)
            {
                newVal = contrTextBox.UpdateTextFromDP((string) baseValue);
            }
            return newVal;
        }

        /// <summary>
        /// Value changes made before the template is applied raise no ValueChanged.
        /// </summary>
        static void ValuePropertyChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			var contrTextBox = d as ContstrainedTextBox;
			if (contrTextBox != null && contrTextBox.templateApplied)
			{
				contrTextBox.CallValueChanged();
			}
		}

        public event EventHandler ValueChanged;

		private void CallValueChanged()
		{
			// The handler is read into a local once, so the null check and the call see the same
			// delegate list.
			var handler = ValueChanged;
			if (handler != null)
			{
				handler(this, EventArgs.Empty);
			}
		}

        public ITextValidator Validator
        {
            get
            {
                return (ITextValidator)GetValue(ValidatorProperty);
            }
            set
            {
                SetValue(ValidatorProperty, value);
            }
        }


        /// <summary>
        /// Before the template is applied a new Validator is only stored, so CheckValidator runs
        /// only for validators assigned after OnApplyTemplate.
        /// </summary>
        static void ValidatorPropertyChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var contrTextBox = d as ContstrainedTextBox;
            if (contrTextBox != null && contrTextBox.templateApplied)
            {
                contrTextBox.OnValidatorChanged();
            }
        }

        #endregion

        /// <summary>
        /// Rejects a null validator, a null DefaultValue or a MinLength above MaxLength, then feeds
        /// DefaultValue in to confirm it does not force a reset. The second SetText puts the
        /// earlier text back, so the validator's Text and flags are as they were.
        /// </summary>
        private void CheckValidator()
        {
            if (Validator == null)
            {
                throw new ArgumentNullException("Validator can't be null reference");
            }
            if (Validator.DefaultValue == null)
            {
                throw new ArgumentNullException("Validator default value can't be null reference");
            }
            if (Validator.MinLength > Validator.MaxLength)
            {
                throw new ArgumentOutOfRangeException("MaxLength can't be less then MinLength");
            }
            string origVal = Validator.Text;
            Validator.SetText(Validator.DefaultValue);
            if (Validator.IsNeedReset)
            {
                throw new ArgumentException("IsNeedReset property must by false for DefaultValue");
            }
            Validator.SetText(origVal); 
        }

        /// <summary>
        /// The order matters: the validator is checked first, then the box's current text is run
        /// through it and rewritten, and only then does Value take the validator's text, which
        /// passes through coercion again.
        /// </summary>
        private void OnValidatorChanged()
        {
            CheckValidator();
            ApplyValidatorToTextBoxValue();
            Value = Validator.Text;
        }

        
        /// <summary>
        /// OnApplyTemplate casts PART_TextBox both ways, so when it is a TextBox or a PasswordBox
        /// exactly one of the two fields is set, and this reads from that one.
        /// </summary>
        private string GetText()
        {
            string text = null;
            if (textBox != null)
            {
                text = textBox.Text;
            }
            else
            {
                text = pwBox.Password;
            }
            return text;
        }
        private void SetText(string text)
        {
            if (textBox != null)
            {
                textBox.Text = text;
            }
            else
            {
                if (string.Equals(pwBox.Password, text, StringComparison.Ordinal) == false)
                {
                    pwBox.Password = text;
                }
            }
        }
        private TextBox textBox = null;
        private PasswordBox pwBox = null;
        /// <summary>
        /// Gates the Value and Validator callbacks; it stays false in design mode, where
        /// OnApplyTemplate returns early.
        /// </summary>
        bool templateApplied = false;

        /// <summary>
        /// Caret position saved on each key press in the TextBox and restored by
        /// SetToUIFromValidator after an edit is refused.
        /// </summary>
        private int _textBoxCaretPosition;
        #region Events
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            if (DesignerProperties.GetIsInDesignMode(this))
            {
                return;
            }

            var textControl = GetTemplateChild("PART_TextBox");
            textBox = textControl as TextBox;
            pwBox = textControl as PasswordBox;

            SubscribeTextChanged();

            // Only a TextBox gets the pasting check; text arriving in a PasswordBox is judged
            // afterwards in pwBox_PasswordChanged.
            if (textBox != null)
            {
                DataObject.AddPastingHandler(textBox ?? (DependencyObject)pwBox, textBox_DataObjectPastingEventHandler);
            }

            // Set before the Value assignment below, since the coerce and change callbacks ignore
            // Value until this flag is true.
            templateApplied = true;

            // Value takes the accepted text, so a refused initial Value does not stay in it.
            Value = UpdateTextFromDP(Value);
        }

        private void SubscribeTextChanged()
        {
            if (textBox != null)
            {
                textBox.TextChanged += textBox_TextChanged;
                textBox.PreviewTextInput += textBox_PreviewTextInput;
                textBox.PreviewKeyDown += textBox_PreviewKeyDown;
            }
            else
            {
                pwBox.PasswordChanged += pwBox_PasswordChanged;
                pwBox.PreviewTextInput += pwBox_PreviewTextInput;
                pwBox.PreviewKeyDown += pwBox_PreviewKeyDown;
            }
        }
        /// <summary>
        /// SetToUIFromValidator detaches these handlers while it writes the accepted text, so that
        /// write does not re-enter the change handlers; each detach must be paired with a
        /// subscribe.
        /// </summary>
        private void UnSubscribeTextChanged()
        {
            if (textBox != null)
            {
                textBox.TextChanged -= textBox_TextChanged; 
                textBox.PreviewTextInput -= textBox_PreviewTextInput;
                textBox.PreviewKeyDown -= textBox_PreviewKeyDown;
            }
            else
            {
                pwBox.PasswordChanged -= pwBox_PasswordChanged;
                pwBox.PreviewTextInput -= pwBox_PreviewTextInput;
                pwBox.PreviewKeyDown -= pwBox_PreviewKeyDown;
            }
        }

        /// <summary>
        /// Builds the text as it would read after the paste replaces the selection, and asks the
        /// validator first. With "abcd", selection start 1 and length 2, pasting "XY" gives "aXYd".
        /// A refused result cancels the paste. An accepted one leaves the validator already holding
        /// it, so the TextChanged that follows finds nothing new. Data that is not a string is
        /// always cancelled.
        /// </summary>
        private void textBox_DataObjectPastingEventHandler(object sender, DataObjectPastingEventArgs e)
        {
            var isText = e.DataObject.GetDataPresent(typeof(string));
            if (isText)
            {
                string val = (string)e.DataObject.GetData(typeof(string));
                val = textBox.Text.Remove(textBox.SelectionStart, textBox.SelectionLength).Insert(textBox.SelectionStart, val);
                if (!string.Equals(val, Validator.Text, StringComparison.Ordinal))
                {
                    bool isNotNeedToReset = UpdateValidator(Validator, val, this);
                    if (!isNotNeedToReset)
                    {
                        e.CancelCommand();
                        return;
                    }
                }
            }
            else
            {
                e.CancelCommand();
            }
        }

        /// <summary>
        /// Runs after the box already shows the edit. The validator either takes the new text or
        /// reverts to its previous or default text, the box is rewritten to match, and Value
        /// follows.
        /// </summary>
        void textBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            ApplyValidatorToTextBoxValue();
            Value = Validator.Text;
        }

        /// <summary>
        /// Blocks a typed character when the text would grow past MaxLength. With MaxLength 5 and
        /// "abcde" typing is blocked, but selecting two characters leaves 3 counted and the
        /// keystroke goes through.
        /// </summary>
        private void textBox_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // Typing replaces the selection, so selected characters do not count.
            if (GetText().Length - textBox.SelectionLength >= Validator.MaxLength)
            {
                e.Handled = true;
            }
        }
        /// <summary>
        /// Space is checked here as well because a TextBox does not report it through
        /// PreviewTextInput. The caret is recorded before every key so that a refused edit can put
        /// it back.
        /// </summary>
        private void textBox_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            _textBoxCaretPosition = textBox.SelectionStart;
            if (GetText().Length - textBox.SelectionLength >= Validator.MaxLength && e.Key == Key.Space)
            {
                e.Handled = true;
            }
        }


        void pwBox_PasswordChanged(object sender, RoutedEventArgs e)
        {
            ApplyValidatorToTextBoxValue();
            Value = Validator.Text;
        }
        /// <summary>
        /// PasswordBox has no public selection length, so the whole password is counted against
        /// MaxLength.
        /// </summary>
        private void pwBox_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            if (GetText().Length >= Validator.MaxLength)
            {
                e.Handled = true;
            }
        }
        private void pwBox_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (GetText().Length >= Validator.MaxLength && e.Key == Key.Space)
            {
                e.Handled = true;
            }
        }
        #endregion

        /// <summary>
        /// Used by coercion and OnApplyTemplate. The validator takes the text when it differs, and
        /// the box, Comment and Message are refreshed without restoring the caret. The validator's
        /// text is then returned to become Value, whether or not the text was accepted.
        /// </summary>
        private string UpdateTextFromDP(string text)
        {
            if(text == null)
            {
                throw new ArgumentNullException("text");
            }
            if (!String.Equals(Validator.Text, text))
            {
                UpdateValidator(Validator, text, this);
            }
            SetToUIFromValidator(false);
            return Validator.Text;
        }

        /// <summary>
        /// A false result from UpdateValidator means the box text was refused, so the rewrite also
        /// restores the saved caret.
        /// </summary>
        private void ApplyValidatorToTextBoxValue()
        {
            bool isNotNeedToReset = UpdateValidator(Validator, GetText(), this);
            SetToUIFromValidator(!isNotNeedToReset);
        }

        private void SetToUIFromValidator(bool valNotAccepted = false)
        {
            UnSubscribeTextChanged();
            SetText(Validator.Text);
            if (textBox != null)
            {
                if (valNotAccepted)
                {
                    textBox.SelectionStart = _textBoxCaretPosition;
                }
            }

            Comment = Validator.Info;
            Message = Validator.ErrorMessage;
            SubscribeTextChanged();
        }

        /// <summary>
        /// Returns true only when the validator ends up holding text. Its state before the call is
        /// read first: if that state already demanded a reset, the fallback becomes DefaultValue
        /// instead of the current text. Then the new text is tried, and when refused a tooltip is
        /// shown and the fallback restored. With a validator holding "ab" and MaxLength 3, "abcd"
        /// is refused, the validator returns to "ab" and the result is false. Equal text returns
        /// true without touching the validator.
        /// </summary>
        static private bool UpdateValidator(ITextValidator validator, string text, ContstrainedTextBox owner)
        {
            if (validator == null)
            {
                throw new ArgumentNullException("validator");
            }
            if (text == null)
            {
                throw new ArgumentNullException("text");
            }
                

            if (!string.Equals(text, validator.Text, StringComparison.Ordinal))
            {
                string currVal = validator.Text;
                if (validator.IsNeedReset)
                {
                    owner.ShowTooltip(validator.ToolTipTitle, validator.ToolTipText);
                    currVal = validator.DefaultValue;
                }
                validator.SetText(text);
                if (validator.IsNeedReset)
                {
                    owner.ShowTooltip(validator.ToolTipTitle, validator.ToolTipText);
                    validator.SetText(currVal);
                }
                else
                {
                    validator.SetText(text);
                }
            }
            return string.Equals(text, validator.Text, StringComparison.Ordinal);
        }

        /// <summary>
        /// The bubble currently open; it is closed before a new one opens, so this control shows
        /// one at a time.
        /// </summary>
        Bubble lastTooltip = null;
        object locker = new object();
        private void ShowTooltip(string title, string text)
        {
            // Nothing opens when the title or text is null or whitespace, and JAValidator leaves
            // both unset until they are assigned.
            if (!string.IsNullOrWhiteSpace(title) && !string.IsNullOrWhiteSpace(text))
            {
                FrameworkElement el = textBox ?? (FrameworkElement)pwBox;
                var titleBlock = new TextBlock()
                                  {
                                      Text = title, FontWeight = FontWeights.Bold, Margin = new Thickness(0, 0, 0, 10)
                                  };
                var textBlock = new TextBlock() {Text = text};
                var content = new StackPanel()
                                  {
                                      Margin = new Thickness(10)
                                  };
                content.Children.Add(titleBlock);
                content.Children.Add(textBlock);

                Bubble tempToolTip = new Bubble(content)
                                         {
                                             BubblePlacement = BubblePlacements.BottomLeft,
                                             PlacementTarget = el,
                                         };
                if (lastTooltip != null)
                {
                    lastTooltip.IsOpen = false;
                }
                lock (locker)
                {
                    lastTooltip = tempToolTip;
                }

                tempToolTip.IsOpen = true;

                var timer = new DispatcherTimer { Interval = TimeSpan.FromSeconds(5) };
                timer.Tick += delegate (object sender2, EventArgs e2)
                {
                    timer.Stop();
                    // A bubble already closed by a newer one is skipped, so lastTooltip keeps
                    // pointing at the newer bubble instead of being cleared.
                    if (tempToolTip.IsOpen)
                    {
                        tempToolTip.IsOpen = false;
                        lock (locker)
                        {
                            lastTooltip = null;
                        }
                    }
                };

                timer.Start();
            }
        }

        #endregion
    }
}
