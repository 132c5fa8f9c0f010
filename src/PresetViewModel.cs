/*
 * View model for one print preset that gives the UI its name, description, icon, flags and a text
 * summary of its detail settings. The constructor looks up the preset through the aggregator's
 * PresetSelector, builds localized unit labels, copies the preset's detail items and subscribes to
 * batch updates so that Details is re-raised when the preview layout feature changes. Details
 * drops some items according to the scaling mode and a fixed skip set, shows length values in
 * millimeters or inches according to bInchUnits, and joins the lines. Icons come from an
 * id-to-file map under a pack URI, with a default file for unknown ids.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TouchBasedUI.Common;
using System.ComponentModel;
using System.Windows.Media.Imaging;
using System.Windows;

namespace TouchBasedUI
{
    public class PresetViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// The {0} slot takes a file name from IdToImageMap, giving an absolute pack URI into the
        /// application's resources.
        /// </summary>
        private const string PresetIconResourcePathTemplate = "pack://application:,,,/Res/Favorite/list/{0}";
        private const string DefaultPresetIcon              = "favor_list_ic_normal.png";

        public const ushort DefaultPresetIconId = 2003;
        private static readonly Dictionary<ushort, string> IdToImageMap = 
            new Dictionary<ushort, string>()
            {
                {   DefaultPresetIconId,   DefaultPresetIcon },
                {   2135,   "favor_list_ic_lastused.png" },
                {   2038,   "favor_list_ic_duplex.png" },
                {   2121,   "favor_list_ic_2up.png" },
                {   2120,   "favor_list_ic_booklet.png" },
                {   2136,   "favor_list_ic_eco.png"},
                {   2140,   "favor_list_ic_security.png"}
            };
        private static Dictionary<ushort, System.Windows.Media.Imaging.BitmapImage> availablePresetImages = null;

        /// <summary>
        /// Builds one BitmapImage per map entry, keyed by icon id, on the first call only; later
        /// calls return that same dictionary instance.
        /// </summary>
        public static Dictionary<ushort, System.Windows.Media.Imaging.BitmapImage> GetAvailablePresetImages()
        {
            if (availablePresetImages == null)
            {
                availablePresetImages = IdToImageMap.ToDictionary(el=>el.Key, el=> new System.Windows.Media.Imaging.BitmapImage(new Uri(String.Format(PresetIconResourcePathTemplate, el.Value), UriKind.Absolute)));
            }
            return availablePresetImages;
        }

        private ServiceAggregator aggregator;
        private IPresetSelector presetSelector;
        private string presetName;
        PresetItem preset;
        private readonly Dictionary<Unit, string> UnitStrings;

        private enum Unit { mm, inch }

        /// <summary>
        /// Only presetName is set here; aggregator, presetSelector and preset stay null, so members
        /// that dereference them need the other constructor.
        /// </summary>
        public PresetViewModel()
        {
            presetName = "";
        }
        /// <summary>
        /// Looks the preset and its details up again by name instead of copying them, and makes its
        /// own ValuesUpdated subscription.
        /// </summary>
        public PresetViewModel(PresetViewModel preset) : this(preset.aggregator, preset.presetName, preset.previewLayout) { }
        public PresetViewModel(ServiceAggregator aggregator, string presetName, FeatureOptionSetInfo previewLayout)
        {
            this.aggregator = aggregator;
            this.presetSelector = aggregator.PresetSelector;
            this.presetName = presetName;
            this.preset = presetSelector.GetPreset(presetName);
            this.previewLayout = previewLayout;

            // Each resource key is localized in the paper size feature's namespace, then the pairs
            // are inverted so lookups go from Unit to the localized label.
            UnitStrings = new Dictionary<string, Unit>
                {
                    { "Millimeters", Unit.mm },
                    { "Inches", Unit.inch },
                }
                .ToDictionary(
                    item => item.Value,
                    item => this.aggregator.LangService.GetLocalizedString(this.aggregator.Service.GetFeatureName(CapabilityType.ftPaperSize), item.Key)
                );
                
            var presetItem = presetSelector.GetPreset(presetName);

            // When the preset is not found or has no details, _details stays empty.
            if(presetItem != null && presetItem.Details != null)
            {
                _details = presetItem.Details;
            }

            // bInchUnits reads previewLayout, so a change to that feature must refresh the Details
            // text.
            this.aggregator.BatchUpdate.ValuesUpdated += BatchUpdate_ValuesUpdated;
        }

        private void BatchUpdate_ValuesUpdated(object sender, ServiceUpdatedEventArgs e)
        {
            // Only updates that list this view model's previewLayout among their initiators
            // trigger a refresh; other batch updates are ignored.
            if (e.Initiators.Contains(previewLayout))
            {
                OnPropertyChanged("Details");
            }
        }

        public PresetItem GetPresetItem()
        {
            return preset;
        }
        public string Name { get { return presetName; } }
        /// <summary>
        /// The last-used-settings preset is the one entry that reports itself as not deletable.
        /// </summary>
        public bool IsDeletable { get { return !preset.IsLastUsedSettings; } }
        public bool IsShared { 
            get 
            {
                return Helpers.Safely(preset.NativePreset, p => p.IsShared);
            } 
        }
        public bool IsEditable { get { return presetSelector.IsCustom(presetName); } }

        public bool IsDetailsVisible
        {
            get
            {
                return _isDetailsVisible;
            }
            set
            {
                _isDetailsVisible = value;
                OnPropertyChanged("IsDetailsVisible");
            }
        }

        public string DisplayName { get { return presetName; } }
        public string Description { get { return presetSelector.GetPresetDescription(presetName); } }
        public ushort IconId { get { return presetSelector.GetPresetimageId(presetName); } }
        public string Details
        {
            get
            {
                // Each item passes two filters: the scaling-mode rules, then the static skip set.
                var detailsStrings =
                    _details
                    .Where(t =>
                    {
                        // The scaling mode item is looked up again for each candidate; it is
                        // itself in the skip set, so it never appears as a line.
                        var scalingMode = _details.FirstOrDefault(f => Equals(f.Type, FeatureOptionType.ScalingData_wScalingMode));

                        if (scalingMode != null)
                        {
                            // A scaling mode of 1 hides the fit-page paper size and a mode of 0
                            // hides the ratio; any other mode hides neither.
                            if (Equals((ushort)scalingMode.Value, (ushort)1) && t.Type == FeatureOptionType.ScalingData_FitPage_wPaperSize)
                            {
                                return false;
                            }

                            if (Equals((ushort)scalingMode.Value, (ushort)0) && t.Type == FeatureOptionType.ScalingData_wERRatio)
                            {
                                return false;
                            }
                        }

                        return !skipFromDetails_FeatureOptions.Contains(t.Type);
                    })
                    .Select(item =>
                    {                        
                        // Stored values for these features are divided by 10 for millimeters or by
                        // 254 for inches, which treats them as tenths of a millimeter: 2100
                        // becomes 210 mm, or 2100 / 254 = 8.27 inches.
                        var convertMMToInchesFeatures = new HashSet<FeatureOptionType>()
                        {
                            FeatureOptionType.PaperSizeData_wPaperLength,
                            FeatureOptionType.PaperSizeData_wPaperWidth,
                            FeatureOptionType.LayoutData_wPosterOverlap,
                        };

                        if(convertMMToInchesFeatures.Contains(item.Type))
                        {
                            // Millimeters are rounded to whole numbers and inches to two decimals,
                            // and the localized unit label is appended after a space.
                            return String.Format("{0} : {1}", 
                                    item.LocalizedName, 
                                    (Math.Round(((ushort)item.Value) / (bInchUnits ? 254.0 : 10.0), (bInchUnits ? 2 : 0))) + " " + (bInchUnits ? UnitStrings[Unit.inch] : UnitStrings[Unit.mm])
                                    );
                        }

                        return String.Format("{0} : {1}", item.LocalizedName, item.LocalizedValue);
                    })
                    .ToArray();
                // Lines are joined with CRLF; when every item has been filtered out, or none
                // existed, the localized "SameAsDefaultText" message is shown instead.
                return detailsStrings.Length != 0 ? String.Join("\r\n", detailsStrings) : aggregator.LangService.GetLocalizedMessage(CapabilityType.ftPresets, "SameAsDefaultText");
            }
        }

        /// <summary>
        /// A new BitmapImage is created on every read rather than taken from the static cache.
        /// </summary>
        public BitmapImage Image { get {
            var selectedImageName  = this.SelectImage( aggregator.PresetSelector.GetPresetimageId(presetName));
            var uri         = String.Format(PresetIconResourcePathTemplate, selectedImageName);
            return new BitmapImage(new Uri(uri, UriKind.Absolute));
        } }
        /// <summary>
        /// Ids missing from IdToImageMap fall back to the default icon file, the same file that
        /// DefaultPresetIconId maps to.
        /// </summary>
        private string SelectImage(ushort id)
        {
            string iconName = DefaultPresetIcon;
            if (IdToImageMap.ContainsKey(id))
            {
                iconName = IdToImageMap[id];
            }
            return iconName;
        }

        /// <summary>
        /// Items never listed in Details: the date and time, the scaling mode, the unit flags, the
        /// preview layout and the eco printing settings in this set.
        /// </summary>
        private static readonly HashSet<FeatureOptionType> skipFromDetails_FeatureOptions =
            new HashSet<FeatureOptionType>()
            {
                FeatureOptionType.PrintModeData_stDateTime,

                FeatureOptionType.ScalingData_wScalingMode,

                FeatureOptionType.LayoutData_bInchUnits,

                FeatureOptionType.PreviewLayout,

                FeatureOptionType.EcoPrintingData_Duplex_wDuplex,
                FeatureOptionType.EcoPrintingData_Duplex_wReverse,
                FeatureOptionType.EcoPrintingData_Layout_wLayoutMode,
                FeatureOptionType.EcoPrintingData_Layout_wNupCount,
                FeatureOptionType.EcoPrintingData_Layout_wNupBorder,
                FeatureOptionType.EcoPrintingData_Layout_wNupLayout,
                FeatureOptionType.EcoPrintingData_Layout_wPosterCount,
                FeatureOptionType.EcoPrintingData_Layout_wPosterOverlap,
                FeatureOptionType.EcoPrintingData_Layout_wFoldMethod,
                FeatureOptionType.EcoPrintingData_Layout_wSheetsPerSet,
                FeatureOptionType.EcoPrintingData_Layout_bNoneReducedBooklet,
                FeatureOptionType.EcoPrintingData_Layout_wGutter,
                FeatureOptionType.EcoPrintingData_Layout_bPassOnTheRightPage,
                FeatureOptionType.EcoPrintingData_Layout_wBookletNupCount,
                FeatureOptionType.EcoPrintingData_Layout_wBookletNupBorder,
                FeatureOptionType.EcoPrintingData_Layout_wBookletNupLayout,
                FeatureOptionType.EcoPrintingData_Layout_bInchUnits,
                FeatureOptionType.EcoPrintingData_wColorMode,
                FeatureOptionType.EcoPrintingData_wQuality,
                FeatureOptionType.EcoPrintingData_wTonerSave,
                FeatureOptionType.EcoPrintingData_bSkipBlankPages,                
            };

        private FeatureOptionSetInfo previewLayout = null;
        /// <summary>
        /// True only when the preview layout value is 1; a missing preview layout means
        /// millimeters.
        /// </summary>
        public bool bInchUnits {
            get {
                if (previewLayout == null)
                {
                    return false;
                }
                return ((ushort)previewLayout.Value == 1);
            }
        }

        public bool IsWarningIcon
        {
            get
            {
                // A warning is shown when the native preset reports itself as not valid.
                return Helpers.Safely(preset.NativePreset, p => !p.IsValid);
            }
        }
        public string WarningMessage
        {
            get
            {
                // The message text is the same for every preset and does not depend on the
                // preset's state.
                return aggregator.LangService.GetLocalizedMessage(CapabilityType.ftPresets, "PresetIsNotValidWarningMessage");
            }
        }

        private bool _isDetailsVisible = false;
        /// <summary>
        /// Starts as an empty array so that Details still works, falling back to the default text,
        /// when the preset or its details were not found.
        /// </summary>
        private PresetDetailItem[] _details = new PresetDetailItem[0];

        /// <summary>
        /// The null check covers the case where no listener has subscribed yet.
        /// </summary>
        protected void OnPropertyChanged(string property)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(property));
        }
        public event PropertyChangedEventHandler PropertyChanged;
    }          
}
