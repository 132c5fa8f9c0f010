using System;
using System.Collections.Generic;
using System.Linq;

namespace TouchBasedUI.Common
{
    /// <summary>
    /// The presets (favorites) of the printer as the list of the main window shows them.
    /// </summary>
    public interface IPresetSelector
    {
        List<string> GetPresetNames();
        PresetItem GetPreset(string name);
        string GetPresetDescription(string name);
        ushort GetPresetimageId(string name);
        bool IsCustom(string name);
    }

    /// <summary>
    /// The driver's stored presets behind the "last used settings" entry, which holds the settings
    /// the dialog was opened with. The current settings name their preset by its guid
    /// (ctFocusedPresetGuid).
    /// </summary>
    public class PresetSelector : IPresetSelector
    {
        /// <summary>
        /// The guid and icon (favor_list_ic_lastused) of the last used settings.
        /// </summary>
        private static readonly Guid LastUsedGuid = new Guid("7c1f0c52-3d0e-4f46-9d0b-6a0c5b3d2a00");
        private const ushort LastUsedIconId = 2135;

        private readonly FeatureHandlerService handler;
        private readonly FeatureService service;
        private readonly BatchUpdate batchUpdate;
        private readonly string lastUsedName;
        private PresetItem lastUsed;
        private List<PresetItem> stored;

        internal PresetSelector(FeatureHandlerService handler, FeatureService service, BatchUpdate batchUpdate, string lastUsedName)
        {
            this.handler = handler;
            this.service = service;
            this.batchUpdate = batchUpdate;
            this.lastUsedName = lastUsedName;
            batchUpdate.ValuesUpdated += BatchUpdate_ValuesUpdated;
        }

        /// <summary>
        /// Raised after a change of the settings while a preset is selected, so the list shows
        /// whether they still match it.
        /// </summary>
        public event EventHandler PresetForcedUselectedEvent;

        /// <summary>
        /// The last used settings first, then the stored presets in their order. The items are
        /// built once (after LoadData) and keep their Details until the store changes.
        /// </summary>
        private List<PresetItem> Items
        {
            get
            {
                if (this.lastUsed == null)
                {
                    this.lastUsed = new PresetItem
                    {
                        Name = this.lastUsedName,
                        IconId = LastUsedIconId,
                        Guid = LastUsedGuid,
                        IsLastUsedSettings = true,
                        DevMode = this.service.CurrentDevMode.Clone()
                    };
                }
                if (this.stored == null)
                {
                    this.stored = this.handler.GetPresetNames().Select(name =>
                    {
                        var preset = this.handler.GetPreset(name);
                        return new PresetItem
                        {
                            Name = preset.Name,
                            Description = preset.Description,
                            IconId = preset.IconId,
                            Guid = preset.Guid,
                            IsShared = preset.IsShared,
                            DevMode = preset.DevMode,
                            NativePreset = new NativePreset(this.handler, name)
                        };
                    }).ToList();
                }
                return new[] { this.lastUsed }.Concat(this.stored).ToList();
            }
        }

        public List<string> GetPresetNames()
        {
            return Items.Select(preset => preset.Name).ToList();
        }

        public PresetItem GetPreset(string name)
        {
            return Items.FirstOrDefault(preset => preset.Name == name);
        }

        public string GetPresetDescription(string name)
        {
            return GetPreset(name).Safely(preset => preset.Description);
        }

        public ushort GetPresetimageId(string name)
        {
            return GetPreset(name).Safely(preset => preset.IconId);
        }

        /// <summary>
        /// A preset of the user's (not one of the driver's, not the last used settings).
        /// </summary>
        public bool IsCustom(string name)
        {
            var preset = this.handler.GetPreset(name);
            return preset != null && !preset.IsPredefined;
        }

        /// <summary>
        /// The current settings equal the preset's in every enabled feature.
        /// </summary>
        public bool IsCurrentPreset(string name)
        {
            var preset = GetPreset(name);
            return preset != null && Enum.GetValues(typeof(CapabilityType)).Cast<CapabilityType>()
                .Where(type => DataToOptionMapping.GetOptionTypes(type) != null && this.handler.IsCapabilityEnabled(type))
                .All(type => this.handler.CompareDevmodes(type, preset.DevMode.DevModePtr, this.service.CurrentDevMode.DevModePtr) == Defs.DEF_VAL_DEFAULT_COMPARE);
        }

        /// <summary>
        /// Applies the preset's settings to the current ones through the batch update, so every
        /// control refreshes; the current settings then name the preset.
        /// </summary>
        public void SetSelectedPreset(string name)
        {
            var preset = GetPreset(name);
            var devMode = preset.DevMode.Clone();
            devMode.SetFeature(preset.Guid, CapabilityType.ctFocusedPresetGuid);
            this.batchUpdate.Apply(devMode);
        }

        /// <summary>
        /// Stores the order; the last used settings stay first.
        /// </summary>
        public void ChangePresetListOrder(IEnumerable<string> names)
        {
            var order = names.Where(name => name != this.lastUsedName).ToList();
            this.handler.SetPresetOrder(order);
            this.stored = Items.Skip(1).OrderBy(preset => order.IndexOf(preset.Name) < 0 ? int.MaxValue : order.IndexOf(preset.Name)).ToList();
        }

