using System;
using System.Windows;
using System.Windows.Controls;
using TouchBasedUI.Common;

namespace TouchBasedUI
{
    /// <summary>
    /// The eco marker beside the eco preview: the eco printing option's label and its current
    /// choice, refreshed when the settings change.
    /// </summary>
    public class EcoManager : UserControl
    {
        private readonly FeatureOptionInfo ecoType;
        private readonly ServiceAggregator aggregator;
        private readonly TextBlock text = new TextBlock { TextWrapping = TextWrapping.Wrap, Margin = new Thickness(6) };

        public EcoManager(FeatureOptionInfo ecoType, ServiceAggregator aggregator)
        {
            if (ecoType == null)
                throw new ArgumentNullException("ecoType");
            if (aggregator == null)
                throw new ArgumentNullException("aggregator");

            this.ecoType = ecoType;
            this.aggregator = aggregator;
            Content = text;
            UpdateText();
            aggregator.BatchUpdate.ValuesUpdated += (s, e) => UpdateText();
        }

        private void UpdateText()
        {
            var lang = aggregator.LangService;
            text.Text = lang.GetLabelText(ecoType.Type) + ": " + lang.GetStringForValue(ecoType.Type, ecoType.Value);
        }
    }
}
