/*
 * Runs the job accounting dialog: it lays out controls for every accounting type, shows only the
 * inputs the selected type uses, and validates them when the user accepts. The constructor stores
 * the options, asks the service for the driver's confirmation type, fills each child control and
 * finally calls UpdateVisibleItems. Changing the type combo re-runs UpdateVisibleItems, which
 * picks visible inputs from the options' ItemToAttribute tables and confirmation captions from
 * confirmKeywords. When the window closes with DialogResult true, JobAccounting_Closing runs
 * CheckJA and cancels the close if the entries for the stored type fail, after the failing check
 * has shown a message.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;

using TouchBasedUI.Common;
using static TouchBasedUI.Common.DevModeDef;

namespace TouchBasedUI {
	public partial class JobAccounting : PopupWindow {
		/// <summary>
		/// Resource keys for balloon titles and messages, looked up with GetLocalizedMessage under
		/// ftJobAccounting when the user ID, password and PIN inputs are set up.
		/// </summary>
		public const String UserNameBaloonTitle = "UserIDBaloonTitle";
		public const String UserNameBaloonMessage = "UserIDBaloonMessage";
		public const String PasswordBaloonTitle = "PassBaloonTitle";
		public const String PasswordBaloonMessage = "PassBaloonMessage";
		public const String PinCodeBaloonTitle = "PinCodeBaloonTitle";
		public const String PinCodeBaloonMessage = "PinCodeBaloonMessage";
		public const String PinCode2BaloonTitle = "PinCode2BaloonTitle";
		public const String PinCode2BaloonMessage = "PinCode2BaloonMessage";

		/// <summary>
		/// Keyed by accounting type value (0, 1, 2), then by confirmation type. Entry [0] is the
		/// checkbox text or combo label keyword; entry [1] exists only for
		/// ctConfirmAndForColorSupport and names the combo. ctNotSupport is never looked up; a type
		/// value outside this table throws KeyNotFoundException on lookup.
		/// </summary>
		private static readonly Dictionary<UInt16, Dictionary<JobAccountingConfirmationType, List<String>>> confirmKeywords = new Dictionary<ushort, Dictionary<JobAccountingConfirmationType, List<string>>> {
			{(UInt16)JobAccountingType.Accounting, new Dictionary<JobAccountingConfirmationType,List<string>>{
				{JobAccountingConfirmationType.ctConfirmOnlySupport,			new List<string>{"ConfirmationCheckboxJobAccounting"}},
				{JobAccountingConfirmationType.ctConfirmForColorOnlySupport,	new List<string>{"ConfirmationForColorCheckboxJobAccounting"}},
				{JobAccountingConfirmationType.ctConfirmAndForColorSupport,		new List<string>{"ConfirmationLabelJobAccounting", "ConfirmationComboboxJobAccounting"}},
			}},
			{(UInt16)JobAccountingType.PinCode, new Dictionary<JobAccountingConfirmationType,List<string>>{
				{JobAccountingConfirmationType.ctConfirmOnlySupport,			new List<string>{"ConfirmationCheckboxPinCode"}},
				{JobAccountingConfirmationType.ctConfirmForColorOnlySupport,	new List<string>{"ConfirmationForColorCheckboxPinCode"}},
				{JobAccountingConfirmationType.ctConfirmAndForColorSupport,		new List<string>{"ConfirmationLabelPinCode", "ConfirmationComboboxPinCode"}},
			}},
			{(UInt16)JobAccountingType.PinCode2, new Dictionary<JobAccountingConfirmationType,List<string>>{
				{JobAccountingConfirmationType.ctConfirmOnlySupport,			new List<string>{"ConfirmationCheckboxPinCode2"}},
				{JobAccountingConfirmationType.ctConfirmForColorOnlySupport,	new List<string>{"ConfirmationForColorCheckboxPinCode2"}},
				{JobAccountingConfirmationType.ctConfirmAndForColorSupport,		new List<string>{"ConfirmationLabelPinCode2", "ConfirmationComboboxPinCode2"}},
			}},
		};

		private ServiceAggregator aggregator = null;
		private FeatureOptionSetInfo type;
		private FeatureOptionPasswordInfo pinCode;
		private FeatureOptionPasswordInfo pinCode2;
		private FeatureOptionTextInfo userID;
		private FeatureOptionInfo userIdType;
		private FeatureOptionPasswordInfo pswd;
		private FeatureOptionSetWithAttributeInfo permission;
		private FeatureOptionSetWithAttributeInfo encryption;
		private FeatureOptionSetInfo confirm;
		private FeatureOptionSetWithAttributeInfo idEnc;
		private FeatureOptionSetWithAttributeInfo pinCodeEnc;

		/// <summary>
		/// Read once in the constructor; decides whether confirmation appears as a checkbox, as a
		/// labelled combo or not at all, and is the inner key into confirmKeywords.
		/// </summary>
		private JobAccountingConfirmationType confirmType;

		/// <summary>
		/// Builds only the visual tree; no options, Closing handler or validation are set up.
		/// </summary>
		public JobAccounting() {
			InitializeComponent();
		}

		public JobAccounting(FeatureOptionSetInfo type, FeatureOptionPasswordInfo  pinCode,  FeatureOptionTextInfo userID, 
							 FeatureOptionPasswordInfo pswd, FeatureOptionInfo permission, FeatureOptionInfo encryption, 
							 FeatureOptionSetInfo confirm, FeatureOptionInfo userIdType, FeatureOptionPasswordInfo pinCode2, 
							 FeatureOptionSetWithAttributeInfo idEnc, FeatureOptionSetWithAttributeInfo pinCodeEnc,
							 ServiceAggregator aggregator) {
			InitializeComponent();
			// The same nine options are required as in the button; pinCode2, idEnc and pinCodeEnc
			// are not checked.
			if (aggregator == null) {
				throw new ArgumentNullException("aggregator");
			}
			if (pinCode == null) {
				throw new ArgumentNullException("pinCode");
			}
			if (userID == null) {
				throw new ArgumentNullException("userID");
			}
			if (pswd == null) {
				throw new ArgumentNullException("pswd");
			}
			if (confirm == null) {
				throw new ArgumentNullException("confirm");
			}
			if (permission == null) {
				throw new ArgumentNullException("permission");
			}
			if (encryption == null) {
				throw new ArgumentNullException("encryption");
			}
			if (type == null) {
				throw new ArgumentNullException("type");
			}
			if (userIdType == null) {
				throw new ArgumentNullException("userIdType");
			}
			// Validation is hooked on Closing so that an accept that sets DialogResult can still
			// be refused.
			Closing += JobAccounting_Closing;

			this.type = type;

			this.pinCode = pinCode;
			this.userID = userID;
			this.userIdType = userIdType;
			this.pswd = pswd;
			// permission and encryption arrive as FeatureOptionInfo; the as-casts yield null when
			// the runtime type is not FeatureOptionSetWithAttributeInfo.
			this.permission = permission as FeatureOptionSetWithAttributeInfo;
			this.encryption = encryption as FeatureOptionSetWithAttributeInfo;
			this.confirm = confirm;
			this.pinCode2 = pinCode2;
			this.idEnc = idEnc;
			this.pinCodeEnc = pinCodeEnc;
			this.aggregator = aggregator;

			// Must be read before CreateConfirmNamePassword and UpdateVisibleItems, which both
			// branch on it.
			this.confirmType = this.aggregator.Service.GetJobAccountingConfirmationType();

			Title = this.aggregator.LangService.GetLabelText(FeatureOptionType.JobAccounting);
			// The whole panel follows the type option's disabled state.
			sp.IsEnabled = !this.type.IsDisabled;

			// UpdateVisibleItems reads cbType's selection and toggles the other controls, so it
			// runs after CreateType and the remaining Create calls.
			CreateType();
            CreatePermissions();
			CreateUserId();
			CreatePin();
			CreatePin2();
			CreatePassword();
			CreateJobAccountingPswEncryption();
			CreateConfirmNamePassword();
			UpdateVisibleItems();
			LocalizedExtension.SetLangService(this, aggregator.LangService);
		}

		private void JobAccounting_Closing(object sender, CancelEventArgs e) {
			// Only an accepted close is validated; a cancel or a close with no result goes through
			// unchecked. Setting e.Cancel keeps the dialog open after the check has shown its
			// message.
			if (this.DialogResult == true && !CheckJA()) {
				e.Cancel = true;
			}
		}

		private bool CheckJA() {
			// Dispatches on the stored type option. Accounting checks the user ID, then the
			// password, both against pmPassword's entries; the && skips the password check when
			// the user ID fails. PinCode checks the PIN text, PinCode2 the second PIN pair, and
			// any other value passes.
			if (Object.Equals(type.Value, (UInt16)JobAccountingType.Accounting)) {
				return CheckUserName(userID, pmPassword) &&
						CheckPassword(pswd, pmPassword);
			} else if (Object.Equals(type.Value, (UInt16)JobAccountingType.PinCode)) {
				return CheckPINCode(pinCode);
			} else if (Object.Equals(type.Value, (UInt16)JobAccountingType.PinCode2)) {
				return CheckPINCode2(pinCode2, pmPin2);
			}
			return true;
		}

		/// <summary>
		/// Shows the (title, message) pair through MainWindow with this dialog as owner.
		/// </summary>
		private void ShowMessage(Tuple<String, String> mes) {
			MainWindow.ShowMessage(mes, aggregator.LangService, this);
		}

		/// <summary>
		/// A mismatch between the control's two entries is reported first; only matching entries
		/// get the length check, made on the trimmed option value against MinLength and MaxLength
		/// inclusive. With MinLength 4 and MaxLength 8, "abc" fails and "abcd" passes. At most one
		/// message is shown.
		/// </summary>
		private bool CheckJAPasswordOption(FeatureOptionPasswordInfo option, PrintModePassword control) {
			bool bRes = true;
			String password = option.Value as String;
			password = password.Trim();
			if (!control.IsPasswordsEquals()) {
				bRes = false;
				Tuple<String, String> mes = aggregator.LangService.GetPasswordDifferErrorMessage(option.Type, option.IsAlphanum, option.IsAlphanumExtended);
				ShowMessage(mes);
			} else if ((option.MinLength > password.Length) || (option.MaxLength < password.Length)) {
				bRes = false;
				Tuple<String, String> mes = aggregator.LangService.GetJAErrorMessage(option.Type, option.IsAlphanumExtended, option.IsAlphanum, option.MinLength, option.MaxLength, option.MaxLength, 0, 0);
				ShowMessage(mes);
			}
			return bRes;
		}

		/// <summary>
		/// A value that is empty after trimming is valid. When MaxDomainLength exceeds
		/// MinDomainLength, the value is split at the first DomainDelimeter into a domain part and
		/// a last part, each with its own limits; otherwise the whole trimmed length must lie
		/// within MinLength and MaxLength.
		/// </summary>
		private bool CheckJATextOption(FeatureOptionTextInfo option) {
			bool bRes = true;
			String userID = option.Value as String;
			userID = userID.Trim();
			if (userID.Length == 0) {
				return bRes;
			}
			if (option.MaxDomainLength > option.MinDomainLength) {
				// nLastPartLen is computed before the clamp: with no delimiter, IndexOf gives -1,
				// so the last part is the whole string and the domain length becomes 0. Example
				// with MaxLength 64, MaxDomainLength 15, MinDomainLength 0, MinLength 1: ten
				// characters with the delimiter at index 4 give domain 4 and last part 5, both in
				// range; with MinDomainLength 2, an ID without a delimiter fails.
				int nSeparatorPos = userID.IndexOf(SpecialConstants.DomainDelimeter);
				int nLastPartLen = userID.Length - nSeparatorPos - 1;
				nSeparatorPos = nSeparatorPos < 0 ? 0 : nSeparatorPos;
				// The last part's limit leaves room for the domain and the delimiter: 64 - 15 - 1
				// = 48 in the example above. If the result falls below MinLength, 32 is used
				// instead, and that is the limit the error message reports.
				int nMaxLastPartLen = (option.MaxDomainLength > 0) ? (option.MaxLength - option.MaxDomainLength - 1) : option.MaxLength;
				int nNewMaxLastPartLen = (nMaxLastPartLen >= option.MinLength) ? nMaxLastPartLen : 32;
				if ((nSeparatorPos > option.MaxDomainLength) || (nSeparatorPos < option.MinDomainLength) || (nLastPartLen > nNewMaxLastPartLen) || (nLastPartLen < option.MinLength)) {
					Tuple<String, String> mes = aggregator.LangService.GetJAErrorMessage(option.Type, option.IsAlphanumExtended, option.IsAlphanum, option.MinLength, option.MaxLength, nNewMaxLastPartLen, option.MinDomainLength, option.MaxDomainLength);
					ShowMessage(mes);
					bRes = false;
				}
			} else if (userID.Length > option.MaxLength || userID.Length < option.MinLength) {
				Tuple<String, String> mes = aggregator.LangService.GetJAErrorMessage(option.Type, option.IsAlphanumExtended, option.IsAlphanum, option.MinLength, option.MaxLength, option.MaxLength, option.MinDomainLength, option.MaxDomainLength);
				ShowMessage(mes);
				bRes = false;
			}
			return bRes;
		}
		
		private bool CheckUserName(FeatureOptionTextInfo option, PrintModePassword control) {
			String userID = option.Value as String;
			userID = userID.Trim();

			// && binds tighter than ||, so this passes when the user ID type is anything but
			// EnterName, or when it is EnterName, the ID and both password entries are empty and
			// confirmation is ConfirmOn. Every other EnterName case goes through
			// CheckJATextOption.
			if (!Helpers.Equals(userIdType.Value, DevModeDef.JobAccountingUserIdType.JobAccountingUserIdEnterName) || Helpers.Equals(userIdType.Value, DevModeDef.JobAccountingUserIdType.JobAccountingUserIdEnterName) &&
				 String.IsNullOrEmpty(userID) && control.IsPasswordsEmpty() && control.IsPasswordsEquals() && (UInt16) confirm.Value == (UInt16)JobAccountingConfirm.JobAccountingConfirmOn) {
				return true;
			}

			return CheckJATextOption(option);
		}

		private bool CheckPassword(FeatureOptionPasswordInfo option, PrintModePassword control) {
			
			// Both entries empty means no password, which is accepted without length rules.
			if (control.IsPasswordsEmpty() && control.IsPasswordsEquals()) {
				return true;
			}
			
			return CheckJAPasswordOption(option, control);
		}

		private bool CheckPINCode(FeatureOptionPasswordInfo option) {
			
			String pin = option.Value as String;
			pin = pin.Trim();
			// An empty PIN after trimming is accepted; otherwise the PIN goes through the
			// text-option rules, including the domain split when its MaxDomainLength exceeds
			// MinDomainLength.
			if (String.IsNullOrEmpty(pin)) {
				return true;
			}

			return this.CheckJATextOption(option);
		}

		private bool CheckPINCode2(FeatureOptionPasswordInfo option, PrintModePassword control) {
			
			// Same rule as CheckPassword, applied to the pmPin2 pair.
			if (control.IsPasswordsEmpty() && control.IsPasswordsEquals()) { 
				return true;
			} 

			return CheckJAPasswordOption(option, control);
		}

		/// <summary>
		/// Check and combo modes exclude each other; with ctNotSupport, both this and
		/// IsComboConfirmName return false.
		/// </summary>
		private Boolean IsCheckConfirmName() {
			return ((confirmType == JobAccountingConfirmationType.ctConfirmOnlySupport) || (confirmType == JobAccountingConfirmationType.ctConfirmForColorOnlySupport));
		}

		private Boolean IsComboConfirmName() {
			return (confirmType == JobAccountingConfirmationType.ctConfirmAndForColorSupport);
		}

		#region Callbacks
		private void cbContent_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e) {
			UpdateVisibleItems();
		}

		private void UpdateVisibleItems() {
			// Reads the combo's current selection rather than type.Value, so the layout reflects a
			// choice not yet written to the option.
			Object val = cbType.cbContent.SelectedValue;

			// Each ItemToAttribute table maps a type value to a flag for its checkbox; a value
			// with no entry hides that checkbox.
			Boolean encode = encryption.ItemToAttribute.ContainsKey(val) ? (Boolean)encryption.ItemToAttribute[val] : false;
			Boolean encodeId = idEnc.ItemToAttribute.ContainsKey(val) ? (Boolean)idEnc.ItemToAttribute[val] : false;
			Boolean encodePinCode = pinCodeEnc.ItemToAttribute.ContainsKey(val) ? (Boolean)pinCodeEnc.ItemToAttribute[val] : false;
            Boolean perm = permission.ItemToAttribute.ContainsKey(val) ? (Boolean)permission.ItemToAttribute[val] : false;

            cbPermission.Visibility = perm ? Visibility.Visible : Visibility.Collapsed;
			cbEncryption.Visibility = encode ? Visibility.Visible : Visibility.Collapsed;
			cbIdEncryption.Visibility = encodeId ? Visibility.Visible : Visibility.Collapsed;
			cbPinCodeEncryption.Visibility = encodePinCode ? Visibility.Visible : Visibility.Collapsed;
			// All four entry controls are collapsed first so that only those of the selected type
			// end up visible: Accounting shows user ID and password, PinCode the PIN box, PinCode2
			// the second PIN pair.
			pmUserId.Visibility = pmPassword.Visibility = tbPin.Visibility = pmPin2.Visibility = Visibility.Collapsed;
			if (Helpers.Equals(val, JobAccountingType.Accounting)) {
				pmUserId.Visibility = Visibility.Visible;
				pmPassword.Visibility = Visibility.Visible;
			}
			if (Helpers.Equals(val, JobAccountingType.PinCode)) {
				tbPin.Visibility = Visibility.Visible;
			} else {
                if (Helpers.Equals(val, JobAccountingType.PinCode2))
				{
					pmPin2.Visibility = Visibility.Visible;
					// Copied from the option on every switch to PinCode2.
					pmPin2.IsPassword2Hidden = pinCode2.IsPassword2Hidden;
				}
			}

			// A driver without confirmation (ctNotSupport) has no keywords and shows neither control.
			if (!IsCheckConfirmName() && !IsComboConfirmName()) {
				return;
			}
			// The label keyword comes from the row of the selected type, so captions change with
			// it. Example: PinCode with ctConfirmOnlySupport takes the checkbox text from
			// ConfirmationCheckboxPinCode.
			String confirmName = confirmKeywords[(UInt16)val][confirmType][0];
			String tt = aggregator.LangService.GetControlLabelTooltip(confirm.Type, confirmName);
			if (IsCheckConfirmName()) {
				cbConfirm.cbContent.Content = aggregator.LangService.GetFetureDescriptor(CapabilityType.ftJobAccounting).GetControlDesc(confirmName).Text;
				cbConfirm.cbContent.ToolTip = Helpers.IsNullOrEmpty(tt) ? null : new Bubble(tt);
			} else if (IsComboConfirmName()) {
				cbConfirmWithColor.tbName.Text = aggregator.LangService.GetFetureDescriptor(CapabilityType.ftJobAccounting).GetControlDesc(confirmName).Text;
				cbConfirmWithColor.tbName.ToolTip = Helpers.IsNullOrEmpty(tt) ? null : new Bubble(tt);

				// Entry [1] exists only in combo mode and supplies the tooltip of the combo
				// itself, while entry [0] gave its caption.
				String confirmCB = confirmKeywords[(UInt16)val][confirmType][1];
				String ttCB = aggregator.LangService.GetControlLabelTooltip(confirm.Type, confirmCB);
				cbConfirmWithColor.cbContent.ToolTip = Helpers.IsNullOrEmpty(ttCB) ? null : new Bubble(ttCB);
			}
		}
		#endregion

		#region Utility

		private void CreateType() {
			cbType.SetContent(type, aggregator.CopyWithFakeBatchUpdate(), "AccountingTypeCombobox", "AccountingTypeComboboxLabel");
			// The handler is attached after SetContent; the initial layout comes from the explicit
			// UpdateVisibleItems call in the constructor.
			cbType.cbContent.SelectionChanged += cbContent_SelectionChanged;
        }

        private void CreatePermissions()
        {
            // Like every control here except pmUserId, it receives
            // aggregator.CopyWithFakeBatchUpdate() instead of the shared aggregator.
            cbPermission.SetContent(permission, aggregator.CopyWithFakeBatchUpdate(), "PermissionStatic", "PermissionStatic");
        }

        private void CreateUserId() {
			// Keyed by user ID type value. The EnterName entry alone carries null and true: the user types the ID.
			Dictionary<Object, Tuple<String, Boolean>> values = new Dictionary<Object, Tuple<String, Boolean>> {
				{(UInt16)JobAccountingUserIdType.JobAccountingUserIdLogonName, new Tuple<String, Boolean>(System.Environment.UserName, false)},
				{(UInt16)JobAccountingUserIdType.JobAccountingUserIdComputerName, new Tuple<String, Boolean>(System.Environment.MachineName, false)},
				{(UInt16)JobAccountingUserIdType.JobAccountingUserIdDomainLogonName, new Tuple<String, Boolean>(String.Format("{0}\\{1}", System.Environment.UserDomainName, System.Environment.UserName), false)},
				{(UInt16)JobAccountingUserIdType.JobAccountingUserIdEnterName, new Tuple<String, Boolean>(null, true)}
			};
				  
			// pmUserId gets the value map together with both the ID option and the ID type option,
			// and is the only control given the aggregator itself.
			pmUserId.SetContent(values, 
								userID, 
								userIdType, 
								aggregator,
								"UserIDEdit",
								"UserIDStatic",
								aggregator.LangService.GetLocalizedMessage(CapabilityType.ftJobAccounting, JobAccounting.UserNameBaloonTitle), 
								aggregator.LangService.GetLocalizedMessage(CapabilityType.ftJobAccounting, JobAccounting.UserNameBaloonMessage));
		}

		private void CreateConfirmNamePassword() {
			// Both confirmation controls bind the same confirm option; visibility lets only one of
			// them, or neither under ctNotSupport, appear.
			cbConfirm.Visibility = IsCheckConfirmName() ? Visibility.Visible : Visibility.Collapsed;
			if (IsCheckConfirmName()) {
				// The values passed are ConfirmForColorOnly in color-only mode and ConfirmOn
				// otherwise, followed by ConfirmOff.
				cbConfirm.SetContent(confirm,
									 aggregator.CopyWithFakeBatchUpdate(),
									(confirmType == JobAccountingConfirmationType.ctConfirmForColorOnlySupport) ? (UInt16)JobAccountingConfirm.JobAccountingConfirmForColorOnly : (UInt16)JobAccountingConfirm.JobAccountingConfirmOn, 
									(UInt16)JobAccountingConfirm.JobAccountingConfirmOff, String.Empty);
			}
			cbConfirmWithColor.Visibility = IsComboConfirmName() ? Visibility.Visible : Visibility.Collapsed;
			if (IsComboConfirmName()) {
				// The combo keyword is always taken from the Accounting row, whatever type is
				// selected; UpdateVisibleItems later sets the per-type caption and tooltips.
				cbConfirmWithColor.SetContent(confirm, aggregator.CopyWithFakeBatchUpdate(), confirmKeywords[(UInt16)JobAccountingType.Accounting][confirmType][1], String.Empty);
			}

		}

		private void CreatePin() {
			tbPin.SetContent(pinCode,
							 aggregator.CopyWithFakeBatchUpdate(),
							 "PinCodeEditbox",
							 aggregator.LangService.GetLocalizedMessage(CapabilityType.ftJobAccounting, JobAccounting.PinCodeBaloonTitle),
							 aggregator.LangService.GetLocalizedMessage(CapabilityType.ftJobAccounting, JobAccounting.PinCodeBaloonMessage));
		}

		private void CreatePin2() {
			pmPin2.SetContent(pinCode2,
							  FeatureOptionType.JobAccounting__szPinCode2Confirm,
							  aggregator.CopyWithFakeBatchUpdate(),
							  "PinCode2Editbox",
							  "PinCode2EditboxLabel",
							  "PinCode2ConfirmEditbox",
							  "PinCode2ConfirmEditboxLabel",
							  aggregator.LangService.GetLocalizedMessage(CapabilityType.ftJobAccounting, JobAccounting.PinCode2BaloonTitle),
							  aggregator.LangService.GetLocalizedMessage(CapabilityType.ftJobAccounting, JobAccounting.PinCode2BaloonMessage));
		}

		private void CreateJobAccountingPswEncryption()	{
			// All three encryption checkboxes are filled regardless of type; UpdateVisibleItems
			// decides which ones are shown.
			cbEncryption.SetContent(encryption, aggregator.CopyWithFakeBatchUpdate(), "EncryptCheck");
			cbIdEncryption.SetContent(idEnc, aggregator.CopyWithFakeBatchUpdate(), "IdEncryptionCheckbox");
			cbPinCodeEncryption.SetContent(pinCodeEnc, aggregator.CopyWithFakeBatchUpdate(), "PinCodeEncryptionCheckbox");
		}

		private void CreatePassword() {
			// pmPassword is the control CheckJA later passes to CheckUserName and CheckPassword,
			// so its entries drive both checks.
			pmPassword.SetContent(pswd,
								  FeatureOptionType.JobAccounting__szPasswordConfirm,
								  aggregator.CopyWithFakeBatchUpdate(),
								  "PasswordEdit",
								  "PasswordStatic",
								  "PasswordConfirmEdit",
								  "PasswordConfirmStatic",
								  aggregator.LangService.GetLocalizedMessage(CapabilityType.ftJobAccounting, JobAccounting.PasswordBaloonTitle),
								  aggregator.LangService.GetLocalizedMessage(CapabilityType.ftJobAccounting, JobAccounting.PasswordBaloonMessage));
		}

		#endregion
	}
}
