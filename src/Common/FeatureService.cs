using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;

namespace TouchBasedUI.Common
{
    /// <summary>
    /// The printer's settings as the screens see them: the options of the driver's capabilities
    /// over one DevMode, their states, and what the driver keeps beside them.
    /// </summary>
    public interface IFeatureService
    {
        UIItemState GetItemState(FeatureOptionType type, object item);
        UIItemState GetItemState(FeatureOptionType type, object item, out List<FeatureReason> reasons);
        string GetFeatureName(CapabilityType type);
    }

    public partial class FeatureService : IFeatureService
    {
        private readonly FeatureHandlerService handler;
        private readonly LangService langService;
        private readonly string settingsFile;
        private readonly Dictionary<string, CapabilityType> capabilitiesByName;
        private FeatureHandlerService.DevMode currentDevMode;
        private List<FeatureOptionInfo> options;

        private FeatureOptionType focusedFeature;
        private string focusedControl;

        /// <summary>
        /// A service over the settings file, or over the given DevMode (a preset's) when there is
        /// one. LoadData builds the options.
        /// </summary>
        internal FeatureService(FeatureHandlerService handler, LangService langService, string settingsFile, FeatureHandlerService.DevMode devMode = null)
        {
            this.handler = handler;
            this.langService = langService;
            this.settingsFile = settingsFile;
            this.currentDevMode = devMode;
            this.capabilitiesByName = Enum.GetValues(typeof(CapabilityType)).Cast<CapabilityType>()
                .GroupBy(type => handler.GetCapabilityName(type)).ToDictionary(group => group.Key, group => group.First());
        }

        /// <summary>
        /// The settings being edited; BatchUpdate replaces them through Commit.
        /// </summary>
        internal FeatureHandlerService.DevMode CurrentDevMode
        {
            get { return this.currentDevMode; }
        }

        internal FeatureHandlerService Handler
        {
            get { return this.handler; }
        }

        /// <summary>
        /// Where presets come from for LoadPresetDetails.
        /// </summary>
        internal IPresetSelector Presets { get; set; }

        #region Data

        /// <summary>
        /// Reads the settings (the driver defaults when the file is missing) and builds the
        /// options. Runs on a worker thread.
        /// </summary>
        public void LoadData()
        {
            this.currentDevMode = this.currentDevMode ?? this.handler.LoadDevMode(this.settingsFile);
            this.options = BuildOptions(this.currentDevMode);
        }

        public void SaveDataToPrintTicket()
        {
            this.handler.SaveDevMode(this.currentDevMode, this.settingsFile);
        }

        /// <summary>
        /// The options of every enabled capability over the DevMode, built by FeatureOptionBuilder.
        /// </summary>
        internal List<FeatureOptionInfo> BuildOptions(FeatureHandlerService.DevMode devMode)
        {
            var builder = new FeatureOptionBuilder(this.handler, this);
            return Enum.GetValues(typeof(CapabilityType)).Cast<CapabilityType>()
                .Where(type => DataToOptionMapping.GetOptionTypes(type) != null && this.handler.IsCapabilityEnabled(type))
                .SelectMany(type => builder.GetFeatureOptions(devMode, devMode.GetFeatureData(type), type)).ToList();
        }

        /// <summary>
        /// Makes the DevMode the current one and refreshes the options in place; gives the options
        /// whose value, set or state changed.
        /// </summary>
        internal List<FeatureOptionInfo> Commit(FeatureHandlerService.DevMode devMode)
        {
            this.currentDevMode = devMode;
            var changed = new List<FeatureOptionInfo>();
            foreach (var fresh in BuildOptions(devMode))
            {
                var option = GetFeatureOption(fresh.Type);
                if (option != null && Refresh(option, fresh))
                {
                    changed.Add(option);
                }
            }
            return changed;
        }

        /// <summary>
        /// Same objects every call, so that controls can match them by reference.
        /// </summary>
        public List<FeatureOptionInfo> GetFeatureOptions()
        {
            return this.options;
        }

        public FeatureOptionInfo GetFeatureOption(FeatureOptionType type)
        {
            return this.options.FirstOrDefault(option => option.Type == type);
        }

