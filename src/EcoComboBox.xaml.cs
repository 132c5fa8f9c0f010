/*
 * Binds a feature option set to a combo box with a label, and keeps the two in step through the
 * aggregator's batch update service. SetContent must run first. It stores the option, makes an
 * image source over the option's localized strings the list's data context, selects the current
 * value, applies enabled, eco and restriction state, and wires tooltips and help scopes. A user
 * selection writes the value into the option and sends it to BatchUpdate. When BatchUpdate reports
 * new values, the selection and state are refreshed with the selection handler detached, so the
 * refresh is not sent back.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using TouchBasedUI.Common;

namespace TouchBasedUI
{
    /// <summary>
    /// Interaction logic for EcoComboBox.xaml
    /// </summary>
    public partial class EcoComboBox : UserControl
    {
        /// <summary>
        /// Backing store for LabelWidth, with 0.0 as its default until a caller sets a width.
        /// </summary>
        public static readonly DependencyProperty LabelWidthProperty =
            DependencyProperty.Register("LabelWidth", typeof(double), typeof(EcoComboBox), new PropertyMetadata(0.0));

        private Common.FeatureOptionSetInfo featureInfo;
        private Common.ServiceAggregator aggregator;
        private IImageSource imageSource; // the set of images for featureInfo.set

        private string ComboID;
        private string StaticID;

        public EcoComboBox()
        {
            InitializeComponent();
        }

        public double LabelWidth
        {
            set { SetValue(LabelWidthProperty, value); }
            get { return (double)GetValue(LabelWidthProperty); }
        }

        /// <summary>
        /// aggregator, comboId, staticId and cnt must be non-null, or ArgumentNullException is
        /// thrown. comboId and staticId become the help control ids of the list and of the label.
        /// </summary>
        public void SetContent(FeatureOptionSetInfo cnt, ServiceAggregator aggregator, string comboId, string staticId)
        {
            if (aggregator == null) throw new ArgumentNullException("aggregator");
            if (comboId == null) throw new ArgumentNullException("comboId");
            if (staticId == null) throw new ArgumentNullException("staticId");
            ComboID = comboId;
            StaticID = staticId;
           
            this.aggregator = aggregator;
            if (cnt == null) throw new ArgumentNullException("cnt");
            featureInfo = cnt;

            // Localized strings for the option set, keyed by option value, handed to the image
            // source that the list shows.
            Dictionary<object, string> datasource = this.aggregator.LangService.GetStringsForSet(featureInfo.Type, featureInfo.Set);
            this.imageSource = new DefaultImageSelector(featureInfo, this.aggregator.BatchUpdate, this.aggregator.Service, datasource, true, this.aggregator.LangService, false);
            // Items are matched by their Key, so SelectedValue compares directly against
            // featureInfo.Value.
            this.cbContent.SelectedValuePath = "Key";
            this.cbContent.DataContext = imageSource;
            this.cbContent.SelectedValue = featureInfo.Value;

            // State and selection are applied before Subscribe, so setting the initial value does
            // not reach cbContent_SelectionChanged and does not start an update.
            UpdateState();

            Subscribe();

            this.tbName.Text = this.aggregator.LangService.GetLabelText(featureInfo.Type);
            // Label and list get separate tooltips, looked up by feature type together with each
            // control's id; an empty lookup leaves that tooltip unset.
            string tooltipStatic = this.aggregator.LangService.GetControlLabelTooltip(featureInfo.Type, StaticID);
            string tooltipCombo = this.aggregator.LangService.GetControlLabelTooltip(featureInfo.Type, ComboID);

            if (!Helpers.IsNullOrEmpty(tooltipStatic))
                tbName.ToolTip = new Bubble(tooltipStatic);

            if (!Helpers.IsNullOrEmpty(tooltipCombo))
                cbContent.ToolTip = new Bubble(tooltipCombo);

            /// register unique ControlID for event sink
            HelpScope helpScopeCombo = new HelpScope();
            helpScopeCombo.Feature = cnt.Type;
            helpScopeCombo.ControlId = ComboID;
            Common.HelpService.SetHelpScope(this.cbContent, helpScopeCombo);

            HelpScope helpScopeStatic = new HelpScope();
            helpScopeStatic.Feature = cnt.Type;
            helpScopeStatic.ControlId = StaticID;
            Common.HelpService.SetHelpScope(this.tbName, helpScopeStatic);

            // From here on every batch update raised by the aggregator reaches
            // BatchUpdate_ValuesUpdated.
            this.aggregator.BatchUpdate.ValuesUpdated += BatchUpdate_ValuesUpdated;
        }


        /// <summary>
        /// A disabled option disables the whole control. An open restriction bubble is closed
        /// before it is replaced, so it does not linger. With no message, the tooltip is removed.
        /// </summary>
        private void UpdateState()
        {
            this.IsEnabled = !this.featureInfo.IsDisabled;
            this.tbName.IsEco = this.featureInfo.IsEco;
                // With no reason message the else branch runs, which closes any open bubble and
                // removes the control tooltip.
                string message = aggregator.ConstraintService.GetReasonMessage(featureInfo.Reasons, "");
                if (!Helpers.IsNullOrEmpty(message))
                {
                    Helpers.Safely(Helpers.As<Bubble>(ToolTip), tt => tt.IsOpen = false);
                    ToolTip = new Bubble(message);
                }
                else
                {
                    Helpers.Safely(Helpers.As<Bubble>(ToolTip), tt => tt.IsOpen = false);
                    ToolTip = null;
                }
        }

        /// <summary>
        /// Refreshes only when this option was among the update's initiators or is marked as
        /// needing an update after a reset. The selection handler is removed around the refresh, so
        /// assigning SelectedValue here is not sent back to BatchUpdate as a user change.
        /// </summary>
        private void BatchUpdate_ValuesUpdated(object sender, ServiceUpdatedEventArgs e)
        {
            UnSubscribe();
            if (featureInfo.IsNeedUpdateAfterReset || e.Initiators.Contains(featureInfo))
            {
                cbContent.SelectedValue = featureInfo.Value;
                UpdateState();
            }
            Subscribe();
        }

        private void UnSubscribe()
        {
            cbContent.SelectionChanged -= cbContent_SelectionChanged;
        }

        private void Subscribe()
        {
            cbContent.SelectionChanged += cbContent_SelectionChanged; // subscribe
        }

        /// <summary>
        /// object.Equals also covers null on either side. When the value differs, it is stored in
        /// the option and BatchUpdate.Update is called with the list as the source element.
        /// </summary>
        private void cbContent_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // defend against circularly propagated property value changes
            if (!object.Equals(featureInfo.Value, cbContent.SelectedValue))
            {
                featureInfo.SetValue(cbContent.SelectedValue);
                aggregator.BatchUpdate.Update(sender as FrameworkElement, featureInfo);
            }
        }


        /// <summary>
        /// When the drop-down opens, the list's data context, if it is an image source, is asked to
        /// update its images so the shown items are current.
        /// </summary>
        private void cbContent_DropDownOpened(object sender, EventArgs e)
        {
            var combo = sender as ComboBox;
            if (combo != null)
            {
                var model = combo.DataContext as IImageSource;
                if (model != null)
                    model.UpdateImages(true);
            }
        }
    }
}
