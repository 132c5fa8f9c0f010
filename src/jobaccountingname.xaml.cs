/*
 * User control that pairs a combo box of preset choices with a validated text box for a
 * job-accounting text option. Each combo key, through the settings map, decides whether the text
 * box is editable and whether a fixed text overrides the option. Combo changes rewrite both option
 * objects, and text edits go straight into the text option. Handlers are detached around
 * programmatic updates so the control does not feed its own changes back.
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
    /// Interaction logic for JobAccountingName.xaml
    /// </summary>
    public partial class JobAccountingName : UserControl
    {
        private ServiceAggregator aggregator;
        /// <summary>
        /// Maps each combo key to a fixed text, or null when the user may type freely, and to
        /// whether the text box is enabled for that key.
        /// </summary>
        private Dictionary<object, Tuple<string, bool>> settings;
        private FeatureOptionTextInfo option;
        private FeatureOptionInfo optionType;
        private IImageSource optionISource;

        private string ValidatorWrongCharacterTitle;
        private string ValidatorWrongCharacterText;
        private string ComboID;
        private string StaticID;
        public JobAccountingName()
        {
            InitializeComponent();
        }

        /// <summary>
        /// option must be a FeatureOptionTextInfo; otherwise the as cast yields null and
        /// SetInitialValue fails on option.Type. Handlers are attached only after the initial value
        /// is applied, so the setup does not pass back through them.
        /// </summary>
        public void SetContent(Dictionary<object, Tuple<string, bool>> settings, FeatureOptionInfo option, FeatureOptionInfo optionType, ServiceAggregator aggregator, string comboId, string staticId, string WrongCharacterTitle, string WrongCharacterText)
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
            ComboID = comboId;
            StaticID = staticId;
            this.settings = settings;
            this.option = option as FeatureOptionTextInfo;
            this.optionType = optionType;
            this.aggregator = aggregator;
            ValidatorWrongCharacterTitle = WrongCharacterTitle;
            ValidatorWrongCharacterText = WrongCharacterText;
            this.SetInitialValue();
            this.Subscribe();
        }

        private void SetInitialValue()
        {
            // Combo entries come from the settings keys in dictionary order, and LangService
            // supplies their display strings.
            var lst = settings.Select(el => el.Key).ToList();
            tbLabel.Text = aggregator.LangService.GetLabelText(option.Type);

            string toolTip = aggregator.LangService.GetControlLabelTooltip(option.Type);
            if (!toolTip.IsNullOrEmpty())
            {
                tbLabel.ToolTip = new Bubble(toolTip);
            }

            string comboToolTip = aggregator.LangService.GetControlLabelTooltip(option.Type, ComboID);
            if (!comboToolTip.IsNullOrEmpty())
            {
                cb.ToolTip = new Bubble(comboToolTip);
                tbxValue.ToolTip = new Bubble(comboToolTip);
            }

            cb.ItemsSource = aggregator.LangService.GetStringsForSet(option.Type, lst);
            cb.DisplayMemberPath = "Value";
            cb.SelectedValuePath = "Key";
            var val = optionType.Value;
            // The initial selection is taken from optionType's stored value, which must be one of
            // the settings keys for SetValue below to find it.
            cb.SelectedValue = val;

            // The validator uses the option's own constraints; its first argument is the negation
            // of IsAlphanum.
            JAValidator validator = new JAValidator(!option.IsAlphanum,
                                                option.IsAlphanumExtended,
                                                true,
                                                option.RestrictedSymbols,
                                                option.MinLength,
                                                option.MaxLength,
                                                option.MaxDomainLength,
                                                String.Empty);
            validator.ToolTipTitle = this.ValidatorWrongCharacterTitle;
            validator.ToolTipText = this.ValidatorWrongCharacterText;
            validator.SetText((string)option.Value);
            tbxValue.Validator = validator;
            // Applies the rule for the selected key, which can overwrite the option text the
            // validator was just given.
            this.SetValue(val); /*MAIN SET*/



            // The text box and the combo share the combo's help id, and the label uses the static
            // id.
            HelpService.SetHelpScope(tbxValue, new HelpScope { Feature = option.Type, ControlId = this.ComboID });
            HelpService.SetHelpScope(cb, new HelpScope { Feature = option.Type, ControlId = this.ComboID });
            HelpService.SetHelpScope(tbLabel, new HelpScope { Feature = option.Type, ControlId = this.StaticID });

        }


        /// <summary>
        /// Unsubscribes first so that assigning tbxValue.Value does not trigger
        /// tbxValue_TextChanged and write back. With settings {A: (null, true), B: ("guest",
        /// false)}, choosing B disables the box and stores "guest" in both the box and the option.
        /// Choosing A again enables the box and shows the option's current value, which is still
        /// "guest". A selection that is not a key throws from the dictionary lookup.
        /// </summary>
        private void SetValue(object comboboxSelection)
        {
            this.UnSubscribe();
            var values = settings[comboboxSelection];

            tbxValue.IsEnabled = values.Item2;
            optionType.SetValue(comboboxSelection);
            if (values.Item1 == null)
            {
                tbxValue.Value = option.Value.ToString();
            }
            else
            {
                tbxValue.Value = values.Item1;
                option.SetValue(values.Item1);
            }
            this.Subscribe();
        }

        private void Subscribe()
        {
            // Detached first, so that a second call does not attach the handlers twice.
            this.UnSubscribe();
            tbxValue.ValueChanged += new EventHandler(tbxValue_TextChanged);
            cb.SelectionChanged += new SelectionChangedEventHandler(cb_SelectionChanged);
        }

        /// <summary>
        /// Removing a handler that is not attached has no effect, so this can run before any
        /// Subscribe without changing anything.
        /// </summary>
        private void UnSubscribe()
        {
            tbxValue.ValueChanged -= new EventHandler(tbxValue_TextChanged);
            cb.SelectionChanged -= new SelectionChangedEventHandler(cb_SelectionChanged);
        }

        private void cb_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            this.SetValue(cb.SelectedValue);
        }


        /// <summary>
        /// Each edit is written straight into option, and that value is what appears later when a
        /// key with null text is selected.
        /// </summary>
        private void tbxValue_TextChanged(object sender, EventArgs e)
        {
            this.option.SetValue(tbxValue.Value);
        }
    }
}
