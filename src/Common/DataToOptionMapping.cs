/*
 * Relates setting categories (capability types) to the individual option fields each one carries,
 * and lets callers read or write some of those fields on a data object by option type. The
 * hand-written DataToOptionMap is the single source of truth. The reverse option-to-capability
 * table is computed from it once during static initialization, so adding an option only means
 * editing the forward table. GetOptionTypes reads the forward table and GetCapabilityType reads
 * the reverse one, both through Helpers lookups. FeatureOptionBindings is a separate table of
 * typed getter and setter pairs, held behind the untyped OptionBinding base so callers can work
 * with boxed objects whatever the field type.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace TouchBasedUI.Common
{
    /// <summary>
    /// Provides mapping from capability type to feature option types.
    /// </summary>
    public static class DataToOptionMapping
    {
        /// <summary>
        /// Gets feature option types for provided capability type.
        /// </summary>
        /// <param name="type">The capability type.</param>
        /// <returns>Feature option types.</returns>
        public static List<FeatureOptionType> GetOptionTypes(CapabilityType type)
        {
            // The lookup is keyed on the capability type. For example, ftCopies maps to the single
            // option Copies, while ftScaling maps to nine options: mode, ratio, margin and auto
            // flags plus five FitPage paper fields.
            return Helpers.FindObject(DataToOptionMap, type);
        }

        /// <summary>
        /// Declared as an extension method, so callers can write option.GetCapabilityType(). It
        /// reads OptionToCapTypeMap, not DataToOptionMap, so it answers in one lookup instead of
        /// scanning every capability's list. For example,
        /// FeatureOptionType.WaterMark_wAngle.GetCapabilityType() yields
        /// CapabilityType.ftWaterMark.
        /// </summary>
        public static CapabilityType GetCapabilityType(this FeatureOptionType type)
        {
            // When the helper yields null, as for an option type that no capability lists, the
            // result falls back to ftUnknown rather than null. Callers therefore always get a
            // CapabilityType value and must test for ftUnknown themselves.
            return Helpers.FindValue(OptionToCapTypeMap, type) ?? CapabilityType.ftUnknown;
        }

        /// <summary>
        /// Untyped base for field accessors. It lets FeatureOptionBindings hold bindings over
        /// different data and value types in one dictionary. Callers pass the data object and value
        /// as object and receive object back.
        /// </summary>
        public abstract class OptionBinding
        {
            /// <summary>
            /// Returns the bound field's value boxed as object. The data argument must be an
            /// instance of the binding's data type, or the cast in the typed subclass fails.
            /// </summary>
            public abstract object GetValue(object data);

            /// <summary>
            /// Returns the data with the field updated, and callers should keep that returned
            /// object. For a value-type data parameter, the change exists only in the returned
            /// copy, not in the object passed in.
            /// </summary>
            public abstract object SetValue(object data, object value);
        }

        /// <summary>
        /// Typed implementation behind OptionBinding. It unboxes or casts the object arguments to
        /// TData and TValue, runs the stored delegate, and boxes the result back to object.
        /// </summary>
        private class OptionBinding<TData, TValue> : OptionBinding
        {
            /// <summary>
            /// Reads one field from a TData; null leaves the binding without read support.
            /// </summary>
            public Func<TData, TValue> Getter;
            /// <summary>
            /// Takes the data and a new value and returns the data. Returning the data keeps this
            /// usable when TData is a value type, because the modified copy can then be handed back
            /// to the caller.
            /// </summary>
            public Func<TData, TValue, TData> Setter;

            /// <summary>
            /// Either delegate may be null; the overrides below check for null before invoking.
            /// </summary>
            public OptionBinding(Func<TData, TValue> getter, Func<TData, TValue, TData> setter)
            {
                this.Getter = getter;
                this.Setter = setter;
            }

            public override object GetValue(object data)
            {
                // With no getter the result is null. Otherwise the cast to TData throws
                // InvalidCastException when data has another type. If TData is a value type,
                // passing null data throws NullReferenceException during unboxing.
                return this.Getter == null ? null : (object)this.Getter((TData)data);
            }

            public override object SetValue(object data, object value)
            {
                // The (TValue) cast is an unboxing conversion when TValue is a value type, so the
                // boxed type must match exactly. For example, a boxed int 40 passed to a ushort
                // binding throws InvalidCastException; the caller must pass (ushort)40. With no
                // setter, the result is null instead of the unchanged data.
                return this.Setter == null ? null : (object)this.Setter((TData)data, (TValue)value);
            }
        }

        /// <summary>
        /// Forward table from each capability to the option fields it owns. It is the only table
        /// maintained by hand; OptionToCapTypeMap is derived from it. It must stay declared above
        /// that field, because static field initializers run in textual order. Moving it below
        /// would leave it null when the reverse table is built, and the type initializer would
        /// throw. The order of options inside each list is the order written here.
        /// </summary>
        private static readonly Dictionary<CapabilityType, List<FeatureOptionType>> DataToOptionMap = new Dictionary<CapabilityType, List<FeatureOptionType>>
        {
            { CapabilityType.ftOrientation, new List<FeatureOptionType>
                {
                    FeatureOptionType.OrientationData_wOrientation,
                    FeatureOptionType.OrientationData_wRotate,
                    FeatureOptionType.OrientationData_bMirror
                    }
            },
            { CapabilityType.ftQuality, new List<FeatureOptionType>
                {
                    FeatureOptionType.QualityData_wQuality,
                    FeatureOptionType.QualityData_bGlossy
                    }
            },
            { CapabilityType.ftColorMode, new List<FeatureOptionType>
                {
                    FeatureOptionType.ColorModeData_wColorMode,
                    FeatureOptionType.ColorModeData_bBlackOptimization
                    }
            },
            { 
                CapabilityType.ftPaperSize, new List<FeatureOptionType> 
                    { 
                        FeatureOptionType.PaperSizeData_wPaperSize,
                        FeatureOptionType.PaperSizeData_wPaperLength,
                        FeatureOptionType.PaperSizeData_wPaperWidth,
                        FeatureOptionType.PaperSizeData_szFormName,
                        FeatureOptionType.PaperSizeData_bInchUnits
                    }
            },
            { CapabilityType.ftCopies, new List<FeatureOptionType>() {FeatureOptionType.Copies}
            },
            { CapabilityType.ftDuplex, new List<FeatureOptionType>
                {
                    FeatureOptionType.DuplexData_wDuplex,
                    FeatureOptionType.DuplexData_wReverse
                    }
            },
            { CapabilityType.ftDuplexManual, new List<FeatureOptionType> 
                { 
                    FeatureOptionType.DuplexManualData_wDuplex,
                    FeatureOptionType.DuplexManualData_wReverse
                }
            },
            { CapabilityType.ftScaling, new List<FeatureOptionType>
                {
                    FeatureOptionType.ScalingData_wScalingMode,
                    FeatureOptionType.ScalingData_wERRatio,
                    FeatureOptionType.ScalingData_bMinMargin,
                    FeatureOptionType.ScalingData_bAutoSettings,
                    FeatureOptionType.ScalingData_FitPage_wPaperSize,
                    FeatureOptionType.ScalingData_FitPage_wPaperLength,
                    FeatureOptionType.ScalingData_FitPage_wPaperWidth,
                    FeatureOptionType.ScalingData_FitPage_szFormName,
                    FeatureOptionType.ScalingData_FitPage_bInchUnits
                    }
            },
            { CapabilityType.ftLayout, new List<FeatureOptionType>
                {
                    FeatureOptionType.LayoutData_wLayoutMode,
                    FeatureOptionType.LayoutData__isBooklet,
                    FeatureOptionType.LayoutData__isPoster,
                    FeatureOptionType.LayoutData_wNupCount,
                    FeatureOptionType.LayoutData_wNupBorder,
                    FeatureOptionType.LayoutData_wNupLayout,
                    FeatureOptionType.LayoutData_wPosterCount,
                    FeatureOptionType.LayoutData_wPosterOverlap,
                    FeatureOptionType.LayoutData_wFoldMethod,
                    FeatureOptionType.LayoutData_wSheetsPerSet,
                    FeatureOptionType.LayoutData_bNoneReducedBooklet,
                    FeatureOptionType.LayoutData_wGutter,
                    FeatureOptionType.LayoutData_bPassOnTheRightPage,
                    FeatureOptionType.LayoutData_wBookletNupCount,
                    FeatureOptionType.LayoutData_wBookletNupBorder,
                    FeatureOptionType.LayoutData_wBookletNupLayout,
                    FeatureOptionType.LayoutData_bInchUnits
                    }
            },
            { CapabilityType.ftPaperType, new List<FeatureOptionType>() 
                { 
                    FeatureOptionType.PaperType
                }
            },
            { CapabilityType.ftPaperSource, new List<FeatureOptionType>() 
                { 
                    FeatureOptionType.PaperSource
                }
            },
            { CapabilityType.ftFirstPage, new List<FeatureOptionType>() 
                { 
                    FeatureOptionType.FirstLastPage_wPaperSource
                }
            },
            { 
                CapabilityType.ftOptionalTray, new List<FeatureOptionType> 
                    { 
                        FeatureOptionType.OptionalTrayData_wOptTray,
                        FeatureOptionType.OptionalTrayData_wOptTray2,
                        FeatureOptionType.OptionalTrayData_wOptTray3,
                        FeatureOptionType.OptionalTrayData_wOptTray4,
                        FeatureOptionType.OptionalTrayData_wOptTray5,
                        FeatureOptionType.OptionalTrayData_wOptTray6
                    }
            },
            { CapabilityType.ftPrintOrder, new List<FeatureOptionType>() 
                { 
                    FeatureOptionType.PrintOrder
                }
            },
            { CapabilityType.ftOutputBin, new List<FeatureOptionType>() 
                { 
                    FeatureOptionType.OutputBin
                }
            },
            { CapabilityType.ftOptionalOutBin, new List<FeatureOptionType>() 
                { 
                    FeatureOptionType.OptionalOutBin
                }
            },
            { CapabilityType.ftOptionalInnerOutBin, new List<FeatureOptionType>() 
                { 
                    FeatureOptionType.OptionalInnerOutBin
                }
            },
            { CapabilityType.ftPrintMode, new List<FeatureOptionType>() 
                { 
                    FeatureOptionType.PrintModeData_wUserBoxIndex,
                    FeatureOptionType.PrintModeData_wConfirm,
                    FeatureOptionType.PrintModeData_wHoldMode,
		            FeatureOptionType.PrintModeData_bStore,
		            FeatureOptionType.PrintModeData_szJobName,
		            FeatureOptionType.PrintModeData_szUserId,
		            FeatureOptionType.PrintModeData_szPassword,
		            FeatureOptionType.PrintModeData__szPasswordConfirm,
                    FeatureOptionType.PrintModeData_stDateTime,
		            FeatureOptionType.PrintModeData_bOptionalHDD
                }
            },
            { CapabilityType.ftStapler, new List<FeatureOptionType>() 
                { 
                    FeatureOptionType.StaplerData_wStapler,
                    FeatureOptionType.StaplerData_wStaplerPosition
                }
            },
            { CapabilityType.ftCollate, new List<FeatureOptionType>() 
                { 
                    FeatureOptionType.Collate
                }
            },
            { CapabilityType.ftDocumentType, new List<FeatureOptionType>() 
                { 
                    FeatureOptionType.DocumentType
                }
            },
            { CapabilityType.ftGrayscaleEnhancement, new List<FeatureOptionType>() 
                { 
                    FeatureOptionType.GrayscaleEnhancement
                }
            },
            { CapabilityType.ftFineEdgeTrapping, new List<FeatureOptionType>() 
                { 
                    FeatureOptionType.FineEdgeTrapping
                }
            },
            { CapabilityType.ftPatternOptimizer, new List<FeatureOptionType>() 
                { 
                    FeatureOptionType.PatternOptimizer
                }
            },
            { CapabilityType.ftAllTextBlack, new List<FeatureOptionType>() 
                { 
                    FeatureOptionType.AllTextBlack
                }
            },
            { CapabilityType.ftTonerSave, new List<FeatureOptionType>() 
                { 
                    FeatureOptionType.TonerSave
                }
            },
            { CapabilityType.ftSkipBlankPages, new List<FeatureOptionType>() 
                { 
                    FeatureOptionType.SkipBlankPages
                }
            },
            { CapabilityType.ftFineEdge, new List<FeatureOptionType>() 
                { 
                    FeatureOptionType.FineEdge
                }
            },
            { CapabilityType.ftFineTrapping, new List<FeatureOptionType>() 
                { 
                    FeatureOptionType.FineTrapping
                }
            },
            { CapabilityType.ftRasterCompression, new List<FeatureOptionType>() 
                { 
                    FeatureOptionType.RasterCompression
                }
            },
            { CapabilityType.ftDarkenText, new List<FeatureOptionType>() 
                { 
                    FeatureOptionType.DarkenText
                }
            },
            { CapabilityType.ftEco, new List<FeatureOptionType>() 
                { 
                    FeatureOptionType.EcoPrintingData_wType,
                    FeatureOptionType.EcoPrintingData_wDeviceStatus,
                    FeatureOptionType.EcoPrintingData_Duplex_wDuplex,
                    FeatureOptionType.EcoPrintingData_Duplex_wReverse,
                    FeatureOptionType.EcoPrintingData_Layout_wLayoutMode,
                    FeatureOptionType.EcoPrintingData_Layout_wNupCount,
                    FeatureOptionType.EcoPrintingData_Layout_wNupBorder,
                    FeatureOptionType.EcoPrintingData_Layout_wNupLayout,
                    FeatureOptionType.EcoPrintingData_Layout_wPosterCount,
                    FeatureOptionType.EcoPrintingData_Layout_wPosterOverlap,
                    FeatureOptionType.EcoPrintingData_Layout_wFoldMethod,
                    FeatureOptionType.EcoPrintingData_Layout_wSheetsPerSet,
                    FeatureOptionType.EcoPrintingData_Layout_bNoneReducedBooklet,
                    FeatureOptionType.EcoPrintingData_Layout_wGutter,
                    FeatureOptionType.EcoPrintingData_Layout_bPassOnTheRightPage,
                    FeatureOptionType.EcoPrintingData_Layout_wBookletNupCount,
                    FeatureOptionType.EcoPrintingData_Layout_wBookletNupBorder,
                    FeatureOptionType.EcoPrintingData_Layout_wBookletNupLayout,
                    FeatureOptionType.EcoPrintingData_Layout_bInchUnits,
                    FeatureOptionType.EcoPrintingData_wColorMode,
                    FeatureOptionType.EcoPrintingData_wQuality,
                    FeatureOptionType.EcoPrintingData_wTonerSave,
                    FeatureOptionType.EcoPrintingData_bSkipBlankPages,
                    FeatureOptionType.EcoPrintingData_szPassword
                }
            },
            { CapabilityType.ftEcoPreview, new List<FeatureOptionType>() 
                { 
                    FeatureOptionType.EcoPreview
                }
            },
            { CapabilityType.ftWaterMark, new List<FeatureOptionType>() 
                { 
                    FeatureOptionType.WaterMark_wType,
                    FeatureOptionType.WaterMark_wSize,
                    FeatureOptionType.WaterMark_wAngle,
                    FeatureOptionType.WaterMark_bFirstPage,
                    FeatureOptionType.WaterMark_wStyle,
                    FeatureOptionType.WaterMark_dwColor,
                    FeatureOptionType.WaterMark_szText,
                    FeatureOptionType.WaterMark_szName,
                    FeatureOptionType.WaterMark_szFaceName,
                    FeatureOptionType.WaterMark_wCharset,
                    FeatureOptionType.WaterMark_wAlignment,
                    FeatureOptionType.WaterMark_wScale
                }
            },
            { CapabilityType.ctHeaderFooter, new List<FeatureOptionType>() 
                { 
                    FeatureOptionType.FooterHeaderButton
                }
            },
            { CapabilityType.ftAdjustment, new List<FeatureOptionType>()
                {
                    FeatureOptionType.ColorAdjustment_wBrightness,
                    FeatureOptionType.ColorAdjustment_wContrast,
                    FeatureOptionType.ColorAdjustment_wSaturation,
                    FeatureOptionType.ColorAdjustment_wRed,
                    FeatureOptionType.ColorAdjustment_wGreen,
                    FeatureOptionType.ColorAdjustment_wBlue,
                    FeatureOptionType.ColorAdjustment_bColorMode,
                    FeatureOptionType.ColorAdjustment_UsePreferredColor,
                    FeatureOptionType.ColorAdjustment_PreferredColorSkin,
                    FeatureOptionType.ColorAdjustment_PreferredColorSky,
                    FeatureOptionType.ColorAdjustment_PreferredColorGrass
                }
            },
            { CapabilityType.ftJobAccounting, new List<FeatureOptionType>() 
                { 
                    FeatureOptionType.JobAccounting,
                    FeatureOptionType.JobAccounting__szPasswordConfirm,
                    FeatureOptionType.JobAccounting__szPinCode2Confirm,
                    FeatureOptionType.JobAccounting_szPassword,
                    FeatureOptionType.JobAccounting_szPinCode,
		            FeatureOptionType.JobAccounting_szUserId,
                    FeatureOptionType.JobAccounting_wAdmin,
		            FeatureOptionType.JobAccounting_wConfirm,
                    FeatureOptionType.JobAccounting_wEncryption,
                    FeatureOptionType.JobAccounting_wPermission,
                    FeatureOptionType.JobAccounting_wType,
                    FeatureOptionType.JobAccounting_UserIdType,
		            FeatureOptionType.JobAccounting_szPinCode2,
                    FeatureOptionType.JobAccounting_IdEncryption,
		            FeatureOptionType.JobAccounting_PinCodeEncryption
                }
            },
            { CapabilityType.ftPreviewLayout, new List<FeatureOptionType>() 
                { 
                    FeatureOptionType.PreviewLayout
                }
            },
            { CapabilityType.ftEcoPrintingConfirm, new List<FeatureOptionType>() 
                { 
                    FeatureOptionType.EcoPrintingConfirm
                }
            },
            { CapabilityType.ftBlackOptimizationEx, new List<FeatureOptionType>() 
                { 
                    FeatureOptionType.BlackOptimizationEx
                }
            },
            { CapabilityType.ftBookletFinishing, new List<FeatureOptionType>() 
                { 
                    FeatureOptionType.BookletFinishing
                }
            },
            { CapabilityType.ftPhotoQuality, new List<FeatureOptionType>() 
                { 
                    FeatureOptionType.PhotoQuality
                }
            },
            { CapabilityType.ftXrayContrastEnhancement, new List<FeatureOptionType>() 
                { 
                    FeatureOptionType.XrayContrastEnhancement
                }
            }
        };

        /// <summary>
        /// Flattens DataToOptionMap into (capability, option) pairs, groups them by option, and
        /// keeps the first capability in each group. For example, the ftWaterMark entry yields the
        /// pair (ftWaterMark, WaterMark_wAngle), whose group is keyed WaterMark_wAngle and maps
        /// back to ftWaterMark. Grouping first means an option listed under two capabilities would
        /// not make ToDictionary throw on a duplicate key. The winner would then depend on
        /// enumeration order of the forward dictionary.
        /// </summary>
        private static readonly Dictionary<FeatureOptionType, CapabilityType> OptionToCapTypeMap = DataToOptionMap.
            SelectMany(pair =>
                pair.Value.Select(optionType => new KeyValuePair<CapabilityType, FeatureOptionType>(pair.Key, optionType))).
                GroupBy(pair => pair.Value, pair => pair.Key).
                ToDictionary(group => group.Key, group => group.First());

        /// <summary>
        /// Public table of field accessors keyed by option type. It covers only the eleven
        /// ColorAdjustment options: Skin, Grass and Sky use short values, and the other eight use
        /// ushort. Indexing it with any other option type throws KeyNotFoundException, so use
        /// TryGetValue when the option may be unbound. Values passed to SetValue must be boxed as
        /// the exact type listed for that entry.
        /// </summary>
        public static readonly Dictionary<FeatureOptionType, OptionBinding> FeatureOptionBindings = new Dictionary<FeatureOptionType, OptionBinding>
        {
            {
                FeatureOptionType.ColorAdjustment_wBrightness,
                new OptionBinding<ColorAdjustmentData, ushort>(
                    (data) => { return data.wBrightness; },
                    (data, value) => { data.wBrightness = value; return data; })
            },
            {
                FeatureOptionType.ColorAdjustment_wContrast,
                new OptionBinding<ColorAdjustmentData, ushort>(
                    (data) => { return data.wContrast; },
                    (data, value) => { data.wContrast = value; return data; })
            },
            {
                FeatureOptionType.ColorAdjustment_wSaturation,
                new OptionBinding<ColorAdjustmentData, ushort>(
                    (data) => { return data.wSaturation; },
                    (data, value) => { data.wSaturation = value; return data; })
            },
            {
                FeatureOptionType.ColorAdjustment_wRed,
                new OptionBinding<ColorAdjustmentData, ushort>(
                    (data) => { return data.wRed; },
                    (data, value) => { data.wRed = value; return data; })
            },
            {
                FeatureOptionType.ColorAdjustment_wGreen,
                new OptionBinding<ColorAdjustmentData, ushort>(
                    (data) => { return data.wGreen; },
                    (data, value) => { data.wGreen = value; return data; })
            },
            {
                FeatureOptionType.ColorAdjustment_wBlue,
                new OptionBinding<ColorAdjustmentData, ushort>(
                    (data) => { return data.wBlue; },
                    (data, value) => { data.wBlue = value; return data; })
            },
            {
                FeatureOptionType.ColorAdjustment_bColorMode,
                new OptionBinding<ColorAdjustmentData, ushort>(
                    (data) => { return data.bColorMode; },
                    (data, value) => { data.bColorMode = value; return data; })
            },
            {
                FeatureOptionType.ColorAdjustment_UsePreferredColor,
                new OptionBinding<ColorAdjustmentData, ushort>(
                    (data) => { return data.UsePreferredColor; },
                    (data, value) => { data.UsePreferredColor = value; return data; })
            },
            {
                FeatureOptionType.ColorAdjustment_PreferredColorSkin,
                new OptionBinding<ColorAdjustmentData, short>(
                    (data) => { return data.PreferredColorSkin; },
                    (data, value) => { data.PreferredColorSkin = value; return data; })
            },
            {
                FeatureOptionType.ColorAdjustment_PreferredColorGrass,
                new OptionBinding<ColorAdjustmentData, short>(
                    (data) => { return data.PreferredColorGrass; },
                    (data, value) => { data.PreferredColorGrass = value; return data; })
            },
            {
                FeatureOptionType.ColorAdjustment_PreferredColorSky,
                new OptionBinding<ColorAdjustmentData, short>(
                    (data) => { return data.PreferredColorSky; },
                    (data, value) => { data.PreferredColorSky = value; return data; })
            }
        };
    }
}
