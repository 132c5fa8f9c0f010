/*
 * Edits print scaling through one combo box and a numeric ratio spinner. The combo offers a
 * sentinel entry for enlarge/reduce mode, followed by paper sizes that each select fit-to-page for
 * that size. User edits write the scaling mode, paper size and ratio options and push them through
 * the aggregator's BatchUpdate. When BatchUpdate reports new values, the control detaches its
 * handlers, reloads its controls from the options and reattaches the handlers. Enabled states and
 * tooltips follow the mode and the options' constraint reasons.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using TouchBasedUI.Common;

namespace TouchBasedUI
{
    public partial class DetailsScaling : UserControl
    {
        #region Fields

        /// <summary>
        /// Holds the chosen paper size for fit-to-page, and its Set supplies the combo's page
        /// entries.
        /// </summary>
        private FeatureOptionSetInfo paperSize;
        /// <summary>
        /// Used only as the type for looking up the paper-size display strings, and as a trigger
        /// for refreshing.
        /// </summary>
        private FeatureOptionSetInfo paperSizeSource;
        private FeatureOptionSetInfo scalingMode;
        private FeatureOptionIntRangeInfo scalingRatio;
        /// <summary>
        /// Supplies the language, constraint and option services and the batch updater. It is
        /// assigned before SetContent, which uses it.
        /// </summary>
        private ServiceAggregator aggregator;
        /// <summary>
        /// Data context of the scaling combo, built in SetContent.
        /// </summary>
        private IImageSource imageSource = null;

        #endregion

        #region Ctor
        public DetailsScaling(FeatureOptionSetInfo scalingMode,
                              FeatureOptionIntRangeInfo scalingRatio,
                              FeatureOptionSetInfo paperSize,
                              FeatureOptionSetInfo paperSizeSource,
                              ServiceAggregator aggregator)
        {
            // Must run before SetContent, which writes to the named child controls.
            InitializeComponent();

            if (aggregator == null)
            {
                throw new ArgumentNullException("aggregator");
            }
            this.aggregator = aggregator;
            SetContent(scalingMode, scalingRatio, paperSize, paperSizeSource);
            // Keeps the controls in step with later batch updates.
            this.aggregator.BatchUpdate.ValuesUpdated += new EventHandler<ServiceUpdatedEventArgs>(BatchUpdate_ValuesUpdated);
        }
        #endregion

        public void SetContent(FeatureOptionSetInfo scalingMode,
                              FeatureOptionIntRangeInfo scalingRatio,
                              FeatureOptionSetInfo paperSize,
                              FeatureOptionSetInfo paperSizeSource)
        {
            if (scalingMode == null)
            {
                throw new ArgumentNullException("scalingMode");
            }
            if (scalingRatio == null)
            {
                throw new ArgumentNullException("scalingRatio");
            }
            if (paperSize == null)
            {
                throw new ArgumentNullException("paperSize");
            }
            if (paperSizeSource == null)
            {
                throw new ArgumentNullException("paperSizeSource");
            }
            this.scalingRatio = scalingRatio;
            this.scalingMode = scalingMode;
            this.paperSize = paperSize;
            this.paperSizeSource = paperSizeSource;

            tbScalingMode.Text = aggregator.LangService.GetLabelText(this.scalingMode.Type);
            tbScalingRatio.Text = aggregator.LangService.GetControlLocalizedString(CapabilityType.ftScaling, "PercentageStatic");

            string pattern = aggregator.LangService.GetControlLocalizedString(CapabilityType.ftScaling, "Percentage2Static");
            // Fills the %d placeholder in the localized hint with the ratio minimum, so a minimum
            // of 25 shows as 25.
            pattern = pattern.Replace("%d", string.Format("{0}", this.scalingRatio.Min));
            tbScalingRatioInfo.Text = pattern;
            // Capacity allows one entry per paper size plus the leading sentinel. The sentinel key
            // SpecialConstants.MinusOne is what the handlers test for enlarge/reduce. Paper-size
            // keys follow, with display strings looked up under the source option's type.
            Dictionary<Object, string> values = new Dictionary<object, string>(this.paperSize.Set.Count + 1);
            values.Add(SpecialConstants.MinusOne, aggregator.LangService.GetItemLocalizedString(CapabilityType.ftScaling, "FitToPageCombo", "None"));
            values.AddRange(aggregator.LangService.GetStringsForSet(this.paperSizeSource.Type, this.paperSize.Set));
            imageSource = new ScalingImageSelector(this.scalingMode, this.paperSize,
                                               aggregator.BatchUpdate,
                                               aggregator.Service,
                                               values,
                                               true);
            // Selected values are dictionary keys, so SelectedValue is either the sentinel or a
            // paper-size value.
            cbScalingMode.DataContext = imageSource;
            cbScalingMode.SelectedValuePath = "Key";

            string tooltip = aggregator.LangService.GetControlTooltip(this.scalingMode.Type);
            if (!Helpers.IsNullOrEmpty(tooltip))
            {
                cbScalingMode.ToolTip = new Bubble(tooltip);
            }

            if (!Helpers.IsNullOrEmpty(tooltip))
            {
                tbScalingMode.ToolTip = new Bubble(tooltip);
            }

            nsScalingRatio.MaxValue = this.scalingRatio.Max;
            nsScalingRatio.MinValue = this.scalingRatio.Min;
            // Cast to ushort, matching how the handlers compare and write the ratio.
            nsScalingRatio.Value = (ushort)this.scalingRatio.Value;

            tooltip = aggregator.LangService.GetControlTooltip(this.scalingRatio.Type);
            if (!Helpers.IsNullOrEmpty(tooltip))
            {
                nsScalingRatio.ToolTip = new Bubble(tooltip);
            }

            if (!Helpers.IsNullOrEmpty(tooltip))
            {
                tbScalingRatio.ToolTip = new Bubble(tooltip);
            }

            // Controls are filled before the handlers are attached, so these assignments are not
            // treated as user edits.
            UpdateValues();
            Subscribe();
        }

        #region Downstram
        private void UpdateValues()
        {
            // In enlarge/reduce mode the combo shows the sentinel entry; in any other mode it
            // shows the current paper size.
            if (object.Equals(scalingMode.Value, Convert.ToUInt16(DevModeDef.ScalingMode.ScalingEnlargeReduce)))
            {
                cbScalingMode.SelectedValue = SpecialConstants.MinusOne;
            }
            else
            {
                cbScalingMode.SelectedValue = paperSize.Value;
            }
            nsScalingRatio.Value = (ushort)scalingRatio.Value;

            UpdateStates();
        }

        private void Subscribe()
        {
            cbScalingMode.SelectionChanged += new System.Windows.Controls.SelectionChangedEventHandler(cbScalingMode_SelectionChanged);
            nsScalingRatio.ValueChanged += new System.EventHandler<System.EventArgs>(nsScalingRatio_ValueChanged);
        }

        private void nsScalingRatio_ValueChanged(object sender, EventArgs e)
        {
            // Pushes only real changes, so setting the spinner to the value the option already
            // holds sends no batch update.
            if (!object.Equals(scalingRatio.Value, (ushort)nsScalingRatio.Value))
            {
                scalingRatio.SetValue((ushort)nsScalingRatio.Value);
                aggregator.BatchUpdate.Update(sender as FrameworkElement, new FeatureOptionInfo[] { scalingRatio });
            }
        }
        #endregion

        #region Upstream

        private void cbScalingMode_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            // Choosing the sentinel switches to enlarge/reduce and takes the spinner's current
            // ratio, because UpdateStates disables the spinner in fit-to-page mode. The batch also
            // carries the paper size, which is not changed here. Nothing is sent when mode and
            // ratio already match.
            if (object.Equals(cbScalingMode.SelectedValue, SpecialConstants.MinusOne))
            {
                bool bUpdated = false;
                if (!object.Equals(scalingMode.Value, Convert.ToUInt16(DevModeDef.ScalingMode.ScalingEnlargeReduce)))
                {
                    scalingMode.SetValue(Convert.ToUInt16(DevModeDef.ScalingMode.ScalingEnlargeReduce));
                    bUpdated = true;
                }
                if ((ushort)scalingRatio.Value != (ushort)nsScalingRatio.Value)
                {
                    scalingRatio.SetValue((ushort)nsScalingRatio.Value);
                    bUpdated = true;
                }
                if (bUpdated)
                {
                    aggregator.BatchUpdate.Update(sender as FrameworkElement, new FeatureOptionInfo[] { scalingMode, paperSize, scalingRatio });
                }
            }
            else
            {
                // Choosing a paper size switches to fit-to-page and stores the chosen key as the
                // paper size, leaving the ratio untouched.
                bool bUpdated = false;
                if (!object.Equals(scalingMode.Value, Convert.ToUInt16(DevModeDef.ScalingMode.ScalingFitToPage)))
                {
                    scalingMode.SetValue(Convert.ToUInt16(DevModeDef.ScalingMode.ScalingFitToPage));
                    bUpdated = true;
                }
                if (!object.Equals(paperSize.Value, cbScalingMode.SelectedValue))
                {
                    paperSize.SetValue(cbScalingMode.SelectedValue);
                    bUpdated = true;
                }
                if (bUpdated)
                {
                    aggregator.BatchUpdate.Update(sender as FrameworkElement, new FeatureOptionInfo[] { scalingMode, paperSize });
                }
            }
        }
        #endregion

        /// <summary>
        /// Removing a newly created delegate detaches the earlier one, because delegates compare
        /// equal by target and method.
        /// </summary>
        private void UnSubscribe()
        {
            cbScalingMode.SelectionChanged -= new System.Windows.Controls.SelectionChangedEventHandler(cbScalingMode_SelectionChanged);
            nsScalingRatio.ValueChanged -= new System.EventHandler<System.EventArgs>(nsScalingRatio_ValueChanged);
        }

        private void BatchUpdate_ValuesUpdated(object sender, ServiceUpdatedEventArgs e)
        {
            // Handlers are detached while the controls reload, so the resulting SelectionChanged
            // and ValueChanged events do not send the new values back as another batch.
            UnSubscribe();
            // Reloads only when one of the four options started the batch or is flagged for a
            // refresh after a reset.
            if (scalingMode.IsNeedUpdateAfterReset || e.Initiators.Contains(scalingMode)
                || paperSize.IsNeedUpdateAfterReset || e.Initiators.Contains(paperSize)
                || paperSizeSource.IsNeedUpdateAfterReset || e.Initiators.Contains(paperSizeSource)
                || scalingRatio.IsNeedUpdateAfterReset || e.Initiators.Contains(scalingRatio))
            {
                UpdateValues();
            }
            Subscribe();
        }

        private void UpdateStates()
        {
            tbScalingMode.IsEco = scalingMode.IsEco;
            tbScalingRatio.IsEco = scalingRatio.IsEco;
            cbScalingMode.IsEnabled = !scalingMode.IsDisabled;

            // Fit-to-page mode disables the spinner and explains why, using the reasons reported
            // for ratio item 0. When that message is empty, the spinner keeps its earlier tooltip.
            if (object.Equals(scalingMode.Value, Convert.ToUInt16(DevModeDef.ScalingMode.ScalingFitToPage)))
            {
                List<FeatureReason> reasons;
                aggregator.Service.GetItemState(FeatureOptionType.ScalingData_wERRatio, (ushort)0, out reasons);
                string message = aggregator.ConstraintService.GetReasonMessage(reasons, "");

                if (!Helpers.IsNullOrEmpty(message))
                {
                    (nsScalingRatio.ToolTip as Bubble).Safely(tt => tt.IsOpen = false);
                    nsScalingRatio.ToolTip = new Bubble(message);
                }
                nsScalingRatio.IsEnabled = false;
            }
            else
            {
                (nsScalingRatio.ToolTip as Bubble).Safely(tt => tt.IsOpen = false);
                // Other modes drop the constraint tooltip and let the ratio option's own disabled
                // flag decide whether the spinner is enabled.
                nsScalingRatio.ToolTip = null;
                nsScalingRatio.IsEnabled = !scalingRatio.IsDisabled;
            }

            string reasonMessage = aggregator.ConstraintService.GetReasonMessage(scalingMode.Reasons, "");

            // The panel tooltip is replaced when there is a message and removed when there is
            // none. Any open bubble is closed first.
            if (!Helpers.IsNullOrEmpty(reasonMessage))
            {
                (this.ToolTip as Bubble).Safely(tt => tt.IsOpen = false);
                this.ToolTip = new Bubble(reasonMessage);
            }
            else
            {
                (this.ToolTip as Bubble).Safely(tt => tt.IsOpen = false);
                this.ToolTip = null;
            }
        }

        private void cbContent_DropDownOpened(object sender, EventArgs e)
        {
            // Ignores senders that are not combo boxes or whose data context is not an image
            // source. Otherwise it asks the source to refresh its images, with the flag set, as
            // the list opens.
            ComboBox cb = sender as ComboBox;
            if (cb != null)
            {
                IImageSource src = cb.DataContext as IImageSource;
                if (src != null)
                {
                    src.UpdateImages(true);
                }
            }
        }
    }
}
