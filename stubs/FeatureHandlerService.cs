// Stand-in for the printer driver's native configuration module (host; see README "Stand-ins for the
// host"). It answers from the driver description stubs/DriverDescription.xml (embedded as
// TouchBasedUI.DriverDescription.xml) and keeps what the driver would store in files of the store folder.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;

namespace TouchBasedUI.Common
{
    /// <summary>
    /// The managed face of the driver's configuration module for one printer.
    /// <para>The description holds, under its Model node: Capabilities (Capability ID = CapabilityType
    /// name, attributes as the code reads them, Items of VALUE/NAME keyword, Controls with keyword and
    /// tooltip keyword, Default = the data fields); Section nodes of strings (S) and messages (M, message
    /// key to string key); Papers (device papers); MailBoxes; Watermarks (the predefined ones); Presets
    /// (the predefined ones); Rules (constraints).</para>
    /// <para>Files in the store folder: Papers.xml (user papers), Watermarks.xml, Presets.xml,
    /// Properties.xml (property bag), and the settings files that LoadDevMode/SaveDevMode are handed.</para>
    /// <para>Preset store: GetPresetNames gives the names in their order; GetPreset gives a copy of one
    /// (null if unknown); SavePreset adds a preset or replaces the one named oldName (or its own name) in
    /// its place; DeletePreset removes one; SetPresetOrder puts the named presets first in that order.
    /// The store starts with the description's presets (IsPredefined) and is written on each change.</para>
    /// </summary>
    public class FeatureHandlerService : IDisposable
    {
        public const string DescriptionResource = "TouchBasedUI.DriverDescription.xml";
        const string DefaultCompare = "DEFAULT_COMPARE";

        private static XElement description;

        private readonly string storeFolder;
        private readonly Dictionary<CapabilityType, XElement> capabilities;
        private readonly List<Tuple<CapabilityType, string>> controls = new List<Tuple<CapabilityType, string>>();
        private DevMode defaultDevMode;
        private List<Preset> presets;

        /// <summary>
        /// The data type of each capability's block in a DevMode; every other capability holds a ushort.
        /// </summary>
        private static readonly Dictionary<CapabilityType, Type> dataTypes = new Dictionary<CapabilityType, Type>
        {
            { CapabilityType.ftOrientation, typeof(OrientationData) },
            { CapabilityType.ftQuality, typeof(QualityData) },
            { CapabilityType.ftColorMode, typeof(ColorModeData) },
            { CapabilityType.ftPaperSize, typeof(PaperSizeData) },
            { CapabilityType.ftDuplex, typeof(DuplexData) },
            { CapabilityType.ftDuplexManual, typeof(DuplexData) },
            { CapabilityType.ftScaling, typeof(ScalingData) },
            { CapabilityType.ftLayout, typeof(LayoutData) },
            { CapabilityType.ftStapler, typeof(StaplerData) },
            { CapabilityType.ftPrintMode, typeof(PrintModeData) },
            { CapabilityType.ftJobAccounting, typeof(JobAccountingData) },
            { CapabilityType.ftFirstPage, typeof(FirstLastPageData) },
            { CapabilityType.ftLastPage, typeof(FirstLastPageData) },
            { CapabilityType.ftEco, typeof(EcoPrintingData) },
            { CapabilityType.ftWaterMark, typeof(WatermarkData) },
            { CapabilityType.ctHeaderFooter, typeof(HeaderFooterData) },
            { CapabilityType.ftAdjustment, typeof(ColorAdjustmentData) },
            { CapabilityType.ctFocusedPresetGuid, typeof(Guid) },
        };

        public FeatureHandlerService(string printerName, string storeFolder)
        {
            PrinterName = printerName;
            this.storeFolder = storeFolder;
            if (description == null)
            {
                using (var stream = typeof(FeatureHandlerService).Assembly.GetManifestResourceStream(DescriptionResource))
                {
                    description = XElement.Load(stream);
                }
            }
            capabilities = description.Elements(Defs.DEF_NODE_CAPABILITIES).Elements(Defs.DEF_NODE_CAPABILITY)
                .ToDictionary(el => (CapabilityType)Enum.Parse(typeof(CapabilityType), (string)el.Attribute("ID")));
        }

