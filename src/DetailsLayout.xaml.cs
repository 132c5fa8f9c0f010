/*
 * Presents the n-up page layout group: a page-count combo, a page-order combo and a border combo,
 * each with a label, tooltip and help scope, driven by six feature infos. SetContent validates and
 * stores the features, builds selectors for count and border, then UpdateValues selects the
 * current values and rebuilds the order list for the current count and orientation. Selection
 * handlers write the chosen value into its feature and send it to BatchUpdate.Update.
 * ValuesUpdated refreshes everything with the handlers detached so the refresh is not echoed back,
 * and the order and border rows are shown only while layout mode is On.
 */
namespace TouchBasedUI
{
  using System;
  using System.Windows;
  using System.Windows.Controls;
  using System.Windows.Input;

  using TouchBasedUI.Common;
  using System.Linq;
  using System.Collections.Generic;
  
  /// <summary>
  /// Some Layout notes: 
  ///         Hide grdBorder/grdOrder when layout != multi.
  /// </summary>
  public partial class DetailsLayout : UserControl
  {
    #region Private Members
    /// <summary>
    /// Layout mode is switched between On and Off here from the chosen page count; duplex and
    /// orientation are only read, orientation to pick the order texts and both to decide when to
    /// refresh.
    /// </summary>
    FeatureOptionSetInfo layoutMode;
    FeatureOptionSetInfo nupCount;
    FeatureOptionSetInfo nupOrder;
    FeatureOptionSetInfo nupBorder;
    FeatureOptionSetInfo duplex;
    FeatureOptionSetInfo orientation;
    ServiceAggregator aggregator;

    /// <summary>
    /// Count and border selectors are built in SetContent; the order selector is built in
    /// UpdateOrder on its first call and afterwards only given new translations.
    /// </summary>
    private DefaultImageSelector nupCountSelector;
    private DefaultImageSelector nupOrderSelector;
    private DefaultImageSelector nupBorderSelector;
    #endregion

    #region Constructors

    /// <inheritdoc />
    public DetailsLayout(FeatureOptionInfo layoutMode, FeatureOptionInfo nupCount, FeatureOptionInfo nupOrder,
                         FeatureOptionInfo nupBorder, FeatureOptionInfo duplex, FeatureOptionInfo orientation,
                         ServiceAggregator aggregator)
    {
      this.InitializeComponent();

      if (aggregator == null)
      {
        throw new ArgumentNullException("aggregator");
      }

      this.aggregator = aggregator;
      // Each argument is cast with as, so one of the wrong type arrives as null and SetContent
      // throws ArgumentNullException naming it.
      this.SetContent(layoutMode as FeatureOptionSetInfo, nupCount as FeatureOptionSetInfo,
                      nupOrder as FeatureOptionSetInfo, nupBorder as FeatureOptionSetInfo,
                      duplex as FeatureOptionSetInfo, orientation as FeatureOptionSetInfo);
      this.aggregator.BatchUpdate.ValuesUpdated += BatchUpdate_ValuesUpdated;
    }
    #endregion

