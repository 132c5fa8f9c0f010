/*
 * Shows one feature option as a labelled combo box and keeps the feature's value in step with it
 * in both directions. The constructor checks its arguments and calls SetContent, which builds the
 * item source, selects the current value and sets the label, state, tooltips and help scopes. A
 * selection the user makes is written into the feature and sent through the batch update service.
 * A batch update notification writes the feature's value back into the combo box, with the
 * selection handler detached so that the write does not loop back as a new user change.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using TouchBasedUI.Common;

namespace TouchBasedUI
{
    /// <summary>
    /// Interaction logic for DetailsCombobox.xaml
    /// </summary>
    public partial class DetailsCombobox : UserControl
    {
        public event EventHandler<SelectionChangedEventArgs> PreSelectionChanged;

        private ServiceAggregator aggregator;
        private IImageSource imageSource;
		private FeatureOptionSetInfo featureInfo;
		string ComboID;
		string StaticID;

        public DetailsCombobox(FeatureOptionInfo cnt, ServiceAggregator aggregator, string comboId, string staticId)
        {
			this.InitializeComponent();
            if (aggregator == null)
            {
                throw new ArgumentNullException("aggregator");
            }
			if (comboId == null)
			{
				throw new ArgumentNullException("comboId");
			}
			if(staticId==null)
			{
				throw new ArgumentNullException("staticId");
			}
			this.ComboID=comboId;
			this.StaticID=staticId;

			this.aggregator = aggregator;

            // If cnt is not a FeatureOptionSetInfo, the cast gives null and SetContent throws
            // ArgumentNullException for "cnt".
            SetContent(cnt as FeatureOptionSetInfo);

			this.aggregator.BatchUpdate.ValuesUpdated+=BatchUpdate_ValuesUpdated;
		}

        #region Public Methods
		public void SetContent(FeatureOptionSetInfo cnt)
		{
			if(cnt==null)
			{
				throw new ArgumentNullException("cnt");
			}
			this.featureInfo=cnt;
			this.imageSource = new DefaultImageSelector(this.featureInfo, this.aggregator.BatchUpdate, this.aggregator.Service, this.aggregator.LangService, true);
			// For this one feature type the selector built above is replaced by one built with an
			// extra true argument.
			if (this.featureInfo.Type == FeatureOptionType.PaperSizeData_wPaperSize)
			{
				this.imageSource = new DefaultImageSelector(this.featureInfo, this.aggregator.BatchUpdate, this.aggregator.Service,this.aggregator.LangService, true, true);
			}

			// SelectedValue is matched against each item's Key property, so featureInfo.Value must
			// use the same type and value as those keys.
			this.cbContent.SelectedValuePath = "Key";
			this.cbContent.DataContext = this.imageSource;

			// The selection is set before Subscribe, so this first selection does not reach
			// cbContent_SelectionChanged or start a batch update.
			this.cbContent.SelectedValue = this.featureInfo.Value;

			this.Subscribe();
			this.tbName.Text = this.aggregator.LangService.GetLabelText(this.featureInfo.Type);
			this.UpdateState();
			this.Visibility = this.featureInfo.IsVisible ? Visibility.Visible : Visibility.Collapsed;
			
			var tooltip= this.aggregator.LangService.GetControlTooltip(featureInfo.Type);
			if(!Helpers.IsNullOrEmpty(tooltip))
			{
				this.cbContent.ToolTip = new Bubble(tooltip);
			}
			if(!Helpers.IsNullOrEmpty(tooltip))
			{
				this.tbName.ToolTip = new Bubble(tooltip);
			}
			
			
			
			// Both controls get help scopes for the same feature but with their own ids from the
			// constructor.
			HelpService.SetHelpScope(this.cbContent, new HelpScope { Feature = cnt.Type, ControlId = this.ComboID });
			HelpService.SetHelpScope(this.tbName, new HelpScope { Feature = cnt.Type, ControlId = this.StaticID });
		}
        #endregion

		private void BatchUpdate_ValuesUpdated(object sender, ServiceUpdatedEventArgs e)
		{
			// The handler is detached while SelectedValue is set from the feature, so a refresh
			// caused by another control is not sent back as a user change.
			this.UnSubscribe();

			// Only a feature flagged for refresh after a reset, or one among the update's
			// initiators, is read again; other updates leave the control as it is.
			if (featureInfo.IsNeedUpdateAfterReset || e.Initiators.Contains(featureInfo))
			{
				cbContent.SelectedValue = featureInfo.Value;
				this.UpdateState();
			}

			this.Subscribe();

		}
		private void UpdateState()
		{
			this.IsEnabled = !featureInfo.IsDisabled;

			this.tbName.IsEco = featureInfo.IsEco;

			// When there is no reason message, the tooltip already on the control stays; otherwise
			// the current bubble is closed and then replaced, so a stale bubble does not stay
			// open.
			var reasonMessage= aggregator.ConstraintService.GetReasonMessage(featureInfo.Reasons, aggregator.Service.GetFeatureName(featureInfo.Type.GetCapabilityType()));
			if (!Helpers.IsNullOrEmpty(reasonMessage))
			{
				(this.ToolTip as Bubble).Safely<Bubble, bool>(tt => tt.IsOpen = false);
				this.ToolTip = new Bubble(reasonMessage);
				
			}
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
			// A subscriber can set Handled to stop the change here, before the feature is touched.
			if (this.PreSelectionChanged != null)
			{
				this.PreSelectionChanged(sender, e);
				if(e.Handled)
				{
					return;
				}
			}

            // Object.Equals also covers null and boxed values, so selecting the feature's current
            // value again starts no update.
            if (Object.Equals(cbContent.SelectedValue, this.featureInfo.Value))
            {
                return;
            }

            // A cleared selection (null) is ignored and the feature keeps its value.
            if (cbContent.SelectedValue != null)
            {
				this.featureInfo.SetValue(this.cbContent.SelectedValue);
				// The combo box is passed as the element that started the update, with this
				// feature as the only changed option.
				this.aggregator.BatchUpdate.Update(sender as FrameworkElement, new FeatureOptionInfo[] { this.featureInfo });
			}
        }

		private void cbContent_DropDownOpened(object sender, EventArgs e)
		{
			var cb = sender as ComboBox;

			if (cb != null)
			{
				var imageSource = cb.DataContext as IImageSource;
				if (imageSource != null)
				{
					// The image source's UpdateImages is called with true each time the list
					// opens.
					imageSource.UpdateImages(true);
				}
			}
		}
	}
}
