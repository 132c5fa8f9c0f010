/*
 * Pairs a preset combobox with a validated text box to edit one text option, such as a job name or
 * user ID. SetContent takes a table mapping each preset key to a fixed text, or to null to keep
 * the typed text, plus whether the box is editable. It then picks the initial preset, sets up
 * labels, tooltips, validator and help scopes, and attaches the handlers. Choosing a preset writes
 * its fixed text into the option and locks or unlocks the box, while typing writes the text
 * straight into the option.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using TouchBasedUI.Common;

namespace TouchBasedUI
{
    /// <summary>
    /// Interaction logic for PrintModeName.xaml
    /// </summary>
    public partial class PrintModeName : UserControl
    {
        ServiceAggregator aggregator;
        Dictionary<object, Tuple<string, bool>> settings;
        FeatureOptionTextInfo option;
        IImageSource optionISource;

        string ComboID;
        string StaticID;

        string ValidatorWrongCharacterTitle;
        string ValidatorWrongCharacterText;

        public PrintModeName()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// Must be called before the control is used. The five checked arguments throw
        /// ArgumentNullException when null, while the two balloon strings may be null. The option
        /// must actually be a FeatureOptionTextInfo: otherwise the cast yields null and
        /// SetInitialValue throws.
        /// </summary>
        public void SetContent(
            Dictionary<object, Tuple<string, bool>> settings
            , FeatureOptionInfo option
            , ServiceAggregator aggregator
            , string comboId
            , string staticId
            , string WrongCharacterTitle
            , string WrongCharacterText)
        {
            if (settings == null)
            {
                throw new ArgumentNullException("settings");
            }

            if (option == null)
            {
                throw new ArgumentNullException("option");
            }

            if (aggregator == null)
            {
                throw new ArgumentNullException("aggregator");
            }

            if (comboId == null)
            {
                throw new ArgumentNullException("comboId");
            }

            if (staticId == null)
            {
                throw new ArgumentNullException("staticId");
            }

            this.ComboID = comboId;
            this.StaticID = staticId;

            this.settings = settings;
            this.option = option as FeatureOptionTextInfo;
            this.aggregator = aggregator;

            this.ValidatorWrongCharacterTitle = WrongCharacterTitle;
            this.ValidatorWrongCharacterText = WrongCharacterText;

            SetInitialValue();
            Subscribe();
        }

        private void SetInitialValue()
        {
            // The preset keys are localized through GetStringsForSet. The combobox shows each
            // entry's Value and selects by its Key.
            List<object> items = this.settings.Select(el => el.Key).ToList();

            tbLabel.Text = this.aggregator.LangService.GetLabelText(this.option.Type);
            string labelTooltip = aggregator.LangService.GetControlLabelTooltip(this.option.Type);
            if (!labelTooltip.IsNullOrEmpty())
            {
                tbLabel.ToolTip = new Bubble(labelTooltip);
            }

            string tooltip = aggregator.LangService.GetControlLabelTooltip(this.option.Type, ComboID);
            if (!tooltip.IsNullOrEmpty())
            {
                cb.ToolTip = new Bubble(tooltip);
                tbxValue.ToolTip = new Bubble(tooltip);
            }

            this.cb.ItemsSource = aggregator.LangService.GetStringsForSet(option.Type, items);
            this.cb.DisplayMemberPath = "Value";
            this.cb.SelectedValuePath = "Key";

            object userSetting = null;
            // The loop keeps overwriting, so if several presets carry the current text, the last
            // one wins. If none matches, the first editable preset is used, and First throws
            // InvalidOperationException when the table has no editable preset.
            foreach (var el in this.settings)
            {
                if (Equals(el.Value.Item1, option.Value))
                {
                    userSetting = el.Key;
                }
            }

            if (userSetting == null)
            {
                userSetting = this.settings.First(el => el.Value.Item2).Key;
            }

            cb.SelectedValue = userSetting;

            // The validator is built from the option's character class and length limits, and it
            // is seeded with the current text before being attached to the box.
            JAValidator validator = new JAValidator(!option.IsAlphanum, option.IsAlphanumExtended, true, option.RestrictedSymbols, option.MinLength, option.MaxLength, option.MaxDomainLength, String.Empty);
            validator.ToolTipTitle = ValidatorWrongCharacterTitle;
            validator.ToolTipText = ValidatorWrongCharacterText;
            validator.SetText((string)this.option.Value);

            this.tbxValue.Validator = validator;

            SetValue(userSetting);

            // The text box and the combobox share the combo's help id, while the label uses the
            // static id.
            HelpService.SetHelpScope(this.tbxValue,
                new HelpScope()
                {
                    Feature = this.option.Type,
                    ControlId = this.ComboID
                });

            HelpService.SetHelpScope(this.cb,
                new HelpScope()
                {
                    Feature = this.option.Type,
                    ControlId = this.ComboID
                });

            HelpService.SetHelpScope(this.tbLabel,
                new HelpScope()
                {
                    Feature = this.option.Type,
                    ControlId = this.StaticID
                });
        }

        /// <summary>
        /// Handlers are detached while the box text is set, so this programmatic change is not
        /// echoed back through tbxValue_TextChanged. A null preset text keeps the option's value
        /// and only shows it; otherwise the text is both shown and stored in the option. For
        /// example, the ComputerName preset writes the machine name and disables editing.
        /// </summary>
        private void SetValue(object comboboxSelection)
        {
            UnSubscribe();
            Tuple<string, bool> tuple = this.settings[comboboxSelection];
            tbxValue.IsEnabled = tuple.Item2;

            if (tuple.Item1 == null)
            {
                tbxValue.Value = this.option.Value.ToString();
            }
            else
            {
                tbxValue.Value = tuple.Item1;
                this.option.SetValue(tuple.Item1);
            }
            Subscribe();
        }

        private void Subscribe()
        {
            // Detached first, so that a second call does not attach the handlers twice.
            UnSubscribe();
            this.tbxValue.ValueChanged += new EventHandler(tbxValue_TextChanged);
            this.cb.SelectionChanged += new SelectionChangedEventHandler(cb_SelectionChanged);
        }

        private void UnSubscribe()
        {
            // Removing with new delegate instances works because delegates compare equal by target
            // and method, and removing a handler that is not attached does nothing.
            this.tbxValue.ValueChanged -= new EventHandler(tbxValue_TextChanged);
            this.cb.SelectionChanged -= new SelectionChangedEventHandler(cb_SelectionChanged);
        }

        void cb_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            SetValue(this.cb.SelectedValue);
        }

        /// <summary>
        /// Each ValueChanged writes the box's current text into the option.
        /// </summary>
        private void tbxValue_TextChanged(object sender, EventArgs e)
        {
            this.option.SetValue(this.tbxValue.Value);
        }
    }
}