        public string PrinterName { get; private set; }

        #region Capabilities

        /// <summary>
        /// A capability the description does not hold, or holds with DISABLE="TRUE", is disabled.
        /// </summary>
        public bool IsCapabilityEnabled(CapabilityType type)
        {
            XElement cap = Capability(type);
            return cap != null && !IsTrue((string)cap.Attribute("DISABLE"));
        }

        /// <summary>
        /// The feature id: the CapabilityType name without its two-letter prefix ("Duplex").
        /// </summary>
        public string GetCapabilityName(CapabilityType type)
        {
            return type.ToString().Substring(2);
        }

        public string GetCapabilityAttribute(CapabilityType type, string attribute)
        {
            XElement cap = Capability(type);
            return cap == null ? null : (string)cap.Attribute(attribute);
        }

        /// <summary>
        /// The keyword (NAME) of the first item that matches the "ATTR=value" selector.
        /// </summary>
        public string GetCapabilityItemKeyword(CapabilityType type, string item)
        {
            return GetCapabilityItemAttribute(type, item, "NAME");
        }

        public string GetCapabilityItemAttribute(CapabilityType type, string item, string attribute)
        {
            string[] selector = item.Split(new[] { '=' }, 2);
            XElement found = Items(type).FirstOrDefault(el => (string)el.Attribute(selector[0]) == selector[1]);
            return found == null ? null : (string)found.Attribute(attribute);
        }

        /// <summary>
        /// The VALUEs of the capability's items in description order; items with a CONFIG attribute are
        /// settings, not choices, and are left out.
        /// </summary>
        public List<ushort> GetSetForOption(CapabilityType type)
        {
            return Items(type).Where(el => el.Attribute("CONFIG") == null)
                .Select(el => ushort.Parse((string)el.Attribute("VALUE"), CultureInfo.InvariantCulture)).ToList();
        }

        #endregion

        #region Controls

        /// <summary>
        /// A feature handle is the capability's number; a control handle is 1 + its place in the
        /// table of controls asked for so far.
        /// </summary>
        public IntPtr GetFeature(CapabilityType type)
        {
            return (IntPtr)(int)type;
        }

        /// <summary>
        /// The feature's label keyword: its name, as the string tables key it.
        /// </summary>
        public string GetName(IntPtr feature)
        {
            return GetCapabilityName((CapabilityType)(int)feature);
        }

        public IntPtr GetControl(IntPtr feature, string controlId)
        {
            var control = Tuple.Create((CapabilityType)(int)feature, controlId);
            int index = controls.IndexOf(control);
            if (index < 0)
            {
                controls.Add(control);
                index = controls.Count - 1;
            }
            return (IntPtr)(index + 1);
        }

        /// <summary>
        /// The control's keyword; a control the description does not list has its id as keyword.
        /// </summary>
        public string GetKeyword(IntPtr control)
        {
            var id = controls[(int)control - 1];
            XElement el = Control(id.Item1, id.Item2);
            return (el == null ? null : (string)el.Attribute("NAME")) ?? id.Item2;
        }

        /// <summary>
        /// The keyword of the control's tooltip, or null when it has none.
        /// </summary>
        public string GetToolTip(IntPtr control)
        {
            var id = controls[(int)control - 1];
            XElement el = Control(id.Item1, id.Item2);
            return el == null ? null : (string)el.Attribute("TOOLTIP");
        }

        /// <summary>
        /// The keyword of an item of a control; an unlisted item has its id as keyword.
        /// </summary>
        public string GetKeyword(CapabilityType type, string controlId, string itemId)
        {
            XElement el = Control(type, controlId);
            XElement item = el == null ? null : el.Elements(Defs.DEF_NODE_ITEM).FirstOrDefault(i => (string)i.Attribute("ID") == itemId);
            return (item == null ? null : (string)item.Attribute("NAME")) ?? itemId;
        }

        #endregion

        #region Strings

