/*
 * Runs a modal editor for printer watermarks: it loads the saved list and the current watermark
 * from the aggregator's service, lets the user pick, add, update or delete text and image
 * watermarks, and draws a scaled preview of the page. SetContent fills every control and must run
 * after InitializeComponent, because it reaches the named XAML controls. CurrentWatermark is the
 * shared working copy: list selection copies data into it, and each property change on it redraws
 * the preview. The four commands are bound through DataContext = this and are re-queried as text
 * changes. On closing with a positive result, the pending edit is added or updated, the named
 * watermarks are saved, and WatermarkItem receives the chosen data.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using TouchBasedUI.Common;

namespace TouchBasedUI
{

	public partial class WatermarkPopup : PopupWindow
	{
		/// <summary>
		/// Scales paper size into preview pixels and is also handed to DrawWatermarkImage, so the
		/// drawing and the bitmap share one scale.
		/// </summary>
		private const float IMAGE_QUALITY_FACTOR = 0.1f;

		/// <summary>
		/// Invariant keys of cbAngle; the user sees the localized values mapped to them in
		/// SetContent.
		/// </summary>
		internal const string Angle_Horizontal = "Horizontal";
		internal const string Angle_Vertical = "Vertical";
		internal const string Angle_Angle = "Angle";

		private ServiceAggregator aggregator;
		private PaperSizeData currentPaperSize;
		private OrientationData currentOrientationData;
		private ColorModeData currentColorMode;
		private ICommand _addCmd;
		private ICommand _updateCmd;
		private ICommand _deleteCmd;
		private ICommand _openCmd;
		private bool _isEmptyImageOnInit;

		/// <summary>
		/// Entries of lbWatermarks. Add inserts before the last entry, so the last entry keeps its
		/// place at the end.
		/// </summary>
		public ObservableCollection<WatermarkViewModel> Watermarks = new ObservableCollection<WatermarkViewModel>();

		/// <summary>
		/// Throws ArgumentNullException on a null aggregator before any control is built.
		/// </summary>
		public WatermarkPopup(ServiceAggregator aggregator, bool isEmptyImageOnInit)
		{
			if (aggregator == null)
				throw new ArgumentNullException("aggregator");

			this.aggregator = aggregator;
			this.SetLangService(aggregator.LangService);

			InitializeComponent();
			_isEmptyImageOnInit = isEmptyImageOnInit;

			// Needs the controls created by InitializeComponent.
			SetContent();
			// Bindings in the XAML resolve against this window, so they reach the commands and
			// CurrentWatermark.
			this.DataContext = this;
			this.Closing += WatermarkPopup_Closing;

			// Only tbMessage gets the paste limit; the typing limits come from handlers shared by
			// other boxes.
			DataObject.AddPastingHandler(this.tbMessage, this.tbMessage_OnPaste);

		}

		private bool IsColorMode
		{
			get
			{
				return currentColorMode.wColorMode == (ushort)DevModeDef.ColorMode.Color;
			}
		}

		public bool IsDrawPerSideEnabled
		{
			get
			{
				// Asked of the service on each read, not cached.
				return this.aggregator.Service.IsCapabilityEnabled(aggregator.Service.GetFeatureName(CapabilityType.ctWatermarkDrawPerSide));
			}
		}

		public WatermarkViewModel CurrentWatermark
		{
			get;
			set;
		}

		/// <summary>
		/// Each combo below gets a dictionary; two entries localized to the same text would make
		/// ToDictionary throw.
		/// </summary>
		public void SetContent()
		{
			currentPaperSize = aggregator.Service.GetFeatureData_Current<PaperSizeData>(CapabilityType.ftPaperSize);
			currentOrientationData = aggregator.Service.GetFeatureData_Current<OrientationData>(CapabilityType.ftOrientation);
			currentColorMode = aggregator.Service.GetFeatureData_Current<ColorModeData>(CapabilityType.ftColorMode);

			string lpFeature = aggregator.Service.GetFeatureName(CapabilityType.ftWaterMark);
			var hasColorMode = this.aggregator.Service.IsCapabilityEnabled(aggregator.Service.GetFeatureName(CapabilityType.ftColorMode));

			this.cbAngle.ItemsSource = new List<string>() { Angle_Horizontal, Angle_Vertical, Angle_Angle }
				.ToDictionary(item => item, item => aggregator.LangService.GetLocalizedString(lpFeature, item));
			// The selected value is the invariant name, such as Angle_Vertical, not its localized
			// text.
			this.cbAngle.SelectedValuePath = "Key";
			this.cbAngle.DisplayMemberPath = "Value";

			this.cbFontFamily.ItemsSource = this.aggregator.Service.GetFontNames();

			// Maps localized style names to codes 0 to 3, and the selected value is the code.
			this.cbFontStyle.ItemsSource =
				new Dictionary<string, ushort>() { { "Regular", 0 }, { "Bold", 1 }, { "Italic", 2 }, { "Bold Italic", 3 } }
					.ToDictionary(item => aggregator.LangService.GetLocalizedString(lpFeature, item.Key), item => item.Value);
			this.cbFontStyle.SelectedValuePath = "Value";
			this.cbFontStyle.DisplayMemberPath = "Key";

			if (hasColorMode)
			{
				// Color indices 1 to 7, shown under localized names; the color row is hidden when
				// the ColorMode capability is off.
				this.cbFontColor.ItemsSource = new List<ColorItem>() {
					new ColorItem("Gray", 1),
					new ColorItem("Red", 2),
					new ColorItem("Yellow", 3),
					new ColorItem("Green", 4),
					new ColorItem("Cyan", 5),
					new ColorItem("Blue", 6),
					new ColorItem("Magenta", 7)
				}.ConvertAll(item => new ColorItem(aggregator.LangService.GetLocalizedString(lpFeature, item.Name), item.Index));
				this.cbFontColor.SelectedValuePath = "Index";
			}
			else
			{
				this.fontColorGrid.Visibility = Visibility.Collapsed;
			}

			// Shade codes run from 0 for the darkest to 4 for the lightest.
			this.cbFontShade.ItemsSource = new Dictionary<string, int>() {
				{ "Extra Dark", 0 },
				{ "Dark", 1 },
				{ "Medium", 2 },
				{ "Light", 3 },
				{ "Extra Light", 4 }
			}.ToDictionary(item => aggregator.LangService.GetLocalizedString(lpFeature, item.Key), item => item.Value);
			this.cbFontShade.SelectedValuePath = "Value";
			this.cbFontShade.DisplayMemberPath = "Key";

			// Labels of the text watermark's settings, from the watermark feature's strings.
			this.tbAngleDegrees.Text = aggregator.LangService.GetLocalizedString(lpFeature, "Degrees");
			this.tbFontFamily.Text = aggregator.LangService.GetLocalizedString(lpFeature, "Font");
			this.tbFontStyle.Text = aggregator.LangService.GetLocalizedString(lpFeature, "Style");
			this.tbFontColor.Text = aggregator.LangService.GetLocalizedString(lpFeature, "Color");
			this.tbFontSize.Text = aggregator.LangService.GetLocalizedString(lpFeature, "Size");
			this.tbFontShade.Text = aggregator.LangService.GetLocalizedString(lpFeature, "Shade");
			this.cbFirstPage.Content = aggregator.LangService.GetLocalizedString(lpFeature, "First Page Only");
			this.cbFirstPageImage.Content = this.cbFirstPage.Content;
			this.cbDrawPerSide2.Content = aggregator.LangService.GetLocalizedString(lpFeature, "Draw Per Side");
			this.cbDrawPerSide.Content = this.cbDrawPerSide2.Content;

			// The driver's limits of the angle and the font size.
			nsAngleDegrees.MinValue = (int)DevModeDef.WmAngle.AngleMin;
			nsAngleDegrees.MaxValue = (int)DevModeDef.WmAngle.AngleMax;
			nsFontSize.MinValue = (int)DevModeDef.WmFontSize.FntSizeMin;
			nsFontSize.MaxValue = (int)DevModeDef.WmFontSize.FntSizeMax;

			{
				// Builds the list from the strings of the name option, skipping the edit entry,
				// which is matched by identity.
				var optionData = (FeatureOptionSetInfo) aggregator.Service.GetFeatureOption(FeatureOptionType.WaterMark_szName);

				var stringsForSet = aggregator.LangService.GetStringsForSet(optionData.Type, optionData.Set);

				foreach(var item in stringsForSet)
				{
					if(object.ReferenceEquals(item.Key, SpecialConstants.WatermarkCombo_EditItem))
						continue;

					string displayName = item.Value;
					var watermarkData = (WatermarkData) item.Key;

					// Unnamed entries, other than the image entry, are shown under the
					// "CurrentWMListBox" label.
					if(watermarkData.szName.IsNullOrEmpty() && !(object.ReferenceEquals(item.Key, SpecialConstants.WatermarkCombo_ImageItem)))
					{
						displayName = aggregator.LangService.GetControlLocalizedString(CapabilityType.ftWaterMark, "CurrentWMListBox");
					}
					Watermarks.Add(new WatermarkViewModel(watermarkData, displayName));
				}

				// With isEmptyImageOnInit the image entry is preselected; otherwise the current
				// option value is used, or a new WatermarkData when it has none.
				WatermarkData selectedData = !_isEmptyImageOnInit ? optionData.Value.AsNullable<WatermarkData>() ?? new WatermarkData() : (WatermarkData)SpecialConstants.WatermarkCombo_ImageItem;

				int? selectedIndex = Watermarks.IndexOf(watermark => watermark.Data.Equals(selectedData));

				this.lbWatermarks.ItemsSource = this.Watermarks;
				// Falls back to the first entry when no entry equals the selected data.
				this.lbWatermarks.SelectedIndex = selectedIndex ?? 0;
				// Hooked after SelectedIndex is set, so the initial selection does not run the
				// handler before CurrentWatermark exists.
				this.lbWatermarks.SelectionChanged += this.lbWatermarks_SelectionChanged;
				this.lbWatermarks.ScrollIntoView(this.lbWatermarks.SelectedItem);
				var tooltip = this.aggregator.LangService.GetControlLabelTooltip(FeatureOptionType.WaterMark_szName, "CurrentWMListBox");
				if (!tooltip.IsNullOrEmpty())
				{
					this.lbWatermarks.ToolTip = new Bubble(tooltip);
				}


				// UpdatePreview reads CurrentWatermark, so it has to exist before the preview
				// block below calls it.
				this.CurrentWatermark = new WatermarkViewModel(selectedData);
				this.CurrentWatermark.PropertyChanged += (sender, e) =>
				{
					this.UpdatePreview();
				};

			}


			{
				// Picks the page background by orientation ("p" or "l") and color mode ("c" or
				// "g").
				string backgroundUri = string.Format("pack://application:,,,/TouchBasedUI;component/Res/Preview/ps_{0}_{1}_1up.png", currentOrientationData.wOrientation == DevModeDef.DMORIENT_PORTRAIT ? "p" : "l", IsColorMode ? "c" : "g");
				this.previewBackground.Source = new BitmapImage(new Uri(backgroundUri, UriKind.RelativeOrAbsolute));
				this.UpdatePreview();
			}

			this.lbFile.Text = aggregator.LangService.GetControlLocalizedString(CapabilityType.ftWaterMark, "StaticWatermarkImagePath");
			var fileTooltip = aggregator.LangService.GetControlLabelTooltip(FeatureOptionType.WaterMark_szName, "StaticWatermarkImagePath");
			if (!fileTooltip.IsNullOrEmpty())
			{
				this.lbFile.ToolTip = new Bubble(fileTooltip);
			}
			this.btOpen.Content = aggregator.LangService.GetControlLocalizedString(CapabilityType.ftWaterMark, "ButtonLoadImage");
			var openTooltip = aggregator.LangService.GetControlLabelTooltip(FeatureOptionType.WaterMark_szName, "ButtonLoadImage");
			if (!openTooltip.IsNullOrEmpty())
			{
				this.btOpen.ToolTip = new Bubble(openTooltip);
			}

			this.lbName.Text = aggregator.LangService.GetControlLocalizedString(CapabilityType.ftWaterMark, "StaticWatermarkName");
			var nameTooltip = aggregator.LangService.GetControlLabelTooltip(FeatureOptionType.WaterMark_szName, "StaticWatermarkName");
			if (!nameTooltip.IsNullOrEmpty())
			{
				this.lbName.ToolTip = new Bubble(nameTooltip);
			}

			this.lbScale.Text = aggregator.LangService.GetControlLocalizedString(CapabilityType.ftWaterMark, "StaticScaling");
			nsScale.MinValue = 10;
			nsScale.MaxValue = 1000;
			var scaleTooltip = aggregator.LangService.GetControlLabelTooltip(FeatureOptionType.WaterMark_szName, "StaticScaling");
			if (!scaleTooltip.IsNullOrEmpty())
			{
				this.lbScale.ToolTip = new Bubble(scaleTooltip);
				this.nsScale.ToolTip = new Bubble(scaleTooltip);
				this.lbScaleRange.ToolTip = new Bubble(scaleTooltip);
			}

			var scaleRestriction = aggregator.LangService.GetControlLocalizedString(CapabilityType.ftWaterMark, "StaticScalingRestriction");
			var format = scaleRestriction.ToCSharpFormat("%d", "");
			// The localized "%d" text is turned into a .NET format string and filled with the same
			// bounds, 10 and 1000, that nsScale uses.
			lbScaleRange.Text = string.Format(format, 10, 1000);
		}

		/// <summary>
		/// Copies the picked entry's data into the working copy; its change notification then
		/// redraws the preview.
		/// </summary>
		private void lbWatermarks_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			var selectedWatermark = lbWatermarks.SelectedItem as WatermarkViewModel;
			if (selectedWatermark != null)
			{
				this.CurrentWatermark.Data = selectedWatermark.Data;
			}
		}

		/// <summary>
		/// Draws CurrentWatermark into a bitmap that is kept in previewImage.Source and reused, so
		/// its size is fixed by the first call.
		/// </summary>
		private void UpdatePreview()
		{
			var previewWriteableBitmap = previewImage.Source as WriteableBitmap;
			if (previewWriteableBitmap == null)
			{
				// Non-positive paper sizes fall back to 2100 by 2970; with factor 0.1 that is 210
				// by 297 pixels, swapped to 297 by 210 in landscape.
				int paperWidth = currentPaperSize.wPaperWidth > 0 ? currentPaperSize.wPaperWidth : 2100 /* A4 */;
				var pictureWidth = (int)(paperWidth * IMAGE_QUALITY_FACTOR);

				int paperLength = currentPaperSize.wPaperLength > 0 ? currentPaperSize.wPaperLength : 2970 /* A4 */;
				var pictureHeight = (int)(paperLength * IMAGE_QUALITY_FACTOR);

				bool isPortraitOrientation = (currentOrientationData.wOrientation == DevModeDef.DMORIENT_PORTRAIT);
				if (!isPortraitOrientation)
				{
					var temp = pictureWidth;
					pictureWidth = pictureHeight;
					pictureHeight = temp;
				}

				previewWriteableBitmap = new WriteableBitmap(pictureWidth, pictureHeight, 96, 96, PixelFormats.Bgra32, null);
				previewImage.Source = previewWriteableBitmap;
			}

			// The back buffer is written directly, so it stays locked until Unlock in the finally
			// block, even if drawing throws.
			previewWriteableBitmap.Lock();
			try
			{
				var pixBuff = previewWriteableBitmap.BackBuffer;
				var watermark = this.CurrentWatermark.Data;

				// Without color mode, the watermark color is mapped through ColorToGray so the
				// preview matches gray printing.
				if (!IsColorMode)
				{
					var color = WatermarkColorsTable.GetColor(watermark.dwColor);
					var gray = WatermarkColorsTable.ColorToGray(color);
					watermark.dwColor = WatermarkColorsTable.GetColorValue(gray);
				}

				// The third and fourth values shrink the bitmap size: 52 in width, and 70
				// (portrait) or 48 (landscape) in height. A 210 by 297 portrait bitmap gives
				// RECT(26, 30, 158, 227).
				RECT rect = currentOrientationData.wOrientation == DevModeDef.DMORIENT_PORTRAIT ? new RECT(26, 30, previewWriteableBitmap.PixelWidth - 26 * 2, previewWriteableBitmap.PixelHeight - (30 + 40)) : new RECT(26, 21, previewWriteableBitmap.PixelWidth - 26 * 2, previewWriteableBitmap.PixelHeight - (21 + 21 + 6));
				this.aggregator.Service.DrawWatermarkImage(watermark, previewWriteableBitmap.PixelWidth, previewWriteableBitmap.PixelHeight, IMAGE_QUALITY_FACTOR, rect, pixBuff);

				// Post-processes the Bgra32 pixels: pure white loses its alpha and becomes fully
				// transparent; for text watermarks every other pixel is made opaque. For example
				// 0x00123456 becomes 0xFF123456, while image watermarks keep the alpha they were
				// drawn with.
				for (int y = 0; y < previewWriteableBitmap.PixelHeight; y++)
				{
					for (int x = 0; x < previewWriteableBitmap.PixelWidth; x++)
					{
						var ptr = previewWriteableBitmap.BackBuffer + previewWriteableBitmap.BackBufferStride * y + 4 * x;
						uint pixel = (uint)Marshal.ReadInt32(ptr);

						if ((pixel & 0xffffff) == 0xffffff)
						{
							pixel = pixel & 0xffffff;
						}
						else if (!this.CurrentWatermark.IsImageWatermarkType)
						{
							pixel = pixel | 0xff000000;
						}
						Marshal.WriteInt32(ptr, (int)pixel);
					}
				}
				// Marks the whole bitmap dirty so WPF shows the new pixels after Unlock.
				previewWriteableBitmap.AddDirtyRect(new Int32Rect(0, 0, previewWriteableBitmap.PixelWidth, previewWriteableBitmap.PixelHeight));
			}
			finally
			{
				previewWriteableBitmap.Unlock();
			}

		}

		public ICommand Add
		{
			get
			{
				// Each command is created on first read and cached, so bindings and the Closing
				// handler share one instance.
				return this._addCmd ?? (_addCmd = new RelayCommand<WatermarkViewModel>(Add_Execute, Add_CanExecute));
			}
		}

		public ICommand Update
		{
			get
			{
				return this._updateCmd ?? (_updateCmd = new RelayCommand<WatermarkViewModel>(Update_Execute, Update_CanExecute));
			}
		}

		public ICommand Delete
		{
			get
			{
				return this._deleteCmd ?? (_deleteCmd = new RelayCommand<WatermarkViewModel>(Delete_Execute, Delete_CanExecute));
			}
		}

		public ICommand Open
		{
			get
			{
				return this._openCmd ?? (_openCmd = new RelayCommand<WatermarkViewModel>(Open_Execute, Open_CanExecute));
			}
		}

		public WatermarkData WatermarkItem
		{
			get;
			set;
		}

		/// <summary>
		/// When the dialog was not accepted, the named entries are compared in order with the
		/// service's saved list using WatermarkData.WithourCharsetComparer; if they differ, a yes
		/// answer to the save prompt turns the result into true.
		/// </summary>
		void WatermarkPopup_Closing(object sender, System.ComponentModel.CancelEventArgs e)
		{
			if (!this.DialogResult.GetValueOrDefault())
			{
				var oldUserWatermarks = (from watermark in this.Watermarks select watermark.Data).Where(data => !data.szName.IsNullOrEmpty()).ToArray();
				var newUserWatermarks = aggregator.Service.GetWatermarks();

				bool areChanged = !oldUserWatermarks.SequenceEqual(newUserWatermarks, WatermarkData.WithourCharsetComparer);
				if (areChanged)
				{
					var lpFeature = aggregator.Service.GetFeatureName(CapabilityType.ftWaterMark);
					var title = aggregator.LangService.GetLocalizedMessage(lpFeature, "SaveChangesTitle");
					var message = aggregator.LangService.GetLocalizedMessage(lpFeature, "SaveChangesMessage");
					if (MainWindow.ShowMessage(Tuple.Create(title, message), aggregator.LangService, this, true) == true)
					{
						this.DialogResult = true;
					}
				}

			}

			// Commits the pending edit before saving: image watermarks are updated first, or added
			// when the last entry is selected; text watermarks are added first, otherwise updated.
			if (this.DialogResult.GetValueOrDefault())
			{
				if (this.CurrentWatermark.IsImageWatermarkType)
				{
					if (this.Update.CanExecute(lbWatermarks.SelectedItem))
					{
						this.Update.Execute(lbWatermarks.SelectedItem);
					}
					else if (lbWatermarks.SelectedIndex == lbWatermarks.Items.Count - 1)
					{
						if (this.Add.CanExecute(lbWatermarks.SelectedItem))
						{
							this.Add.Execute(lbWatermarks.SelectedItem);
						}
						else
						{
							// No valid image can be added: a yes answer selects the first entry,
							// whose data SelectionChanged copies into CurrentWatermark, and
							// closing proceeds; a no answer cancels closing.
							var title = aggregator.LangService.GetLocalizedMessage(CapabilityType.ftWaterMark, "NoImageFileSelectedConfirmationMessageTitle");
							var text = aggregator.LangService.GetLocalizedMessage(CapabilityType.ftWaterMark, "NoImageFileSelectedConfirmationMessageText");

							if (ShowPopupDialog(title, text))
							{
								lbWatermarks.SelectedIndex = 0;
							}
							else
							{
								e.Cancel = true;
								return;
							}
						}
					}
				}
				else
				{
					if (this.Add.CanExecute(lbWatermarks.SelectedItem))
						this.Add.Execute(lbWatermarks.SelectedItem);
					else if (this.Update.CanExecute(lbWatermarks.SelectedItem))
						this.Update.Execute(lbWatermarks.SelectedItem);
				}

				// Only entries with a non-empty name are saved, so the unnamed current entry is
				// never stored.
				var userWatermarks = (from watermark in this.Watermarks select watermark.Data).Where(data => !data.szName.IsNullOrEmpty()).ToArray();
				this.aggregator.Service.SaveWatermarks(userWatermarks);

				this.WatermarkItem = this.CurrentWatermark.Data;
			}
		}

		void tbMessage_TextChanged(object sender, TextChangedEventArgs e)
		{
			// Makes WPF's CommandManager raise RequerySuggested so command sources query
			// CanExecute again as the text changes.
			CommandManager.InvalidateRequerySuggested();
		}

		void tbMessage_PreviewTextInput(object sender, TextCompositionEventArgs e)
		{
			// Limits the text of the box typed in (message, file or name) to 256 characters,
			// counting selected text as replaced. With 250 characters, 3 of them selected, and 10
			// typed, the total is 257 and the input is rejected.
			var box = (TextBox)sender;
			if (box.Text.Length - box.SelectedText.Length + e.Text.Length > 256)
				e.Handled = true;
		}

		void tbMessage_PreviewKeyDown(object sender, KeyEventArgs e)
		{
			var box = (TextBox)sender;
			// Space is refused here, by key, when the box already holds 256 or more characters and
			// nothing is selected to be replaced.
			if (box.Text.Length >= 256 && e.Key == Key.Space && box.SelectedText == string.Empty)
				e.Handled = true;
		}

		/// <summary>
		/// Trims pasted text to the room left under 256 characters. With 250 characters, 3
		/// selected, the room is 9, so a 20-character paste keeps its first 9.
		/// </summary>
		private void tbMessage_OnPaste(object sender, DataObjectPastingEventArgs e)
		{
			bool isText = e.SourceDataObject.GetDataPresent(DataFormats.Text, true);
			if (!isText)
				return;

			var formats = e.SourceDataObject.GetFormats();
			// Unicode text is preferred when the clipboard offers it.
			var format = formats.Contains(DataFormats.UnicodeText) ? DataFormats.UnicodeText : DataFormats.Text;

			var text = e.SourceDataObject.GetData(format).ToString();
			if (text.IsNullOrEmpty())
			{
				// Empty text cancels the paste; non-text data is left to the default paste.
				e.CancelCommand();
				return;
			}

			int availableLenght = Math.Max(0, 256 + tbMessage.SelectedText.Length - tbMessage.Text.Length);
			var subText = text.Substring(0, Math.Min(text.Length, availableLenght));

			// The replacement data object carries only the trimmed Unicode text.
			var data = new DataObject();
			data.SetData(DataFormats.UnicodeText, subText);

			e.DataObject = data;
		}

		/// <summary>
		/// For an image watermark whose name is taken, appends "_n" to the display name, with n the
		/// smallest count from 1 whose name plus suffix is not already used.
		/// </summary>
		private void Add_Execute(WatermarkViewModel item)
		{
			if (this.CurrentWatermark.IsImageWatermarkType)
			{
				if (this.Watermarks.Any(watermark => watermark.Data.szName == this.CurrentWatermark.Data.szName))
				{
					int count = 1;
					while (this.Watermarks.Any(watermark => watermark.Data.szName == this.CurrentWatermark.Data.szName + "_" + count))
						count++;

					this.CurrentWatermark.DisplayName = this.CurrentWatermark.DisplayName + "_" + count;
				}
			}

			var newItem = new WatermarkViewModel(this.CurrentWatermark.Data);
			// The new entry goes before the last entry, then is selected and scrolled into view.
			this.Watermarks.Insert(this.Watermarks.Count - 1, newItem);
			this.lbWatermarks.SelectedItem = newItem;
			this.lbWatermarks.ScrollIntoView(this.lbWatermarks.SelectedItem);
		}

		/// <summary>
		/// Adding needs a loaded window. An image watermark needs non-blank szText and szName, and
		/// a display name used by no entry unless the last entry is selected. A text watermark
		/// needs a non-blank message that no entry already has.
		/// </summary>
		private bool Add_CanExecute(WatermarkViewModel item)
		{
			if (!this.IsLoaded)
				return false;

			if (this.CurrentWatermark.IsImageWatermarkType)
			{
				if (this.CurrentWatermark.Data.szText.IsNullOrWhiteSpace())
					return false;

				if (this.CurrentWatermark.Data.szName.IsNullOrWhiteSpace())
					return false;

				if (this.Watermarks.Any(watermark => watermark.DisplayName == this.CurrentWatermark.DisplayName) && lbWatermarks.SelectedIndex != lbWatermarks.Items.Count - 1)
					return false;
			}
			else
			{
				if (this.CurrentWatermark.Message.IsNullOrWhiteSpace())
					return false;

				if (this.Watermarks.Any(watermark => watermark.Message == this.CurrentWatermark.Message))
					return false;
			}

			return true;
		}

		private void Update_Execute(WatermarkViewModel item)
		{
			if (item != null)
			{
				// Replaces the entry's data with the working copy's data.
				item.Data = this.CurrentWatermark.Data;
			}
		}

		/// <summary>
		/// Updating needs a loaded window, a writable entry, a non-blank message and data that
		/// differ from the entry's. For text, no other entry may have the same message; for images,
		/// the display name may match one entry at most, and that entry must be the selected one.
		/// </summary>
		private bool Update_CanExecute(WatermarkViewModel item)
		{
			if (!this.IsLoaded)
				return false;

			if (item == null || item.ReadOnly)
				return false;

			if (this.CurrentWatermark.Message.IsNullOrWhiteSpace())
				return false;

			if (this.CurrentWatermark.Data.Equals(item.Data))
				return false;

			if (!this.CurrentWatermark.IsImageWatermarkType)
			{
				if (this.Watermarks.Any(watermark => watermark != item && watermark.Message == this.CurrentWatermark.Message))
					return false;
			}
			else
			{

				var watermarks = this.Watermarks.Where(watermark => watermark.DisplayName == this.CurrentWatermark.DisplayName);
				if (watermarks.Count() > 1 || (watermarks.Count() == 1 && this.Watermarks.IndexOf(watermarks.First()) != this.lbWatermarks.SelectedIndex))
					return false;
			}

			return true;
		}

		/// <summary>
		/// Asks for confirmation in a popup owned by the main window; on OK the entry is removed
		/// and the first entry, or null if the list is empty, is selected.
		/// </summary>
		private void Delete_Execute(WatermarkViewModel item)
		{
			var window = new PopupWindow();
			window.SetLangService(aggregator.LangService);
			window.ShowCancel = true;
			window.Title = aggregator.LangService.GetLocalizedMessage(CapabilityType.ftWaterMark, "DeleteConfirmationMessageTitle");
			window.Content = new TextBlock
			{
				Text = aggregator.LangService.GetLocalizedMessage(CapabilityType.ftWaterMark, "DeleteConfirmationMessageText"),
				TextWrapping = TextWrapping.Wrap,
				Margin = new Thickness(23, 40, 23, 40)
			};
			window.Owner = Application.Current.MainWindow;
			window.WindowStartupLocation = WindowStartupLocation.CenterOwner;
			var result = window.ShowDialog();
			if (result.HasValue && result.Value)
			{
				this.Watermarks.Remove(item);
				this.lbWatermarks.SelectedItem = this.Watermarks.FirstOrDefault();
			}
		}

		/// <summary>
		/// Read-only entries and a null parameter cannot be deleted.
		/// </summary>
		private bool Delete_CanExecute(WatermarkViewModel item)
		{
			if (!this.IsLoaded)
				return false;

			if (item == null || item.ReadOnly)
				return false;

			return true;
		}

		/// <summary>
		/// Shows the Win32 open-file dialog through LibWrap, with buffers of 256 characters for the
		/// path and 64 for the title.
		/// </summary>
		private void Open_Execute(WatermarkViewModel item)
		{
			var ofn = new LibWrap.OpenFileName();

			ofn.structSize = Marshal.SizeOf(ofn);
			var filter = aggregator.LangService.GetLocalizedMessage(CapabilityType.ftWaterMark, "WatermarkImageFiles");
			// The localized text becomes a .NET format filled with the extension list; the "\0"
			// separators split description and pattern, and the double "\0" ends the filter list
			// as Win32 requires.
			ofn.filter = string.Format(filter.ToCSharpFormat("%s", ""), "bmp, *.dib, *.gif, *.jpg, *.jpeg, *.png, *.tiff, *.tif)\0*.bmp; *.dib; *.gif; *.jpg; *.jpeg; *.png; *.tiff; *.tif\0\0");
			ofn.file = new String(new Char[256]);
			ofn.maxFile = ofn.file.Length;
			ofn.fileTitle = new String(new Char[64]);
			ofn.maxFileTitle = ofn.fileTitle.Length;
			// Only existing files can be chosen.
			ofn.flags = LibWrap.OFN_FILEMUSTEXIST | LibWrap.OFN_PATHMUSTEXIST;

			if (LibWrap.GetOpenFileName(ofn))
			{
				// The chosen path goes to tbFile and the file title to tbName, then the preview is
				// redrawn.
				var file = LibWrap.ToCSharpFormat(ofn.file);
				this.tbFile.Text = file;
				this.tbName.Text = ofn.fileTitle;
				UpdatePreview();
			}
		}

		private bool Open_CanExecute(WatermarkViewModel item)
		{
			// The button asks before its CommandParameter binding has a value.
			if (item == null || !item.IsImageWatermarkType)
				return false;
			return true;
		}

		private void rdAlign_Checked(object sender, RoutedEventArgs e)
		{
			UpdatePreview();
		}

		/// <summary>
		/// Shows a modal yes/cancel popup centered on the main window, at most 444 wide and sized
		/// to its text height; it returns true only on a positive result.
		/// </summary>
		private bool ShowPopupDialog(string title, string text)
		{
			var window = new PopupWindow();
			window.SetLangService(aggregator.LangService);

			window.ShowCancel = true;
			window.Title = title;
			window.Content = new TextBlock
			{
				Text = text,
				TextWrapping = TextWrapping.Wrap,
				Margin = new Thickness(23, 40, 23, 40)
			};
			window.MaxWidth = 444;
			window.SizeToContent = SizeToContent.Height;
			window.VerticalContentAlignment = VerticalAlignment.Center;
			window.HorizontalContentAlignment = HorizontalAlignment.Center;
			window.Owner = Application.Current.MainWindow;
			window.WindowStartupLocation = WindowStartupLocation.CenterOwner;
			window.SetLangService(aggregator.LangService);
			var result = window.ShowDialog();
			return result.HasValue && result.Value;

		}

		/// <summary>
		/// Item of cbFontColor: Name is the localized label and Index the color code used as the
		/// selected value.
		/// </summary>
		public class ColorItem
		{
			public ColorItem(string name, int index)
			{
				this.Name = name;
				this.Index = index;
			}

			public string Name
			{
				get;
				set;
			}

			public int Index
			{
				get;
				set;
			}

			public Color Color
			{
				get
				{
					// Looks the code up in WatermarkColorsTable through GetColorValue with a
					// second argument of 1.
					return WatermarkColorsTable.GetColor(WatermarkColorsTable.GetColorValue(this.Index, 1));
				}
			}
		}

	}

}
