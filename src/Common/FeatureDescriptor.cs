using System;

namespace TouchBasedUI.Common
{
    public partial class FeatureService
    {
        /// <summary>
        /// The texts of one feature from the driver: Name is the feature's string section (its
        /// capability name), Keyword its label keyword, and the control texts are looked up in that
        /// section.
        /// </summary>
        public class FeatureDescriptor
        {
            private readonly FeatureHandlerService handler;
            private readonly IntPtr feature;

            public FeatureDescriptor(FeatureHandlerService handler, CapabilityType type)
            {
                this.handler = handler;
                this.feature = handler.GetFeature(type);
                Type = type;
                Name = handler.GetCapabilityName(type);
                Keyword = handler.GetName(this.feature);
            }

            public CapabilityType Type { get; private set; }
            public string Name { get; private set; }
            public string Keyword { get; private set; }

            /// <summary>
            /// The control's text, and its tooltip (null when the control has none).
            /// </summary>
            public ControlDesc GetControlDesc(string controlId)
            {
                IntPtr control = handler.GetControl(feature, controlId);
                return Describe(handler.GetKeyword(control), handler.GetToolTip(control));
            }

            /// <summary>
            /// The feature's label, and its tooltip (the capability's TOOLTIP keyword).
            /// </summary>
            public ControlDesc GetFeatureDesc()
            {
                return Describe(Keyword, handler.GetCapabilityAttribute(Type, "TOOLTIP"));
            }

            public string GetControlTooltip(string controlId)
            {
                return GetControlDesc(controlId).ToolTip;
            }

            private ControlDesc Describe(string keyword, string toolTip)
            {
                return new ControlDesc
                {
                    Text = handler.GetLocalizedString(Name, keyword),
                    ToolTip = toolTip == null ? null : handler.GetLocalizedString(Name, toolTip)
                };
            }

            public class ControlDesc
            {
                public string Text { get; set; }
                public string ToolTip { get; set; }
            }
        }
    }
}