        /// <summary>
        /// The text of the keyword in the section, else in the "" section, else the keyword itself.
        /// </summary>
        public string GetLocalizedString(string section, string keyword)
        {
            XElement el = Lookup("S", section, keyword);
            return el == null ? keyword : el.Value;
        }

        /// <summary>
        /// The string keyword that a message key stands for (the message key itself when it has no entry).
        /// </summary>
        public string GetMessageString(string section, string keyword)
        {
            XElement el = Lookup("M", section, keyword);
            return el == null ? keyword : (string)el.Attribute("S");
        }

        /// <summary>
        /// The texts of the items with these values, null for a value that is no item.
        /// </summary>
        public string[] GetCapabilityStrings(CapabilityType type, ushort[] values)
        {
            string section = GetCapabilityName(type);
            return values.Select(v =>
            {
                string keyword = GetCapabilityItemKeyword(type, "VALUE=" + v.ToString(CultureInfo.InvariantCulture));
                return keyword == null ? null : GetLocalizedString(section, keyword);
            }).ToArray();
        }

        public string GetLanguageSuffix()
        {
            return (string)description.Attribute("LANGSUFFIX");
        }

        public bool IsRTL()
        {
            return IsTrue((string)description.Attribute("RTL"));
        }

        /// <summary>
        /// The sample text of a header/footer entry, made from now and this machine.
        /// </summary>
        public string GetHeaderFooterText(DevModeDef.HeaderFooter hf)
        {
            DateTime now = DateTime.Now;
            switch (hf)
            {
                case DevModeDef.HeaderFooter.HeaderFooterShortDate: return now.ToString("d");
                case DevModeDef.HeaderFooter.HeaderFooterLongDate: return now.ToString("D");
                case DevModeDef.HeaderFooter.HeaderFooterShortTime: return now.ToString("t");
                case DevModeDef.HeaderFooter.HeaderFooterLongTime: return now.ToString("T");
                case DevModeDef.HeaderFooter.HeaderFooterPageNumber: return 1.ToString(CultureInfo.CurrentCulture);
                case DevModeDef.HeaderFooter.HeaderFooterLogonName: return Environment.UserName;
                case DevModeDef.HeaderFooter.HeaderFooterComputerName: return Environment.MachineName;
                default: return string.Empty;
            }
        }

        #endregion

        #region Papers, mail boxes, watermarks

        public List<PaperSizeData> GetCustomDevicePapers()
        {
            return ReadList<PaperSizeData>(description.Element("Papers"));
        }

        /// <summary>
        /// The user's papers; flag (false at every call) is not used.
        /// </summary>
        public List<PaperSizeData> GetCustomPapers(bool flag)
        {
            return ReadList<PaperSizeData>(LoadStore("Papers.xml"));
        }

        public void SetCustomPapers(IEnumerable<PaperSizeData> papers)
        {
            SaveStore("Papers.xml", WriteList("Papers", "Paper", papers));
        }

        public List<MailBoxData> GetMailBoxes()
        {
            return ReadList<MailBoxData>(description.Element("MailBoxes"));
        }

        /// <summary>
        /// The user's watermarks; until the user saves some, the description's.
        /// </summary>
        public List<WatermarkData> GetWatermarks()
        {
            return ReadList<WatermarkData>(LoadStore("Watermarks.xml") ?? description.Element("Watermarks"));
        }

        public void SetWatermarks(IEnumerable<WatermarkData> watermarks)
        {
            SaveStore("Watermarks.xml", WriteList("Watermarks", "Watermark", watermarks));
        }

        #endregion

        #region Presets and property bag

        /// <summary>
        /// One preset of the store.
        /// </summary>
        public class Preset
        {
            public string Name;
            public string Description;
            public ushort IconId;
            public Guid Guid;
            public bool IsShared;
            public bool ShowError;
            public bool IsPredefined;
            public DevMode DevMode;

            public Preset Clone()
            {
                var copy = (Preset)MemberwiseClone();
                copy.DevMode = DevMode == null ? null : DevMode.Clone();
                return copy;
            }
        }

        public List<string> GetPresetNames()
        {
            return Presets.Select(p => p.Name).ToList();
        }

