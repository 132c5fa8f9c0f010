/*
 * Bindable text entry with an unchangeable non-null key, a display text, a tooltip and an enabled
 * flag; TexrInchSwitcherSource fills its list with these.
 */
using System;
using System.ComponentModel;

namespace TouchBasedUI
{
	public class TextItem : INotifyPropertyChanged
	{
		#region Constructors

		/// <summary>
		/// Null keys are rejected, since Key cannot change later and ToString returns
		/// Key.ToString().
		/// </summary>
		public TextItem(object key)
		{
			if (key == null)
			{
				throw new ArgumentNullException("key");
			}

			Key = key;
		}

		public TextItem(object key, string value)
			: this(key)
		{
			Value = value;
		}

		#endregion

		#region Properties

		public object Key { get; private set; }
		//for warning and error icons
		public string Tooltip
		{
			get { return _Tooltip; }
			set
			{
				// Each setter compares with Equals first and returns early, so PropertyChanged
				// fires only on a real change, named by the matching constant.
				if (Equals(value, _Tooltip)) return;
				_Tooltip = value;
				RaisePropertyChanged(TooltipName);
			}
		}
		public string Value
		{
			get { return _Value; }
			set
			{
				if (Equals(value, _Value)) return;
				_Value = value;
				RaisePropertyChanged(ValueName);
			}
		}
		public bool IsEnabled
		{
			get { return _IsEnabled; }
			set
			{
				if (Equals(value, _IsEnabled)) return;
				_IsEnabled = value;
				RaisePropertyChanged(IsEnabledName);
			}
		}

		#endregion

		#region Fields

		private const string TooltipName = "Tooltip";
		private string _Tooltip;

		private const string ValueName = "Value";
		private string _Value;

		private const string IsEnabledName = "IsEnabled";
		/// <summary>
		/// Defaults to true, as in ImagedItem.
		/// </summary>
		private bool _IsEnabled = true;

		#endregion
		#region INotifyPropertyChanged Members

		public event PropertyChangedEventHandler PropertyChanged;

		#endregion

		#region Private instance methods

		private void RaisePropertyChanged(string propName)
		{
		    var handler = PropertyChanged;
			if (handler != null)
			{
				handler(this, new PropertyChangedEventArgs(propName));
			}
		}

		#endregion

		public override string ToString()
		{
			return Key.ToString();
		}

		#region Helpers for interface realization

		[System.Diagnostics.Conditional("DEBUG")]
		[System.Diagnostics.DebuggerStepThrough]
		public void VerifyPropertyName(string propertyName)
		{
			if (propertyName != string.Empty)
			{
				var myType = GetType();
				var pi = myType.GetProperty(propertyName);
			}
		}

		#endregion
	}
}
