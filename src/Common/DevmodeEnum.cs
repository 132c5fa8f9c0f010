/*
 * Defines the shared numeric vocabulary for print-driver settings. Enumerations nested in the
 * static DevModeDef class give each option's choices, and many state a range through Min, Max and
 * Def members. The same class holds integer and string constants for buffer lengths, paper units,
 * bins and defaults. Three namespace-level types sit beside it: an eco state enumeration, a
 * one-byte-packed page-range record and a long enumeration naming individually addressable
 * settings. None of this code has methods or state, so the numeric values are what other code
 * compares, stores or marshals, and changing one changes what that code sees. The InteropServices
 * import exists for the StructLayout attribute on the packed record.
 */
using System.Runtime.InteropServices;

namespace TouchBasedUI.Common
{
	/// <summary>
	/// Being static, the class cannot be instantiated; every nested enum and constant is reached as
	/// DevModeDef.Name, which keeps short names such as Size or Density from colliding with other
	/// types in the namespace.
	/// </summary>
	public static class DevModeDef
	{
		/// <summary>
		/// Only the first member has an explicit value and the rest count up by one, so
		/// CFoldingTypeInsideBottom is 4 and VFoldingTypeOutside is 6.
		/// </summary>
		public enum CFoldingType
		{
			CFoldingTypeNone = 0,
			CFoldingTypeOutsideTop,
			CFoldingTypeOutsideBottom,
			CFoldingTypeInsideTop,
			CFoldingTypeInsideBottom,
			VFoldingTypeInside,
			VFoldingTypeOutside
		}
		/// <summary>
		/// Only the bounds 1 and 3 are named; casting 2 still produces a legal CFoldingSet value,
		/// and its ToString prints the number because no name matches.
		/// </summary>
		public enum CFoldingSet
		{
			CFoldingSetMin = 1,
			CFoldingSetMax = 3
		}

		// Adjust Values
		public enum AdjustValue
		{
			/// <summary>
			/// A 0 to 100 scale whose default, 50, sits exactly at the midpoint.
			/// </summary>
			AdjMin = 0,
			AdjDef = 50,
			AdjMax = 100
		}

		// Binding Position
		public enum BindPosition
		{
			BindLeft = 0,
			BindRight,
			BindTop
		}

		// Booklet Mode
		public enum BookletMode
		{
			BookletNone = 0,
			BookletNormal,
			PreFormattedBooklet
		}
		
		// Capacity
		public enum Capacity
		{
			CapacityStandard = 1,
			CapacityHigh,
			CapacityLarge
		}

		// GrayScale Mode
		public enum ColorBase
		{
			ColorBaseGray = 0,
			ColorBaseBlack,
			ColorBaseRed,
			ColorBaseYellow,
			ColorBaseGreen,
			ColorBaseCyan,
			ColorBaseBlue,
			ColorBaseMagenta
		}

		// Color Mode
		public enum ColorMode
		{
			Gray = 0,
			Color = 1
		}

		// Color Tone
		public enum ColorTone
		{
			ColorToneExtraDark = 0,
			ColorToneDark,
			ColorToneMedium,
			ColorToneLight,
			ColorToneExtraLight
		}

		// Copy Count
		public enum CopiesCount
		{
			/// <summary>
			/// CopiesColorMin is 0, one below CopiesMin, so the lower bound a check uses depends on
			/// which of the two members it compares against.
			/// </summary>
			CopiesColorMin = 0,
			CopiesMin = 1,
			CopiesMax = 999
		}

		// Copyguard Input Range
		public enum CopyguardInputRange
		{
			CopyguardInputRangeCommon = 0,
			CopyguardInputRangeCyrillic,
			CopyguardInputRangeRoman8
		}

		// Copyguard Message Direction (angle)
		public enum CopyguardMessageDirection
		{
			/// <summary>
			/// The values are signed degrees, so casting a member to int gives -45, 0 or 45
			/// directly.
			/// </summary>
			CopyguardMessageDirectionMinus45 = -45,
			CopyguardMessageDirection0 = 0,
			CopyguardMessageDirectionPlus45 = 45
		}

		// Copyguard Pattern
		public enum CopyguardPattern
		{
			CopyguardPattern1 = 0,
			CopyguardPattern2,
			CopyguardPattern3
		}

		// Cover Mode
		public enum CoverMode
		{
			CoverBlank = 1,
			CoverPrint,
			Cover1Sided,
			Cover2Sided
		}

		// Cover Page
		public enum CoverPage
		{
			CoverNo = 0,
			CoverFront,
			CoverBack,
			CoverFrontBack
		}

		public enum DarkenText
		{
			DarkenTextOff = 0,
			DarkenTextNormal,
			DarkenTextMaximum
		}

		// Darkness Mode
		public enum DarknessMode
		{
			DarknessNormal = 0,
			DarknessLight,
			DarknessDark
		}

		/// <summary>
		/// Only 1, 3 and 5 are named; 2 and 4 are valid casts with no name, so Enum.IsDefined
		/// returns false for them and ToString prints the digit.
		/// </summary>
		public enum Density
		{
			DensityLight = 1,
			DensityNormal = 3,
			DensityDark = 5
		}
		
		// Destination Tray
		public enum DestinationTray
		{
			DestPrinterDef = 0,
			DestTopTray = 1,
			DestSideTray = 2
		}
		
