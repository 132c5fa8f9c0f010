/*
 * Shows a button that opens the job accounting dialog and commits what the user chose there. The
 * constructor keeps references to the eleven accounting options and the service aggregator, labels
 * the control through the language service and wires the click handler. On click, each option is
 * cloned and the clones are handed to a JobAccounting window. The stored options are written only
 * when the dialog returns true, and then only the subset that belongs to the chosen accounting
 * type, sent to BatchUpdate.Update in one call. While the dialog is open, F1 pressed in it calls
 * the help service.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using TouchBasedUI.Common;

namespace TouchBasedUI
{
    public class JobAccountinButton : DetailsButton
    {
        private ServiceAggregator aggregator;
        /// <summary>
        /// The click handler writes the dialog's results into these same option objects, so any
        /// other holder of these references sees the committed values.
        /// </summary>
        private FeatureOptionSetInfo type;
		private FeatureOptionInfo pinCode;
       	private FeatureOptionInfo userID;
        private FeatureOptionInfo userIdType;
       	private FeatureOptionInfo pswd;
        private FeatureOptionInfo permission;
        private FeatureOptionInfo encryption;
        private FeatureOptionInfo confirm;
        private FeatureOptionInfo pinCode2;
        private FeatureOptionInfo idEnc;
        private FeatureOptionInfo pinCodeEnc;

        /// <summary>
        /// Builds only the visual tree: no options or aggregator are stored and no click handler is
        /// attached.
        /// </summary>
        public JobAccountinButton()
        {
            InitializeComponent();
        }

        public JobAccountinButton(FeatureOptionSetInfo type, FeatureOptionInfo pinCode, FeatureOptionInfo userID, FeatureOptionInfo userIdType,
                                    FeatureOptionInfo pswd, FeatureOptionInfo permission, FeatureOptionInfo encryption, FeatureOptionInfo confirm,
                                    FeatureOptionInfo pinCode2, FeatureOptionInfo idEnc, FeatureOptionInfo pinCodeEnc, 
                                    ServiceAggregator aggregator)
        {
           InitializeComponent();

			   // Nine options are required here; pinCode2, idEnc and pinCodeEnc are stored without
			   // a null check.
			   if (aggregator == null)
				{
					throw new ArgumentNullException("aggregator");
				}
				 if (pinCode== null)
				{
					 throw new ArgumentNullException("pinCode");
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
				 if (permission == null)
				{
					 throw new ArgumentNullException("permission");
				}
				 if (encryption == null)
				{
					 throw new ArgumentNullException("encryption");
				}
                if (type == null)
				{
					 throw new ArgumentNullException("type");
				}
                if (userIdType == null)
                {
                    throw new ArgumentNullException("userIdType");
                }

			this.type = type;
			this.pinCode = pinCode;
            this.userID = userID;
            this.userIdType = userIdType;
			this.pswd = pswd;
            this.permission = permission;
            this.encryption = encryption;
            this.confirm = confirm;
		    this.pinCode2 = pinCode2;
            this.idEnc = idEnc;
            this.pinCodeEnc = pinCodeEnc;
            this.aggregator = aggregator;

            //fill captions and values
            tbName.Text = aggregator.LangService.GetLabelText(FeatureOptionType.JobAccounting_wType);
            button.Content = aggregator.LangService.GetControlLocalizedString(CapabilityType.ftJobAccounting, "SettingsGroup");

            // The handler is attached only after every field is set, because it reads all of them.
            button.Click += new RoutedEventHandler(button_Click);
            
        }

        private void button_Click(System.Object sender, System.Windows.RoutedEventArgs e)
        {
            // Each clone is cast to the concrete type the JobAccounting constructor takes; a
            // stored option of another runtime type throws InvalidCastException here. userIdType
            // stays a plain FeatureOptionInfo.
            FeatureOptionSetInfo typel = (FeatureOptionSetInfo)type.Clone();
            FeatureOptionPasswordInfo pinCodel = (FeatureOptionPasswordInfo)pinCode.Clone();
            FeatureOptionTextInfo userIDl = (FeatureOptionTextInfo)userID.Clone();
            FeatureOptionPasswordInfo pswdl = (FeatureOptionPasswordInfo)pswd.Clone();
            FeatureOptionSetInfo permissionl = (FeatureOptionSetInfo)permission.Clone();
            FeatureOptionSetInfo encryptionl = (FeatureOptionSetInfo)encryption.Clone();
            FeatureOptionSetInfo confirml = (FeatureOptionSetInfo)confirm.Clone();
            FeatureOptionInfo userIdTypel = userIdType.Clone();
            FeatureOptionPasswordInfo pinCode2l = (FeatureOptionPasswordInfo)pinCode2.Clone();
            FeatureOptionSetWithAttributeInfo idEncl = (FeatureOptionSetWithAttributeInfo)idEnc.Clone();
            FeatureOptionSetWithAttributeInfo pinCodeEncl = (FeatureOptionSetWithAttributeInfo)pinCodeEnc.Clone();

            JobAccounting wind = new JobAccounting(typel, pinCodel, userIDl, pswdl, permissionl, encryptionl
                                                    ,confirml, userIdTypel, pinCode2l, idEncl, pinCodeEncl, aggregator);
            wind.Owner = Application.Current.MainWindow;
			// ShowDialog blocks until the dialog closes, so the F1 handler is attached only for
			// the dialog's lifetime and removed right after.
			wind.KeyDown += new KeyEventHandler(wind_KeyDown);
            wind.ShowDialog();
			wind.KeyDown -= new KeyEventHandler(wind_KeyDown);
            // DialogResult is a nullable bool: null or false (cancel, or closing without a result)
            // leaves every stored option untouched.
            if (wind.DialogResult != null && wind.DialogResult.Value)
            {
                // Accounting commits type, permission, user ID, user ID type, password,
                // encryption, ID encryption and confirmation; the PIN options are not written.
                if (Helpers.Equals(typel.Value, DevModeDef.JobAccountingType.Accounting))
                {
                    type.SetValue(typel.Value);
                    permission.SetValue(permissionl.Value);
                    userID.SetValue(userIDl.Value);
                    userIdType.SetValue(userIdTypel.Value);
                    pswd.SetValue(pswdl.Value);
                    encryption.SetValue(encryptionl.Value);
                    idEnc.SetValue(idEncl.Value);
                    confirm.SetValue(confirml.Value);

                    // sender is the clicked button; all listed options go through a single Update
                    // call.
                    aggregator.BatchUpdate.Update(sender as FrameworkElement, type, userID, userIdType, pswd, permission, encryption, idEnc, confirm);
                }
                else
                    if (Helpers.Equals(typel.Value, DevModeDef.JobAccountingType.PinCode))
                {
                    type.SetValue(typel.Value);
                    permission.SetValue(permissionl.Value);
                    pinCode.SetValue(pinCodel.Value);
                    pinCodeEnc.SetValue(pinCodeEncl.Value);
                    confirm.SetValue(confirml.Value);

                    aggregator.BatchUpdate.Update(sender as FrameworkElement, type, permission, pinCode, pinCodeEnc, confirm);
                }
                else
                    if (Helpers.Equals(typel.Value, DevModeDef.JobAccountingType.PinCode2))
                {
                    type.SetValue(typel.Value);
                    permission.SetValue(permissionl.Value);
                    pinCode2.SetValue(pinCode2l.Value);
                    confirm.SetValue(confirml.Value);

                    aggregator.BatchUpdate.Update(sender as FrameworkElement, type, permission, pinCode2, confirm);
                }
            }

        }

		/// <summary>
		/// Help is opened for the window that contains this button, not for the dialog that raised
		/// the key.
		/// </summary>
		private void wind_KeyDown(object sender, KeyEventArgs e)
		{
			if (e.Key == Key.F1)
			{
				aggregator.Service.CallHelp(Window.GetWindow(this));
				return;
			}
		}

    }
}