    #region Public Methods
    /// <summary>
    /// Sets the content.
    /// </summary>
    /// <param name="layoutMode">The layout mode.</param>
    /// <param name="nupCount">The nup count.</param>
    /// <param name="nupOrder">The nup order.</param>
    /// <param name="nupBorder">The nup border.</param>
    public void SetContent(FeatureOptionSetInfo layoutMode, FeatureOptionSetInfo nupCount, FeatureOptionSetInfo nupOrder,
                           FeatureOptionSetInfo nupBorder, FeatureOptionSetInfo duplex, FeatureOptionSetInfo orientation)
    {
      if (layoutMode == null)
      {
        throw new ArgumentNullException("layoutMode");
      }

      if (nupCount == null)
      {
        throw new ArgumentNullException("nupCount");
      }

      if (nupOrder == null)
      {
        throw new ArgumentNullException("nupOrder");
      }

      if (nupBorder == null)
      {
        throw new ArgumentNullException("nupBorder");
      }

      if (duplex == null)
      {
        throw new ArgumentNullException("duplex");
      }

      if (orientation == null)
      {
        throw new ArgumentNullException("orientation");
      }

      this.orientation = orientation;
      this.layoutMode = layoutMode;
      this.nupCount = nupCount;
      this.nupOrder = nupOrder;
      this.nupBorder = nupBorder;
      this.duplex = duplex;

      this.tbNupCount.Text = this.aggregator.LangService.GetLabelText(this.nupCount.Type);
      this.tbBorder.Text = this.aggregator.LangService.GetLabelText(this.nupBorder.Type);
      this.tbNupOrder.Text = this.aggregator.LangService.GetLabelText(this.nupOrder.Type);

      // Item texts for the count combo come from the language service for the feature's set and
      // are handed to its selector.
      Dictionary<object, string> nupCountStrings = this.aggregator.LangService.GetStringsForSet(this.nupCount.Type, this.nupCount.Set);
      this.nupCountSelector = new DefaultImageSelector(this.nupCount, this.aggregator.BatchUpdate,
                                                       this.aggregator.Service, nupCountStrings, false, this.aggregator.LangService, true);

      this.cbNupCount.DataContext = this.nupCountSelector;
      this.cbNupCount.SelectedValuePath = "Key";

      string NupTooltipLabel = this.aggregator.LangService.GetControlTooltip(this.nupCount.Type);
      if (!Helpers.IsNullOrEmpty(NupTooltipLabel))
      {
        this.cbNupCount.ToolTip = new Bubble(NupTooltipLabel);
      }

      if (!Helpers.IsNullOrEmpty(NupTooltipLabel))
      {
        this.tbNupCount.ToolTip = new Bubble(NupTooltipLabel);
      }

      // The order combo gets no DataContext or selected value here; UpdateOrder, reached through
      // UpdateValues below, builds its selector and picks the value.
      this.cbNupOrder.SelectedValuePath = "Key";

      string NupOrderTooltipLabel = this.aggregator.LangService.GetControlTooltip(this.nupOrder.Type);
      if (!Helpers.IsNullOrEmpty(NupOrderTooltipLabel))
      {
        this.cbNupOrder.ToolTip = new Bubble(NupOrderTooltipLabel);
      }

      if (!Helpers.IsNullOrEmpty(NupOrderTooltipLabel))
      {
        this.tbNupOrder.ToolTip = new Bubble(NupOrderTooltipLabel);
      }

      Dictionary<object, string> nupBorderStrings = this.aggregator.LangService.GetStringsForSet(this.nupBorder.Type, this.nupBorder.Set);
      this.nupBorderSelector = new DefaultImageSelector(this.nupBorder, this.aggregator.BatchUpdate,
                                                        this.aggregator.Service, nupBorderStrings, false, this.aggregator.LangService, true);

      this.cbBorder.DataContext = this.nupBorderSelector;
      this.cbBorder.SelectedValuePath = "Key";
      this.cbBorder.SelectedValue = nupBorder.Value;

      string BorderTooltipLabel = this.aggregator.LangService.GetControlTooltip(this.nupBorder.Type);
      if (!Helpers.IsNullOrEmpty(BorderTooltipLabel))
      {
        this.cbBorder.ToolTip = new Bubble(BorderTooltipLabel);
      }

      if (!Helpers.IsNullOrEmpty(BorderTooltipLabel))
      {
        this.tbBorder.ToolTip = new Bubble(BorderTooltipLabel);
      }

      // Values are selected before Subscribe, so these initial selections do not reach the
      // selection handlers and are not pushed back to the service.
      this.UpdateValues();

      this.Subscribe();

      HelpService.SetHelpScope(tbNupCount, new HelpScope() { Feature = this.nupCount.Type});
      HelpService.SetHelpScope(cbNupCount, new HelpScope() { Feature = this.nupCount.Type});

      HelpService.SetHelpScope(tbBorder, new HelpScope() { Feature = this.nupBorder.Type});
      HelpService.SetHelpScope(cbBorder, new HelpScope() { Feature = this.nupBorder.Type });

      HelpService.SetHelpScope(tbNupOrder, new HelpScope() { Feature = this.nupOrder.Type});
      HelpService.SetHelpScope(cbNupOrder, new HelpScope() { Feature = this.nupOrder.Type });
    }
    #endregion