		// Document Type
		public enum DocumentType
		{
			DocumentTypeStandard = 0,
			DocumentTypePhoto = 1,
			DocumentTypeBusinessGraphic = 2,
			DocumentTypeCad = 3,
			DocumentTypeBrowser = 4,
			DocumentTypeColorWeakness = 5,
			DocumentTypeXRay = 6
		}

		/// <summary>
		/// The default and the minimum share the value 0; because two names map to one value,
		/// converting 0 to text may yield either name.
		/// </summary>
		public enum DriverTonerSave
		{
			DriverSaveMin = 0,
			DriverSaveDef = 0,
			DriverSaveMax = 3
		}

		// Dry Time
		public enum DryTimeMode
		{
			/// <summary>
			/// The value 1 selects automatic timing and the manual range runs from 2 to 11, so a
			/// range check for a manual value starts at DryTimeMin rather than at DryTimeAuto.
			/// </summary>
			DryTimeAuto = 1,
			DryTimeMin = 2,
			DryTimeMax = 11
		}

		// DuplexMode
		public enum DuplexMode
		{
			DuplexNone = 0,
			DuplexLongEdge,
			DuplexShortEdge,
			DuplexPrinter,
			DuplexLeftSide,
			DuplexTopSide
		}

		// Easy Security Manager
		public enum EasySecurityManager
		{
			EsmNotInstalled = 0,
			EsmInstalled,
			EsmPullPrint
		}
		
		// EcoPreview Type
		public enum EcoPreviewType	
		{
			EEDNotSupport = 0,	// Not support toumei-mode
			EEDSupportLegacy,	// Support Legacy mode
			EEDSupportFPPT		// Support FPPT mode
		}
		
		// EcoPrinting
		public enum EcoPrinting
		{
			EcoNone = 0,	// Environmental setting ON without frame.
			EcoMode,		// Environmental setting ON with frame.
			EcoPrinter,		// Printer preferences setting.
			EcoAFOn			// Environmental setting ON without frame.
		}

		// Emulation Language
		public enum EmulationLang
		{
			/// <summary>
			/// LangAuto is -1, below every concrete language, so a test such as value &gt;= 0
			/// separates a chosen language from automatic selection.
			/// </summary>
			LangAuto = -1,
			LangSpl = 0,
			LangPcl = 1,
			LangPs2 = 2,
			LangPs3 = 3,
			LangPcl5 = 4
		}

		// FineEdgeTraping
		public enum FineEdgeTrap
		{
			/// <summary>
			/// Numbering starts at 1 and does not follow the strength order suggested by the names:
			/// TrapMax is 2 and TrapMin is 3, so members should be compared for equality, not with
			/// &lt; or &gt;.
			/// </summary>
			TrapNormal = 1,
			TrapMax = 2,
			TrapMin = 3,
			TrapOff = 4
		}
		
		// Fold Method
		public enum FoldMethod
		{
			/// <summary>
			/// Neither member has an explicit value, so DriverAllPages is 0 and DriverDivideOnSet
			/// is 1.
			/// </summary>
			DriverAllPages,
			DriverDivideOnSet
		}

		// Fold Method
		public enum FoldMethodSheetsPerSet
		{
			SheetsPerSetMin = 1,
			SheetsPerSetMax = 15
		}

		// Fold Options
		public enum FoldOptionsGutter
		{
			GutterMin = 0,
			GutterMax = 2500
		}
		
		// Folding Options
		public enum FoldingOptions
		{
			FoldNone = 0,
			FoldOnly,
			FoldStitch
		}
		
		// Graphics Mode
		public enum GraphicsMode
		{
			GraphicsHPGL2 = 0,
			GraphicsRaster
		}
		
		// HalftoneMode
		public enum HalftoneMode
		{
			HtDevice = 0,
			HtFine,
			HtCoarse,
			HtLineArt,
			HtColor2Gray
		}

		public enum HalftoneScreen
		{
			HFPrinterDefault = 0,
			HFNormal,
			HFEnhanced,
			HFDetailed
		}

		public enum HardCopySecurity
		{
			HardCopySecurityNone = 0,
			HardCopySecurityCopyguard = 1,
			HardCopySecurityPassword = 2,
			HardCopySecurityRestriction = 3
		}

		public enum HeaderFooter
		{
			HeaderFooterNone = 0,
			HeaderFooterShortDate,
			HeaderFooterLongDate,
			HeaderFooterShortTime,
			HeaderFooterLongTime,
			HeaderFooterPageNumber,
			HeaderFooterLogonName,
			HeaderFooterComputerName
		}

		// Hold mode
		public enum HoldMode : ushort
		{
			/// <summary>
			/// The ushort base makes a field of this type two bytes wide; the eleven members run
			/// from 0 to 10, so ModeSavePrint is 10.
			/// </summary>
			ModeNormal = 0,
			ModeNormalStore,
			ModeProof,
			ModeProofStore,
			ModeConf,
			ModeConfStore,
			ModeStore,
			ModeStorePublic,
			ModeDelay,
			ModeSpool,
			ModeSavePrint
		}

		// Hold Passcode Length
		public enum HoldPassLength
		{
			PassLen = 4,
			PassLenEx = 5
		}