        public Preset GetPreset(string name)
        {
            Preset preset = Presets.FirstOrDefault(p => p.Name == name);
            return preset == null ? null : preset.Clone();
        }

        public void SavePreset(Preset preset, string oldName = null)
        {
            int index = Presets.FindIndex(p => p.Name == (oldName ?? preset.Name));
            if (index < 0)
            {
                Presets.Add(preset.Clone());
            }
            else
            {
                Presets[index] = preset.Clone();
            }
            SavePresets();
        }

        public bool DeletePreset(string name)
        {
            bool deleted = Presets.RemoveAll(p => p.Name == name) > 0;
            SavePresets();
            return deleted;
        }

        public void SetPresetOrder(IEnumerable<string> names)
        {
            List<string> order = names.ToList();
            presets = Presets.OrderBy(p => order.IndexOf(p.Name) < 0 ? int.MaxValue : order.IndexOf(p.Name)).ToList();
            SavePresets();
        }

        public bool GetPresetShowError(string presetName)
        {
            Preset preset = Presets.FirstOrDefault(p => p.Name == presetName);
            return preset != null && preset.ShowError;
        }

        public byte[] GetBytesProperty(string key)
        {
            XElement el = Properties().Elements("Property").FirstOrDefault(p => (string)p.Attribute("KEY") == key);
            return el == null ? null : Convert.FromBase64String(el.Value);
        }

        /// <summary>
        /// Stores the bytes under the key; null removes the key.
        /// </summary>
        public void SetBytesProperty(string key, byte[] value)
        {
            XElement bag = Properties();
            bag.Elements("Property").Where(p => (string)p.Attribute("KEY") == key).Remove();
            if (value != null)
            {
                bag.Add(new XElement("Property", new XAttribute("KEY", key), Convert.ToBase64String(value)));
            }
            SaveStore("Properties.xml", bag);
        }

        private List<Preset> Presets
        {
            get
            {
                if (presets == null)
                {
                    presets = (LoadStore("Presets.xml") ?? description.Element("Presets")).Elements("Preset").Select(el => new Preset
                    {
                        Name = (string)el.Attribute("NAME"),
                        Description = (string)el.Attribute("DESCRIPTION"),
                        IconId = (ushort)(int)el.Attribute("ICON"),
                        Guid = Guid.Parse((string)el.Attribute("GUID")),
                        IsShared = IsTrue((string)el.Attribute("SHARED")),
                        ShowError = IsTrue((string)el.Attribute("SHOWERROR")),
                        IsPredefined = IsTrue((string)el.Attribute("PREDEFINED")),
                        DevMode = Overlay(ReadDevMode(el.Element("DevMode"))),
                    }).ToList();
                }
                return presets;
            }
        }

        private void SavePresets()
        {
            SaveStore("Presets.xml", new XElement("Presets", presets.Select(p => new XElement("Preset",
                new XAttribute("NAME", p.Name), new XAttribute("DESCRIPTION", p.Description ?? string.Empty),
                new XAttribute("ICON", p.IconId), new XAttribute("GUID", p.Guid),
                new XAttribute("SHARED", Bool(p.IsShared)), new XAttribute("SHOWERROR", Bool(p.ShowError)),
                new XAttribute("PREDEFINED", Bool(p.IsPredefined)), WriteDevMode(p.DevMode)))));
        }

        private XElement Properties()
        {
            return LoadStore("Properties.xml") ?? new XElement("Properties");
        }

        #endregion

        #region DevModes

        /// <summary>
        /// The driver's default settings, built once from the capabilities' Default nodes.
        /// </summary>
        public DevMode DefaultDevMode
        {
            get
            {
                if (defaultDevMode == null)
                {
                    defaultDevMode = new DevMode();
                    foreach (var cap in capabilities.Where(c => c.Value.Element("Default") != null))
                    {
                        defaultDevMode.SetFeature(ReadData(cap.Value.Element("Default"), DataType(cap.Key)), cap.Key);
                    }
                }
                return defaultDevMode;
            }
        }

