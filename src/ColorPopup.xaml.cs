/*
 * Lets the user tune color adjustment options against a live before/after preview image. The
 * constructor loads each adjustment option from the service into optionInfos and copies its value
 * into OptionValues, the working copy the UI edits. It also derives OptionEnables and
 * OptionVisible from the color mode and the use-preferred-color setting. Slider and checkbox
 * changes redraw the preview through UpdateBitmap and refresh the Reset button. Values go back to
 * the options, and are batch-updated, only when the window closes with DialogResult true; the
 * preview image path is saved to the registry at that point too.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using TouchBasedUI.Common;

namespace TouchBasedUI
{
    /// <summary>
    /// Interaction logic for ColorPopup.xaml
    /// </summary>
    public partial class ColorPopup : PopupWindow, INotifyPropertyChanged
    {
        private const string RegistrySection = "UIColorPreview";
        private const string RegistryKey = "FileName";
        /// <summary>
        /// Fallback for any adjustment missing from OptionValues when the preview is rendered.
        /// </summary>
        private const int OPTION_DEFAULT = 50;

        private ServiceAggregator aggregator;
        /// <summary>
        /// The live options, keyed by type; they change only in the Closed handler, so Cancel and
        /// Reset never touch them.
        /// </summary>
        private Dictionary<FeatureOptionType, FeatureOptionInfo> optionInfos;
        private bool isColor;
        private bool isColorSupported;
        private bool isUsePreferredColorSupported;
        private Button ResetButton;
        /// <summary>
        /// Bgra32 conversion of the current preview source. It is set back to null whenever a new
        /// image loads, so UpdateBitmap rebuilds it and the AfterImage bitmap at the new size.
        /// </summary>
        private FormatConvertedBitmap convertedSource;

        public ColorPopup(ServiceAggregator aggregator)
        {
            this.aggregator = aggregator;
            // Types for which GetFeatureOption returns null are dropped, so every dictionary built
            // below holds only options the service reports. ToDictionary throws if two options
            // share a Type.
            this.optionInfos = DataToOptionMapping.GetOptionTypes(CapabilityType.ftAdjustment).Select(type => aggregator.Service.GetFeatureOption(type)).Where(option => option != null).ToDictionary(option => option.Type);
            this.OptionValues = optionInfos.ToDictionary(pair => pair.Key, pair => Convert.ToInt32(pair.Value.Value));

            FeatureOptionInfo colorOption = this.aggregator.Service.GetFeatureOption(FeatureOptionType.ColorModeData_wColorMode);
            // Color is assumed only when the color-mode option exists and its value equals Color;
            // a missing option counts as monochrome.
            this.isColor = colorOption != null && Convert.ToInt16(colorOption.Value) == (int)DevModeDef.ColorMode.Color;
            FeatureOptionInfo preferredColorOption = this.aggregator.Service.GetFeatureOption(FeatureOptionType.ColorAdjustment_UsePreferredColor);
            // A missing use-preferred-color option counts as not supported.
            this.isUsePreferredColorSupported = preferredColorOption == null ? false : preferredColorOption.IsVisible;

            this.isColorSupported = aggregator.Service.IsCapabilityEnabled(aggregator.Service.GetFeatureName(CapabilityType.ftColorMode));

            OptionEnables = optionInfos.ToDictionary(pair => pair.Key, pair => !pair.Value.IsDisabled);
            OptionVisible = optionInfos.ToDictionary(pair => pair.Key, pair => pair.Value.IsVisible);
            OptionLabels = optionInfos.ToDictionary(pair => pair.Key, pair => aggregator.LangService.GetLabelText(pair.Key));
            // In monochrome mode only brightness and contrast stay enabled and every other
            // adjustment is disabled. The keys are copied with ToArray so that assigning into the
            // dictionary inside the loop does not disturb the enumeration.
            if(!IsColor)
            {
                foreach(FeatureOptionType type in OptionEnables.Keys.ToArray())
                {
                    switch (type)
                    {
                        case FeatureOptionType.ColorAdjustment_wBrightness:
                        case FeatureOptionType.ColorAdjustment_wContrast:
                            // Keep enabled
                            break;

                        default:
                            OptionEnables[type] = false;
                            break;
                    }
                }
            }

            // RGB sliders and preferred-color sliders are shown exclusively, chosen by the
            // option's current value. Object.Equals compares boxed values, so only a value boxed
            // as ushort 1 selects the preferred-color set; an int 1 would compare unequal.
            if (IsUsePreferredColorSupported)
            {
                foreach (FeatureOptionType type in OptionEnables.Keys.ToArray())
                {
                    switch (type)
                    {
                        case FeatureOptionType.ColorAdjustment_wBrightness:
                        case FeatureOptionType.ColorAdjustment_wContrast:
                        case FeatureOptionType.ColorAdjustment_wSaturation:
                            break;

                        case FeatureOptionType.ColorAdjustment_wRed:
                        case FeatureOptionType.ColorAdjustment_wGreen:
                        case FeatureOptionType.ColorAdjustment_wBlue:
                            OptionVisible[type] = !Object.Equals(preferredColorOption.Value, (ushort)1);
                            break;

                        case FeatureOptionType.ColorAdjustment_PreferredColorSkin:
                        case FeatureOptionType.ColorAdjustment_PreferredColorGrass:
                        case FeatureOptionType.ColorAdjustment_PreferredColorSky:
                            OptionVisible[type] = Object.Equals(preferredColorOption.Value, (ushort)1);
                            break;
                    }
                }
            }
            else
            {
                // Without preferred-color support the RGB sliders are always shown and the
                // preferred-color sliders always hidden, whatever IsVisible the service reported.
                foreach (FeatureOptionType type in OptionEnables.Keys.ToArray())
                {
                    switch (type)
                    {
                        case FeatureOptionType.ColorAdjustment_wBrightness:
                        case FeatureOptionType.ColorAdjustment_wContrast:
                        case FeatureOptionType.ColorAdjustment_wSaturation:
                            break;

                        case FeatureOptionType.ColorAdjustment_wRed:
                        case FeatureOptionType.ColorAdjustment_wGreen:
                        case FeatureOptionType.ColorAdjustment_wBlue:
                            OptionVisible[type] = true;
                            break;

                        case FeatureOptionType.ColorAdjustment_PreferredColorSkin:
                        case FeatureOptionType.ColorAdjustment_PreferredColorGrass:
                        case FeatureOptionType.ColorAdjustment_PreferredColorSky:
                            OptionVisible[type] = false;
                            break;
                    }
                }
            }

            this.SetLangService(aggregator.LangService);
            // All dictionaries are filled before this call, so the bindings created while the XAML
            // loads read complete values.
            InitializeComponent();
            btImportImage.Content = aggregator.LangService.GetLocalizedString("Common", "Import Image");
            btDefaultImage.Content = aggregator.LangService.GetLocalizedString("Common", "Default Image");

            if (IsUsePreferredColorSupported)
            {
                // Setting IsChecked here can raise the Checked handler. That handler is harmless
                // at this point: ResetButton is still null and UpdateBitmap returns early because
                // no preview source exists yet.
                this.cbUsePreferenceColorControl.IsChecked = Object.Equals(preferredColorOption.Value, (ushort)1);
            }
            // On OK, every working value is written back to its option and all options are sent in
            // one batch update, changed or not.
            Closed += (sender, e) =>
            {
                if (DialogResult == true)
                {
                    foreach (KeyValuePair<FeatureOptionType, int> pair in this.OptionValues)
                    {
                        switch(pair.Key)
                        {
                            // These three options are written as short and all others as ushort.
                            // The cast keeps only the low 16 bits of the int working value.
                            case FeatureOptionType.ColorAdjustment_PreferredColorSkin:
                            case FeatureOptionType.ColorAdjustment_PreferredColorGrass:
                            case FeatureOptionType.ColorAdjustment_PreferredColorSky:
                                optionInfos.FindObject(pair.Key).Safely(info => info.SetValue((short)pair.Value));
                                break;
                                
                            default:
                                optionInfos.FindObject(pair.Key).Safely(info => info.SetValue((ushort)pair.Value));
                                break;
                        }
                    }
                    this.aggregator.BatchUpdate.Update(null, optionInfos.Values.ToArray());
                    // Writes the current preview path; after Default Image this is null.
                    this.aggregator.SettingsService.RegistryHandler.WriteString(RegistrySection, RegistryKey, ImagePathInRegistry, -1);
                }
            };

            // The default URI is set before the registry is read so the fallback below can use it.
            DefaultImageUri = "/Res/Popup/pop_ad_c_pre_im.png";
            ImagePathInRegistry = this.aggregator.SettingsService.RegistryHandler.ReadString(RegistrySection, RegistryKey, -1);
            // An empty stored path or a file that no longer exists falls back to the default
            // image.
            if (Helpers.IsNullOrEmpty(ImagePathInRegistry) || !File.Exists(ImagePathInRegistry))
            {
                ImagePathInRegistry = DefaultImageUri;
            }
            // The result is ignored here; if loading fails, the preview is simply left empty.
            SetPreviewImage(ImagePathInRegistry);
        }

        /// <summary>
        /// The Reset button is built in code and added to the template's BottomPanel. If the
        /// template has no such Grid, the button is created and wired but never shown. ResetButton
        /// stays null until this runs, which is why other handlers check it.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            Grid bottomPanel = GetTemplateChild("BottomPanel") as Grid;
            ResetButton = new Button();
            ResetButton.Style = (Style)FindResource("CommonButtonStyle");
            ResetButton.Width = 130;
            ResetButton.HorizontalAlignment = HorizontalAlignment.Left;
            ResetButton.Content = aggregator.LangService.GetLocalizedString("Common", "Reset");
            // Starts disabled when every working value already equals its option's default.
            ResetButton.IsEnabled = !IsDefaultSettings();
            ResetButton.Click += new RoutedEventHandler(ResetButton_Click);
            
            if(bottomPanel != null)
            {
                bottomPanel.Children.Add(ResetButton);
            }
        }

        /// <summary>
        /// Reset rebuilds the working copy from the options' defaults; the options themselves
        /// change only on OK, so Cancel leaves them alone. A new dictionary instance is assigned,
        /// so bindings must be told.
        /// </summary>
        void ResetButton_Click(object sender, RoutedEventArgs e)
        {
            this.OptionValues = optionInfos.ToDictionary(
                pair => pair.Key, 
                pair => Convert.ToInt32(pair.Value.DefaultValue));
            if(IsUsePreferredColorSupported)
            {
                // The indexer throws if UsePreferredColor is not among the adjustment options.
                // Changing IsChecked raises Checked or Unchecked, which updates slider visibility
                // and the preview; if the state does not change, neither event fires.
                int usePreferred = OptionValues[FeatureOptionType.ColorAdjustment_UsePreferredColor];
                this.cbUsePreferenceColorControl.IsChecked = Object.Equals(usePreferred, 1);
            }
            OnPropertyChanged("OptionValues");
        }

        private bool IsDefaultSettings()
        {
            // True only if each working value, compared as a boxed int, equals its option's
            // default converted to int. Both dictionaries share the same keys, so the optionInfos
            // lookup cannot miss.
            return this.OptionValues.All(pair => Object.Equals(Convert.ToInt32(this.optionInfos[pair.Key].DefaultValue), pair.Value));
        }

        #region Properties

        /// <summary>
        /// The checkbox handlers change this working copy in place, and Reset replaces it; only the
        /// replacement raises PropertyChanged.
        /// </summary>
        public Dictionary<FeatureOptionType, int> OptionValues
        {
            get;
            private set;
        }

        /// <summary>
        /// The label of each adjustment's slider.
        /// </summary>
        public Dictionary<FeatureOptionType, string> OptionLabels
        {
            get;
            private set;
        }

        public Dictionary<FeatureOptionType, bool> OptionVisible 
        { 
            get; 
            private set; 
        }

        public Dictionary<FeatureOptionType, bool> OptionEnables
        { 
            get; 
            private set; 
        }

        public bool IsColor
        {
            get { return this.isColor; }
        }

        public bool IsColorSupported
        {
            get { return this.isColorSupported; }
        }

        public bool IsUsePreferredColorSupported
        {
            get { return this.isUsePreferredColorSupported; }
        }

        public bool IsUsePreferredColorNotSupported
        {
            // Always the negation of IsUsePreferredColorSupported.
            get { return !this.isUsePreferredColorSupported; }
        }

        /// <summary>
        /// The path saved on OK. It changes only after an import loads successfully, and Default
        /// Image sets it to null.
        /// </summary>
        private string ImagePathInRegistry
        {
            get;
            set;
        }
        #endregion

        #region Event handlers

        private void ImportImageBut_Click(object sender, RoutedEventArgs e)
        {
            // Calls the Win32 GetOpenFileName dialog through LibWrap. structSize must be set
            // before the call, and maxFile and maxFileTitle tell the dialog how large the
            // preallocated 256- and 64-char buffers are.
            LibWrap.OpenFileName openFileName = new LibWrap.OpenFileName();
            openFileName.structSize = Marshal.SizeOf(openFileName);
            // The Win32 filter format: a description and a pattern, each ending in \0, with a
            // final extra \0 closing the list.
            openFileName.filter = "All Supported Files (*.bmp, *.jpg, *.gif)\0*.bmp; *.jpg; *.gif\0\0";
            openFileName.file = new string(new char[256]);
            openFileName.maxFile = openFileName.file.Length;
            openFileName.fileTitle = new string(new char[64]);
            openFileName.maxFileTitle = openFileName.fileTitle.Length;
            openFileName.flags = LibWrap.OFN_FILEMUSTEXIST | LibWrap.OFN_PATHMUSTEXIST;
            if (LibWrap.GetOpenFileName(openFileName))
            {
                string file = LibWrap.ToCSharpFormat(openFileName.file);
                // The path is remembered only if the image actually loads into the preview.
                if (SetPreviewImage(file))
                {
                    ImagePathInRegistry = file;
                }
            }
        }

        /// <summary>
        /// Shows the default image and clears the stored path, so OK saves null.
        /// </summary>
        private void DefaultImageBut_Click(object sender, RoutedEventArgs e)
        {
            SetPreviewImage(DefaultImageUri);
            ImagePathInRegistry = null;
        }

        private bool SetPreviewImage(string uri)
        {
            try
            {
                // DecodePixelHeight 200 with no width set makes WPF decode the image scaled to 200
                // pixels high, keeping its aspect ratio. For example, a 4000x3000 file decodes to
                // about 267x200, which keeps the pixel buffer in UpdateBitmap small.
                BitmapImage srcBitmap = new BitmapImage();
                srcBitmap.BeginInit();
                srcBitmap.CacheOption = BitmapCacheOption.Default;
                srcBitmap.CreateOptions = BitmapCreateOptions.DelayCreation;
                srcBitmap.DecodePixelHeight = 200;
                srcBitmap.UriSource = new Uri(uri, UriKind.RelativeOrAbsolute);
                srcBitmap.EndInit();
                this.BeforeImage.Source = srcBitmap;
                // Drops the old conversion so UpdateBitmap creates a new one, and a new
                // WriteableBitmap, matching this image's size.
                this.convertedSource = null;
                UpdateBitmap();
            }
            catch
            {
                return false;
            }
            return true;
        }

        // Using a DependencyProperty as the backing store for DefaultImageUri.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty DefaultImageUriProperty =
            DependencyProperty.Register("DefaultImageUri", typeof(string), typeof(ColorPopup), new PropertyMetadata(""));

        public string DefaultImageUri
        {
            get { return (string)GetValue(DefaultImageUriProperty); }
            set { SetValue(DefaultImageUriProperty, value); }
        }

        /// <summary>
        /// Every slider change re-renders the preview and re-checks whether Reset has anything to
        /// undo.
        /// </summary>
        private void Slider_ValueChanged(object sender, EventArgs e)
        {
            UpdateBitmap();

            if (ResetButton != null)
            {
                ResetButton.IsEnabled = !IsDefaultSettings();
            }
        }

        private void UpdateBitmap()
        {
            try
            {
                // Returns early when there is no source yet, for example if this is called during
                // construction before any image loads.
                if (this.BeforeImage == null || this.BeforeImage.Source == null)
                {
                    return;
                }

                if (this.convertedSource == null)
                {
                    // Converting to Bgra32 guarantees 4 bytes per pixel, which the stride below
                    // relies on. The writable copy is created only when a new image loads and is
                    // reused for each later redraw.
                    this.convertedSource = new FormatConvertedBitmap(
                        (BitmapSource)BeforeImage.Source,
                        PixelFormats.Bgra32,
                        null,
                        0);
                    AfterImage.Source = new WriteableBitmap(this.convertedSource);
                }

                FormatConvertedBitmap srcBitmap = this.convertedSource;
                // An adjustment missing from OptionValues renders with 50. A missing color-mode
                // flag defaults to 1, which means color processing.
                int bright = OptionValues.FindValue(FeatureOptionType.ColorAdjustment_wBrightness) ?? OPTION_DEFAULT;
                int contrast = OptionValues.FindValue(FeatureOptionType.ColorAdjustment_wContrast) ?? OPTION_DEFAULT;
                int saturation = OptionValues.FindValue(FeatureOptionType.ColorAdjustment_wSaturation) ?? OPTION_DEFAULT;
                int redStrength = OptionValues.FindValue(FeatureOptionType.ColorAdjustment_wRed) ?? OPTION_DEFAULT;
                int greenStrength = OptionValues.FindValue(FeatureOptionType.ColorAdjustment_wGreen) ?? OPTION_DEFAULT;
                int blueStrength = OptionValues.FindValue(FeatureOptionType.ColorAdjustment_wBlue) ?? OPTION_DEFAULT;
                bool useColor = ((OptionValues.FindValue(FeatureOptionType.ColorAdjustment_bColorMode) ?? 1) != 0);

                // Bytes per row; for example, a 267-pixel-wide image gives a stride of 1068 and a
                // buffer of 1068 × 200 = 213600 bytes.
                int stride = srcBitmap.PixelWidth * 4;
                byte[] buffer = new byte[stride * srcBitmap.PixelHeight];
                srcBitmap.CopyPixels(buffer, stride, 0);

                // The buffer is written to the after-image right after this call, so the
                // adjustments are applied to its bytes in place. Each option is narrowed to
                // ushort.
                ImageProcessor.AdjustColors(buffer, srcBitmap.PixelWidth, srcBitmap.PixelHeight,
                    (ushort)bright, (ushort)contrast, (ushort)saturation,
                    (ushort)redStrength, (ushort)greenStrength, (ushort)blueStrength, useColor);

                // The WriteableBitmap has the conversion's size, so the full rectangle and the
                // same stride fit it exactly.
                WriteableBitmap wb = (WriteableBitmap)AfterImage.Source;
                wb.WritePixels(new Int32Rect(0, 0, srcBitmap.PixelWidth, srcBitmap.PixelHeight), buffer, stride, 0);

            }
            catch (Exception ex)
            {
                // Any failure is only traced; the after-image keeps its previous pixels.
                Trace.Write(ex);
            }
        }
        #endregion

        #region INotifyPropertyChanged
        protected void OnPropertyChanged(string property)
        {
            if(PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(property));
            }
        }
        public event PropertyChangedEventHandler PropertyChanged;
        #endregion

        /// <summary>
        /// Both checkbox handlers do nothing unless preferred colors are supported. An assignment
        /// through the indexer adds the key if it is missing.
        /// </summary>
        private void cbUsePreferenceColorControl_Checked(object sender, RoutedEventArgs e)
        {
            if (IsUsePreferredColorSupported)
            {
                OptionValues[FeatureOptionType.ColorAdjustment_UsePreferredColor] = 1;
                UsePreferedColorsUpdated(true);
                UpdateBitmap();
            }
        }

        private void cbUsePreferenceColorControl_Unchecked(object sender, RoutedEventArgs e)
        {
            if (IsUsePreferredColorSupported)
            {
                OptionValues[FeatureOptionType.ColorAdjustment_UsePreferredColor] = 0;
                UsePreferedColorsUpdated(false);
                UpdateBitmap();
            }
        }

        /// <summary>
        /// Applies the same RGB versus preferred-color exclusivity as the constructor. The
        /// dictionary changes in place, so PropertyChanged is raised for the whole property to make
        /// bindings read it again.
        /// </summary>
        private void UsePreferedColorsUpdated(bool use)
        {
            foreach (FeatureOptionType type in OptionEnables.Keys.ToArray())
            {
                switch (type)
                {
                    case FeatureOptionType.ColorAdjustment_wBrightness:
                    case FeatureOptionType.ColorAdjustment_wContrast:
                    case FeatureOptionType.ColorAdjustment_wSaturation:
                        break;

                    case FeatureOptionType.ColorAdjustment_wRed:
                    case FeatureOptionType.ColorAdjustment_wGreen:
                    case FeatureOptionType.ColorAdjustment_wBlue:
                        OptionVisible[type] = !use;
                        break;

                    case FeatureOptionType.ColorAdjustment_PreferredColorSkin:
                    case FeatureOptionType.ColorAdjustment_PreferredColorGrass:
                    case FeatureOptionType.ColorAdjustment_PreferredColorSky:
                        OptionVisible[type] = use;
                        break;
                }
            }
            OnPropertyChanged("OptionVisible");

            // Switching the checkbox changes a working value, so the Reset button's enabled state
            // is recomputed; it is skipped if the template has not been applied yet.
            if (ResetButton != null)
            {
                ResetButton.IsEnabled = !IsDefaultSettings();
            }
        }
    }
}