		// Hole Puncher support
		public enum HolePuncher
		{
			HoleNo = 0,
			TwoHole,
			ThreeHole,
			FourHole,
			ScanFourHole,
			ExTwoHole
		}
		
		// Hole Punching Position
		public enum HolePunchingPosition
		{
			HolePosLeft = 0,
			HolePosRight,
			HolePosTop
		}
		
		// Image Mode
		public enum ImageMode
		{
			ImgModePrinter = 0,
			ImgModeNormal,
			ImgModeText,
			ImgModeImage
		}

		/// <summary>
		/// Follows the same pattern as DryTimeMode: 1 means automatic and manual values run from 2
		/// to 6.
		/// </summary>
		public enum InkVolumeMode
		{
			InkVolumeAuto = 1,
			InkVolumeMin = 2,
			InkVolumeMax = 6
		}

		// Job Accounting Confirm mode
		public enum JobAccountingConfirm
		{
			JobAccountingConfirmOff = 0,
			JobAccountingConfirmOn = 1,
			JobAccountingConfirmForColorOnly = 2
		}

		// AccountingType
		public enum JobAccountingType
		{
			Accounting = 0,
			PinCode = 1,
			PinCode2 = 2
		}

		// userid type
		public enum JobAccountingUserIdType
		{
			JobAccountingUserIdEnterName = 0,
			JobAccountingUserIdLogonName,
			JobAccountingUserIdComputerName,
			JobAccountingUserIdDomainLogonName
		}

		// Print mode job name source (JobNameCombobox items)
		public enum State_FileName : ushort
		{
			/// <summary>
			/// Here Untitled is 2, while State_StoreAsConfidential.Untitled below is 1; the two
			/// members belong to different enum types and cannot be compared without a cast.
			/// </summary>
			Null = 0,
			ComputerName,
			Untitled
		}

		// Print mode store flag: the stored job is kept as confidential
		public enum State_StoreAsConfidential : ushort
		{
			Untitled = 1
		}

		// Layour
		public enum LayoutMode
		{
			LayoutSingle = 0,
			LayoutMultiple,
			LayoutPoster,
			LayoutBooklet,
			LayoutPreFormattedBooklet
		}
			
		// MailBox support
		public enum MailBox	
		{
			MailBoxNone = 0,
			MailBoxWith4Bins
		}

		// Manual feeding Blank Area
		public enum ManualMargin
		{
			MarginNone = 0,
			Bind,
			ImageShift
		}
		
		// Multi Bin
		public enum MultiBin	
		{
			MultiBinPrinterSettings = 0,
			MailBoxMode,
			JobSeparatorMode,
			SorterCollatorMode,
			StackingMode
		}
		
		// Number Format Font size
		public enum NumberingFontSize	
		{
			/// <summary>
			/// The default, 9, is declared after the maximum but lies inside the 8 to 400 range;
			/// declaration order has no effect on values that are set explicitly.
			/// </summary>
			NumFntSizeMin = 8,
			NumFntSizeMax = 400,
			NumFntSizeDef = 9
		}

		// Numbering Position
		public enum NumberingPosition	
		{
			CopyNone = 0,
			CopyTop,
			CopyTopLeft,
			CopyTopRight,
			CopyBottom,
			CopyBottomLeft,
			CopyBottomRight,
			CopyMiddle,
			CopyMiddleLeft,
			CopyMiddleRight
		}
		
		// NUP border
		public enum NupBorder	
		{
			BorderNone = 0,
			BorderDashedLine,
			BorderDottedLine,
			BorderChainLine,
			BorderChainDblDottedLine,
			Border3DLine,
			BorderTransparent,
			BorderDblSolidLine,
			BorderSolidLine,
			BorderCropMarks,
			BorderCornerMarks
		}
		
		// NUP Page count
		public enum NupCount
		{
			/// <summary>
			/// The members are ordinals, not page counts, and Pages8 is declared last: Pages16 is 5
			/// and Pages8 is 6. Casting to int therefore never yields the number of pages, and
			/// sorting by value puts Pages8 after Pages16.
			/// </summary>
			Page1 = 0,
			Pages2,
			Pages4,
			Pages6,
			Pages9,
			Pages16,
			Pages8
		}
		
		// NUP page Order
		public enum NupOrder
		{
			OrderLRD	= 0,
			OrderTBR,
			OrderRLD,
			OrderTBL,
			OrderLRU
		}

		// OHP Interleaving sheets
		public enum OhpMode
		{
			OhpNo = 0,
			OhpPrint,
			OhpBlank,
			OhpColor
		}

		// interleaving sheets paper feed method
		public enum OhpSepMode
		{
			OhpSepBefore = 0,
			OhpSepAfter
		}
		
		// Optional Finisher support
		public enum OptionalFinisher	
		{
			/// <summary>
			/// After FinisherMP jumps to 4, the following members count on from it:
			/// FinisherMPWithBins is 5, Finisher1K is 6 and FinisherBooklet3K is 7. The values 1 to
			/// 3 have no name.
			/// </summary>
			FinisherNone = 0,
			FinisherMP = 4,
			FinisherMPWithBins,
			Finisher1K,
			FinisherBooklet3K
		}
		
		// optional HolePuncher
		public enum OptionalHolePuncher
		{
			PuncherNone = 0,
			Puncher23,
			Puncher24,
			PuncherScan4
		}

