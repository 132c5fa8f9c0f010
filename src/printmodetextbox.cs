/*
 * Edits a text print option in a validated text box. SetContent checks and stores its inputs, then
 * SetInitialValue fills the label, the validator, the current value and the tooltips. Only after
 * that is the box wired, so each change of its value is written back to the option.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using TouchBasedUI.Common;
using System.Printing;

namespace TouchBasedUI
{
	/// <summary>
	/// Interaction логики для PrintModeTextBox.xaml
	/// </summary>
	public partial class PrintModeTextBox : UserControl
	{
		/// <summary>
		/// Aggregator
		/// </summary>
		ServiceAggregator aggregator;
		/// <summary>
		/// Text feature option
		/// </summary>
		FeatureOptionTextInfo option;
		/// <summary>
		/// Feature option source
		/// </summary>
		IImageSource optionISource;

		string cntrlId;
		string ValidatorWrongCharacterTitle;
		string ValidatorWrongCharacterText;

		public PrintModeTextBox()
		{
			InitializeComponent();
		}

		/// <summary>
		/// Sets control data
		/// </summary>
		/// <param name="option">Feature option info</param>
		/// <param name="aggregator">Service aggregator implementation</param>
		/// <param name="cntrlId">name of the control</param>
		/// <param name="WrongCharacterTitle">title of the wrong character tooltip</param>
		/// <param name="WrongCharacterText">text of the wrong character tooltip</param>
		public void SetContent
			(
			FeatureOptionInfo option,
			ServiceAggregator aggregator,
			string cntrlId,
			string WrongCharacterTitle,
			string WrongCharacterText
			)
		{
			if (option == null)
				throw new ArgumentNullException("option");
			if (aggregator == null)
				throw new ArgumentNullException("aggregator");
			if (cntrlId == null)
				throw new ArgumentNullException("cntrlId");
			this.cntrlId = cntrlId;

			// option must be a FeatureOptionTextInfo. Any other type leaves this.option null, and
			// its first use in SetInitialValue throws a NullReferenceException.
			this.option = option as FeatureOptionTextInfo;
			this.aggregator = aggregator;
			// Stored before SetInitialValue, which copies them into the validator's tooltip.
			ValidatorWrongCharacterTitle = WrongCharacterTitle;
			ValidatorWrongCharacterText = WrongCharacterText;
			SetInitialValue();
		
			Subscribe();

			HelpService.SetHelpScope
				(
				spJobName,
				new HelpScope()
				{
					Feature = this.option.Type,
					ControlId = this.cntrlId
				}
				);
		}

		private void SetInitialValue()
		{
			tbLabel.Text = aggregator.LangService.GetLabelText(option.Type);

			// Built from the option's character and length limits, and given the stored value
			// before it is attached to the text box.
			var validator = new JAValidator
							(
							!option.IsAlphanum,
							option.IsAlphanumExtended,
							true,
							option.RestrictedSymbols,
							option.MinLength,
							option.MaxLength,
							option.MaxDomainLength,
							String.Empty
							);

			validator.ToolTipTitle = ValidatorWrongCharacterTitle;
			validator.ToolTipText = ValidatorWrongCharacterText;

			validator.SetText((string)option.Value);
			tbxValue.Validator = validator;

			tbxValue.Value = (string)option.Value;

			string tooltip = aggregator.LangService.GetControlLabelTooltip(option.Type);
			if (!Helpers.IsNullOrEmpty(tooltip))
			{
				tbLabel.ToolTip = new Bubble(tooltip);
			}

			// This second lookup adds the control id, so the box can carry a tooltip separate from
			// the label's. Each tooltip is set only when its text is non-empty.
			tooltip = aggregator.LangService.GetControlLabelTooltip(option.Type, cntrlId);
			if (!Helpers.IsNullOrEmpty(tooltip))
			{
				tbxValue.ToolTip = new Bubble(tooltip);
			}
		}

		private void Subscribe()
		{
			tbxValue.ValueChanged += tbxValue_TextChanged;
		}

		private void UnSubscribe()
		{
			tbxValue.ValueChanged -= tbxValue_TextChanged;
		}

		private void tbxValue_TextChanged(object sender, EventArgs e)
		{
			option.SetValue(tbxValue.Value);
		}
	}
}