    #region Private Methods
    /// <summary>
    /// Shows the stored values in the combos and then sets visibility and enabled state through
    /// UpdateStates. When layout mode is Off the count combo shows NupOne whatever nupCount holds,
    /// while the order list is built from nupCount.Value in both branches. The ushort cast throws
    /// InvalidCastException if nupCount.Value is not a boxed ushort.
    /// </summary>
    private void UpdateValues()
    {
      //Layout mode already updated in BatchUpdate_ValueUpdated
      this.cbBorder.SelectedValue = this.nupBorder.Value;
      if (object.Equals(this.layoutMode.Value, (ushort)PJLNupLayoutValues.Off))
      {
        cbNupCount.SelectedValue = (ushort)NupValues.NupOne;
        UpdateOrder((ushort)this.nupCount.Value, this.nupOrder.Value);
      }
      else
      {
        this.cbNupCount.SelectedValue = this.nupCount.Value;
        UpdateOrder((ushort)this.nupCount.Value, this.nupOrder.Value);
      }

      UpdateStates();
    }

    private void Subscribe()
    {
      this.cbNupCount.SelectionChanged += cbNupCount_SelectionChanged;
      this.cbNupOrder.SelectionChanged += cbNupOrder_SelectionChanged;
      this.cbBorder.SelectionChanged += cbBorder_SelectionChanged;
    }

    private void cbBorder_SelectionChanged(object sender, SelectionChangedEventArgs e)
    {
      if (!object.Equals(this.nupBorder.Value, this.cbBorder.SelectedValue))
      {
        this.nupBorder.SetValue(this.cbBorder.SelectedValue);
        this.aggregator.BatchUpdate.Update(sender as FrameworkElement, this.nupBorder);
      }
    }

    private void UnSubscribe()
    {
      this.cbNupCount.SelectionChanged -= cbNupCount_SelectionChanged;
      this.cbNupOrder.SelectionChanged -= cbNupOrder_SelectionChanged;
      this.cbBorder.SelectionChanged -= cbBorder_SelectionChanged;
    }

    /// <summary>
    /// Rebuilds the page-order choices for the given page count and the current orientation.
    /// OrderHelper supplies key-to-text pairs, and each text is localized through the language
    /// service under the n-up layout capability and the PageOrderCombo context. The result replaces
    /// the selector's translations, or seeds a new selector and the combo's DataContext on the
    /// first call. selVal stays selected if it is still a key; otherwise the first key is chosen.
    /// </summary>
    private void UpdateOrder(ushort nupCountId, object selVal)
    {
      OrderHelper helper = new OrderHelper();
      Dictionary<object, string> translations = helper.GetPageOrderStrings((ushort)this.orientation.Value, nupCountId);

      CapabilityType orderCapType = DataToOptionMapping.GetCapabilityType(FeatureOptionType.LayoutData_wNupLayout);

      translations = translations.ToDictionary(t => t.Key, t => this.aggregator.LangService.GetItemLocalizedString(orderCapType, "PageOrderCombo", t.Value));

      if (this.nupOrderSelector != null)
      {
        this.nupOrderSelector.SetTranslations(translations);
      }
      else
      {
        this.nupOrderSelector = new DefaultImageSelector(nupOrder,
                                                         this.aggregator.BatchUpdate,
                                                         this.aggregator.Service,
                                                         translations, false, this.aggregator.LangService, true);
        this.cbNupOrder.DataContext = this.nupOrderSelector;
      }

      if (translations.ContainsKey(selVal))
      {
        this.cbNupOrder.SelectedValue = selVal;
        return;
      }
      
      // First() throws InvalidOperationException if OrderHelper returns no entries for this count
      // and orientation.
      this.cbNupOrder.SelectedValue = translations.First().Key;
    }

    private void cbNupOrder_SelectionChanged(object sender, SelectionChangedEventArgs e)
    {
      if (!object.Equals(this.nupOrder.Value, this.cbNupOrder.SelectedValue))
      {
        this.nupOrder.SetValue(this.cbNupOrder.SelectedValue);
        this.aggregator.BatchUpdate.Update(sender as FrameworkElement, this.nupOrder);

      }
    }

    /// <summary>
    /// Choosing one page sets layout mode Off and sends count and order; any other count sets it On
    /// and sends layout mode as well, so the service sees the mode change. The ushort cast expects
    /// the selector keys to be boxed ushort values, and the equality check skips selections that
    /// already match the stored count.
    /// </summary>
    private void cbNupCount_SelectionChanged(object sender, SelectionChangedEventArgs e)
    {
      if (!object.Equals(this.cbNupCount.SelectedValue, this.nupCount.Value))
      {
        this.nupCount.SetValue(this.cbNupCount.SelectedValue);
        if ((ushort)this.cbNupCount.SelectedValue == (ushort)NupValues.NupOne)
        {
          this.layoutMode.SetValue((ushort)PJLNupLayoutValues.Off);
          this.aggregator.BatchUpdate.Update(sender as FrameworkElement, this.nupCount, this.nupOrder);
        }
        else
        {
          this.layoutMode.SetValue((ushort)PJLNupLayoutValues.On);
          this.aggregator.BatchUpdate.Update(sender as FrameworkElement, this.layoutMode, this.nupCount, this.nupOrder);
        }
      }
    }

