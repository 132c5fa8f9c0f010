/*
 * Binds a scheduled print time, stored in an option as a SystemTime, to a DateTimePicker.
 * SetContent loads the stored value into the picker and only then subscribes, so each later picker
 * change is written back to the option as a new SystemTime.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using TouchBasedUI.Common;

namespace TouchBasedUI
{
	/// <summary>
	/// Interaction логики для PrintModeSchedule.xaml
	/// </summary>
	public partial class PrintModeSchedule : UserControl
	{
		private ServiceAggregator aggregator;
		private FeatureOptionInfo option;

		public PrintModeSchedule()
		{
			InitializeComponent();
		}

		/// <summary>
		/// Sets control data
		/// </summary>
		/// <param name="option">Feature option info</param>
		/// <param name="aggregator">Service aggregator implementation</param>
		public void SetContent(FeatureOptionInfo option, ServiceAggregator aggregator)
		{
			if (option == null)
				throw new ArgumentNullException("option");
			if (aggregator == null)
				throw new ArgumentNullException("aggregator");


			this.option = option;
			this.aggregator = aggregator;

			// Runs before Subscribe, so loading the initial value into the picker does not write
			// it back into the option.
			SetInitialValue();

			dtPicker.tbDatePick.Text = this.aggregator.LangService.GetLabelText(this.option.Type);

			string tooltip = this.aggregator.LangService.GetControlLabelTooltip(this.option.Type);
			if (!Helpers.IsNullOrEmpty(tooltip))
			{
				dtPicker.tbDatePick.ToolTip = new Bubble(tooltip);
				dtPicker.DatePick.ToolTip = new Bubble(tooltip);
			}

			Subscribe();


			HelpService.SetHelpScope
				(
				spJobName,
				new HelpScope() { Feature = this.option.Type, ControlId = PrintMode.ScheduleDatebox_Text }
				);
		}


		private void SetInitialValue()
		{
			var sysTime = (SystemTime)option.Value;

			var dt = DateTime.Now;
			// A year of 0 or 1 counts as unset and gives the current time. Fields that form no
			// valid date, such as month 13, make the constructor throw, and that also falls back
			// to the current time.
			if (sysTime.wYear > 1)
			{
				try
				{
					dt = new DateTime
						(
						sysTime.wYear,
						sysTime.wMonth,
						sysTime.wDay,
						sysTime.wHour,
						sysTime.wMinute,
						sysTime.wSecond,
						sysTime.wMilliseconds
						);
				}
				catch
				{
					dt = DateTime.Now;
				}
			}
			dtPicker.SelectedDateTime = dt;
		}

		private void Subscribe()
		{
			dtPicker.SelectedDateTimeChanged += new EventHandler(dtPicker_SelectedDateTimeChanged);
		}

		void dtPicker_SelectedDateTimeChanged(object sender, EventArgs e)
		{
			var selectedDT = dtPicker.SelectedDateTime;
			// Every field is copied, including wDayOfWeek taken from DayOfWeek, where Sunday is 0.
			var sysTime = new SystemTime()
			{
				wYear = (ushort)selectedDT.Year,
				wMonth = (ushort)selectedDT.Month,
				wDay = (ushort)selectedDT.Day,
				wHour = (ushort)selectedDT.Hour,
				wMinute = (ushort)selectedDT.Minute,
				wSecond = (ushort)selectedDT.Second,
				wMilliseconds = (ushort)selectedDT.Millisecond,
				wDayOfWeek = (ushort)selectedDT.DayOfWeek
			};
			option.SetValue(sysTime);
		}

		private void UnSubscribe()
		{
			dtPicker.SelectedDateTimeChanged -= new EventHandler(dtPicker_SelectedDateTimeChanged);
		}

		private void tbxValue_TextChanged(object sender, EventArgs e)
		{
		}
	}
}