        public void UpdateOptions(PresetItem preset, IEnumerable<FeatureOptionInfo> options)
        {
            foreach (var option in options)
            {
                WriteOption(preset.DevMode, option);
            }
        }

        /// <summary>
        /// The print mode options of the preset when its hold mode asks for an access code,
        /// else null.
        /// </summary>
        public List<FeatureOptionInfo> GetConfidentialPrintModeOptions(PresetItem preset)
        {
            var data = preset.DevMode.GetFeatureData<PrintModeData>(CapabilityType.ftPrintMode);
            if (!IsCapabilityEnabled(CapabilityType.ftPrintMode)
                || (data.wHoldMode != (ushort)DevModeDef.HoldMode.ModeConf && data.wHoldMode != (ushort)DevModeDef.HoldMode.ModeConfStore))
            {
                return null;
            }
            return new FeatureOptionBuilder(this.handler, this).GetFeatureOptions(preset.DevMode, data, CapabilityType.ftPrintMode);
        }

        /// <summary>
        /// Each preset's details are the options whose value differs from the driver default.
        /// </summary>
        public void LoadPresetDetails()
        {
            var defaults = new FeatureService(this.handler, this.langService, null, this.handler.CreateDevmode(true));
            defaults.LoadData();
            foreach (var preset in this.Presets.GetPresetNames().Select(this.Presets.GetPreset).Where(p => p != null && p.DevMode != null))
            {
                var service = new FeatureService(this.handler, this.langService, null, preset.DevMode);
                service.LoadData();
                var orientation = preset.DevMode.GetFeatureData<OrientationData>(CapabilityType.ftOrientation).wOrientation;
                var nupCount = preset.DevMode.GetFeatureData<LayoutData>(CapabilityType.ftLayout).wNupCount;
                preset.Details = service.options
                    .Where(option => !SameValue(option.Value, defaults.GetFeatureOption(option.Type).Safely(d => d.Value)))
                    .Select(option => new PresetDetailItem(this.langService, orientation, nupCount) { Type = option.Type, Value = option.Value })
                    .ToArray();
            }
        }

        public T GetFeatureData_Current<T>(CapabilityType type)
        {
            return this.currentDevMode.GetFeatureData<T>(type);
        }

        public T GetFeatureData_Default<T>(CapabilityType type)
        {
            return this.handler.DefaultDevMode.GetFeatureData<T>(type);
        }

        #endregion

        #region Capabilities

        /// <summary>
        /// The driver's capability name; the feature tree uses it as the feature id.
        /// </summary>
        public string GetFeatureName(CapabilityType type)
        {
            return this.handler.GetCapabilityName(type);
        }

        public bool IsCapabilityEnabled(string featureName)
        {
            CapabilityType type;
            return featureName != null && this.capabilitiesByName.TryGetValue(featureName, out type) && IsCapabilityEnabled(type);
        }

        public bool IsCapabilityEnabled(CapabilityType type)
        {
            return this.handler.IsCapabilityEnabled(type);
        }

        /// <summary>
        /// Fit to page offers the driver's sizes and the custom ones, as the paper size does.
        /// </summary>
        internal List<ushort> UpdateSetForScalingPaperSize(List<ushort> set)
        {
            return set.Concat(GetPaperSizes().Concat(this.handler.GetCustomDevicePapers()).Select(paper => paper.wPaperSize)).Distinct().ToList();
        }

        #endregion

        #region Option states

        /// <summary>
        /// The options whose value the eco settings (EcoPrintingData) decide while eco is on.
        /// </summary>
        private static readonly HashSet<FeatureOptionType> EcoDecided = new HashSet<FeatureOptionType>
        {
            FeatureOptionType.DuplexData_wDuplex, FeatureOptionType.LayoutData_wLayoutMode, FeatureOptionType.LayoutData_wNupCount,
            FeatureOptionType.LayoutData_wNupBorder, FeatureOptionType.LayoutData_wNupLayout, FeatureOptionType.ColorModeData_wColorMode,
            FeatureOptionType.QualityData_wQuality, FeatureOptionType.TonerSave, FeatureOptionType.SkipBlankPages
        };

