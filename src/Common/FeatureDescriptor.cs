// SKELETON (being replaced by issue 3): a feature's label, keyword and control texts from the driver.
using System;

namespace TouchBasedUI.Common
{
    public partial class FeatureService
    {
        public class FeatureDescriptor
        {
            public FeatureDescriptor(FeatureHandlerService handler, CapabilityType type) { throw new NotImplementedException(); }

            public CapabilityType Type { get; private set; }
            public string Name { get; private set; }
            public string Keyword { get; private set; }

            public ControlDesc GetControlDesc(string controlId) { throw new NotImplementedException(); }
            public ControlDesc GetFeatureDesc() { throw new NotImplementedException(); }
            public string GetControlTooltip(string controlId) { throw new NotImplementedException(); }

            public class ControlDesc
            {
                public string Text { get; set; }
                public string ToolTip { get; set; }
            }
        }
    }
}
