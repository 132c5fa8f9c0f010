/*
 * Bindable list entry that pairs a non-null key with a display text, an optional image, a tooltip
 * and an enabled flag, and raises PropertyChanged when any of these changes after construction.
 */
using System;
using System.ComponentModel;

namespace TouchBasedUI
{
	public class ImagedItem : INotifyPropertyChanged
	{
		#region Constructors

		/// <summary>
		/// Null keys are rejected because Key cannot change afterwards and ToString calls
		/// Key.ToString().
		/// </summary>
		public ImagedItem(object key)
		{
			if (key == null)
			{
				throw new ArgumentNullException("key");
			}

			Key = key;
			Image = null;
		}
		public ImagedItem(object key, string value)
			: this(key)
		{
			Value = value;
		}

		public ImagedItem(object key, string value, System.Windows.Media.ImageSource image)
			: this(key, value)
		{
			Image = image;
		}

		#endregion

		#region Properties

		/// <summary>
		/// Set only in the constructor; the selectors compare it with Equals to decide whether a
		/// collection can be reused.
		/// </summary>
		public object Key { get; private set; }
		//for warning and error icons
		public string Tooltip
		{
			get { return _Tooltip; }
			set
			{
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
		public System.Windows.Media.ImageSource Image
		{
			get { return _Image; }
			set
			{
				// Assigning an equal value is ignored, so rerunning UpdateImages with the same
				// cached bitmap from ImageCache raises no change event.
				if (Equals(value, _Image)) return;
				_Image = value;
				RaisePropertyChanged(ImageName);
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

		private const string ImageName = "Image";
		private System.Windows.Media.ImageSource _Image;

		private const string IsEnabledName = "IsEnabled";
		/// <summary>
		/// Items start enabled until a caller sets this to false.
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