        /// <summary>
        /// Length and character rules of the text options, by field: the suffix of the driver's
        /// MIN/MAX length attributes and the attribute of the characters not allowed.
        /// </summary>
        private static readonly Dictionary<string, string[]> TextRules = new Dictionary<string, string[]>
        {
            { "szPassword", new[] { "PASS", Defs.Attributes.DEF_ATTR_PWINVALIDTKN } },
            { "szPinCode", new[] { "PINCODE", Defs.Attributes.DEF_ATTR_PINCODEINVALIDTKN } },
            { "szPinCode2", new[] { "PINCODE", Defs.Attributes.DEF_ATTR_PINCODEINVALIDTKN } },
            { "szUserId", new[] { "USERID", Defs.Attributes.DEF_ATTR_UIDINVALIDTKN } },
            { "szJobName", new[] { "JOBNAME", Defs.Attributes.DEF_ATTR_JOBINVALIDTKN } }
        };

        /// <summary>
        /// Fills what the driver says of the option over the DevMode; IsVisible stays as the
        /// builder set it.
        /// </summary>
        internal void UpdateOptionState(FeatureHandlerService.DevMode devMode, FeatureOptionInfo option)
        {
            var capability = option.Type.GetCapabilityType();
            option.DefaultValue = ReadValue(option.Type, this.handler.DefaultDevMode.GetFeatureData(capability));
            var eco = devMode.GetFeatureData<EcoPrintingData>(CapabilityType.ftEco);
            var ecoState = EcoStateOf(eco.wType, eco.wDeviceStatus);
            option.IsEco = EcoDecided.Contains(option.Type) && IsCapabilityEnabled(CapabilityType.ftEco)
                && (ecoState == EcoState.esOn || ecoState == EcoState.esPrinterOn || ecoState == EcoState.esPrinterAFOn);

            // The administrator forced eco printing on: the eco settings stay locked until the
            // administrator's password is given.
            bool ecoLocked = capability == CapabilityType.ftEco && ecoState == EcoState.esPrinterAFOn
                && eco.szPassword != this.handler.GetCapabilityAttribute(CapabilityType.ftEco, Defs.Attributes.DEF_ATTR_PASS);
            option.IsEnabled = IsCapabilityEnabled(capability) && !ecoLocked;
            option.Reasons = ecoLocked ? new List<FeatureReason> { FeatureReason.frEcoAdminForcedOn } : null;

            var set = option as FeatureOptionSetInfo;
            if (set != null)
            {
                set.WarningSet.Clear();
                set.ErrorSet.Clear();
                foreach (var item in set.Set)
                {
                    List<FeatureReason> reasons;
                    var state = ItemState(devMode, option.Type, item, out reasons);
                    if (state == UIItemState.Error)
                    {
                        set.ErrorSet.Add(item);
                    }
                    else if (state == UIItemState.Warning)
                    {
                        set.WarningSet.Add(item);
                    }
                }
            }

            var attributed = option as FeatureOptionSetWithAttributeInfo;
            if (attributed != null)
            {
                string attribute = FieldPath(option.Type).Last().TrimStart('w').ToUpperInvariant();
                attributed.ItemToAttribute.Clear();
                foreach (var item in this.handler.GetSetForOption(capability))
                {
                    attributed.ItemToAttribute[item] = IsTrue(this.handler.GetCapabilityItemAttribute(capability, "VALUE=" + item, attribute));
                }
            }

            var text = option as FeatureOptionTextInfo;
            string[] rule;
            if (text != null && TextRules.TryGetValue(FieldPath(option.Type).Last(), out rule))
            {
                text.MinLength = IntAttribute(capability, "MIN" + rule[0]);
                text.MaxLength = IntAttribute(capability, "MAX" + rule[0]);
                text.MaxDomainLength = rule[0] == "USERID" ? IntAttribute(capability, Defs.Attributes.DEF_ATTR_MAXDOMAINLEN) : 0;
                text.IsAlphanum = IsTrue(this.handler.GetCapabilityAttribute(capability, rule[0] == "PASS" ? Defs.Attributes.DEF_ATTR_ALPHANUMPASS : Defs.Attributes.DEF_ATTR_ALPHANUM));
                text.IsAlphanumExtended = IsTrue(this.handler.GetCapabilityAttribute(capability, Defs.Attributes.DEF_ATTR_ALPHANUMEXT));
                text.RestrictedSymbols = this.handler.GetCapabilityAttribute(capability, rule[1]);
                (option as FeatureOptionPasswordInfo).Safely(password => password.IsPassword2Hidden = IsTrue(this.handler.GetCapabilityAttribute(capability, Defs.Attributes.DEF_ATTR_HIDEPWCONFIRM)));
            }
        }

