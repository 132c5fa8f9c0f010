/*
 * Binds one text option to a WPF text box and its label, and keeps them in step with a shared
 * batch-update service. SetContent loads the option's value, enabled state, constraint-reason
 * bubble and help scopes. Typing stores the new text in the option and hands it to
 * BatchUpdate.Update. When the service raises ValuesUpdated, the text is reloaded if this option
 * started the batch or is flagged to refresh after a reset. TextChanged is detached around every
 * write made by code, so those writes are not reported as user edits.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using TouchBasedUI.Common;
using TouchBasedUI.Common.OptionItems;

namespace TouchBasedUI
{
    /// <summary>
    /// Interaction logic for TextBox.xaml
    /// </summary>
    public partial class TextBox : UserControl
    {
        /// <summary>
        /// Shared services: label text, constraint reasons, and the batch update this control both
        /// feeds and listens to.
        /// </summary>
        private ServiceAggregator aggregator;
        private FeatureOptionInfo featureInfo;
        /// <summary>
        /// Help-scope control ids for the text box and the label; the constructor rejects null for
        /// both.
        /// </summary>
        private string ComboID;
        private string StaticID;
       
        public TextBox(FeatureOptionInfo cnt, ServiceAggregator aggregator, string comboId, string staticId)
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
           
            ComboID = comboId;
            StaticID = staticId;
            this.aggregator = aggregator;
            
            SetContent(cnt);

            // Subscribed after SetContent, so featureInfo is already set when a batch notification
            // first reaches BatchUpdate_ValuesUpdated.
            this.aggregator.BatchUpdate.ValuesUpdated += BatchUpdate_ValuesUpdated;
        }

        public void SetContent(FeatureOptionInfo cnt)
        {
            if (cnt == null)
            {
                throw new ArgumentNullException("cnt");
            }
            featureInfo = cnt;
            // The stored value is written into the text box with TextChanged detached, as in the
            // batch handler, so it starts no batch update.
            UnSubscribe();
            // The cast needs Value to be a string or null; any other type throws
            // InvalidCastException.
            tbContent.Text = (string)featureInfo.Value;
            UpdateState();
            Subscribe();
            
            tbName.Text = aggregator.LangService.GetLabelText(featureInfo.Type);
            HelpService.SetHelpScope(tbContent, new HelpScope { Feature = cnt.Type, ControlId = ComboID });
            HelpService.SetHelpScope(tbName, new HelpScope { Feature = cnt.Type, ControlId = StaticID });
        }

        private void UpdateState()
        {
            // A disabled option disables the whole user control, label included.
            IsEnabled = !featureInfo.IsDisabled;
            tbName.IsEco = featureInfo.IsEco;
            string msg = aggregator.ConstraintService.GetReasonMessage(featureInfo.Reasons);
            // A new message closes the old bubble before replacing it; an empty one removes it.
            (ToolTip as Bubble).Safely(tt => tt.IsOpen = false);
            ToolTip = Helpers.IsNullOrEmpty(msg) ? null : new Bubble(msg);
        }

        private void BatchUpdate_ValuesUpdated(object sender, ServiceUpdatedEventArgs e)
        {
            // handle values of other controls
            UnSubscribe();
            // Other controls' batches leave this text alone unless the reset flag is set; a batch
            // this option started also rewrites the text and re-reads its state.
            if (featureInfo.IsNeedUpdateAfterReset || e.Initiators.Contains(featureInfo))
            {
                tbContent.Text = (string)featureInfo.Value;
                UpdateState();
            }
            Subscribe();
        }

        private void UnSubscribe()
        {
            tbContent.TextChanged -= new TextChangedEventHandler(tbContent_TextChanged);
            
        }

        void tbContent_TextChanged(object sender, System.Windows.Controls.TextChangedEventArgs e)
        {
            // The equality check stops a write-back when the text already matches the stored
            // value, so only a real change is stored and sent on, with the text box as the source.
            if(!Equals(featureInfo.Value, tbContent.Text))
            {
                featureInfo.SetValue(tbContent.Text);
                aggregator.BatchUpdate.Update(sender as FrameworkElement, featureInfo);
            }
        }

        private void Subscribe()
        {
            tbContent.TextChanged += new TextChangedEventHandler(tbContent_TextChanged);
            
        }

        /// <summary>
        /// Performs the same write-back as tbContent_TextChanged and reads tbContent.Text.
        /// </summary>
        private void cbContent_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (!Equals(featureInfo.Value, tbContent.Text))
            {
                featureInfo.SetValue(tbContent.Text);
                aggregator.BatchUpdate.Update(sender as FrameworkElement, featureInfo);
            }
        }
    }
}
