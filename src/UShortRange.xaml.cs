/*
 * Binds an unsigned 16-bit range option to the nsValue numeric control and keeps it in step with
 * the shared batch-update service. SetContent copies the option's Min, Max and value into the
 * control, then sets enabled state, a constraint-reason bubble and an optional language tooltip.
 * User changes are stored in the option and passed to BatchUpdate.Update. ValuesUpdated
 * notifications reload the value when this option started the batch or needs a refresh after a
 * reset, with ValueChanged detached meanwhile.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Media3D;
using TouchBasedUI.Common;
using TouchBasedUI.Common.OptionItems;

namespace TouchBasedUI
{
    /// <summary>
    /// Interaction logic for UShortRange.xaml
    /// </summary>
    public partial class UShortRange: UserControl
    {
        private ServiceAggregator aggregator;
        private FeatureOptionIntRangeInfo featureInfo;
        /// <summary>
        /// Help-scope control id for nsValue; the constructor rejects null.
        /// </summary>
        private string ComboID;

        public UShortRange(FeatureOptionIntRangeInfo feature, ServiceAggregator aggregator, string comboId)
        {
            InitializeComponent();

            if (aggregator == null)
            {
                throw new ArgumentNullException("aggregator");
            }            
            if (comboId == null)
            {
                throw new ArgumentNullException("comboId");
            }            
            ComboID = comboId;
            this.aggregator = aggregator;
            SetContent(feature);            
        
           this.aggregator.BatchUpdate.ValuesUpdated += BatchUpdate_ValuesUpdated;
        }

        public void SetContent(FeatureOptionIntRangeInfo cnt)
        {
            if (cnt == null)
            {
                throw new ArgumentNullException("cnt");
            }
            featureInfo = cnt;
            nsValue.MaxValue = featureInfo.Max;
            nsValue.MinValue = featureInfo.Min;
            // Unboxing needs Value to hold a boxed ushort. On the constructor's call the handler
            // is not yet attached, so this write is not reported back.
            nsValue.Value = (ushort)featureInfo.Value;
            UpdateState();
            Subscribe();
            // This tooltip sits on nsValue, apart from the constraint bubble on the user control.
            // It is set only when non-empty, so an empty result leaves any earlier one in place.
            string tooltip = aggregator.LangService.GetControlTooltip(featureInfo.Type);
            if(!Helpers.IsNullOrEmpty(tooltip))
            {
                nsValue.ToolTip = new Bubble(tooltip);
            }
            HelpService.SetHelpScope(nsValue, new HelpScope { Feature = cnt.Type, ControlId = ComboID });
        }

        private void BatchUpdate_ValuesUpdated(object sender, ServiceUpdatedEventArgs e)
        {
            // handle values of other controls
            UnSubscribe();
            if (featureInfo.IsNeedUpdateAfterReset || e.Initiators.Contains(featureInfo))
            {
                nsValue.Value = (ushort) featureInfo.Value;
                UpdateState();
            }
            Subscribe();
        }

        private void UpdateState()
        {
            // A disabled option disables the whole user control.
            IsEnabled = !featureInfo.IsDisabled;
            string msg = aggregator.ConstraintService.GetReasonMessage(featureInfo.Reasons);
            // An empty message removes the tooltip; a new one closes the old bubble first.
            if (!Helpers.IsNullOrEmpty(msg))
            {
                (ToolTip as Bubble).Safely(tt => tt.IsOpen = false);
                ToolTip = new Bubble(msg);
            }
            else
            {
                (ToolTip as Bubble).Safely(tt => tt.IsOpen = false);
                ToolTip = null;
            }
        }

        private void UnSubscribe()
        {
            nsValue.ValueChanged -= new EventHandler<EventArgs>(nsValue_ValueChanged);
        }

        void nsValue_ValueChanged(object sender, EventArgs e)
        {
            // Both sides are ushort, so Equals compares by value: for example, a stored 5 against
            // a shown 5 sends nothing, which also stops echoes of values put back by code.
            if (!Equals(featureInfo.Value, (ushort)nsValue.Value))
            {
                featureInfo.SetValue((ushort)nsValue.Value);
                aggregator.BatchUpdate.Update(sender as FrameworkElement, featureInfo);                
            }
        }

        private void Subscribe()
        {
            nsValue.ValueChanged += new EventHandler<EventArgs>(nsValue_ValueChanged);  
        }
    }
}