        public UIItemState GetItemState(FeatureOptionType type, object item)
        {
            List<FeatureReason> reasons;
            return GetItemState(type, item, out reasons);
        }

        public UIItemState GetItemState(FeatureOptionType type, object item, out List<FeatureReason> reasons)
        {
            return ItemState(this.currentDevMode, type, item, out reasons);
        }

        /// <summary>
        /// Tries the item in a copy of the DevMode under the driver's constraints: Error when the
        /// driver does not keep it, Warning when it changes other settings.
        /// </summary>
        private UIItemState ItemState(FeatureHandlerService.DevMode devMode, FeatureOptionType type, object item, out List<FeatureReason> reasons)
        {
            reasons = new List<FeatureReason>();
            var capability = type.GetCapabilityType();
            var value = ReadValue(type, devMode.GetFeatureData(capability));
            if (value == null || item == null || item.GetType() != value.GetType())
            {
                return UIItemState.None;
            }
            using (var trial = devMode.Clone())
            using (var working = this.handler.CreateDevmode(false))
            using (var workingDefault = this.handler.CreateDevmode(false))
            {
                trial.SetFeature(WriteValue(type, trial.GetFeatureData(capability), item), capability);
                List<CapabilityType> changes, uiChanges, dmChanges;
                this.handler.ValidateEx(capability, devMode.DevModePtr, trial.DevModePtr, this.handler.DefaultDevMode.DevModePtr, false,
                    out changes, out uiChanges, out dmChanges, out reasons, working.DevModePtr, workingDefault.DevModePtr);
                if (!SameValue(ReadValue(type, trial.GetFeatureData(capability)), item))
                {
                    return UIItemState.Error;
                }
                return changes.Count > 0 ? UIItemState.Warning : UIItemState.None;
            }
        }

        /// <summary>
        /// Copies the fresh option's value, sets and states into the cached one; true when
        /// anything differed.
        /// </summary>
        private static bool Refresh(FeatureOptionInfo option, FeatureOptionInfo fresh)
        {
            bool changed = option.IsEnabled != fresh.IsEnabled || option.IsEco != fresh.IsEco || !option.Reasons.SequenceEqual(fresh.Reasons);
            if (!SameValue(option.Value, fresh.Value))
            {
                option.SetValue(fresh.Value);
                changed = true;
            }
            option.IsVisible = fresh.IsVisible;
            option.IsEnabled = fresh.IsEnabled;
            option.IsEco = fresh.IsEco;
            option.Reasons = fresh.Reasons;
            option.DefaultValue = fresh.DefaultValue;
            var set = option as FeatureOptionSetInfo;
            if (set != null)
            {
                var freshSet = (FeatureOptionSetInfo)fresh;
                changed |= Replace(set.Set, freshSet.Set) | Replace(set.WarningSet, freshSet.WarningSet) | Replace(set.ErrorSet, freshSet.ErrorSet);
            }
            var attributed = option as FeatureOptionSetWithAttributeInfo;
            if (attributed != null)
            {
                attributed.ItemToAttribute.Clear();
                attributed.ItemToAttribute.AddRange(((FeatureOptionSetWithAttributeInfo)fresh).ItemToAttribute);
            }
            return changed;
        }

        private static bool Replace(List<object> items, List<object> freshItems)
        {
            if (items.Count == freshItems.Count && items.Zip(freshItems, SameValue).All(same => same))
            {
                return false;
            }
            items.Clear();
            items.AddRange(freshItems);
            return true;
        }

        /// <summary>
        /// Numbers compare by value, records (a schedule time) field by field.
        /// </summary>
        private static bool SameValue(object a, object b)
        {
            if (Helpers.Equals(a, b))
            {
                return true;
            }
            return a != null && b != null && a.GetType() == b.GetType() && a.GetType().IsClass && !(a is string)
                && a.GetType().GetFields().All(field => Equals(field.GetValue(a), field.GetValue(b)));
        }

        #endregion

        #region Option values in the data