        /// <summary>
        /// A copy of the defaults, or with fromDefault false an empty DevMode (every capability reads as
        /// its zero data) such as ValidateEx writes its working copies into.
        /// </summary>
        public DevMode CreateDevmode(bool fromDefault)
        {
            return fromDefault ? DefaultDevMode.Clone() : new DevMode();
        }

        /// <summary>
        /// The settings of the file over the defaults; a missing file gives the defaults.
        /// </summary>
        public DevMode LoadDevMode(string file)
        {
            return Overlay(ReadDevMode(File.Exists(file) ? XElement.Load(file) : null));
        }

        /// <summary>
        /// The defaults with the capabilities of the partial DevMode over them.
        /// </summary>
        private DevMode Overlay(DevMode partial)
        {
            DevMode devMode = CreateDevmode(true);
            devMode.CopyFrom(partial);
            partial.Dispose();
            return devMode;
        }

        public void SaveDevMode(DevMode devMode, string file)
        {
            string folder = Path.GetDirectoryName(Path.GetFullPath(file));
            Directory.CreateDirectory(folder);
            WriteDevMode(devMode).Save(file);
        }

        /// <summary>
        /// Applies the description's Rules after the capability ft changed from oldDm to newDm. A rule
        /// holds when each of its When conditions (CAP, FIELD or the Items' FIELD, IS or NOT a list of
        /// values) holds in newDm. Of a rule that holds, the conditions on ft or on a capability corrected
        /// before stay (when there is none, the first stays), and the conflicting ones among them are
        /// listed in dmChanges; the others are set to their FIX value in newDm and listed in changes and
        /// uiChanges, with their REASON in reasons. A correction can make another rule hold, so the rules
        /// run again until nothing changes; a capability is corrected once at most. workingDm receives oldDm and workingDefDm
        /// newDm before correction, so that CompareDevmodes(workingDm, workingDefDm) gives the conflicting
        /// values and CompareDevmodes(workingDefDm, newDm) the corrected ones. flag is not used.
        /// </summary>
        public bool ValidateEx(CapabilityType ft, IntPtr oldDm, IntPtr newDm, IntPtr defDm, bool flag,
            out List<CapabilityType> changes, out List<CapabilityType> uiChanges, out List<CapabilityType> dmChanges,
            out List<FeatureReason> reasons, IntPtr workingDm, IntPtr workingDefDm)
        {
            var corrections = new List<CapabilityType>();
            changes = corrections;
            uiChanges = new List<CapabilityType>();
            dmChanges = new List<CapabilityType>();
            reasons = new List<FeatureReason>();
            DevMode devMode = DevMode.FromPtr(newDm);
            DevMode.FromPtr(workingDm).CopyFrom(DevMode.FromPtr(oldDm));
            DevMode.FromPtr(workingDefDm).CopyFrom(devMode);

            bool corrected;
            do
            {
                corrected = false;
                foreach (XElement rule in description.Elements("Rules").Elements("Rule"))
                {
                    List<XElement> conditions = rule.Elements("When").ToList();
                    if (!conditions.All(w => Holds(devMode, w)))
                    {
                        continue;
                    }
                    List<CapabilityType> kept = conditions.Select(CapabilityOf).Where(ct => ct == ft || corrections.Contains(ct)).ToList();
                    if (kept.Count == 0)
                    {
                        kept.Add(CapabilityOf(conditions[0]));
                    }
                    foreach (XElement w in conditions)
                    {
                        CapabilityType ct = CapabilityOf(w);
                        if (kept.Contains(ct))
                        {
                            if (!changes.Contains(ct))
                            {
                                AddOnce(dmChanges, ct);
                            }
                            continue;
                        }
                        object data = devMode.GetFeatureData(ct);
                        string field = Field(w);
                        data = field == null ? ParseValue(data.GetType(), (string)w.Attribute("FIX"))
                            : SetField(data, field, (string)w.Attribute("FIX"));
                        devMode.SetFeature(data, ct);
                        AddOnce(changes, ct);
                        AddOnce(uiChanges, ct);
                        reasons.Add((FeatureReason)Enum.Parse(typeof(FeatureReason), (string)w.Attribute("REASON")));
                        corrected = true;
                    }
                }
            }
            while (corrected);
            return changes.Count > 0;
        }