        /// <summary>
        /// The preset the current settings name, or null.
        /// </summary>
        private string FocusedPresetName
        {
            get
            {
                var guid = this.service.GetFeatureData_Current<Guid>(CapabilityType.ctFocusedPresetGuid);
                return guid == Guid.Empty ? null : Items.Where(preset => preset.Guid == guid).Select(preset => preset.Name).FirstOrDefault();
            }
        }

        /// <summary>
        /// The preset the current settings name while they still match it, or null.
        /// </summary>
        public string SelectedPresetName
        {
            get
            {
                var name = FocusedPresetName;
                return name != null && IsCurrentPreset(name) ? name : null;
            }
        }

        public bool IsSelectedLastUsed
        {
            get { return SelectedPresetName == this.lastUsedName; }
        }

        public int CountWithCurrentDevMode()
        {
            return Items.Count(preset => IsCurrentPreset(preset.Name));
        }

        /// <summary>
        /// Reads the store again after a preset was saved or deleted, with the presets' details.
        /// </summary>
        internal void Reload()
        {
            this.stored = null;
            this.service.LoadPresetDetails();
        }

        private void BatchUpdate_ValuesUpdated(object sender, ServiceUpdatedEventArgs e)
        {
            var handler = this.PresetForcedUselectedEvent;
            if (e.Initiators.Count > 0 && handler != null && FocusedPresetName != null)
            {
                handler(this, EventArgs.Empty);
            }
        }
    }

    /// <summary>
    /// Saves, renames and deletes the one preset its aggregator is bound to; the settings come
    /// from the aggregator's FeatureService.
    /// </summary>
    public class PresetManager
    {
        private readonly FeatureHandlerService handler;
        private readonly PresetSelector selector;
        private readonly FeatureService service;
        private readonly string name;
        private PresetSettings settings;

        internal PresetManager(FeatureHandlerService handler, PresetSelector selector, FeatureService service, string name)
        {
            this.handler = handler;
            this.selector = selector;
            this.service = service;
            this.name = name;
        }

        /// <summary>
        /// The same settings until Save or Cancel, so that callers can set them one by one.
        /// </summary>
        public PresetSettings GetSettings()
        {
            if (this.settings == null)
            {
                this.settings = new PresetSettings(this.handler, this.name);
                var stored = this.handler.GetPreset(this.name);
                if (stored != null)
                {
                    this.settings.Description = stored.Description;
                    this.settings.IconId = stored.IconId;
                    this.settings.IsShared = stored.IsShared;
                }
            }
            return this.settings;
        }

        /// <summary>
        /// Stores the preset under its (new) name with the aggregator's settings, and its image
        /// under the name's key.
        /// </summary>
        public void Save()
        {
            var settings = GetSettings();
            var stored = this.handler.GetPreset(settings.CurrentPresetName);
            this.handler.SavePreset(new FeatureHandlerService.Preset
            {
                Name = settings.Name,
                Description = settings.Description,
                IconId = settings.IconId,
                IsShared = settings.IsShared,
                ShowError = settings.ShowError,
                Guid = stored != null ? stored.Guid : Guid.NewGuid(),
                IsPredefined = stored != null && stored.IsPredefined,
                DevMode = this.service.CurrentDevMode
            }, settings.CurrentPresetName);
            if (settings.IsImageNew)
            {
                this.handler.SetBytesProperty(settings.GetKeyForImage(), settings.GetImage());
            }
            else if (settings.IsNameNew && !settings.GetIsOldImageEmpty())
            {
                this.handler.SetBytesProperty(settings.GetKeyForImage(), this.handler.GetBytesProperty(settings.GetOldKeyForImage()));
                this.handler.SetBytesProperty(settings.GetOldKeyForImage(), null);
            }
            settings.Save();
            this.settings = null;
            this.selector.Reload();
        }

        /// <summary>
        /// Deletes the preset and its image.
        /// </summary>
        public void Delete()
        {
            var settings = GetSettings();
            this.handler.DeletePreset(this.name);
            this.handler.SetBytesProperty(settings.GetOldKeyForImage(), null);
            settings.Delete();
            this.selector.Reload();
        }

        /// <summary>
        /// Drops the changes of GetSettings.
        /// </summary>
        public void Cancel()
        {
            this.settings = null;
        }
    }

    /// <summary>
    /// The driver's record of a stored preset.
    /// </summary>
    public class NativePreset
    {
        public NativePreset(FeatureHandlerService handler, string name)
        {
            var preset = handler.GetPreset(name);
            this.IsShared = preset != null && preset.IsShared;
            this.IsValid = preset != null && !NeedsCorrection(handler, preset.DevMode);
        }

        public bool IsShared { get; private set; }

        /// <summary>
        /// The preset's settings keep the driver's rules (nothing would be corrected).
        /// </summary>
        public bool IsValid { get; private set; }

        private static bool NeedsCorrection(FeatureHandlerService handler, FeatureHandlerService.DevMode devMode)
        {
            List<CapabilityType> changes, uiChanges, dmChanges;
            List<FeatureReason> reasons;
            using (var trial = devMode.Clone())
            using (var working = handler.CreateDevmode(false))
            using (var workingDefault = handler.CreateDevmode(false))
            {
                return handler.ValidateEx(CapabilityType.ftUnknown, devMode.DevModePtr, trial.DevModePtr, handler.DefaultDevMode.DevModePtr, false,
                    out changes, out uiChanges, out dmChanges, out reasons, working.DevModePtr, workingDefault.DevModePtr);
            }
        }
    }
}
