// SKELETON (being replaced by issue 7): the eco marker of the eco preview.
using System;
using System.Collections;
using System.Windows;
using System.Windows.Controls;
using TouchBasedUI.Common;

namespace TouchBasedUI
{
    public class EcoManager : UserControl
    {
        public EcoManager(FeatureOptionInfo ecoType, ServiceAggregator aggregator) { throw new NotImplementedException(); }
    }
}