        /// <summary>
        /// "DEFAULT_COMPARE" when the capability's data is the same in both; otherwise the text of the
        /// value in dm2 (the item text of the Items' field, a plain number without items), or empty for
        /// data with no such value.
        /// </summary>
        public string CompareDevmodes(CapabilityType type, IntPtr dm1, IntPtr dm2)
        {
            object data1 = DevMode.FromPtr(dm1).GetFeatureData(type);
            object data2 = DevMode.FromPtr(dm2).GetFeatureData(type);
            if (Flatten(data1).SequenceEqual(Flatten(data2)))
            {
                return DefaultCompare;
            }
            string field = ItemsField(type);
            object value = field == null ? data2 : GetField(data2, field);
            if (!(value is ushort))
            {
                return string.Empty;
            }
            return GetCapabilityStrings(type, new[] { (ushort)value })[0] ?? value.ToString();
        }

        #endregion

        public bool IsSeparated()
        {
            return IsTrue((string)description.Attribute("SEPARATED"));
        }

        public string GetBuySuppliesWebLink()
        {
            return (string)description.Attribute("BUYSUPPLIESLINK");
        }

        public void Dispose()
        {
            if (defaultDevMode != null)
            {
                defaultDevMode.Dispose();
            }
        }

        #region Description and store

        private XElement Capability(CapabilityType type)
        {
            XElement cap;
            return capabilities.TryGetValue(type, out cap) ? cap : null;
        }

        private IEnumerable<XElement> Items(CapabilityType type)
        {
            XElement cap = Capability(type);
            return cap == null ? Enumerable.Empty<XElement>() : cap.Elements(Defs.DEF_NODE_ITEMS).Elements(Defs.DEF_NODE_ITEM);
        }

        /// <summary>
        /// The data field that the capability's items give values of (null: the data is the value).
        /// </summary>
        private string ItemsField(CapabilityType type)
        {
            XElement cap = Capability(type);
            return cap == null ? null : (string)cap.Elements(Defs.DEF_NODE_ITEMS).Attributes("FIELD").FirstOrDefault();
        }

        private XElement Control(CapabilityType type, string controlId)
        {
            XElement cap = Capability(type);
            return cap == null ? null : cap.Elements("Control").FirstOrDefault(el => (string)el.Attribute("ID") == controlId);
        }

        private XElement Lookup(string node, string section, string keyword)
        {
            Func<string, XElement> find = id => description.Elements("Section").Where(s => (string)s.Attribute("ID") == id)
                .Elements(node).FirstOrDefault(el => (string)el.Attribute("K") == keyword);
            return find(section ?? string.Empty) ?? find(string.Empty);
        }

        private static CapabilityType CapabilityOf(XElement when)
        {
            return (CapabilityType)Enum.Parse(typeof(CapabilityType), (string)when.Attribute("CAP"));
        }

        private string Field(XElement when)
        {
            return (string)when.Attribute("FIELD") ?? ItemsField(CapabilityOf(when));
        }

        private bool Holds(DevMode devMode, XElement when)
        {
            object data = devMode.GetFeatureData(CapabilityOf(when));
            string field = Field(when);
            string value = Convert.ToString(field == null ? data : GetField(data, field), CultureInfo.InvariantCulture);
            string list = (string)when.Attribute("IS") ?? (string)when.Attribute("NOT");
            return list.Split(',').Contains(value) == (when.Attribute("IS") != null);
        }

        private XElement LoadStore(string name)
        {
            string file = Path.Combine(storeFolder, name);
            return File.Exists(file) ? XElement.Load(file) : null;
        }

        private void SaveStore(string name, XElement content)
        {
            Directory.CreateDirectory(storeFolder);
            content.Save(Path.Combine(storeFolder, name));
        }

        private static void AddOnce(List<CapabilityType> list, CapabilityType type)
        {
            if (!list.Contains(type))
            {
                list.Add(type);
            }
        }

