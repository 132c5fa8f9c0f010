/*
 * Builds and runs a settings panel. SetupUI is called once after construction and does most of the
 * setup. It loads a feature tree from an embedded XML resource, builds the main tab, the
 * right-side toolbar buttons and a preview from the service's feature options, and wires the
 * favorites controls to the preset list. The OK, Cancel, Default, help and legacy-UI buttons
 * forward to the ServiceAggregator taken from the builder, and saving a preset goes through a
 * separate per-preset aggregator from the same builder. Touch input has its own tooltip handling:
 * touch-down hit-tests for an element with a tooltip, a 400 ms timer then shows a single Bubble,
 * and a 5 s timer, a drag, a new touch or a window move hides it.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using System.Xml.Linq;
using System.Windows.Automation;
using TouchBasedUI.Common;

namespace TouchBasedUI
{
    /// <summary>
    /// Interaction logic for MainPanel.xaml
    /// </summary>
    public partial class MainPanel : UserControl
    {
        /// <summary>
        /// Delays the custom tooltip after a touch lands on a tooltip target; it is stopped if the
        /// finger moves more than 10 units, lifts, or touches again before it fires.
        /// </summary>
        private readonly DispatcherTimer ShowToolTipTimer;
        /// <summary>
        /// Closes the open custom tooltip 5 seconds after it is shown; ShowCustomToolTip starts it
        /// and HideToolTip stops it, so it runs only while a bubble is open.
        /// </summary>
        private readonly DispatcherTimer HideToolTipTimer;
        private readonly MainWindow window;
        private readonly AggregatorBuilder builder;
        private readonly ServiceAggregator Aggregator;


        /// <summary>
        /// The one Bubble opened by ShowCustomToolTip, or null; at most one exists because opening
        /// a new one closes the old one first.
        /// </summary>
        private Bubble _currentToolTip;
        /// <summary>
        /// Element chosen by the last TouchEnter hit test; ShowToolTipTimer_Tick reads it, so it is
        /// set whenever that timer is started.
        /// </summary>
        private FrameworkElement _toolTipTarget;
        /// <summary>
        /// Touch-down position relative to this panel, compared in PreviewTouchMove against the
        /// current point to tell a drag from a hold.
        /// </summary>
        private Point _startPos = new Point();

        /// <summary>
        /// The localized legacy-UI label is read here, so builder.Main must already be usable at
        /// construction time.
        /// </summary>
        public MainPanel(MainWindow window, AggregatorBuilder builder)
        {
            InitializeComponent();
            ShowToolTipTimer = new DispatcherTimer
            {
                Interval = TimeSpan.FromMilliseconds(400),
            };
            ShowToolTipTimer.Tick += ShowToolTipTimer_Tick;
            HideToolTipTimer = new DispatcherTimer
            {
                Interval = TimeSpan.FromSeconds(5),
            };
            HideToolTipTimer.Tick += HideToolTipTimer_Tick;
            // Main holds the services this panel drives; builder is kept too because
            // saveButton_Click asks it for a per-preset aggregator.
            this.Aggregator = builder.Main;
            this.builder = builder;
            this.window = window;
            // Moving the application's main window hides any open custom tooltip, so a bubble is
            // not left placed against the old window position.
            Application.Current.MainWindow.LocationChanged += (s, e) => { HideToolTip(); };
            switchToLegacyUIButton.Content = Aggregator.LangService.GetLocalizedString("", "LegacyUI");
        }

        /// <summary>
        /// Setting up the UI, loading data from ITD-RVP
        /// </summary>
        public void SetupUI()
        {

            var IsUXEnabled = false;
            // IsSmartPanelSupported decides visibility and its out value decides enablement, so a
            // supported but disabled button stays visible and, through ShowOnDisabled, still shows
            // its tooltip.
            btnSmartPanel.Visibility = Aggregator.Service.IsSmartPanelSupported(out IsUXEnabled) ? Visibility.Visible : Visibility.Collapsed;
            btnSmartPanel.IsEnabled = IsUXEnabled;

            if (btnSmartPanel.Visibility == Visibility.Visible)
            {
                ToolTipService.SetShowOnDisabled(btnSmartPanel, true);
                string tooltip = Aggregator.LangService.GetLocalizedString("", "SmartPanelButtonTooltip");
                if (!Helpers.IsNullOrEmpty(tooltip))
                {
                    btnSmartPanel.ToolTip = new Bubble(tooltip);
                }
            }

            // The handler is attached even when the button is collapsed; SetupUI adds this and the
            // ValuesUpdated handler on every call, so it must run only once.
            btnSmartPanel.Click += (o, e) => 
            { 
                Aggregator.Service.LaunchSmartPanel(); 
            };

            // Options are read once here and shared by the generator, the toolbar callbacks, the
            // preview and favoritesPanel.
            var featureOptions = Aggregator.Service.GetFeatureOptions();

            // The tree definition ships as an embedded resource of this assembly; GetFeatureTree
            // below is called only after LoadFeatureTree has consumed it, and the stream is
            // disposed when the using block ends.
            using (var stream = System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceStream("TouchBasedUI.itdrvp_tui.xml"))
            {
                var xdoc = XDocument.Load(stream);
                Aggregator.Service.LoadFeatureTree(xdoc);
            }

            var featureTree = Aggregator.Service.GetFeatureTree();

            Aggregator.Service.LoadPresetDetails();

            var generator = new PageGenerator(builder, featureTree, featureOptions);

            // generate main tab
            generator.GenerateMainTab(grdMainSettings);

            // generate buttons in details sub panel (to right)
            foreach (var tab in featureTree.Items)
            {
                // The callback may receive a button, panel content, or both; each button goes into
                // stpDetails, whose tooltip is set again to the same localized text, and any
                // content is passed to window.SetDetailsPanel.
                generator.GenerateButtonsInToolbarForRightSide(featureTree, tab, featureOptions,
                    (button, content) =>
                    {
                        if (button != null)
                        {
                            ToolTipService.SetShowOnDisabled(stpDetails, true);
                            string tooltip = Aggregator.LangService.GetLocalizedString("", "DetailsButtonTooltip");
                            if (!Helpers.IsNullOrEmpty(tooltip))
                            {
                                stpDetails.ToolTip = new Bubble(tooltip);
                            }
                            stpDetails.Children.Add(button);
                        }

                        if (content != null)
                        {
                            window.SetDetailsPanel(content);
                        }
                    });

                // generate buttons in about sub panel (to right)

                var aboutButton = generator.GenerateButtonsInToolbarAbout(tab);

                // stpAbout keeps its markup visibility until at least one tab yields an about
                // button; it is then made visible and given the info tooltip.
                if (aboutButton != null)
                {
                    stpAbout.Children.Add(aboutButton);
                    ToolTipService.SetShowOnDisabled(stpAbout, true);
                    string tooltip = Aggregator.LangService.GetLocalizedString("", "InfoButtonTooltip");
                    if (!Helpers.IsNullOrEmpty(tooltip))
                    {
                        stpAbout.ToolTip = new Bubble(tooltip);
                    }
                    stpAbout.Visibility = Visibility.Visible;
                }
            }

            // setup preview
            {
                // Each lookup takes the first option of that type, or null when none has it; "as"
                // leaves optRotate null if the match is not a FeatureOptionSetInfo, while the
                // direct casts below throw InvalidCastException in that case.
                var optOrientation = featureOptions.FirstOrDefault(ee => ee.Type == FeatureOptionType.OrientationData_wOrientation);
                var optRotate = featureOptions.FirstOrDefault(ee => ee.Type == FeatureOptionType.OrientationData_wRotate) as FeatureOptionSetInfo;

                var optLayoutMode = featureOptions.FirstOrDefault(ee => ee.Type == FeatureOptionType.LayoutData_wLayoutMode);
                var optNupCount = featureOptions.FirstOrDefault(ee => ee.Type == FeatureOptionType.LayoutData_wNupCount);
                var optColorMode = featureOptions.FirstOrDefault(ee => ee.Type == FeatureOptionType.ColorModeData_wColorMode);
                var optDuplex = featureOptions.FirstOrDefault(ee => ee.Type == FeatureOptionType.DuplexManualData_wDuplex);
                // The manual-duplex option takes priority; the plain duplex option is used only
                // when no manual one exists.
                if (optDuplex == null)
                {
                    optDuplex = featureOptions.FirstOrDefault(ee => ee.Type == FeatureOptionType.DuplexData_wDuplex);
                }
                var optNupLayout = featureOptions.FirstOrDefault(ee => ee.Type == FeatureOptionType.LayoutData_wNupLayout);
                var optSecureMode = featureOptions.FirstOrDefault(ee => ee.Type == FeatureOptionType.PrintModeData_wHoldMode);
                var optPosterDivision = featureOptions.FirstOrDefault(ee => ee.Type == FeatureOptionType.LayoutData_wPosterCount);
                var optPaperSize = (FeatureOptionSetInfo)featureOptions.FirstOrDefault(ee => ee.Type == FeatureOptionType.PaperSizeData_wPaperSize);
                var optWidth = featureOptions.FirstOrDefault(ee => ee.Type == FeatureOptionType.PaperSizeData_wPaperWidth);
                var optHeight = featureOptions.FirstOrDefault(ee => ee.Type == FeatureOptionType.PaperSizeData_wPaperLength);
                var optPreviewLayout = (FeatureOptionSetInfo)featureOptions.FirstOrDefault(ee => ee.Type == FeatureOptionType.PreviewLayout);
                var optWaterMark = (FeatureOptionSetInfo)featureOptions.FirstOrDefault(ee => ee.Type == FeatureOptionType.WaterMark_szName);
                var optQuality = (FeatureOptionSetInfo)featureOptions.FirstOrDefault(ee => ee.Type == FeatureOptionType.QualityData_wQuality);
                var optEcoType = (FeatureOptionSetInfo)featureOptions.FirstOrDefault(ee => ee.Type == FeatureOptionType.EcoPrintingData_wType);
                var optNupBorder = (FeatureOptionSetInfo)featureOptions.FirstOrDefault(ee => ee.Type == FeatureOptionType.LayoutData_wNupBorder);
                var optDocType = featureOptions.FirstOrDefault(ee => ee.Type == FeatureOptionType.DocumentType);
                var optTonerSave = featureOptions.FirstOrDefault(ee => ee.Type == FeatureOptionType.TonerSave);
                var optHeaderFooter = featureOptions.FirstOrDefault(ee => ee.Type == FeatureOptionType.FooterHeaderButton);

                var preview = new Preview(optOrientation, optRotate, optLayoutMode, optNupCount,
                    optColorMode, optDuplex, optNupLayout, optSecureMode,
                    optPosterDivision, optPaperSize, optWidth, optHeight, optPreviewLayout,
                    optWaterMark, optQuality, optEcoType, optNupBorder, optDocType,
                    optTonerSave, optHeaderFooter, Aggregator);
                // The preview gets a fixed height of 390 and the right side's background, and is
                // added before the eco preview items, so it comes first in rightSide.Children.
                preview.Height = 390;
                preview.Background = rightSide.Background;
                rightSide.Children.Add(preview);

                foreach (var item in generator.GetEcoPreviw())
                {
                    rightSide.Children.Add(item);
                }
            }

            favoritesButton.ServiceAggregatorBuilder = builder;
            favoritesPanel.ServiceAggregatorBuilder = builder;
            // Unlike the FirstOrDefault lookups above, First throws InvalidOperationException when
            // no PreviewLayout option exists, so SetupUI stops here in that case.
            favoritesPanel.PreviewLayout = (FeatureOptionSetInfo)featureOptions.First(ee => ee.Type == FeatureOptionType.PreviewLayout);

            ToolTipService.SetShowOnDisabled(stpHelp, true);
            string helpTooltip = Aggregator.LangService.GetLocalizedString("", "HelpButtonTooltip");
            if (!Helpers.IsNullOrEmpty(helpTooltip))
            {
                stpHelp.ToolTip = new Bubble(helpTooltip);
            }

            // Batch updates that carry tooltip text are shown through the same single custom
            // tooltip used for touch.
            Aggregator.BatchUpdate.ValuesUpdated += BatchUpdate_ValuesUpdated;

            // The favorites label follows the selected preset's display string from
            // favoritesPanel.
            BindingOperations.SetBinding(favoriteNameTextBlock, TextBlock.TextProperty,
                new Binding { Source = favoritesPanel, Path = new PropertyPath("SelectedPresetDisplayString") });

            // The save button shows only while the current settings differ from the selected
            // preset; BooleanToVisibilityConverter maps false to Collapsed.
            BindingOperations.SetBinding(saveButton, UIElement.VisibilityProperty,
                new Binding
                {
                    Source = favoritesPanel,
                    Path = new PropertyPath("IsChangedFromSelectedPreset"),
                    Converter = new BooleanToVisibilityConverter(),
                });
        }
        
        /// <summary>
        /// Hide the favorites buttons
        /// </summary>
        public void HideFavorites()
        {
            favoritesButton.IsChecked = false;
        }

        /// <summary>
        /// Enable the legacy UI button (legacy to new-style PASTA UI)
        /// </summary>
        public void EnableSwitchToLegacy()
        {
            switchToLegacyUIButton.IsEnabled = true;
            // ShowOnDisabled is set so the touch hit test can still pick this button if it is
            // disabled again later.
            ToolTipService.SetShowOnDisabled(switchToLegacyUIButton, true);
            string tooltip = Aggregator.LangService.GetLocalizedString("", "LegacyUI Tooltip");
            if (!Helpers.IsNullOrEmpty(tooltip))
            {
                switchToLegacyUIButton.ToolTip = new Bubble(tooltip);
            }
        }

        /// <summary>
        /// Update when service values are updated
        /// </summary>
        private void BatchUpdate_ValuesUpdated(object sender, ServiceUpdatedEventArgs e)
        {
            // Only updates with non-blank tooltip text show anything; when e.Sender is not a
            // FrameworkElement the target is null, and ShowCustomToolTip places the bubble on this
            // panel instead.
            if (!string.IsNullOrWhiteSpace(e.ToolTip))
            {
                var target = e.Sender as FrameworkElement;
                ShowCustomToolTip(target, e.ToolTip);
            }
        }

        /// <summary>
        /// Occurs when the 'Close' button is clicked. He dirty work of storing the data has already been done.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Button_OK_Click(object sender, RoutedEventArgs e)
        {
            // Settings are written to the print ticket before IsOK is set; if the application's
            // main window is not a MainWindow, the data is saved but nothing is closed.
            Aggregator.Service.SaveDataToPrintTicket();
            MainWindow window = Application.Current.MainWindow as MainWindow;
            if (window != null)
            {
                window.startupContext.IsOK = true;
                window.Close();
            }
        }

        /// <summary>
        /// Occurs when the 'Cancel' button is clicked. He dirty work of revert has already been done.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Button_Cancel_Click(object sender, RoutedEventArgs e)
        {
            // Cancel closes without saving or touching IsOK, so the startup context keeps whatever
            // IsOK already held.
            MainWindow window = Application.Current.MainWindow as MainWindow;
            if (window != null)
            {
                window.Close();
            }
        }

        private void Button_Default_Click(object sender, RoutedEventArgs e)
        {
            // Defaults are applied through BatchUpdate, the same object whose ValuesUpdated event
            // can raise a custom tooltip.
            Aggregator.BatchUpdate.ApplyDefault();
        }

        /// <summary>
        /// enter/exit help mode
        /// </summary>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // The same button toggles help mode on and off; UserControl_MouseLeftButtonDown also
            // leaves help mode on an unhandled click.
            if (!Aggregator.Service.IsInHelpMode)
            {
                Aggregator.Service.EnterHelpMode();
            }
            else
            {
                Aggregator.Service.ExitHelpMode();
            }
        }

        /// <summary>
        /// Brings the focus to the presets list
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void favoritesButton_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (favoritesButton.IsChecked == true)
            {
                // When the favorites list is open with nothing selected, the first preset is
                // selected so focus has somewhere to land; an empty list leaves selection alone
                // and nothing gets focus.
                if (favoritesPanel.presetList.SelectedItem == null &&
                    favoritesPanel.presetList.Items != null &&
                    favoritesPanel.presetList.Items.Count > 0)
                {
                    favoritesPanel.presetList.SelectedIndex = 0;
                }

                if (favoritesPanel.presetList.SelectedItem != null)
                {
                    // There is no container before the list is generated, or for an item
                    // virtualized out of view.
                    var item = (ListBoxItem)favoritesPanel.presetList.ItemContainerGenerator.ContainerFromIndex(favoritesPanel.presetList.SelectedIndex);
                    if (item != null)
                    {
                        item.Focus();
                    }
                }
            }
        }

        private void favoritesButton_Loaded(object sender, RoutedEventArgs e)
        {
            // The name text is pushed 14 units past the button's measured width so it starts
            // beside the button; for a button 40 wide the left margin is 54.
            if (!Double.IsNaN(favoritesButton.ActualWidth))
            {
                favoriteNameTextBlock.Margin = new Thickness(favoritesButton.ActualWidth + 14, 0, 0, 0);
            }
        }

        /// <summary>
        /// Determine the UI to load
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void switchToLegacyUIButton_Click(object sender, RoutedEventArgs e)
        {
            // Aggregator is assigned only in the constructor from builder.Main, so this check
            // guards against that value being null.
            if (Aggregator != null)
            {
                Aggregator.Service.SwitchToLegacyUI(Application.Current.MainWindow);
            }
        }

        private Visual GetToolTipVisualScope()
        {
            // Defaults to this panel; an open popup's content lives in its own visual tree, which
            // a hit test started from this panel would not reach.
            Visual visualScope = this;

            // determine if using modal dialog
            var element = Keyboard.FocusedElement as DependencyObject;
            DependencyObject root = null;
            // Walking parents from the focused element ends at the root of its visual tree; for
            // popup content that root's logical parent is the Popup.
            while (element != null)
            {
                root = element;
                element = VisualTreeHelper.GetParent(element);
            }
            var popup = root != null ? LogicalTreeHelper.GetParent(root) as Popup : null;
            // Only an open popup replaces the scope, so focus left inside a closed one still
            // yields this panel.
            if (popup != null && popup.IsOpen)
            {
                visualScope = root as Visual;
            }

            return visualScope;
        }

        /// <summary>
        /// Show tool tip on touch screens when fingers are on buttons.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void UserControl_TouchEnter(object sender, TouchEventArgs e)
        {
            // A new touch cancels any pending show and closes any open custom tooltip before it
            // looks for a new target.
            if (ShowToolTipTimer.IsEnabled)
            {
                ShowToolTipTimer.Stop();
            }

            if (HideToolTipTimer.IsEnabled)
            {
                HideToolTip();
            }

            // Cleared so a target from an earlier touch is never shown when this hit test finds
            // nothing.
            _toolTipTarget = null;

            _startPos = e.GetTouchPoint(this).Position;
            var visualScope = GetToolTipVisualScope();

            // hit test

            var parameters = new PointHitTestParameters(e.GetTouchPoint(visualScope as IInputElement).Position);
            // Hits arrive from the topmost visual down; the callback walks each hit's ancestors to
            // find the nearest element with a usable tooltip.
            VisualTreeHelper.HitTest(
                visualScope,
                null,
                (result) =>
                {
                    for (var node = result.VisualHit; node != null; node = VisualTreeHelper.GetParent(node))
                    {
                        // A hit on the dimming rectangle or anything inside it moves on to the
                        // next hit below, so the overlay does not block tooltips for what lies
                        // under it.
                        if (object.Equals(dimmingRect, node))
                        {
                            return HitTestResultBehavior.Continue;
                        }

                        var element = node as FrameworkElement;
                        if (element != null && element.ToolTip != null)
                        {
                            // An invisible tooltip owner sends the test to the next hit instead of
                            // checking its own ancestors.
                            if (!element.IsVisible)
                            {
                                return HitTestResultBehavior.Continue;
                            }

                            if (ToolTipService.GetIsEnabled(element))
                            {
                                // Disabled elements qualify only when ShowOnDisabled is set, which
                                // is why the tooltip setups in this panel set it on the elements
                                // they give tooltips.
                                if (element.IsEnabled || ToolTipService.GetShowOnDisabled(element))
                                {
                                    _toolTipTarget = element;
                                    return HitTestResultBehavior.Stop;
                                }
                            }
                        }
                    }
                    // If no ancestor of this hit qualifies, the test stops, so only the first
                    // non-dimming hit and its ancestors are examined.
                    return HitTestResultBehavior.Stop;
                },
                parameters);

            if (_toolTipTarget != null)
            {
                // The target's own Bubble tooltip is hidden while the finger is down;
                // UserControl_TouchLeave makes it visible again.
                var bubble = _toolTipTarget.ToolTip as Bubble;
                if (bubble != null)
                {
                    bubble.Visibility = Visibility.Hidden;
                }
                ShowToolTipTimer.Start();
            }
        }

        private void UserControl_TouchLeave(object sender, TouchEventArgs e)
        {
            // Lifting the finger before 400 ms cancels the tooltip; a bubble already shown stays
            // until its hide timer, a drag or the next touch closes it.
            ShowToolTipTimer.Stop();

            if (_toolTipTarget != null)
            {
                var bubble = _toolTipTarget.ToolTip as Bubble;
                if (bubble != null)
                {
                    bubble.Visibility = Visibility.Visible;
                }
                ToolTipService.SetIsEnabled(_toolTipTarget, true);
            }
        }

        private void UserControl_PreviewTouchMove(object sender, TouchEventArgs e)
        {
            var pos = e.GetTouchPoint(this).Position;
            // Moving more than 10 units on either axis from the touch-down point counts as a drag:
            // it cancels a pending tooltip and hides an open one. For example, a start of (100,100) and a move to (105,112)
            // gives a Y distance of 12, which hides it.
            if ((Math.Abs(_startPos.X - pos.X) > 10.0)
                || (Math.Abs(_startPos.Y - pos.Y) > 10.0))
            {
                ShowToolTipTimer.Stop();
                HideToolTip();
            }
        }

        private void HideToolTipTimer_Tick(object sender, EventArgs e)
        {
            HideToolTip();
        }

        private void ShowToolTipTimer_Tick(object sender, EventArgs e)
        {
            // Stopped on its first tick, so each touch shows at most one tooltip.
            ShowToolTipTimer.Stop();

            object content = null;
            // Content is taken only when the target's ToolTip is a ToolTip instance; otherwise it
            // stays null and ShowCustomToolTip returns without showing anything.
            var originalToolTip = _toolTipTarget.ToolTip as ToolTip;
            if (originalToolTip != null)
            {
                content = originalToolTip.Content;
            }

            ShowCustomToolTip(_toolTipTarget, content);
        }

        private void ShowCustomToolTip(FrameworkElement target, object content)
        {
            if (content == null)
            {
                return;
            }

            // Any open bubble is closed first so that only one custom tooltip is open at a time.
            if (_currentToolTip != null)
            {
                HideToolTip();
            }

            // The bubble sits at the bottom left of the target, or of this panel when the target
            // is null.
            _currentToolTip = new Bubble
            {
                Content = content,
                PlacementTarget = target ?? this,
                BubblePlacement = BubblePlacements.BottomLeft,
            };

            _currentToolTip.IsOpen = true;
            // HideToolTip has already stopped any earlier bubble's timer, so each new bubble gets
            // its full 5 seconds.
            HideToolTipTimer.Start();
        }

        private void HideToolTip()
        {
            // Calling this with nothing open only stops the timer; _currentToolTip is set to null
            // so the next show starts fresh.
            HideToolTipTimer.Stop();
            if (_currentToolTip != null)
            {
                _currentToolTip.IsOpen = false;
                _currentToolTip = null;
            }
        }

        /// <summary>
        /// (The mouse version) Exit help mode if not event is not handled.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void UserControl_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Controls such as buttons mark mouse-down as handled, so only clicks on areas that
            // handle nothing leave help mode.
            if (!e.Handled && Aggregator.Service.IsInHelpMode)
            {
                Aggregator.Service.ExitHelpMode();
            }
        }

        /// <summary>
        /// Save preset changes.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void saveButton_Click(object sender, RoutedEventArgs e)
        {
            // With no selected preset the click does nothing.
            var preset = favoritesPanel.SelectedPreset;
            if (preset != null)
            {
                // The main service's current options are written into the selected preset through
                // that preset's own aggregator and saved, then the list is refreshed to show the
                // change.
                var featureOptions = Aggregator.Service.GetFeatureOptions();
                var presetBuilder = builder.GetForPreset(preset.Name);
                presetBuilder.Service.UpdateOptions(preset.GetPresetItem(), featureOptions);
                presetBuilder.PresetManager.Save();
                favoritesPanel.UpdateList();
            }
        }
    }
}
