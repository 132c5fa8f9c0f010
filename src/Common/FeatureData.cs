/*
 * Declares the plain records that carry the printer settings, plus the figures and texts the
 * screens show. Each capability block is read from and written to the DevMode as a whole. The
 * option layer reaches one value inside a block by splitting an option type name such as
 * LayoutData_wNupCount into field names and looking them up by reflection, so renaming a field
 * breaks that lookup. Watermark records have their own equality, which leaves out the character
 * set. The eco figures start from defaults that the driver's attributes override field by field.
 */
using System;
using System.Collections.Generic;

namespace TouchBasedUI.Common
{
    #region Feature data

    // The data of one capability in the printer settings (the driver's DEVMODE blocks). Field
    // names follow the FeatureOptionType names <DataType>_<field>. The blocks are structs, copied
    // on every read and write; PaperSizeData and SystemTime are classes, because the paper-size
    // popup and the schedule share the objects.

    public struct OrientationData
    {
        public ushort wOrientation;
        public ushort wRotate;
    }

    public struct QualityData
    {
        public ushort wQuality;
        public ushort bGlossy;
    }

    public struct ColorModeData
    {
        public ushort wColorMode;
        public ushort bBlackOptimization;
    }

    public struct ColorAdjustmentData
    {
        public ushort wBrightness;
        public ushort wContrast;
        public ushort wSaturation;
        public ushort wRed;
        public ushort wGreen;
        public ushort wBlue;
        public ushort bColorMode;
        public ushort UsePreferredColor;
        public short PreferredColorSkin;
        public short PreferredColorGrass;
        public short PreferredColorSky;
    }

    /// <summary>
    /// Sizes are in tenths of a millimetre.
    /// </summary>
    public class PaperSizeData
    {
        /// <summary>
        /// WriteOption finds a paper with this number among the user's and the device's custom
        /// sizes and copies its width, length and form name along with it.
        /// </summary>
        public ushort wPaperSize;
        public ushort wPaperLength;
        public ushort wPaperWidth;
        public string szFormName;
    }

    public struct DuplexData
    {
        public ushort wDuplex;
    }

    public struct ScalingData
    {
        public ushort wScalingMode;
        public ushort wERRatio;
        /// <summary>
        /// PaperSizeData is a class, so every copy of a ScalingData points at the same FitPage
        /// object.
        /// </summary>
        public PaperSizeData FitPage;
    }

    public struct LayoutData
    {
        public ushort wLayoutMode;
        public ushort wNupCount;
        public ushort wNupBorder;
        public ushort wNupLayout;
        public ushort wPosterCount;
        public ushort wPosterOverlap;
        public ushort wFoldMethod;
        public ushort wSheetsPerSet;
        public ushort wBookletNupCount;
        /// <summary>
        /// In booklet mode ReadValue and WriteValue map the LayoutData_wNupBorder option onto this
        /// field instead of wNupBorder.
        /// </summary>
        public ushort wBookletNupBorder;
        public ushort wBookletNupLayout;
        public ushort bInchUnits;
    }

    public struct StaplerData
    {
        public ushort wStapler;
    }

    /// <summary>
    /// Laid out as the Win32 SYSTEMTIME.
    /// </summary>
    public class SystemTime
    {
        /// <summary>
        /// SameValue compares two SystemTime objects field by field, so a fresh object with the
        /// same time does not count as a change.
        /// </summary>
        public ushort wYear;
        public ushort wMonth;
        public ushort wDayOfWeek;
        public ushort wDay;
        public ushort wHour;
        public ushort wMinute;
        public ushort wSecond;
        public ushort wMilliseconds;
    }

    public struct PrintModeData
    {
        public ushort wUserBoxIndex;
        public ushort wConfirm;
        /// <summary>
        /// GetConfidentialPrintModeOptions builds options only when this is ModeConf or
        /// ModeConfStore; for any other hold mode it returns null.
        /// </summary>
        public ushort wHoldMode;
        public ushort bStore;
        public string szJobName;
        public string szUserId;
        public string szPassword;
        /// <summary>
        /// Because SystemTime is a class, a copied PrintModeData still points at the same schedule,
        /// and editing its fields shows in every copy.
        /// </summary>
        public SystemTime stDateTime;
    }

    public struct JobAccountingData
    {
        public ushort wType;
        public string szUserId;
        public string szPassword;
        /// <summary>
        /// The PIN code and the second PIN code share one rule: both take their limits from the
        /// MINPINCODE and MAXPINCODE attributes and the PIN code's invalid-token attribute.
        /// </summary>
        public string szPinCode;
        public ushort wPermission;
        public ushort wEncryption;
        public ushort wConfirm;
        public ushort UserIdType;
        public string szPinCode2;
        public ushort IdEncryption;
        public ushort PinCodeEncryption;
    }

    public struct FirstLastPageData
    {
        public ushort wPaperSource;
    }

    public struct EcoPrintingData
    {
        /// <summary>
        /// EcoStateOf combines this with wDeviceStatus. A device status of EcoAFOn wins outright.
        /// The EcoPrinter type takes on or off from the device status. Any other nonzero type means
        /// on.
        /// </summary>
        public ushort wType;
        public ushort wDeviceStatus;
        /// <summary>
        /// Nested blocks are reached by path: EcoPrintingData_Layout_wNupCount reads and writes
        /// Layout.wNupCount through these fields.
        /// </summary>
        public DuplexData Duplex;
        public LayoutData Layout;
        public ushort wColorMode;
        public ushort wTonerSave;
        public ushort bSkipBlankPages;
        /// <summary>
        /// While the administrator has forced eco on, the eco options stay disabled until this
        /// equals the driver's PASS attribute.
        /// </summary>
        public string szPassword;
    }

