// SKELETON (being replaced by issue 4): the feature service's members as the callers use them.
using System;
using System.Collections.Generic;
using System.Xml.Linq;

namespace TouchBasedUI.Common
{
    public interface IFeatureService
    {
        void LoadData();
        void LoadFeatureTree(XDocument doc);
        FeatureTree GetFeatureTree();
        void LoadPresetDetails();
        void SaveDataToPrintTicket();
        List<FeatureOptionInfo> GetFeatureOptions();
        FeatureOptionInfo GetFeatureOption(FeatureOptionType type);
        void UpdateOptions(PresetItem preset, IEnumerable<FeatureOptionInfo> options);
        List<FeatureOptionInfo> GetConfidentialPrintModeOptions(PresetItem preset);
        UIItemState GetItemState(FeatureOptionType type, object item);
        UIItemState GetItemState(FeatureOptionType type, object item, out List<FeatureReason> reasons);
        string GetFeatureName(CapabilityType type);
        bool IsCapabilityEnabled(string featureName);
        T GetFeatureData_Current<T>(CapabilityType type);
        T GetFeatureData_Default<T>(CapabilityType type);
        List<PaperSizeData> GetPaperSizes();
        void SavePaperSizes(IEnumerable<PaperSizeData> sizes);
        ushort GetPaperSizeRange(string key);
        List<WatermarkData> GetWatermarks();
        void SaveWatermarks(IEnumerable<WatermarkData> watermarks);
        void DrawWatermarkImage(WatermarkData data, int width, int height, double qualityFactor, RECT drawArea, IntPtr buffer);
        HeaderFooterData GetDefaultHeaderFooterData();
        Tuple<int, int> GetHeaderFooterTextFontLimits();
        void DrawHeaderFooterImage(HeaderFooterData data, int width, int height, double qualityFactor, RECT drawArea, IntPtr buffer);
        IEnumerable<string> GetFontNames();
        EcoState GetEcoState(object ecoTypeValue);
        EcoOptions GetEcoOptions();
        Dictionary<object, Tuple<string, bool>> GetPrintModeUserOptions();
        JobAccountingConfirmationType GetJobAccountingConfirmationType();
        bool IsInHelpMode { get; }
        void EnterHelpMode();
        void ExitHelpMode();
        void CallHelp(object owner);
        void SetFocusedControl(FeatureOptionType feature, string controlId, object owner);
        void SwitchToLegacyUI(object owner);
        bool IsSmartPanelSupported(out bool isUXEnabled);
        void LaunchSmartPanel();
    }

    public partial class FeatureService : IFeatureService
    {
        public void LoadData() { throw new NotImplementedException(); }
        public void LoadFeatureTree(XDocument doc) { throw new NotImplementedException(); }
        public FeatureTree GetFeatureTree() { throw new NotImplementedException(); }
        public void LoadPresetDetails() { throw new NotImplementedException(); }
        public void SaveDataToPrintTicket() { throw new NotImplementedException(); }
        public List<FeatureOptionInfo> GetFeatureOptions() { throw new NotImplementedException(); }
        public FeatureOptionInfo GetFeatureOption(FeatureOptionType type) { throw new NotImplementedException(); }
        public void UpdateOptions(PresetItem preset, IEnumerable<FeatureOptionInfo> options) { throw new NotImplementedException(); }
        public List<FeatureOptionInfo> GetConfidentialPrintModeOptions(PresetItem preset) { throw new NotImplementedException(); }
        public UIItemState GetItemState(FeatureOptionType type, object item) { throw new NotImplementedException(); }
        public UIItemState GetItemState(FeatureOptionType type, object item, out List<FeatureReason> reasons) { throw new NotImplementedException(); }
        public string GetFeatureName(CapabilityType type) { throw new NotImplementedException(); }
        public bool IsCapabilityEnabled(string featureName) { throw new NotImplementedException(); }
        public bool IsCapabilityEnabled(CapabilityType type) { throw new NotImplementedException(); }
        public T GetFeatureData_Current<T>(CapabilityType type) { throw new NotImplementedException(); }
        public T GetFeatureData_Default<T>(CapabilityType type) { throw new NotImplementedException(); }
        public List<PaperSizeData> GetPaperSizes() { throw new NotImplementedException(); }
        public void SavePaperSizes(IEnumerable<PaperSizeData> sizes) { throw new NotImplementedException(); }
        public ushort GetPaperSizeRange(string key) { throw new NotImplementedException(); }
        public List<WatermarkData> GetWatermarks() { throw new NotImplementedException(); }
        public void SaveWatermarks(IEnumerable<WatermarkData> watermarks) { throw new NotImplementedException(); }
        public void DrawWatermarkImage(WatermarkData data, int width, int height, double qualityFactor, RECT drawArea, IntPtr buffer) { throw new NotImplementedException(); }
        public HeaderFooterData GetDefaultHeaderFooterData() { throw new NotImplementedException(); }
        public Tuple<int, int> GetHeaderFooterTextFontLimits() { throw new NotImplementedException(); }
        public void DrawHeaderFooterImage(HeaderFooterData data, int width, int height, double qualityFactor, RECT drawArea, IntPtr buffer) { throw new NotImplementedException(); }
        public IEnumerable<string> GetFontNames() { throw new NotImplementedException(); }
        public EcoState GetEcoState(object ecoTypeValue) { throw new NotImplementedException(); }
        public EcoOptions GetEcoOptions() { throw new NotImplementedException(); }
        public Dictionary<object, Tuple<string, bool>> GetPrintModeUserOptions() { throw new NotImplementedException(); }
        public JobAccountingConfirmationType GetJobAccountingConfirmationType() { throw new NotImplementedException(); }
        public bool IsInHelpMode { get { throw new NotImplementedException(); } }
        public void EnterHelpMode() { throw new NotImplementedException(); }
        public void ExitHelpMode() { throw new NotImplementedException(); }
        public void CallHelp(object owner) { throw new NotImplementedException(); }
        public void SetFocusedControl(FeatureOptionType feature, string controlId, object owner) { throw new NotImplementedException(); }
        public void SwitchToLegacyUI(object owner) { throw new NotImplementedException(); }
        public bool IsSmartPanelSupported(out bool isUXEnabled) { throw new NotImplementedException(); }
        public void LaunchSmartPanel() { throw new NotImplementedException(); }

        internal void UpdateOptionState(FeatureHandlerService.DevMode devMode, FeatureOptionInfo option) { throw new NotImplementedException(); }
        internal List<ushort> UpdateSetForScalingPaperSize(List<ushort> set) { throw new NotImplementedException(); }
    }
}