		// Optional InBin support
		public enum OptionalInnerOutbin
		{
			InnerNotInstalled = 0,
			InnerInstalled
		}

		// Optional OutputBin support
		public enum OptionalOutputBin
		{
			OptOutBinNone = 0,
			OptOutBinBin1,
			OptOutBinBinExt1,
			OptOutBinBinExt12
		}

		// Optional Tray support
		public enum OptionalTray
		{
			OptTrayNone = 0,
			OptTrayFirst
		}

		// OutputBin
		public enum OutputBin
		{
			OutBinAuto = 0,
			OutBinFirst
		}
		
		// OutputMode
		public enum OutputMode
		{
			/// <summary>
			/// Only 0 and 3 are named; any other value casts without error but matches no member.
			/// </summary>
			OutPutNone = 0,
			OutPutFile = 3
		}
		
		// OverSpray mode
		public enum OverSprayMode
		{
			/// <summary>
			/// Again 1 means automatic and the manual range is 2 to 5.
			/// </summary>
			OverSprayAuto = 1,
			OverSprayMin = 2,
			OverSprayMax = 5
		}

		// Overlay Mode
		public enum wOverlayMode
		{
			OvlNo = 0,
			OvlLoad = 1,
			OvlCreate = 2
		}

		// Overlay Page
		public enum OverlayPage
		{
			OvlNone = 0,
			OvlAllPages = 1,
			OvlFirstPage = 2,
			OvlAllExceptFirstPages = 3,
			OvlOddPages = 4,
			OvlEvenPages = 5,
			OvlFrontPages = 6,
			OvlBackPages = 7
		}
		
		// Margin to Paper
		public enum PaperMargin	
		{
			PaperStartPos = 0,
			PaperMargin = 50
		}
		
		public enum PhotoQuality
		{
			ColorCorrection = 0,
			AutoImageCorrectionPhoto,
			AutoImageCorrectionTextPhoto
		}

		// Poster Count support
		public enum PosterCount	
		{
			/// <summary>
			/// Members are ordinals from 0 to 3, so the integer value is not the digits that appear
			/// in each name.
			/// </summary>
			Poster11 = 0,
			Poster22,
			Poster33,
			Poster44
		}
		
		// Poster Overlap
		public enum PosterOverlap	
		{
			PosterOverlapMin = 0,
			PosterOverlapDef = 40,
			PosterOverlapMax = 254
		}
		
		// Poster Scale
		public enum PosterScale	
		{
			PosterScaleMin = 150,
			PosterScaleMax = 400
		}

		// PrintModeConfirm
		public enum PrintModeConfirm
		{
			ConfirmOff = 0,
			ConfirmOn = 1
		}

		// Print Order
		public enum PrintOrder : ushort
		{
			/// <summary>
			/// Like HoldMode, this enum has a ushort base, with explicit values 0 to 3.
			/// </summary>
			OrderNormal = 0,
			OrderRevAll = 1,
			OrderOdd = 2,
			OrderEven = 3
		}

		// Postscript Font size
		public enum PsFontSize	
		{
			/// <summary>
			/// The four markers nest as 0 &lt;= 100 &lt;= 600 &lt;= 32767. The last is the largest
			/// signed 16-bit value, so the whole range fits a short; the two Def members bound a
			/// default band inside it.
			/// </summary>
			FntPsMin = 0,
			FntPsMinDef = 100,
			FntPsMaxDef = 600,
			FntPsMax = 32767
		}

		// Postscript Output options
		public enum PsOutOptions
		{
			PsSpeed = 0,
			PsPortability,
			PsEps,
			PsArchive
		}

		// Postscript Output protocol
		public enum PsOutProtocol
		{
			/// <summary>
			/// The values 0, 2, 4 and 16 leave gaps, and the enum has no Flags attribute, so
			/// combining members with | yields values that no single name matches.
			/// </summary>
			PsAscii = 0,
			PsBcp = 2,
			PsTbcp = 4,
			PsBinary = 16
		}

		// Postscript Timeouts
		public enum PsTimeouts
		{
			/// <summary>
			/// The default wait, 300, lies inside the same 0 to 32767 range used for PostScript
			/// font sizes.
			/// </summary>
			TimeMin = 0,
			TimeWaitDef = 300,
			TimeMax = 32767
		}

		// RGB Color Simulation
		public enum RGBColorSim
		{
			Simulation1 = 0,
			Simulation2,
			Simulation3,
			Simulation4,
			Simulation5,
			Simulation6
		}

		// Raster Compression
		public enum RasterMode
		{
			RasterAuto = 0,
			RasterMin = 1,
			RasterMid = 2,
			RasterMax = 3,
			RasterRle = 4,
			RasterNormal = 5,
			RasterBestCompression = 6
		}

		// PDL RGB Support
		public enum RgbMode
		{
			RgbDef = 0,
			RgbVivid = 1,
			RgbDevice = 2,
			RgbCorporate = 3
		}

		// Region Table
		public enum RgnTableMode
		{
			TableBasic = 0,
			TableAmerican = 1,
			TableEuropean = 2,
			TableOriental = 3
		}

