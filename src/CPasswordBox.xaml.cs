/*
 * A masked password input: the real text lives in the ITextValidator, while the templated
 * PART_TextBox shows one asterisk per character. Each edit in the visible box is mapped back onto
 * the real text and offered to the validator. The edit is then kept, or undone with a timed error
 * bubble, and the mask is redrawn. ValueChanged fires only when the real text actually changed.
 * TextChanged is detached around every programmatic write to the box, so those writes are not
 * replayed as user input. Replacing the validator runs consistency checks and copies its Info into
 * Comment.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using TouchBasedUI.Common;

namespace TouchBasedUI
{
    public class CPasswordBox : UserControl
    {
        /// <summary>
        /// Defaults to the void validator. Every change runs OnValidatorChanged, which throws if
        /// the new validator breaks the rules in CheckValidator.
        /// </summary>
        public static readonly DependencyProperty ValidatorProperty =
            DependencyProperty.Register("Validator", typeof(ITextValidator), typeof(CPasswordBox),
                                        new PropertyMetadata(VoidTextValidator.GetInstance(), ValidatorPropertyChangedCallback));
        public static readonly DependencyPropertyKey ShowErrorMessagePropertyKey =
            DependencyProperty.RegisterReadOnly("ShowErrorMessage", typeof(bool), typeof(CPasswordBox),
                                                new PropertyMetadata(false));
        public static readonly DependencyProperty ShowErrorMessageProperty = ShowErrorMessagePropertyKey.DependencyProperty;
        private static readonly DependencyPropertyKey MessagePropertyKey =
            DependencyProperty.RegisterReadOnly("Message", typeof(string), typeof(CPasswordBox),
                                                new PropertyMetadata(String.Empty));
        public static readonly DependencyProperty MessageProperty = MessagePropertyKey.DependencyProperty;
        private static readonly DependencyPropertyKey CommentPropertyKey =
            DependencyProperty.RegisterReadOnly("Comment", typeof(string), typeof(CPasswordBox),
                                                new PropertyMetadata(String.Empty));
        public static readonly DependencyProperty CommentProperty = CommentPropertyKey.DependencyProperty;

        private const string PART_VisibleTextBox = "PART_TextBox";
        private const char pwdChar = '*';

        /// <summary>
        /// The templated box that shows only the mask; null until OnApplyTemplate finds
        /// PART_TextBox.
        /// </summary>
        public TextBox visibleTextBox;
        /// <summary>
        /// Selection length last reported by the visible box. RollBackSelection uses it to tell a
        /// plain caret deletion from a replaced selection.
        /// </summary>
        int prevSelectionLength;

        private string sTooltipMessage = "";
        /// <summary>
        /// The bubble shown for the last rejected edit, kept so a newer bubble can close it first.
        /// </summary>
        Bubble lastTooltip = null;
        private object locker = new object();

        public CPasswordBox()
        {
            sTooltipMessage = "";
            // The validator holds the real text, so each box gets its own default one instead of
            // sharing the metadata default.
            SetCurrentValue(ValidatorProperty, VoidTextValidator.GetInstance());
        }

        /// <summary>
        /// Writes go straight to the validator: IsNeedReset is not consulted here and ValueChanged
        /// is not raised.
        /// </summary>
        public string Value
        {
            get { return Validator.Text; }
            set
            {
                Validator.SetText(value);
                // Once the template is applied, the mask follows the new text; the handler is
                // detached so that this is not taken as user input.
                if (visibleTextBox != null)
                {
                    UnSubscribe();
                    visibleTextBox.Text = new string(pwdChar, Validator.Text.Length);
                    Subscribe();
                }
            }
        }

        /// <summary>
        /// Only read in OnApplyTemplate, so it must be set before the template is applied to appear
        /// as the box's bubble tooltip.
        /// </summary>
        public string Tooltip
        {
            get { return sTooltipMessage; }
            set
            {
                sTooltipMessage = value;
            }
        }

        public event EventHandler ValueChanged;

        private void CallValueChanged()
        {
            // Copied to a local first so the handler cannot become null between the check and the
            // call.
            EventHandler handler = ValueChanged;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            DependencyObject visibleTextBoxObj = GetTemplateChild(PART_VisibleTextBox);
            TextBox tb = visibleTextBoxObj as TextBox;
            if (tb != null)
            {
                // Handlers are removed from any previous template's box before the field is
                // replaced, so the old box no longer drives this control.
                UnSubscribe();
                if (visibleTextBox != null)
                {
                    visibleTextBox.SelectionChanged -= visibleTextBox_SelectionChanged;
                }
                visibleTextBox = tb;
                // The mask is written while TextChanged is detached, so the initial asterisks are
                // not parsed as an edit.
                visibleTextBox.Text = new string(pwdChar, Validator.Text.Length);
                visibleTextBox.SelectionChanged += visibleTextBox_SelectionChanged;
                if (String.IsNullOrEmpty(sTooltipMessage) == false)
                {
                    visibleTextBox.ToolTip = new Bubble(sTooltipMessage);
                }
                Subscribe();
            }
        }

        void visibleTextBox_SelectionChanged(object sender, RoutedEventArgs e)
        {
            prevSelectionLength = visibleTextBox.SelectionLength;
        }

        public ITextValidator Validator
        {
            get { return (ITextValidator)GetValue(ValidatorProperty); }
            set { SetValue(ValidatorProperty, value); }
        }

        private static void ValidatorPropertyChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var textBox = d as CPasswordBox;
            if (textBox != null)
                textBox.OnValidatorChanged();
        }

        /// <summary>
        /// Rejects a validator that is null, has a null DefaultValue, or has MinLength above
        /// MaxLength. It then checks that DefaultValue passes by setting it and reading
        /// IsNeedReset. The current text is saved first and put back afterwards, so a passing check
        /// leaves the value unchanged.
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

            var currentText = Validator.Text;
            Validator.SetText(Validator.DefaultValue);
            if (Validator.IsNeedReset)
            {
                throw new ArgumentException("IsNeedReset property must by false for DefaultValue");
            }
            Validator.SetText(currentText);
        }

        private void OnValidatorChanged()
        {
            CheckValidator();
            // Comment mirrors the validator's Info and is refreshed only when the validator object
            // is replaced.
            Comment = Validator.Info;
        }

        private void Subscribe()
        {
            if (visibleTextBox != null)
            {
                visibleTextBox.TextChanged += visibleTextBox_TextChanged;
            }
        }

        private void UnSubscribe()
        {
            if (visibleTextBox != null)
            {
                visibleTextBox.TextChanged -= visibleTextBox_TextChanged;
            }
        }

        /// <summary>
        /// Rebuilds the real text from the first reported change only. The visible text is used
        /// just to take the inserted characters, since the rest of it is asterisks. Example: the
        /// real text is abc and the user types x after the first character, so the box holds *x**
        /// and the change is offset 1, added 1, removed 0. Then x is taken from offset 1 and
        /// inserted into abc, giving axbc. A replaced selection removes first, then inserts at the
        /// same offset.
        /// </summary>
        private string CreateNewString(string newText, TextChangedEventArgs e)
        {
            var oldText = Validator.Text;

            if (e.Changes.Count() > 0)
            {
                var textChange = e.Changes.First();

                if (textChange.RemovedLength > 0)
                {
                    oldText = oldText.Remove(textChange.Offset, textChange.RemovedLength);
                }

                if (textChange.AddedLength > 0)
                {
                    var t = newText.Substring(textChange.Offset, textChange.AddedLength);
                    oldText = oldText.Insert(textChange.Offset, t);
                }
            }

            return oldText;
        }

        /// <summary>
        /// After a rejected edit, puts the caret or selection back where the user had it. A
        /// deletion with no prior selection leaves the caret after the restored characters. For
        /// example, Backspace removing offset 2 length 1 leaves the caret at 2 + 1 = 3. Otherwise
        /// the removed range is selected again, e.g. offset 1 length 2.
        /// </summary>
        private void RollBackSelection(TextChangedEventArgs e)
        {
            if (e.Changes.Count() > 0)
            {
                var textChange = e.Changes.First();

                if (prevSelectionLength == 0 && textChange.RemovedLength > 0)
                {
                    visibleTextBox.SelectionStart = textChange.Offset + textChange.RemovedLength;
                    visibleTextBox.SelectionLength = 0;
                }
                else
                {
                    visibleTextBox.SelectionStart = textChange.Offset;
                    visibleTextBox.SelectionLength = textChange.RemovedLength;
                }
            }
        }

        private void visibleTextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Detached for the whole handler, because rewriting the mask below would raise
            // TextChanged again.
            UnSubscribe();

            var newText = CreateNewString(visibleTextBox.Text, e);
            var oldText = Validator.Text;
            Validator.SetText(newText);
            bool needRoolBack = false;
            // IsNeedReset means the validator refuses the new text. The old text is restored and
            // the validator's title and text are shown in a bubble.
            if (Validator.IsNeedReset)
            {
                Validator.SetText(oldText);
                needRoolBack = true;
                ShowTooltip(Validator.ToolTipTitle, Validator.ToolTipText);
            }
            // Assigning Text moves the caret, so the selection is read first and restored for an
            // accepted edit.
            var selectionStart = visibleTextBox.SelectionStart;
            var selectionLength = visibleTextBox.SelectionLength;
            visibleTextBox.Text = new string(pwdChar, Validator.Text.Length);

            if (needRoolBack)
            {
                RollBackSelection(e);
            }
            else
            {
                visibleTextBox.SelectionStart = selectionStart;
                visibleTextBox.SelectionLength = selectionLength;
            }

            // Ordinal comparison, so a rejected edit that restored the old text does not raise
            // ValueChanged.
            if (!String.Equals(oldText, Validator.Text, StringComparison.Ordinal))
            {
                CallValueChanged();
            }

            Subscribe();
        }

        /// <summary>
        /// Shows a bubble below the visible box only when both title and text are non-blank. Any
        /// bubble still open is closed first, and each bubble closes itself after five seconds.
        /// </summary>
        private void ShowTooltip(string title, string text)
        {
            if (!String.IsNullOrWhiteSpace(title)
                && !String.IsNullOrWhiteSpace(text))
            {
                TextBlock headerBlock = new TextBlock()
                {
                    Text = title,
                    FontWeight = FontWeights.Bold,
                    Margin = new Thickness(0, 0, 0, 10)
                };
                TextBlock textBlock = new TextBlock()
                {
                    Text = text
                };
                StackPanel panel = new StackPanel() { Margin = new Thickness(10) };
                panel.Children.Add(headerBlock);
                panel.Children.Add(textBlock);

                Bubble tooltip = new Bubble(panel)
                {
                    BubblePlacement = BubblePlacements.BottomLeft,
                    PlacementTarget = this.visibleTextBox
                };

                if (lastTooltip != null)
                {
                    lastTooltip.IsOpen = false;
                }
                lock (locker)
                {
                    lastTooltip = tooltip;
                }

                tooltip.IsOpen = true;

                //показываем tooltip и закрываем по истечению задержки
                DispatcherTimer timer = new DispatcherTimer() { Interval = TimeSpan.FromSeconds(5) };
                // Each bubble has its own timer. lastTooltip is cleared only if this bubble is
                // still open, so a bubble already closed by a newer one leaves the newer reference
                // in place.
                timer.Tick += (sender2, e2) =>
                {
                    timer.Stop();
                    if (tooltip.IsOpen)
                    {
                        tooltip.IsOpen = false;
                        lock (locker)
                        {
                            lastTooltip = null;
                        }
                    }
                };
                timer.Start();
            }
        }

        #region Error Message

        public bool ShowErrorMessage
        {
            get { return (bool)GetValue(ShowErrorMessageProperty); }
            private set { SetValue(ShowErrorMessagePropertyKey, value); }
        }

        public string Message
        {
            get { return (string)GetValue(MessageProperty); }
            private set { SetValue(MessagePropertyKey, value); }
        }

        public string Comment
        {
            get { return (string)GetValue(CommentProperty); }
            private set { SetValue(CommentPropertyKey, value); }
        }

        #endregion
    }
}
