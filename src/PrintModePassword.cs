/*
 * Edits a text option as a password with a confirmation box, and checks both boxes by the same
 * validation rules. SetContent must run first. It does its work only when the option is a
 * FeatureOptionTextInfo. In that case it builds one validator per box from the option's character
 * and length limits, fills both boxes with the current value, sets labels, tooltips and help
 * scopes, and listens to changes in both boxes. A typed value reaches the option only while the
 * two boxes match, or while the confirmation box is hidden.
 */
using System;
using System.Windows;
using System.Windows.Controls;


namespace TouchBasedUI
{
    /// <summary>
    /// Interaction logic for PrintModePassword.xaml
    /// </summary>
    public partial class PrintModePassword : UserControl
    {
        private Common.FeatureOptionTextInfo option;
        private Common.ServiceAggregator aggregator;

        private string ComboID1;
        private string StaticID1;
        private string ComboID2;
        private string StaticID2;

        public PrintModePassword()
        {
            InitializeComponent();
        }

        /// <summary>
        /// comboId1 and staticId1 belong to the password box and its label, comboId2 and staticId2
        /// to the confirmation pair. A null id throws ArgumentNullException before anything else is
        /// set. WrongCharacterTitle and WrongCharacterText are handed to both validators.
        /// </summary>
        public void SetContent(Common.FeatureOptionInfo option, Common.FeatureOptionType confirm, Common.ServiceAggregator aggregator,
            string comboId1, string staticId1, string comboId2, string staticId2,
            string WrongCharacterTitle, string WrongCharacterText)
        {
            if (comboId1 == null) throw new ArgumentNullException("comboId1");
            if (staticId1 == null) throw new ArgumentNullException("staticId1");
            ComboID1 = comboId1;
            StaticID1 = staticId1;
            if (comboId2 == null) throw new ArgumentNullException("comboId2");
            if (staticId2 == null) throw new ArgumentNullException("staticId2");
            ComboID2 = comboId2;
            StaticID2 = staticId2;

            // For any other option type the method stops after storing the ids, leaving the boxes
            // unset and without handlers.
            this.option = option as Common.FeatureOptionTextInfo;
            if (this.option != null)
            {
                this.aggregator = aggregator;

                // The last argument asks for a range text when the limits differ. The text is then
                // formatted with both limits, for example MinLength 4 and MaxLength 8 give {0}=4
                // and {1}=8. Otherwise only MinLength is used, for example 6 when both limits are
                // 6.
                string tooltipHelpString = aggregator.LangService.GetStringRestrictionComment(option.Type,
                    this.option.IsAlphanum, this.option.IsAlphanumExtended,
                    this.option.MinLength != this.option.MaxLength);
                tooltipHelpString = this.option.MinLength != this.option.MaxLength ?
                    string.Format(tooltipHelpString, this.option.MinLength, this.option.MaxLength) :
                    string.Format(tooltipHelpString, this.option.MinLength);

              
                // Each box gets its own validator with identical settings, primed with the current
                // option value and showing the limits text as its info.
                JAValidator validator = new JAValidator(!this.option.IsAlphanum, this.option.IsAlphanumExtended, false, this.option.RestrictedSymbols,
                    this.option.MinLength, this.option.MaxLength, this.option.MaxDomainLength, string.Empty);
                validator.Info = tooltipHelpString;
                validator.ToolTipTitle = WrongCharacterTitle;
                validator.ToolTipText = WrongCharacterText;
                validator.SetText((string)this.option.Value);
                this.pbPassword.Validator = validator;
                this.pbPassword.Value = option.Value.ToString();

                JAValidator confirmValidator = new JAValidator(!this.option.IsAlphanum, this.option.IsAlphanumExtended, false, this.option.RestrictedSymbols,
                    this.option.MinLength, this.option.MaxLength, this.option.MaxDomainLength, string.Empty);
                confirmValidator.Info = tooltipHelpString;
                confirmValidator.ToolTipTitle = WrongCharacterTitle;
                confirmValidator.ToolTipText = WrongCharacterText;
                confirmValidator.SetText((string)this.option.Value);
                this.pbPasswordConfirm.Validator = confirmValidator;
                this.pbPasswordConfirm.Value = option.Value.ToString();

                tbPassword.Text = this.aggregator.LangService.GetLabelText(this.option.Type);
                // The confirmation label takes its text and tooltip from the confirm type, while
                // all four help scopes below use the main option's type and differ only by control
                // id.
                tbPasswordConfirm.Text = this.aggregator.LangService.GetLabelText(confirm);

                string tooltip = this.aggregator.LangService.GetControlLabelTooltip(this.option.Type);
                if (!Common.Helpers.IsNullOrEmpty(tooltip)) tbPassword.ToolTip = new Bubble(tooltip);

                string confirmTooltip = this.aggregator.LangService.GetControlLabelTooltip(confirm);
                if (!Common.Helpers.IsNullOrEmpty(confirmTooltip)) tbPasswordConfirm.ToolTip = new Bubble(confirmTooltip);

                string passwordBoxTooltip = this.aggregator.LangService.GetControlLabelTooltip(this.option.Type, comboId1);
                if (!Common.Helpers.IsNullOrEmpty(passwordBoxTooltip)) pbPassword.Tooltip = passwordBoxTooltip;

                string confirmBoxTooltip = this.aggregator.LangService.GetControlLabelTooltip(confirm, comboId2);
                if (!Common.Helpers.IsNullOrEmpty(confirmBoxTooltip)) pbPasswordConfirm.Tooltip = confirmBoxTooltip;

                // Both boxes share one handler, so editing either one rechecks the pair.
                this.pbPassword.ValueChanged += pbPassword_ValueChanged;
                this.pbPasswordConfirm.ValueChanged += pbPassword_ValueChanged;

                Common.HelpScope passwordScope = new Common.HelpScope();
                passwordScope.Feature = this.option.Type;
                passwordScope.ControlId = this.ComboID1;
                Common.HelpService.SetHelpScope(this.pbPassword, passwordScope);

                Common.HelpScope passwordLabelScope = new Common.HelpScope();
                passwordLabelScope.Feature = this.option.Type;
                passwordLabelScope.ControlId = this.StaticID1;
                Common.HelpService.SetHelpScope(this.tbPassword, passwordLabelScope );

                Common.HelpScope confirmScope = new Common.HelpScope();
                confirmScope.Feature = this.option.Type;
                confirmScope.ControlId = this.ComboID2;
                Common.HelpService.SetHelpScope(this.pbPasswordConfirm, confirmScope);

                Common.HelpScope confirmLabelScope = new Common.HelpScope();
                confirmLabelScope.Feature = this.option.Type;
                confirmLabelScope.ControlId = this.StaticID2;
                Common.HelpService.SetHelpScope(this.tbPasswordConfirm, confirmLabelScope);
            }
        }