		// Image Rotation
		public enum RotateAngle
		{
			/// <summary>
			/// Each value equals its angle in degrees, so (int)Rotate270 is 270 and can be used
			/// directly in arithmetic.
			/// </summary>
			RotateNone = 0,
			Rotate90 = 90,
			Rotate180 = 180,
			Rotate270 = 270
		}

		// Scaling Percent
		public enum ScalePercent	
		{
			/// <summary>
			/// PercentDef and DEFAULT_SCALE further down are both 100 but are separate
			/// declarations, so changing one leaves the other unchanged.
			/// </summary>
			PercentMin = 25,
			PercentDef = 100,
			PercentMax = 400
		}
		
		// Scaling mode
		public enum ScalingMode	
		{
			ScalingFitToPage = 0,
			ScalingEnlargeReduce
		}
		
		public enum SecureReleaseMode
		{
			SecureReleaseModeNotSupported = 0,
			SecureReleaseModeNotConnected,
			SecureReleaseModeDisabled,
			SecureReleaseModeEnabled
		}
		
		// ColorPerfectMode
		public enum SettingsMode
		{
			SettingOff = 0,
			SettingIcm,
			SettingRgb,
			SettingTable,
			SettingUserColor
		}

		// Binding, Image Shift Offset
		public enum ShiftOffset	
		{
			/// <summary>
			/// Two ranges share this enum: the bind offset runs from 0 to 500 and the shift offset
			/// from 0 to 250, and both default to 100. Because the Min and Def values repeat across
			/// the two groups, Enum.GetName and ToString cannot tell which group a value came from.
			/// </summary>
			BindOffsetMin = 0, 
			BindOffsetMax = 500, 
			BindOffsetDef = 100, 
			ShiftOffsetMin = 0, 
			ShiftOffsetMax = 250, 
			ShiftOffsetDef = 100
		}
		
		// Image Shift Offset X
		public enum ShiftOffsetX
		{
			OffsetLeft = 0,
			OffsetRight
		}

		// Image Shift Offset Y
		public enum ShiftOffsetY
		{
			OffsetTop = 0,
			OffsetBottom
		}
		
		// Dust removal
		public enum Size
		{
			SizeSmall = 0,
			SizeMedium,
			SizeLarge
		}
		
		// Sort Options
		public enum SortOptions
		{
			SortNone = 0,
			SortOffset,
			SortRotate
		}

		public enum SpecialPages
		{
			PageInsert = 0,
			PageCover,
			PageException
		}

		public enum SpecialPagesQuantity
		{
			PageMin = 0,
			PageMax = 999
		}

		// Stapling Sheets
		public enum StapleMode
		{
			StapleModeUndefined = 0,
			StapleModeLeftOnly = 1,
			StapleModeLeftOnlyWithoutWarning = 2,
			StapleModeLeftToRight = 3,
			StapleModeRightOnly = 4,
			StapleModeRightOnlyWithoutWarning = 5,
			StapleModeRightToLeft = 6
		}

		// StapleMode Warning
		public enum StapleModeWarning
		{
			StapleModeWarningNo = 0,
			StapleModeWarningLef = 1,
			StapleModeWarningSef = 2
		}

		// StapleOffset
		public enum StapleOffset
		{
			StapleOffNone = 0,
			StapleOffsetEach = 1
		}

		// Staple Position(Options)
		public enum StaplePosition
		{
			StaplePosLeft = 0,
			StaplePosRight,
			StaplePosTop
		}

		// stapler
		public enum Stapler
		{
			/// <summary>
			/// Each member's value equals the staple count spelled in its name, from NoStaple at 0
			/// to SixStaple at 6.
			/// </summary>
			NoStaple = 0,
			OneStaple = 1,
			TwoStaple = 2,
			ThreeStaple = 3,
			FourStaple = 4,
			FiveStaple = 5,
			SixStaple = 6
		}

		// technical mode option
		public enum TechModeOutputType
		{
			NoOutputFile = 0,
			OutputToPRN = 1,
			OutputToEMF = 2
		}

		// toner mode
		public enum TonerMode
		{
			TonerPrinter = 0,
			TonerOff = 1,
			TonerOn = 2,
			TonerEco = 3
		}

		// TrueType Font Type Support
		public enum TrueTypeMode
		{
			TtOutline = 0,
			TtBitImage = 1,
			TtGraphics = 2,
			TtDefault = 3,
			TtType1 = 4,
			TtType2 = 5,
			TtType42 = 6,
			TtTrueImage = 7,
			TtNoDownload = 8
		}

		// User Interface
		public enum UIType
		{
			LegacyUI = 0,
			ExternalUI = 1,
			LastUsedUI = 2
		}

		// Watermark,wType
		public enum WatermarkType	
		{
			WatermarkText = 0,
			WatermarkDate,
			WatermarkLogonName,
			WatermarkJobAccountingID,
			WatermarkImageTemplate,
			WatermarkImage
		}

		// WmAngle
		public enum WmAngle	
		{
			/// <summary>
			/// A signed range from -90 to 90 with a default of 45; AngleHorz, 0, is the midpoint.
			/// </summary>
			AngleMin = -90,
			AngleHorz = 0,
			AngleDef = 45,
			AngleMax = 90
		}

