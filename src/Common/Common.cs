/*
 * Gathers the enumerations and the text-validation interface that the touch UI shares: identifiers
 * for driver features and constraints, reasons a feature is disabled, item states, job-accounting
 * confirmation choices, n-up values and the kinds of nodes in the feature tree. Most members take
 * their values from declaration order, so each enum is also a numbering scheme, and moving or
 * inserting a member renumbers everything after it. A few enums are pinned to Win32 widths and
 * values through explicit underlying types and initializers. Nothing here holds state or logic.
 */
namespace TouchBasedUI.Common
{
    //CapabilityType params
    public enum CapabilityType
    {
        /// <summary>
        /// ftUnknown is pinned to 0 so that default(CapabilityType) and an uninitialized field name
        /// no real capability. Every later member counts up by one from here, so ftAboutLogo is 1,
        /// ftAboutInfo 2 and ftAboutHelp 3. Blank lines and comments between groups do not skip any
        /// numbers.
        /// </summary>
        ftUnknown = 0,

        //Features
        ftAboutLogo,
        ftAboutInfo,
        ftAboutHelp,
        ftAboutService,

        ftAdjustment,
        ftColorSettings,
        ftBannerSheet,
        ftBlackOnly,
        ftColorAlways,
        ftColorMode,
        ftCopies,
        ftColorCopies,
        ftCollate,
        ftCoverPage,
        ftDarkenText,
        ftDuplex,
        ftDuplexManual,
        ftDuplexUnit,
        ftDryTime,
        ftInkVolume,
        ftOverspray,
        ftEmulationLanguage,
        ftFinisher,
        ftFirstPage,
        ftLastPage,
        ftGrayCopies,
        ftGrayscaleAlways,
        ftGrayscaleEnhancement,
        ftHighAltitude,
        ftJobAccounting,
        ftAdminJobAccounting,
        ftLayout,
        ftScaling,
        ftOffset,
        ftOptionalHDD,
        ftOptionalTray,
        ftOrientation,
        ftOutPutForm,
        ftOverlay,
        ftJamReprint,
        ftPaperSize,
        ftPaperSource,
        ftPaperType,
        ftPowerSave,
        ftPreviewLayout,
        ftPreviewPrinter,
        ftPreviewAdjustment,
        ftAllTextBlack,
        ftPrintDensity,
        ftPrintHold,
        ftPrintOrder,
        ftQuality,
        ftRasterCompression,
        ftRasterCompression2,
        ftOutputBin,
        ftOptionalOutBin,
        ftOptionalInnerOutBin,
        ftFineEdgeTrapping,
        ftHighCoverageMode,

        /// <summary>
        /// The forty CMS entries are consecutive, so the nth one can be reached as ftCMS01 + (n -
        /// 1); for n = 5 that gives ftCMS05. Adding or removing one here shifts every later feature
        /// and every constraint.
        /// </summary>
        ftCMS01,
        ftCMS02,
        ftCMS03,
        ftCMS04,
        ftCMS05,
        ftCMS06,
        ftCMS07,
        ftCMS08,
        ftCMS09,
        ftCMS10,
        ftCMS11,
        ftCMS12,
        ftCMS13,
        ftCMS14,
        ftCMS15,
        ftCMS16,
        ftCMS17,
        ftCMS18,
        ftCMS19,
        ftCMS20,
        ftCMS21,
        ftCMS22,
        ftCMS23,
        ftCMS24,
        ftCMS25,
        ftCMS26,
        ftCMS27,
        ftCMS28,
        ftCMS29,
        ftCMS30,
        ftCMS31,
        ftCMS32,
        ftCMS33,
        ftCMS34,
        ftCMS35,
        ftCMS36,
        ftCMS37,
        ftCMS38,
        ftCMS39,
        ftCMS40,

