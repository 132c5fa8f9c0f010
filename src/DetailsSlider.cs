/*
 * Shows one set-valued feature option as a label, a combo box and a slider. The combo lists the
 * option's localized strings keyed by option value. A user selection writes the key into the
 * option and sends it through the aggregator's BatchUpdate. Batch notifications reload the combo
 * selection with its handler detached, so the reload is not sent back. Enabled state, eco marking,
 * tooltips and help scopes come from the option and the aggregator's services.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using TouchBasedUI.Common;
using System.Linq;

namespace TouchBasedUI
{
    using StringDictionary = Dictionary<Object, String>;

    //sliding-combo controls for complexed features 
    public partial class DetailsSlider : UserControl
    {
        private ServiceAggregator aggregator;
        private FeatureOptionSetInfo featureInfo;
        /// <summary>
        /// Help control id for the slider and the combo; StaticID is the one used for the label.
        /// </summary>
        private string ComboID;
        private string StaticID;
        
        public DetailsSlider(FeatureOptionInfo cnt, ServiceAggregator aggregator,string comboId,string staticId)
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
            // An option of another type becomes null here, and SetContent then throws
            // ArgumentNullException for cnt.
            SetContent(cnt as FeatureOptionSetInfo);
            this.aggregator.BatchUpdate.ValuesUpdated += new EventHandler<ServiceUpdatedEventArgs>(BatchUpdate_ValuesUpdated);
        }
       
        public void SetContent(FeatureOptionSetInfo cnt)
        {
            if (cnt == null)
            {
                throw new ArgumentNullException("cnt");
            }
            featureInfo = cnt;


            //collections to bind ..
            StringDictionary values = aggregator.LangService.GetStringsForSet(featureInfo.Type, featureInfo.Set);
            // Items must be empty before ItemsSource is assigned, or WPF throws.
            cbContent.Items.Clear();
            cbContent.DisplayMemberPath = "Value";
            cbContent.SelectedValuePath = "Key";
            cbContent.ItemsSource = values;
            cbContent.SelectedValue = featureInfo.Value;

            // The slider works by position: it gets the item count and the combo's selected index
            // rather than the key.
            sliderContent.ItemsCount = values.Count;
            sliderContent.SelectedValue = cbContent.SelectedIndex;
            
            // Finds the value's position in the set sorted ascending, so a set {3, 1, 2} with
            // value 2 gives index 1. A missing value gives -1, which clears the selection, and an
            // index past the item count is capped at it. The next SelectedValue assignment then
            // reselects by key.
            List<Object> items = featureInfo.Set.OrderBy(o => o).ToList();
            int index = items.IndexOf(featureInfo.Value);
            cbContent.SelectedIndex = index > cbContent.Items.Count ? cbContent.Items.Count : index;
            cbContent.SelectedValue = featureInfo.Value;

            //tooltip
            string message = aggregator.LangService.GetControlTooltip(featureInfo.Type);
            if (!Helpers.IsNullOrEmpty(message))
            {
                cbContent.ToolTip = new Bubble(message);
            }

            if (!Helpers.IsNullOrEmpty(message))
            {
                tbName.ToolTip = new Bubble(message);
            }
            
            // The slider shares the combo's tooltip object, or has none when the combo has none.
            sliderContent.ToolTip = cbContent.ToolTip;

            // Attaching after the initial selection keeps that selection from being pushed back as
            // a user change.
            UpdateState();
            Subscribe();

            tbName.Text = aggregator.LangService.GetLabelText(featureInfo.Type);
            // Slider and combo share the combo id, while the label uses the static id.
            HelpService.SetHelpScope(sliderContent, new HelpScope {Feature = cnt.Type,ControlId=ComboID });
            HelpService.SetHelpScope(cbContent, new HelpScope { Feature = cnt.Type, ControlId = ComboID });
            HelpService.SetHelpScope(tbName, new HelpScope { Feature = cnt.Type, ControlId = StaticID });
        }

        #region Downstram

        private void UpdateState()
        {
            this.IsEnabled = !featureInfo.IsDisabled;
            tbName.IsEco = featureInfo.IsEco;
            string reason = aggregator.ConstraintService.GetReasonMessage(featureInfo.Reasons, "");

            if (!Helpers.IsNullOrEmpty(reason))
            {
                (this.ToolTip as Bubble).Safely(tt => tt.IsOpen = false);
                this.ToolTip = new Bubble(reason);
            }
            else
            {
                (this.ToolTip as Bubble).Safely(tt => tt.IsOpen = false);
                this.ToolTip = null;
            }
        }

        private void BatchUpdate_ValuesUpdated(object sender, ServiceUpdatedEventArgs e)
        {
            UnSubscribe();
            // Reloads only when this option started the batch or needs a refresh after a reset.
            // Only the combo and the state are reloaded here.
            if (featureInfo.IsNeedUpdateAfterReset || e.Initiators.Contains(featureInfo))
            {
                cbContent.SelectedValue = featureInfo.Value;
                UpdateState();
            }
            Subscribe();
        }
        #endregion

        #region Upstream

        private void UnSubscribe()
        {
            cbContent.SelectionChanged -= cbContent_SelectionChanged;
        }

        private void Subscribe()
        {
            cbContent.SelectionChanged += cbContent_SelectionChanged;
        }

        private void cbContent_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Sends only real changes, passing the combo as the element that started the update.
            if (!object.Equals(featureInfo.Value, cbContent.SelectedValue))
            {
                featureInfo.SetValue(cbContent.SelectedValue);
                aggregator.BatchUpdate.Update(sender as FrameworkElement, new FeatureOptionInfo[] { featureInfo });
            }
        }
        #endregion

    }
}