		// Watermark,dwColor
		public enum WmFontColor	
		{
			/// <summary>
			/// Lists the same eight colors in the same order as ColorBase, so a cast from one to
			/// the other maps each color to its match. Nothing ties the two declarations together,
			/// so reordering either one breaks that correspondence.
			/// </summary>
			FntGray = 0,
			FntBlack,
			FntRed,
			FntYellow,
			FntGreen,
			FntCyan,
			FntBlue,
			FntMagenta
		}

		// WmFontSize
		public enum WmFontSize	
		{
			FntSizeMin = 1,
			FntSizeDef = 120,
			FntSizeMax = 999
		}

		// wStyle
		public enum WmFontStyle	
		{
			FntRegular = 0,
			FntBold,
			FntItalic,
			FntBoldItalic
		}

		// WmFontTone
		public enum WmFontTone	
		{
			FntDarkEx = 0,
			FntDark,
			FntGrayDef,
			FntLight,
			FntLightEx
		}

		// Set Watermark Status
		public enum WmStatus	
		{
			WmNone = 0,
			WmCreate,
			WmUse
		}
		
		/// <summary>
		/// These values match the Win32 DEVMODE dmCollate settings, 0 for off and 1 for on.
		/// </summary>
		public const int DMCOLLATE_FALSE = 0;
		public const int DMCOLLATE_TRUE = 1;

		public const int DMBIN_NONE = 0;
		/// <summary>
		/// DMBIN_OPTIONTRAY3 and DMBIN_OPTIONTRAY4 are DMBIN_USER plus 1 and plus 2, which places
		/// them in the Win32 range reserved for driver-defined bins starting at 256.
		/// </summary>
		public const int DMBIN_MPTRAY = 6;							// Multi Purpose Tray
		public const int DMBIN_OPTIONTRAY3 = 257;					// Option Tray2
		public const int DMBIN_OPTIONTRAY4 = 258;					// Option Tray3
		public const int DMBIN_ENVMANUAL = 6;						// Manual Envelope Feeder
		public const int DMBIN_PAPERTYPE = 272;
		public const int DMBIN_USER = 256;							// USER BIN
 
		public const int DMMEDIA_PRINTER = 0;
		public const int DMMEDIA_OHP = 3;                           // FManual Feed OHP
        public const int DMMEDIA_ENV = 8;                           // Manual Feed Envelop

        public const int DMPAPER_NONE = 0;							// No Paper
        public const int DMPAPER_DEFAULT_BY_LOCALE = 0;				// Depends on locale configuration
        public const int DMPAPER_CUSTOM = 0;						// Grouping Custom from MDP
		public const int DMPAPER_QUAVILOR = 0x5000;					// Paper Names User Defined API
		public const int DMPAPER_DEVICE = 0x6000;					// Grouping Device on Driver
		
		/// <summary>
		/// Counts characters, as the Win32 DEVMODE form-name field does; with 2-byte UTF-16
		/// characters the buffer is 64 bytes.
		/// </summary>
		public const int CCHFORMNAME = 32;              // size in bytes == (32 * 2)
		
		/// <summary>
		/// Units are tenths of a millimetre: 10 per mm and 25.4 × 10 = 254 per inch, so 8.5 inches
		/// is 8.5 × 254 = 2159 units. PAPER_UNITS_PER_INCH (300) and DOTS_PER_INCH (72) are
		/// separate scales, so a value must be converted with the scale it was stored in.
		/// </summary>
		public const int UNITS_PER_MM = 10;							// 10 Units per mm
		public const int UNITS_PER_INCH = 254;						// 254 Units per inch
		public const int PAPER_UNITS_PER_INCH = 300;				// 300 Units per inch
		public const int DOTS_PER_INCH = 72;						// 72 dot per inch
		/// <summary>
		/// The Win32 path-length limit, in characters.
		/// </summary>
		public const int MAX_PATH = 260;
		
		// default paper size (Unit 0.1 mm)
		public const int DEF_MIN_W		= 254;						// Minimum Size: W
		/// <summary>
		/// Together with DEF_MIN_W, the minimum paper size is 254 by 254 tenths of a millimetre,
		/// one inch square; the maximum, 3120 by 4830, is 312 mm by 483 mm.
		/// </summary>
		public const int DEF_MIN_H		= 254;						// Minimum Size: H
		public const int DEF_MAX_W		= 3120;						// Maximum Size: W
		public const int DEF_MAX_H		= 4830;						// Maximum Size: H
		/// <summary>
		/// In the same 0.1 mm unit, 50 is 5 mm, the same number as PaperMargin.PaperMargin.
		/// </summary>
		public const int DEF_OFFSET		= 50;						

		/// <summary>
		/// Several limits come in short and long pairs: 32 and 129 for accounting names and PIN
		/// codes, and 20 and 32 for passwords. Code must use the member that matches the buffer it
		/// fills.
		/// </summary>
		public const int JOB_ACC_NAME_LEN_LONG = 129;			// Job Accounting User Name Length
		public const int JOB_ACC_NAME_LEN = 32;					// Job Accounting User ID Length
		public const int JOB_ACC_PW_LEN = 32;					// Job Accounting User Password Rength
		public const int PINCODE_LEN_LONG = 129;				// PIN Code Length
		public const int PINCODE_LEN = 32;						// PIN Code Length
		public const int USER_ID_LEN = 20;						// User ID Length
		public const int USER_PASS_LEN = 20;					// Password Length
		public const int USER_PASS_LEN_LONG = 32;				// Long Password Length
		public const int OLD_PASS_LEN = 8;						// Old Password Length
		public const int JOB_NAME_LEN = 64;						// Job Name Length