        ftStapler,
        ftStapler2,
        ftTonerSave,
        ftTransparencySeparator,
        ftTrueTypeMode,
        ftPrinterFonts,
        ftWaterMark,
        ftPrinterMemory,
        ftOutputOption,
        ftSubstitutionTable,
        ftAvailableMemory,
        ftOutputProtocol,
        ftJobTimeout,
        ftWaitTimeout,
        ftMaxFontSize,
        ftMinFontSize,
        ftErrorHandler,
        ftNegativeOutput,
        ftSendCTRLDBefore,
        ftSendCTRLDAfter,
        ftConvertGrayText,
        ftConvertGrayGraphics,
        ftAddEuroCurrency,
        ftPassThrough,
        ftImageMode,
        ftPageColorMono,
        ftPostScriptLanguage,
        ftHolePunching,
        ftHolePunching2,
        ftBookletFinishing,
        ftOptionalHolePunch,
        ftHalftoneScreen,
        ftSkipBlankPages,
        ftPrintMode,
        ftSortOptions,
        ftAdvancedTrayOptions,
        ftManualMargin,
        ftCopySetNumbering,
        ftPreviewManager,
        ftPreviewManager2,
        ftDriverTonerSave,
        ftSpecialPages,
        ftMultiBin,
        ftMailBox,
        ftPreviewDevice,
        ftGraphicsMode,
        ftPrintOptimizations,
        ftEco,
        ftEcoPrintingSimulator,
        ftJobEncryption,
        ftRAMDisk,
        ftInternalUSBMemory,
        ftEcoPreview,
        ftFineEdge,
        ftFineTrapping,
        ftEcoPrintingConfirm,
        ftEasyColorManager,
        ftEMFSpooling,
        ftLiveUpdate,
        ftSmartPanel,
        ftAMPVCollector,
        ftAutoConfig,
        ftPresets,
        ftPreviewPreset,
        ftPreviewPresetDetailes,
        ftDocumentType,
        ftPatternOptimizer,
        ftDeviceCustomPaper,
        ftUPDPrinterModel,
        ftApplicationColorMode,
        ftExternalUI,
        ftTechMode,
        ftHardCopySecurity,
        ftBlackOptimizationEx,
        ftCFoldingOptions,
        ftWarmup,
        ftTrayMapping,
        ftPhotoQuality,
        ftApplicationPaperSource,
        ftApplicationPaperType,
        ftCarbonCopy,
        ftSmartPanel2,
        ftExternalUI2,
        ftClearThinLine,
        ftXrayContrastEnhancement,
        ftSmoothing,

        /// <summary>
        /// ftLast is a sentinel, not a feature: it ends the feature range and starts the constraint
        /// range. Features run from 1 to ftLast - 1, so there are ftLast - 1 of them. ctICMSetting
        /// is ftLast + 1, which lets a value be classed as a feature or a constraint by comparing
        /// it with ftLast. New features therefore belong above this line.
        /// </summary>
        ftLast,

        //Constraints
        ctICMSetting,
        ctICMMethod,
        ctRGBColor,
        ctRegionalTable,
        ctCoverOption,
        ctCoverSize,
        ctCoverType,
        ctCoverSource,
        ctFirstPageType,
        ctFirstPageSource,
        ctLastPageType,
        ctLastPageSource,
        ctCustomPaper,
        ctMediaReady,
        ctPrinterImages,
        ctDeviceImages,
        ctDefaultDEVMODE,
        ctTransparencySeparatorSource,
        ctOptionalTray2,
        ctOptionalTray3,
        ctOptionalTray4,
        ctOptionalTray5,
        ctOptionalTray6,
        ctPrintRate,
        ctTemperature,
        ctDebug,
        ctHtmlHelp,
        ctOem,

        ctNupBorder,
        ctAdvancedTrayPaperSize,
        ctAdvancedTrayPaperType,
        ctExceptionPaperType,
        ctSpecialCoverPage,
        ctSpecialCoverOption,
        ctExceptionPaperSource,
        ctExceptionDuplex,
        ctInsertPaperType,
        ctInsertPaperSource,
        ctBlackOptimization,
        ctLang,
        ctEncryption,
        ctPermission,
        ctGlossyPrinting,
        ctHeaderFooter,
        ctLeftHeader,
        ctCenterHeader,
        ctRightHeader,
        ctLeftFooter,
        ctCenterFooter,
        ctRightFooter,
        ctHolePunchingPosition,
        ctStaplePosition,
        ctFoldMethod,
        ctDuplexReverse,
        ctSheetsPerSet,
        ctEcoOptions,
        ctPaperSizeLEF,
        ctPaperSizeLEFG,
        ctPaperSizeSEF,
        ctPaperSizeSEFG,
        ctCMYKbypass,
        ctRGBColorSimulator,
        ctOptionalMPManual,
        ctOptionalImage,
        ctBookletOptions,
        ctWebAgreement,
        ctDriverInfo,
        ctAMPVCollector,
        ctScalingRatio,

        /// <summary>
        /// The fifteen preset slots are consecutive, so slot n is ctPreset1 + (n - 1). For n = 15
        /// that gives ctPreset15, while n = 16 would land on ctFocusedPresetGuid rather than a
        /// sixteenth preset.
        /// </summary>
        ctPreset1,
        ctPreset2,
        ctPreset3,
        ctPreset4,
        ctPreset5,
        ctPreset6,
        ctPreset7,
        ctPreset8,
        ctPreset9,
        ctPreset10,
        ctPreset11,
        ctPreset12,
        ctPreset13,
        ctPreset14,
        ctPreset15,