        /// <summary>
        /// The fields an option type names after its data type: LayoutData_wNupCount gives
        /// wNupCount, EcoPrintingData_Layout_wNupCount gives Layout.wNupCount, and a plain ushort
        /// capability (Copies) gives none. A "__" name is an option of the screens alone (null).
        /// </summary>
        private static string[] FieldPath(FeatureOptionType type)
        {
            string name = type.ToString();
            return name.Contains("__") ? null : name.Split('_').Skip(1).ToArray();
        }

        /// <summary>
        /// The option's value in the capability data.
        /// </summary>
        internal static object ReadValue(FeatureOptionType type, object data)
        {
            var binding = Helpers.FindObject(DataToOptionMapping.FeatureOptionBindings, type);
            var path = FieldPath(type);
            if (binding != null)
            {
                return binding.GetValue(data);
            }
            if (type == FeatureOptionType.WaterMark_szName || type == FeatureOptionType.FooterHeaderButton || path == null)
            {
                return data;
            }
            if (type == FeatureOptionType.LayoutData_wNupBorder && ((LayoutData)data).wLayoutMode == (int)DevModeDef.LayoutMode.LayoutBooklet)
            {
                return ((LayoutData)data).wBookletNupBorder;
            }
            return path.Aggregate(data, (obj, name) => obj.GetType().GetField(name).GetValue(obj));
        }

        /// <summary>
        /// The capability data with the option's value written in. The watermark option holds a
        /// whole WatermarkData and the header/footer button a HeaderFooterData; the n-up border is
        /// the booklet border in booklet mode.
        /// </summary>
        internal static object WriteValue(FeatureOptionType type, object data, object value)
        {
            var binding = Helpers.FindObject(DataToOptionMapping.FeatureOptionBindings, type);
            var path = FieldPath(type);
            if (binding != null)
            {
                return binding.SetValue(data, value);
            }
            if (type == FeatureOptionType.WaterMark_szName || type == FeatureOptionType.FooterHeaderButton)
            {
                return value;
            }
            if (path == null)
            {
                return data;
            }
            if (type == FeatureOptionType.LayoutData_wNupBorder && ((LayoutData)data).wLayoutMode == (int)DevModeDef.LayoutMode.LayoutBooklet)
            {
                path = new[] { "wBookletNupBorder" };
            }
            return path.Length == 0 ? value : SetField(data, path, 0, value);
        }

        private static object SetField(object data, string[] path, int index, object value)
        {
            var field = data.GetType().GetField(path[index]);
            field.SetValue(data, index == path.Length - 1 ? value : SetField(field.GetValue(data), path, index + 1, value));
            return data;
        }

        /// <summary>
        /// Writes the option's value into the DevMode; a custom paper size also brings its width,
        /// length and name.
        /// </summary>
        internal void WriteOption(FeatureHandlerService.DevMode devMode, FeatureOptionInfo option)
        {
            var capability = option.Type.GetCapabilityType();
            var data = WriteValue(option.Type, devMode.GetFeatureData(capability), option.Value);
            if (option.Type == FeatureOptionType.PaperSizeData_wPaperSize)
            {
                var paper = GetPaperSizes().Concat(this.handler.GetCustomDevicePapers()).FirstOrDefault(p => Helpers.Equals(p.wPaperSize, option.Value));
                if (paper != null)
                {
                    ((PaperSizeData)data).wPaperWidth = paper.wPaperWidth;
                    ((PaperSizeData)data).wPaperLength = paper.wPaperLength;
                    ((PaperSizeData)data).szFormName = paper.szFormName;
                }
            }
            devMode.SetFeature(data, capability);
        }

        #endregion

        #region Papers, watermarks, header and footer

        /// <summary>
        /// The user's own paper sizes.
        /// </summary>
        public List<PaperSizeData> GetPaperSizes()
        {
            return this.handler.GetCustomPapers(false);
        }

        public void SavePaperSizes(IEnumerable<PaperSizeData> sizes)
        {
            this.handler.SetCustomPapers(sizes);
        }

        /// <summary>
        /// A limit of the custom paper size (MAXWIDTH, MINWIDTH, MAXHEIGHT, MINHEIGHT) in tenths
        /// of a millimetre.
        /// </summary>
        public ushort GetPaperSizeRange(string key)
        {
            return (ushort)IntAttribute(CapabilityType.ftPaperSize, key);
        }