        private static bool IsTrue(string value)
        {
            return string.Equals(value, Defs.DEF_VAL_TRUE, StringComparison.OrdinalIgnoreCase);
        }

        private static string Bool(bool value)
        {
            return value ? Defs.DEF_VAL_TRUE : Defs.DEF_VAL_FALSE;
        }

        #endregion

        #region Data fields

        // A capability's data is written as the attributes of one node: field name = value, dotted for
        // the fields of a nested block (FitPage.wPaperSize), "value" for a plain ushort or Guid.

        private static Type DataType(CapabilityType type)
        {
            Type t;
            return dataTypes.TryGetValue(type, out t) ? t : typeof(ushort);
        }

        private static IEnumerable<FieldInfo> Fields(Type type)
        {
            return type.GetFields(BindingFlags.Public | BindingFlags.Instance);
        }

        private static bool IsLeaf(Type type)
        {
            return type.IsPrimitive || type == typeof(string) || type == typeof(Guid);
        }

        /// <summary>
        /// Zero data of the type: empty texts, as the driver gives them, and its nested blocks
        /// (ScalingData.FitPage, PrintModeData.stDateTime) allocated.
        /// </summary>
        private static object New(Type type)
        {
            if (type == typeof(string))
            {
                return string.Empty;
            }
            object data = Activator.CreateInstance(type);
            foreach (FieldInfo f in Fields(type).Where(f => !f.FieldType.IsPrimitive && f.FieldType != typeof(Guid)))
            {
                f.SetValue(data, New(f.FieldType));
            }
            return data;
        }

        private static readonly MethodInfo memberwiseClone =
            typeof(object).GetMethod("MemberwiseClone", BindingFlags.NonPublic | BindingFlags.Instance);

        /// <summary>
        /// A deep copy: a boxed struct gets a new box, nested class blocks are copied too.
        /// </summary>
        private static object Copy(object data)
        {
            if (data == null || IsLeaf(data.GetType()))
            {
                return data;
            }
            object copy = memberwiseClone.Invoke(data, null);
            foreach (FieldInfo f in Fields(data.GetType()).Where(f => !IsLeaf(f.FieldType)))
            {
                f.SetValue(copy, Copy(f.GetValue(data)));
            }
            return copy;
        }

        private static List<KeyValuePair<string, string>> Flatten(object data, string path = null,
            List<KeyValuePair<string, string>> result = null)
        {
            result = result ?? new List<KeyValuePair<string, string>>();
            if (data != null && IsLeaf(data.GetType()))
            {
                result.Add(new KeyValuePair<string, string>(path ?? "value", Convert.ToString(data, CultureInfo.InvariantCulture)));
            }
            else if (data != null)
            {
                foreach (FieldInfo f in Fields(data.GetType()))
                {
                    Flatten(f.GetValue(data), path == null ? f.Name : path + "." + f.Name, result);
                }
            }
            return result;
        }

        private static object ParseValue(Type type, string text)
        {
            if (type == typeof(string))
            {
                return text;
            }
            return type == typeof(Guid) ? Guid.Parse(text) : Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Sets the field at the dotted path and gives the data back (a boxed struct is changed in its box).
        /// </summary>
        private static object SetField(object data, string path, string text)
        {
            int dot = path.IndexOf('.');
            FieldInfo f = data.GetType().GetField(dot < 0 ? path : path.Substring(0, dot));
            if (f != null)
            {
                f.SetValue(data, dot < 0 ? ParseValue(f.FieldType, text) : SetField(f.GetValue(data), path.Substring(dot + 1), text));
            }
            return data;
        }

        private static object GetField(object data, string path)
        {
            foreach (string name in path.Split('.'))
            {
                data = data.GetType().GetField(name).GetValue(data);
            }
            return data;
        }

        /// <summary>
        /// Data of the type from the attributes of the node; attributes that name no field are skipped.
        /// </summary>
        private static object ReadData(XElement node, Type type)
        {
            if (IsLeaf(type))
            {
                XAttribute value = node.Attribute("value");
                return value == null ? New(type) : ParseValue(type, value.Value);
            }
            object data = New(type);
            foreach (XAttribute a in node.Attributes())
            {
                data = SetField(data, a.Name.LocalName, a.Value);
            }
            return data;
        }