        ctFocusedPresetGuid,
        ctAdjustmentBrightness,
        ctAdjustmentSaturationRGB,
        ctManualMarginBindSame,
        ctManualMarginShiftSame,
        ctCustomPaperSize,
        ctEasySecurityManager,
        ctEcoDeviceStatus,
        ctDepartmentCode,
        ctUPDPrinterModelAutoSelect,
        ctStapleModeVerification,
        ctPoster,
        ctJobAccountingConfirm,
        ctPrintModeConfirm,
        ctCopyguard,
        ctProductProtection,
        ctTrueTypeModeResetToDefault,
        ctSecureReleaseMode,
        ctWatermarkDrawPerSide,
        ctHeaderFooterDrawPerSide,
        ctPaperSourcePrivate,
        ctFirstPageColorOnly,
        ctBannerPage,
        ctDeviceOverlay,
        ctDuplexAuto,
        ctCopyguardInputRange,
        ctBookletPagePerSide,
        ctTechDrawLine,
        ctInsertPages,
        ctCmykColorPreservation,
        ctNupCount,	//301
        ctOverlayPages,
        ctDeviceOverlayPages,
        ctTechGUILanguage,
        ctTooltip,
        ctTechPrintSchema,

        /// <summary>
        /// ctLast closes the constraint range, so the constraints occupy ftLast + 1 through ctLast
        /// - 1 and number ctLast - ftLast - 1. It is also one past the largest value, usable as an
        /// exclusive bound for a table indexed by CapabilityType.
        /// </summary>
        ctLast
    }

  

    /// <summary>
    /// The uint base type and the declaration order match the Win32 COMPUTER_NAME_FORMAT
    /// enumeration, where ComputerNameNetBIOS is 0 and ComputerNamePhysicalDnsFullyQualified is 7.
    /// Values can therefore cross to native calls unchanged, and reordering members would change
    /// what the native side receives.
    /// </summary>
    public enum COMPUTER_NAME_FORMAT : uint
    {
        ComputerNameNetBIOS,
        ComputerNameDnsHostname,
        ComputerNameDnsDomain,
        ComputerNameDnsFullyQualified,
        ComputerNamePhysicalNetBIOS,
        ComputerNamePhysicalDnsHostname,
        ComputerNamePhysicalDnsDomain,
        ComputerNamePhysicalDnsFullyQualified,
        /// <summary>
        /// ComputerNameMax is 8, one past the last real format, and serves as a count or upper
        /// bound rather than a format to request.
        /// </summary>
        ComputerNameMax
    }

    /// <summary>
    /// The ushort base matches the 16-bit orientation field of a Win32 DEVMODE, and the values 1
    /// and 2 are the DMORIENT_PORTRAIT and DMORIENT_LANDSCAPE constants. There is no 0 member, so a
    /// zero read from a structure is not a named orientation.
    /// </summary>
    internal enum DMORIENT : ushort 
    {
        PORTRAIT = 1,
        LANDSCAPE = 2
    }

    /// <summary>
    /// AlignmentCenter is 0 and therefore the default. The other eight run from 1 to 8 in reading
    /// order, top-left to bottom-right, skipping the center.
    /// </summary>
    public enum Alignment { AlignmentCenter, AlignmentTopLeft, AlignmentTop, AlignmentTopRight, AlignmentLeft,
                            AlignmentRight, AlignmentBottomLeft, AlignmentBottom, AlignmentBottomRight };
}

namespace TouchBasedUI
{
    /// <summary>
    /// Describes one text field's length limits, current value and feedback. Every member is a
    /// read-only property except SetText, so SetText is the only way through this interface to
    /// change the text.
    /// </summary>
    public interface ITextValidator
    {
        int MinLength {get;}
        int MaxLength { get; }
        string Text { get; }
        /// <summary>
        /// SetText reports its outcome as a bool. The interface alone does not fix whether a false
        /// result leaves Text unchanged, so callers should read Text again rather than assume.
        /// </summary>
        bool SetText(string text);
        bool IsNeedReset { get; }
        string Info { get; }
        bool IsNotValid { get;}
        string ErrorMessage { get; }
        string DefaultValue { get; }
        string ToolTipTitle { get; }
        string ToolTipText { get; }
    }
}

