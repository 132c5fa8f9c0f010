/*
 * Binds a WPF check box to one printer feature option and maps its checked state to a pair of
 * feature values. A public SetContent overload fixes those values and stores the aggregator and
 * combo id. It then calls the private SetContent, which loads the label, tooltips and state and
 * attaches the check handlers. From then on, user clicks write the mapped value into the feature
 * and push it through the batch update. Batch update notifications pull the feature value back
 * into the box, with the handlers detached.
 */
namespace TouchBasedUI
{
    using Common;
    using System;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;

    /// <summary>
    /// Interaction logic for CheckBox.xaml
    /// </summary>
    public partial class CheckBox : UserControl
    {
        ServiceAggregator aggregator;
        /// <summary>
        /// These are the values written when the box is checked or unchecked. IsChecked is derived
        /// by comparing the feature value with trueValue alone, so any other value shows as
        /// unchecked.
        /// </summary>
        object trueValue, falseValue;
        FeatureOptionInfo featureInfo;
        private string ComboID;
        public CheckBox()
        {
            InitializeComponent();
        }

        public void SetContent(FeatureOptionInfo cnt, ServiceAggregator aggregator, object trueValue, object falseValue, string comboId)
        {
            if (aggregator == null)
                throw new ArgumentNullException("aggregator");
            // This compares references, so it rejects the same object passed for both states.
            if (trueValue == falseValue)
                throw new ArgumentOutOfRangeException("falseValue");
            if (comboId == null)
                throw new ArgumentNullException("comboId");
            // The combo id, values and aggregator must be stored before the private SetContent,
            // which reads all of them. That method is also what sets featureInfo, so the
            // visibility line must come after it.
            ComboID = comboId;
            this.trueValue = trueValue;
            this.falseValue = falseValue;
            this.aggregator = aggregator;
            this.SetContent(cnt);
            this.aggregator.BatchUpdate.ValuesUpdated += BatchUpdate_ValuesUpdated;
            this.Visibility = featureInfo.IsVisible ? Visibility.Visible : Visibility.Collapsed;
        }

        public void SetContent(FeatureOptionSetInfo cnt, ServiceAggregator aggregator, object boolValue, string comboId, bool isboolValueTrue = true)
        {
            if (aggregator == null)
                throw new ArgumentNullException("aggregator");
            if (cnt == null)
                throw new ArgumentNullException("cnt");
            if (comboId == null)
                throw new ArgumentNullException("comboId");
            ComboID = comboId;
            if (isboolValueTrue)
            {
                trueValue = boolValue;
                // The false value is the first set element not equal to boolValue. First throws
                // InvalidOperationException if every element equals it.
                falseValue = cnt.Set.First(el => !object.Equals(boolValue, el));
            }
            else
            {
                falseValue = boolValue;
                trueValue = cnt.Set.First(el => !object.Equals(boolValue, el));
            }
            this.aggregator = aggregator;
            this.SetContent(cnt);
            this.aggregator.BatchUpdate.ValuesUpdated += BatchUpdate_ValuesUpdated;
            this.Visibility = featureInfo.IsVisible ? Visibility.Visible : Visibility.Collapsed;
            this.UpdateState();
        }

        public void SetContent(FeatureOptionInfo cnt, ServiceAggregator aggregator, string cntrID)
        {
            // Checked maps to ushort 1 and unchecked to ushort 0.
            SetContent(cnt, aggregator, (ushort)1, (ushort)0, cntrID);
        }

        private void UpdateState()
        {
            IsEnabled = !featureInfo.IsDisabled;
            string message = aggregator.ConstraintService.GetReasonMessage(featureInfo.Reasons, "");
            if (!string.IsNullOrEmpty(message))
            {
                // The current Bubble tooltip is closed before it is replaced or removed, so its
                // popup does not stay open.
                Helpers.As<Bubble>(ToolTip).Safely(tt => tt.IsOpen = false);
                ToolTip = new Bubble(message);
            }
            else
            {
                Helpers.As<Bubble>(ToolTip).Safely(tt => tt.IsOpen = false);
                ToolTip = null;
            }
        }

        void BatchUpdate_ValuesUpdated(object sender, ServiceUpdatedEventArgs e)
        {
            // Handlers are detached while IsChecked is set from the feature. Otherwise the Checked
            // or Unchecked event would call cbContent_Checked and send the same value back as a
            // new update.
            UnSubscribe();
            // The box refreshes when the feature is flagged for refresh after a reset, or when it
            // was one of this batch's initiators.
            if (featureInfo.IsNeedUpdateAfterReset || e.Initiators.Contains(featureInfo))
            {
                cbContent.IsChecked = object.Equals(featureInfo.Value, trueValue);
                UpdateState();
            }
            Subscribe();
        }

        void UnSubscribe()
        {
            cbContent.Checked -= cbContent_Checked;
            cbContent.Unchecked -= cbContent_Checked;
        }

        void Subscribe()
        {
            cbContent.Checked += cbContent_Checked;
            cbContent.Unchecked += cbContent_Checked;
        }

        private void SetContent(FeatureOptionInfo cnt)
        {
            featureInfo = cnt;
            HelpService.SetHelpScope(cbContent, new HelpScope { Feature = cnt.Type, ControlId = this.ComboID });
            cbContent.Content = aggregator.LangService.GetLabelText(featureInfo.Type);
            cbContent.IsChecked = object.Equals(featureInfo.Value, trueValue);
            string tooltip = aggregator.LangService.GetControlTooltip(featureInfo.Type);
            if (!string.IsNullOrEmpty(tooltip))
            {
                cbContent.ToolTip = new Bubble(tooltip);
            }
            this.UpdateState();
            Subscribe();
        }

        private void cbContent_Checked(object sender, RoutedEventArgs e)
        {
            // A null (indeterminate) IsChecked maps to falseValue, the same as unchecked.
            object value = cbContent.IsChecked == true ? trueValue : falseValue;
            // The value is written and broadcast only on a real change, so echoes of the current
            // value do nothing.
            if (!object.Equals(featureInfo.Value, value))
            {
                featureInfo.SetValue(value);
                aggregator.BatchUpdate.Update(sender as FrameworkElement, featureInfo);
            }
        }
    }
}
