/*
 * Side panel that shows a vertical list of sections, each made from an item and a header taken
 * from its Tag, inside a scroll viewer, plus fixed items given the panel background. Scrolling is
 * kept in step both ways. The section container asks for a position as a ratio through
 * NeedScrollTo, and every scroll of the outer viewer sends the viewport height and offset
 * percentage back to it. SetSelectedItem shows the panel and scrolls to an item, or hides it. When
 * layout has not run yet, the scroll waits until the viewer is loaded.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

namespace TouchBasedUI
{
	/// <summary>
	/// Interaction logic for DetailsContainer.xaml
	/// </summary>
	public partial class DetailsContainer : UserControl
	{
		ScrollExpanderContainer ScrollableContainer;
		object ScrollToItem;

		#region Visible dependency property

		public static readonly DependencyProperty VisibleProperty = DependencyProperty.Register("Visible", typeof(bool), typeof(DetailsContainer), new PropertyMetadata(false));

		public event EventHandler<EventArgs> VisibleChanged;

		/// <summary>
		/// VisibleChanged is raised on every set through this property, even when the value is
		/// unchanged. A value set by binding or SetValue does not go through this setter and raises
		/// nothing.
		/// </summary>
		public bool Visible
		{
			get
			{
				return (bool)GetValue(VisibleProperty);
			}
			set
			{
				this.SetValue(VisibleProperty, value);
				if (VisibleChanged != null)
				{
					VisibleChanged(this, new EventArgs());
				}
			}
		}
		#endregion


		public DetailsContainer()
		{
			this.InitializeComponent();
		}
		public DetailsContainer(string name)
		{
			this.InitializeComponent();

			this.header.Text = name;
		}

		#region Public Methods
		public void SetItems(List<FrameworkElement> itms, List<FrameworkElement> fixedItems)
		{
			if (itms == null)
			{
				throw new ArgumentNullException("itms");
			}
			if (fixedItems == null)
			{
				throw new ArgumentNullException("fixedItems");
			}

			var bkgr = this.Resources["DetailsPanelBackground"] as System.Windows.Media.Brush;

			fixedItems.ForEach(el => el.SetValue(Control.BackgroundProperty, bkgr));

			// Each item's Tag becomes its header text; a Tag that is not a string gives a header
			// with null text.
			ScrollableContainer = new ScrollExpanderContainer(itms.Select(el =>
				new KeyValuePair<FrameworkElement, FrameworkElement>(
					new DetailsExpanderHeader(el.Tag as string)
					, el)).ToList(), fixedItems);

			ScrollableContainer.NeedScrollTo += ScrollableContainer_NeedScrollTo;
			this.swWithContainers.Content = ScrollableContainer;
		}

		private void ScrollableContainer_NeedScrollTo(object sender, NeedScrollToEventArgs e)
		{
			// The ratio covers the scrollable range: extent 1000, viewport 400 and ratio 0.5 give
			// offset (1000 - 400) * 0.5 = 300.
			this.swWithContainers.ScrollToVerticalOffset((swWithContainers.ExtentHeight - swWithContainers.ViewportHeight) * e.Ratio);
		}
		public void SetSelectedItem(object item)
		{

			// This is the same as "hidden, or items already set". A hidden panel opens and
			// scrolls; an open panel with no items set is hidden instead.
			if ((Visible && ScrollableContainer != null) || !Visible)
			{
				Visible = true;
				// An extent of zero means layout has not run yet, so the scroll waits for Loaded,
				// or for the next layout pass when the viewer is already loaded (a panel that was
				// collapsed). Only the last requested item is kept.
				if (swWithContainers.ExtentHeight != 0)
				{
					double offsetPer = ScrollableContainer.GetRatio(item);
					this.swWithContainers.ScrollToVerticalOffset((swWithContainers.ExtentHeight - swWithContainers.ViewportHeight) * offsetPer);
				}
				else
				{
					ScrollToItem = item;
					// Removing the handler before it may be added again keeps at most one Loaded
					// subscription.
					this.swWithContainers.Loaded -= swWithContainers_Loaded;
					if (this.swWithContainers.IsLoaded)
					{
						// An already loaded viewer raises no new Loaded, so the scroll is posted
						// at Loaded priority to run after the pending layout pass.
						this.Dispatcher.BeginInvoke(DispatcherPriority.Loaded, new Action(() => swWithContainers_Loaded(this.swWithContainers, null)));
					}
					else
					{
						this.swWithContainers.Loaded += swWithContainers_Loaded;
					}
				}
			}
			else
			{
				Visible = false;
			}

		}

		private void swWithContainers_Loaded(object sender, RoutedEventArgs e)
		{
			// The item is cleared before scrolling, so a repeated call does nothing until
			// SetSelectedItem stores a new one.
			if (ScrollToItem != null)
			{
				var si = ScrollToItem;
				ScrollToItem = null;
				double offsetPer = ScrollableContainer.GetRatio(si);
				this.swWithContainers.ScrollToVerticalOffset((swWithContainers.ExtentHeight - swWithContainers.ViewportHeight) * offsetPer);
				this.swWithContainers.Loaded -= swWithContainers_Loaded;
			}
		}

		#endregion

		private void Close_Click(object sender, RoutedEventArgs e)
		{
			Visible = false;
		}

		private void ScrollViewer_ScrollChanged(object sender, ScrollChangedEventArgs e)
		{
			// ScrollChanged also bubbles up from scroll viewers nested inside the sections; only
			// the panel's own viewer is used.
			if (Object.ReferenceEquals(this.swWithContainers, e.Source))
			{
				// A list that fits the viewport is skipped, which also avoids dividing by zero.
				// For example, offset 300, extent 1000 and viewport 400 give 300 * 100 / 600 = 50
				// percent.
				if (this.ScrollableContainer != null
					&& e.ExtentHeight > e.ViewportHeight)
				{
					ScrollableContainer.SetWindowHeight(e.ViewportHeight);
					ScrollableContainer.SetOffsetPercentage(e.VerticalOffset * 100.0 / (e.ExtentHeight - e.ViewportHeight));
				}
			}
		}
	}
}