		public const int WM_FACE_NAME_LEN = 32;					// Watermark Font Name Length
		public const int WM_MSG_TEXT_LEN = 256;					// Watermark String Length
		public const int WM_OLD_TEXT_LEN = 80;					// Watermark String Length min
		public const int PAGE_COLOR_MONO_LEN = 128;				// Color/Mono String Length
		public const int PAGE_OHP_AFTER_LEN = 32;				// OHP After String Length
		public const int PAGE_EXCEPTION_LEN = 32;				// Exception Length
		public const int UCS_FILE_NAME_LEN = 32;				// UCS file Length
		/// <summary>
		/// Defined in terms of OLD_PASS_LEN, so both are 8. Because these are const fields, other
		/// assemblies copy the values when they are compiled and keep the old numbers until they
		/// are rebuilt.
		/// </summary>
		public const int ECO_PASS_LEN = OLD_PASS_LEN;			// ECO Password Length
		public const int EXCEPTION_PAGES = 100;					// Exception Pages
		public const int INSERT_PAGES = 250;					// Insert Pages
		public const int SPLJOB_NAME_LEN = 15;					// HighMemDeviceMode Job name buffer length
		public const int PRN_FILE_NAME_LEN = 256;				// PRN File Name Length

		/// <summary>
		/// These match the Win32 DEVMODE dmOrientation values, 1 for portrait and 2 for landscape.
		/// </summary>
		public const int DMORIENT_PORTRAIT = 1;
		public const int DMORIENT_LANDSCAPE = 2;
		public const string DEF_FONT_NAME = "Arial";
		public const string DEF_UPDE_MODEL = "AutoSelect";
		public const string FILE_EXT_UCS = ".ucs";
		public const int DEFAULT_SCALE = 100;
		public const int DummyValue = -1;
	}

	/// <summary>
	/// Declared at namespace level, outside DevModeDef, with five explicit values 0 to 4.
	/// EcoPrinting has four members, and its 3 is EcoAFOn while 3 here is esPrinterOn, so a cast
	/// between the two does not map state to state.
	/// </summary>
	public enum EcoState 
	{
		esOff		= 0,
		esOn		= 1,
		esPrinterOff= 2,
		esPrinterOn	= 3,
		esPrinterAFOn	= 4
	}
	
	/// <summary>
	/// Pack = 1 removes padding, so the struct is exactly 9 bytes: four ushorts at offsets 0, 2, 4
	/// and 6, then bDuplex at 8. Default packing would round the size up to 10, which would shift
	/// every element after the first when an array of these records is marshaled.
	/// </summary>
	[StructLayout(LayoutKind.Sequential, Pack = 1)]
	public struct ExceptPagesData
	{
		public ushort wPaperType;		// Paper Type
		public ushort wPaperSource;		// Paper Source
		/// <summary>
		/// Both page numbers are ushort, so each is limited to 0 to 65535.
		/// </summary>
		public ushort wStartPage;		// Starting page number
		public ushort wEndPage;			// End page number
		/// <summary>
		/// A single byte, which keeps the record at its 9-byte size.
		/// </summary>
		public byte bDuplex;			// Side
	}

	
	/// <summary>
	/// Only Unknown has an explicit value; each later member is one more than the member before it,
	/// so inserting or reordering a member renumbers everything after it. If these integers are
	/// stored or exchanged, new members belong at the end. Blank lines group members by prefix but
	/// do not affect their values.
	/// </summary>
	public enum FeatureOptionType {
		Unknown = 0,

		/// <summary>
		/// Worked from Unknown = 0: OrientationData_wOrientation is 1, wRotate is 2, bMirror is 3
		/// and QualityData_wQuality is 4.
		/// </summary>
		OrientationData_wOrientation,
		OrientationData_wRotate,
		OrientationData_bMirror,

		QualityData_wQuality,
		QualityData_bGlossy,

		ColorModeData_wColorMode,
		ColorModeData_bBlackOptimization,

		PaperSizeData_wPaperSize,
		PaperSizeData_wPaperLength,
		PaperSizeData_wPaperWidth,
		PaperSizeData_szFormName,
		PaperSizeData_bInchUnits,

		Copies,

		DuplexData_wDuplex,
		DuplexData_wReverse,

		DuplexManualData_wDuplex,
		DuplexManualData_wReverse,

		ScalingData_wScalingMode,
		ScalingData_wERRatio,
		ScalingData_bMinMargin,
		ScalingData_bAutoSettings,
		ScalingData_FitPage_wPaperSize,
		ScalingData_FitPage_wPaperLength,
		ScalingData_FitPage_wPaperWidth,
		ScalingData_FitPage_szFormName,
		ScalingData_FitPage_bInchUnits,

