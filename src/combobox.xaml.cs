/*
 * A combo box control that binds one feature option set to a drop-down, shows its localized label,
 * tooltip and help scope, and keeps the selection in sync in both directions. A user pick writes
 * the new value into the feature and sends it to the batch update service. When batch values are
 * updated, the control reads the value back while its SelectionChanged handler is detached, so the
 * programmatic change does not start another update.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;
using System.Collections.Generic;
using System.Windows.Media.Effects;
using TouchBasedUI.Common;

namespace TouchBasedUI
{
    /// <summary>
    /// Interaction logic for ComboBox.xaml
    /// </summary>
    public partial class ComboBox : UserControl
    {
        ServiceAggregator aggregator;
        IImageSource imageSource;
        FeatureOptionSetInfo featureInfo;

        string ComboID;
        string StaticID;

        /// <summary>
        /// cnt is cast to FeatureOptionSetInfo. Any other kind of option turns into null there, so
        /// SetContent throws ArgumentNullException naming cnt.
        /// </summary>
        public ComboBox(FeatureOptionInfo cnt, ServiceAggregator aggregator, string comboId, string staticId)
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

            if (staticId == null)
            {
                throw new ArgumentNullException("staticId");
            }


            this.ComboID = comboId;
            this.StaticID = staticId;

            this.aggregator = aggregator;
            SetContent(cnt as FeatureOptionSetInfo);

            this.aggregator.BatchUpdate.ValuesUpdated += 
                new EventHandler<ServiceUpdatedEventArgs>(BatchUpdate_ValuesUpdated);
        }

        public void SetContent(FeatureOptionSetInfo cnt)
        {
            if (cnt == null)
            {
                throw new ArgumentNullException("cnt");
            }

            featureInfo = cnt;

            Dictionary<object, string> strings = aggregator.LangService.GetStringsForSet(featureInfo.Type, featureInfo.Set);

            imageSource = new DefaultImageSelector(
                featureInfo, aggregator.BatchUpdate, aggregator.Service, strings, false, aggregator.LangService, false);

            // SelectedValue is matched against each item's Key, so featureInfo.Value shows as
            // selected only when it equals one of those keys.
            cbContent.SelectedValuePath = "Key";
            cbContent.DataContext = imageSource;
            cbContent.SelectedValue = featureInfo.Value;

            // The handler is attached only after the initial SelectedValue is set, so that
            // assignment does not reach cbContent_SelectionChanged or push an update.
            this.UpdateState();
            this.Subscribe();

            //label localization
            this.tbName.Text = aggregator.LangService.GetLabelText(featureInfo.Type);

            //Control tooltip localization
            string cnToolTip = aggregator.LangService.GetControlTooltip(featureInfo.Type);
            // The same tooltip text goes to both the combo and the label, and neither gets a
            // tooltip when the text is null or empty.
            if (cnToolTip.IsNullOrEmpty() == false)
            {
                this.cbContent.ToolTip = new Bubble(cnToolTip);
            }

            //Label tooltip localization
            if (cnToolTip.IsNullOrEmpty() == false)
            {
                this.tbName.ToolTip = new Bubble(cnToolTip);
            }

            //Help setup
            HelpService.SetHelpScope(this.cbContent, new HelpScope { Feature = cnt.Type, ControlId = ComboID });

            HelpService.SetHelpScope(this.tbName, new HelpScope { Feature = cnt.Type, ControlId = StaticID });
        }

        private void UpdateState()
        {
            this.IsEnabled = !featureInfo.IsDisabled;

            this.tbName.IsEco = featureInfo.IsEco;

            // When the reason message is empty, the current tooltip stays as it is. Otherwise, an
            // existing Bubble tooltip is closed before it is replaced, so an open popup does not
            // linger.
            string reasonHover = aggregator.ConstraintService.GetReasonMessage(featureInfo.Reasons, "");

            if (reasonHover.IsNullOrEmpty() == false)
            {
                this.ToolTip.As<Bubble>().Safely(tt => tt.IsOpen = false);
                this.ToolTip = new Bubble(reasonHover);
            }
        }

        private void BatchUpdate_ValuesUpdated(object sender, ServiceUpdatedEventArgs e)
        {
            // The handler is detached while SelectedValue is refreshed and attached again at the
            // end.
            this.UnSubscribe();

            // The refresh runs only when the feature is flagged to update after a reset or is one
            // of the update's initiators.
            if (featureInfo.IsNeedUpdateAfterReset || e.Initiators.Contains(featureInfo))
            {
                cbContent.SelectedValue = featureInfo.Value;
                this.UpdateState();
            }

            this.Subscribe();
        }

        private void UnSubscribe()
        {
            this.cbContent.SelectionChanged -= cbContent_SelectionChanged;
        }

        private void Subscribe()
        {
            this.cbContent.SelectionChanged += cbContent_SelectionChanged;
        }

        private void cbContent_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // An update is sent only when the value actually changed, so reselecting the current
            // key does nothing.
            if (!Equals(featureInfo.Value, cbContent.SelectedValue))
            {
                featureInfo.SetValue(cbContent.SelectedValue);
                aggregator.BatchUpdate.Update(sender as FrameworkElement, new FeatureOptionInfo[] { featureInfo });
            }
        }

        /// <summary>
        /// Opening the drop-down asks the bound image source to refresh its images before the items
        /// are shown.
        /// </summary>
        private void cbContent_DropDownOpened(object sender, EventArgs e)
        {
            System.Windows.Controls.ComboBox cb = sender as System.Windows.Controls.ComboBox;

            if (cb != null)
            {
                IImageSource source = cb.DataContext as IImageSource;

                if (source != null)
                {
                    source.UpdateImages(true);
                }
            }
        }

    }
}