    public struct WatermarkData
    {
        public ushort wType;
        public ushort wSize;
        public short wAngle;
        public ushort bFirstPage;
        public ushort wStyle;
        public uint dwColor;
        public string szText;
        public string szName;
        public string szFaceName;
        public ushort wCharset;
        public ushort wAlignment;
        public ushort wScale;
        public ushort DrawPerSide;

        /// <summary>
        /// Compares every field but the character set, which the popup does not edit.
        /// </summary>
        public static IEqualityComparer<WatermarkData> WithourCharsetComparer
        {
            get { return withoutCharsetComparer; }
        }

        /// <summary>
        /// The comparer holds no state, so one instance serves every caller.
        /// </summary>
        private static readonly IEqualityComparer<WatermarkData> withoutCharsetComparer = new CharsetIgnoringComparer();

        private class CharsetIgnoringComparer : IEqualityComparer<WatermarkData>
        {
            public bool Equals(WatermarkData x, WatermarkData y)
            {
                // x is a copy of the struct passed by value, so overwriting its charset leaves the
                // caller's data alone. ValueType.Equals then compares the remaining fields. For
                // example, two watermarks that differ only in a charset of 0 against 128 compare
                // equal.
                x.wCharset = y.wCharset;
                return x.Equals(y);
            }

            public int GetHashCode(WatermarkData obj)
            {
                // Zeroing the charset before hashing gives watermarks that differ only in charset
                // the same hash, which keeps the hash in step with Equals.
                obj.wCharset = 0;
                return obj.GetHashCode();
            }
        }
    }

    public struct HeaderFooterData
    {
        public ushort UseHeaderFooter;
        public ushort LeftHeader;
        public ushort CenterHeader;
        public ushort RightHeader;
        public ushort LeftFooter;
        public ushort CenterFooter;
        public ushort RightFooter;
        public string FontName;
        public ushort FontSize;
        public uint Color;
        public ushort DrawPerSide;
    }

    /// <summary>
    /// A document box of the printer's hard disk.
    /// </summary>
    public struct MailBoxData
    {
        public ushort wNumber;
        public string szName;
        public ushort wSecure;
    }

    #endregion

    #region Records for the screens

    /// <summary>
    /// The driver's figures for the eco preview: CO2 weights of paper, toner and energy, and the
    /// toner reduction of mono printing (a percentage) and of the best and draft quality (fractions).
    /// </summary>
    public class EcoOptions
    {
        /// <summary>
        /// GetEcoOptions reads each field from the ctEcoOptions attribute named by the field name
        /// in upper case, e.g. fCO2TonerMono from FCO2TONERMONO.
        /// </summary>
        public float fCO2PrintingPaper;
        public float fCO2TonerColor;
        public float fCO2TonerMono;
        public float fCO2EnergyColor;
        public float fCO2EnergyMono;
        public float fTRRMono;
        public float fTRRQualityBest;
        public float fTRRQualityDraft;

        public static EcoOptions GetDefault()
        {
            // Any figure the driver leaves out, or gives as text that does not parse as a float,
            // keeps this default.
            return new EcoOptions
            {
                fCO2PrintingPaper = 1f,
                fCO2TonerColor = 1f,
                fCO2TonerMono = 1f,
                fCO2EnergyColor = 1f,
                fCO2EnergyMono = 1f,
                fTRRMono = 0f,
                fTRRQualityBest = 0f,
                fTRRQualityDraft = 0f
            };
        }
    }

    public class AboutLogoInfo
    {
        public AboutLogoInfo(string printerModel, string oem, string version, string aboutCopyright,
            string buildDate, string printerType, string logo)
        {
            this.PrinterModel = printerModel;
            this.OEM = oem;
            this.version = version;
            this.AboutCopyright = aboutCopyright;
            this.buildDate = buildDate;
            this.PrinterType = printerType;
        }

        public string OEM { get; private set; }
        public string PrinterModel { get; private set; }
        public string PrinterType { get; private set; }
        public string AboutCopyright { get; private set; }

        private readonly string version;
        private readonly string buildDate;

        /// <summary>
        /// The version and, when known, the build date: "1.0.0.0 (2026.12.13)".
        /// </summary>
        public string GetFormatedVersion()
        {
            return string.IsNullOrEmpty(this.buildDate) ? this.version : string.Format("{0} ({1})", this.version, this.buildDate);
        }
    }

    public class AboutServiceInfo
    {
        public AboutServiceInfo(string title, string serviceText, string serviceLink, string webSiteText, string webSiteLink)
        {
            this.Title = title;
            this.SECServiceText = serviceText;
            this.SECServiceLink = serviceLink;
            this.SECWebSiteText = webSiteText;
            this.SECWebSiteLink = webSiteLink;
        }

        public string Title { get; private set; }
        public string SECServiceText { get; private set; }
        public string SECServiceLink { get; private set; }
        public string SECWebSiteText { get; private set; }
        public string SECWebSiteLink { get; private set; }
    }

    /// <summary>
    /// Texts of the eco administrator password popup.
    /// </summary>
    public class AfonPassworEnterStrings
    {
        public string Title;
        public string Label;
        public string PwdLengthErrorTitle;
        public string PwdLengthErrorMessage;
        public string PwdWrongErrorTitle;
        public string PwdWrongErrorMessage;
        public string PwdBtnText;
        public string PwdBtnTitle;
    }

    #endregion
}