		LayoutData_wLayoutMode,
		LayoutData__isBooklet,
		LayoutData__isPoster,
		LayoutData_wNupCount,
		LayoutData_wNupBorder,
		LayoutData_wNupLayout,
		LayoutData_wPosterCount,
		LayoutData_wPosterOverlap,
		LayoutData_wFoldMethod,
		LayoutData_wSheetsPerSet,
		LayoutData_bNoneReducedBooklet,
		LayoutData_wGutter,
		LayoutData_bPassOnTheRightPage,
		LayoutData_wBookletNupCount,
		LayoutData_wBookletNupBorder,
		LayoutData_wBookletNupLayout,
		LayoutData_bInchUnits,
		LayoutData__FoldMethodBookletFinishing,

		PaperType,
		PaperSource,
		OptionalTrayData_wOptTray,
		OptionalTrayData_wOptTray2,
		OptionalTrayData_wOptTray3,
		OptionalTrayData_wOptTray4,
		OptionalTrayData_wOptTray5,
		OptionalTrayData_wOptTray6,
		PrintOrder,
		OutputBin,
		OptionalOutBin,
		OptionalInnerOutBin,
		PrintModeData_wUserBoxIndex,
		PrintModeData_wConfirm,
		PrintModeData_wHoldMode,
		PrintModeData_bStore,
		PrintModeData_szJobName,
		PrintModeData_szUserId,
		PrintModeData_szPassword,
		PrintModeData__szPasswordConfirm,
		PrintModeData_stDateTime,
		PrintModeData_bOptionalHDD,

		StaplerData_wStapler,
		StaplerData_wStaplerPosition,

		Collate,

		FirstLastPage_wPaperSource,

		DocumentType,
		GrayscaleEnhancement,
		FineEdgeTrapping,
		PatternOptimizer,
		AllTextBlack,
		TonerSave,
		SkipBlankPages,
		FineEdge,
		FineTrapping,
		RasterCompression,
		DarkenText,

		/// <summary>
		/// These repeat most of the LayoutData field names under the EcoPrintingData_Layout_
		/// prefix; each gets its own value from its position, so a LayoutData member and its eco
		/// counterpart never compare equal.
		/// </summary>
		EcoPrintingData_wType,
		EcoPrintingData_wDeviceStatus,
		EcoPrintingData_Duplex_wDuplex,
		EcoPrintingData_Duplex_wReverse,
		EcoPrintingData_Layout_wLayoutMode,
		EcoPrintingData_Layout_wNupCount,
		EcoPrintingData_Layout_wNupBorder,
		EcoPrintingData_Layout_wNupLayout,
		EcoPrintingData_Layout_wPosterCount,
		EcoPrintingData_Layout_wPosterOverlap,
		EcoPrintingData_Layout_wFoldMethod,
		EcoPrintingData_Layout_wSheetsPerSet,
		EcoPrintingData_Layout_bNoneReducedBooklet,
		EcoPrintingData_Layout_wGutter,
		EcoPrintingData_Layout_bPassOnTheRightPage,
		EcoPrintingData_Layout_wBookletNupCount,
		EcoPrintingData_Layout_wBookletNupBorder,
		EcoPrintingData_Layout_wBookletNupLayout,
		EcoPrintingData_Layout_bInchUnits,
		EcoPrintingData_wColorMode,
		EcoPrintingData_wQuality,
		EcoPrintingData_wTonerSave,
		EcoPrintingData_bSkipBlankPages,
		EcoPrintingData_szPassword,

		EcoPreview,
		EcoPrintingConfirm,

		WaterMark_wType,
		WaterMark_wSize,
		WaterMark_wAngle,
		WaterMark_bFirstPage,
		WaterMark_wStyle,
		WaterMark_dwColor,
		WaterMark_szText,
		WaterMark_szName,
		WaterMark_szFaceName,
		WaterMark_wCharset,
		WaterMark_wAlignment,
		WaterMark_wScale,

		FooterHeaderButton,

		ColorAdjustment_wBrightness,
		ColorAdjustment_wContrast,
		ColorAdjustment_wSaturation,
		ColorAdjustment_wRed,
		ColorAdjustment_wGreen,
		ColorAdjustment_wBlue,
		ColorAdjustment_bColorMode,

		ColorAdjustment_UsePreferredColor,

		ColorAdjustment_PreferredColorSkin,
		ColorAdjustment_PreferredColorGrass,
		ColorAdjustment_PreferredColorSky,		

		JobAccounting,
		JobAccounting_wType,
		JobAccounting_szUserId,
		JobAccounting_szPassword,
		JobAccounting__szPasswordConfirm,
		JobAccounting_szPinCode,
		JobAccounting_wPermission,
		JobAccounting_wEncryption,
		JobAccounting_wConfirm,
		JobAccounting_wAdmin,
		JobAccounting_UserIdType,
		JobAccounting_szPinCode2,
		JobAccounting__szPinCode2Confirm,
		JobAccounting_IdEncryption,
		JobAccounting_PinCodeEncryption,

		PreviewLayout,

		BlackOptimizationEx,
		BookletFinishing,

		PhotoQuality,
		XrayContrastEnhancement,

		/// <summary>
		/// These four members come after the JobAccounting, PreviewLayout and PhotoQuality groups.
		/// QualityData_wLevel therefore takes the final value from its position, not a value next
		/// to QualityData_wQuality at the top. The trailing comma and the semicolon after the
		/// closing brace are both legal C#.
		/// </summary>
		SmoothingData_wSmoothing,
		OverlayData_wOverlay,
		ScalingData_bFitToPage,
		QualityData_wLevel,
	};
}
