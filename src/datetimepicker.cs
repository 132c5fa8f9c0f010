/*
 * A touch-oriented date and time picker whose SelectedDateTime dependency property holds the
 * chosen value. Each change to that property runs its callback, which refills the AM/PM, hour,
 * minute and second combos through SetDTime and then raises SelectedDateTimeChanged. Edits in
 * those combos flow back through TimeCmb_SelectionChanged. That handler rebuilds a DateTime from
 * the selected date and the combo values and assigns it to the property. The ignoreChange flag
 * stops the two directions from feeding each other.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Threading;
using TouchBasedUI.Common;
using System.Printing;
using System.Globalization;


namespace TouchBasedUI
{
	public partial class DateTimePicker : UserControl
	{

		#region --- Public properties ---

		/// <summary>
		/// Selected Date propery.</summary>
		/// <remarks>This is dependency property.
		/// </remarks>
		public DateTime SelectedDateTime
		{
			get
			{
				return (DateTime)GetValue(SelectedDateTimeProperty);
			}
			set
			{
				SetValue(SelectedDateTimeProperty, value);
			}
		}

		#endregion --- Public properties ---

		#region --- SelectedDateTime dependency property ---

		/// <summary>
		/// The default, DateTime.Now, is read once when the type is initialized, so it is the
		/// moment the class was first used, not the moment each control is created.
		/// </summary>
		public static readonly DependencyProperty
					SelectedDateTimeProperty = DependencyProperty.Register
					(
						"SelectedDateTime",
						typeof(DateTime),
						typeof(DateTimePicker),
						new PropertyMetadata(DateTime.Now, SelectedDateTimeChangedCallback)
					);

		/// <summary>
		/// Runs only when the new value differs from the old one, so assigning an equal DateTime
		/// refills nothing and raises no event.
		/// </summary>
		public static void SelectedDateTimeChangedCallback
							(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			var picker = d as DateTimePicker;
			if (picker != null)
			{
				picker.SetDTime(picker.SelectedDateTime);
				picker.RaiseSelectedDateTimeChanged();
			}
		}

		#endregion -- SelectedDateTime dependency property ---

		#region --- Methods ---

		private bool ignoreChange = false;

		/// <summary>
		/// Initializes DateTimePicker control.
		/// </summary>
		public DateTimePicker()
		{
			DataContext = this;
			InitializeComponent();
			SetDateFormat();
			SetCollections();
		}

		/// <summary>
		/// Sets the Calendar passed as the command parameter to today's date with no time part. The
		/// DatePick drop-down closes even when the parameter is not a Calendar.
		/// </summary>
		private void SelectToday_Executed(object sender, ExecutedRoutedEventArgs e)
		{
			System.Windows.Controls.Calendar objCalendar = e.Parameter as System.Windows.Controls.Calendar;
			if (objCalendar != null)
				objCalendar.SelectedDate = DateTime.Now.Date;

			DatePick.IsDropDownOpen = false;
		}

		private void SelectToday_CanExecute(object sender, CanExecuteRoutedEventArgs e)
		{
			e.CanExecute = true;
		}

		/// <summary>
		/// Replaces the culture of the whole current thread, not just this control, with a copy of
		/// it. In that copy the slashes of the year, month, day pattern are shown with the "-"
		/// separator.
		/// </summary>
		private void SetDateFormat()
		{
			CultureInfo objCultureInfo = new CultureInfo(Thread.CurrentThread.CurrentCulture.Name);
			objCultureInfo.DateTimeFormat.ShortDatePattern = "yyyy/MM/dd";
			objCultureInfo.DateTimeFormat.DateSeparator = "-";
			Thread.CurrentThread.CurrentCulture = objCultureInfo;
		}

		void SetDTime(DateTime dt)
		{
			// While this is set, TimeCmb_SelectionChanged ignores the selections made below.
			// Otherwise each one would rebuild SelectedDateTime from half-updated combos and
			// re-enter this method. Each combo's handler is removed before it is added, so
			// repeated calls attach it once.
			ignoreChange = true;

			var lstItems = new List<MiddayItem>();
			lstItems.Add(MiddayItem.AM);
			lstItems.Add(MiddayItem.PM);
			MiddayCmb.ItemsSource = lstItems;
			// Hours 12 to 23 select PM, and hours 0 to 11 select AM.
			if (dt.Hour > 11)
			{
				MiddayCmb.SelectedValue = MiddayItem.PM;
			}
			else
			{
				MiddayCmb.SelectedValue = MiddayItem.AM;
			}
			MiddayCmb.SelectionChanged -= new SelectionChangedEventHandler(TimeCmb_SelectionChanged);
			MiddayCmb.SelectionChanged += new SelectionChangedEventHandler(TimeCmb_SelectionChanged);

			var hours = new List<int>();
			for (int i = 1; i < 13; i++)
			{
				hours.Add(i);
			}
			HourCmb.ItemsSource = hours;
			// The "hh" format gives the 12-hour clock hour as two digits, so hour 0 becomes 12 and
			// hour 15 becomes 3, matching the 1 to 12 items above.
			HourCmb.SelectedValue = int.Parse(dt.ToString("hh"));
			HourCmb.SelectionChanged -= new SelectionChangedEventHandler(TimeCmb_SelectionChanged);
			HourCmb.SelectionChanged += new SelectionChangedEventHandler(TimeCmb_SelectionChanged);

			var minutes = new List<int>();
			for (int i = 0; i < 60; i++)
			{
				minutes.Add(i);
			}
			MinuteCmb.ItemsSource = minutes;
			MinuteCmb.SelectedValue = dt.Minute;
			MinuteCmb.SelectionChanged -= new SelectionChangedEventHandler(TimeCmb_SelectionChanged);
			MinuteCmb.SelectionChanged += new SelectionChangedEventHandler(TimeCmb_SelectionChanged);

			var seconds = new List<int>();
			for (int i = 0; i < 60; i++)
			{
				seconds.Add(i);
			}
			SecondCmb.ItemsSource = seconds;
			SecondCmb.SelectedValue = dt.Second;

			ignoreChange = false;


		}

		void SetCollections()
		{
			SelectedDateTime = DateTime.Now;

			// Called explicitly because the assignment above fills the combos only if it changed
			// the value from the default.
			SetDTime(SelectedDateTime);

			// SetDTime wires only the midday, hour and minute combos, so the seconds combo is
			// wired once here.
			SecondCmb.SelectionChanged += new SelectionChangedEventHandler(TimeCmb_SelectionChanged);
		}

		void TimeCmb_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			if (!ignoreChange)
			{
				// Starts from midnight of the currently selected date, so the date part never
				// changes here and any milliseconds are dropped.
				DateTime time = new DateTime(SelectedDateTime.Year, SelectedDateTime.Month, SelectedDateTime.Day);

				double d = 0;
				if (double.TryParse(HourCmb.SelectedValue.ToString(), out d))
				{
					var midday = (MiddayItem)MiddayCmb.SelectedItem;
					// Converts the 12-hour display to 24 hours: 12 AM gives 0, 12 PM gives 12, and
					// 3 PM gives 15.
					var pmOffset = midday == MiddayItem.AM ? 0 : 12d;
					var hours = d == 12d ? 0 : d;
					hours = hours + pmOffset;
					time = time.AddHours(hours);
				}
				if (double.TryParse(MinuteCmb.SelectedValue.ToString(), out d))
				{
					time = time.AddMinutes(d);
				}
				if (double.TryParse(SecondCmb.SelectedValue.ToString(), out d))
				{
					time = time.AddSeconds(d);
				}
				// Assigning runs the property callback, which refills the combos under
				// ignoreChange, so this handler does not rebuild the value again during that
				// refill.
				SelectedDateTime = time;
			}
		}

		#endregion --- Methods ---

		#region SelectedDateTimeChanged event

		/// <summary>
		/// Event raised when <see cref="SelectedDateTime"/> property
		/// value was changed. 
		/// </summary>
		public event
			EventHandler
				SelectedDateTimeChanged;

		void RaiseSelectedDateTimeChanged()
		{
			var objhandler = SelectedDateTimeChanged;
			if (objhandler != null)
				objhandler(this, EventArgs.Empty);
		}
		#endregion
		#region Helper
		private enum MiddayItem
		{
			AM,
			PM
		}
		#endregion Helper
	}

	public class CalendarCommands
	{
		public static RoutedCommand SelectToday = new RoutedCommand("Today", typeof(CalendarCommands));
	}
}
