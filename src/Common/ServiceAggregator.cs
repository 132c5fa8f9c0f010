using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Microsoft.Win32;
using TouchBasedUI.Common.Services;

namespace TouchBasedUI.Common
{
    /// <summary>
    /// The services one window works with.
    /// </summary>
    public class ServiceAggregator
    {
        public LangService LangService { get; internal set; }
        public FeatureService Service { get; internal set; }
        public IBatchUpdate BatchUpdate { get; internal set; }
        public FeatureConstraints ConstraintService { get; internal set; }
        public SettingsService SettingsService { get; internal set; }
        public PresetSelector PresetSelector { get; internal set; }
        public PresetManager PresetManager { get; internal set; }

        /// <summary>
        /// The same services with a batch update of its own that changes nothing, for popups that
        /// edit copies of options.
        /// </summary>
        public ServiceAggregator CopyWithFakeBatchUpdate()
        {
            var copy = (ServiceAggregator)this.MemberwiseClone();
            copy.BatchUpdate = new EmptyBatchUpdate();
            return copy;
        }
    }

    /// <summary>
    /// Opens the driver for the printer of the start and joins the services of the main window
    /// and of the presets.
    /// </summary>
    public class AggregatorBuilder : IDisposable
    {
        private readonly FeatureHandlerService handler;

        /// <summary>
        /// The owner is not used (null at the only call site).
        /// </summary>
        public AggregatorBuilder(BaseApplication.StartupContext context, object owner)
        {
            this.handler = new FeatureHandlerService(context.PrinterName, context.StoreFolder);
            var langService = new LangService(this.handler);
            var service = new FeatureService(this.handler, langService, context.SettingsFile);
            var constraints = new FeatureConstraints(this.handler);
            var batchUpdate = new BatchUpdate(service, constraints);
            this.Main = new ServiceAggregator
            {
                LangService = langService,
                Service = service,
                ConstraintService = constraints,
                BatchUpdate = batchUpdate,
                SettingsService = new SettingsService(context.PrinterName, new RegistryHandler(context.StoreFolder)),
                PresetSelector = new PresetSelector(this.handler, service, batchUpdate, langService.GetLocalizedString("Presets", "LastUsedSettings"))
            };
            service.Presets = this.Main.PresetSelector;
        }

        public ServiceAggregator Main { get; private set; }

        /// <summary>
        /// An aggregator over the stored preset (the driver defaults for an unknown name).
        /// </summary>
        public ServiceAggregator GetForPreset(string name)
        {
            return ForPreset(name, false);
        }

        /// <summary>
        /// An aggregator over the stored preset, or over a copy of the current settings when the
        /// preset is new.
        /// </summary>
        public ServiceAggregator GetForPreset_WithCurrentDevMode_IfNew(string name)
        {
            return ForPreset(name, true);
        }

        /// <summary>
        /// A preset's aggregator has its own FeatureService and BatchUpdate over the preset's
        /// DevMode (the one of the list's PresetItem, which UpdateOptions writes), its own
        /// PresetManager, and shares the other services with Main.
        /// </summary>
        private ServiceAggregator ForPreset(string name, bool withCurrentDevModeIfNew)
        {
            var preset = this.Main.PresetSelector.GetPreset(name);
            var devMode = preset != null ? preset.DevMode
                : withCurrentDevModeIfNew ? this.Main.Service.CurrentDevMode.Clone() : this.handler.CreateDevmode(true);
            var service = new FeatureService(this.handler, this.Main.LangService, null, devMode);
            service.LoadData();
            var aggregator = this.Main.CopyWithFakeBatchUpdate();
            aggregator.Service = service;
            aggregator.BatchUpdate = new BatchUpdate(service, this.Main.ConstraintService);
            aggregator.PresetManager = new PresetManager(this.handler, this.Main.PresetSelector, service, name);
            return aggregator;
        }

        public void Dispose()
        {
            this.handler.Dispose();
        }
    }

    /// <summary>
    /// Applies option changes to the settings under the driver's constraints and tells every
    /// control what changed.
    /// </summary>
    public class BatchUpdate : IBatchUpdate
    {
        private readonly FeatureService service;
        private readonly FeatureConstraints constraints;
        private bool isUpdating;

        internal BatchUpdate(FeatureService service, FeatureConstraints constraints)
        {
            this.service = service;
            this.constraints = constraints;
        }

        public event EventHandler<ServiceUpdatedEventArgs> ValuesUpdated;

        /// <summary>
        /// Writes the options' values into a copy of the settings, lets the constraints correct
        /// it, makes it current and raises ValuesUpdated with the options as initiators and the
        /// constraints' tooltip. An Update from inside a handler is ignored.
        /// </summary>
        public void Update(object sender, params FeatureOptionInfo[] options)
        {
            if (this.isUpdating)
            {
                return;
            }
            var devMode = this.service.CurrentDevMode.Clone();
            foreach (var option in options)
            {
                this.service.WriteOption(devMode, option);
            }
            string toolTip = null;
            foreach (var capability in options.Select(option => option.Type.GetCapabilityType()).Distinct())
            {
                List<CapabilityType> changes;
                this.constraints.ValidateUI(capability, this.service.CurrentDevMode, devMode, this.service.Handler.DefaultDevMode, ref toolTip, false, out changes, this.service.GetFeatureName(capability));
            }
            Commit(sender, devMode, options, toolTip);
        }

