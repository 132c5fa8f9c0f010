/*
 * Builds and drives a layout settings panel: single page, multiple pages per sheet, booklet,
 * pre-formatted booklet and poster. The constructor hands the feature options to SetContent, which
 * fills labels, tooltips and combo selectors, then calls UpdateValues to copy the option values
 * into the controls and Subscribe to attach the change handlers. Each handler writes the control's
 * value back to its option and reports it through the aggregator's BatchUpdate. When BatchUpdate
 * raises ValuesUpdated, the handlers are detached, the controls are refreshed, and the handlers
 * are attached again, so these writes are not reported back. UpdateStates shows or collapses
 * groups of controls according to the current layout mode.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using TouchBasedUI.Common;

namespace TouchBasedUI
{
   public partial class Layout : UserControl
	{
    /// <summary>
    /// The poster overlap option holds one integer; dividing it by 10 gives the millimetre figure
    /// shown and by 254 the inch figure, so one shown inch equals 25.4 shown millimetres.
    /// </summary>
    private const double overlapMmDevider = 10;
    private const double overlapInchDevider = 254;


    /// <summary>
    /// Feature options held from SetContent onward; the handlers and UpdateValues read and write
    /// them directly.
    /// </summary>
    FeatureOptionSetInfo layoutMode;
    FeatureOptionSetInfo nupCount;
    FeatureOptionSetInfo nupOrder;
    FeatureOptionSetInfo nupBorder;
    FeatureOptionSetInfo duplex;
    FeatureOptionSetInfo orientation;
    FeatureOptionSetInfo bookletFinishing;
    FeatureOptionSetInfo posterCount;
    FeatureOptionIntRangeInfo posterOverlap;
    FeatureOptionSetInfo bookletFoldMethod;
    FeatureOptionIntRangeInfo bookletSheetPerSet;
    FeatureOptionSetInfo bInchUnits;
    ServiceAggregator aggregator;

    /// <summary>
    /// Localized patterns for the overlap limit text, turned into .NET format strings in SetContent
    /// and filled with the spinner's min and max in UpdateValues.
    /// </summary>
    string overlapMmStringFormat;
    string overlapInchStringFormat;

    string overlapMmStringTooltip;
    string overlapInchStringTooltip;

    /// <summary>
    /// One selector per option combo box, used as that combo's DataContext; nupOrderSelector is
    /// created later, in UpdateOrder.
    /// </summary>
    DefaultImageSelector layoutModeSelector;
    DefaultImageSelector nupCountSelector;
    DefaultImageSelector nupOrderSelector;
    DefaultImageSelector nupBorderSelector;
    DefaultImageSelector posterCountSelector;
    DefaultImageSelector bookletFoldMethodSelector;
    DefaultImageSelector preFormattedBookletFoldSelector;

    /// <summary>
    /// Parameters typed FeatureOptionInfo are cast with 'as', so one of the wrong kind arrives in
    /// SetContent as null and is rejected there, except bInchUnits.
    /// </summary>
    public Layout(FeatureOptionInfo layoutMode, FeatureOptionInfo nupCount, FeatureOptionInfo nupOrder, FeatureOptionInfo nupBorder, FeatureOptionInfo duplex, FeatureOptionInfo orientation, FeatureOptionSetInfo posterCount, FeatureOptionIntRangeInfo posterOverlap, 
      FeatureOptionSetInfo bookletFoldMethod, FeatureOptionIntRangeInfo bookletSheetPerSet, FeatureOptionSetInfo bookletFinishing, FeatureOptionInfo bInchUnits, ServiceAggregator aggregator)
    {
      // Named controls must exist before SetContent fills them, so InitializeComponent has to come
      // first.
      InitializeComponent();

      if (aggregator == null)
        throw new ArgumentNullException("aggregator");

      // SetContent reads the aggregator field rather than a parameter, so the field must be set
      // before that call.
      this.aggregator = aggregator;
      // bInchUnits is passed on without a null check, so a null or non-set value fails only when
      // IsInchUnits is first read in UpdateValues.
      this.SetContent(layoutMode as FeatureOptionSetInfo, nupCount as FeatureOptionSetInfo, nupOrder as FeatureOptionSetInfo, nupBorder as FeatureOptionSetInfo, duplex as FeatureOptionSetInfo, orientation as FeatureOptionSetInfo, posterCount, posterOverlap,
        bookletFoldMethod, bookletSheetPerSet, bookletFinishing, bInchUnits as FeatureOptionSetInfo);
      // Subscribed only after the initial content is built, so UpdateValues has not yet run when
      // the first batch notification arrives.
      this.aggregator.BatchUpdate.ValuesUpdated += new EventHandler<ServiceUpdatedEventArgs>(BatchUpdate_ValuesUpdated);
     
    }


    /// <summary>
    /// Stores the options, builds each combo's selector from localized strings, sets labels and
    /// tooltips, reads the overlap and sheet-per-set limits, then pushes the values into the
    /// controls and attaches the handlers. Every option except bInchUnits must be non-null, or
    /// ArgumentNullException names the parameter.
    /// </summary>
    public void SetContent(FeatureOptionSetInfo layoutMode, FeatureOptionSetInfo nupCount, FeatureOptionSetInfo nupOrder, FeatureOptionSetInfo nupBorder, FeatureOptionSetInfo duplex, FeatureOptionSetInfo orientation, FeatureOptionSetInfo posterCount, FeatureOptionIntRangeInfo posterOverlap,
      FeatureOptionSetInfo bookletFoldMethod, FeatureOptionIntRangeInfo bookletSheetPerSet, FeatureOptionSetInfo bookletFinishing, FeatureOptionSetInfo bInchUnits)
    {
      if (layoutMode == null)
        throw new ArgumentNullException("layoutMode");
      if (nupCount == null)
        throw new ArgumentNullException("nupCount");
      if (nupOrder == null)
        throw new ArgumentNullException("nupOrder");
      if (nupBorder == null)
        throw new ArgumentNullException("nupBorder");
      if (duplex == null)
        throw new ArgumentNullException("duplex");
      if (orientation == null)
        throw new ArgumentNullException("orientation");
      if (posterCount == null)
        throw new ArgumentNullException("posterCount");
      if (posterOverlap == null)
        throw new ArgumentNullException("posterOverlap");
      if (bookletFoldMethod == null)
        throw new ArgumentNullException("bookletFoldMethod");
      if (bookletSheetPerSet == null)
        throw new ArgumentNullException("bookletSheetPerSet");
      if (bookletFinishing == null)
        throw new ArgumentNullException("bookletFinishing");
      

      this.orientation = orientation;
      this.layoutMode = layoutMode;
      this.nupCount = nupCount;
      this.nupOrder = nupOrder;
      this.nupBorder = nupBorder;
      this.duplex = duplex;
      this.bookletFinishing = bookletFinishing;
      this.posterCount = posterCount;
      this.posterOverlap = posterOverlap;
      this.bookletFoldMethod = bookletFoldMethod;
      this.bookletSheetPerSet = bookletSheetPerSet;
      this.bInchUnits = bInchUnits;

      // Labels come from the language service, keyed by each option's Type; the finishing label
      // uses a fixed type instead.
      tbLayoutMode.Text = aggregator.LangService.GetLabelText(this.layoutMode.Type);
      tbBorder.Text = aggregator.LangService.GetLabelText(this.nupBorder.Type);
      tbNupOrder.Text = aggregator.LangService.GetLabelText(this.nupOrder.Type);
      tbPosterOverlap.Text = aggregator.LangService.GetLabelText(this.posterOverlap.Type);
      tbFoldMethod.Text = aggregator.LangService.GetLabelText(this.bookletFoldMethod.Type);
      tbPaperLayout.Text = aggregator.LangService.GetLabelText(this.posterCount.Type);
      tbSheetPerSet.Text = aggregator.LangService.GetLabelText(this.bookletSheetPerSet.Type);
      tbNoneFoldStaple.Text = aggregator.LangService.GetLabelText(FeatureOptionType.LayoutData__FoldMethodBookletFinishing);


      // The Page1 entry is left out of the count list, so the multiple-page combo offers only
      // counts above one page.
      Dictionary<object, string> nupCountTranslations = aggregator.LangService.GetStringsForSet(this.nupCount.Type, this.nupCount.Set.Where(el => !object.Equals(el, Convert.ToUInt16(DevModeDef.NupCount.Page1))).ToList());
      nupCountSelector = new DefaultImageSelector(this.nupCount, aggregator.BatchUpdate, aggregator.Service, nupCountTranslations, false, aggregator.LangService, false);
      cbNupCount.DataContext = nupCountSelector;
      // Key is the path for every combo's selected value, so SelectedValue is compared directly
      // with option values in the handlers.
      cbNupCount.SelectedValuePath = "Key";

      string nupCountTooltip = aggregator.LangService.GetControlTooltip(this.nupCount.Type);
      // A tooltip is attached only when the language service returns text; otherwise the control
      // keeps whatever tooltip it had.
      if (!Helpers.IsNullOrEmpty(nupCountTooltip))
        cbNupCount.ToolTip = new Bubble(nupCountTooltip);

      Dictionary<object, string> layoutModeTranslations = aggregator.LangService.GetStringsForSet(this.layoutMode.Type, this.layoutMode.Set);
      layoutModeSelector = new DefaultImageSelector(this.layoutMode, aggregator.BatchUpdate, aggregator.Service, layoutModeTranslations, false, aggregator.LangService, false);
      cbLayoutMode.DataContext = layoutModeSelector;
      cbLayoutMode.SelectedValuePath = "Key";

      string layoutModeTooltip = aggregator.LangService.GetControlTooltip(this.layoutMode.Type);
      if (!Helpers.IsNullOrEmpty(layoutModeTooltip))
        cbLayoutMode.ToolTip = new Bubble(layoutModeTooltip);

      string layoutModeLabelTooltip = aggregator.LangService.GetControlLabelTooltip(this.layoutMode.Type);
      if (!Helpers.IsNullOrEmpty(layoutModeLabelTooltip))
        tbLayoutMode.ToolTip = new Bubble(layoutModeLabelTooltip);


      Dictionary<object, string> preFormatedBookletLayoutTranslations = aggregator.LangService.GetStringsForSet(this.bookletFinishing.Type, this.bookletFinishing.Set);
      preFormattedBookletFoldSelector = new DefaultImageSelector(this.bookletFinishing, aggregator.BatchUpdate, aggregator.Service, preFormatedBookletLayoutTranslations, false, aggregator.LangService, false);
      cbNoneFoldStaple.DataContext = this.preFormattedBookletFoldSelector;
      cbNoneFoldStaple.SelectedValuePath = "Key";

      string bookletFinishingTooltip = aggregator.LangService.GetControlTooltip(this.bookletFinishing.Type);
      if (!Helpers.IsNullOrEmpty(bookletFinishingTooltip))
        cbNoneFoldStaple.ToolTip = new Bubble(bookletFinishingTooltip);

      string bookletFinishingLabelTooltip = aggregator.LangService.GetControlLabelTooltip(this.bookletFinishing.Type);
      if (!Helpers.IsNullOrEmpty(bookletFinishingLabelTooltip))
        tbNoneFoldStaple.ToolTip = new Bubble(bookletFinishingLabelTooltip);




      // No selector is built here for the order combo; UpdateOrder builds it, because its choices
      // depend on orientation and page count.
      cbNupOrder.SelectedValuePath = "Key";

      string nupOrderTooltip = aggregator.LangService.GetControlTooltip(this.nupOrder.Type);
      if (!Helpers.IsNullOrEmpty(nupOrderTooltip))
        cbNupOrder.ToolTip = new Bubble(nupOrderTooltip);

      string nupOrderLabelTooltip = aggregator.LangService.GetControlLabelTooltip(this.nupOrder.Type);
      if (!Helpers.IsNullOrEmpty(nupOrderLabelTooltip))
        tbNupOrder.ToolTip = new Bubble(nupOrderLabelTooltip);

      Dictionary<object, string> nupBorderTranslations = aggregator.LangService.GetStringsForSet(this.nupBorder.Type, this.nupBorder.Set);
          
      nupBorderSelector = new DefaultImageSelector(this.nupBorder, aggregator.BatchUpdate, aggregator.Service, nupBorderTranslations, false, aggregator.LangService, false);
      cbBorder.DataContext = nupBorderSelector;
      cbBorder.SelectedValuePath = "Key";
      // The border, fold method and poster count combos are also selected here; UpdateValues sets
      // them again.
      cbBorder.SelectedValue = nupBorder.Value;

      string nupBorderTooltip = aggregator.LangService.GetControlTooltip(this.nupBorder.Type);
      if (!Helpers.IsNullOrEmpty(nupBorderTooltip))
        cbBorder.ToolTip = new Bubble(nupBorderTooltip);

      string borderLabelTooltip = aggregator.LangService.GetControlLabelTooltip(this.nupBorder.Type);
      if (!Helpers.IsNullOrEmpty(borderLabelTooltip))
        tbBorder.ToolTip = new Bubble(borderLabelTooltip);

      Dictionary<object, string> foldMethodTranslations = aggregator.LangService.GetStringsForSet(this.bookletFoldMethod.Type, this.bookletFoldMethod.Set);
          
      bookletFoldMethodSelector = new DefaultImageSelector(this.bookletFoldMethod, aggregator.BatchUpdate, aggregator.Service, foldMethodTranslations, false, aggregator.LangService, false);
      cbFoldMethod.DataContext = bookletFoldMethodSelector;
      cbFoldMethod.SelectedValuePath = "Key";
      cbFoldMethod.SelectedValue = bookletFoldMethod.Value;

      string bookletFoldMethodTooltip = aggregator.LangService.GetControlTooltip(this.bookletFoldMethod.Type);
      if (!Helpers.IsNullOrEmpty(bookletFoldMethodTooltip))
        cbFoldMethod.ToolTip = new Bubble(bookletFoldMethodTooltip);

      string bookletFoldMethodLabelTooltip = aggregator.LangService.GetControlLabelTooltip(this.bookletFoldMethod.Type);
      if (!Helpers.IsNullOrEmpty(bookletFoldMethodLabelTooltip))
        tbFoldMethod.ToolTip = new Bubble(bookletFoldMethodLabelTooltip);


      Dictionary<object, string> posterCountTranslations = aggregator.LangService.GetStringsForSet(this.posterCount.Type, this.posterCount.Set);
      posterCountSelector = new DefaultImageSelector(this.posterCount, aggregator.BatchUpdate, aggregator.Service, posterCountTranslations, false, aggregator.LangService, false);
      cbPaperLayout.DataContext = posterCountSelector;
      cbPaperLayout.SelectedValuePath = "Key";
      cbPaperLayout.SelectedValue = posterCount.Value;

      string posterCountTooltip = aggregator.LangService.GetControlTooltip(this.posterCount.Type);
      if (!Helpers.IsNullOrEmpty(posterCountTooltip))
        cbPaperLayout.ToolTip = new Bubble(posterCountTooltip);

      string posterCountLabelTooltip = aggregator.LangService.GetControlLabelTooltip(this.posterCount.Type);
      if (!Helpers.IsNullOrEmpty(posterCountLabelTooltip))
        tbPaperLayout.ToolTip = new Bubble(posterCountLabelTooltip);

      // Raw limits are kept rather than converted, because UpdateValues divides them by the
      // divider for the current unit each time it runs.
      _posterOverlapMaxValue = this.posterOverlap.Max;
      _posterOverlapMinValue = this.posterOverlap.Min;

      // Sheet-per-set limits are copied unchanged; that spinner has no unit conversion.
      nsSheetPerSet.MaxValue = this.bookletSheetPerSet.Max;
      nsSheetPerSet.MinValue = this.bookletSheetPerSet.Min;
      grdSheetPerSet.IsEnabled = (UInt16)cbFoldMethod.SelectedValue == (UInt16)DevModeDef.FoldMethod.DriverDivideOnSet;

      string posterOverlapTooltip = aggregator.LangService.GetControlTooltip(this.posterOverlap.Type);
      if (!Helpers.IsNullOrEmpty(posterOverlapTooltip))
        nsPosterOverlap.ToolTip = new Bubble(posterOverlapTooltip);

      string posterOverlapLabelTooltip = aggregator.LangService.GetControlLabelTooltip(this.posterOverlap.Type);
      if (!Helpers.IsNullOrEmpty(posterOverlapLabelTooltip))
        tbPosterOverlap.ToolTip = new Bubble(posterOverlapLabelTooltip);

      string sheetPerSetLabelTooltip = aggregator.LangService.GetControlLabelTooltip(this.bookletSheetPerSet.Type);
      if (!Helpers.IsNullOrEmpty(sheetPerSetLabelTooltip))
        tbSheetPerSet.ToolTip = new Bubble(sheetPerSetLabelTooltip);

      string sheetPerSetTooltip = aggregator.LangService.GetControlTooltip(this.bookletSheetPerSet.Type);
      if (!Helpers.IsNullOrEmpty(sheetPerSetTooltip))
        nsSheetPerSet.ToolTip = new Bubble(sheetPerSetTooltip);

      // The localized pattern becomes a .NET format string, filled in UpdateValues with the min
      // and max limits: whole numbers for mm, two decimals for inches.
      overlapMmStringFormat = Helpers.ToCSharpFormat(aggregator.LangService.GetControlLocalizedString(CapabilityType.ftLayout, "PosterOverlapLimitMmStatic"), "%s", ":#0");
      // Example: a pattern with two %s markers becomes one with {0:#0.00} and {1:#0.00}, assuming
      // ToCSharpFormat numbers the markers in order, so a min of 0 and max of 1.97 would print as
      // 0.00 and 1.97.
      overlapInchStringFormat = Helpers.ToCSharpFormat(aggregator.LangService.GetControlLocalizedString(CapabilityType.ftLayout, "PosterOverlapLimitInchStatic"), "%s", ":#0.00");

      // Both limit tooltips are looked up under the layout mode's type, not the overlap's type.
      overlapMmStringTooltip = aggregator.LangService.GetControlLabelTooltip(this.layoutMode.Type, "PosterOverlapLimitMmStatic");
      overlapInchStringTooltip = aggregator.LangService.GetControlLabelTooltip(this.layoutMode.Type, "PosterOverlapLimitInchStatic");

      // The whole panel is disabled when the layout mode option is disabled; UpdateStates repeats
      // this on each refresh.
      this.IsEnabled = !this.layoutMode.IsDisabled;

      // Height can only be measured once the control is loaded, so the sweep in SetMinHeight waits
      // for Loaded.
      this.Loaded += (s, e) => { SetMinHeight(); };

      // Values are pushed before Subscribe, so assigning SelectedValue here does not write back to
      // the options or raise a batch update.
      UpdateValues();
      Subscribe();
    }

    /// <summary>
    /// Fixes MinHeight at the tallest layout across all modes, so the panel does not change height
    /// when the user switches mode. It sets each mode in turn on the option, applies its
    /// visibility, forces a layout pass and keeps the largest DesiredSize.Height. Example: heights
    /// of 120, 180 and 150 give a MinHeight of 180.
    /// </summary>
    private void SetMinHeight()
    {
      // Handlers stay detached during the sweep, and layoutMode.SetValue is called without
      // BatchUpdate.Update, so the temporary modes are never reported.
      UnSubscribe();

      double minHeight = 0;

      var valueBackup = layoutMode.Value;

      foreach (var value in layoutMode.Set)
      {
        layoutMode.SetValue(value);
        UpdateStates();
        this.UpdateLayout();

        minHeight = Math.Max(minHeight, this.DesiredSize.Height);
      }

      // If the set is empty the loop does not run and MinHeight becomes 0.
      MinHeight = minHeight;

      // The saved value is put back and visibility reapplied, so the sweep leaves the mode the
      // user had.
      layoutMode.SetValue(valueBackup);
      UpdateStates();
      this.UpdateLayout();

      Subscribe();
    }

    /// <summary>
    /// Copies every option value into its control, converts the overlap limits and value into the
    /// current unit, rebuilds the order choices and finally applies visibility. It is only called
    /// while handlers are detached, from SetContent before Subscribe and from
    /// BatchUpdate_ValuesUpdated.
    /// </summary>
    private void UpdateValues()
    {
      cbNupCount.SelectedValue = nupCount.Value;
      cbLayoutMode.SelectedValue = layoutMode.Value;
      cbNoneFoldStaple.SelectedValue = bookletFinishing.Value;
      cbBorder.SelectedValue = nupBorder.Value;
      cbFoldMethod.SelectedValue = bookletFoldMethod.Value;
      cbPaperLayout.SelectedValue = posterCount.Value;

      // Example with a raw max of 500: inches give 500 / 254 = 1.9685, shown as 1.97; millimetres
      // give 500 / 10 = 50. These limits use the default Math.Round mode, which rounds midpoints
      // to even, while the value below rounds them away from zero.
      nsPosterOverlap.MaxValue = Math.Round(_posterOverlapMaxValue / (IsInchUnits ? overlapInchDevider : overlapMmDevider), IsInchUnits ? 2 : 0);
      nsPosterOverlap.MinValue = Math.Round(_posterOverlapMinValue / (IsInchUnits ? overlapInchDevider : overlapMmDevider), IsInchUnits ? 2 : 0);
      // An inch step of 0.04 moves the stored value by 0.04 × 254 = 10.16 units, roughly one
      // millimetre step.
      nsPosterOverlap.Step = IsInchUnits ? 0.04 : 1;
      
      // The limit text shows the converted and rounded min and max, so it matches what the spinner
      // allows.
      tbPosterOverlapLimit.Text = string.Format(IsInchUnits ? overlapInchStringFormat : overlapMmStringFormat, nsPosterOverlap.MinValue, nsPosterOverlap.MaxValue);
      string posterOverlapLimitStaticTooltip = IsInchUnits ? overlapInchStringTooltip : overlapMmStringTooltip;
      if (!Helpers.IsNullOrEmpty(posterOverlapLimitStaticTooltip))
        tbPosterOverlapLimit.ToolTip = new Bubble(posterOverlapLimitStaticTooltip);

      // Example: a stored 127 shows as 127 / 254 = 0.5 inch, or 127 / 10 = 12.7 mm, which rounds
      // away from zero to 13.
      nsPosterOverlap.Value = Math.Round(((UInt16)posterOverlap.Value) / (IsInchUnits ? overlapInchDevider : overlapMmDevider), IsInchUnits ? 2 : 0, MidpointRounding.AwayFromZero);

      // The value is unboxed as UInt16, so the option must hold exactly that type or the cast
      // throws.
      nsSheetPerSet.Value = (UInt16)bookletSheetPerSet.Value;

      // The order list depends on the page count and orientation, so it is rebuilt on every
      // refresh, keeping the current order if the new list still has it.
      UpdateOrder((UInt16)nupCount.Value, nupOrder.Value);

      // Visibility is applied last so it reflects the mode value just pushed.
      UpdateStates();
    }

    #region Subscriptions
    /// <summary>
    /// Attaches every change handler; it must be balanced with UnSubscribe, since attaching twice
    /// would report each change twice.
    /// </summary>
    void Subscribe()
    {
      cbNupCount.SelectionChanged += new SelectionChangedEventHandler(cbNupCount_SelectionChanged);
      cbNupOrder.SelectionChanged += new SelectionChangedEventHandler(cbNupOrder_SelectionChanged);
      cbBorder.SelectionChanged += new SelectionChangedEventHandler(cbBorder_SelectionChanged);
      cbLayoutMode.SelectionChanged += new SelectionChangedEventHandler(cbLayoutMode_SelectionChanged);
      cbPaperLayout.SelectionChanged += new SelectionChangedEventHandler(cbPaperLayout_SelectionChanged);
      cbFoldMethod.SelectionChanged += new SelectionChangedEventHandler(cbFoldMethod_SelectionChanged);
      nsPosterOverlap.ValueChanged += new EventHandler<EventArgs>(nsPosterOverlap_ValueChanged);
      nsSheetPerSet.ValueChanged += new EventHandler<EventArgs>(nsSheetPerSet_ValueChanged);
      cbNoneFoldStaple.SelectionChanged += new SelectionChangedEventHandler(cbNoneFoldStaple_SelectionChanged);
    }

    /// <summary>
    /// Each handler follows one pattern: compare option and control, and only when they differ
    /// store the new value and report that one option with the control as sender. The comparison
    /// keeps a control that merely echoes the option from raising a batch update.
    /// </summary>
    void cbNoneFoldStaple_SelectionChanged(object sender, SelectionChangedEventArgs e)
    {
      if (!object.Equals(bookletFinishing.Value, cbNoneFoldStaple.SelectedValue))
      {
        bookletFinishing.SetValue(cbNoneFoldStaple.SelectedValue);
        aggregator.BatchUpdate.Update(sender as FrameworkElement, bookletFinishing);
      }
    }

    void nsSheetPerSet_ValueChanged(object sender, EventArgs e)
    {
      if (!object.Equals(bookletSheetPerSet.Value, nsSheetPerSet.Value))
      {
        // The spinner value is cast to UInt16, so any fractional part is dropped before it is
        // stored.
        bookletSheetPerSet.SetValue((UInt16)nsSheetPerSet.Value);
        aggregator.BatchUpdate.Update(sender as FrameworkElement, bookletSheetPerSet);
      }
    }

  
    /// <summary>
    /// Snaps the spinner to the unit's precision, converts back to the stored integer and reports
    /// it if it changed. Example in inches: 0.513 snaps to 0.51, and 0.51 × 254 = 129.54 is cast to
    /// UInt16 as 129. In millimetres 12.5 snaps to 13 and is stored as 130.
    /// </summary>
    void nsPosterOverlap_ValueChanged(object sender, EventArgs e)
    {
      // Writing the rounded value back keeps the displayed value equal to the one that is stored.
      nsPosterOverlap.Value = Math.Round(nsPosterOverlap.Value, IsInchUnits ? 2 : 0, MidpointRounding.AwayFromZero);
      UInt16 value = (UInt16)(nsPosterOverlap.Value * (IsInchUnits ? overlapInchDevider : overlapMmDevider));
      if (!object.Equals(posterOverlap.Value, value))
      {
        posterOverlap.SetValue(value);
        aggregator.BatchUpdate.Update(sender as FrameworkElement, posterOverlap);
      }
    }

    void cbFoldMethod_SelectionChanged(object sender, SelectionChangedEventArgs e)
    {
      if (!object.Equals(bookletFoldMethod.Value, cbFoldMethod.SelectedValue))
      {
        bookletFoldMethod.SetValue(cbFoldMethod.SelectedValue);
        // Sheet-per-set is usable only with DriverDivideOnSet; the group is updated here because
        // the option is reported only afterwards.
        grdSheetPerSet.IsEnabled = (UInt16)cbFoldMethod.SelectedValue == (UInt16)DevModeDef.FoldMethod.DriverDivideOnSet;
        aggregator.BatchUpdate.Update(sender as FrameworkElement, bookletFoldMethod);
      }
    }

    void cbPaperLayout_SelectionChanged(object sender, SelectionChangedEventArgs e)
    {
      if (!object.Equals(posterCount.Value, cbPaperLayout.SelectedValue))
      {
        posterCount.SetValue(cbPaperLayout.SelectedValue);
        aggregator.BatchUpdate.Update(sender as FrameworkElement, posterCount);
      }
    }

    void cbLayoutMode_SelectionChanged(object sender, SelectionChangedEventArgs e)
    {
      if (!object.Equals(layoutMode.Value, cbLayoutMode.SelectedValue))
      {
        layoutMode.SetValue(cbLayoutMode.SelectedValue);
        // The new mode is reported, but visibility changes only when ValuesUpdated comes back
        // naming layoutMode as an initiator and UpdateValues calls UpdateStates.
        aggregator.BatchUpdate.Update(sender as FrameworkElement, layoutMode);
      }
    }

    void cbBorder_SelectionChanged(object sender, SelectionChangedEventArgs e)
    {
      if (!object.Equals(nupBorder.Value, cbBorder.SelectedValue))
      {
        nupBorder.SetValue(cbBorder.SelectedValue);
        aggregator.BatchUpdate.Update(sender as FrameworkElement, nupBorder);
      }
    }

    /// <summary>
    /// Removes the handlers attached by Subscribe. New delegate instances still remove the earlier
    /// ones, because delegates with the same target and method compare equal.
    /// </summary>
    void UnSubscribe()
    {
      cbNupCount.SelectionChanged -= new SelectionChangedEventHandler(cbNupCount_SelectionChanged);
      cbNupOrder.SelectionChanged -= new SelectionChangedEventHandler(cbNupOrder_SelectionChanged);
      cbBorder.SelectionChanged -= new SelectionChangedEventHandler(cbBorder_SelectionChanged);
      cbLayoutMode.SelectionChanged -= new SelectionChangedEventHandler(cbLayoutMode_SelectionChanged);
      cbPaperLayout.SelectionChanged -= new SelectionChangedEventHandler(cbPaperLayout_SelectionChanged);
      cbFoldMethod.SelectionChanged -= new SelectionChangedEventHandler(cbFoldMethod_SelectionChanged);
      nsPosterOverlap.ValueChanged -= new EventHandler<EventArgs>(nsPosterOverlap_ValueChanged);
      nsSheetPerSet.ValueChanged -= new EventHandler<EventArgs>(nsSheetPerSet_ValueChanged);
      cbNoneFoldStaple.SelectionChanged -= new SelectionChangedEventHandler(cbNoneFoldStaple_SelectionChanged);
    }

    /// <summary>
    /// Builds the order choices for the given page count and current orientation, localizes each
    /// label, and reuses the existing selector or creates it on first call. The order combo then
    /// selects selVal if it is still a valid key, or the first key otherwise. Example: if a new
    /// count offers no entry for the stored order, the first order in the list is selected. An
    /// empty list would make First throw.
    /// </summary>
    private void UpdateOrder(UInt16 nupCountId, object selVal)
    {
      var orderHelper = new OrderHelper();
      var pageOrderTranslations = orderHelper.GetPageOrderStrings((UInt16)orientation.Value, nupCountId);
      var orderCapType = DataToOptionMapping.GetCapabilityType(FeatureOptionType.LayoutData_wNupLayout);
      pageOrderTranslations = pageOrderTranslations.ToDictionary(t => t.Key, t => aggregator.LangService.GetItemLocalizedString(orderCapType, "PageOrderCombo", t.Value));

      if (nupOrderSelector != null)
        nupOrderSelector.SetTranslations(pageOrderTranslations);
      else
      {
        // The order combo's DataContext is set only here, on the first call; later calls update
        // the same selector's translations.
        nupOrderSelector = new DefaultImageSelector(nupOrder, aggregator.BatchUpdate, aggregator.Service, pageOrderTranslations, false, aggregator.LangService, false);
        cbNupOrder.DataContext = nupOrderSelector;
      }

      if (pageOrderTranslations.ContainsKey(selVal))
        cbNupOrder.SelectedValue = selVal;
      else
        cbNupOrder.SelectedValue = pageOrderTranslations.First().Key;
    }

    /// <summary>
    /// The order combo can also change when UpdateOrder picks the first entry; that happens while
    /// handlers are detached, so it is not reported here.
    /// </summary>
    void cbNupOrder_SelectionChanged(object sender, SelectionChangedEventArgs e)
    {
      if (!object.Equals(nupOrder.Value, cbNupOrder.SelectedValue))
      {
        nupOrder.SetValue(cbNupOrder.SelectedValue);
        aggregator.BatchUpdate.Update(sender as FrameworkElement, nupOrder);
      }
    }

    /// <summary>
    /// Reports the count together with the order, because the valid orders depend on the count.
    /// Counts other than Page1 also include the layout mode in the same update; Page1 leaves it
    /// out.
    /// </summary>
    void cbNupCount_SelectionChanged(object sender, SelectionChangedEventArgs e)
    {
      if (!object.Equals(nupCount.Value, cbNupCount.SelectedValue))
      {
        nupCount.SetValue(cbNupCount.SelectedValue);
        if ((UInt16)cbNupCount.SelectedValue == (UInt16)DevModeDef.NupCount.Page1)
          aggregator.BatchUpdate.Update(sender as FrameworkElement, nupCount, nupOrder);
        else
          aggregator.BatchUpdate.Update(sender as FrameworkElement, layoutMode, nupCount, nupOrder);
      }
    }
    #endregion

    /// <summary>
    /// Refreshes the controls after a batch update, but only when one of the listed options was an
    /// initiator or needs an update after a reset. Changes that name only the poster settings, fold
    /// method or sheet count leave the controls as they are. Handlers stay detached during the
    /// refresh, so setting the controls does not start another update.
    /// </summary>
    void BatchUpdate_ValuesUpdated(object sender, ServiceUpdatedEventArgs e)
    {
      UnSubscribe();


      if (layoutMode.IsNeedUpdateAfterReset || e.Initiators.Contains(layoutMode) ||
        nupCount.IsNeedUpdateAfterReset || e.Initiators.Contains(nupCount) ||
        nupOrder.IsNeedUpdateAfterReset || e.Initiators.Contains(nupOrder) ||
        nupBorder.IsNeedUpdateAfterReset || e.Initiators.Contains(nupBorder) ||
        bookletFinishing.IsNeedUpdateAfterReset || e.Initiators.Contains(bookletFinishing) ||
        duplex.IsNeedUpdateAfterReset || e.Initiators.Contains(duplex) ||
        orientation.IsNeedUpdateAfterReset || e.Initiators.Contains(orientation) ||
        bInchUnits.IsNeedUpdateAfterReset || e.Initiators.Contains(bInchUnits))
        UpdateValues(); // Update only if needed

      Subscribe();
    }

    /// <summary>
    /// Chooses the visible groups from the layout mode, with any value not matched treated as
    /// single page, then updates enabled state, the eco mark and the constraint tooltip on the
    /// whole panel.
    /// </summary>
    private void UpdateStates()
    {
      switch ((UInt16)layoutMode.Value)
      {
        case (UInt16)DevModeDef.LayoutMode.LayoutBooklet:
          SetUIStatesBookletMode();
          break;
        case (UInt16)DevModeDef.LayoutMode.LayoutPreFormattedBooklet:
          SetUIStatesPreFormatedBookletMode();
          break;
        case (UInt16)DevModeDef.LayoutMode.LayoutMultiple:
          SetUIStatesMultipleMode();
          break;
        case (UInt16)DevModeDef.LayoutMode.LayoutPoster:
          SetUIStatesPosterMode();
          break;
        default:
          SetUIStatesSingleMode();
          break;
      }


      this.IsEnabled = !layoutMode.IsDisabled;
      tbLayoutMode.IsEco = layoutMode.IsEco;
      tbLayoutMode.EcoPosition = EcoTextBlock.EcoPositions.Top;

      // When the mode has constraint reasons, the old bubble is closed before it is replaced so it
      // does not stay open. When there are none, the current tooltip is left unchanged.
      string constraintsAsString = aggregator.ConstraintService.GetReasonMessage(layoutMode.Reasons, "");
      if (!Helpers.IsNullOrEmpty(constraintsAsString))
      {
				Helpers.Safely(Helpers.As<Bubble>(this.ToolTip), tt => tt.IsOpen = false);

        this.ToolTip = new Bubble(constraintsAsString);
      }


    }

    /// <summary>
    /// Single page mode shows only the border group.
    /// </summary>
    private void SetUIStatesSingleMode()
    {
      grdBorder.Visibility = Visibility.Visible;
      grdOrder.Visibility = Visibility.Collapsed;
      cbNupCount.Visibility = Visibility.Collapsed;
      grdPosterOverlap.Visibility = Visibility.Collapsed;
      grdPaperLayout.Visibility = Visibility.Collapsed;
      grdFoldMethod.Visibility = Visibility.Collapsed;
      grdSheetPerSet.Visibility = Visibility.Collapsed;
      grdNoneFoldStaple.Visibility = Visibility.Collapsed;
    }

    /// <summary>
    /// Multiple mode shows border, order and count; the count combo is shown or hidden on its own,
    /// separate from a group.
    /// </summary>
    private void SetUIStatesMultipleMode()
    {
      grdBorder.Visibility = Visibility.Visible;
      grdOrder.Visibility = Visibility.Visible;
      cbNupCount.Visibility = Visibility.Visible;
      grdPosterOverlap.Visibility = Visibility.Collapsed;
      grdPaperLayout.Visibility = Visibility.Collapsed;
      grdFoldMethod.Visibility = Visibility.Collapsed;
      grdSheetPerSet.Visibility = Visibility.Collapsed;
      grdNoneFoldStaple.Visibility = Visibility.Collapsed;
    }

    /// <summary>
    /// Booklet mode shows fold method and sheet-per-set only when the fold method option is
    /// visible; sheet-per-set can still be disabled by the fold method check.
    /// </summary>
    private void SetUIStatesBookletMode()
    {
      grdBorder.Visibility = Visibility.Collapsed;
      grdOrder.Visibility = Visibility.Collapsed;
      cbNupCount.Visibility = Visibility.Collapsed;
      grdPosterOverlap.Visibility = Visibility.Collapsed;
      grdPaperLayout.Visibility = Visibility.Collapsed;

      grdNoneFoldStaple.Visibility = Visibility.Collapsed;

      if (bookletFoldMethod.IsVisible)
      {
        grdFoldMethod.Visibility = Visibility.Visible;
        grdSheetPerSet.Visibility = Visibility.Visible;
      }
      else
      {
        grdFoldMethod.Visibility = Visibility.Collapsed;
        grdSheetPerSet.Visibility = Visibility.Collapsed;
      }

    }

    /// <summary>
    /// Pre-formatted booklet mode shows the finishing group, gated by the fold method option's
    /// visibility, and takes its enabled state and constraint tooltip from the finishing option.
    /// </summary>
    private void SetUIStatesPreFormatedBookletMode()
    {
      grdBorder.Visibility = Visibility.Collapsed;
      grdOrder.Visibility = Visibility.Collapsed;
      cbNupCount.Visibility = Visibility.Collapsed;
      grdPosterOverlap.Visibility = Visibility.Collapsed;
      grdPaperLayout.Visibility = Visibility.Collapsed;
      grdFoldMethod.Visibility = Visibility.Collapsed;
      grdSheetPerSet.Visibility = Visibility.Collapsed;
      

      if (bookletFoldMethod.IsVisible)
      {
        grdNoneFoldStaple.Visibility = Visibility.Visible;
        grdNoneFoldStaple.IsEnabled = bookletFinishing.IsEnabled;
        string constraintsAsString = aggregator.ConstraintService.GetReasonMessage(bookletFinishing.Reasons, "");
        if (!Helpers.IsNullOrEmpty(constraintsAsString))
        {
          // The old bubble on the group is closed before it is replaced, as UpdateStates does for
          // the whole panel.
          Helpers.Safely(Helpers.As<Bubble>(this.grdNoneFoldStaple.ToolTip), tt => tt.IsOpen = false);

          this.grdNoneFoldStaple.ToolTip = new Bubble(constraintsAsString);
        }
      }
      else
        grdNoneFoldStaple.Visibility = Visibility.Collapsed;

    }

    /// <summary>
    /// Poster mode shows only the overlap and poster count groups.
    /// </summary>
    private void SetUIStatesPosterMode()
    {
      grdBorder.Visibility = Visibility.Collapsed;
      grdOrder.Visibility = Visibility.Collapsed;
      cbNupCount.Visibility = Visibility.Collapsed;
      grdPosterOverlap.Visibility = Visibility.Visible;
      grdPaperLayout.Visibility = Visibility.Visible;
      grdFoldMethod.Visibility = Visibility.Collapsed;
      grdSheetPerSet.Visibility = Visibility.Collapsed;
      grdNoneFoldStaple.Visibility = Visibility.Collapsed;
    }

    /// <summary>
    /// When a combo's list opens, it asks its selector to refresh images, if the combo's
    /// DataContext implements IImageSource; for any other sender or context it does nothing.
    /// </summary>
    private void cb_DropDownOpened(object sender, EventArgs e)
    {
      var cb = sender as ComboBox;
      if (cb != null)
      {
        var source = cb.DataContext as IImageSource;
        if (source != null)
          source.UpdateImages(true);
      }
    }

    /// <summary>
    /// Inches are used only when the units option holds 1; any other value means millimetres. The
    /// value is unboxed as UInt16, so it must be stored as that type.
    /// </summary>
    private bool IsInchUnits { get { return Equals((UInt16)bInchUnits.Value, (UInt16)1); } }

    /// <summary>
    /// Raw poster overlap limits from SetContent, kept in stored units and converted again in each
    /// UpdateValues.
    /// </summary>
    private double _posterOverlapMinValue;
    private double _posterOverlapMaxValue;
	}
}
