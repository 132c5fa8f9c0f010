/*
 * Presents a dialog for choosing a print hold mode and the job details that mode needs: job name,
 * user ID, password, confirmation, schedule and storage target. The constructor rejects null
 * options, keeps them in fields, fills each child control from its option, then calls
 * UpdateVisibleItems so that only the fields the selected mode uses are shown. Changing the mode,
 * the mailbox selection or the confidential checkbox re-runs the visibility and password-enable
 * logic. When the dialog is closed with a true DialogResult, the password and schedule are
 * validated, and closing is cancelled if either check fails.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using TouchBasedUI.Common;

namespace TouchBasedUI
{
    /// <summary>
    /// Interaction logic for PrintMode.xaml
    /// </summary>
    public partial class PrintMode : PopupWindow
    {
        /// <summary>
        /// String identifiers handed to the language service and to the child controls as keys for
        /// localized titles, labels, balloon texts and help scopes.
        /// </summary>
        public const string DialogTitle = "PrintModeDlg";

        public const string PrintModeComboboxLabel_Text = "PrintModeStatic";
        public const string PrintModeCombobox_Text = "PrintModeCombo";

        public const string SettingsGroup_Text = "FileGroup";

        public const string ScheduleDatetimeLabel_Text = "ScheduleStatic";
        public const string ScheduleDatebox_Text = "ScheduleDate";
        public const string ScheduleTimebox_Text = "ScheduleTime";

        public const string StoreCheckbox_Text = "StoreCheck";

        public const string JobNameComboboxLabel_Text = "JobNameComboboxLabel";
        public const string JobNameCombobox_Text = "JobNameCombobox";
        public const string JobNameEditboxLabelLegacy_Text = "FileNameStatic";
        public const string JobNameEditboxLabel_Text = "JobNameEditboxLabel";
        public const string JobNameEditbox_Text = "FileNameEdit";
        public const string JobNameEditboxRestriction_Text = "FileNameInfoStatic";

        public const string UserNameComboboxLabel_Text = "UserNameComboboxLabel";
        public const string UserNameCombobox_Text = "UserNameCombobox";
        public const string UserNameEditboxLabelLegacy_Text = "UserIDStatic";
        public const string UserNameEditboxLabel_Text = "UserNameEditboxLabel";
        public const string UserNameEditbox_Text = "UserIDEdit";
        public const string UserNameEditboxRestriction_Text = "UserIdInfoStatic";

        public const string PasswordEditboxLabel_Text = "PasswordStatic";
        public const string PasswordEditbox_Text = "PasswordEdit";
        public const string PasswordConfirmEditboxLabel_Text = "CfrmPasswordStatic";
        public const string PasswordConfirmEditbox_Text = "CfrmPasswordEdit";
        public const string ConfirmationCheckbox_Text = "ConfirmationCheckbox";

        public const string StoreGroup_Text = "LocationGroup";
        public const string StoreListbox_Text = "InboxList";

        public const string PasswordRestrictionNumeric = "PasswordInfoStatic";
        public const string PasswordRestrictionNumericInterval = "PasswordInfoStaticAlt";
        public const string PasswordRestrictionAlphanumeric = "PasswordInfoAlphaNumStatic";
        public const string PasswordRestrictionAlphanumericInterval = "PasswordInfoAlphaNumStaticAlt";
        public const string PasswordRestrictionAlphanumericExtended = "PasswordInfoAlphaNumExtStatic";
        public const string PasswordRestrictionAlphanumericExtendedInterval = "PasswordInfoAlphaNumExtStaticAlt";

        public const string JobNameBaloonTitle = "JobIDBaloonTitle";
        public const string JobNameBaloonMessage = "JobIDBaloonMessage";

        public const string UserNameBaloonTitle = "UserIDBaloonTitle";
        public const string UserNameBaloonMessage = "UserIDBaloonMessage";

        public const string PasswordBaloonTitle = "PassBaloonTitle";
        public const string PasswordBaloonMessage = "PassBaloonMessage";

        /// <summary>
        /// Every restriction variant maps its title to the same key; only the text keys differ per
        /// restriction.
        /// </summary>
        public const string ErrorMessageTitlePasswordRestrictionNumeric = "MessageTitle";
        public const string ErrorMessageTextPasswordRestrictionNumeric = "MessageText";
        public const string ErrorMessageTitlePasswordRestrictionNumericInterval = "MessageTitle";
        public const string ErrorMessageTextPasswordRestrictionNumericInterval = "MessageText2";
        public const string ErrorMessageTitlePasswordRestrictionAlphanumeric = "MessageTitle";
        public const string ErrorMessageTextPasswordRestrictionAlphanumeric = "MessageTextAlphanumeric";
        public const string ErrorMessageTitlePasswordRestrictionAlphanumericInterval = "MessageTitle";
        public const string ErrorMessageTextPasswordRestrictionAlphanumericInterval = "MessageText2Alphanumeric";
        public const string ErrorMessageTitlePasswordRestrictionAlphanumericExtended = "MessageTitle";
        public const string ErrorMessageTextPasswordRestrictionAlphanumericExtended = "MessageTextAlphanumericExtended";
        public const string ErrorMessageTitlePasswordRestrictionAlphanumericExtendedInterval = "MessageTitle";
        public const string ErrorMessageTextPasswordRestrictionAlphanumericExtendedInterval = "MessageText2AlphanumericExtended";

        public const string MessageDisableSecure = "SecureDisableMessage";

        public const string StoreListboxItemCommon = "CommonItem";
        public const string StoreListboxItemSecure = "SecureItem";

        public const string StoreListboxItemPublic = "PublicItem";

        public const string StoreListboxColumnNumber = "InboxNumberColumn";
        public const string StoreListboxColumnProperty = "InboxPropertyColumn";
        public const string StoreListboxColumnName = "InboxNameColumn";
        public const string Untitled = "Untitled";
        public const string PM_PasswordChanged = "PasswordChanged";

        /// <summary>
        /// The builders, the visibility logic and the closing checks all read these fields. The
        /// full constructor sets them once, while the parameterless constructor leaves all of them
        /// null.
        /// </summary>
        ServiceAggregator aggregator;

        /// <summary>
        /// Option holding the hold mode. The Closing handler reads its Value, while the visibility
        /// and password logic read the mode from the combobox selection instead.
        /// </summary>
        FeatureOptionSetInfo printMode;

        FeatureOptionInfo JobName;
        FeatureOptionInfo userID;
        FeatureOptionTextInfo pswd;

        FeatureOptionInfo confirm;
        FeatureOptionInfo schedule;
        /// <summary>
        /// Mailbox option whose IsVisible decides whether storing modes show the mailbox list or
        /// the confidential checkbox.
        /// </summary>
        FeatureOptionSetInfo store;
        /// <summary>
        /// Option behind the store-as-confidential checkbox. Its Untitled state is passed to that
        /// checkbox, and CheckPassword treats it as confidential storage.
        /// </summary>
        FeatureOptionSetInfo bStore;


        /// <summary>
        /// Builds the XAML controls only: no option is bound, no Closing handler is attached and
        /// every field stays null.
        /// </summary>
        public PrintMode()
        {
            this.InitializeComponent();
        }

        public PrintMode(
            FeatureOptionSetInfo printMode,
            FeatureOptionInfo JobName,
            FeatureOptionInfo userID,
            FeatureOptionTextInfo pswd,
            FeatureOptionInfo confirm,
            FeatureOptionInfo schedule,
            FeatureOptionSetInfo store,
            FeatureOptionSetInfo bStore,
            ServiceAggregator aggregator 
            )
        {
            this.InitializeComponent();

            // Every option is required. The first null found throws ArgumentNullException naming
            // that parameter, before any field is assigned or any handler is attached.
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

            // The handler is attached only here, so validation on close exists only for dialogs
            // built by this constructor.
            this.Closing += new CancelEventHandler(PrintMode_Closing);
            this.printMode = printMode;
            this.JobName = JobName;
            this.userID = userID;
            this.pswd = pswd;
            this.confirm = confirm;
            this.schedule = schedule;
            this.store = store;
            this.bStore = bStore;
            this.aggregator = aggregator;

            // The mode combobox is filled first because UpdateVisibleItems reads its selection.
            // The job name and user ID controls receive the aggregator itself, while the other
            // controls receive a copy from CopyWithFakeBatchUpdate.
            this.CreateType();
            this.CreateStoreAsConfidential();
            this.CreateSchedule();
            this.CreateJobName();
            this.CreateUserId();
            this.CreatePassword();
            this.CreateConfirnNamePassword();
            this.CreateStore();
            // The fields shown follow the mode from the start, not only after the first change.
            this.UpdateVisibleItems();

            // The title is looked up by the DialogTitle key under the print mode capability.
            this.Title = this.aggregator.LangService.GetControlLocalizedString(CapabilityType.ftPrintMode, DialogTitle);
            this.SetLangService(aggregator.LangService);
        }

        /// <summary>
        /// Only the mode combobox is disabled; the other fields stay editable and still follow the
        /// mode that is currently selected.
        /// </summary>
        public void DesableModeSelection()
        {
            if (cbType != null)
            {
                cbType.IsEnabled = false;
            }
        }

        /// <summary>
        /// Checks run only when DialogResult is true, that is, when the dialog is accepted. A false
        /// or unset result closes it without any check.
        /// </summary>
        private void PrintMode_Closing(object sender, CancelEventArgs e)
        {
            if (this.DialogResult != null)
            {
                if (this.DialogResult.Value)
                {
                    // Outside the Store and SavePrint modes, the confidential flag is written back
                    // as Untitled before validation. This write therefore stands even if a check
                    // below cancels the close.
                    if (!
                        (
                           object.Equals(this.printMode.Value, (ushort)DevModeDef.HoldMode.ModeStore)
                        || object.Equals(this.printMode.Value, (ushort)DevModeDef.HoldMode.ModeSavePrint)
                        ))
                    {
                        this.bStore.SetValue((ushort)DevModeDef.State_StoreAsConfidential.Untitled);
                    }

                    // The || stops at the first failure, so at most one error message appears, and
                    // the schedule is checked only once the password passes. Setting Cancel keeps
                    // the dialog open so the entry can be corrected.
                    if (!this.CheckPassword() || !this.CheckDatetime())
                    {
                        e.Cancel = true;
                    }
                }
            }
        }


        /// <summary>
        /// Each preset maps to the text it forces and to whether the box is editable. Null clears
        /// the name and locks the box, ComputerName fills in this machine's name and locks it, and
        /// Untitled has no text, so it keeps the typed name and unlocks the box.
        /// </summary>
        private void CreateJobName()
        {
            Dictionary<object, Tuple<string, bool>> values = new Dictionary<object, Tuple<string, bool>>();
            values.Add((ushort)DevModeDef.State_FileName.Null, new Tuple<string, bool>(String.Empty, false));
            values.Add((ushort)DevModeDef.State_FileName.ComputerName, new Tuple<string, bool>(Environment.MachineName, false));
            values.Add((ushort)DevModeDef.State_FileName.Untitled, new Tuple<string, bool>(null, true));

            this.jobName.SetContent(
                values
                , this.JobName
                , this.aggregator
                , PrintMode.JobNameCombobox_Text
                , JobNameComboboxLabel_Text
                , this.aggregator.LangService.GetLocalizedMessage(CapabilityType.ftPrintMode, PrintMode.JobNameBaloonTitle)
                , this.aggregator.LangService.GetLocalizedMessage(CapabilityType.ftPrintMode, PrintMode.JobNameBaloonMessage));
        }

        /// <summary>
        /// The user ID presets come from the service rather than being built here, in the same
        /// shape as the job name table: a text, or null, plus an editable flag.
        /// </summary>
        private void CreateUserId()
        {
            this.UserIdUI.SetContent(
                this.aggregator.Service.GetPrintModeUserOptions()
                , this.userID
                , this.aggregator
                , PrintMode.UserNameCombobox_Text
                , UserNameComboboxLabel_Text
                , this.aggregator.LangService.GetLocalizedMessage(CapabilityType.ftPrintMode, PrintMode.UserNameBaloonTitle)
                , this.aggregator.LangService.GetLocalizedMessage(CapabilityType.ftPrintMode, PrintMode.UserNameBaloonMessage));
        }

        /// <summary>
        /// Untitled is passed as the bStore state this checkbox stands for, the same value
        /// CheckPassword treats as confidential storage.
        /// </summary>
        private void CreateStoreAsConfidential()
        {
            this.StoreAsConfidential.SetContent(
                this.bStore
                , this.aggregator.CopyWithFakeBatchUpdate()
                , (ushort)DevModeDef.State_StoreAsConfidential.Untitled
                , PrintMode.StoreCheckbox_Text
                , true
                );
            // Checked and Unchecked share one handler, so either toggle re-runs UpdateVisibleItems
            // and with it the password enable state.
            this.StoreAsConfidential.cbContent.Checked += new RoutedEventHandler(cbContent_Checked);
            this.StoreAsConfidential.cbContent.Unchecked += new RoutedEventHandler(cbContent_Checked);
        }

        void cbContent_Checked(object sender, RoutedEventArgs e)
        {
            this.UpdateVisibleItems();
        }

        private void CreateConfirnNamePassword()
        {
            this.ConfirmNamePassword.SetContent(
                confirm,
                this.aggregator.CopyWithFakeBatchUpdate(),
                PrintMode.PasswordConfirmEditbox_Text
                );
        }

        private void CreateType()
        {
            this.cbType.SetContent(
                this.printMode,
                this.aggregator.CopyWithFakeBatchUpdate(),
                PrintMode.PrintModeCombobox_Text,
                PrintMode.PrintModeComboboxLabel_Text
            );
            // Every mode change rebuilds both the field visibility and the password enable state.
            this.cbType.cbContent.SelectionChanged += new SelectionChangedEventHandler(cbContent_SelectionChanged);
        }

        private void cbContent_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            this.UpdateVisibleItems();
        }

        private void CreatePassword()
        {
            this.pmPassword.SetContent(
                    pswd
                    , FeatureOptionType.PrintModeData__szPasswordConfirm
                    , this.aggregator.CopyWithFakeBatchUpdate()
                    , PasswordEditbox_Text
                    , PasswordEditboxLabel_Text
                    , PasswordConfirmEditbox_Text
                    , PasswordConfirmEditboxLabel_Text
                    , this.aggregator.LangService.GetLocalizedMessage(CapabilityType.ftPrintMode, PrintMode.PasswordBaloonTitle)
                    , this.aggregator.LangService.GetLocalizedMessage(CapabilityType.ftPrintMode, PrintMode.PasswordBaloonMessage)
                );
        }

        private void CreateSchedule()
        {
            this.pmSchedule.SetContent(
                this.schedule
                , this.aggregator.CopyWithFakeBatchUpdate()
                );
        }

        private void CreateStore()
        {
            this.pmStore.SetContent(
                this.store
                , this.aggregator.CopyWithFakeBatchUpdate()
                );
                // Choosing another mailbox only re-evaluates whether the password is enabled;
                // field visibility stays unchanged.
                this.pmStore.SelectedMBChanged += new EventHandler(pmStore_SelectedMBChanged);
        }

        void pmStore_SelectedMBChanged(object sender, EventArgs e)
        {
            this.UpdateStateOfPWDStore();
        }

        /// <summary>
        /// In Store and SavePrint modes the password is enabled only for confidential storage. With
        /// the mailbox list shown, that means a secure mailbox is selected; otherwise it means the
        /// checkbox is checked, and an indeterminate checkbox counts as unchecked. Every other mode
        /// enables the password, though UpdateVisibleItems may keep it hidden.
        /// </summary>
        private void UpdateStateOfPWDStore()
        {
            if(Helpers.Equals(this.cbType.cbContent.SelectedValue, DevModeDef.HoldMode.ModeSavePrint)
                || Helpers.Equals(this.cbType.cbContent.SelectedValue, DevModeDef.HoldMode.ModeStore))
            {
                if (this.store.IsVisible)
                {
                    this.pmPassword.IsEnabled = this.pmStore.IsSecureSelected;
                }
                else
                {
                    // If the checkbox or its inner control is missing, the enable state is left as
                    // it was.
                    if (this.StoreAsConfidential != null && this.StoreAsConfidential.cbContent != null)
                    {
                        this.pmPassword.IsEnabled = this.StoreAsConfidential.cbContent.IsChecked.HasValue ? this.StoreAsConfidential.cbContent.IsChecked.Value : false;
                    }
                }
            }
            else
            {
                this.pmPassword.IsEnabled = true;
            }
        }

        /// <summary>
        /// A password is required in Conf mode. In Store and SavePrint modes it is required when a
        /// secure mailbox is selected or the visible confidential flag holds Untitled. Because
        /// &amp;&amp; binds tighter than ||, Conf mode alone is enough. In every other case the
        /// method returns true without looking at the password.
        /// </summary>
        private bool CheckPassword()
        {
            bool isPasswordCorrect = true;
            if ((Helpers.Equals(this.cbType.cbContent.SelectedValue, DevModeDef.HoldMode.ModeSavePrint)
                || Helpers.Equals(this.cbType.cbContent.SelectedValue, DevModeDef.HoldMode.ModeStore))
                && (this.pmStore.IsSecureSelected
                    || (this.bStore.IsVisible && object.Equals(this.bStore.Value, (ushort)DevModeDef.State_StoreAsConfidential.Untitled)))
                || Helpers.Equals(this.cbType.cbContent.SelectedValue, DevModeDef.HoldMode.ModeConf))
            {
                // Fails if the two entries differ or the length lies outside MinLength..MaxLength
                // inclusive. With limits 4 and 8, a 3-character password fails, while 4 or 8
                // characters pass. The error text is built from the option's type, character class
                // and limits.
                if (!this.pmPassword.IsPasswordsEquals()
                    || this.pswd.MinLength > ((string)this.pswd.Value).Length
                    || this.pswd.MaxLength < ((string)this.pswd.Value).Length)
                {
                    isPasswordCorrect = false;
                    Tuple<string, string> message = this.aggregator.LangService.GetPasswordErrorMessage(this.pswd.Type, this.pswd.IsAlphanumExtended, this.pswd.IsAlphanum, this.pswd.MinLength, this.pswd.MaxLength);
                    this.ShowMessage(message);
                }
            }
            return isPasswordCorrect;
        }

        private bool CheckDatetime()
        {
            bool isTimeCorrect = true;
            // Only Delay mode has a schedule to check; every other mode returns true.
            if (Helpers.Equals(this.cbType.cbContent.SelectedValue, DevModeDef.HoldMode.ModeDelay))
            {
                SystemTime sTime = this.schedule.Value as SystemTime;
                DateTime resultTime = DateTime.MinValue;

                // Components that do not form a valid date, such as month 13, make the constructor
                // throw. The empty catch then leaves MinValue, which the test below reports as a
                // past time. A schedule value that is not a SystemTime ends up here the same way,
                // through the null reference.
                try
                {
                    resultTime = new DateTime((int)sTime.wYear, (int)sTime.wMonth, (int)sTime.wDay, (int)sTime.wHour, (int)sTime.wMinute, (int)sTime.wSecond, (int)sTime.wMilliseconds);
                }
                catch
                {
                }

                // The scheduled time is compared with the local clock and must be strictly later,
                // so a time equal to now is rejected.
                if (resultTime <= DateTime.Now)
                {
                    Tuple<string, string> message = this.aggregator.LangService.GetScheduleErrorMessage(this.schedule.Type);
                    this.ShowMessage(message);
                    isTimeCorrect = false;
                }
            }
            return isTimeCorrect;
        }

        private void ShowMessage(Tuple<string, string> mes)
        {
            MainWindow.ShowMessage(mes, aggregator.LangService, this, false);
        }

        /// <summary>
        /// Collapses every optional field; the mode combobox itself is never hidden.
        /// </summary>
        private void HideAll()
        {
            this.pmPassword.Visibility = System.Windows.Visibility.Collapsed;
            this.ConfirmNamePassword.Visibility = System.Windows.Visibility.Collapsed;
            this.UserIdUI.Visibility = System.Windows.Visibility.Collapsed;
            this.jobName.Visibility = System.Windows.Visibility.Collapsed;
            this.pmSchedule.Visibility = System.Windows.Visibility.Collapsed;
            this.pmStore.Visibility = System.Windows.Visibility.Collapsed;
            this.StoreAsConfidential.Visibility = System.Windows.Visibility.Collapsed;
        }

        /// <summary>
        /// Starts from everything hidden and shows only what the selected mode needs, so a field
        /// shown for an earlier mode never lingers. Proof and Spool show job name and user ID. Conf
        /// adds the password, Delay adds the schedule, and Store and SavePrint add the password
        /// plus either the mailbox list or the confidential checkbox.
        /// </summary>
        private void UpdateVisibleItems()
        {
            HideAll();
            // The password enable state is recomputed on every pass, whether or not the password
            // ends up visible.
            UpdateStateOfPWDStore();
            // The confirmation field follows only its option's visibility, except for an
            // unrecognized mode, where the last branch collapses it again.
            if (this.confirm.IsVisible)
            {
                this.ConfirmNamePassword.Visibility = System.Windows.Visibility.Visible;
            }

            if (Helpers.Equals(this.cbType.cbContent.SelectedValue, DevModeDef.HoldMode.ModeProof))
            {
                this.jobName.Visibility = System.Windows.Visibility.Visible;
                this.UserIdUI.Visibility = System.Windows.Visibility.Visible;
            }
            else
            if (Helpers.Equals(this.cbType.cbContent.SelectedValue, DevModeDef.HoldMode.ModeSavePrint)
                || Helpers.Equals(this.cbType.cbContent.SelectedValue, DevModeDef.HoldMode.ModeStore))
            {
                this.jobName.Visibility = System.Windows.Visibility.Visible;
                this.UserIdUI.Visibility = System.Windows.Visibility.Visible;
                this.pmPassword.Visibility = System.Windows.Visibility.Visible;
                // Same choice as in UpdateStateOfPWDStore: a visible mailbox option shows the list
                // in place of the checkbox.
                if (this.store.IsVisible)
                {
                    this.pmStore.Visibility = System.Windows.Visibility.Visible;
                }
                else
                {
                    this.StoreAsConfidential.Visibility = System.Windows.Visibility.Visible;
                }
            }
            else
            if (Helpers.Equals(this.cbType.cbContent.SelectedValue, DevModeDef.HoldMode.ModeConf))
            {
                this.jobName.Visibility = System.Windows.Visibility.Visible;
                this.UserIdUI.Visibility = System.Windows.Visibility.Visible;
                this.pmPassword.Visibility = System.Windows.Visibility.Visible;
            }
            else
            if (Helpers.Equals(this.cbType.cbContent.SelectedValue, DevModeDef.HoldMode.ModeSpool))
            {
                this.jobName.Visibility = System.Windows.Visibility.Visible;
                this.UserIdUI.Visibility = System.Windows.Visibility.Visible;
            }
            else
            if (Helpers.Equals(this.cbType.cbContent.SelectedValue, DevModeDef.HoldMode.ModeDelay))
            {
                this.jobName.Visibility = System.Windows.Visibility.Visible;
                this.UserIdUI.Visibility = System.Windows.Visibility.Visible;
                this.pmSchedule.Visibility = System.Windows.Visibility.Visible;
            }
            else
            {
                // Any other mode value leaves the form empty apart from the mode combobox, with
                // the confirmation field collapsed as well.
                this.ConfirmNamePassword.Visibility = System.Windows.Visibility.Collapsed;
            }
        }
    }
}
