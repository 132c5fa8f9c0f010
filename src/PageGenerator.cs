/*
 * Builds the WPF controls for printer-settings pages from a FeatureTree of pages, groups, features
 * and buttons, and binds each control to the matching FeatureOptionInfo from an option list.
 * GenerateMainTab walks UIAdvancedPropertiesPage pages and lays their groups and features into a
 * vertical panel using the compact main-tab controls. GenerateButtonsInToolbarForRightSide returns
 * a toggle button whose first click builds a DetailsContainer of detail pages, with features
 * shared by every detail page pulled out into a common area. Each feature's control is picked by
 * comparing its Id with a capability name from the service or with a fixed string, and nothing is
 * built when the service reports that capability disabled. State kept on the instance (the
 * page-to-panel map, the eco previews, EcoDetailsButton and the cached about info) carries over
 * between calls, so the order of calls matters.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media.Effects;
using TouchBasedUI.Common;
using TouchBasedUI.Common.Services;
using System.Windows.Automation;
using System.Windows.Documents;
using TouchBasedUI.Common.Converters;
using TouchBasedUI.Virtual;

namespace TouchBasedUI
{
    /// <summary>
    /// One instance holds one builder, tree and option list for its lifetime. PageToDetailItemMap,
    /// ecoPreviews, EcoDetailsButton and the about-info caches fill as pages are generated and are
    /// never cleared by this class.
    /// </summary>
    public class PageGenerator
    {
        private const string MainPageName = "General";
        private const string DetailPageName = "DetailSettings";

        /// <summary>
        /// Pairs the capability that must be enabled with a factory that builds the popup window
        /// from an aggregator. CreateButton checks the capability before it offers the button, and
        /// it calls Creator again on every click, so each click gets a new window.
        /// </summary>
        private class PopupCreator
        {
            public CapabilityType CapType;
            public Func<ServiceAggregator, PopupWindow> Creator;

            public PopupCreator(CapabilityType capType, Func<ServiceAggregator, PopupWindow> creator)
            {
                CapType = capType;
                Creator = creator;
            }
        }

        /// <summary>
        /// Keyed by the Name of a button item in the page tree. CreateButton returns no control for
        /// any button name missing from this table. The single entry makes
        /// "AdvancedColorSettingsButton" open a ColorPopup, and only while the ftAdjustment
        /// capability is enabled.
        /// </summary>
        private static readonly Dictionary<string, PopupCreator> popupCreators = new Dictionary<string, PopupCreator>
                                                                                      {
                                                                                          {"AdvancedColorSettingsButton", new PopupCreator(CapabilityType.ftAdjustment, aggregator => new ColorPopup(aggregator))},
                                                                                      };

        /// <summary>
        /// All three arguments are required. featureTree is the full page tree that every page
        /// lookup by Id or Name searches.
        /// </summary>
        public PageGenerator(AggregatorBuilder builder, FeatureTree featureTree, List<FeatureOptionInfo> opts)
        {
            if (builder == null)
            {
                throw new ArgumentNullException("builder");
            }

            if (featureTree == null)
            {
                throw new ArgumentNullException("featureTree");
            }

            if (opts == null)
            {
                throw new ArgumentNullException("opts");
            }

            this.builder = builder;
            this.opts = opts;
            this.featureTree = featureTree;
        }

        /// <summary>
        /// Uses the tree and options stored by the constructor together with builder.Main. The
        /// returned panel has already been added to parent, so the caller must not add it a second
        /// time.
        /// </summary>
        public FrameworkElement GenerateMainTab(Panel parent)
        {
            return GenerateMainTab(parent, featureTree, opts, builder.Main);
        }

        /// <summary>
        /// Returns a button that opens the about window, or null when tab has no "AboutButton"
        /// with a popup Id or when featureTree has no page with that Id. A new window is built on every
        /// click.
        /// </summary>
        public Button GenerateButtonsInToolbarAbout(FeatureTree tab)
        {
            // PupUp holds the Id of the page that the button opens, so a button with a blank PupUp
            // cannot open anything and is left out before the name is matched.
            var btns = tab.Items.Where(el => el.Type == PageItemType.Button && !String.IsNullOrWhiteSpace(el.PupUp)).ToList();

            // When several items share the name "AboutButton", FirstOrDefault takes the first one
            // in tab order.
            var btnAbout = btns.FirstOrDefault(EL => EL.Name == "AboutButton");

            if (btnAbout != null)
            {
                {
                    // The target page is looked up among the top-level items of the stored
                    // featureTree, not of tab, so tab only has to carry the button item.
                    var aboutPage = featureTree.Items.FirstOrDefault(el => el.Id == btnAbout.PupUp);

                    if (aboutPage != null)
                    {
                        // The button gets no content here. Its look and its placement are left to
                        // the caller.
                        var btn = new Button();

                        // The window is built again on each click, but CreateAboutPage caches the
                        // logo and service info in fields, so only the first click loads them.
                        // ShowDialog blocks until the window closes, and then the F1 handler is
                        // removed from that window.
                        btn.Click += (s, arg) =>
                                         {
                                             var aboutWindow = CreateAboutPage(aboutPage, builder.Main);
                                             aboutWindow.Owner = Application.Current.MainWindow;
                                             aboutWindow.KeyDown += popup_KeyDown;
                                             aboutWindow.ShowDialog();
                                             aboutWindow.KeyDown -= popup_KeyDown;
                                         };
                        return btn;
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Returns at most one entry. The result is empty when tab has no "DetailSettingsButton"
        /// with a popup Id, or when featureTree has no page with that Id.
        /// </summary>
        public Dictionary<Button, DetailsContainer> GenerateButtonsInToolbarForRightSide
            (FeatureTree root, FeatureTree tab, List<FeatureOptionInfo> opts,
             Action<Button, DetailsContainer> inserter)
        {
            // Remains empty when either lookup below fails, so callers can test Count rather than
            // null.
            var mapping = new Dictionary<Button, DetailsContainer>();

            var btns = tab.Items.Where(el => el.Type == PageItemType.Button && !String.IsNullOrWhiteSpace(el.PupUp)).ToList();

            var btnDetals = btns.FirstOrDefault(EL => EL.Name == "DetailSettingsButton");

            if (btnDetals != null)
            {
                {
                    // Like the about page, the detail page is found in the stored featureTree by
                    // the button's PupUp Id.
                    var detailSettingsPage = featureTree.Items.FirstOrDefault(el => el.Id == btnDetals.PupUp);
                    if (detailSettingsPage != null)
                    {
                        // Captured by both click handlers. It stays null until the first click,
                        // when getDetailsContainer builds the container and stores it here, so the
                        // toggle button and EcoDetailsButton share a single instance and the
                        // detail pages are generated only once for each call of this method.
                        DetailsContainer detailsContainer = null;

                        Func<DetailsContainer> getDetailsContainer =
                            () =>
                            detailsContainer ??
                            (detailsContainer = GeneratePagesForDetails(root, detailSettingsPage, opts, contentControl => inserter(null, contentControl)));

                        var detailsBtn = new Button();
                        
                        // Runs right away, before any detail page exists, so the button can be
                        // shown without the cost of building the details.
                        inserter(detailsBtn, null);
                        
                        detailsBtn.Click += (s, arg) =>
                                     {
                                         var dc = getDetailsContainer();

                                         if (dc == null) return;

                                         // Each click flips visibility. The first click builds the
                                         // container and then flips it, so the result depends on
                                         // the container's initial Visible value.
                                         dc.Visible = !dc.Visible;
                                     };


                        // CreateFeatureMain replaces EcoDetailsButton with a new button when it
                        // builds the eco simulator preview and hands that button to the preview.
                        // This line keeps an existing button and attaches the handler to it, so
                        // the main tab must be generated before this method for the preview's
                        // button to get the handler. Every call of this method adds one more Click
                        // handler.
                        EcoDetailsButton = EcoDetailsButton ?? new Button();

                        EcoDetailsButton.Click += (s, arg) =>
                        {
                            var dc = getDetailsContainer();
                            // PageToDetailItemMap is filled while the container is built, and that
                            // is why getDetailsContainer runs first. When no detail page has the
                            // Id "Eco", FirstOrDefault yields a default pair and SetSelectedItem
                            // receives a null item.
                            var ecoPage = PageToDetailItemMap.FirstOrDefault(el => el.Key.Id == "Eco");

                            if (dc != null)
                                dc.SetSelectedItem(ecoPage.Value);
                        }; 
                        mapping.Add(detailsBtn, detailsContainer);
                    }
                }
            }

            return mapping;
        }

        /// <summary>
        /// The container is handed to inserter before it has any items, so the caller can place it
        /// in the layout first. It is filled at the end with SetItems, which receives the page
        /// panels and the common controls as two separate lists.
        /// </summary>
        DetailsContainer GeneratePagesForDetails(FeatureTree root, FeatureTree detailSettingsPage, List<FeatureOptionInfo> opts, Action<DetailsContainer> inserter)
        {

            var title = builder.Main.LangService.GetLocalizedString(detailSettingsPage.Id, detailSettingsPage.Name);

            var detailsContainer = new DetailsContainer(title);

            inserter(detailsContainer);

            // Pages are taken from the whole featureTree, not from detailSettingsPage. A page is
            // kept when its Name equals the Id of an item listed under the detail page, and the
            // result follows the order of featureTree, not of detailSettingsPage.
            var pages = featureTree.Items.Where(el => (el.Type == PageItemType.Page || el.Type == PageItemType.UIAdvancedPropertiesPage) &&
                                              detailSettingsPage.Items.Select(e2 => e2.Id).Contains(el.Name)).ToList();

            var commonFeatures = new List<FeatureTree>();

            // With a single page there is nothing to compare, so every feature stays on its page.
            // A Feature item of the first page is common when every other page also has a Feature
            // item with the same Id, ignoring case. Example: pages A {Copies, Duplex} and B
            // {copies, Quality} give Copies as the only common feature, and it is built once
            // rather than on both pages.
            if (pages.Count > 1)
            {
                var detailMain = pages.First();

                var otherPages = pages.Skip(1);

                foreach (FeatureTree feature in detailMain.Items)
                {
                    if (feature.Type == PageItemType.Feature)
                    {
                        // Only the first page's features are candidates. A feature that every page
                        // except the first one has is not treated as common.
                        if (otherPages.All(el => el.Items.Any(ee => String.Equals(ee.Id, feature.Id, StringComparison.OrdinalIgnoreCase) && ee.Type == PageItemType.Feature)))
                            commonFeatures.Add(feature);
                    }

                }
            }

            var commonControls = new List<object>();

            // Common features are built once, in the details style, and GeneratePageForDetails
            // then leaves them off every page.
            foreach (FeatureTree feature in commonFeatures)
            {
                CreateFeature(commonControls, feature, opts, builder.Main, builder, true);
            }

  
            var pageControls = new List<object>();

            foreach (FeatureTree page in pages)
            {
                // Each page panel is added to pageControls inside GeneratePageForDetails. The
                // returned panel is not needed here.
                GeneratePageForDetails(pageControls, root, page, opts, commonFeatures);
            }

            // The casts hold because pageControls only gets StackPanels and CreateFeature only
            // adds FrameworkElements.
            detailsContainer.SetItems(pageControls.Select(el => (FrameworkElement)el).ToList(), commonControls.Select(el => (FrameworkElement)el).ToList());

            return detailsContainer;
        }

        /// <summary>
        /// The panel is added to parentList before it is filled, which keeps pages in featureTree
        /// order. Its Tag holds the localized title, which the container can use as the page
        /// caption. Only Feature and Button items are built, so groups and any other item types on
        /// a detail page are skipped.
        /// </summary>
        UIElement GeneratePageForDetails(IList parentList, FeatureTree root, FeatureTree page, List<FeatureOptionInfo> opts, List<FeatureTree> exceptionFeatures)
        {
            var title = builder.Main.LangService.GetLocalizedString(page.Id, page.Name);

            var parent = new StackPanel() {Tag = title};

            parentList.Add(parent);

            var pageItems = page.Items;

            if (exceptionFeatures != null)
                pageItems = pageItems.Where(el => el.Type != PageItemType.Feature || exceptionFeatures.All(ee => !String.Equals(el.Id, ee.Id, StringComparison.OrdinalIgnoreCase))).ToList();

            foreach (FeatureTree item in pageItems)
            {
                switch (item.Type)
                {
                    case PageItemType.Feature:
                        CreateFeature(parent.Children, item, opts, builder.Main, builder, true);
                        break;
                    case PageItemType.Button:
                        var btn = CreateButton(root, page, item, builder.Main, builder);
                        // CreateButton returns null for unknown button names and for disabled
                        // capabilities, and such buttons are simply left out.
                        if (btn != null) parent.Children.Add(btn);
                        break;
                }
            }

            // Dictionary.Add throws ArgumentException when the key is already present, so the same
            // page object can be registered only once per generator instance.
            PageToDetailItemMap.Add(page, parent);

            return parent;
        }


        /// <summary>
        /// Maps each generated detail page to its panel. The eco handler in
        /// GenerateButtonsInToolbarForRightSide reads it to select the page with Id "Eco".
        /// </summary>
        Dictionary<FeatureTree, UIElement> PageToDetailItemMap = new Dictionary<FeatureTree, UIElement>();

        /// <summary>
        /// Created either by CreateFeatureMain for the eco simulator or by
        /// GenerateButtonsInToolbarForRightSide, whichever runs first. Only the latter attaches the
        /// handler that opens the Eco detail page.
        /// </summary>
        public Button EcoDetailsButton;

        /// <summary>
        /// Eco simulator previews are not placed in the main panel. CreateFeatureMain yields
        /// nothing for that feature and only collects the preview here.
        /// </summary>
        List<FrameworkElement> ecoPreviews = new List<FrameworkElement>();

        /// <summary>
        /// Returns the live list, so previews created by later generation calls show up in it too.
        /// </summary>
        public List<FrameworkElement> GetEcoPreviw()
        {
            return ecoPreviews;
        }

        /// <summary>
        /// Only pages of type UIAdvancedPropertiesPage contribute, and inside them only Group and
        /// Feature items are built, so every other page type and item type is ignored. The
        /// container is added to parent before it is filled.
        /// </summary>
        FrameworkElement GenerateMainTab(Panel parent, FeatureTree pages, List<FeatureOptionInfo> opts, ServiceAggregator aggregator)
        {
            var spContainer = new StackPanel();

            spContainer.Margin = new Thickness(30, 31, 0, 0);

            spContainer.Orientation = Orientation.Vertical;

            parent.Children.Add(spContainer);

            bool hasFeatures;

            foreach (FeatureTree page in pages.Items)
            {
                hasFeatures = false;

                if (page.Type == PageItemType.UIAdvancedPropertiesPage)
                {
                    foreach (FeatureTree item in page.Items)
                    {
                        switch (item.Type)
                        {
                            case PageItemType.Group:
                                // The page is passed down so that a group label can be localized
                                // under the page's Id when the group has no OriginalPageId.
                                CreateGroup(spContainer, page, item, opts, aggregator, builder, ref hasFeatures);
                                break;
                            case PageItemType.Feature:

                                // Controls built from top-level features go straight into the
                                // vertical container. Unlike group members, they get no margin
                                // adjustment.
                                if (CreateFeature(spContainer.Children, item, opts, aggregator, builder).Count > 0)
                                    hasFeatures = true;

                                break;

                        }
                    }
                }
            }


            return spContainer;
        }

        /// <summary>
        /// Each group becomes a DockPanel that is added to parent before its children, and a nested
        /// group becomes a DockPanel inside it. The label comes first when the group has a
        /// non-blank name. On the main tab its width comes from the resource "MainPanelLabelWidth",
        /// while details pages leave it free. hasFeatures is set to true when this group or any
        /// nested group produced at least one feature control.
        /// </summary>
        UIElement CreateGroup(Panel parent, FeatureTree page, FeatureTree grp, List<FeatureOptionInfo> opts,
                              ServiceAggregator aggregator,
                              AggregatorBuilder builder, ref bool hasFeatures, bool isDetails = false)
        {
            var dp = new DockPanel();

            dp.Margin = new Thickness(0, 0, 0, 15);

            parent.Children.Add(dp);

            if (!String.IsNullOrWhiteSpace(grp.Name))
            {
                // OriginalPageId takes priority so that a group can keep the localization key of
                // the page it came from.
                var id = grp.OriginalPageId ?? page.Id;

                var str = aggregator.LangService.GetLocalizedString(id, grp.Name);

                var label = new EcoTextBlock() {Text = str};

                if (!isDetails)
                    label.SetResourceReference(FrameworkElement.WidthProperty, "MainPanelLabelWidth");

                dp.Children.Add(label);
            }

            foreach (FeatureTree item in grp.Items)
            {
                switch (item.Type)
                {
                    case PageItemType.Group:
                        CreateGroup(dp, page, item, opts, aggregator, builder, ref hasFeatures, isDetails);
                        break;
                    case PageItemType.Feature:

                        var features = CreateFeature(dp.Children, item, opts, aggregator, builder, isDetails);

                        // The null check is a guard only: CreateFeature returns the result of
                        // ToList.
                        if (features != null && features.Count > 0)
                        {
                            hasFeatures = true;

                            foreach (FrameworkElement feature in features)
                            {
                                // Gives each feature control a right gap of 25, which the step
                                // after the loop overrides for the last child.
                                feature.Margin = new Thickness(0, 0, 25, 0);
                            }
                        }
                        break;

                }
            }

            // The last child gets a right margin of 5 whatever it is: a feature, a nested group,
            // or the label when the group built no controls. Example: a label and two features end
            // with the label unchanged, the first feature at 25 and the second at 5.
            if (dp.Children.Count > 0)
            {
                ((FrameworkElement)dp.Children[dp.Children.Count - 1]).Margin = new Thickness(0, 0, 5, 0);
            }

            return dp;
        }

        /// <summary>
        /// Both factories are iterator methods, so nothing is built until ToList runs. ToList runs
        /// them once, so the same instances are added to parentList and returned, in the order they
        /// were yielded. The list is empty when the capability is disabled or no branch matches the
        /// feature Id.
        /// </summary>
        List<FrameworkElement> CreateFeature(IList parentList, FeatureTree feature, List<FeatureOptionInfo> opts, ServiceAggregator aggregator, AggregatorBuilder builder, bool isDetails = false)
        {
            var lazyFeatures = isDetails
                ? CreateDetailsFeature(feature, opts, aggregator, builder)
                : CreateFeatureMain(feature, opts, aggregator, builder);

            var features = lazyFeatures.ToList();

            foreach (FrameworkElement element in features)
            {
                parentList.Add(element);
            }

            return features;
        }



        /// <summary>
        /// Builds the compact main-tab control for one feature. Branches are tried in order and the
        /// first matching Id wins. Some compare against capability names from the service and
        /// others against fixed strings such as "Quality". A branch that reads its option with
        /// First throws InvalidOperationException when the option is missing from opts, while a
        /// branch that uses FirstOrDefault builds nothing.
        /// </summary>
        IEnumerable<FrameworkElement> CreateFeatureMain(FeatureTree feature, List<FeatureOptionInfo> opts, ServiceAggregator aggregator, AggregatorBuilder builder)
        {
            if (aggregator.Service.IsCapabilityEnabled(feature.Id))
            {
                FrameworkElement res = null;

                // The copy count is an integer range, so it gets a spinner rather than a list.
                if (feature.Id == aggregator.Service.GetFeatureName(CapabilityType.ftCopies))
                {
                    res = new UShortRange((FeatureOptionIntRangeInfo)opts.First(ee => ee.Type == FeatureOptionType.Copies), aggregator, "CopiesSpin");
                }
                else if (feature.Id == aggregator.Service.GetFeatureName(CapabilityType.ftOrientation))
                {
                    var rotateOption = (FeatureOptionSetInfo)opts.FirstOrDefault(ee => ee.Type == FeatureOptionType.OrientationData_wRotate);
                    // With a rotate option, the orientation list box and a rotate checkbox share a
                    // DockPanel. The checkbox is bound to the first value in the rotate option's
                    // Set, so that Set must not be empty. Without a rotate option, only the list
                    // box is built.
                    if (rotateOption != null)
                    {

                        var sp = new DockPanel();
                        sp.Children.Add(new ImagedListBox(opts.First(ee => ee.Type == FeatureOptionType.OrientationData_wOrientation) as FeatureOptionSetInfo, aggregator, string.Empty, string.Empty));
                        var rotateCheck = new CheckBox {Margin = new Thickness(25, 0, 5, 15)};
                        rotateCheck.SetContent(rotateOption, aggregator, rotateOption.Set[0], string.Empty);
                        sp.Children.Add(rotateCheck);

                        res = sp;
                    }
                    else
                        res = new ImagedListBox(opts.First(ee => ee.Type == FeatureOptionType.OrientationData_wOrientation) as FeatureOptionSetInfo, aggregator, string.Empty, string.Empty);
                }
                else if (feature.Id == "Quality")
                {
                    res = new EcoComboBox();
                    ((EcoComboBox)res).SetContent(opts.First(ee => ee.Type == FeatureOptionType.QualityData_wQuality) as FeatureOptionSetInfo, aggregator, string.Empty, string.Empty);
                }
                else if (feature.Id == "PaperSize")
                {
                    res = new EcoComboBox();
                    ((EcoComboBox)res).SetContent(opts.First(ee => ee.Type == FeatureOptionType.PaperSizeData_wPaperSize) as FeatureOptionSetInfo, aggregator, "PaperSizeCombo", "SizeStatic");
                }
                else if (feature.Id == aggregator.Service.GetFeatureName(CapabilityType.ftCollate))
                {
                    res = new CheckBox();
                    ((CheckBox)res).SetContent(opts.First(ee => ee.Type == FeatureOptionType.Collate), aggregator, string.Empty);
                }
                else if (feature.Id == aggregator.Service.GetFeatureName(CapabilityType.ftBlackOptimizationEx))
                {
                    // The option is read with First, so a missing option throws before the null
                    // check. The null check only catches an option that is not a
                    // FeatureOptionSetInfo.
                    var option = opts.First(ee => ee.Type == FeatureOptionType.BlackOptimizationEx) as FeatureOptionSetInfo;
                    if (option != null)
                    {
                        // An empty Set, or a Set equal to the ushort list {1, 0} according to
                        // Helpers.IsCollectionsEquals, is shown as a checkbox. Any other Set is
                        // shown as a combo box.
                        if (option.Set.Count == 0 || Helpers.IsCollectionsEquals(option.Set, new List<object> { (ushort)1, (ushort)0 }))
                        {
                            res = new CheckBox();
                            ((CheckBox)res).SetContent(option, aggregator, String.Empty);
                        }
                        else
                        {
                            res = new EcoComboBox();
                            ((EcoComboBox)res).SetContent(option, aggregator, String.Empty, String.Empty);
                        }
                    }
                }
                else if (feature.Id == aggregator.Service.GetFeatureName(CapabilityType.ftDuplex))
                {
                    var duplexOption = opts.FirstOrDefault(ee => ee.Type == FeatureOptionType.DuplexData_wDuplex) as FeatureOptionSetInfo;
                    // A missing duplex option builds nothing, but once it is present the
                    // orientation option is also required, because the image source reads it with
                    // First.
                    if (duplexOption != null)
                    {
                        var imageSource = new DuplexImageSource(duplexOption,
                                                        aggregator.BatchUpdate,
                                                        aggregator.Service,
                                                        aggregator.ConstraintService,
                                                        aggregator.LangService,
              (FeatureOptionSetInfo)opts.First(ee => ee.Type == FeatureOptionType.OrientationData_wOrientation),
                                                        false
                            );

                        res = new ImagedListBox(duplexOption, aggregator, string.Empty, string.Empty, imageSource) { EcoPosition = EcoTextBlock.EcoPositions.Top };
                    }
                }
                else if (feature.Id == aggregator.Service.GetFeatureName(CapabilityType.ftDuplexManual))
                {
                    // Same construction as the regular duplex branch, but bound to the
                    // manual-duplex option.
                    var duplexOption = opts.FirstOrDefault(ee => ee.Type == FeatureOptionType.DuplexManualData_wDuplex) as FeatureOptionSetInfo;
                    if (duplexOption != null)
                    {
                        var imageSource = new DuplexImageSource(duplexOption,
                                                        aggregator.BatchUpdate,
                                                        aggregator.Service,
                                                        aggregator.ConstraintService,
                                                        aggregator.LangService,
              (FeatureOptionSetInfo)opts.First(ee => ee.Type == FeatureOptionType.OrientationData_wOrientation),
                                                        false
                            );

                        res = new ImagedListBox(duplexOption, aggregator, string.Empty, string.Empty, imageSource) { EcoPosition = EcoTextBlock.EcoPositions.Top };
                    }

                }
                else if (feature.Id == aggregator.Service.GetFeatureName(CapabilityType.ftColorMode))
                {
                    var colorModeOption = opts.FirstOrDefault(ee => ee.Type == FeatureOptionType.ColorModeData_wColorMode) as FeatureOptionSetInfo;

                    // The color-mode list box is built only when its option exists. The
                    // black-optimization checkbox is added next to it only when that option exists
                    // and the ctBlackOptimization capability is enabled, and in that case the
                    // DockPanel replaces the list box as the result.
                    if (colorModeOption != null)
                    {
                        var imageSource = new ColorModeImageSource(colorModeOption,
                                                           aggregator.BatchUpdate,
                                                           aggregator.Service,
                                                           (FeatureOptionSetInfo)opts.First(ee => ee.Type == FeatureOptionType.OrientationData_wOrientation),
                                                           aggregator.LangService);

                        var listBox = new ImagedListBox(colorModeOption, aggregator, string.Empty, string.Empty, imageSource) { EcoPosition = EcoTextBlock.EcoPositions.Top };
                        res = listBox;
                        var blackOptimization = opts.FirstOrDefault(ee => ee.Type == FeatureOptionType.ColorModeData_bBlackOptimization) as FeatureOptionSetInfo;
                        if (blackOptimization != null)
                        {
                            if (aggregator.Service.IsCapabilityEnabled(aggregator.Service.GetFeatureName(CapabilityType.ctBlackOptimization)))
                            {
                                var sp = new DockPanel();
                                sp.Children.Add(res);
                                var blOpt = new CheckBox { Margin = new Thickness(25, 0, 5, 15) };
                                // The checkbox is bound to the first value in the
                                // black-optimization option's Set.
                                blOpt.SetContent(blackOptimization, aggregator, blackOptimization.Set[0], string.Empty, true);
                                // The checkbox's enabled state follows the list box's selection
                                // from then on. It changes only when the selection changes.
                                listBox.cbContent.SelectionChanged += (o, e) =>
                                {
                                    var list = o as ListBox;
                                    if (list != null)
                                    {
                                        // A Ctrl+click clears the list's selection.
                                        var pos = list.SelectedValue as ushort?;

                                        // A nullable ushort compared with 1: a selected value of 1
                                        // enables the checkbox, while 0, any other value or a
                                        // cleared selection (null) disables it.
                                        blOpt.IsEnabled = pos == 1;
                                        ToolTipService.SetIsEnabled(blOpt, sp.IsEnabled);
                                    }
                                };

                                sp.Children.Add(blOpt);
                                res = sp;
                            }
                        }
                    }
                }
                else if (feature.Id == "PaperType")
                {
                    // Control names are built from the feature Id, so this branch uses
                    // "PaperTypeCombo" and "PaperTypeStatic". PaperSource, OutputBin and
                    // GrayscaleEnhancement follow the same pattern.
                    res = new EcoComboBox();
                    ((EcoComboBox)res).SetContent(opts.First(ee => ee.Type == FeatureOptionType.PaperType) as FeatureOptionSetInfo, aggregator, String.Format("{0}{1}", feature.Id, "Combo"), String.Format("{0}{1}", feature.Id, "Static"));
                }
                else if (feature.Id == "PaperSource")
                {
                    res = new EcoComboBox();
                    ((EcoComboBox)res).SetContent(opts.First(ee => ee.Type == FeatureOptionType.PaperSource) as FeatureOptionSetInfo, aggregator, String.Format("{0}{1}", feature.Id, "Combo"), String.Format("{0}{1}", feature.Id, "Static"));
                }
                else if (feature.Id == aggregator.Service.GetFeatureName(CapabilityType.ftFineEdgeTrapping))
                {
                    res = new CheckBox();
                    ((CheckBox)res).SetContent(opts.First(ee => ee.Type == FeatureOptionType.FineEdgeTrapping), aggregator, String.Empty);
                }
                else if (feature.Id == aggregator.Service.GetFeatureName(CapabilityType.ftPatternOptimizer))
                {
                    res = new CheckBox();
                    ((CheckBox)res).SetContent(opts.First(ee => ee.Type == FeatureOptionType.PatternOptimizer), aggregator, String.Empty);
                }
                else if (feature.Id == aggregator.Service.GetFeatureName(CapabilityType.ftAllTextBlack))
                {
                    res = new CheckBox();

                    ((CheckBox)res).SetContent(opts.First(ee => ee.Type == FeatureOptionType.AllTextBlack), aggregator, String.Empty);
                }
                else if (feature.Id == aggregator.Service.GetFeatureName(CapabilityType.ftTonerSave))
                {
                    res = new CheckBox();

                    ((CheckBox)res).SetContent(opts.First(ee => ee.Type == FeatureOptionType.TonerSave), aggregator, (ushort)2, (ushort)1, String.Empty);
                }
                else if (feature.Id == aggregator.Service.GetFeatureName(CapabilityType.ftSkipBlankPages))
                {
                    res = new CheckBox();

                    ((CheckBox)res).SetContent(opts.First(ee => ee.Type == FeatureOptionType.SkipBlankPages), aggregator, String.Empty);
                }
                else if (feature.Id == aggregator.Service.GetFeatureName(CapabilityType.ftLayout))
                {
                    // Layout combines twelve options. Duplex is the one fallback: the
                    // manual-duplex option when present, otherwise the regular duplex option, and
                    // null when neither exists. Every other option is read with First and throws
                    // when missing.
                    res = new Layout(
                        (FeatureOptionSetInfo)opts.First(ee => ee.Type == FeatureOptionType.LayoutData_wLayoutMode),
                        (FeatureOptionSetInfo)opts.First(ee => ee.Type == FeatureOptionType.LayoutData_wNupCount),
                        (FeatureOptionSetInfo)opts.First(ee => ee.Type == FeatureOptionType.LayoutData_wNupLayout),
                        (FeatureOptionSetInfo)opts.First(ee => ee.Type == FeatureOptionType.LayoutData_wNupBorder),
                        (FeatureOptionSetInfo)opts.FirstOrDefault(ee => ee.Type == FeatureOptionType.DuplexManualData_wDuplex) ?? (FeatureOptionSetInfo)opts.FirstOrDefault(ee => ee.Type == FeatureOptionType.DuplexData_wDuplex),
                        (FeatureOptionSetInfo)opts.First(ee => ee.Type == FeatureOptionType.OrientationData_wOrientation),
                        (FeatureOptionSetInfo)opts.First(ee => ee.Type == FeatureOptionType.LayoutData_wPosterCount),
                        (FeatureOptionIntRangeInfo)opts.First(ee => ee.Type == FeatureOptionType.LayoutData_wPosterOverlap),
                        (FeatureOptionSetInfo)opts.First(ee => ee.Type == FeatureOptionType.LayoutData_wFoldMethod),
                        (FeatureOptionIntRangeInfo)opts.First(ee => ee.Type == FeatureOptionType.LayoutData_wSheetsPerSet),
                        (FeatureOptionSetInfo)opts.First(ee => ee.Type == FeatureOptionType.BookletFinishing),
                        (FeatureOptionSetInfo)opts.First(ee => ee.Type == FeatureOptionType.LayoutData_bInchUnits),
                        aggregator);
                }
                else if (feature.Id == "OutputBin")
                {
                    res = new EcoComboBox();
                    ((EcoComboBox)res).SetContent(opts.First(ee => ee.Type == FeatureOptionType.OutputBin) as FeatureOptionSetInfo, aggregator, String.Format("{0}{1}", feature.Id, "Combo"), String.Format("{0}{1}", feature.Id, "Static"));

                }
                else if (feature.Id == "DocumentType")
                {
                    res = new EcoComboBox();
                    ((EcoComboBox)res).SetContent(opts.First(ee => ee.Type == FeatureOptionType.DocumentType) as FeatureOptionSetInfo, aggregator, string.Empty, string.Empty);
                }
                else if (feature.Id == aggregator.Service.GetFeatureName(CapabilityType.ftGrayscaleEnhancement))
                {
                    res = new EcoComboBox();
                    ((EcoComboBox)res).SetContent(opts.First(ee => ee.Type == FeatureOptionType.GrayscaleEnhancement) as FeatureOptionSetInfo, aggregator, String.Format("{0}{1}", feature.Id, "Combo"), String.Format("{0}{1}", feature.Id, "Static"));
                }
                else if (feature.Id == aggregator.Service.GetFeatureName(CapabilityType.ftEcoPrintingSimulator))
                {
                    // Builds no control, because res stays null. Each time this branch runs,
                    // EcoDetailsButton is replaced by a new button that is handed to the preview.
                    // Click handlers attached earlier to the previous button stay on that old
                    // button.
                    EcoDetailsButton = new Button();

                    var ecoOptions = aggregator.Service.GetEcoOptions();

                    var wtype = opts.First(ee => ee.Type == FeatureOptionType.EcoPrintingData_wType) as FeatureOptionSetInfo;
                    var wLayoutMode = opts.First(ee => ee.Type == FeatureOptionType.LayoutData_wLayoutMode) as FeatureOptionSetInfo;
                    var wNupCount = opts.First(ee => ee.Type == FeatureOptionType.LayoutData_wNupCount) as FeatureOptionSetInfo;
                    // Duplex is optional here and may reach EcoPreview as null. Every other option
                    // passed to the preview is read with First.
                    var duplex = opts.FirstOrDefault(ee => ee.Type == FeatureOptionType.DuplexData_wDuplex) as FeatureOptionSetInfo;


                    var wColorMode = opts.First(ee => ee.Type == FeatureOptionType.ColorModeData_wColorMode) as FeatureOptionSetInfo;
                    var wTonerSave = opts.First(ee => ee.Type == FeatureOptionType.TonerSave) as FeatureOptionSetInfo;
                    var wPriority = opts.First(ee => ee.Type == FeatureOptionType.QualityData_wQuality) as FeatureOptionSetInfo;

                    var preview = new EcoPreview(ecoOptions, wtype, wLayoutMode, wNupCount, duplex, wColorMode, wTonerSave, wPriority, EcoDetailsButton, aggregator);
                    ecoPreviews.Add(preview);
                }

                else if (feature.Id == aggregator.Service.GetFeatureName(CapabilityType.ftEcoPreview))
                {
                    res = new CheckBox();
                    ((CheckBox)res).SetContent((FeatureOptionSetInfo)opts.First(ee => ee.Type == FeatureOptionType.EcoPreview), aggregator, (ushort)0, string.Empty, false);

                }
                else if (feature.Id == aggregator.Service.GetFeatureName(CapabilityType.ftPhotoQuality))
                {
                    res = new EcoComboBox();
                    ((EcoComboBox)res).SetContent(opts.First(ee => ee.Type == FeatureOptionType.PhotoQuality) as FeatureOptionSetInfo, aggregator, string.Empty, string.Empty);
                }
                else if (feature.Id == aggregator.Service.GetFeatureName(CapabilityType.ftXrayContrastEnhancement))
                {
                    res = new EcoComboBox();
                    ((EcoComboBox)res).SetContent(opts.First(ee => ee.Type == FeatureOptionType.XrayContrastEnhancement) as FeatureOptionSetInfo, aggregator, string.Empty, string.Empty);
                }

                // Yields at most one element. A disabled capability or an unmatched Id yields
                // none.
                if (res != null)
                {
                    yield return res;
                }
            }
        }

        /// <summary>
        /// Builds the detail-page control for one feature. Unlike CreateFeatureMain, it can yield
        /// two elements: Quality yields a combo and then a glossy checkbox, and Watermark with
        /// header/footer enabled yields the combo and then a details button. Orientation, Duplex,
        /// ColorMode, Collate and GrayscaleEnhancement are matched here by fixed strings rather
        /// than by capability names.
        /// </summary>
        IEnumerable<FrameworkElement> CreateDetailsFeature(FeatureTree feature, List<FeatureOptionInfo> opts, ServiceAggregator aggregator, AggregatorBuilder builder)
        {
            if (aggregator.Service.IsCapabilityEnabled(feature.Id))
            {
                FrameworkElement res = null;

                if (feature.Id == aggregator.Service.GetFeatureName(CapabilityType.ftCopies))
                {
                    res = new UShortRange((FeatureOptionIntRangeInfo)opts.First(ee => ee.Type == FeatureOptionType.Copies), aggregator, "CopiesSpin");
                }
                else if (feature.Id == "Orientation")
                {
                    res = new DetailsCombobox((FeatureOptionSetInfo)opts.First(ee => ee.Type == FeatureOptionType.OrientationData_wOrientation),
                                                 aggregator, string.Empty, string.Empty);
                }
                else if (feature.Id == "Quality")
                {
                    // The quality combo is yielded at once. The glossy checkbox is held in res and
                    // yielded at the end, so the combo always comes first.
                    yield return new DetailsCombobox((FeatureOptionSetInfo)opts.First(ee => ee.Type == FeatureOptionType.QualityData_wQuality), aggregator, string.Empty, string.Empty);

                    res = new DetailsCheckBox(opts.First(ee => ee.Type == FeatureOptionType.QualityData_bGlossy), aggregator, "GlossyCheck", "GlossyCheck");
                }
                else if (feature.Id == "PaperSize")
                {
                    var optionInfo = (FeatureOptionSetInfo)opts.First(ee => ee.Type == FeatureOptionType.PaperSizeData_wPaperSize);

                    var combo = new DetailsCombobox(optionInfo,
                                       aggregator, "PaperSizeCombo", "SizeStatic");

                    EventHandler<SelectionChangedEventArgs> handler = (sender, e) =>
                    {
                        // Only the special edit entry is intercepted; choosing any real paper size
                        // passes through. The previous choice is the first removed item, or null
                        // when nothing was selected before.
                        if (Equals(combo.cbContent.SelectedValue, SpecialConstants.PaperSizeCombo_EditItem))
                        {
                            var lastChoice = e.RemovedItems.Cast<object>().FirstOrDefault();
                            combo.cbContent.SelectedItem = lastChoice;

                            var paperSizes = aggregator.Service.GetPaperSizes();

                            var previewOption = (FeatureOptionSetInfo)opts.First(ee => ee.Type == FeatureOptionType.PreviewLayout);

                            var paperSizePopup = new PaperSizePopup(aggregator, previewOption);
                            paperSizePopup.Owner = Application.Current.MainWindow;

                            paperSizePopup.KeyDown += popup_KeyDown;

                            // A null result from ShowDialog counts as cancel, and cancel leaves
                            // the option unchanged. On OK, the option gets the popup's current
                            // paper size, or the service's default paper size when the popup has
                            // no current size. BatchUpdate then pushes the new value with the
                            // combo as the source.
                            if (paperSizePopup.ShowDialog().GetValueOrDefault())
                            {
                                if (paperSizePopup.CurrentPaperSize != null)
                                {
                                    optionInfo.SetValue(paperSizePopup.CurrentPaperSize.Data.wPaperSize);
                                }
                                else
                                {
                                    var paperSizeData = aggregator.Service.GetFeatureData_Default<PaperSizeData>(CapabilityType.ftPaperSize);

                                    optionInfo.SetValue(paperSizeData.wPaperSize);
                                }

                                aggregator.BatchUpdate.Update(combo, optionInfo);
                            }

                            paperSizePopup.KeyDown -= popup_KeyDown;
                        }
                    };


                    // The combo raises this before it writes the choice to the option, so the edit
                    // entry never reaches the settings.
                    combo.PreSelectionChanged += handler;

                    res = combo;

                }
                else if (feature.Id == aggregator.Service.GetFeatureName(CapabilityType.ftBlackOptimizationEx))
                {
                    // This branch reads the option with FirstOrDefault, so a missing option builds
                    // nothing instead of throwing as the main-tab branch does. Checkbox or combo
                    // is chosen by the same Set test, and both use "BlackOptimizationExStatic" as
                    // the static name.
                    var option = opts.FirstOrDefault(ee => ee.Type == FeatureOptionType.BlackOptimizationEx) as FeatureOptionSetInfo;
                    if (option != null)
                    {
                        if (option.Set.Count == 0 || Helpers.IsCollectionsEquals(option.Set, new List<object> { (ushort)1, (ushort)0 }))
                        {
                            res = new DetailsCheckBox(option, aggregator, String.Empty, "BlackOptimizationExStatic");
                        }
                        else
                        {
                            res = new DetailsCombobox(option, aggregator, String.Empty, "BlackOptimizationExStatic");
                        }
                    }
                }
                else if (feature.Id == "Collate")
                {
                    res = new CheckBox();
                    ((CheckBox)res).SetContent(opts.First(ee => ee.Type == FeatureOptionType.Collate), aggregator, string.Empty);
                }
                else if (feature.Id == "Duplex")
                {
                    res = new DetailsCombobox((FeatureOptionSetInfo)opts.First(ee => ee.Type == FeatureOptionType.DuplexData_wDuplex),
                                       aggregator, string.Empty, string.Empty);

                }
                else if (feature.Id == "ColorMode")
                {
                    res = new DetailsCombobox((FeatureOptionSetInfo)opts.First(ee => ee.Type == FeatureOptionType.ColorModeData_wColorMode),
                                       aggregator, string.Empty, string.Empty);
                }
                else if (feature.Id == "PaperType")
                {
                    res = new DetailsCombobox((FeatureOptionSetInfo)opts.First(ee => ee.Type == FeatureOptionType.PaperType), aggregator, String.Format("{0}{1}", feature.Id, "Combo"), String.Format("{0}{1}", feature.Id, "Static"));
                }
                else if (feature.Id == "PaperSource")
                {
                    res = new DetailsCombobox((FeatureOptionSetInfo)opts.First(ee => ee.Type == FeatureOptionType.PaperSource), aggregator, String.Format("{0}{1}", feature.Id, "Combo"), String.Format("{0}{1}", feature.Id, "Static"));
                }
                else if (feature.Id == "GrayscaleEnhancement")
                {
                    res = new DetailsCheckBox(opts.First(ee => ee.Type == FeatureOptionType.GrayscaleEnhancement), aggregator, String.Empty, String.Empty);
                }
                else if (feature.Id == "OutputBin")
                {
                    res = new DetailsCombobox((FeatureOptionSetInfo)opts.First(ee => ee.Type == FeatureOptionType.OutputBin), aggregator, String.Format("{0}{1}", feature.Id, "Combo"), String.Format("{0}{1}", feature.Id, "Static"));
                }
                else if (feature.Id == "DocumentType")
                {
                    res = new DetailsCombobox((FeatureOptionSetInfo)opts.First(ee => ee.Type == FeatureOptionType.DocumentType), aggregator, String.Empty, String.Empty);
                }
                else if (feature.Id == aggregator.Service.GetFeatureName(CapabilityType.ftFineEdgeTrapping))
                {
                    res = new DetailsCheckBox(opts.First(ee => ee.Type == FeatureOptionType.FineEdgeTrapping), aggregator, String.Empty, String.Empty);
                }
                else if (feature.Id == aggregator.Service.GetFeatureName(CapabilityType.ftPatternOptimizer))
                {
                    res = new DetailsCheckBox(opts.First(ee => ee.Type == FeatureOptionType.PatternOptimizer), aggregator, String.Empty, String.Empty);
                }
                else if (feature.Id == aggregator.Service.GetFeatureName(CapabilityType.ftAllTextBlack))
                {
                    res = new DetailsCheckBox(opts.First(ee => ee.Type == FeatureOptionType.AllTextBlack), aggregator, String.Empty, String.Empty);
                }
                else if (feature.Id == aggregator.Service.GetFeatureName(CapabilityType.ftTonerSave))
                {
                    // Passes the same two ushort values, 2 and 1, as the main-tab toner-save
                    // checkbox.
                    res = new DetailsCheckBox(opts.First(ee => ee.Type == FeatureOptionType.TonerSave), aggregator, (ushort)2, (ushort)1, String.Empty, String.Empty);
                }
                else if (feature.Id == aggregator.Service.GetFeatureName(CapabilityType.ftSkipBlankPages))
                {
                    res = new DetailsCheckBox(opts.First(ee => ee.Type == FeatureOptionType.SkipBlankPages), aggregator, String.Empty, String.Empty);
                }
                else if (feature.Id == aggregator.Service.GetFeatureName(CapabilityType.ftFineEdge))
                {
                    // Fine edge, fine trapping and darken text become sliders over their option
                    // Set, not combo boxes.
                    res = new DetailsSlider((FeatureOptionSetInfo)(opts.First(ee => ee.Type == FeatureOptionType.FineEdge)), aggregator, String.Empty, String.Empty);
                }
                else if (feature.Id == aggregator.Service.GetFeatureName(CapabilityType.ftFineTrapping))
                {
                    res = new DetailsSlider((FeatureOptionSetInfo)(opts.First(ee => ee.Type == FeatureOptionType.FineTrapping)), aggregator, String.Empty, String.Empty);
                }
                else if (feature.Id == aggregator.Service.GetFeatureName(CapabilityType.ftRasterCompression))
                {
                    // Uses the fixed names "LevelCombo" and "LevelStatic" instead of names derived
                    // from the feature Id.
                    res = new DetailsCombobox((FeatureOptionSetInfo)(opts.First(ee => ee.Type == FeatureOptionType.RasterCompression)), aggregator, "LevelCombo", "LevelStatic");
                }
                else if (feature.Id == aggregator.Service.GetFeatureName(CapabilityType.ftDarkenText))
                {
                    res = new DetailsSlider((FeatureOptionSetInfo)(opts.First(ee => ee.Type == FeatureOptionType.DarkenText)), aggregator, String.Empty, String.Empty);
                }
                else if (feature.Id == aggregator.Service.GetFeatureName(CapabilityType.ftEcoPrintingConfirm))
                {
                    res = new DetailsCheckBox(opts.First(ee => ee.Type == FeatureOptionType.EcoPrintingConfirm), aggregator, string.Empty, string.Empty);
                }
                else if (feature.Id == aggregator.Service.GetFeatureName(CapabilityType.ftEco))
                {
                    // The eco feature is a composite DetailsEcoContainer made of the eco type, a
                    // duplex list, a layout, a color list, skip-blank and toner-save checkboxes,
                    // and a password button. Button texts come from the language service's
                    // password strings.
                    DetailsButton pwdButton;
                    var strs = aggregator.LangService.GetAfonPassworEnterStrings();
                    pwdButton = new DetailsButton();
                    pwdButton.tbName.Text = strs.PwdBtnTitle;
                    pwdButton.button.Content = strs.PwdBtnText;
                    var pwdopt = opts.First(ee => ee.Type == FeatureOptionType.EcoPrintingData_szPassword);
                    // The password button is still built and passed to the container when hidden,
                    // so the container always receives a button.
                    if (!pwdopt.IsVisible)
                    {
                        pwdButton.Visibility = Visibility.Collapsed;
                    }

                    // Opens a new modal password popup on each click, bound to the password
                    // option, with F1 help active while it is open.
                    RoutedEventHandler pwdHandler
                        = (sender, e) =>
                          {
                              EcoAfonPasswordPopup popup = new EcoAfonPasswordPopup(pwdopt, strs, aggregator);
                              popup.Owner = Application.Current.MainWindow;
                              popup.KeyDown += popup_KeyDown;
                              popup.ShowDialog();
                              popup.KeyDown -= popup_KeyDown;

                          };

                    pwdButton.button.Click += pwdHandler;


                    // Read with FirstOrDefault and passed on as it is. The same option type is
                    // read again with First for wDuplex, which throws InvalidOperationException
                    // when the option is missing.
                    var duplexOpt =
                        opts.FirstOrDefault(ee => ee.Type == FeatureOptionType.EcoPrintingData_Duplex_wDuplex) as
                        FeatureOptionSetInfo;

                    var duplexImages = new DuplexImageSource(duplexOpt,
                                                            aggregator.BatchUpdate,
                                                            aggregator.Service,
                                                            aggregator.ConstraintService,
                                                            aggregator.LangService,
                                                            (FeatureOptionSetInfo)opts.First(ee => ee.Type == FeatureOptionType.OrientationData_wOrientation),
                                                            true);

                    var ecoType = opts.First(ee => ee.Type == FeatureOptionType.EcoPrintingData_wType);

                    var duplex = new DetailsImagedListBox(duplexOpt,
                                                           aggregator,
                                                           "DuplexCombo",
                                                           "Duplex", duplexImages);



                    var wLayoutMode = (FeatureOptionSetInfo)opts.First(ee => ee.Type == FeatureOptionType.EcoPrintingData_Layout_wLayoutMode);
                    var wNupCount = (FeatureOptionSetInfo)opts.First(ee => ee.Type == FeatureOptionType.EcoPrintingData_Layout_wNupCount);
                    var wNupLayout = (FeatureOptionSetInfo)opts.First(ee => ee.Type == FeatureOptionType.EcoPrintingData_Layout_wNupLayout);
                    var wNupBorder = (FeatureOptionSetInfo)opts.First(ee => ee.Type == FeatureOptionType.EcoPrintingData_Layout_wNupBorder);
                    var wDuplex = (FeatureOptionSetInfo)opts.First(ee => ee.Type == FeatureOptionType.EcoPrintingData_Duplex_wDuplex);
                    var wOrientation = (FeatureOptionSetInfo)opts.First(ee => ee.Type == FeatureOptionType.OrientationData_wOrientation);

                    var layout = new DetailsLayout(wLayoutMode, wNupCount, wNupLayout, wNupBorder, wDuplex, wOrientation, aggregator);

                    // No image source is passed, so the color list box gets null in place of one.
                    var ecoColor = new DetailsImagedListBox((FeatureOptionSetInfo)opts.First(ee => ee.Type == FeatureOptionType.EcoPrintingData_wColorMode), aggregator, "ColorModeCombo", "ColorMode", null);
                    var ecoSkipBlanks = new DetailsCheckBox(opts.First(ee => ee.Type == FeatureOptionType.EcoPrintingData_bSkipBlankPages), aggregator, "SkipBlanksCombo", "SkipBlankPages");

                    // The toner-save checkbox uses the same 2 and 1 values as the other toner-save
                    // controls, but it is bound to the eco-specific option.
                    res = new DetailsEcoContainer(ecoType, duplex, layout, ecoColor,
                                                  ecoSkipBlanks,
                                                  new DetailsCheckBox(
                                                      opts.First(ee => ee.Type == FeatureOptionType.EcoPrintingData_wTonerSave), aggregator, (ushort)2, (ushort)1,
                                                      "TonerSaveCombo", "TonerSave"), pwdButton, aggregator);

                }
                else if (feature.Id == aggregator.Service.GetFeatureName(CapabilityType.ftScaling))
                {
                    // Scaling needs four options: the mode, the ratio range, the fit-page paper
                    // size and the general paper size.
                    res = new DetailsScaling((FeatureOptionSetInfo)opts.First(ee => ee.Type == FeatureOptionType.ScalingData_wScalingMode),
                                          (FeatureOptionIntRangeInfo)opts.First(ee => ee.Type == FeatureOptionType.ScalingData_wERRatio),
                                          (FeatureOptionSetInfo)opts.First(ee => ee.Type == FeatureOptionType.ScalingData_FitPage_wPaperSize),
                                          (FeatureOptionSetInfo)opts.First(ee => ee.Type == FeatureOptionType.PaperSizeData_wPaperSize), aggregator);
                }

                else if (feature.Id == aggregator.Service.GetFeatureName(CapabilityType.ftWaterMark))
                {
                    var waterMarkData = (FeatureOptionSetInfo)opts.First(ee => ee.Type == FeatureOptionType.WaterMark_szName);

                    var combo = new DetailsCombobox(waterMarkData, aggregator, "WatermarkCombo", "WatermarkStatic");

                    // Guards against the handler running inside itself. While the handler runs
                    // (restoring the selection, showing the popup, pushing the update), any nested
                    // PreSelectionChanged is marked handled and ignored.
                    var isInHandler = false;

                    EventHandler<SelectionChangedEventArgs> handler = (sender, e) =>
                    {
                        if (isInHandler)
                        {
                            e.Handled = true;
                            return;
                        }

                        isInHandler = true;

                        try
                        {
                            // ReferenceEquals means only the exact SpecialConstants objects match.
                            // A different object with equal contents does not.
                            var imageItem = ReferenceEquals(combo.cbContent.SelectedValue, SpecialConstants.WatermarkCombo_ImageItem);

                            // The edit and image entries both restore the previous selection and
                            // open the watermark popup, and the flag tells the popup which entry
                            // was chosen. On OK, the option is set to the popup's WatermarkItem
                            // and pushed through BatchUpdate.
                            if (ReferenceEquals(combo.cbContent.SelectedValue, SpecialConstants.WatermarkCombo_EditItem) || imageItem)
                            {
                                var lastChoice = e.RemovedItems.Cast<object>().FirstOrDefault();
                                combo.cbContent.SelectedItem = lastChoice;

                                var watermarkPopup = new WatermarkPopup(aggregator, imageItem);
                                watermarkPopup.Owner = Application.Current.MainWindow;

                                watermarkPopup.KeyDown += popup_KeyDown;

                                if (watermarkPopup.ShowDialog().GetValueOrDefault())
                                {
                                    waterMarkData.SetValue(watermarkPopup.WatermarkItem);

                                    aggregator.BatchUpdate.Update(combo, waterMarkData);
                                }

                                watermarkPopup.KeyDown -= popup_KeyDown;


                                // The event is marked handled for both special entries, whatever
                                // the dialog result was.
                                e.Handled = true;
                            }
                        }
                        finally
                        {
                            // Resets in finally, so an exception from the popup does not leave the
                            // handler permanently ignoring events.
                            isInHandler = false;
                        }

                    };

                    combo.PreSelectionChanged += handler;

                    RoutedEventHandler headerFooterHandler = null;

                    // With header/footer support, the combo is yielded first, then a details
                    // button, and yield break stops the method so the combo is not yielded a
                    // second time through res. Without that capability, only the combo is
                    // produced, through res.
                    if (aggregator.Service.IsCapabilityEnabled(aggregator.Service.GetFeatureName(CapabilityType.ctHeaderFooter)))
                    {
                        yield return combo;

                        var details = new DetailsButton();

                        var descriptor = aggregator.LangService.GetFetureDescriptor(CapabilityType.ftWaterMark);
                        var checkboxDesc = descriptor.GetControlDesc("HeaderFooterCheckbox");
                        var buttonDesc = descriptor.GetControlDesc("HeaderFooterDetailsButton");

                        details.tbName.Text = checkboxDesc.Text;
                        details.button.Content = buttonDesc.Text;

                        // The same bubble tooltip, taken from the button's description, is
                        // attached to both the label and the button, and only when that tooltip is
                        // non-empty.
                        if (!buttonDesc.ToolTip.IsNullOrEmpty())
                        {
                            details.tbName.ToolTip = new Bubble(buttonDesc.ToolTip);
                            details.button.ToolTip = new Bubble(buttonDesc.ToolTip);
                        }

                        // Both parts of the row point F1 help at the FooterHeaderButton option.
                        HelpService.SetHelpScope(details.tbName, new HelpScope { Feature = FeatureOptionType.FooterHeaderButton });
                        HelpService.SetHelpScope(details.button, new HelpScope { Feature = FeatureOptionType.FooterHeaderButton });

                        var hfVal = opts.First(ee => ee.Type == FeatureOptionType.FooterHeaderButton);

                        // Each click opens a new HeaderFooterPopup seeded with the current value,
                        // cast to HeaderFooterData, and with the service defaults. Only an
                        // explicit true DialogResult stores the popup's data and pushes it through
                        // BatchUpdate with the combo as the source.
                        headerFooterHandler = (sender, e) =>
                        {
                            var popup = new HeaderFooterPopup(aggregator, (HeaderFooterData)hfVal.Value, aggregator.Service.GetDefaultHeaderFooterData());
                            popup.Owner = Application.Current.MainWindow;
                            popup.KeyDown += popup_KeyDown;

                            popup.ShowDialog();

                            if (popup.DialogResult.HasValue && popup.DialogResult.Value)
                            {
                                hfVal.SetValue(popup.GetCurrentData());
                                aggregator.BatchUpdate.Update(combo, hfVal);
                            }

                            popup.KeyDown -= popup_KeyDown;

                        };

                        details.button.Click += headerFooterHandler;

                        yield return details;
                        yield break;
                    }

                    res = combo;
                }
                else if (feature.Id == aggregator.Service.GetFeatureName(CapabilityType.ftPrintOrder))
                {
                    res = new DetailsCombobox((FeatureOptionSetInfo)opts.First(ee => ee.Type == FeatureOptionType.PrintOrder), aggregator, String.Format("{0}{1}", feature.Id, "Combo"), String.Format("{0}{1}", feature.Id, "Static"));
                }
                else if (feature.Id == aggregator.Service.GetFeatureName(CapabilityType.ftPrintMode))
                {
                    // Print mode combines eight options, several of them text options for job
                    // name, user Id and password. Each one is read with First, so every one must
                    // be present.
                    res = new PrintModeCombobox((FeatureOptionSetInfo)opts.First(ee => ee.Type == FeatureOptionType.PrintModeData_wHoldMode),
                                          (FeatureOptionTextInfo)opts.First(ee => ee.Type == FeatureOptionType.PrintModeData_szJobName),
                                          (FeatureOptionTextInfo)opts.First(ee => ee.Type == FeatureOptionType.PrintModeData_szUserId),
                                          (FeatureOptionTextInfo)opts.First(ee => ee.Type == FeatureOptionType.PrintModeData_szPassword),
                                          (FeatureOptionSetInfo)opts.First(ee => ee.Type == FeatureOptionType.PrintModeData_wConfirm),
                                          opts.First(ee => ee.Type == FeatureOptionType.PrintModeData_stDateTime),
                                          (FeatureOptionSetInfo)opts.First(ee => ee.Type == FeatureOptionType.PrintModeData_wUserBoxIndex),
                                          opts.First(ee => ee.Type == FeatureOptionType.PrintModeData_bStore),
                                          aggregator);
                }
                else if (feature.Id == aggregator.Service.GetFeatureName(CapabilityType.ftPreviewLayout))
                {
                    // The preview-layout list box gets an image source built from the same option
                    // and the language service.
                    var previewInfo = (FeatureOptionSetInfo)opts.First(ee => ee.Type == FeatureOptionType.PreviewLayout);

                    var inchConvert = new TexrInchSwitcherSource(previewInfo, aggregator.LangService);

                    res = new DetailsImagedListBox(previewInfo, aggregator, string.Empty, string.Empty, inchConvert);
                }
                else if (feature.Id == aggregator.Service.GetFeatureName(CapabilityType.ftJobAccounting))
                {
                    // Job accounting combines eleven options. Each one is read with First, so a
                    // missing one throws InvalidOperationException.
                    res = new JobAccountinButton((FeatureOptionSetInfo)opts.First(ee => ee.Type == FeatureOptionType.JobAccounting_wType), opts.First(ee => ee.Type == FeatureOptionType.JobAccounting_szPinCode), opts.First(ee => ee.Type == FeatureOptionType.JobAccounting_szUserId), opts.First(ee => ee.Type == FeatureOptionType.JobAccounting_UserIdType), opts.First(ee => ee.Type == FeatureOptionType.JobAccounting_szPassword), opts.First(ee => ee.Type == FeatureOptionType.JobAccounting_wPermission), opts.First(ee => ee.Type == FeatureOptionType.JobAccounting_wEncryption), opts.First(ee => ee.Type == FeatureOptionType.JobAccounting_wConfirm), opts.First(ee => ee.Type == FeatureOptionType.JobAccounting_szPinCode2), opts.First(ee => ee.Type == FeatureOptionType.JobAccounting_IdEncryption), (FeatureOptionSetInfo)opts.First(ee => ee.Type == FeatureOptionType.JobAccounting_PinCodeEncryption), aggregator);
                }
                else if (feature.Id == aggregator.Service.GetFeatureName(CapabilityType.ftPhotoQuality))
                {
                    res = new DetailsCombobox((FeatureOptionSetInfo)opts.First(ee => ee.Type == FeatureOptionType.PhotoQuality), aggregator, String.Format("{0}{1}", feature.Id, "Combo"), String.Format("{0}{1}", feature.Id, "Static"));
                }
                else if (feature.Id == aggregator.Service.GetFeatureName(CapabilityType.ftXrayContrastEnhancement))
                {
                    res = new DetailsCombobox((FeatureOptionSetInfo)opts.First(ee => ee.Type == FeatureOptionType.XrayContrastEnhancement), aggregator, String.Format("{0}{1}", feature.Id, "Combo"), String.Format("{0}{1}", feature.Id, "Static"));
                }
                // Yields at most one more element. The Quality branch has already yielded its
                // combo by this point.
                if (res != null)
                {
                    yield return res;
                }
            }
        }

        /// <summary>
        /// Attached to each modal window's KeyDown only while ShowDialog runs. F1 asks the main
        /// aggregator's service for help, passing the window that contains sender, which here is
        /// the popup window itself. Other keys are ignored.
        /// </summary>
        void popup_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (e.Key == System.Windows.Input.Key.F1)
            {
                builder.Main.Service.CallHelp(Window.GetWindow(sender as DependencyObject));
            }
        }

        /// <summary>
        /// Builds the about window from the page's items. A logo is added when the page lists the
        /// ftAboutLogo capability name, and service info when it lists ftAboutService, in that
        /// order, with the logo first. The info objects are loaded once and kept in fields, so
        /// later windows reuse them even when a different aggregator is passed. The caller sets
        /// Owner, which CenterOwner relies on.
        /// </summary>
        Window CreateAboutPage(FeatureTree aboutPage, ServiceAggregator aggregator)
        {
            var items = new List<UIElement>();

            //About Logo
            if (aboutPage.Items.Any(el => Equals(el.Id, aggregator.Service.GetFeatureName(CapabilityType.ftAboutLogo))))
            {
                if (aboutLogoInfo == null)
                    aboutLogoInfo = aggregator.LangService.GetAboutLogoInfo();

                var logo = new AboutLogo(aboutLogoInfo) { Margin = new Thickness(0, 0, 0, 10) };

                items.Add(logo);
            }

            if (aboutPage.Items.Any(el => Equals(el.Id, aggregator.Service.GetFeatureName(CapabilityType.ftAboutService))))
            {
                if (aboutServiceInfo == null)
                    aboutServiceInfo = aggregator.LangService.GetAboutServiceInfo();

                var settings = new AboutService(aboutServiceInfo) { Margin = new Thickness(0, 0, 0, 40) };

                items.Add(settings);

            }

            var popup = new AboutWindow(items, aggregator.LangService);

            popup.Title = aggregator.LangService.GetLocalizedString(aboutPage.Id, aboutPage.Name);
            popup.WindowStartupLocation = WindowStartupLocation.CenterOwner;

            return popup;
        }

        /// <summary>
        /// Caches filled on first use by CreateAboutPage and kept for the life of the generator.
        /// </summary>
        AboutServiceInfo aboutServiceInfo;
        AboutLogoInfo aboutLogoInfo;

        /// <summary>
        /// Returns null when the button name has no entry in popupCreators or when that entry's
        /// capability is disabled. The page the popup belongs to is looked up among root's Page
        /// items by the button's PupUp Id, and First throws InvalidOperationException when no page
        /// matches.
        /// </summary>
        FrameworkElement CreateButton(FeatureTree root, FeatureTree page, FeatureTree buttonItem, ServiceAggregator aggregator,
                                      AggregatorBuilder builder)
        {
            var popupCreator = Helpers.FindObject(popupCreators, buttonItem.Name);
            if (popupCreator == null)
                return null;

            var requiredCapability = aggregator.Service.GetFeatureName(popupCreator.CapType);
            if (!aggregator.Service.IsCapabilityEnabled(requiredCapability))
                return null;

            var popupItem = root.Items.First(item => item.Type == PageItemType.Page && item.Id == buttonItem.PupUp);

            if (popupItem == null)
                return null;

            var detailsButton = new DetailsButton();
            // The row label is the localized name of the popup's page. The button text is
            // localized under the current page's Id, with the button name as the key.
            detailsButton.tbName.Text = aggregator.LangService.GetLocalizedString(popupItem.Id, popupItem.Name);
            detailsButton.button.Content = aggregator.LangService.GetLocalizedString(page.Id, buttonItem.Name);

            RoutedEventHandler btnHandler
                = (sender, e) =>
                  {
                      // The factory runs on each click, so every click gets a new popup, shown
                      // modally with F1 help attached.
                      var popup = popupCreator.Creator(aggregator);
                      popup.Owner = Application.Current.MainWindow;
                      popup.KeyDown += popup_KeyDown;

                      popup.ShowDialog();
                      popup.KeyDown -= popup_KeyDown;

                  };

            detailsButton.button.Click += btnHandler;

            return detailsButton;
        }

        #region Fields

        /// <summary>
        /// Supplies builder.Main, the aggregator used for the main tab, the localized titles, the
        /// about window and F1 help.
        /// </summary>
        AggregatorBuilder builder;

        /// <summary>
        /// The full tree that every page lookup by Id or Name searches, including the targets of
        /// toolbar buttons and the detail pages.
        /// </summary>
        FeatureTree featureTree;
        /// <summary>
        /// Used only by the public GenerateMainTab overload. GenerateButtonsInToolbarForRightSide
        /// takes its own opts parameter instead, and that parameter hides this field.
        /// </summary>
        List<FeatureOptionInfo> opts;

        #endregion
    }
}
