/*
 * Modal popup that collects a password for a feature option and applies it when the dialog closes
 * with a true result. On close, a length check and the outcome of the BatchUpdate service decide
 * whether the window may actually close; on failure a message popup explains why and the window
 * stays open. While open, the popup listens for batch updates so the text box and tooltip follow
 * the feature's current value and constraint reasons.
 */
using System.Windows;
using System.Windows.Controls;
using TouchBasedUI.Common;
using System;
namespace TouchBasedUI
{
    /// <summary>
    /// Interaction logic for EcoAfonPasswordPopup.xaml
    /// </summary>
    public partial class EcoAfonPasswordPopup
    {
        private ServiceAggregator aggregator;

        private AfonPassworEnterStrings Strs;
        private FeatureOptionInfo featureInfo;

        /// <summary>
        /// aggregator is stored before SetContent runs because SetContent and UpdateState read
        /// LangService and ConstraintService from it. The label text that SetContent places in
        /// tbName is then replaced by Strs.Label.
        /// </summary>
        public EcoAfonPasswordPopup(FeatureOptionInfo cnt, AfonPassworEnterStrings strings, ServiceAggregator aggregator)
        {
            this.InitializeComponent();
            if (aggregator == null)
            {
                throw new ArgumentNullException("aggregator");
            }
            this.aggregator = aggregator;

            // Passes 0 and 8 where JobAccountingName passes MinLength and MaxLength; the minimum
            // of 4 characters is enforced only in the Closing handler.
            tbContent.Validator = new JAValidator(true, false, false, "", 0, 8, 0, "");

            this.SetContent(cnt);
            this.aggregator.BatchUpdate.ValuesUpdated += new EventHandler<ServiceUpdatedEventArgs>(this.BatchUpdate_ValuesUpdated);
            Strs = strings;
            Title = Strs.Title;
            tbName.Text = Strs.Label;
            Closing += new System.ComponentModel.CancelEventHandler(EcoAfonPasswordPopup_Closing);
            this.SetLangService(aggregator.LangService);
        }

        /// <summary>
        /// Checks run only when DialogResult is true, so closing without a result or with false
        /// never blocks. A value of 3 or 9 characters shows the length message and cancels the
        /// close. Otherwise the value is written to featureInfo and sent through BatchUpdate. If
        /// the feature then reads as disabled with the eco-admin-forced-on reason, the
        /// wrong-password message appears and the close is cancelled.
        /// </summary>
        private void EcoAfonPasswordPopup_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {

            if (DialogResult != null)
            {
                if (DialogResult.Value)
                {
                    int tblen = tbContent.Value.Length;
                    if (tblen < 4 || tblen > 8)
                    {
                        ShowMessage(Strs.PwdLengthErrorTitle, Strs.PwdLengthErrorMessage);

                        e.Cancel = true;
                        return;
                    }
                    featureInfo.SetValue(tbContent.Value);
                    aggregator.BatchUpdate.Update(sender as FrameworkElement, featureInfo);
                    if ((!featureInfo.IsEnabled) && featureInfo.Reasons.Contains(FeatureReason.frEcoAdminForcedOn))
                    {
                        ShowMessage(Strs.PwdWrongErrorTitle, Strs.PwdWrongErrorMessage);
                        e.Cancel = true;
                        
                    }
                }
            }


        }

        /// <summary>
        /// The popup is modal, so the Closing handler waits until the user dismisses it. Its width
        /// is fixed at 444 and its height follows the wrapped text.
        /// </summary>
        void ShowMessage(string title, string text)
        {
            PopupWindow pw = new PopupWindow();
            pw.SetLangService(aggregator.LangService);
            pw.ShowCancel = false;
            pw.Title = title;
            pw.Content = new TextBlock
            {
                Text = text,
                TextWrapping = System.Windows.TextWrapping.Wrap,
                Margin = new Thickness(23, 40, 23, 40)
            };
            pw.Width = 444;
            pw.SizeToContent = System.Windows.SizeToContent.Height;
            pw.VerticalContentAlignment = VerticalAlignment.Center;
            pw.HorizontalContentAlignment = System.Windows.HorizontalAlignment.Center;
            pw.Owner = Application.Current.MainWindow;
            pw.WindowStartupLocation = System.Windows.WindowStartupLocation.CenterOwner;
            pw.SetLangService(aggregator.LangService);
            pw.ShowDialog();
        }

        public void SetContent(FeatureOptionInfo cnt)
        {
            if (cnt == null)
            {
                throw new ArgumentNullException("cnt");
            }
            featureInfo = cnt;
            this.UpdateState();

            this.Subscribe();
            this.tbName.Text = aggregator.LangService.GetLabelText(featureInfo.Type);
        }

        /// <summary>
        /// The tooltip is replaced only when the constraint service returns a non-empty reason
        /// message; the current bubble is closed first so it does not stay open.
        /// </summary>
        private void UpdateState()
        {
            this.tbName.IsEco = featureInfo.IsEco;
            string message = aggregator.ConstraintService.GetReasonMessage(featureInfo.Reasons, "");
            if (!message.IsNullOrEmpty())
            {
                this.ToolTip.As<Bubble>().Safely(tt => tt.IsOpen = false);
                this.ToolTip = new Bubble(message);
            }
        }

        /// <summary>
        /// Refreshes only when the feature must update after a reset or was one of this batch's
        /// initiators. The cast throws if Value holds something other than a string.
        /// </summary>
        private void BatchUpdate_ValuesUpdated(object sender, ServiceUpdatedEventArgs e)
        {
            this.UnSubscribe();
            if (featureInfo.IsNeedUpdateAfterReset || e.Initiators.Contains(featureInfo))
            {
                tbContent.Value = (string)(featureInfo.Value);
                this.UpdateState();
            }
            this.Subscribe();
        }

        #region copypaste

        private void UnSubscribe()
        {
        }

        private void Subscribe()
        {
        }
        #endregion copypaste
    }
}