        private static List<T> ReadList<T>(XElement list)
        {
            return list == null ? new List<T>() : list.Elements().Select(el => (T)ReadData(el, typeof(T))).ToList();
        }

        private static XElement WriteList<T>(string listName, string itemName, IEnumerable<T> items)
        {
            return new XElement(listName, items.Select(item => new XElement(itemName,
                Flatten(item).Select(kv => new XAttribute(kv.Key, kv.Value)))));
        }

        /// <summary>
        /// A DevMode node holds one node per capability, named after its CapabilityType.
        /// </summary>
        private static DevMode ReadDevMode(XElement node)
        {
            var devMode = new DevMode();
            foreach (XElement el in node == null ? Enumerable.Empty<XElement>() : node.Elements())
            {
                var type = (CapabilityType)Enum.Parse(typeof(CapabilityType), el.Name.LocalName);
                devMode.SetFeature(ReadData(el, DataType(type)), type);
            }
            return devMode;
        }

        private static XElement WriteDevMode(DevMode devMode)
        {
            return new XElement("DevMode", devMode == null ? null : devMode.Capabilities.Select(ct => new XElement(ct.ToString(),
                Flatten(devMode.GetFeatureData(ct)).Select(kv => new XAttribute(kv.Key, kv.Value)))));
        }

        #endregion

        /// <summary>
        /// One job's settings: the data of each capability, kept as managed copies. DevModePtr is an
        /// opaque handle that the stand-in resolves back to the DevMode until it is disposed.
        /// </summary>
        public sealed class DevMode : IDisposable
        {
            private static readonly Dictionary<IntPtr, WeakReference<DevMode>> handles = new Dictionary<IntPtr, WeakReference<DevMode>>();
            private static long lastHandle;

            private readonly Dictionary<CapabilityType, object> data = new Dictionary<CapabilityType, object>();

            internal DevMode()
            {
                lock (handles)
                {
                    DevModePtr = (IntPtr)(++lastHandle);
                    handles.Add(DevModePtr, new WeakReference<DevMode>(this));
                }
            }

            public IntPtr DevModePtr { get; private set; }

            internal IEnumerable<CapabilityType> Capabilities
            {
                get { return data.Keys.ToList(); }
            }

            /// <summary>
            /// A copy of the capability's data; zero data of T when the DevMode holds none.
            /// </summary>
            public T GetFeatureData<T>(CapabilityType type)
            {
                object stored;
                return (T)Copy(data.TryGetValue(type, out stored) ? stored : New(typeof(T)));
            }

            /// <summary>
            /// A copy of the capability's data, boxed in the capability's data type.
            /// </summary>
            public object GetFeatureData(CapabilityType type)
            {
                object stored;
                return Copy(data.TryGetValue(type, out stored) ? stored : New(DataType(type)));
            }

            /// <summary>
            /// Stores a copy of the data.
            /// </summary>
            public void SetFeature(object data, CapabilityType type)
            {
                this.data[type] = Copy(data);
            }

            public DevMode Clone()
            {
                var clone = new DevMode();
                clone.CopyFrom(this);
                return clone;
            }

            /// <summary>
            /// Takes a copy of every capability the other DevMode holds.
            /// </summary>
            internal void CopyFrom(DevMode other)
            {
                foreach (var entry in other.data)
                {
                    data[entry.Key] = Copy(entry.Value);
                }
            }

            internal static DevMode FromPtr(IntPtr ptr)
            {
                WeakReference<DevMode> reference;
                DevMode devMode = null;
                lock (handles)
                {
                    if (!handles.TryGetValue(ptr, out reference) || !reference.TryGetTarget(out devMode))
                    {
                        throw new ArgumentException("Unknown DevMode handle", "ptr");
                    }
                }
                return devMode;
            }

            public void Dispose()
            {
                lock (handles)
                {
                    handles.Remove(DevModePtr);
                }
            }
        }
    }
}