        /// <summary>
        /// Backing field for IsPassword2Hidden; setting the property also collapses or shows the
        /// confirmation row.
        /// </summary>
        private bool isPassword2Hidden;
        public bool IsPassword2Hidden
        {
            get { return isPassword2Hidden; }
            set
            {
                isPassword2Hidden = value;
                this.spPasswordConfirm.Visibility = isPassword2Hidden ?
                    Visibility.Collapsed : Visibility.Visible;
            }
        }

        /// <summary>
        /// True when the confirmation box is hidden, otherwise when both values are equal by
        /// ordinal string comparison; two null values also count as equal.
        /// </summary>
        public bool IsPasswordsEquals()
        {
            return IsPassword2Hidden ||
                string.Equals(pbPassword.Value, pbPasswordConfirm.Value);
        }

        /// <summary>
        /// Checks the first box only, treating null and empty alike.
        /// </summary>
        public bool IsPasswordsEmpty()
        {
            return string.IsNullOrEmpty(pbPassword.Value);
        }

        /// <summary>
        /// Writes the first box's value into the option only when IsPasswordsEquals holds, so a
        /// mismatched pair leaves the option at its last matching value.
        /// </summary>
        private void pbPassword_ValueChanged(object sender, EventArgs e)
        {
            if (IsPasswordsEquals()) option.SetValue(pbPassword.Value);
        }
    }
}
