/*
 * Groups the controls that the eco setting governs. Five option controls go into one panel that is
 * enabled or disabled as a whole from the eco state, and a password control goes into the main
 * panel with its own enabled state. The constructor requires every argument and wraps each control
 * in a Border, so the fields hold those Borders. It then sets a localized tooltip that can show
 * while disabled and runs both update methods once. Later, each batch update that concerns the eco
 * option runs the same two methods again.
 */
using System;
using System.Windows;
using System.Windows.Controls;

using TouchBasedUI.Common;

namespace TouchBasedUI
{
    /// <summary>
    /// Interaction logic for DetailsEcoContainer.xaml
    /// </summary>
    public partial class DetailsEcoContainer : UserControl
    {

        FrameworkElement duplex;
        FrameworkElement layout;
        FrameworkElement colorMode;
        FrameworkElement skipBlankPages;
        FrameworkElement tonerSave;
        FrameworkElement pwdAfon;

        FeatureOptionInfo ecoMode;

        ServiceAggregator aggregator;

        public DetailsEcoContainer()
        {
            this.InitializeComponent();
        }

        public DetailsEcoContainer(FeatureOptionInfo ecoMode,
            FrameworkElement duplex,
            FrameworkElement layout,
            FrameworkElement colorMode,
            FrameworkElement skipBlankPages,
            FrameworkElement tonerSave,
            FrameworkElement pwdAfon,
            ServiceAggregator aggregator)
        {
			this.InitializeComponent();
            if (ecoMode == null)
            {
                throw new ArgumentNullException("ecoMode");
            }
            if (aggregator == null)
            {
                throw new ArgumentNullException("aggregator");
            }
            if (duplex == null)
            {
                throw new ArgumentNullException("duplex");
            }
            if (layout == null)
            {
                throw new ArgumentNullException("layout");
            }
            if (colorMode == null)
            {
                throw new ArgumentNullException("colorMode");
            }
            if (skipBlankPages == null)
            {
                throw new ArgumentNullException("skipBlankPages");
            }
            if (tonerSave == null)
            {
                throw new ArgumentNullException("tonerSave");
            }
            if (pwdAfon == null)
            {
                throw new ArgumentNullException("pwdAfon");
            }

            this.aggregator = aggregator;

            aggregator.BatchUpdate.ValuesUpdated += BatchUpdate_ValuesUpdated;

            this.ecoMode = ecoMode;
            // The passed controls become Border children, so tooltips and the enabled state set
            // below apply to the Borders.
            this.duplex = new Border { Child = duplex };
            this.layout = new Border { Child = layout };
            this.colorMode = new Border { Child = colorMode };
            this.skipBlankPages = new Border { Child = skipBlankPages };
            this.tonerSave = new Border { Child = tonerSave };
            this.pwdAfon = new Border { Child = pwdAfon };

            this.sp.Children.Add(this.duplex);
            this.sp.Children.Add(this.layout);
            this.sp.Children.Add(this.colorMode);
            this.sp.Children.Add(this.skipBlankPages);
            this.sp.Children.Add(this.tonerSave);

            this.spMain.Children.Add(this.pwdAfon);

            // One message is shared by all five Borders; when it is empty none of them gets a
            // tooltip, but ShowOnDisabled is still set.
            var reasonMessage = this.aggregator.LangService.GetLocalizedMessage(CapabilityType.ftEco, "DisabledDueToEcoTypeTooltip");
            
            foreach (var el in this.sp.Children)
            {
                var fel = el as FrameworkElement;
                if (!Helpers.IsNullOrEmpty(reasonMessage))
                {
                    fel.ToolTip = new Bubble(reasonMessage);
                }
                // A disabled element shows no tooltip unless ShowOnDisabled is set, and the
                // tooltip explains why the group is off.
                ToolTipService.SetShowOnDisabled(fel, true);
            }

            this.UpdateControls();
            this.UpdatePwdState();
        }

        private void BatchUpdate_ValuesUpdated(object sender, ServiceUpdatedEventArgs e)
        {
            // Other batch updates are ignored. A change of the eco option, chosen or flagged by a
            // reset, refreshes this group.
            if (ecoMode.IsNeedUpdateAfterReset || e.Initiators.Contains(ecoMode))
            {
                this.UpdateControls();
                this.UpdatePwdState();
            }
        }

        void UpdatePwdState()
        {
            // The password control is enabled when the eco option reports IsEnabled as false and
            // its reasons do not include frReadOnly; in every other case it is disabled and gets
            // its own explanation.
            var isEnabled = !ecoMode.IsEnabled && !ecoMode.Reasons.Contains(FeatureReason.frReadOnly);
            if (!isEnabled)
            {
                this.pwdAfon.IsEnabled = false;
                ToolTipService.SetShowOnDisabled(this.pwdAfon, true);
                var reasonMessage = aggregator.LangService.GetLocalizedMessage(CapabilityType.ftEco, "PasswordButtonDisabledTooltip");

                if (!Helpers.IsNullOrEmpty(reasonMessage))
                {
                    // When the message is empty, a tooltip set earlier stays on the disabled
                    // control.
                    this.pwdAfon.ToolTip = new Bubble(reasonMessage);
                }
            }
            else
            {
                this.pwdAfon.IsEnabled = true;
                // Enabling the control also removes the explanation tooltip.
                this.pwdAfon.ToolTip = null;
            }
        }

        void UpdateControls()
        { 
            // The state comes from the option's current value; the group is disabled only for
            // esOff and esPrinterOff.
            var ecoState = this.aggregator.Service.GetEcoState(ecoMode.Value);

            this.sp.IsEnabled = ecoState != EcoState.esOff && ecoState != EcoState.esPrinterOff;

            foreach (var el in this.sp.Children)
            {
                if (el != this.pwdAfon)
                {
                    // Tooltips are turned on only while the group is disabled, so the explanation
                    // does not show over working controls.
                    ToolTipService.SetIsEnabled(el as FrameworkElement, !this.sp.IsEnabled);
                }
            }
        }
    }
}
