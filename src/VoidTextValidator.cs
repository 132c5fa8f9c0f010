/*
 * A validator that accepts any non-null text: SetText stores it and returns true, its flags always
 * report no reset and no error, and its strings are empty. ContstrainedTextBox uses it as the
 * Validator default.
 */
using System;


namespace TouchBasedUI
{
    public class VoidTextValidator : ITextValidator
    {
        #region ITextValidator Members
        /// <summary>
        /// Returns a fresh object on each call; the control's default is still one shared object,
        /// since the property metadata calls this only once.
        /// </summary>
        public static VoidTextValidator GetInstance()
        {
            return new VoidTextValidator();
        }
        private VoidTextValidator()
        {
            MinLength = 0;
            // Int32.MaxValue keeps the control's length checks in its input handlers from ever
            // blocking input.
            MaxLength = Int32.MaxValue;
            Text = DefaultValue;
        }

        public int MinLength { get; private set; }

        public int MaxLength { get; private set; }

        public string Text { get; private set; }

        public bool SetText(string text)
        {
            if (text == null)
            {
                throw new ArgumentNullException("text ");
            }
            Text = text;
            return true;
        }

        public bool IsNeedReset
        {
            get { return false; }
        }

        public string Info
        {
            get { return String.Empty; }
        }

        public bool IsNotValid
        {
            get { return false; }
        }

        public string ErrorMessage
        {
            get
            {
                return String.Empty;
            }
        }

        public string DefaultValue
        {
            get { return String.Empty; }
        }

        public string ToolTipTitle { get; set; }
        public string ToolTipText { get; set; }
        #endregion
    }
}