        public List<WatermarkData> GetWatermarks()
        {
            return this.handler.GetWatermarks();
        }

        public void SaveWatermarks(IEnumerable<WatermarkData> watermarks)
        {
            this.handler.SetWatermarks(watermarks);
        }

        public void DrawWatermarkImage(WatermarkData data, int width, int height, double qualityFactor, RECT drawArea, IntPtr buffer)
        {
            HostPrograms.DrawPreview(data, width, height, qualityFactor, drawArea, buffer);
        }

        public HeaderFooterData GetDefaultHeaderFooterData()
        {
            return GetFeatureData_Default<HeaderFooterData>(CapabilityType.ctHeaderFooter);
        }

        /// <summary>
        /// The smallest and largest font size of the header and footer text.
        /// </summary>
        public Tuple<int, int> GetHeaderFooterTextFontLimits()
        {
            int min = IntAttribute(CapabilityType.ctHeaderFooter, Defs.Attributes.DEF_ATTR_FONTSIZEMIN);
            int max = IntAttribute(CapabilityType.ctHeaderFooter, Defs.Attributes.DEF_ATTR_FONTSIZEMAX);
            return Tuple.Create(min > 0 ? min : Defs.HEADER_FOOTER_TEXT_SIZE_MIN, max > 0 ? max : Defs.HEADER_FOOTER_TEXT_SIZE_MAX);
        }

        public void DrawHeaderFooterImage(HeaderFooterData data, int width, int height, double qualityFactor, RECT drawArea, IntPtr buffer)
        {
            HostPrograms.DrawPreview(data, width, height, qualityFactor, drawArea, buffer);
        }

        public IEnumerable<string> GetFontNames()
        {
            return HostPrograms.GetFontNames();
        }

        #endregion

        #region Eco, print mode, job accounting

        /// <summary>
        /// The eco state of the eco type value under the device's eco status.
        /// </summary>
        public EcoState GetEcoState(object ecoTypeValue)
        {
            return EcoStateOf(Convert.ToUInt16(ecoTypeValue), GetFeatureData_Current<EcoPrintingData>(CapabilityType.ftEco).wDeviceStatus);
        }

        private static EcoState EcoStateOf(ushort ecoType, ushort deviceStatus)
        {
            if (deviceStatus == (ushort)DevModeDef.EcoPrinting.EcoAFOn)
            {
                return EcoState.esPrinterAFOn;
            }
            if (ecoType == (ushort)DevModeDef.EcoPrinting.EcoPrinter)
            {
                return deviceStatus != 0 ? EcoState.esPrinterOn : EcoState.esPrinterOff;
            }
            return ecoType != 0 ? EcoState.esOn : EcoState.esOff;
        }

        /// <summary>
        /// The driver's eco figures (ctEcoOptions attributes named after the fields), or null when
        /// it gives none.
        /// </summary>
        public EcoOptions GetEcoOptions()
        {
            if (!IsCapabilityEnabled(CapabilityType.ctEcoOptions))
            {
                return null;
            }
            var ecoOptions = EcoOptions.GetDefault();
            foreach (var field in typeof(EcoOptions).GetFields())
            {
                float value;
                if (float.TryParse(this.handler.GetCapabilityAttribute(CapabilityType.ctEcoOptions, field.Name.ToUpperInvariant()), NumberStyles.Float, CultureInfo.InvariantCulture, out value))
                {
                    field.SetValue(ecoOptions, value);
                }
            }
            return ecoOptions;
        }

        /// <summary>
        /// The user names print mode offers, by user id type (logon, computer, domain logon,
        /// entered): the fixed name, or null with true when the user types it.
        /// </summary>
        public Dictionary<object, Tuple<string, bool>> GetPrintModeUserOptions()
        {
            var result = new Dictionary<object, Tuple<string, bool>>();
            var names = new[]
            {
                Tuple.Create(Defs.Attributes.DEF_ATTR_SUPPORTNAMELOGON, Environment.UserName),
                Tuple.Create(Defs.Attributes.DEF_ATTR_SUPPORTNAMECOMPUTER, Environment.MachineName),
                Tuple.Create(Defs.Attributes.DEF_ATTR_SUPPORTNAMEDOMAIN, Environment.UserDomainName + SpecialConstants.DomainDelimeter + Environment.UserName)
            };
            for (ushort i = 0; i < names.Length; i++)
            {
                if (!string.Equals(this.handler.GetCapabilityAttribute(CapabilityType.ftPrintMode, names[i].Item1), Defs.DEF_VAL_FALSE, StringComparison.OrdinalIgnoreCase))
                {
                    result.Add(i, Tuple.Create(names[i].Item2, false));
                }
            }
            result.Add((ushort)names.Length, new Tuple<string, bool>(null, true));
            return result;
        }