namespace TouchBasedUI.Common
{
    /// <summary>
    /// Why the driver's constraints disabled or changed a feature. GetReasonMessage in
    /// FeatureConstraints turns each into its message key.
    /// </summary>
    public enum FeatureReason
    {
        /// <summary>
        /// frColor starts at 1, so 0 is not a named reason, and default(FeatureReason) or a zeroed
        /// field reads as no reason. Each later reason counts up by one, so frGrayscale is 2 and
        /// frMultiple is 3.
        /// </summary>
        frColor = 1,
        frGrayscale,
        frMultiple,
        frPoster,
        frBooklet,
        frPreFormattedBooklet,
        frBookletDivideOnSet,
        frBorder,
        frEnlargeReduce,
        frFitToPage,
        frRotate90,
        frDuplex,
        frNoDuplex,
        frDuplexManual,
        frNoDuplexManual,
        frDuplexReverse,
        frCoverPrinted,
        frCoverBack,
        frPaperSize,
        frFitPaperSize,
        frCoverPaperSize,
        frNonDeviceCustomPaperSize,
        frPaperType,
        frFirstPaperType,
        frLastPaperType,
        frCoverPaperType,
        frPaperSource,
        frFirstPaperSource,
        frLastPaperSource,
        frCoverPaperSource,
        frGrayCopies,
        frGrayColorCopies,
        frTransparencySeparator,
        frTrueTypeGraphics,
        frTrueTypeMode,
        frTonerSave,
        frCover,
        frCopySetNumbering,
        frSorting,
        frHolePunch,
        frPrintHold,
        frPrintMode,
        frNonOhpPaper,
        frNoOutputBin,
        frNoDuplexUnit,
        frNoMpFinisher,
        frNoHolePuncher,
        frNoHDD,
        frHDD,
        frNoRAMDisk,
        frRAMDisk,
        frNoInternalUSBMemory,
        frInternalUSBMemory,
        frNoMemory,
        frNetwork,
        frOffline,
        frOvlCreate,
        frDeviceOverlay,
        frPrintOrder,
        frFilePort,
        frPrintProc,
        frPrintDirect,
        frPrintRaw,
        frEmulLang,
        frReadOnly,
        frLocked,
        frOffset,
        frStapler,
        frMailBox,
        frMultiBinMode,
        frGlossyPrinting,
        frFoldMethod,
        frBookletFinishing,
        frSkipBlankPages,
        frExceptionPages,
        frNoPubKey,
        frEcoAdminForcedOn,
        frEcoAdminForcedOnConstrained,
        frEcoTurnOff,
        frEcoTurnOn,
        frNoNetFramework,
        frNoNetFramework40,
        frSystemNotSupportNetFramework,
        frSystemNotSupportSCMS3,
        frDeviceNotConnected,
        frSecureMode,
        frOptMPManual,
        frSPLOnly,
        frAutoConfig,
        frOutputBin,
        frAdminJobAccounting,
        frNonStandardDocumentType,
        frNonXrayDocumentType,
        frDocumentType,
        frNotSameFrontBackBindMargin,
        frNotSameFrontBackShiftMargin,
        frQuality,
        frFinisher,
        frOptionalInnerOutputBin,
        frAdjustment,
        frPaperSizeOrOrientation,
        frFitPaperSizeOrOrientation,
        frStaplerForPosition,
        frSpecialPages,
        frGrayscaleAlways,
        frColorAlways,
        frEMFSpooling,
        frEsmInstalled,
        frEsmInstalledShort,
        frEsmPullPrint,
        frEsmPullPrintShort,
        frPresetsCountMax,
        frCFolding,
        frEcoPreview,
        frDisableToRestorePredefinedPresets,
        frEcoPreviewNotInstalled,
        frStylishUINotInstalled,
        frLocalPort,
        frWatermark,
        frHeaderFooter,
        frSmartPanelTurnOn,
        frExternalUITurnOn
    }

    /// <summary>
    /// How one item of a set stands against the other settings.
    /// </summary>
    public enum UIItemState { None, Warning, Error }

    /// <summary>
    /// Which confirmation choices the job accounting of the printer offers.
    /// </summary>
    public enum JobAccountingConfirmationType
    {
        /// <summary>
        /// ctNotSupport is 0 and therefore the default, so an unset value means no confirmation is
        /// offered. ctConfirmOnlySupport, ctConfirmForColorOnlySupport and
        /// ctConfirmAndForColorSupport are 1, 2 and 3.
        /// </summary>
        ctNotSupport,
        ctConfirmOnlySupport,
        ctConfirmForColorOnlySupport,
        ctConfirmAndForColorSupport
    }

    /// <summary>
    /// LayoutData.wLayoutMode values of the n-up switch (DevModeDef.LayoutMode single and multiple).
    /// </summary>
    public enum PJLNupLayoutValues : ushort { Off = 0, On = 1 }

    /// <summary>
    /// LayoutData.wNupCount value of one page per side (a list position, as DevModeDef.NupCount).
    /// </summary>
    public enum NupValues : ushort { NupOne = 0 }

    /// <summary>
    /// Kind of a node of the feature tree (itdrvp_tui.xml).
    /// </summary>
    public enum PageItemType { Page, UIAdvancedPropertiesPage, Group, Feature, Button }
}