        /// <summary>
        /// Returns every option to the driver defaults, validated, and raises ValuesUpdated with no
        /// initiators.
        /// </summary>
        public void ApplyDefault()
        {
            Apply(this.service.Handler.CreateDevmode(true));
        }

        /// <summary>
        /// Makes the DevMode (the defaults, or a preset's settings) current, validated as a whole,
        /// and raises ValuesUpdated with no initiators.
        /// </summary>
        internal void Apply(FeatureHandlerService.DevMode devMode)
        {
            if (this.isUpdating)
            {
                return;
            }
            string toolTip = null;
            List<CapabilityType> changes;
            this.constraints.ValidateUI(CapabilityType.ftUnknown, this.service.CurrentDevMode, devMode, this.service.Handler.DefaultDevMode, ref toolTip, false, out changes, string.Empty);
            Commit(null, devMode, new FeatureOptionInfo[0], null);
        }

        /// <summary>
        /// Options that changed without being passed are flagged IsNeedUpdateAfterReset while the
        /// handlers run (all of them after a reset to the defaults).
        /// </summary>
        private void Commit(object sender, FeatureHandlerService.DevMode devMode, FeatureOptionInfo[] initiators, string toolTip)
        {
            this.isUpdating = true;
            try
            {
                var changed = this.service.Commit(devMode);
                var flagged = initiators.Length == 0 ? this.service.GetFeatureOptions() : changed.Except(initiators).ToList();
                flagged.ForEach(option => option.IsNeedUpdateAfterReset = true);
                var handler = this.ValuesUpdated;
                if (handler != null)
                {
                    handler(this, new ServiceUpdatedEventArgs(sender, initiators.ToList(), toolTip));
                }
                flagged.ForEach(option => option.IsNeedUpdateAfterReset = false);
                foreach (var option in initiators.Concat(changed))
                {
                    option.ResetOldValue();
                }
            }
            finally
            {
                this.isUpdating = false;
            }
        }
    }

    /// <summary>
    /// The printer and the user's own settings of the dialog.
    /// </summary>
    public class SettingsService
    {
        internal SettingsService(string printerName, RegistryHandler registryHandler)
        {
            this.PrinterName = printerName;
            this.RegistryHandler = registryHandler;
        }

        public string PrinterName { get; internal set; }
        public RegistryHandler RegistryHandler { get; internal set; }
    }

    /// <summary>
    /// Strings kept for the current user: in the registry under HKCU\Software\TouchBasedUI\section
    /// on Windows, elsewhere in Registry.xml of the store folder. An index of 0 or more reads or
    /// writes the numbered value key + index, -1 the key itself. Writing null removes the value.
    /// </summary>
    public class RegistryHandler
    {
        private const string RootKey = @"Software\TouchBasedUI\";
        private readonly string file;

        internal RegistryHandler(string storeFolder)
        {
            this.file = Path.Combine(storeFolder, "Registry.xml");
        }

        public string ReadString(string section, string key, int index)
        {
            string name = index < 0 ? key : key + index;
            if (OperatingSystem.IsWindows())
            {
                using (var regKey = Registry.CurrentUser.OpenSubKey(RootKey + section))
                {
                    return regKey == null ? null : regKey.GetValue(name) as string;
                }
            }
            return File.Exists(this.file) ? (string)XElement.Load(this.file).Elements("Section").Where(el => (string)el.Attribute("ID") == section)
                .Elements("Value").FirstOrDefault(el => (string)el.Attribute("NAME") == name) : null;
        }

        public void WriteString(string section, string key, string value, int index)
        {
            string name = index < 0 ? key : key + index;
            if (OperatingSystem.IsWindows())
            {
                using (var regKey = Registry.CurrentUser.CreateSubKey(RootKey + section))
                {
                    if (value == null)
                    {
                        regKey.DeleteValue(name, false);
                    }
                    else
                    {
                        regKey.SetValue(name, value);
                    }
                }
                return;
            }
            var root = File.Exists(this.file) ? XElement.Load(this.file) : new XElement("Registry");
            var valueNode = Value(root, section, name);
            if (value == null)
            {
                valueNode.Remove();
            }
            else
            {
                valueNode.Value = value;
            }
            Directory.CreateDirectory(Path.GetDirectoryName(this.file));
            root.Save(this.file);
        }

        /// <summary>
        /// The Value node of the name in the Section node, added when missing.
        /// </summary>
        private static XElement Value(XElement root, string section, string name)
        {
            var sectionNode = root.Elements("Section").FirstOrDefault(el => (string)el.Attribute("ID") == section);
            if (sectionNode == null)
            {
                root.Add(sectionNode = new XElement("Section", new XAttribute("ID", section)));
            }
            var valueNode = sectionNode.Elements("Value").FirstOrDefault(el => (string)el.Attribute("NAME") == name);
            if (valueNode == null)
            {
                sectionNode.Add(valueNode = new XElement("Value", new XAttribute("NAME", name)));
            }
            return valueNode;
        }
    }
}