        public JobAccountingConfirmationType GetJobAccountingConfirmationType()
        {
            bool confirm = IsTrue(this.handler.GetCapabilityAttribute(CapabilityType.ftJobAccounting, Defs.Attributes.DEF_ATTR_CONFIRMPRINT));
            bool forColor = IsTrue(this.handler.GetCapabilityAttribute(CapabilityType.ftJobAccounting, Defs.Attributes.DEF_ATTR_CONFIRMCOLORPRINT));
            return confirm && forColor ? JobAccountingConfirmationType.ctConfirmAndForColorSupport
                : forColor ? JobAccountingConfirmationType.ctConfirmForColorOnlySupport
                : confirm ? JobAccountingConfirmationType.ctConfirmOnlySupport
                : JobAccountingConfirmationType.ctNotSupport;
        }

        #endregion

        #region Help and host programs

        public bool IsInHelpMode { get; private set; }

        public void EnterHelpMode()
        {
            this.IsInHelpMode = true;
        }

        public void ExitHelpMode()
        {
            this.IsInHelpMode = false;
        }

        /// <summary>
        /// Opens the driver's help at the topic of the focused feature and control.
        /// </summary>
        public void CallHelp(object owner)
        {
            string topic = this.focusedFeature == FeatureOptionType.Unknown ? null
                : GetFeatureName(this.focusedFeature.GetCapabilityType()) + "/" + this.focusedControl;
            HostPrograms.ShowHelp(owner, this.handler.GetCapabilityAttribute(CapabilityType.ctHtmlHelp, Defs.Attributes.DEF_ATTR_PATH), topic);
        }

        /// <summary>
        /// Remembers the help topic; in help mode the chosen control's help opens and help mode
        /// ends (a control losing the focus, Unknown, chooses none).
        /// </summary>
        public void SetFocusedControl(FeatureOptionType feature, string controlId, object owner)
        {
            this.focusedFeature = feature;
            this.focusedControl = controlId;
            if (this.IsInHelpMode && feature != FeatureOptionType.Unknown)
            {
                CallHelp(owner);
                ExitHelpMode();
            }
        }

        /// <summary>
        /// Saves the settings and hands them to the driver's classic preferences UI.
        /// </summary>
        public void SwitchToLegacyUI(object owner)
        {
            SaveDataToPrintTicket();
            HostPrograms.ShowLegacyUI(owner, this.handler.PrinterName, this.settingsFile);
        }

        /// <summary>
        /// The button shows when the driver has the smart panel, and works when its program is
        /// installed.
        /// </summary>
        public bool IsSmartPanelSupported(out bool isUXEnabled)
        {
            isUXEnabled = HostPrograms.IsInstalled(this.handler.GetCapabilityAttribute(CapabilityType.ftSmartPanel, Defs.Attributes.DEF_ATTR_PATH));
            return IsCapabilityEnabled(CapabilityType.ftSmartPanel);
        }

        public void LaunchSmartPanel()
        {
            HostPrograms.Start(this.handler.GetCapabilityAttribute(CapabilityType.ftSmartPanel, Defs.Attributes.DEF_ATTR_PATH), this.handler.PrinterName);
        }

        #endregion

        private int IntAttribute(CapabilityType type, string attribute)
        {
            int value;
            return int.TryParse(this.handler.GetCapabilityAttribute(type, attribute), NumberStyles.Integer, CultureInfo.InvariantCulture, out value) ? value : 0;
        }

        private static bool IsTrue(string value)
        {
            return string.Equals(value, Defs.DEF_VAL_TRUE, StringComparison.OrdinalIgnoreCase);
        }
    }
}
