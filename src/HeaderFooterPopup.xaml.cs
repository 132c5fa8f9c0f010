/*
 * Runs a popup for editing print header and footer settings and shows a live bitmap preview of
 * them. The constructor loads HeaderFooterData into a HeaderFooterViewModel through SetContent,
 * which also fills the six slot combo boxes, the font controls and the preview background from the
 * aggregator's services. Each PropertyChanged raised by the view model refreshes the Reset button
 * and calls UpdatePreview. UpdatePreview has the service draw into a WriteableBitmap and then
 * makes white pixels transparent so the page image behind it shows. The Reset button is created
 * only when the template is applied, and GetCurrentData hands the edited data back to the caller.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Markup.Localizer;
using TouchBasedUI.Common;
using System.Runtime.InteropServices;

namespace TouchBasedUI
{
    public partial class HeaderFooterPopup : PopupWindow
    {
        /// <summary>
        /// Control IDs for the six slot combo boxes; SetContent passes them to GetHeaderFooterItems
        /// and GetControlTooltip as lookup keys for captions and tooltips.
        /// </summary>
        public const string Combobox_HeaderLeft = "LeftHeaderCombobox";
        public const string Combobox_HeaderCenter = "CenterHeaderCombobox";
        public const string Combobox_HeaderRight = "RightHeaderCombobox";
        public const string Combobox_FooterLeft = "LeftFooterCombobox";
        public const string Combobox_FooterCenter = "CenterFooterCombobox";
        public const string Combobox_FooterRight = "RightFooterCombobox";

        /// <summary>
        /// The position of each entry is its item key: GetHeaderFooterItems stores index i as the
        /// combo box value and casts it to DevModeDef.HeaderFooter, so reordering these shifts the
        /// values held in the slots. Key 0 belongs to the first entry, and UpdateUseHeaderFooter
        /// counts a slot holding 0 as empty.
        /// </summary>
        private readonly string[] ContentStrings = {
            "None",
            "ShortDate",
            "LongDate",
            "ShortTime",
            "LongTime",
            "PageNumber",
            "LogonName",
            "ComputerName"
        };

        private readonly string[] ColorStrings = new String[]
        {
            "Gray",
            "Red",
            "Yellow",
            "Green",
            "Cyan",
            "Blue",
            "Magenta"
        };
        private ServiceAggregator aggregator;
        /// <summary>
        /// Settings the Reset button restores; IsDefaultSettings compares the current data with it.
        /// </summary>
        private HeaderFooterData defaultData;

        /// <summary>
        /// Scale from paper dimensions to preview pixels; the same factor is also passed to
        /// DrawHeaderFooterImage together with the bitmap.
        /// </summary>
        private const float IMAGE_QUALITY_FACTOR = 0.1f;
        /// <summary>
        /// Refreshed from the service in SetContent and at the start of every UpdatePreview;
        /// IsColorMode and the bitmap size read them.
        /// </summary>
        private PaperSizeData currentPaperSize;
        private OrientationData currentOrientationData;
        private ColorModeData currentColorMode;

        /// <summary>
        /// The language service is set before InitializeComponent. data is assigned before
        /// SetContent, which builds the view model from it. DataContext is this, so XAML bindings
        /// resolve CurrentHeaderFooter and IsDrawPerSideEnabled. It is set after SetContent,
        /// because CurrentHeaderFooter has no change notification: the bindings must find it
        /// already assigned.
        /// </summary>
        public HeaderFooterPopup(ServiceAggregator aggregator, HeaderFooterData data, HeaderFooterData defaultData)
        {
            if (aggregator == null)
            {
                throw new ArgumentNullException("aggregator");
            }
            this.defaultData = defaultData;
            this.aggregator = aggregator;
            this.SetLangService(aggregator.LangService);
            this.InitializeComponent();
            this.data = data;
            SetContent();
            this.DataContext = this;
        }
        
        /// <summary>
        /// Reads the cached currentColorMode, so it reflects the value loaded by the last
        /// SetContent or UpdatePreview call rather than querying the service.
        /// </summary>
        private bool IsColorMode
        {
            get
            {
                return currentColorMode.wColorMode == (ushort)DevModeDef.ColorMode.Color;
            }
        }

        public HeaderFooterViewModel CurrentHeaderFooter { get; set; }

        public bool IsDrawPerSideEnabled
        {
            get
            {
                // Asked of the service on each read; the result is not cached.
                return aggregator.Service.IsCapabilityEnabled(aggregator.Service.GetFeatureName(CapabilityType.ctHeaderFooterDrawPerSide));
            }
        }

        public HeaderFooterData GetCurrentData()
        {
            // Returns the view model's Data, which after a reset is the defaultData passed to the
            // constructor.
            return this.CurrentHeaderFooter.Data;
        }

        private HeaderFooterData data;
        #region Preview
        public void SetContent()
        {
            // Load header/footer stuff //
            this.CurrentHeaderFooter = new HeaderFooterViewModel(data);

            // The dialog title and the two group captions come from the header/footer feature's
            // localized control descriptors.
            FeatureService.FeatureDescriptor headerFooterDescriptor = aggregator.LangService.GetFetureDescriptor(CapabilityType.ctHeaderFooter);
            var textDescriptor = headerFooterDescriptor.GetControlDesc("HeaderFooterDialogTitle");
            this.Title = textDescriptor.Text;
            var headerDesc = headerFooterDescriptor.GetControlDesc("HeaderGroupTitle");
            var footerDesc = headerFooterDescriptor.GetControlDesc("FooterGroupTitle");
            this.tbHeader.Text = headerDesc.Text;
            this.tbFooter.Text = footerDesc.Text;
            
            // Loaded here so IsColorMode and the orientation can pick the preview background
            // below; UpdatePreview loads them again.
            currentPaperSize = aggregator.Service.GetFeatureData_Current<PaperSizeData>(CapabilityType.ftPaperSize);
            currentOrientationData = aggregator.Service.GetFeatureData_Current<OrientationData>(CapabilityType.ftOrientation);
            currentColorMode = aggregator.Service.GetFeatureData_Current<ColorModeData>(CapabilityType.ftColorMode);

            // Load font stuff //
            string fontFeatureName = aggregator.Service.GetFeatureName(CapabilityType.ftWaterMark);
            // The Draw Per Side label and the color names are looked up under the watermark
            // feature's name, and the color list is shown only when the color mode capability is
            // enabled.
            var isEnabledFontColor = aggregator.Service.IsCapabilityEnabled(aggregator.Service.GetFeatureName(CapabilityType.ftColorMode));

            // Item1 is the minimum and Item2 the maximum font size the service allows.
            var fontLimits = aggregator.Service.GetHeaderFooterTextFontLimits();
            nsFontSize.MinValue = fontLimits.Item1;
            nsFontSize.MaxValue = fontLimits.Item2;

            cbFontFamily.ItemsSource = aggregator.Service.GetFontNames();
            cbDrawPerSide.Content = aggregator.LangService.GetLocalizedString(fontFeatureName, "Draw Per Side");
            if (isEnabledFontColor)
            {
                // Each color keeps its number while its name is localized; with SelectedValuePath
                // set to Index, selecting Red yields 2 as the value.
                var fontColors = new List<WatermarkPopup.ColorItem>
                {
                    new WatermarkPopup.ColorItem("Gray", 1),
                    new WatermarkPopup.ColorItem("Red", 2),
                    new WatermarkPopup.ColorItem("Yellow", 3),
                    new WatermarkPopup.ColorItem("Green", 4),
                    new WatermarkPopup.ColorItem("Cyan", 5),
                    new WatermarkPopup.ColorItem("Blue", 6),
                    new WatermarkPopup.ColorItem("Magenta", 7)
                };
                cbFontColor.ItemsSource = fontColors
                    .ConvertAll(item => new WatermarkPopup.ColorItem(aggregator.LangService.GetLocalizedString(fontFeatureName, item.Name), item.Index));
                cbFontColor.SelectedValuePath = "Index";
            }
            else
            {
                // With color disabled the whole font color row is hidden rather than left empty.
                fontColorGrid.Visibility = Visibility.Collapsed;
            }

            // Load items in comboboxes //
            cbHeaderLeft.DisplayMemberPath = "Value";
            // Every slot combo box shows the localized caption (Value) and yields the numeric key
            // (Key) as its selected value, the same ushort form the view model's slot properties
            // use.
            cbHeaderLeft.SelectedValuePath = "Key";
            cbHeaderCenter.DisplayMemberPath = "Value";
            cbHeaderCenter.SelectedValuePath = "Key";
            cbHeaderRight.DisplayMemberPath = "Value";
            cbHeaderRight.SelectedValuePath = "Key";

            cbFooterLeft.DisplayMemberPath = "Value";
            cbFooterLeft.SelectedValuePath = "Key";
            cbFooterCenter.DisplayMemberPath = "Value";
            cbFooterCenter.SelectedValuePath = "Key";
            cbFooterRight.DisplayMemberPath = "Value";
            cbFooterRight.SelectedValuePath = "Key";

            // Each combo box gets its own list because captions are looked up per control ID.
            cbHeaderLeft.ItemsSource = GetHeaderFooterItems(Combobox_HeaderLeft);
            cbHeaderCenter.ItemsSource = GetHeaderFooterItems(Combobox_HeaderCenter);
            cbHeaderRight.ItemsSource = GetHeaderFooterItems(Combobox_HeaderRight);
            cbFooterLeft.ItemsSource = GetHeaderFooterItems(Combobox_FooterLeft);
            cbFooterCenter.ItemsSource = GetHeaderFooterItems(Combobox_FooterCenter);
            cbFooterRight.ItemsSource = GetHeaderFooterItems(Combobox_FooterRight);

            var headerLeftTooltip = headerFooterDescriptor.GetControlTooltip(Combobox_HeaderLeft);
            var headerCenterTooltip = headerFooterDescriptor.GetControlTooltip(Combobox_HeaderCenter);
            var headerRightTooltip = headerFooterDescriptor.GetControlTooltip(Combobox_HeaderRight);
            var footerLeftTooltip = headerFooterDescriptor.GetControlTooltip(Combobox_FooterLeft);
            var footerCenterTooltip = headerFooterDescriptor.GetControlTooltip(Combobox_FooterCenter);
            var footerRightTooltip = headerFooterDescriptor.GetControlTooltip(Combobox_FooterRight);

            // A tooltip bubble is attached only when a non-empty text exists for that control.
            if (!headerLeftTooltip.IsNullOrEmpty())
            {
                cbHeaderLeft.ToolTip = new Bubble(headerLeftTooltip);
            }
            if (!headerCenterTooltip.IsNullOrEmpty())
            {
                cbHeaderCenter.ToolTip = new Bubble(headerCenterTooltip);
            }
            if (!headerRightTooltip.IsNullOrEmpty())
            {
                cbHeaderRight.ToolTip = new Bubble(headerRightTooltip);
            }
            if (!footerLeftTooltip.IsNullOrEmpty())
            {
                cbFooterLeft.ToolTip = new Bubble(footerLeftTooltip);
            }
            if (!footerCenterTooltip.IsNullOrEmpty())
            {
                cbFooterCenter.ToolTip = new Bubble(footerCenterTooltip);
            }
            if (!footerRightTooltip.IsNullOrEmpty())
            {
                cbFooterRight.ToolTip = new Bubble(footerRightTooltip);
            }
            // Subscribe and bind value changed handler //
            CurrentHeaderFooter.PropertyChanged += (sender, e) =>
            {
                // Any property change, including the null-named one raised by a reset, re-checks
                // the Reset button and redraws the preview.
                SetResetButtonState();
                UpdatePreview();
            };


            // Set preview background //
            var resourceName = string.Format(
                "pack://application:,,,/TouchBasedUI;component/Res/Preview/ps_{0}_{1}_1up.png",
                currentOrientationData.wOrientation == DevModeDef.DMORIENT_PORTRAIT ? "p" : "l",
                IsColorMode ? "c" : "g");
            // The background image name encodes orientation and color mode: portrait in color
            // gives ps_p_c_1up.png, any other orientation in grayscale gives ps_l_g_1up.png.
            previewBackground.Source = new BitmapImage(new Uri(resourceName, UriKind.RelativeOrAbsolute));
            // Draws the first preview, since no property has changed yet.
            UpdatePreview();
        }

        /// <summary>
        /// Null until OnApplyTemplate runs; SetResetButtonState checks for that.
        /// </summary>
        private Button ResetButton;
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            // The button goes into the template's BottomPanel grid; if the template has no such
            // grid the button is still created and kept up to date but never shown.
            var bottomGrid = this.GetTemplateChild("BottomPanel") as Grid;
            var cbButtonStyle = this.FindResource("CommonButtonStyle") as Style;

            ResetButton = new Button();
            ResetButton.Style = cbButtonStyle;
            ResetButton.Width = 130;
            ResetButton.HorizontalAlignment = HorizontalAlignment.Left;
            ResetButton.Content = aggregator.LangService.GetLocalizedString("Common", "Reset");
            // Starts disabled when the loaded data already equals the defaults.
            ResetButton.IsEnabled = !IsDefaultSettings();
            ResetButton.Click += new RoutedEventHandler(ResetButton_Click);
            if (bottomGrid != null)
            {
                bottomGrid.Children.Add(ResetButton);
            }
        }

        private List<KeyValuePair<ushort, string>> GetHeaderFooterItems(string cntrlID)
        {
            // Builds one key/caption pair per ContentStrings entry, keys running from 0 to 7.
            var items = new List<KeyValuePair<ushort, string>>(ContentStrings.Count());
            
            for (ushort i = 0; i < ContentStrings.Count(); i++)
            {
                string caption = aggregator.LangService.GetItemLocalizedString(CapabilityType.ctHeaderFooter, cntrlID, ContentStrings[i]);

                // A caption starting with < is replaced by the service's header/footer text for
                // the enum value with the same index, so index 5 gives the text for
                // (DevModeDef.HeaderFooter)5. A null caption is kept as null.
                if (caption != null && caption.StartsWith("<"))
                {
                    caption = aggregator.LangService.GetHeaderFooterText((DevModeDef.HeaderFooter)i);
                }

                items.Add(new KeyValuePair<ushort, string>(i, caption));
            }

            return items;
        }

        private void UpdatePreview()
        {
            currentPaperSize = aggregator.Service.GetFeatureData_Current<PaperSizeData>(CapabilityType.ftPaperSize);
            currentOrientationData = aggregator.Service.GetFeatureData_Current<OrientationData>(CapabilityType.ftOrientation);
            currentColorMode = aggregator.Service.GetFeatureData_Current<ColorModeData>(CapabilityType.ftColorMode);

            // The bitmap is created on the first call only; later calls redraw into the same
            // bitmap, so its size follows the paper size and orientation read at that first call.
            var previewSourceImage = previewImage.Source.As<WriteableBitmap>();
            if (previewSourceImage == null)
            {
                // Non-positive paper sizes fall back to 2100 by 2970 before scaling, e.g. 2100 *
                // 0.1 gives 210 and 2970 * 0.1 gives 297 pixels.
                var width = (int)((currentPaperSize.wPaperWidth <= 0 ? 2100 : currentPaperSize.wPaperWidth) * IMAGE_QUALITY_FACTOR);
                var height = (int)((currentPaperSize.wPaperLength <= 0 ? 2970 : currentPaperSize.wPaperLength) * IMAGE_QUALITY_FACTOR);
                bool isPortrait = currentOrientationData.wOrientation == DevModeDef.DMORIENT_PORTRAIT;
                // Any orientation other than portrait swaps the sides, so the fallback becomes 297
                // wide by 210 high.
                if (!isPortrait)
                {
                    var tmp = width;
                    width = height;
                    height = tmp;
                }
                // Bgra32 gives four bytes per pixel, which the loop below relies on when it steps
                // by j * 4.
                previewSourceImage = new WriteableBitmap(width, height, 96, 96, PixelFormats.Bgra32, null);
                previewImage.Source = previewSourceImage;
            }
            // The back buffer is written only between Lock and Unlock, so drawing and the pixel
            // pass stay inside the try, and Unlock runs in finally even if the service throws.
            previewSourceImage.Lock();
            try
            {
                var hfData = CurrentHeaderFooter.Data;
                // Outside color mode the chosen color is mapped to its gray equivalent before
                // drawing, so the text is drawn in gray on the grayscale background.
                if (!IsColorMode)
                {
                    var rgb = WatermarkColorsTable.GetColor(hfData.Color);
                    var gray = WatermarkColorsTable.ColorToGray(rgb);
                    hfData.Color = WatermarkColorsTable.GetColorValue(gray);
                }

                // Margins are two seventeenths of the width and two twenty-fourths of the height
                // in integer division: a 210 by 297 bitmap gets 420 / 17 = 24 and 594 / 24 = 24
                // pixels.
                const int widthByInch = 17;
                const int heightByInch = 24;
                Size stepMargins = new Size(
                    previewSourceImage.PixelWidth * 2 / widthByInch,
                    previewSourceImage.PixelHeight * 2 / heightByInch);
                // The draw area starts at the margins, and its last two values are the bitmap size
                // minus both margins, 162 and 249 for that example.
                RECT drawAreaRect = new RECT(
                    (int)stepMargins.Width,
                    (int)stepMargins.Height,
                    (int)(previewSourceImage.PixelWidth - 2 * stepMargins.Width),
                    (int)(previewSourceImage.PixelHeight - 2 * stepMargins.Height));
                // The service renders straight into the locked back buffer at the bitmap's pixel
                // size.
                this.aggregator.Service.DrawHeaderFooterImage(hfData, previewSourceImage.PixelWidth, previewSourceImage.PixelHeight, IMAGE_QUALITY_FACTOR, drawAreaRect, previewSourceImage.BackBuffer);

                for (int i = 0; i < previewSourceImage.PixelHeight; i++)
                {
                    for (int j = 0; j < previewSourceImage.PixelWidth; j++)
                    {
                        // Reading the four bytes of a Bgra32 pixel as a little-endian int gives
                        // 0xAARRGGBB.
                        var ptr = previewSourceImage.BackBuffer + previewSourceImage.BackBufferStride * i + j * 4;
                        uint color = (uint)Marshal.ReadInt32(ptr);
                        // Pure white pixels get alpha 0 so the background image shows through;
                        // every other pixel gets alpha 0xFF, e.g. 0x00FF0000 becomes opaque red
                        // 0xFFFF0000.
                        if ((color & 0xFFFFFF) == 0xFFFFFF)
                        {
                            color &= 0x00FFFFFF;
                        }
                        else
                        {
                            color |= 0xff000000;
                        }
                        Marshal.WriteInt32(ptr, (int)color);
                    }
                }
                
                // Marks the whole bitmap as changed so WPF redraws it after Unlock.
                previewSourceImage.AddDirtyRect(new Int32Rect(0, 0, previewSourceImage.PixelWidth, previewSourceImage.PixelHeight));
            }
            finally
            {
                previewSourceImage.Unlock();
            }
        }

        #endregion

        /// <summary>
        /// The bindings can change the data before the template creates the Reset button; its
        /// first state is then set in OnApplyTemplate.
        /// </summary>
        private void SetResetButtonState()
        {
            if (this.ResetButton != null)
                this.ResetButton.IsEnabled = !IsDefaultSettings();
        }

        private bool IsDefaultSettings()
        {
            // Needs defaultData to be non-null, because the constructor checks only the
            // aggregator; the result depends on how HeaderFooterData implements Equals.
            return this.defaultData.Equals(this.GetCurrentData());
        }

        private void ResetButton_Click(object sender, RoutedEventArgs e)
        {
            // The Data setter raises PropertyChanged with a null name, which refreshes every
            // binding and, through the handler in SetContent, the button and the preview.
            this.CurrentHeaderFooter.Data = this.defaultData;
        }
    }


    /// <summary>
    /// Wraps a HeaderFooterData for binding: each property setter writes one field of the data and
    /// raises PropertyChanged with its own name.
    /// </summary>
    public class HeaderFooterViewModel : System.ComponentModel.INotifyPropertyChanged
    {
        private HeaderFooterData data;
        /// <summary>
        /// Fixed shade used by the FontColorIndex setter when turning a color index into a color
        /// value.
        /// </summary>
        private int FontShadeIndex = 2;

        public HeaderFooterViewModel(HeaderFooterData data)
        {
            this.data = data;
        }

        public HeaderFooterData Data
        {
            get { return this.data; }
            set
            {
                this.data = value;
                // A null property name tells WPF that every property may have changed.
                this.OnPropertyChanged(null);
            }
        }

        private void UpdateUseHeaderFooter()
        {
            var data = this.Data;
            // The flag is 1 when any of the six slots is nonzero and 0 when all are 0, e.g.
            // setting only HeaderLeft to 5 gives 1, and setting it back to 0 gives 0 again.
            this.data.UseHeaderFooter = (data.LeftHeader != 0 || data.CenterHeader != 0 || data.RightHeader != 0 ||
                                        data.LeftFooter != 0 || data.CenterFooter != 0 || data.RightFooter != 0) ? (ushort)0x01 : (ushort)0x00;
        }

        #region Font
        public string FontName
        {
            get { return this.data.FontName; }
            set
            {
                this.data.FontName = value;
                this.OnPropertyChanged("FontName");
            }
        }
        public ushort FontSize
        {
            get { return this.data.FontSize; }
            set
            {
                this.data.FontSize = value;
                this.OnPropertyChanged("FontSize");
            }
        }

        public int FontColorIndex
        {
            get
            {
                // Returns the index of the first color table row that contains the current color
                // value, or 1 when no row contains it.
                return WatermarkColorsTable.ColorsTable.IndexOf(colorTable => colorTable.Any(color => color == data.Color)) ?? 1;
            }
            set
            {
                // A color of any shade in a row reads back as that row, but setting a row always
                // stores the value at the FontShadeIndex shade.
                var shadeIndex = FontShadeIndex;
                this.data.Color = WatermarkColorsTable.GetColorValue(value, shadeIndex);

                this.OnPropertyChanged("FontColorIndex");
            }
        }
        #endregion

        #region header footer
        /// <summary>
        /// Slot setters recompute UseHeaderFooter before notifying, so handlers already see the
        /// updated flag.
        /// </summary>
        public ushort HeaderLeft
        {
            get { return this.data.LeftHeader; }
            set
            {
                this.data.LeftHeader = value;
                UpdateUseHeaderFooter();
                this.OnPropertyChanged("HeaderLeft");
            }
        }
        public ushort HeaderCenter
        {
            get { return this.data.CenterHeader; }
            set
            {
                this.data.CenterHeader = value;
                UpdateUseHeaderFooter();
                this.OnPropertyChanged("HeaderCenter");
            }
        }
        public ushort HeaderRight
        {
            get { return this.data.RightHeader; }
            set
            {
                this.data.RightHeader = value;
                UpdateUseHeaderFooter();
                this.OnPropertyChanged("HeaderRight");
            }
        }

        public ushort FooterLeft
        {
            get { return this.data.LeftFooter; }
            set
            {
                this.data.LeftFooter = value;
                UpdateUseHeaderFooter();
                this.OnPropertyChanged("FooterLeft");
            }
        }
        public ushort FooterCenter
        {
            get { return this.data.CenterFooter; }
            set
            {
                this.data.CenterFooter = value;
                UpdateUseHeaderFooter();
                this.OnPropertyChanged("FooterCenter");
            }
        }
        public ushort FooterRight
        {
            get { return this.data.RightFooter; }
            set
            {
                this.data.RightFooter = value;
                UpdateUseHeaderFooter();
                this.OnPropertyChanged("FooterRight");
            }
        }
        public bool IsDrawPerSide
        {
            // Any nonzero DrawPerSide reads as true; writing stores exactly 1 or 0.
            get { return this.data.DrawPerSide != 0; }
            set
            {
                this.data.DrawPerSide = value ? (ushort)1 : (ushort)0;
                this.OnPropertyChanged("IsDrawPerSide");
            }
        }
        #endregion

        protected void OnPropertyChanged(string property)
        {
            // Handlers are called only when at least one is attached.
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(property));
            }
        }

        #region INotifyPropertyChanged Members

        /// <summary>
        /// SetContent subscribes here to refresh the Reset button and the preview.
        /// </summary>
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        #endregion
    }

}
