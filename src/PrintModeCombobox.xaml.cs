/*
 * Drives the print mode combobox and the PrintMode dialog behind it. SetContent binds the combo to
 * the print mode option through an image source. ModeNormal is written straight to the option,
 * with bStore reset to 0; any other mode, or a repeat click on an already selected mode other than
 * ModeNormal, opens the dialog on clones of the print mode options. After an accept, CallDialog
 * writes back the options the chosen mode uses and sends them to BatchUpdate.Update together;
 * after a cancel it restores the previous selection. The control also refreshes on
 * BatchUpdate.ValuesUpdated, and it detaches its SelectionChanged handler around every
 * programmatic selection change so those changes never re-enter the dialog logic.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using TouchBasedUI.Common;
using System.Windows.Markup;

namespace TouchBasedUI
{
    public partial class PrintModeCombobox : UserControl
    {
        private ServiceAggregator aggregator;
        private FeatureOptionSetInfo printMode;
        private FeatureOptionInfo JobName;
        private FeatureOptionInfo userID;
        private FeatureOptionTextInfo pswd;
        private FeatureOptionInfo confirm;
        private FeatureOptionInfo schedule;
        private FeatureOptionInfo store;
        private FeatureOptionInfo bStore;
        private IImageSource imageSource;

        /// <summary>
        /// Set by SetContent; the constructor passes printMode, so both fields refer to the same
        /// option unless SetContent is later called with another.
        /// </summary>
        private FeatureOptionSetInfo featureInfo;

        public PrintModeCombobox(FeatureOptionSetInfo printMode, FeatureOptionInfo JobName, FeatureOptionInfo userID, FeatureOptionTextInfo pswd, 
                                                            FeatureOptionInfo confirm, FeatureOptionInfo schedule, FeatureOptionSetInfo store,
                                                            FeatureOptionInfo bStore, ServiceAggregator aggregator)
        {
            InitializeComponent();
			
			// All nine arguments are required; each is checked before any field is assigned.
			if (aggregator == null)
			{
				throw new ArgumentNullException("aggregator");
			}
			if (JobName == null)
			{
				throw new ArgumentNullException("JobName");
			}
			if (userID == null)
			{
				throw new ArgumentNullException("userID");
			}
			if (pswd == null)
			{
				throw new ArgumentNullException("pswd");
			}
			if (confirm == null)
			{
				throw new ArgumentNullException("confirm");
			}
			if (schedule == null)
			{
				throw new ArgumentNullException("schedule");
			}
			if (printMode == null)
			{
				throw new ArgumentNullException("printMode");
			}
            if (store == null)
            {
                throw new ArgumentNullException("store");
            }
            if (bStore == null)
            {
                throw new ArgumentNullException("bStore");
            }

			this.printMode = printMode;
			this.JobName= JobName;
			this.userID = userID;
			this.pswd = pswd;
			this.confirm = confirm;
			this.schedule= schedule;
			this.aggregator = aggregator;
			this.store = store;
			this.bStore = bStore;

            // SetContent uses aggregator, so it runs only after the fields are assigned.
            SetContent(printMode);
            aggregator.BatchUpdate.ValuesUpdated += new EventHandler<ServiceUpdatedEventArgs>(BatchUpdate_ValuesUpdated);
        }

        /// <summary>
        /// Clicking the item that is already selected raises no SelectionChanged, so this reopens
        /// the dialog to edit the current mode's details; ModeNormal has no dialog and is skipped.
        /// </summary>
        private void ComboboxItem_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            ComboBoxItem item = sender as ComboBoxItem;
            if (item != null)
            {
                if (Object.Equals(item.Content, cbContent.SelectedItem)
                    && !Object.Equals(cbContent.SelectedValue, (UInt16)DevModeDef.HoldMode.ModeNormal))
                {
                    CallDialog(cbContent);
                }
            }
        }
        
        public void SetContent(FeatureOptionSetInfo cnt)
        {
            if (cnt == null)
            {
                throw new ArgumentNullException("cnt");
            }

            featureInfo = cnt;

            //get bitsmaps and values
            Dictionary<object, string> optionsList = aggregator.LangService.GetStringsForSet(featureInfo.Type, featureInfo.Set);
            //setup source
            imageSource = new DefaultImageSelector(featureInfo, aggregator.BatchUpdate, aggregator.Service, optionsList, false, aggregator.LangService, true);
            // Items are matched by their Key, so SelectedValue holds the raw option value, the
            // same form the ModeNormal comparisons below use.
            cbContent.SelectedValuePath = "Key";
            cbContent.DataContext = imageSource;
            cbContent.SelectedValue = featureInfo.Value;

            //setup label
            tbName.Text = aggregator.LangService.GetLabelText(featureInfo.Type);

            string tooltip = aggregator.LangService.GetControlTooltip(featureInfo.Type);
            if (!Helpers.IsNullOrEmpty(tooltip))
            {
                cbContent.ToolTip = new Bubble(tooltip);
            }
            // Subscribe comes last so the initial SelectedValue assignment above does not reach
            // the handler.
            UpdateState();
            this.Visibility = (featureInfo.IsVisible) ? Visibility.Visible : Visibility.Collapsed;

            Subscribe();
        }

        private void BatchUpdate_ValuesUpdated(object sender, ServiceUpdatedEventArgs e)
        {
            UnSubscribe();

            // Refreshes only when the option asks for it after a reset or was among the update's
            // initiators. The handler is detached meanwhile so setting SelectedValue cannot start
            // a dialog.
            if (featureInfo.IsNeedUpdateAfterReset
                || e.Initiators.Contains(featureInfo))
            {
                cbContent.SelectedValue = featureInfo.Value;
                UpdateState();
            }

            Subscribe();
        }

        private void UpdateState()
        {
            IsEnabled = !featureInfo.IsDisabled;
            tbName.IsEco = featureInfo.IsEco;
            // A non-empty constraint reason replaces the tooltip, and any open Bubble is closed
            // first so the old one does not stay on screen; an empty reason leaves the current
            // tooltip in place.
            string msg = aggregator.ConstraintService.GetReasonMessage(featureInfo.Reasons, "");
            if (!Helpers.IsNullOrEmpty(msg))
            {
                Helpers.Safely(Helpers.As<Bubble>(ToolTip), tt => tt.IsOpen = false);
                ToolTip = new Bubble(msg);
            }
        }

        private void UnSubscribe()
        {
            cbContent.SelectionChanged -= new SelectionChangedEventHandler(cbContent_SelectionChanged);
        }

        private void Subscribe()
        {
            cbContent.SelectionChanged += new SelectionChangedEventHandler(cbContent_SelectionChanged);
        }
        
        private void cbContent_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // A selection equal to the stored value is ignored, so re-selecting the current mode
            // does nothing here.
            if (!Object.Equals(featureInfo.Value, cbContent.SelectedValue))
            {
                if (Object.Equals(cbContent.SelectedValue, (UInt16)DevModeDef.HoldMode.ModeNormal)) //None item always works without dialog
                {
                    featureInfo.SetValue(cbContent.SelectedValue);
                    // Switching to ModeNormal clears bStore to 0 and commits both options in one
                    // Update.
                    bStore.SetValue((UInt16)0);

                    aggregator.BatchUpdate.Update(sender as FrameworkElement, featureInfo, bStore);
                }
                else
                {
                    CallDialog(sender as FrameworkElement);
                }
            }
        }

        private void CallDialog(FrameworkElement sender)
        {
            // The dialog gets a clone of printMode preset to the combo's selection, not the stored
            // value; OldValue keeps the stored value so a cancel can put the combo back.
            FeatureOptionSetInfo printModel = (FeatureOptionSetInfo)printMode.Clone();
            object OldValue = printMode.Value;
            printModel.SetValue(cbContent.SelectedValue);

            FeatureOptionInfo JobNamel = JobName.Clone();
            FeatureOptionInfo userIDl = userID.Clone();
            FeatureOptionTextInfo pswdl = (FeatureOptionTextInfo)pswd.Clone();
            FeatureOptionInfo confirml = confirm.Clone();
            FeatureOptionInfo schedulel = schedule.Clone();
            FeatureOptionSetInfo storel = (FeatureOptionSetInfo)store.Clone();
            FeatureOptionSetInfo bStorel = (FeatureOptionSetInfo)bStore.Clone();

            printModel.SetValue(cbContent.SelectedValue);

            PrintMode wind = new PrintMode(printModel, JobNamel, userIDl, pswdl, confirml, schedulel, storel, bStorel, aggregator);
            wind.Owner = Application.Current.MainWindow;
			wind.KeyDown += new KeyEventHandler(pm_KeyDown);
            wind.ShowDialog();
			wind.KeyDown -= new KeyEventHandler(pm_KeyDown);
            // On accept, printMode is written first and is part of every Update below; each mode
            // then commits only its own fields. Proof and Spool commit job name, user ID, bStore
            // and confirm; SavePrint and Store add password and store; Conf adds password; Delay
            // adds schedule; any other mode commits only bStore and confirm.
            if (wind.DialogResult != null && wind.DialogResult.Value)
            {
                printMode.SetValue(printModel.Value);

                if (Helpers.Equals(printModel.Value, DevModeDef.HoldMode.ModeProof))
                {
                    JobName.SetValue(JobNamel.Value);
                    userID.SetValue(userIDl.Value);
                    bStore.SetValue(bStorel.Value);
                    confirm.SetValue(confirml.Value);

                    aggregator.BatchUpdate.Update(sender, printMode, JobName, userID, bStore, confirm);
                }
                else
                    if (Helpers.Equals(printModel.Value, DevModeDef.HoldMode.ModeSavePrint) ||
                                    Helpers.Equals(printModel.Value, DevModeDef.HoldMode.ModeStore))
                {
                    JobName.SetValue(JobNamel.Value);
                    userID.SetValue(userIDl.Value);
                    pswd.SetValue(pswdl.Value);
                    confirm.SetValue(confirml.Value);
                    store.SetValue(storel.Value);
                    bStore.SetValue(bStorel.Value);

                    aggregator.BatchUpdate.Update(sender, printMode, JobName, userID, pswd, confirm, store, bStore);
                }
                else
                    if (Helpers.Equals(printModel.Value, DevModeDef.HoldMode.ModeConf))
                    {
                        JobName.SetValue(JobNamel.Value);
                        userID.SetValue(userIDl.Value);
                        pswd.SetValue(pswdl.Value);
                        bStore.SetValue(bStorel.Value);
                        confirm.SetValue(confirml.Value);

                        aggregator.BatchUpdate.Update(sender, printMode, JobName, userID, pswd, bStore, confirm);
                    }
                    else
                        if (Helpers.Equals(printModel.Value, DevModeDef.HoldMode.ModeSpool))
                        {
                            JobName.SetValue(JobNamel.Value);
                            userID.SetValue(userIDl.Value);
                            bStore.SetValue(bStorel.Value);
                            confirm.SetValue(confirml.Value);

                            aggregator.BatchUpdate.Update(sender, printMode, JobName, userID, bStore, confirm);
                        }
                        else
                            if (Helpers.Equals(printModel.Value, DevModeDef.HoldMode.ModeDelay))
                            {
                                JobName.SetValue(JobNamel.Value);
                                userID.SetValue(userIDl.Value);
                                schedule.SetValue(schedulel.Value);
                                bStore.SetValue(bStorel.Value);
                                confirm.SetValue(confirml.Value);

                                aggregator.BatchUpdate.Update(sender, printMode, JobName, userID, schedule, bStore, confirm);
                            }
                            else
                            {
                                bStore.SetValue(bStorel.Value);
                                confirm.SetValue(confirml.Value);

                                aggregator.BatchUpdate.Update(sender, printMode, bStore, confirm);
                            }
            }
            else
            {
                // On cancel no option changes; the combo returns to OldValue with the handler
                // detached, so no second dialog opens.
                UnSubscribe();

                cbContent.SelectedValue = OldValue;

                Subscribe();
            }
            
        }

        private void pm_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.F1)
            {
                // Help is opened for the window that contains this combobox, not for the dialog.
                aggregator.Service.CallHelp(Window.GetWindow(this));
                return;
            }
        }

        private void cbContent_DropDownOpened(object sender, EventArgs e)
        {
            // Each time the list opens, the bound image source is asked to refresh its images; a
            // DataContext that is not an IImageSource is ignored.
            ComboBox combo = sender as ComboBox;
            if (combo != null)
            {
                IImageSource source = combo.DataContext as IImageSource;
                if (source != null)
                {
                    source.UpdateImages(true);
                }
            }
        }
    }
}
