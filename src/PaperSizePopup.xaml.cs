/*
 * Lets the user review and edit the list of custom paper sizes, which are stored in tenths of a
 * millimetre and shown in millimetres or inches. SetContent loads the sizes from
 * aggregator.Service into PaperSizes and keeps a field-by-field copy in original. It reads the
 * allowed ranges and then selects a unit, which through cbUnit_SelectionChanged loads the editor
 * fields for the first time. Edits to the name and spinners rebuild CurrentPaperSize.Data, and the
 * Add, Update and Delete commands move that data into or out of the list. On closing,
 * UpdatePaperSize numbers new entries and saves the whole list, either on OK or after the user
 * confirms saving the changes IsPSChanged detects.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;

using TouchBasedUI.Common;

namespace TouchBasedUI
{
    /// <summary>
    /// Interaction logic for PaperSizePopup.xaml
    /// </summary>
    public partial class PaperSizePopup : PopupWindow
    {
        #region fields
        /// <summary>
        /// Longest form name accepted; the typing, space and paste handlers all measure against it.
        /// </summary>
        const int MAX_LENGTH = 31;
        /// <summary>
        /// Bound list of view models; their Data objects are what UpdatePaperSize numbers and
        /// saves.
        /// </summary>
        public ObservableCollection<PaperSizeViewModel> PaperSizes = new ObservableCollection<PaperSizeViewModel>();
        /// <summary>
        /// Copies of the sizes as loaded, never edited afterwards, so IsPSChanged can compare the
        /// current list against them.
        /// </summary>
        List<PaperSizeData> original = new List<PaperSizeData>();
        ServiceAggregator aggregator;
        /// <summary>
        /// Size limits from the service in tenths of a millimetre; CurrentItem_Changed clamps to
        /// them and cbUnit_SelectionChanged derives the spinner bounds from them.
        /// </summary>
        ushort _maxWidth, _maxHeight, _minWidth, _minHeight;
        /// <summary>
        /// Localized range captions, one per dimension and unit, built once in SetContent and shown
        /// by cbUnit_SelectionChanged.
        /// </summary>
        string _widthMmRange, _widthInchRange, _heightMmRange, _heightInchRange;
        /// <summary>
        /// True while inches are selected; it picks divisor 254 or 10, two or zero decimals, and
        /// the spinner step.
        /// </summary>
        bool _bInchUnits;
        /// <summary>
        /// Filled on the first read of Add, Update and Delete, so each property returns the same
        /// command instance every time.
        /// </summary>
        ICommand _addCmd, _updateCmd, _deleteCmd;
        #endregion

        #region constructor
        /// <summary>
        /// Values behind the unit combo box; SetContent maps the localized unit names to these.
        /// </summary>
        enum Unit { mm, inch }

        public PaperSizePopup(ServiceAggregator aggregator, FeatureOptionSetInfo bInchUnits)
        {
            if (aggregator == null)
            {
                throw new ArgumentNullException("aggregator");
            }

            this.aggregator = aggregator;
            this.SetLangService(aggregator.LangService);

            // For catch INotiyPropertyChange
            DataContext = this;

            // Controls such as lbPaperSizes, cbUnit and tbCustomName exist only after this call,
            // so SetContent and the paste handler registration must follow it.
            InitializeComponent();

            SetContent(bInchUnits);

            // Saving happens only in the Closing handler, both for OK and for a confirmed save
            // prompt.
            Closing += PaperSizePopup_Closing;
            // Pastes go through tbCustomName_OnPaste, which trims the pasted text to fit
            // MAX_LENGTH.
            System.Windows.DataObject.AddPastingHandler(tbCustomName, tbCustomName_OnPaste);
        }
        #endregion
        #region public properties
        /// <summary>
        /// Adding Custom paper size on printing page
        /// </summary>
        public ICommand Add
        {
            get
            {
                return _addCmd ?? (_addCmd = new RelayCommand<PaperSizeViewModel>(
                    Add_Execute, 
                    Add_CanExecute
                    ));
            }
        }

        /// <summary>
        /// Updating existing paper in the list
        /// </summary>
        public ICommand Update
        {
            get
            {
                return _updateCmd ?? (_updateCmd = new RelayCommand<PaperSizeViewModel>(
                    Update_Execute,
                    Update_CanExecute
                    ));
            }
        }

        /// <summary>
        /// Command of Deleting
        /// </summary>
        public ICommand Delete
        {
            get
            {
                return _deleteCmd ?? (_deleteCmd = new RelayCommand<PaperSizeViewModel>(
                    Delete_Execute,
                    Delete_CanExecute
                    ));
            }
        }

        /// <summary>
        /// Get current paper size
        /// </summary>
        public PaperSizeViewModel CurrentPaperSize
        { get; set; }
        #endregion

        /// <summary>
        /// Check if PS settings changed
        /// </summary>
        /// <returns></returns>
        bool IsPSChanged()
        {
            // Reports true when the list differs from original as a multiset of name, length and
            // width, or when the editor holds an edit not yet applied. A different count alone
            // proves a change.
            if (original.Count != PaperSizes.Count)
            {
                return true;
            }

            // Copy original list, for handling changes
            List<PaperSizeData> remaining = original
                .Select(
                    itm =>
                        new PaperSizeData
                        {
                            szFormName = itm.szFormName,
                            wPaperLength = itm.wPaperLength,
                            wPaperWidth = itm.wPaperWidth
                        })
                .ToList();

            int index;
            // Each list item must match an original not yet matched; removing the match means two
            // identical items need two originals. Example: original {A, A} and list {A, B}: A
            // matches and is removed, B finds nothing, so the result is true.
            foreach (var item in PaperSizes)
            {
                PaperSizeData data = item.Data;
                index = remaining.FindIndex(
                    paper =>
                        paper.szFormName == data.szFormName
                        && paper.wPaperLength == data.wPaperLength
                        && paper.wPaperWidth == data.wPaperWidth);
                if (index < 0)
                {
                    return true;
                }
                remaining.RemoveAt(index);
            }

            // For saving changes enought catch the changes in the selected item only
            PaperSizeViewModel selPaper = lbPaperSizes.SelectedItem as PaperSizeViewModel;
            // Equal lists can still hide a pending edit in the editor fields; the same CanExecute
            // checks that Closing uses tell whether applying it would change anything.
            if (Update.CanExecute(selPaper) || Add.CanExecute(selPaper))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Runs once from the constructor. The ranges are computed before cbUnit.SelectedIndex is
        /// set, because that selection raises cbUnit_SelectionChanged, which reads them and
        /// performs the first LoadParams.
        /// </summary>
        void SetContent(FeatureOptionSetInfo bInchUnits)
        {
            // Fill up paper size list
            List<PaperSizeData> sizes = aggregator.Service.GetPaperSizes();
            // The marker object returned by the service is skipped by reference, so it never
            // appears in either list. original receives copies of name, length and width, while
            // each view model wraps the service's own object, so changes made through the view
            // models' data objects do not reach original.
            foreach (PaperSizeData item in sizes)
            {
                // Special mark not to display it
                if (!ReferenceEquals(item, SpecialConstants.PaperSizeCombo_EditItem))
                {
                    original.Add(
                        new PaperSizeData
                        {
                            szFormName = item.szFormName,
                            wPaperLength = item.wPaperLength,
                            wPaperWidth = item.wPaperWidth
                        });
                    PaperSizes.Add(new PaperSizeViewModel(item));
                }
            }

            // Set some data to the start
            PaperSizeData selectedData = (sizes.Count > 0)
                ? sizes[0]
                : new PaperSizeData() { wPaperWidth = 2100, wPaperLength = 2970 }; // A4 - default user paper size

            // When selectedData is not in the list, as with the 2100 by 2970 default used when the
            // service returns no sizes, the lookup finds nothing and index 0 is used below.
            int? selIndex = PaperSizes.IndexOf(paper => paper.Data.Equals(selectedData));

            lbPaperSizes.ItemsSource = PaperSizes;
            lbPaperSizes.SelectedIndex = selIndex ?? 0; // Selecting position... If not yet then - user paper size
            // Subscribed only after the initial selection, so setting SelectedIndex above does not
            // run the handler.
            lbPaperSizes.SelectionChanged += lbPaperSizes_SelectionChanged;

            // ListBox tooltip
            string lbTooltip = aggregator.LangService
                .GetControlLabelTooltip(FeatureOptionType.PaperSizeData_wPaperSize, "CustomPaperList");
            // The tooltip is set only when localized text exists.
            if (!lbTooltip.IsNullOrEmpty())
            {
                lbPaperSizes.ToolTip = new Bubble(lbTooltip);
            }

            // Wraps the same data object as the first entry when there is one; CurrentItem_Changed
            // later replaces Data with a new object instead of editing the shared one.
            CurrentPaperSize = new PaperSizeViewModel(selectedData);

            // Init min-max parameters
            _maxWidth = aggregator.Service.GetPaperSizeRange("MAXWIDTH");
            _minWidth = aggregator.Service.GetPaperSizeRange("MINWIDTH");
            _maxHeight = aggregator.Service.GetPaperSizeRange("MAXHEIGHT");
            _minHeight = aggregator.Service.GetPaperSizeRange("MINHEIGHT");

            // Fill up Data Range
            var widthLabel = aggregator.LangService.GetLabelText(FeatureOptionType.PaperSizeData_wPaperWidth);
            var lengthLabel = aggregator.LangService.GetLabelText(FeatureOptionType.PaperSizeData_wPaperLength);

            // The min and max fill the label's %s placeholders. Millimetres are tenths divided by
            // 10 and rounded to whole numbers; inches are tenths divided by 254 with two decimals;
            // halves round away from zero. Example: a limit of 4318 gives 432 mm and 17.00 in.
            _widthMmRange = string.Format(widthLabel.ToCSharpFormat("%s", ":#0"),
                Math.Round(_minWidth / 10.0, 0, MidpointRounding.AwayFromZero),
                Math.Round(_maxWidth / 10.0, 0, MidpointRounding.AwayFromZero));

            _widthInchRange = string.Format(widthLabel.ToCSharpFormat("%s", ":#0.00"),
                Math.Round(_minWidth / 254.0, 2, MidpointRounding.AwayFromZero),
                Math.Round(_maxWidth / 254.0, 2, MidpointRounding.AwayFromZero));

            _heightMmRange = string.Format(lengthLabel.ToCSharpFormat("%s", ":#0"),
                Math.Round(_minHeight / 10.0, 0, MidpointRounding.AwayFromZero),
                Math.Round(_maxHeight / 10.0, 0, MidpointRounding.AwayFromZero));

            _heightInchRange = string.Format(lengthLabel.ToCSharpFormat("%s", ":#0.00"),
                Math.Round(_minHeight / 254.0, 2, MidpointRounding.AwayFromZero),
                Math.Round(_maxHeight / 254.0, 2, MidpointRounding.AwayFromZero));

            // Localized unit list
            string featureName = aggregator.Service.GetFeatureName(CapabilityType.ftPaperSize);
            // The keys are looked up as localized strings under the paper size feature name;
            // ToDictionary throws ArgumentException if both translate to the same text.
            var units = new Dictionary<string, Unit> { { "Millimeters", Unit.mm }, { "Inches", Unit.inch } };
            {
                var unitList = units
                    .ToDictionary(
                        item => aggregator.LangService.GetLocalizedString(featureName, item.Key),
                        item => item.Value);

                // Subscribed before ItemsSource and SelectedIndex are set, so the selection below
                // runs the handler and loads the editor fields.
                cbUnit.SelectionChanged += cbUnit_SelectionChanged;
                cbUnit.ItemsSource = unitList;
                cbUnit.DisplayMemberPath = "Key";
                cbUnit.SelectedValuePath = "Value";
                // Index 0 is the Millimeters entry and 1 the Inches entry, relying on the entries
                // keeping the order they were added in.
                cbUnit.SelectedIndex = (ushort)bInchUnits.Value;
            }
        }

        /// <summary>
        /// Load parameters of current paper size
        /// </summary>
        void LoadParams()
        {
            // Converts the stored tenths of a millimetre into the current unit. Example: a width
            // of 2100 shows as 210 mm, or 2100 / 254 = 8.268, shown as 8.27 in. Callers
            // unsubscribe first so these assignments do not run CurrentItem_Changed.
            tbCustomName.Text = CurrentPaperSize.Data.szFormName;
            nsWidth.Value = Math.Round(
                            CurrentPaperSize.Data.wPaperWidth / (_bInchUnits ? 254.0 : 10.0),
                            _bInchUnits ? 2 : 0,
                            MidpointRounding.AwayFromZero);
            nsHeight.Value = Math.Round(
                            CurrentPaperSize.Data.wPaperLength / (_bInchUnits ? 254.0 : 10.0),
                            _bInchUnits ? 2 : 0,
                            MidpointRounding.AwayFromZero);
        }

        /// <summary>
        /// Subscribe events of controls
        /// </summary>
        void Subscribe()
        {
            // Each call follows an UnSubscribe, so each control keeps a single handler; removing a
            // handler that was never added does nothing.
            tbCustomName.TextChanged += CurrentItem_Changed;
            nsHeight.ValueChanged += CurrentItem_Changed;
            nsWidth.ValueChanged += CurrentItem_Changed;
        }

        /// <summary>
        /// Remove events
        /// </summary>
        void UnSubscribe()
        {
            tbCustomName.TextChanged -= CurrentItem_Changed;
            nsHeight.ValueChanged -= CurrentItem_Changed;
            nsWidth.ValueChanged -= CurrentItem_Changed;
        }

        /// <summary>
        /// Changed item in listbox
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void lbPaperSizes_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            PaperSizeViewModel selItem = (PaperSizeViewModel)lbPaperSizes.SelectedItem; // data binding exists

            // A null selection leaves CurrentPaperSize and the fields as they were.
            if (selItem != null)
            {
                // A new view model around the selected item's data object, so edits go to
                // CurrentPaperSize and not to the list item until Update copies them back.
                CurrentPaperSize = new PaperSizeViewModel(selItem.Data);
                UnSubscribe();
                LoadParams();
                Subscribe();
            }
        }

        /// <summary>
        /// Change measure units
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void cbUnit_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Change unit enum (Millimeters vs Inches)
            _bInchUnits = Equals(cbUnit.SelectedValue, Unit.inch);

            // Change custom paper size controls
            nsWidth.Step = _bInchUnits ? 0.04 : 1;
            // A step of 0.04 in is 1.016 mm, close to the 1 mm step.
            nsHeight.Step = _bInchUnits ? 0.04 : 1;
            // Spinner bounds use the same divisor and rounding as LoadParams, so bounds and shown
            // values agree in the chosen unit.
            nsWidth.MaxValue = Math.Round(
                                _maxWidth / (_bInchUnits ? 254.0 : 10.0),
                                _bInchUnits ? 2 : 0,
                                MidpointRounding.AwayFromZero);
            nsWidth.MinValue = Math.Round(
                                _minWidth / (_bInchUnits ? 254.0 : 10.0),
                                _bInchUnits ? 2 : 0,
                                MidpointRounding.AwayFromZero);
            nsHeight.MaxValue = Math.Round(
                                _maxHeight / (_bInchUnits ? 254.0 : 10.0),
                                _bInchUnits ? 2 : 0,
                                MidpointRounding.AwayFromZero);
            nsHeight.MinValue = Math.Round(
                                _minHeight / (_bInchUnits ? 254.0 : 10.0),
                                _bInchUnits ? 2 : 0,
                                MidpointRounding.AwayFromZero);

            // Shows the precomputed caption for the selected unit.
            tbWidth.Text = string.Format(_bInchUnits ? _widthInchRange : _widthMmRange);
            tbHeight.Text = string.Format(_bInchUnits ? _heightInchRange : _heightMmRange);

            // Reloads the fields so the current size appears in the new unit without being treated
            // as an edit.
            UnSubscribe();
            LoadParams();
            Subscribe();
        }

        /// <summary>
        /// Changed the selected paper size control
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void CurrentItem_Changed(object sender, EventArgs e)
        {
            // A fresh data object is built on every edit because the current one may also be a
            // list item's Data. wPaperSize is not set here; UpdatePaperSize later numbers entries
            // left at 0.
            PaperSizeData data = new PaperSizeData();
            // Must be NotNull
            data.szFormName = tbCustomName.Text;
            // Values are rounded to whole millimetres or hundredths of an inch before conversion,
            // matching what LoadParams shows.
            nsWidth.Value = Math.Round(nsWidth.Value, _bInchUnits ? 2 : 0);
            nsHeight.Value = Math.Round(nsHeight.Value, _bInchUnits ? 2 : 0);
            // Converts back to tenths of a millimetre, rounding to nearest. Example: 8.27 in * 254
            // = 2100.58, stored as 2101. Values outside 0..65535 make Convert.ToUInt16 throw
            // OverflowException. The result is kept within the driver's range, which the rounded
            // spinner limits can pass: a minimum of 762 shows as 76 mm, that is 760.
            data.wPaperWidth = Math.Max(_minWidth, Math.Min(_maxWidth, Convert.ToUInt16(nsWidth.Value * (_bInchUnits ? 254 : 10))));
            data.wPaperLength = Math.Max(_minHeight, Math.Min(_maxHeight, Convert.ToUInt16(nsHeight.Value * (_bInchUnits ? 254 : 10))));
            // Setting Data raises PropertyChanged for both Data and DisplayName.
            CurrentPaperSize.Data = data;
        }

        /// <summary>
        /// Save edited paper size settings
        /// </summary>
        void UpdatePaperSize()
        {
            // Finds the list item that shares CurrentPaperSize's data object, which holds after a
            // selection with no later edit and after Update or Add. Otherwise CurrentPaperSize
            // becomes the last list item itself, not a copy.
            var currPS = PaperSizes.FirstOrDefault(itm => ReferenceEquals(itm.Data, CurrentPaperSize.Data));
            // Update selected when nothing selected
            if (currPS == null && PaperSizes.Count > 0)
            {
                CurrentPaperSize = PaperSizes[PaperSizes.Count - 1]; // Select the last used item
            }

            // The array holds the same data objects as the list, so the IDs assigned below are
            // also in the saved array.
            PaperSizeData[] currList = PaperSizes.Select(item => item.Data).ToArray();
            // New IDs start above the larger of SpecialConstants.CustomPaperSize and the highest
            // existing ID. Example: with that constant at C and IDs C+2, 0 and 0, the two zeros
            // become C+3 and C+4.
            ushort lastId = (ushort)SpecialConstants.CustomPaperSize;
            foreach (PaperSizeViewModel item in PaperSizes)
            {
                if (lastId < item.Data.wPaperSize)
                {
                    lastId = item.Data.wPaperSize;
                }
            }

            foreach (PaperSizeViewModel item in PaperSizes)
            {
                if (item.Data.wPaperSize == 0)
                {
                    item.Data.wPaperSize = ++lastId;
                }
            }

            // The whole list is saved at once, unchanged items included.
            aggregator.Service.SavePaperSizes(currList);

            // ToArray never returns null, so only an empty list clears CurrentPaperSize.
            if (currList == null || currList.Count() < 1)
            {
                CurrentPaperSize = null;
            }
        }

        /// <summary>
        /// Closing popup
        /// Before this save settings
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void PaperSizePopup_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // On OK, a pending edit of the selected item, or else a pending new size, is applied
            // without asking.
            if (DialogResult.GetValueOrDefault(false))
            {
                // Update or add without confirmation
                PaperSizeViewModel selPaper = lbPaperSizes.SelectedItem as PaperSizeViewModel;
                // Update is tried first. An edited item keeps its name, and Add_CanExecute rejects
                // that name as a duplicate, so Add applies only to a name not yet in the list.
                if (Update.CanExecute(selPaper))
                {
                    Update.Execute(selPaper);
                }
                else if (Add.CanExecute(selPaper))
                {
                    Add.Execute(selPaper);
                }

                // The list is saved on OK even when nothing changed.
                UpdatePaperSize();
            }
            else if (IsPSChanged())
            {
                // Asked about save changes
                PopupWindow popupCustom = new PopupWindow();
                // A prompt with a cancel option asks whether to save. Any result other than true
                // leaves the list unsaved and lets the window close.
                popupCustom.ShowCancel = true;
                popupCustom.Title = aggregator.LangService.GetLocalizedMessage(CapabilityType.ftPaperSize, "SaveChangesTitle");
                popupCustom.Content = new TextBlock()
                {
                    Text = aggregator.LangService.GetLocalizedMessage(CapabilityType.ftPaperSize, "SaveChangesMessage"),
                    TextWrapping = TextWrapping.Wrap,
                    Margin = new Thickness(23, 40, 23, 40)
                };

                popupCustom.Owner = Application.Current.MainWindow;
                popupCustom.WindowStartupLocation = System.Windows.WindowStartupLocation.CenterOwner;
                popupCustom.SetLangService(aggregator.LangService);

                bool? res = popupCustom.ShowDialog();
                if (res.HasValue && res.Value)
                {
                    PaperSizeViewModel selPaper = lbPaperSizes.SelectedItem as PaperSizeViewModel;
                    if (Update.CanExecute(selPaper))
                    {
                        Update.Execute(selPaper);
                    }
                    else if (Add.CanExecute(selPaper))
                    {
                        Add.Execute(selPaper);
                    }

                    UpdatePaperSize();
                    // Marks the dialog as accepted, since the changes were saved.
                    DialogResult = true;
                }
            }
        }

        // Can place 31 symbols only, from min 0 symbols
        void tbCustomName_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // SelectedText calculation for typing within selected text
            if ((tbCustomName.Text.Length - tbCustomName.SelectedText.Length) + e.Text.Length > MAX_LENGTH)
            {
                // Example: 30 characters with 2 selected and 1 typed gives 29, which is allowed;
                // 31 with none selected and 1 typed gives 32, so the input is dropped.
                e.Handled = true;
            }
        }

        // Can place 31 symbols only, spaces included
        void tbCustomName_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // With text selected the space replaces it, so it is let through even at full length.
            if (tbCustomName.Text.Length >= MAX_LENGTH && e.Key == Key.Space
                && tbCustomName.SelectedText == String.Empty)
            {
                e.Handled = true;
            }
        }

        /// <summary>
        /// Paste handler limiting the length of the pasted text
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void tbCustomName_OnPaste(object sender, DataObjectPastingEventArgs e)
        {
            // Data without text is left to the default paste.
            bool isText = e.SourceDataObject.GetDataPresent(DataFormats.Text, true);
            if (!isText) return;

            var fmts = e.SourceDataObject.GetFormats(); // Some UniText formats conflict with Text format
            // UnicodeText is preferred when the source offers it.
            string format = fmts.Contains(DataFormats.UnicodeText) ? DataFormats.UnicodeText : DataFormats.Text;
            string text = e.SourceDataObject.GetData(format).ToString();
            if (text.IsNullOrEmpty())
            {
                // An empty string cancels the paste entirely.
                e.CancelCommand();
                return;
            }

            // can paste MAX_LENGTH symbols minus Text.Length plus SelectedText.Length at most
            int canPaste = Math.Max(0, MAX_LENGTH + tbCustomName.SelectedText.Length - tbCustomName.Text.Length);
            // Example: 25 characters with 3 selected leaves 31 + 3 - 25 = 9 characters to paste; a
            // full box with no selection gives 0, so nothing is pasted.
            string pasteText = text.Substring(0, Math.Min(text.Length, canPaste));
            // The replacement data object carries only the trimmed Unicode text, so the source's
            // other formats are dropped.
            DataObject dataObject = new DataObject();
            dataObject.SetData(DataFormats.UnicodeText, pasteText);
            e.DataObject = dataObject;
        }

        void tbCustomName_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Makes WPF raise RequerySuggested so that bound commands re-check CanExecute as the
            // name changes.
            CommandManager.InvalidateRequerySuggested();
        }

        #region Add, Update, Delete
        void Add_Execute(PaperSizeViewModel item)
        {
            // The new item wraps the same data object as CurrentPaperSize, with wPaperSize unset
            // until UpdatePaperSize. Selecting it runs lbPaperSizes_SelectionChanged, which
            // reloads the fields from it.
            PaperSizeViewModel newItem = new PaperSizeViewModel(CurrentPaperSize.Data);
            PaperSizes.Add(newItem);
            lbPaperSizes.SelectedItem = newItem;
        }

        bool Add_CanExecute(PaperSizeViewModel item)
        {
            // False until the window has loaded, by which time SetContent has set
            // CurrentPaperSize.
            if (!this.IsLoaded) return false;

            // Adding needs a non-blank name, data that differs from the selected item's, and a
            // name no list item uses; the name test is an exact, case-sensitive comparison.
            if (CurrentPaperSize.DisplayName.IsNullOrWhiteSpace())
            {
                return false;
            }
            // comparing data
            if (item != null && CurrentPaperSize.Data.Equals(item.Data))
            {
                return false;
            }
            // name must be unique
            if (PaperSizes.Any(paper => paper.DisplayName == CurrentPaperSize.DisplayName))
            {
                return false;
            }

            return true;
        }

        void Update_Execute(PaperSizeViewModel item)
        {
            // Afterwards the item and CurrentPaperSize share one data object, so Update_CanExecute
            // reports false until the next edit.
            Helpers.Safely(item, paper => paper.Data = CurrentPaperSize.Data);
        }

        bool Update_CanExecute(PaperSizeViewModel item)
        {
            if (!this.IsLoaded) return false;

            // ReadOnly is always false in PaperSizeViewModel, so only a missing selection blocks
            // here.
            if (item == null || item.ReadOnly)
            {
                return false;
            }
            if (CurrentPaperSize.DisplayName.IsNullOrWhiteSpace())
            {
                return false;
            }
            // There is nothing to update when the editor's data equals the item's data.
            if (CurrentPaperSize.Data.Equals(item.Data))
            {
                return false;
            }

            return true;
        }

        void Delete_Execute(PaperSizeViewModel item)
        {
            PopupWindow popupCustom = new PopupWindow();
            popupCustom.ShowCancel = true;
            popupCustom.Title = aggregator.LangService.GetLocalizedMessage(CapabilityType.ftPaperSize, "DeleteConfirmationMessageTitle");
            popupCustom.Content = new TextBlock()
            {
                Text = aggregator.LangService.GetLocalizedMessage(CapabilityType.ftPaperSize, "DeleteConfirmationMessageText"),
                TextWrapping = TextWrapping.Wrap,
                Margin = new Thickness(23, 40, 23, 40)
            };

            popupCustom.Owner = Application.Current.MainWindow;
            popupCustom.WindowStartupLocation = System.Windows.WindowStartupLocation.CenterOwner;
            popupCustom.SetLangService(aggregator.LangService);

            bool? res = popupCustom.ShowDialog();
            // The item is removed only when the confirmation dialog returns true.
            if (res.HasValue && res.Value)
            {
                PaperSizes.Remove(item);
                // update UI
                tbCustomName.Text = String.Empty;
                // When last item instance is removed, WPF doesn't call SelectionChange,
                // so we need to handle its actions manually...
                CurrentItem_Changed(null, null);
            }
        }

        bool Delete_CanExecute(PaperSizeViewModel item)
        {
            if (!this.IsLoaded) return false;

            // With ReadOnly always false, any selected item can be deleted.
            if (item == null || item.ReadOnly)
            {
                return false;
            }
            return true;
        }
        #endregion
    }
}
