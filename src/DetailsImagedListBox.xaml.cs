/*
 * Shows one feature option as a labelled combo box and keeps it in step with the shared
 * batch-update service in both directions. The constructor checks and stores its arguments, fills
 * the controls through SetContent and then listens to BatchUpdate.ValuesUpdated. A user selection
 * writes the new value into the feature info and pushes it through BatchUpdate.Update. When the
 * service later reports updated values, the handler detaches the selection handler, refreshes the
 * combo and state, and then reattaches it so the refresh is not sent back as a user change.
 */
namespace TouchBasedUI
{
  using System;
  using System.Windows;
  using System.Windows.Controls;
  using System.Windows.Input;

  using TouchBasedUI.Common;

  /// <summary>
  /// Interaction logic for DetailsImagedListBox.xaml
  /// </summary>
  public partial class DetailsImagedListBox : UserControl
  {
    #region Private Members
    private ServiceAggregator aggregator;
    private object iselector;
    private FeatureOptionSetInfo featureInfo;
    private string ComboID;
    private string StaticID;
    #endregion

    #region Constructors
    /// <summary>
    /// cnt is cast with as, so an argument that is not a FeatureOptionSetInfo reaches SetContent as
    /// null and throws there; a null iselector makes SetContent build a default selector.
    /// </summary>
    public DetailsImagedListBox(FeatureOptionInfo cnt, ServiceAggregator aggregator, string comboId, string staticId, object iselector = null)
    {
      this.InitializeComponent();

      if (aggregator == null)
      {
        throw new ArgumentNullException("aggregator");
      }

      if (comboId == null)
      {
        throw new ArgumentNullException("comboId");
      }

      if (staticId == null)
      {
        throw new ArgumentNullException("staticId");
      }
      else
      {
        this.ComboID = comboId;
        this.StaticID = staticId;
      }

      this.iselector = iselector;
      this.aggregator = aggregator;

      this.SetContent(cnt as FeatureOptionSetInfo);
      // Subscribed only after SetContent has stored featureInfo, which the handler reads.
      this.aggregator.BatchUpdate.ValuesUpdated += BatchUpdate_ValuesUpdated;
    }
    #endregion

    #region Public Methods
    public void SetContent(FeatureOptionSetInfo cnt)
    {
      if(cnt == null)
      {
        throw new ArgumentNullException("cnt");
      }

      this.featureInfo = cnt;

      // A selector is built only when none was passed in or built on an earlier call; an existing
      // one is kept.
      if(this.iselector == null)
      {
        this.iselector = new DefaultImageSelector(this.featureInfo, this.aggregator.BatchUpdate,
                                                  this.aggregator.Service, false, this.aggregator.LangService, true);
      }

      this.cbContent.DataContext = this.iselector;
      this.cbContent.SelectedValuePath = "Key";
      // The initial selection is made before Subscribe, so it does not reach
      // cbContent_SelectionChanged and is not pushed back to the service.
      this.cbContent.SelectedValue = this.featureInfo.Value;
      this.Visibility = this.featureInfo.IsVisible ? Visibility.Visible : Visibility.Collapsed;

      UpdateState();
      Subscribe();

      this.tbName.Text = aggregator.LangService.GetLabelText(featureInfo.Type);

      string tooltipLabel = this.aggregator.LangService.GetControlTooltip(featureInfo.Type);
      if (!Helpers.IsNullOrEmpty(tooltipLabel))
      {
        this.cbContent.ToolTip = new Bubble(tooltipLabel);
      }

      if (!Helpers.IsNullOrEmpty(tooltipLabel))
      {
        this.tbName.ToolTip = new Bubble(tooltipLabel);
      }

      HelpService.SetHelpScope(this.cbContent, new HelpScope() { Feature = cnt.Type, ControlId = this.ComboID });
      HelpService.SetHelpScope(this.tbName, new HelpScope() { Feature = cnt.Type, ControlId = this.StaticID });
    }
    #endregion

    #region Private Methods
    private void UpdateState()
    {
      this.IsEnabled = !this.featureInfo.IsDisabled;
      this.tbName.IsEco = this.featureInfo.IsEco;

      // A non-empty reason closes any open bubble and replaces the tooltip; an empty message
      // leaves the current tooltip in place.
      string reasonMessage = this.aggregator.ConstraintService.GetReasonMessage(this.featureInfo.Reasons, String.Empty);

      if (!Helpers.IsNullOrEmpty(reasonMessage))
      {
        Helpers.As<Bubble>(this.ToolTip).Safely(tt => tt.IsOpen = false);
        this.ToolTip = new Bubble(reasonMessage);
      }
    }

    private void BatchUpdate_ValuesUpdated(object sender, ServiceUpdatedEventArgs e)
    {
      UnSubscribe();

      // Refreshes only when this feature was among the update's initiators or flags that it needs
      // refreshing after a reset; other updates are ignored.
      if (featureInfo.IsNeedUpdateAfterReset || e.Initiators.Contains(featureInfo))
      {
        cbContent.SelectedValue = featureInfo.Value;
        UpdateState();
      }

      Subscribe();
    }

    #endregion

    #region Events Model
    private void UnSubscribe()
    {
      this.cbContent.SelectionChanged -= cbContent_SelectionChanged;
    }

    private void Subscribe()
    {
      this.cbContent.SelectionChanged += cbContent_SelectionChanged;
    }

    private void cbContent_SelectionChanged(object sender, SelectionChangedEventArgs e)
    {
      // The equality check keeps a selection that already matches the stored value from starting
      // another batch update.
      if (!object.Equals(featureInfo.Value, this.cbContent.SelectedValue))
      {
        this.featureInfo.SetValue(this.cbContent.SelectedValue);
        this.aggregator.BatchUpdate.Update(sender as FrameworkElement, this.featureInfo);
      }
    }
    #endregion
  }
}
