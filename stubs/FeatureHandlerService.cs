// SKELETON (being replaced by issue 3): the members of the printer driver's configuration module
// that src/Common calls. Bodies throw until the stand-in lands.
using System;
using System.Collections.Generic;

namespace TouchBasedUI.Common
{
    public class FeatureHandlerService : IDisposable
    {
        public FeatureHandlerService(string printerName, string storeFolder) { throw new NotImplementedException(); }

        public string PrinterName { get { throw new NotImplementedException(); } }

        #region Capabilities
        public bool IsCapabilityEnabled(CapabilityType type) { throw new NotImplementedException(); }
        public string GetCapabilityName(CapabilityType type) { throw new NotImplementedException(); }
        public string GetCapabilityAttribute(CapabilityType type, string attribute) { throw new NotImplementedException(); }
        public string GetCapabilityItemKeyword(CapabilityType type, string item) { throw new NotImplementedException(); }
        public string GetCapabilityItemAttribute(CapabilityType type, string item, string attribute) { throw new NotImplementedException(); }
        public List<ushort> GetSetForOption(CapabilityType type) { throw new NotImplementedException(); }
        #endregion

        #region Controls
        public IntPtr GetFeature(CapabilityType type) { throw new NotImplementedException(); }
        public string GetName(IntPtr feature) { throw new NotImplementedException(); }
        public IntPtr GetControl(IntPtr feature, string controlId) { throw new NotImplementedException(); }
        public string GetKeyword(IntPtr control) { throw new NotImplementedException(); }
        public string GetToolTip(IntPtr control) { throw new NotImplementedException(); }
        public string GetKeyword(CapabilityType type, string controlId, string itemId) { throw new NotImplementedException(); }
        #endregion

        #region Strings
        public string GetLocalizedString(string section, string keyword) { throw new NotImplementedException(); }
        public string GetMessageString(string section, string keyword) { throw new NotImplementedException(); }
        public string[] GetCapabilityStrings(CapabilityType type, ushort[] values) { throw new NotImplementedException(); }
        public string GetLanguageSuffix() { throw new NotImplementedException(); }
        public bool IsRTL() { throw new NotImplementedException(); }
        public string GetHeaderFooterText(DevModeDef.HeaderFooter hf) { throw new NotImplementedException(); }
        #endregion

        #region Papers, mail boxes, watermarks
        public List<PaperSizeData> GetCustomDevicePapers() { throw new NotImplementedException(); }
        public List<PaperSizeData> GetCustomPapers(bool includeDevice) { throw new NotImplementedException(); }
        public void SetCustomPapers(IEnumerable<PaperSizeData> papers) { throw new NotImplementedException(); }
        public List<MailBoxData> GetMailBoxes() { throw new NotImplementedException(); }
        public List<WatermarkData> GetWatermarks() { throw new NotImplementedException(); }
        public void SetWatermarks(IEnumerable<WatermarkData> watermarks) { throw new NotImplementedException(); }
        #endregion

        #region Presets and property bag
        public bool GetPresetShowError(string presetName) { throw new NotImplementedException(); }
        public byte[] GetBytesProperty(string key) { throw new NotImplementedException(); }
        public void SetBytesProperty(string key, byte[] value) { throw new NotImplementedException(); }
        #endregion

        #region DevModes
        public DevMode DefaultDevMode { get { throw new NotImplementedException(); } }
        public DevMode CreateDevmode(bool fromDefault) { throw new NotImplementedException(); }
        public DevMode LoadDevMode(string file) { throw new NotImplementedException(); }
        public void SaveDevMode(DevMode devMode, string file) { throw new NotImplementedException(); }
        public bool ValidateEx(CapabilityType ft, IntPtr oldDm, IntPtr newDm, IntPtr defDm, bool flag,
            out List<CapabilityType> changes, out List<CapabilityType> uiChanges, out List<CapabilityType> dmChanges,
            out List<FeatureReason> reasons, IntPtr workingDm, IntPtr workingDefDm) { throw new NotImplementedException(); }
        public string CompareDevmodes(CapabilityType type, IntPtr dm1, IntPtr dm2) { throw new NotImplementedException(); }
        #endregion

        public bool IsSeparated() { throw new NotImplementedException(); }
        public string GetBuySuppliesWebLink() { throw new NotImplementedException(); }

        public void Dispose() { }

        public sealed class DevMode : IDisposable
        {
            public IntPtr DevModePtr { get { throw new NotImplementedException(); } }
            public T GetFeatureData<T>(CapabilityType type) { throw new NotImplementedException(); }
            public object GetFeatureData(CapabilityType type) { throw new NotImplementedException(); }
            public void SetFeature(object data, CapabilityType type) { throw new NotImplementedException(); }
            public DevMode Clone() { throw new NotImplementedException(); }
            public void Dispose() { }
        }
    }
}
