/*
 * Shows the presets as a reorderable list, keeps the list selection in step with the preset the
 * service reports as focused, and applies a preset when the user picks one. On Loaded it finds the
 * list's ScrollViewer, takes the main service aggregator, subscribes to its preset and
 * batch-update events, sets tooltips and builds the collection, so UpdateList and SelectByDevmode
 * must not run before that. Picking an item opens a confidential print-mode dialog when the preset
 * has such options, otherwise it applies the preset at once. The buttons delete, rename and move
 * presets. Mouse and touch dragging share _dragItem, _startPos and IsDragging: a press or hold
 * starts Capture, each move calls Drag, and release calls Drop, which sends the new name order to
 * the preset selector.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using TouchBasedUI.Common;
using Helpers = TouchBasedUI.Common.Helpers;
using WpfHelper = TouchBasedUI.Common.WpfHelper;

namespace TouchBasedUI
{
    /// <summary>
    /// Interaction logic for FavoritesPanel.xaml
    /// </summary>
    public partial class FavoritesPanel: System.Windows.Controls.UserControl, System.ComponentModel.INotifyPropertyChanged
    {
        /// <summary>
        /// Index 0 stays fixed during a drag: Drag moves an item down only from index 1 or higher
        /// and up only from above 1, so nothing moves into or out of slot 0; MoveUpCanExecute and
        /// MoveDownCanExecute keep the same rule.
        /// </summary>
        private const int s_dragStartIndex = 1;
        /// <summary>
        /// Vertical scale of every item other than the dragged one while a drag runs; Capture
        /// derives a matching horizontal scale.
        /// </summary>
        private const double s_itemsDragScale = 0.9;
        /// <summary>
        /// Pixels scrolled per Drag call when the pointer is near the top or bottom edge; _startPos
        /// is shifted by the same amount.
        /// </summary>
        private const double s_scrollOffset = 3;
        /// <summary>
        /// Half an item's height, set in the constructor, which is the edge band that triggers
        /// auto-scroll in Drag.
        /// </summary>
        private readonly double _scrollTolerance;
        private readonly double _listBoxItemHeight;

        /// <summary>
        /// True when the selected preset is not the one PresetSelector reports as current, so the
        /// display string gets a " *" suffix.
        /// </summary>
        private bool isChangedFromSelectedPreset;
        /// <summary>
        /// Set only while SelectByDevmode's queued action changes the list selection, so
        /// ListBox_SelectionChanged ignores that change.
        /// </summary>
        private bool isSelectingByDevmode;
        private ServiceAggregator mainServiceAggregator;
        private ObservableCollection<PresetViewModel> presetCollection;
        private PresetViewModel selectedPreset;

        /// <summary>
        /// ClickTimer (300 ms) turns a held mouse press into a drag; TouchDragTimer (1 s) turns a
        /// held touch into drag mode; TouchDropTimer (300 ms) delays the drop after a lift, and a
        /// new touch-down cancels it.
        /// </summary>
        private readonly DispatcherTimer ClickTimer;
        private readonly DispatcherTimer TouchDragTimer;
        private readonly DispatcherTimer TouchDropTimer;

        /// <summary>
        /// Set when a touch moves more than a quarter item height before the hold timer fires, so
        /// the lift is taken as a scroll and selects nothing.
        /// </summary>
        private bool _isScrolled;
        /// <summary>
        /// True from the TouchDragTimer tick until the lift or drop; while true, scroller panning
        /// is off so touch moves drive the drag.
        /// </summary>
        private bool _allowTouchDrag;
        /// <summary>
        /// Pointer position in presetList coordinates at the press; Drag moves it by one item
        /// height after each swap and by s_scrollOffset after each auto-scroll.
        /// </summary>
        private Point _startPos = new Point();

        /// <summary>
        /// _dragItem is the pressed item's view model; _selectedItem is the selection at press
        /// time, which Drop restores.
        /// </summary>
        private PresetViewModel _dragItem;
        private PresetViewModel _selectedItem;
        /// <summary>
        /// The one touch device that drives a drag; moves from other fingers are ignored.
        /// </summary>
        private TouchDevice _curTouchDev;
        /// <summary>
        /// First ScrollViewer inside presetList, found on Loaded; the drag and touch code uses it
        /// for scrolling and panning mode.
        /// </summary>
        private ScrollViewer _scroller;

        private ICommand _moveUp;
        private ICommand _moveDown;

        public FavoritesPanel()
        {
            InitializeComponent();
            // The item height comes from the ListBoxItemHeight resource; FindResource throws if it
            // is missing. With a height of 60, the scroll band is 30 px and the drag-start
            // threshold used by the move handlers is 15 px.
            _listBoxItemHeight = (double)FindResource("ListBoxItemHeight");
            _scrollTolerance = _listBoxItemHeight/2;

            // Send priority makes the ticks run ahead of other queued dispatcher work.
            ClickTimer = new DispatcherTimer(DispatcherPriority.Send) { Interval = new TimeSpan(0, 0, 0, 0, 300) };
            ClickTimer.Tick += ClickTimer_Tick;

            TouchDragTimer = new DispatcherTimer(DispatcherPriority.Send) { Interval = new TimeSpan(0, 0, 0, 1) };
            TouchDragTimer.Tick += TouchDragTimer_Tick;

            TouchDropTimer = new DispatcherTimer(DispatcherPriority.Send) { Interval = new TimeSpan(0, 0, 0, 0, 300) };
            TouchDropTimer.Tick += TouchDropTimer_Tick;
        }

        public ListBox PresetListControl
        {
            get { return presetList; }
        }

        public AggregatorBuilder ServiceAggregatorBuilder
        {
            get;
            set;
        }

        public FeatureOptionSetInfo PreviewLayout
        {
            get;
            set;
        }

        /// <summary>
        /// Returns the name alone when the preset is current, and the name plus " *" when it has
        /// changed and is not the last-used-settings preset. In any other case, including no
        /// selection, it returns the localized "Common Settings" text, which needs
        /// ServiceAggregatorBuilder to be set.
        /// </summary>
        public string SelectedPresetDisplayString
        {
            get
            {
                if (selectedPreset != null)
                {
                    string caption = selectedPreset.DisplayName;
                    if (!isChangedFromSelectedPreset)
                    {
                        return caption;
                    }
                    if (!selectedPreset.GetPresetItem().IsLastUsedSettings)
                    {
                        return string.Format(@"{0} *", caption);
                    }
                }
                return ServiceAggregatorBuilder.Main.LangService.GetLocalizedString("Presets", "Common Settings");
            }
        }

        public PresetViewModel SelectedPreset
        {
            get { return selectedPreset; }
            // SelectByDevmode runs after the assignment and may replace the value with the focused
            // preset or with null, so a caller can read back something other than what it set.
            set
            {
                selectedPreset = value;
                SelectByDevmode();
            }
        }

        public bool IsChangedFromSelectedPreset
        {
            get { return isChangedFromSelectedPreset; }
        }

        #region Commands

        public ICommand MoveUp
        {
            get
            {
                // Built once on first access; RelayCommand asks MoveUpCanExecute whether the
                // button is enabled.
                return _moveUp ?? (_moveUp = new RelayCommand(o => MoveUpExecute(), o => MoveUpCanExecute()));
            }
        }

        public ICommand MoveDown
        {
            get
            {
                return _moveDown ?? (_moveDown = new RelayCommand(o => MoveDownExecute(), o => MoveDownCanExecute()));
            }
        }

        #endregion

        #region Drag-n-drop attached properties

        public bool IsDragging
        {
            get { return (bool)GetValue(IsDraggingProperty); }
            set { SetValue(IsDraggingProperty, value); }
        }

        /// <summary>
        /// Capture sets it true and Drop sets it false; ListBoxItem_Loaded and the input handlers
        /// branch on it.
        /// </summary>
        public static readonly DependencyProperty IsDraggingProperty = DependencyProperty.Register("IsDragging", typeof(bool), typeof(FavoritesPanel), new PropertyMetadata(false));

        #endregion

        public ObservableCollection<PresetViewModel> PresetCollection
        {
            get
            {
                return presetCollection;
            }
            // Replacing the whole collection raises PropertyChanged so the binding picks up the
            // new list.
            private set
            {
                presetCollection = value;
                OnPropertyChanged("PresetCollection");
            }
        }

        /// <summary>
        /// Needs mainServiceAggregator, which is set only on Loaded. Each call builds new
        /// PresetViewModel objects, so SelectByDevmode has to find the selection again by Guid or
        /// by name.
        /// </summary>
        public void UpdateList()
        {
            PresetCollection = new ObservableCollection<PresetViewModel>(
                mainServiceAggregator.PresetSelector.GetPresetNames().Select(name => new PresetViewModel(mainServiceAggregator, name, PreviewLayout)).ToList());
            //this line of code sets selectedPreset according to devmode.
            SelectByDevmode();
        }

        #region Event handlers

        void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Stops at the first non-null ScrollViewer in presetList's visual tree.
            foreach (var v in WpfHelper.FindVisualChildren<ScrollViewer>(presetList))
            {
                if (v != null)
                {
                    _scroller = v;
                    break;
                }
            }

            // Without a builder the control subscribes to nothing and never builds a list.
            if (ServiceAggregatorBuilder == null)
            {
                return;
            }

            mainServiceAggregator = ServiceAggregatorBuilder.Main;
            mainServiceAggregator.PresetSelector.PresetForcedUselectedEvent += new EventHandler(PresetSelector_PresetForcedUselectedEvent);
            mainServiceAggregator.BatchUpdate.ValuesUpdated += BatchUpdate_ValuesUpdated;

            SetupUI();
            UpdateList();
        }

        /// <summary>
        /// Each of the four buttons gets a Bubble tooltip only when its descriptor has tooltip
        /// text. The rename tooltip comes from the preview-layout descriptor, the others from the
        /// presets descriptor.
        /// </summary>
        private void SetupUI()
        {
            TouchBasedUI.Common.FeatureService.FeatureDescriptor presetsSection = mainServiceAggregator.LangService.GetFetureDescriptor(CapabilityType.ftPresets);
            TouchBasedUI.Common.FeatureService.FeatureDescriptor linkedPFeature = mainServiceAggregator.LangService.GetFetureDescriptor(CapabilityType.ftPreviewLayout);

            // Keeps the tooltip from showing while the button is disabled.
            ToolTipService.SetShowOnDisabled(DeleteButton, false);
            TouchBasedUI.Common.FeatureService.FeatureDescriptor.ControlDesc deleteDescriptor = presetsSection.GetControlDesc("DeleteButton");
            if (!Helpers.IsNullOrEmpty(deleteDescriptor.ToolTip))
            {
                DeleteButton.ToolTip = new Bubble(deleteDescriptor.ToolTip);
            }

            ToolTipService.SetShowOnDisabled(RenameButton, false);
            TouchBasedUI.Common.FeatureService.FeatureDescriptor.ControlDesc renameDescriptor = linkedPFeature.GetControlDesc("RenameButton");
            if (!Helpers.IsNullOrEmpty(renameDescriptor.ToolTip))
            {
                RenameButton.ToolTip = new Bubble(renameDescriptor.ToolTip);
            }

            ToolTipService.SetShowOnDisabled(MoveUpButton, false);
            TouchBasedUI.Common.FeatureService.FeatureDescriptor.ControlDesc upDescriptor = presetsSection.GetControlDesc("UpButton");
            if (!Helpers.IsNullOrEmpty(upDescriptor.ToolTip))
            {
                MoveUpButton.ToolTip = new Bubble(upDescriptor.ToolTip);
            }

            ToolTipService.SetShowOnDisabled(MoveDownButton, false);
            TouchBasedUI.Common.FeatureService.FeatureDescriptor.ControlDesc downDescriptor = presetsSection.GetControlDesc("DownButton");
            if (!Helpers.IsNullOrEmpty(downDescriptor.ToolTip))
            {
                MoveDownButton.ToolTip = new Bubble(downDescriptor.ToolTip);
            }
        }

        void BatchUpdate_ValuesUpdated(object sender, ServiceUpdatedEventArgs e)
        {
            // Rebuilds the list only for updates that report no initiators.
            if (e.Initiators.Count == 0)
            {
                UpdateList();
            }
        }

        /// <summary>
        /// Works out which preset to show as selected and whether it has changed, then notifies the
        /// bindings and sets the list selection later on the dispatcher.
        /// </summary>
        private void SelectByDevmode()
        {
            if (PresetCollection == null)
            {
                return;
            }

            Guid focusedPresetGuid = mainServiceAggregator.Service.Safely(service => service.GetFeatureData_Current<Guid>(CapabilityType.ctFocusedPresetGuid));
            // A non-empty focused GUID wins and is matched by Guid, giving null when no preset has
            // it. With an empty GUID, the previous selection is found again by name in what may be
            // a newly built collection.
            if (focusedPresetGuid != Guid.Empty)
            {
                selectedPreset = PresetCollection
                    .FirstOrDefault(presetModel => presetModel.GetPresetItem().Guid == focusedPresetGuid);
            }
            else if (selectedPreset != null)
            {
                selectedPreset = PresetCollection
                    .FirstOrDefault(presetModel => presetModel.Name == selectedPreset.Name);
            }

            // A preset that is the last-used-settings entry and is not current is dropped, so the
            // display falls back to "Common Settings". Any other match is marked changed when it
            // is not current; with no match the changed flag is cleared.
            if (selectedPreset != null)
            {
                bool isCurrentPreset = mainServiceAggregator.PresetSelector.IsCurrentPreset(selectedPreset.Name);
                if (!isCurrentPreset && selectedPreset.GetPresetItem().IsLastUsedSettings)
                {
                    selectedPreset = null;
                    isChangedFromSelectedPreset = false;
                }
                else
                {
                    isChangedFromSelectedPreset = !isCurrentPreset;
                }
            }
            else
            {
                isChangedFromSelectedPreset = false;
            }

            OnPropertyChanged("SelectedPresetDisplayString");
            OnPropertyChanged("IsChangedFromSelectedPreset");
            // Queued so the list selection is set after this call returns, including after the
            // binding takes up a newly built collection.
            // The flag keeps ListBox_SelectionChanged from applying the preset again.
            Dispatcher.BeginInvoke(new Action(() => { isSelectingByDevmode = true; presetList.SelectedItem = selectedPreset; isSelectingByDevmode = false; }));
        }

        void PresetSelector_PresetForcedUselectedEvent(object sender, EventArgs e)
        {
            SelectByDevmode();
        }

        private void ListBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Skips changes made before Loaded and those made by SelectByDevmode's own queued
            // selection.
            if (mainServiceAggregator == null || isSelectingByDevmode)
            {
                return;
            }

            PresetViewModel preset = presetList.SelectedItem as PresetViewModel;

            // A null SelectedItem (cleared selection) does nothing.
            if (preset != null)
            {
                // ConfidentialModes implementation
                var modeOptions = mainServiceAggregator.Service.GetConfidentialPrintModeOptions(preset.GetPresetItem());

                // Null options means the preset has no confidential print mode, so it is applied
                // directly in the else branch.
                if (modeOptions != null)
                {
                    // First throws InvalidOperationException if any of these option types is
                    // missing from the list.
                    FeatureOptionSetInfo hold = (FeatureOptionSetInfo)modeOptions.First(t => t.Type == FeatureOptionType.PrintModeData_wHoldMode);
                    FeatureOptionTextInfo jobName = (FeatureOptionTextInfo)modeOptions.First(t => t.Type == FeatureOptionType.PrintModeData_szJobName);
                    FeatureOptionTextInfo userName = (FeatureOptionTextInfo)modeOptions.First(t => t.Type == FeatureOptionType.PrintModeData_szUserId);
                    FeatureOptionTextInfo accessCode = (FeatureOptionTextInfo)modeOptions.First(t => t.Type == FeatureOptionType.PrintModeData_szPassword);
                    FeatureOptionSetInfo delete = (FeatureOptionSetInfo)modeOptions.First(t => t.Type == FeatureOptionType.PrintModeData_wConfirm);
                    FeatureOptionInfo time = modeOptions.First(t => t.Type == FeatureOptionType.PrintModeData_stDateTime);
                    FeatureOptionSetInfo box = (FeatureOptionSetInfo)modeOptions.First(t => t.Type == FeatureOptionType.PrintModeData_wUserBoxIndex);
                    FeatureOptionInfo store = modeOptions.First(t => t.Type == FeatureOptionType.PrintModeData_bStore);

                    // The dialog edits clones, so the preset's own options change only if the user
                    // confirms.
                    var holdCopy = (FeatureOptionSetInfo)hold.Clone();
                    var jobNameCopy = jobName.Clone();
                    var userNameCopy = userName.Clone();
                    var accessCodeCopy = (FeatureOptionTextInfo)accessCode.Clone();
                    var deleteCopy = delete.Clone();
                    var timeCopy = time.Clone();
                    var boxCopy = (FeatureOptionSetInfo)box.Clone();
                    var storeCopy = (FeatureOptionSetInfo)store.Clone();

                    var printMode = new PrintMode(holdCopy,
                        jobNameCopy,
                        userNameCopy,
                        accessCodeCopy,
                        deleteCopy,
                        timeCopy,
                        boxCopy,
                        storeCopy,
                        mainServiceAggregator)
                    {
                        Owner = Application.Current.MainWindow
                    };

                    printMode.DesableModeSelection();

                    // Modal, and blocks until the dialog closes.
                    bool? result = printMode.ShowDialog();
                    if (result.HasValue && result.Value)
                    {                        
                        // The confirmed clones are written back into the preset item before the
                        // preset is applied.
                        var editedOptions = new System.Collections.Generic.List<FeatureOptionInfo>()
                        {
                            holdCopy,
                            jobNameCopy,
                            userNameCopy,
                            accessCodeCopy,
                            deleteCopy,
                            timeCopy,
                            boxCopy,
                            storeCopy
                        };

                        mainServiceAggregator.Service.UpdateOptions(preset.GetPresetItem(), editedOptions);

                        // Queued so that applying the preset runs after this SelectionChanged
                        // handler returns.
                        Dispatcher.BeginInvoke(new Action(() =>
                        {
                            mainServiceAggregator.PresetSelector.SetSelectedPreset(preset.Name);
                            mainServiceAggregator.Service.SaveDataToPrintTicket();

                            // Copies the view model's icon and shared flag into the preset's
                            // settings and saves them, then sets SelectedPreset, which runs
                            // SelectByDevmode again.
                            ServiceAggregator main = ServiceAggregatorBuilder.GetForPreset_WithCurrentDevMode_IfNew(preset.Name);
                            main.PresetManager.GetSettings().SetShowError(false);
                            main.PresetManager.GetSettings().IconId = preset.IconId;
                            main.PresetManager.GetSettings().IsShared = preset.IsShared;
                            main.PresetManager.Save();
                            SelectedPreset = preset;
                        }));
                    }
                    else
                    {
                        // Cancelling returns the list selection to the focused preset instead of
                        // leaving the new pick selected.
                        SelectByDevmode();
                    }
                }
                else
                {
                    Dispatcher.BeginInvoke(new Action(() =>
                    {
                        mainServiceAggregator.PresetSelector.SetSelectedPreset(preset.Name);
                        mainServiceAggregator.Service.SaveDataToPrintTicket();
                        SelectedPreset = preset;
                    }));
                }
            }
        }

        private void DeleteButton_Click(object sender, RoutedEventArgs e)
        {
            // Without a builder there is nothing to delete through.
            if (ServiceAggregatorBuilder == null)
            {
                return;
            }

            PresetViewModel preset = (PresetViewModel)presetList.SelectedItem;
            if (preset == null)
            {
                return;
            }

            var popup = new FavoritePopup(mainServiceAggregator, FavoritePopup.DialogType.Delete, null) { Owner = Application.Current.MainWindow };
            // The preset is deleted only on a true result; cancel or close leaves everything as it
            // was.
            bool? dialogResult = popup.ShowDialog();

            if (dialogResult.GetValueOrDefault(false))
            {
                // The preset is deleted in its store and removed from the existing collection in
                // place. Setting SelectedPreset to null then lets SelectByDevmode choose the
                // focused preset.
                ServiceAggregator main = ServiceAggregatorBuilder.GetForPreset(preset.Name);
                main.PresetManager.Delete();
                PresetCollection.Remove(preset);
                SelectedPreset = null;
            }
        }

        private void RenameButton_Click(object sender, RoutedEventArgs e)
        {
            PresetViewModel preset = (PresetViewModel)presetList.SelectedItem;
            if (preset == null)
            {
                return;
            }

            ServiceAggregator main = ServiceAggregatorBuilder.GetForPreset(preset.Name);
            var icons = PresetViewModel.GetAvailablePresetImages();
            // The popup starts with the current name, description, shared flag and icon. An icon
            // id that is not among the available images falls back to the default icon.
            var popup = new FavoritePopup(mainServiceAggregator, FavoritePopup.DialogType.Rename, icons)
            {
                Owner = Application.Current.MainWindow,
                PresetName = preset.DisplayName,
                PresetDescription = preset.Description
            };
            if (icons.ContainsKey(preset.IconId))
            {
                popup.IconId = preset.IconId;
            }
            else
            {
                popup.IconId = PresetViewModel.DefaultPresetIconId;
            }
            popup.IsShared = preset.IsShared;

            bool? dialogResult = popup.ShowDialog();
            if (dialogResult.GetValueOrDefault(false))
            {
                // The edited values go into the preset's settings and are saved. The list is then
                // rebuilt and the renamed entry is looked up by its new name; no match gives a
                // null selection, which SelectByDevmode then resolves.
                string newName = popup.PresetName;
                PresetSettings settings = main.PresetManager.GetSettings();
                settings.SetPresetName(newName);
                settings.Description = popup.PresetDescription;
                settings.IconId = popup.IconId;
                settings.IsShared = popup.IsShared;
                main.PresetManager.Save();

                UpdateList();
                SelectedPreset = PresetCollection.FirstOrDefault(item => item.Name == newName);
            }
            else
            {
                // Cancel discards the settings object that was fetched for this preset.
                main.PresetManager.Cancel();
            }
        }

        /// <summary>
        /// Only runs when MoveUpCanExecute allows it. Move gets the old index first and the
        /// decremented one second, so a selection at 3 moves to 2.
        /// </summary>
        private void MoveUpExecute()
        {
            int index = presetList.SelectedIndex;
            PresetCollection.Move(index, --index);

            // Loaded priority waits for layout, so the moved item's container exists before it is
            // scrolled into view.
            Dispatcher.CurrentDispatcher.BeginInvoke(
                DispatcherPriority.Loaded,
                new Action(BringSelectedItemIntoView));

            // Names are taken now, in the new order, and sent to the preset selector once the
            // dispatcher is idle.
            var presetListNames = PresetCollection.Select(preset => preset.Name).ToArray();
            Dispatcher.BeginInvoke(DispatcherPriority.ContextIdle, new Action(() => mainServiceAggregator.PresetSelector.ChangePresetListOrder(presetListNames)));
        }

        /// <summary>
        /// Index 0 is fixed and index 1 has nowhere to go, so only index 2 and above can move up;
        /// no selection (-1) gives false.
        /// </summary>
        private bool MoveUpCanExecute()
        {
            int index = presetList.SelectedIndex;
            return index >= 2 && index < presetList.Items.Count;
        }

        /// <summary>
        /// Same as MoveUpExecute but downward: Move(3, 4) for a selection at 3.
        /// </summary>
        private void MoveDownExecute()
        {
            int index = presetList.SelectedIndex;
            PresetCollection.Move(index, ++index);

            Dispatcher.CurrentDispatcher.BeginInvoke(
                DispatcherPriority.Loaded,
                new Action(BringSelectedItemIntoView));

            var presetListNames = PresetCollection.Select(preset => preset.Name).ToArray();
            Dispatcher.BeginInvoke(DispatcherPriority.ContextIdle, new Action(() => mainServiceAggregator.PresetSelector.ChangePresetListOrder(presetListNames)));
        }

        /// <summary>
        /// In a list of 5 items, indexes 1 to 3 can move down; index 0 and the last item cannot.
        /// </summary>
        private bool MoveDownCanExecute()
        {
            int index = presetList.SelectedIndex;
            return index >= 1 && index < presetList.Items.Count - 1;
        }

        /// <summary>
        /// ContainerFromItem gives null when no container has been generated for the item, and then
        /// nothing scrolls.
        /// </summary>
        private void BringSelectedItemIntoView()
        {
            var item = presetList.ItemContainerGenerator.ContainerFromItem(presetList.SelectedItem) as ListBoxItem;
            if (item != null)
            {
                item.BringIntoView();
            }
        }

        /// <summary>
        /// Double-clicking an item closes the favorites view through the enclosing MainPanel.
        /// </summary>
        private void ListBoxItem_MouseDoubleClick(object sender, MouseEventArgs e)
        {
            WpfHelper.GetVisualAncestorOfType<MainPanel>(this).HideFavorites();
        }

        /// <summary>
        /// When an item container loads during a drag, the dragged item's container is looked up
        /// again and given back its state: details collapsed, touch or mouse captured, raised above
        /// its neighbours, and offset by the pointer's distance from _startPos.
        /// </summary>
        private void ListBoxItem_Loaded(object sender, RoutedEventArgs e)
        {
            if (!IsDragging) 
                return;

            var item = (ListBoxItem)presetList.ItemContainerGenerator.ContainerFromItem(_dragItem);
            if (item != null)
            {
                var model = item.Safely(listItem => listItem.DataContext) as PresetViewModel;
                if (model.IsDetailsVisible)
                {
                    model.IsDetailsVisible = false;
                }

                double deltaY;

                if (_curTouchDev != null)
                {
                    item.CaptureTouch(_curTouchDev);

                    Point pos = _curTouchDev.GetTouchPoint(presetList).Position;
                    deltaY = pos.Y - _startPos.Y;
                }
                else
                {
                    item.CaptureMouse();
                    Point pos = Mouse.GetPosition(presetList);
                    deltaY = pos.Y - _startPos.Y;
                }

                item.SetValue(Panel.ZIndexProperty, 1);

                TranslateTransform translateTransform = GetTranslateTransformFromElement(item);
                translateTransform.Y = deltaY;
            }
        }

        /// <summary>
        /// Returns false only when the pointer is over a ToggleButton named "detailsButton" inside
        /// the item, so pressing that button never starts a drag. A sender that is not a
        /// ListBoxItem always gives true.
        /// </summary>
        private bool CanDragItem(object sender)
        {
            ToggleButton detailsButton = null;

            var src = sender as ListBoxItem;
            if (src != null)
            {
                foreach (var b in WpfHelper.FindVisualChildren<ToggleButton>(src))
                {
                    if (b.Name == "detailsButton")
                    {
                        detailsButton = b;
                    }
                }
            }

            return (detailsButton == null || !detailsButton.IsMouseOver);
        }

        /// <summary>
        /// Starts the drag: the item is raised, IsDragging is set, and ClickTimer is stopped so its
        /// tick cannot capture again.
        /// </summary>
        private void Capture(ListBoxItem item)
        {
            item.SetValue(Panel.ZIndexProperty, 1);

            IsDragging = true;
            
            ClickTimer.Stop();

            foreach (var currentItem in presetList.Items)
            {
                if (currentItem != _dragItem)
                {
                    var lbi = (ListBoxItem)presetList.ItemContainerGenerator.ContainerFromItem(currentItem);
                    var scaleTransform = GetScaleTransformFromElement(lbi);
                    // Gives equal pixel shrink on both axes: for a 60×300 item, ScaleY 0.9 removes
                    // 6 px of height, and dx = 1 - 0.1*60/300 = 0.98 removes 6 px of width.
                    double dx = 1.0 - (1.0 - s_itemsDragScale) * lbi.ActualHeight / lbi.ActualWidth;
                    scaleTransform.ScaleX = dx;
                    scaleTransform.ScaleY = s_itemsDragScale;
                }
            }
        }

        /// <summary>
        /// Moves the dragged item toward the pointer and swaps it with a neighbour once it has
        /// travelled more than half that neighbour's height.
        /// </summary>
        private void Drag(Point curPos)
        {
            var item = (ListBoxItem)presetList.ItemContainerGenerator.ContainerFromItem(_dragItem);
            if (item == null)
            {
                return;
            }

            //scroll if near to bang
            if (curPos.Y < _scrollTolerance && _scroller.VerticalOffset > 0)
            {
                _scroller.ScrollToVerticalOffset(_scroller.VerticalOffset - s_scrollOffset);
                _startPos.Y += s_scrollOffset;
            }
            else if (curPos.Y > presetList.ActualHeight - _scrollTolerance && _scroller.ScrollableHeight > _scroller.VerticalOffset)
            {
                _scroller.ScrollToVerticalOffset(_scroller.VerticalOffset + s_scrollOffset);
                _startPos.Y -= s_scrollOffset;
            }

            int oldIndex = PresetCollection.IndexOf(_dragItem);
            double deltaY = curPos.Y - _startPos.Y;
            int newIndex = oldIndex;

            // A neighbour is chosen in the direction of travel; at the list's ends, or at fixed
            // index 0, newIndex stays equal to oldIndex.
            if (deltaY > 0)
            {
                if (oldIndex < (PresetCollection.Count - 1) && oldIndex >= s_dragStartIndex)
                {
                    newIndex += 1;
                }
            }
            else
            {
                if (oldIndex > s_dragStartIndex)
                {
                    newIndex -= 1;
                }
            }

            // ContainerFromIndex is null for an ungenerated row, and then the resource height is
            // used instead.
            var nextItem = (ListBoxItem)presetList.ItemContainerGenerator.ContainerFromIndex(newIndex);
            double height = (nextItem == null) ? _listBoxItemHeight : nextItem.ActualHeight;

            // Under half a row: the item follows the pointer, or stays put when no neighbour can
            // be swapped.
            if (Math.Abs(deltaY) <= height / 2)
            {
                TranslateTransform translateTransform = GetTranslateTransformFromElement(item);
                translateTransform.Y = (oldIndex == newIndex) ? 0 : deltaY;
            }
            else
            {
                if (newIndex == oldIndex)
                {
                    var translateTransform = GetTranslateTransformFromElement(item);
                    translateTransform.Y = 0;
                    return;
                }

                // Example with height 60: _startPos.Y 100 and pointer 135 give deltaY 35 > 30, so
                // item 2 moves to 3 and _startPos.Y becomes 160, leaving an offset of -25 that
                // keeps the item under the pointer.
                PresetCollection.Move(oldIndex, newIndex);
                _startPos = new Point(_startPos.X, _startPos.Y + (deltaY > 0 ? height : -height));
            }
        }

        /// <summary>
        /// Ends a drag: clears IsDragging, puts the dragged item back in its layer with no offset,
        /// and returns every other item to full scale.
        /// </summary>
        private void Drop()
        {
            IsDragging = false;

            var item = presetList.ItemContainerGenerator.ContainerFromItem(_dragItem) as ListBoxItem;

            if (item != null)
            {
                item.SetValue(Panel.ZIndexProperty, 0);

                var translateTransform = GetTranslateTransformFromElement(item);
                translateTransform.Y = 0;
            }

            foreach (var currentItem in presetList.Items)
            {
                if (currentItem != _dragItem)
                {
                    var lbi = presetList.ItemContainerGenerator.ContainerFromItem(currentItem) as ListBoxItem;
                    var scaleTransform = GetScaleTransformFromElement(lbi);
                    scaleTransform.ScaleX = 1.0;
                    scaleTransform.ScaleY = 1.0;
                }
            }

            // Restores the selection saved at press time, then forgets the dragged item.
            presetList.SelectedValue = _selectedItem;
            _dragItem = null;

            // The final order is sent to the preset selector once the dispatcher is idle.
            var presetListNames = PresetCollection.Select(preset => preset.Name).ToArray();
            Dispatcher.BeginInvoke(DispatcherPriority.ContextIdle, new Action(() => mainServiceAggregator.PresetSelector.ChangePresetListOrder(presetListNames)));
        }

        private void ListBoxItem_PreviewMouseDown(object sender, MouseEventArgs e)
        {
            // Mouse events that come from a stylus or touch are ignored, since the touch handlers
            // deal with those.
            if (e.StylusDevice != null)
            {
                return;
            }

            if (!CanDragItem(sender))
            {
                return;
            }

            // The press position and item are recorded only when no drag is running. ClickTimer
            // then turns a 300 ms hold into a drag unless the button is released first.
            if (!IsDragging)
            {
                _startPos = e.GetPosition(presetList);
                _selectedItem = presetList.SelectedValue as PresetViewModel;

                var src = sender as ListBoxItem;
                if (src != null)
                {
                    _dragItem = (PresetViewModel)presetList.ItemContainerGenerator.ItemFromContainer(src);
                }
            }

            ClickTimer.Start();
        }

        private void ListBoxItem_PreviewMouseMove(object sender, MouseEventArgs e)
        {
            if (e.StylusDevice != null)
            {
                return;
            }

            if (e.LeftButton == MouseButtonState.Pressed)
            {
                if (IsDragging)
                {
                    Drag(e.GetPosition(presetList));
                }
                else
                {
                    //guarantedd to start dragging
                    Point pos = e.GetPosition(presetList);
                    double dY = pos.Y - _startPos.Y;
                    // Moving more than a quarter item height (15 px at height 60) starts the drag
                    // before the hold timer fires.
                    if (Math.Abs(dY) > _listBoxItemHeight / 4)
                    {
                        var item = presetList.ItemContainerGenerator.ContainerFromItem(_dragItem) as ListBoxItem;
                        if (item != null)
                        {
                            item.CaptureMouse();
                            Capture(item);
                        }
                    }
                }
            }
        }

        private void ListBoxItem_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            if (e.StylusDevice != null)
            {
                return;
            }

            // A release during a drag releases capture and drops; otherwise it counts as a click,
            // which cancels the hold timer and selects the pressed item.
            if (IsDragging)
            {
                var item = (ListBoxItem)presetList.ItemContainerGenerator.ContainerFromItem(_dragItem);
                if (item != null)
                {
                    item.ReleaseMouseCapture();
                }
                Drop();
            }
            else
            {
                ClickTimer.Stop();

                var item = (ListBoxItem)presetList.ItemContainerGenerator.ContainerFromItem(_dragItem);
                if (item != null)
                {
                    item.IsSelected = true;
                }
            }
        }

        private void ListBoxItem_PreviewTouchDown(object sender, TouchEventArgs e)
        {
            if (!CanDragItem(sender))
            {
                return;
            }

            // A new touch resets the scroll flag, records the start point and item, and starts the
            // 1 s hold timer.
            if (!IsDragging)
            {
                _isScrolled = false;
                _startPos = e.GetTouchPoint(presetList).Position;
                _selectedItem = presetList.SelectedValue as PresetViewModel;

                var src = sender as ListBoxItem;
                if (src != null)
                {
                    _dragItem = presetList.ItemContainerGenerator.ItemFromContainer(src) as PresetViewModel;
                }

                TouchDragTimer.Start();
            }

            // Touching again within 300 ms of a lift cancels the pending drop, so the drag carries
            // on.
            TouchDropTimer.Stop();
        }

        private void ListBoxItem_PreviewTouchMove(object sender, TouchEventArgs e)
        {
            // Before the hold elapses, moving more than a quarter item height cancels drag mode
            // and marks the gesture as a scroll.
            if (!_allowTouchDrag)
            {
                //before timer Tick
                Point pos = e.GetTouchPoint(presetList).Position;
                double dY = pos.Y - _startPos.Y;
                if (Math.Abs(dY) > _listBoxItemHeight / 4)
                {
                    TouchDragTimer.Stop();
                    _isScrolled = true;
                }
            }

            //first start to drag - remember the dragging touch device
            if (!IsDragging && _curTouchDev == null)
            {
                _curTouchDev = e.TouchDevice;
            }

            if (e.TouchDevice == _curTouchDev)
            {
                // After the hold, the first move captures the touch and starts the drag; later
                // moves feed Drag.
                if (_allowTouchDrag)
                {
                    if (IsDragging)
                    {
                        Drag(e.GetTouchPoint(presetList).Position);
                    }
                    else
                    {
                        //guarantedd to start dragging
                        var item = presetList.ItemContainerGenerator.ContainerFromItem(_dragItem) as ListBoxItem;
                        if (item != null)
                        {
                            item.CaptureTouch(e.Device as TouchDevice);
                            Capture(item);
                        }
                    }
                }
            }
        }

        private void ListBoxItem_PreviewTouchUp(object sender, TouchEventArgs e)
        {
            // A lift before the hold elapses selects the item unless the touch scrolled, and
            // cancels the hold.
            if (!_allowTouchDrag) //before timer Tick
            {
                var listItem = (ListBoxItem)presetList.ItemContainerGenerator.ContainerFromItem(_dragItem);

                if (listItem != null && !_isScrolled)
                {
                    listItem.IsSelected = true;
                }

                TouchDragTimer.Stop();
                _curTouchDev = null;
            }

            // The drag device lifting schedules the drop through TouchDropTimer instead of
            // dropping at once.
            if (IsDragging && e.TouchDevice == _curTouchDev)
            {
                TouchDropTimer.Start();
            }
            else if (!IsDragging && _allowTouchDrag)
            {
                // A hold lifted without moving started no drag: panning comes back and the next
                // touch starts as a scroll again.
                _scroller.PanningMode = PanningMode.VerticalOnly;
                _allowTouchDrag = false;
                _curTouchDev = null;
            }
        }

        /// <summary>
        /// Sends list-level touch moves to the item handler while no drag is running.
        /// </summary>
        private void ListBox_TouchMove(object sender, TouchEventArgs e)
        {
            if (!IsDragging)
            {
                ListBoxItem_PreviewTouchMove(sender, e);
            }
        }

        /// <summary>
        /// Sends list-level touch lifts to the item handler while no drag is running.
        /// </summary>
        private void ListBox_TouchUp(object sender, TouchEventArgs e)
        {
            if (!IsDragging)
            {
                ListBoxItem_PreviewTouchUp(sender, e);
            }
        }

        /// <summary>
        /// A mouse press held for 300 ms without release starts the drag.
        /// </summary>
        private void ClickTimer_Tick(object sender, EventArgs e)
        {
            ClickTimer.Stop();
            var item = presetList.ItemContainerGenerator.ContainerFromItem(_dragItem) as ListBoxItem;
            if (item != null)
            {
                item.CaptureMouse();
                Capture(item);
            }
        }

        /// <summary>
        /// After a 1 s hold, panning is turned off so later touch moves drag the item instead of
        /// scrolling the list.
        /// </summary>
        private void TouchDragTimer_Tick(object sender, EventArgs e)
        {
            TouchDragTimer.Stop();
            _scroller.PanningMode = PanningMode.None;
            _allowTouchDrag = true;
        }

        /// <summary>
        /// Panning comes back and capture is released before Drop, because Drop clears _dragItem,
        /// which is needed to find the container.
        /// </summary>
        private void TouchDropTimer_Tick(object sender, EventArgs e)
        {
            TouchDropTimer.Stop();
            _scroller.PanningMode = PanningMode.VerticalOnly;
            _allowTouchDrag = false;

            var item = (ListBoxItem)presetList.ItemContainerGenerator.ContainerFromItem(_dragItem);
            if (item != null)
            {
                item.ReleaseTouchCapture(_curTouchDev);
            }

            Drop();
            _curTouchDev = null;
        }

        #endregion

        /// <summary>
        /// RenderTransform holds one transform, so this replaces any translate transform with a
        /// scale. Capture scales only the items that are not dragged, which keeps the two kinds
        /// apart.
        /// </summary>
        private ScaleTransform GetScaleTransformFromElement(UIElement element)
        {
            var scaleTransform = element.RenderTransform as ScaleTransform;
            if (scaleTransform == null)
            {
                scaleTransform = new ScaleTransform();
                element.RenderTransform = scaleTransform;
            }

            return scaleTransform;
        }

        /// <summary>
        /// Replaces any other RenderTransform with a TranslateTransform, which the dragged item
        /// uses for its vertical offset.
        /// </summary>
        private TranslateTransform GetTranslateTransformFromElement(UIElement element)
        {
            var translateTransform = element.RenderTransform as TranslateTransform;

            if (translateTransform == null)
            {
                translateTransform = new TranslateTransform();
                element.RenderTransform = translateTransform;
            }

            return translateTransform;
        }

        /// <summary>
        /// Raises PropertyChanged for the given property name when anything is subscribed.
        /// </summary>
        protected void OnPropertyChanged(string property)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(property));
            }
        }

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
    }
}
