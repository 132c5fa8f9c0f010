/*
 * Carries one preset's name, description, icon, identity and flags, along with its DevMode, its
 * NativePreset and the PresetDetailItem array whose entries supply display text for each setting.
 */
using System;
using static TouchBasedUI.Common.FeatureHandlerService;

namespace TouchBasedUI.Common
{
    public class PresetItem
    {
        public string Name { get; set; }
        public string Description { get; set; }
        public ushort IconId { get; set; }

        public Guid Guid { get; set; }
        public bool IsShared { get; set; }
        public bool IsLastUsedSettings { get; set; }
        internal DevMode DevMode { get; set; }
        public NativePreset NativePreset { get; internal set; }

        public PresetDetailItem[] Details { get; set; }
    }
}