    private void BatchUpdate_ValuesUpdated(object sender, ServiceUpdatedEventArgs e)
    {
      UnSubscribe();
      // Refreshes when any of the six features started this update or flags that it needs
      // refreshing after a reset, since the order texts also depend on count and orientation.
      if (this.layoutMode.IsNeedUpdateAfterReset || e.Initiators.Contains(this.layoutMode) ||
          this.nupCount.IsNeedUpdateAfterReset || e.Initiators.Contains(this.nupCount) ||
          this.nupOrder.IsNeedUpdateAfterReset || e.Initiators.Contains(this.nupOrder) ||
          this.nupBorder.IsNeedUpdateAfterReset || e.Initiators.Contains(this.nupBorder) ||
          this.duplex.IsNeedUpdateAfterReset || e.Initiators.Contains(this.duplex) ||
          this.orientation.IsNeedUpdateAfterReset || e.Initiators.Contains(this.orientation))
      {
        this.UpdateValues();
      }

      Subscribe();
    }

    /// <summary>
    /// Shows or hides the border and order rows from layout mode, then copies eco flags and
    /// disabled states onto the labels, count combo and grids. The border label and grid follow
    /// layoutMode's eco and disabled flags, not nupBorder's.
    /// </summary>
    private void UpdateStates()
    {
      if ((ushort)this.layoutMode.Value == (ushort)PJLNupLayoutValues.On)
      {
        this.SetUIStatesMultipleMode();
      }
      else
      {
        this.SetUIStatesSingleMode();
      }

      this.tbBorder.IsEco = this.layoutMode.IsEco;
      this.tbNupCount.IsEco = this.nupCount.IsEco;
      this.tbNupOrder.IsEco = this.nupOrder.IsEco;

      this.grdBorder.IsEnabled = !this.layoutMode.IsDisabled;
      this.cbNupCount.IsEnabled = !this.nupCount.IsDisabled;
      this.grdOrder.IsEnabled = !this.nupOrder.IsDisabled;

      // Only layoutMode's reasons are shown; a non-empty message closes any open bubble and
      // replaces the control's tooltip, while an empty one leaves it in place.
      string reasonMessage = this.aggregator.ConstraintService.GetReasonMessage(this.layoutMode.Reasons, String.Empty);
      if (!Helpers.IsNullOrEmpty(reasonMessage))
      {
        Helpers.As<Bubble>(this.ToolTip).Safely(tt => tt.IsOpen = false);
        ToolTip = new Bubble(reasonMessage);
      }
    }

    /// <summary>
    /// Sets the UI states single mode.
    /// </summary>
    private void SetUIStatesSingleMode()
    {
      this.grdBorder.Visibility = System.Windows.Visibility.Collapsed;
      this.grdOrder.Visibility = System.Windows.Visibility.Collapsed;
    }


    /// <summary>
    /// Sets the UI states multiple mode.
    /// </summary>
    private void SetUIStatesMultipleMode()
    {
      this.grdBorder.Visibility = System.Windows.Visibility.Visible;
      this.grdOrder.Visibility = System.Windows.Visibility.Visible;
    }
    #endregion

    /// <summary>
    /// Handles the DropDownOpened event of the cb control.
    /// </summary>
    /// <param name="sender">The source of the event.</param>
    /// <param name="e">The <see cref="System.EventArgs" /> instance containing the event data.</param>
    private void cb_DropDownOpened(object sender, System.EventArgs e)
    {
      // Any sender that is not a ComboBox, or whose DataContext is not an IImageSource, is
      // ignored; otherwise the images are refreshed each time the list opens.
      ComboBox cb = sender as ComboBox;

      if (cb != null)
      {
        IImageSource selector = cb.DataContext as IImageSource;

        if (selector != null)
        {
          selector.UpdateImages(true);
        }
      }
    }
  }
}
