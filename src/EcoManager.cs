using System.Windows.Controls;
using TouchBasedUI.Common;

namespace TouchBasedUI
{
    /// <summary>
    /// The preview manager beside the eco preview: the editor of the eco printing type. Its combo
    /// writes the choice through the batch update like every other combo, so the Eco page and the
    /// preview's bars follow it.
    /// </summary>
    public class EcoManager : UserControl
    {
        public EcoManager(FeatureOptionSetInfo ecoType, ServiceAggregator aggregator)
        {
            // The label keeps its own width here, beside the preview's bars.
            var combo = new EcoComboBox { LabelWidth = double.NaN };
            combo.SetContent(ecoType, aggregator, "EcoPrintingTypesCombo", string.Empty);
            Content = combo;
        }
    }
}
