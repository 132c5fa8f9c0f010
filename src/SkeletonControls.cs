// SKELETON (being replaced by issues 6, 7 and 8): controls and windows the code names.
using System;
using System.Collections;
using System.Windows;
using System.Windows.Controls;
using TouchBasedUI.Common;

namespace TouchBasedUI
{
    public class NumSpinner : Control
    {
        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register("Value", typeof(double), typeof(NumSpinner));
        public double Value { get { return (double)GetValue(ValueProperty); } set { SetValue(ValueProperty, value); } }
        public double MinValue { get; set; }
        public double MaxValue { get; set; }
        public double Step { get; set; }
        public event EventHandler<EventArgs> ValueChanged;
    }

    public class TouchSlider : Slider
    {
        public int ItemsCount { get; set; }
        public int SelectedValue { get; set; }
    }

    public class ProgressRing : Control
    {
    }

    public class FavoritePopup : Window
    {
        public enum DialogType { Add, Delete, Rename }
        public FavoritePopup(ServiceAggregator aggregator, DialogType type, IDictionary icons) { throw new NotImplementedException(); }
        public string PresetName { get; set; }
        public string PresetDescription { get; set; }
        public ushort IconId { get; set; }
        public bool IsShared { get; set; }
    }

    public class EcoManager : UserControl
    {
        public EcoManager(FeatureOptionInfo ecoType, ServiceAggregator aggregator) { throw new NotImplementedException(); }
    }

    public class Preview : UserControl
    {
        public Preview(FeatureOptionInfo jogMode, FeatureOptionSetInfo orientation, FeatureOptionInfo layoutMode, FeatureOptionInfo nupCount,
            FeatureOptionInfo colorMode, FeatureOptionInfo duplex, FeatureOptionInfo nupLayout, FeatureOptionInfo secureMode,
            FeatureOptionInfo posterDivision, FeatureOptionSetInfo paperSize, FeatureOptionInfo width, FeatureOptionInfo height,
            FeatureOptionSetInfo previewLayout, FeatureOptionSetInfo waterMark, FeatureOptionSetInfo quality, FeatureOptionSetInfo ecoType,
            FeatureOptionSetInfo nupBorder, FeatureOptionInfo docType, FeatureOptionInfo tonerSave, FeatureOptionInfo headerFooter,
            ServiceAggregator aggregator) { throw new NotImplementedException(); }
    }
}
