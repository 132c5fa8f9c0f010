/*
 * Shows the print-mode mailbox choice as a list. SetContent localizes the column headers and item
 * texts and builds the list from a fixed common mailbox plus the option's set. It wraps each
 * mailbox in a MailBoxVM inside a MailBoxesSourceVM, selects the option's current value and only
 * then subscribes. After that, each selection change is written back to the option and reported
 * through SelectedMBChanged. IsSecureSelected tells whether the chosen mailbox is secure.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using TouchBasedUI.Common;

namespace TouchBasedUI
{
	/// <summary>
	/// Interaction логики для PrintModeStore.xaml
	/// </summary>
	public partial class PrintModeStore : UserControl
	{
		/// <summary>
		/// The key of the list in the localization lookups below, and also the control id of its
		/// help scope.
		/// </summary>
		const string StoreListbox_Text = "InboxList";
		const string StoreListboxItemCommon = "CommonItem";
		const string StoreListboxItemSecure = "SecureItem";
		const string StoreListboxItemPublic = "PublicItem";
		const string StoreListboxColumnNumber = "InboxNumberColumn";
		const string StoreListboxColumnProperty = "InboxPropertyColumn";
		const string StoreListboxColumnName = "InboxNameColumn";

		ServiceAggregator aggregator;
		FeatureOptionSetInfo option;

		/// <summary>
		/// Конструктор
		/// </summary>
		public PrintModeStore()
		{
			InitializeComponent();
		}

		public void SetContent(FeatureOptionInfo option, ServiceAggregator aggregator)
		{
			if (option == null)
				throw new ArgumentNullException("option");
			if (aggregator == null)
				throw new ArgumentNullException("aggregator");


			// option must be a FeatureOptionSetInfo. Any other type leaves this.option null, and
			// the first access to this.option.Set throws a NullReferenceException.
			this.option = option as FeatureOptionSetInfo;
			this.aggregator = aggregator;

			tbNumber.Header = this.aggregator.LangService.GetItemLocalizedString
							(
							CapabilityType.ftPrintMode,
							StoreListbox_Text,
							StoreListboxColumnNumber
							);

			tbName.Header = this.aggregator.LangService.GetItemLocalizedString
							(
							CapabilityType.ftPrintMode,
							StoreListbox_Text,
							StoreListboxColumnName
							);
			tbProperty.Header = this.aggregator.LangService.GetItemLocalizedString
								(
								CapabilityType.ftPrintMode,
								StoreListbox_Text,
								StoreListboxColumnProperty
								);

			string commonItem = this.aggregator.LangService.GetItemLocalizedString
								(
								CapabilityType.ftPrintMode,
								StoreListbox_Text,
								StoreListboxItemCommon
								);

			string secureItem = this.aggregator.LangService.GetItemLocalizedString
								(
								CapabilityType.ftPrintMode,
								StoreListbox_Text,
								StoreListboxItemSecure
								);
			string puiblicItem = this.aggregator.LangService.GetItemLocalizedString
								(
								CapabilityType.ftPrintMode,
								StoreListbox_Text,
								StoreListboxItemPublic
								);

			// Mailbox number 1 is always listed first as the common mailbox, with no name of its
			// own and not secure.
			var listMailBoxDatas = new List<MailBoxData>{
					new MailBoxData() {szName = null, wNumber = 1, wSecure = 0}
			};

			// Union keeps first-seen order and drops set entries that equal, under MailBoxData's
			// default equality, one already listed.
			var allMailBoxes = listMailBoxDatas.Union(this.option.Set.Select(el => (MailBoxData)el));

			lstStore.DataContext = new
									MailBoxesSourceVM
							(
							allMailBoxes.Select(el => new MailBoxVM
														(
														el.wNumber == 1 ? commonItem : el.szName,
														el.wNumber,
														el.wSecure == 0 ? puiblicItem : secureItem,
														el.wSecure != 0
														)
							)
							);

			// WPF refuses to set ItemsSource while Items holds entries added directly, so they are
			// cleared first.
			lstStore.Items.Clear();
			lstStore.ItemsSource = ((MailBoxesSourceVM)lstStore.DataContext).Items;

			// Set before Subscribe so the initial selection is neither written back to the option
			// nor reported through SelectedMBChanged.
			lstStore.SelectedValue = this.option.Value;

			Subscribe();

			HelpService.SetHelpScope
				(
				grdStore,
				new HelpScope()
				{
					Feature = this.option.Type,
					ControlId = PrintModeStore.StoreListbox_Text
				}
				);
		}

		private void Subscribe()
		{
			lstStore.SelectionChanged += new SelectionChangedEventHandler(lstStore_SelectionChanged);
		}

		void lstStore_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			// The option is written first, so SelectedMBChanged handlers that read it see the new
			// value.
			option.SetValue(lstStore.SelectedValue);

			var objhandler = SelectedMBChanged;
			if (objhandler != null)
				objhandler(this, EventArgs.Empty);
		}

		public bool IsSecureSelected
		{
			get
			{
				// Returns false when nothing is selected.
				var objMailBoxVM = lstStore.SelectedItem as MailBoxVM;
				if (objMailBoxVM == null)
					return false;

				return objMailBoxVM.Secure;
			}
		}
		/// <summary>
		/// Событие вызывается при выборе значения из ListBox'а с почтовыми ящиками
		/// </summary>
		public event EventHandler SelectedMBChanged;

		/// <summary>
		/// Завершить подписку на события
		/// </summary>
		private void UnSubscribe()
		{
			lstStore.SelectionChanged
										-=
										new SelectionChangedEventHandler(lstStore_SelectionChanged);
		}

		private void tbxValue_TextChanged(object sender, EventArgs e)
		{
		}
	}

	/// <summary>
	/// Mailbox collection
	/// </summary>
	internal class MailBoxesSourceVM
		: INotifyPropertyChanged
	{
		private const String ItemsName = "Items";
		ObservableCollection<MailBoxVM> _Items;

		public MailBoxesSourceVM(IEnumerable<MailBoxVM> datas)
		{
			if (datas == null)
			{
				throw new ArgumentNullException("datas");
			}
			// Copies the sequence into an ObservableCollection, and the lazy mapping built in
			// SetContent is enumerated here once.
			_Items = new ObservableCollection<MailBoxVM>(datas);
		}

		public ObservableCollection<MailBoxVM> Items
		{
			get
			{
				return _Items;
			}
			set
			{
				// PropertyChanged is raised only when a different collection is assigned.
				if (Object.Equals(value, _Items))
					return;

				_Items = value;
				RaisePropertyChanged(ItemsName);
			}
		}

		[System.Diagnostics.ConditionalAttribute("DEBUG")]
		[System.Diagnostics.DebuggerStepThrough]
		public void VerifyPropertyName(String propertyName)
		{
			if (propertyName != String.Empty)
			{
				var myType = this.GetType();

				var pInfo = myType.GetProperty(propertyName);
				if (pInfo == null)
				{
				}
			}
		}

		#region INotifyPropertyChanged Members

		public event PropertyChangedEventHandler PropertyChanged;
		#endregion

		void RaisePropertyChanged(String propName)
		{
			var chahgedHandler = PropertyChanged;
			if (chahgedHandler != null)
			{
				chahgedHandler(this, new PropertyChangedEventArgs(propName));
			}
		}
	}

	/// <summary>
	/// Mailbox
	/// </summary>
	public class MailBoxVM
		: INotifyPropertyChanged
	{
		private const String NameName = "Name";
		private const String SecureName = "Secure";
		private const String NumberName = "Number";
		private const String PropertyName = "Property";
		private string _Name = string.Empty;

		private bool _Secure;

		private ushort _Number;

		private string _Property = string.Empty;

		/// <summary>
		/// Leaves Name and Property empty, Number 0 and Secure false.
		/// </summary>
		public MailBoxVM()
		{
		}

		/// <summary>
		/// name and property must be non-null, while number and secure are taken as given.
		/// </summary>
		public MailBoxVM(string name, ushort number, string property, bool secure)
		{
			if (name == null)
				throw new ArgumentNullException("name");
			if (property == null)
				throw new ArgumentNullException("property");

			_Name = name;
			_Property = property;
			_Number = number;
			_Secure = secure;
		}

		public string Name
		{
			get
			{
				return _Name;
			}
			set
			{
				// Raises PropertyChanged with "Name" only when the text actually differs.
				if (Object.Equals(value, _Name))
					return;

				_Name = value;
				RaisePropertyChanged(NameName);
			}
		}

		public bool Secure
		{
			get
			{
				return _Secure;
			}
			set
			{
				// Object.Equals compares the boxed values, so assigning an equal bool counts as no
				// change; the same holds for Number.
				if (Object.Equals(value, _Secure))
					return;

				_Secure = value;
				RaisePropertyChanged(SecureName);
			}
		}

		public ushort Number
		{
			get
			{
				return _Number;
			}
			set
			{
				if (Object.Equals(value, _Number))
					return;

				_Number = value;
				RaisePropertyChanged(NumberName);
			}
		}

		public string Property
		{
			get
			{
				return _Property;
			}
			set
			{
				if (Object.Equals(value, _Property))
					return;

				_Property = value;
				RaisePropertyChanged(PropertyName);
			}
		}

		[System.Diagnostics.ConditionalAttribute("DEBUG")]
		[System.Diagnostics.DebuggerStepThrough]
		public void VerifyPropertyName(String propertyName)
		{
			if (propertyName != String.Empty)
			{
				var myType = this.GetType();

				var pInfo = myType.GetProperty(propertyName);
				if (pInfo == null)
				{
				}
			}
		}

		#region INotifyPropertyChanged Members

		public event PropertyChangedEventHandler PropertyChanged;
		#endregion

		void RaisePropertyChanged(String propName)
		{
			var chahgedHandler = PropertyChanged;
			if (chahgedHandler != null)
			{
				chahgedHandler(this, new PropertyChangedEventArgs(propName));
			}
		}
	}
}
