/*
 * Shows a feature option set as an image list with a label, built fully in the constructor, and
 * keeps it in step with the aggregator's batch update service. The constructor checks its
 * arguments, stores an optional image source, and calls SetContent to bind the list and select the
 * current value. It then listens for batch updates and for the list's Loaded event. User
 * selections are forwarded only while the subscribe flag is set. The flag becomes true when the
 * list loads and is cleared during a batch update refresh, so programmatic selection changes do
 * not start a new update.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using TouchBasedUI.Common;

namespace TouchBasedUI
{
    /// <summary>
    /// Interaction logic for ImagedListBox.xaml
    /// </summary>
    public partial class ImagedListBox : UserControl
    {
        private ServiceAggregator aggregator;
        private IImageSource iselector;
        private FeatureOptionSetInfo featureInfo;
        private bool subscribe;

        private string ComboID;
        private string StaticID;

        /// <summary>
        /// cnt must be a FeatureOptionSetInfo: any other type, or null, reaches SetContent as null
        /// and throws ArgumentNullException. iselector, when given, replaces the default image
        /// source.
        /// </summary>
        public ImagedListBox(FeatureOptionInfo cnt, Common.ServiceAggregator aggregator, string comboId, string staticId,
            IImageSource iselector = null)
        {
            InitializeComponent();

            if (aggregator == null) throw new ArgumentNullException("aggregator");
            if (comboId == null) throw new ArgumentNullException("comboId");
            if (staticId == null) throw new ArgumentNullException("staticId");
            ComboID = comboId;
            StaticID = staticId;
            this.iselector = iselector;
            this.aggregator = aggregator;

            SetContent(cnt as FeatureOptionSetInfo);

            this.aggregator.BatchUpdate.ValuesUpdated += BatchUpdate_ValuesUpdated;
            cbContent.Loaded += cbContent_Loaded;
        }

        /// <summary>
        /// The selection handler is attached only once the list is loaded, so the selection set
        /// during construction does not reach it.
        /// </summary>
        private void cbContent_Loaded(object sender, RoutedEventArgs e)
        {
            cbContent.SelectionChanged += cbContent_SelectionChanged;
            subscribe = true;
        }


        public void SetContent(FeatureOptionSetInfo cnt)
        {
            if (cnt == null) throw new ArgumentNullException("cnt");
            featureInfo = cnt;

            // The default image source is created only when none exists, so a later SetContent
            // call keeps the current one.
            if (iselector == null) // default setting
                iselector = new DefaultImageSelector(featureInfo, aggregator.BatchUpdate, aggregator.Service, false, aggregator.LangService, false);

            cbContent.DataContext = iselector;
            cbContent.SelectedValuePath = "Key";
            cbContent.SelectedValue = featureInfo.Value;
            UpdateState();

            tbName.Text = aggregator.LangService.GetLabelText(featureInfo.Type);
            // One tooltip text serves both the list and the label; neither is set when it is
            // empty.
            string tooltip =
                aggregator.LangService.GetControlTooltip(featureInfo.Type);
            if (!Helpers.IsNullOrEmpty(tooltip))
                cbContent.ToolTip = new Bubble(tooltip);
            if (!Helpers.IsNullOrEmpty(tooltip))
                tbName.ToolTip = new Bubble(tooltip);

            /// register unique ControlID for event sink
            HelpScope helpScopeCombo = new HelpScope();
            helpScopeCombo.Feature = cnt.Type;
            helpScopeCombo.ControlId = ComboID;
            Common.HelpService.SetHelpScope(this.cbContent, helpScopeCombo);

            HelpScope helpScopeStatic = new HelpScope();
            helpScopeStatic.Feature = cnt.Type;
            helpScopeStatic.ControlId = StaticID;
            Common.HelpService.SetHelpScope(this.tbName, helpScopeStatic);
        }


        /// <summary>
        /// Clearing subscribe, rather than detaching the handler, makes cbContent_SelectionChanged
        /// return early while SelectedValue is reassigned here.
        /// </summary>
        private void BatchUpdate_ValuesUpdated(object sender, ServiceUpdatedEventArgs e)
        {
            subscribe = false;
            if (featureInfo.IsNeedUpdateAfterReset || e.Initiators.Contains(featureInfo))
            {
                cbContent.SelectedValue = featureInfo.Value;
                UpdateState();
            }
            subscribe = true;
        }

        /// <summary>
        /// Same rules as the combo variant: a disabled option disables the whole control, and an
        /// open restriction bubble is closed before it is replaced or removed.
        /// </summary>
        private void UpdateState()
        {
            this.IsEnabled = !featureInfo.IsDisabled;
            this.tbName.IsEco = featureInfo.IsEco;
            //check restrictions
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

        private void cbContent_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (!subscribe)
                return;

            // defend against circularly propagated property value changes
            if (!object.Equals(featureInfo.Value, cbContent.SelectedValue))
            {
                featureInfo.SetValue(cbContent.SelectedValue);
                aggregator.BatchUpdate.Update(sender as FrameworkElement, featureInfo);
            }
        }


        /// <summary>
        /// Write-only; passes the position straight to the label.
        /// </summary>
        public EcoTextBlock.EcoPositions EcoPosition
        {
            set { tbName.EcoPosition = value; }
        }
    }

}
