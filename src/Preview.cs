// SKELETON (being replaced by issue 7): the page preview beside the main tab.
using System;
using System.Collections;
using System.Windows;
using System.Windows.Controls;
using TouchBasedUI.Common;

namespace TouchBasedUI
{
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
