/*
 * Binds one FeatureOptionInfo to a two-state switch, cbContent, where checked stands for trueValue
 * and unchecked for falseValue, compared with object.Equals. The constructor checks its arguments,
 * picks the headers, then calls SetContent. SetContent stores the option, fills the label,
 * tooltips and help scopes, sets the switch and only then subscribes to its Checked and Unchecked
 * events. A user toggle writes the mapped value into the option and reports it through
 * aggregator.BatchUpdate.Update. When the batch service raises ValuesUpdated, the handler detaches
 * those events while it copies the option back into the switch, so the refresh is not sent out
 * again as a new change.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

using TouchBasedUI.Common;

using Helpers = TouchBasedUI.Common.Helpers;

namespace TouchBasedUI
{
    /// <summary>
    /// Interaction logic for DetailsCheckBox.xaml
    /// </summary>
    public partial class DetailsCheckBox : UserControl
    {
        public static readonly DependencyProperty OnHeaderProperty =
            DependencyProperty.Register("OnHeader", typeof(string), typeof(DetailsCheckBox), new PropertyMetadata("On"));

        public static readonly DependencyProperty OffHeaderProperty =
            DependencyProperty.Register("OffHeader", typeof(string), typeof(DetailsCheckBox), new PropertyMetadata("Off"));

        public static readonly DependencyProperty IsLocalizedProperty =
            DependencyProperty.Register("IsLocalized", typeof(bool), typeof(DetailsCheckBox), new PropertyMetadata(true));

        /// <summary>
        /// Supplies the language, constraint and batch update services; the constructor rejects
        /// null.
        /// </summary>
        ServiceAggregator aggregator;
        object trueValue;
        object falseValue;
        FeatureOptionInfo featureInfo;

        private string ComboID;
        private string StaticID;

        /// <summary>
        /// Defaults to boxed ushort 1 and 0. Because object.Equals also compares types, the
        /// option's Value must be a ushort 1 for the switch to show as checked; a boxed int 1 would
        /// not match.
        /// </summary>
        public DetailsCheckBox(FeatureOptionInfo cnt, ServiceAggregator aggregator, string comboId, string staticId)
            : this(cnt, aggregator, (ushort)1, (ushort)0, comboId, staticId)
        {
        }

        public DetailsCheckBox(FeatureOptionInfo cnt, ServiceAggregator aggregator, object trueValue, object falseValue, string comboId, string staticId)
            : this(cnt, aggregator, trueValue, falseValue, comboId, staticId, null, null)
        {
        }

        public DetailsCheckBox(FeatureOptionInfo cnt, ServiceAggregator aggregator, object trueValue, object falseValue, string comboId, string staticId, string trueHeader, string falseHeader, bool useInchStyle = false)
        {
            InitializeComponent();

            if (aggregator == null)
            {
                throw new ArgumentNullException("aggregator");
            }

            // With two object parameters, == compares references, so only the same instance or two
            // nulls are rejected, while separately boxed equal values pass.
            if (trueValue == falseValue)
            {
                throw new ArgumentOutOfRangeException("falseValue");
            }

            if (comboId == null)
                throw new ArgumentNullException("comboId");

            if (staticId == null)
                throw new ArgumentNullException("staticId");

            this.ComboID = comboId;
            this.StaticID = staticId;
            this.trueValue = trueValue;
            this.falseValue = falseValue;
            this.aggregator = aggregator;
            var langSuffix = aggregator.LangService.GetLanguageSuffix();
            // Localized headers are used only for the EN and KR suffixes, or for the PreviewLayout
            // feature in any language.
            this.IsLocalized = langSuffix == "EN" || langSuffix == "KR" || cnt.Type == FeatureOptionType.PreviewLayout;

            // An explicit header wins; with neither a header nor localization, the registered
            // defaults "On" and "Off" stay.
            if (trueHeader != null)
            {
                OnHeader = trueHeader;
            }
            else if (IsLocalized)
            {
                OnHeader = this.aggregator.LangService.GetLocalizedString(string.Empty, "SwitchOn");
            }

            if (falseHeader != null)
            {
                OffHeader = falseHeader;
            }
            else if (IsLocalized)
            {
                OffHeader = this.aggregator.LangService.GetLocalizedString(string.Empty, "SwitchOff");
            }

            // Must run before the visibility check below, since it assigns featureInfo, which that
            // check reads.
            SetContent(cnt);
            this.aggregator.BatchUpdate.ValuesUpdated += new EventHandler<ServiceUpdatedEventArgs>(BatchUpdate_ValuesUpdated);
            this.Visibility = featureInfo.IsVisible
                ? Visibility.Visible
                : Visibility.Collapsed;

            if (useInchStyle)
            {
                cbContent.UseInchStyle();
            }
        }

        private void BatchUpdate_ValuesUpdated(object sender, ServiceUpdatedEventArgs e)
        {
            // Detaching first keeps the IsChecked assignment below from firing cbContent_Checked
            // and sending the refreshed value back as a new update.
            UnSubscribe();

            // Refreshes only when the option asks for it after a reset or is one of this batch's
            // initiators; other batches leave the switch untouched.
            if (featureInfo.IsNeedUpdateAfterReset || e.Initiators.Contains(featureInfo))
            {
                this.cbContent.IsChecked = object.Equals(featureInfo.Value, this.trueValue);
                UpdateState();
            }

            Subscribe();
        }

        private void UnSubscribe()
        {
            this.cbContent.Checked -= new RoutedEventHandler(cbContent_Checked);
            this.cbContent.Unchecked -= new RoutedEventHandler(cbContent_Checked);
        }

        private void Subscribe()
        {
            this.cbContent.Checked += new RoutedEventHandler(cbContent_Checked);
            this.cbContent.Unchecked += new RoutedEventHandler(cbContent_Checked);
        }

        /// <summary>
        /// Can be called again to rebind another option; the label, tooltips, switch state and help
        /// scopes are all taken from the new option.
        /// </summary>
        public void SetContent(FeatureOptionInfo cnt)
        {
            if (cnt == null)
            {
                throw new ArgumentNullException("cnt");
            }

            this.featureInfo = cnt;
            this.tbName.Text = this.aggregator.LangService.GetLabelText(featureInfo.Type);

            string tooltip = aggregator.LangService.GetControlTooltip(featureInfo.Type);
            if (!tooltip.IsNullOrEmpty())
            {
                this.tbName.ToolTip = new Bubble(tooltip);
            }

            // Set before Subscribe so that the initial state does not fire cbContent_Checked and
            // start a batch update.
            this.cbContent.IsChecked = object.Equals(featureInfo.Value, this.trueValue);
            UpdateState();
            Subscribe();

            if(!tooltip.IsNullOrEmpty())
            {
                cbContent.ToolTip = new Bubble(tooltip);
            }

            // The switch and the label get separate help scopes: the switch carries ComboID and
            // the label carries StaticID.
            HelpService.SetHelpScope(cbContent, new HelpScope()
            {
                Feature = cnt.Type,
                ControlId = this.ComboID
            });

            HelpService.SetHelpScope(tbName, new HelpScope()
            {
                Feature = cnt.Type,
                ControlId = this.StaticID
            });
        }

        /// <summary>
        /// Derives the enabled state, the eco mark and a reason tooltip from the option; it runs
        /// after each switch refresh.
        /// </summary>
        private void UpdateState()
        {
            this.IsEnabled = !featureInfo.IsDisabled;

            tbName.IsEco = featureInfo.IsEco;

            string reasonMsg = aggregator.ConstraintService.GetReasonMessage(featureInfo.Reasons);


            if (!reasonMsg.IsNullOrEmpty())
            {
                // The current Bubble, if there is one, is closed before the tooltip is replaced by
                // the new reason or removed.
                this.ToolTip.As<Bubble>().Safely(tt => tt.IsOpen = false);
                this.ToolTip = new Bubble(reasonMsg);
            }
            else
            {
                this.ToolTip.As<Bubble>().Safely(tt => tt.IsOpen = false);
                this.ToolTip = null;
            }
        }

        /// <summary>
        /// Handles both Checked and Unchecked. It writes and reports only on a real change, so
        /// moving to a value the option already holds sends nothing; the sender is passed on to the
        /// update.
        /// </summary>
        void cbContent_Checked(object sender, RoutedEventArgs e)
        {
            object newValue = this.cbContent.IsChecked == true ? trueValue : falseValue;

            if (!object.Equals(featureInfo.Value, newValue))
            {
                featureInfo.SetValue(newValue);
                aggregator.BatchUpdate.Update(sender as FrameworkElement, featureInfo);
            }
        }

        /// <summary>
        /// Wrappers over the dependency properties registered above, so XAML can bind to the
        /// headers and the localization flag.
        /// </summary>
        public string OnHeader
        {
            get { return (string)GetValue(OnHeaderProperty); }
            set { SetValue(OnHeaderProperty, value); }
        }

        public string OffHeader
        {
            get { return (string)GetValue(OffHeaderProperty); }
            set { SetValue(OffHeaderProperty, value); }
        }

        public bool IsLocalized
        {
            get { return (bool)GetValue(IsLocalizedProperty); }
            set { SetValue(IsLocalizedProperty, value); }
        }
    }
}
