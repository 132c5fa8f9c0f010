// SKELETON (being replaced by issue 6): the presets (favorites) of the printer.
using System;
using System.Collections.Generic;

namespace TouchBasedUI.Common
{
    public interface IPresetSelector
    {
        List<string> GetPresetNames();
        PresetItem GetPreset(string name);
        string GetPresetDescription(string name);
        ushort GetPresetimageId(string name);
        bool IsCustom(string name);
        bool IsCurrentPreset(string name);
        void SetSelectedPreset(string name);
        void ChangePresetListOrder(IEnumerable<string> names);
        string SelectedPresetName { get; }
        bool IsSelectedLastUsed { get; }
        int CountWithCurrentDevMode();
        event EventHandler PresetForcedUselectedEvent;
    }

    public class PresetSelector : IPresetSelector
    {
        public List<string> GetPresetNames() { throw new NotImplementedException(); }
        public PresetItem GetPreset(string name) { throw new NotImplementedException(); }
        public string GetPresetDescription(string name) { throw new NotImplementedException(); }
        public ushort GetPresetimageId(string name) { throw new NotImplementedException(); }
        public bool IsCustom(string name) { throw new NotImplementedException(); }
        public bool IsCurrentPreset(string name) { throw new NotImplementedException(); }
        public void SetSelectedPreset(string name) { throw new NotImplementedException(); }
        public void ChangePresetListOrder(IEnumerable<string> names) { throw new NotImplementedException(); }
        public string SelectedPresetName { get { throw new NotImplementedException(); } }
        public bool IsSelectedLastUsed { get { throw new NotImplementedException(); } }
        public int CountWithCurrentDevMode() { throw new NotImplementedException(); }
        public event EventHandler PresetForcedUselectedEvent;
    }

    public class PresetManager
    {
        public PresetSettings GetSettings() { throw new NotImplementedException(); }
        public void Save() { throw new NotImplementedException(); }
        public void Delete() { throw new NotImplementedException(); }
        public void Cancel() { throw new NotImplementedException(); }
    }

    public class NativePreset
    {
        public NativePreset(FeatureHandlerService handler, string name) { throw new NotImplementedException(); }
        public bool IsShared { get; private set; }
        public bool IsValid { get; private set; }
    }
}
