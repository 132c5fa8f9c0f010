/*
 * Turns the current value of one printer feature, passed in as an untyped object, into a list of
 * option descriptors for the UI. GetFeatureOptions checks its arguments and switches on the
 * capability type to a private builder. Each builder casts the object to that feature's data type,
 * which is a struct or a boxed UInt16. It then creates options that carry an option type, usually
 * a set of allowed values, the current value and sometimes a visibility flag. Allowed sets come
 * from fixed lists, from FeatureHandlerService (GetSetForOption, capability attributes, mailboxes,
 * custom papers, default dev mode) or from FeatureService (paper sizes, watermarks, enable
 * checks). Capability types without a builder go through the DataToOptionMapping bindings instead.
 * Every finished option is then handed to FeatureService.UpdateOptionState with the caller's dev
 * mode before the list is returned.
 */
using System;
using System.Linq;
using System.Collections.Generic;

namespace TouchBasedUI.Common
{
    /// <summary>
    /// Apart from the two services passed to the constructor, the builders read only their
    /// arguments and write no field, so each call creates a fresh set of option objects.
    /// </summary>
    internal class FeatureOptionBuilder
    {
        /// <summary>
        /// Supplies per-capability value sets through GetSetForOption and capability attributes by
        /// name. It also supplies the mailbox list, custom device papers and the default dev mode
        /// that the watermark builder reads.
        /// </summary>
        private FeatureHandlerService service;
        /// <summary>
        /// Supplies capability enable checks, paper sizes, watermarks, the job accounting
        /// confirmation type and the scaling paper-size filter. It also receives the
        /// UpdateOptionState call for every built option.
        /// </summary>
        private FeatureService featureService;

        private List<CapabilityType> createdFeatures = new List<CapabilityType>();

        /// <summary>
        /// Both services are required, and a null argument throws ArgumentNullException that names
        /// the parameter. Because of this, none of the builders below null-check service or
        /// featureService before using them.
        /// </summary>
        public FeatureOptionBuilder(FeatureHandlerService service, FeatureService fService)
        {
            if (service == null) { throw new ArgumentNullException("service"); }
            if (fService == null) { throw new ArgumentNullException("fService"); }

            this.service = service;
            this.featureService = fService;
        }

        /// <summary>
        /// Gets the feature options.
        /// </summary>
        /// <param name="devMode">The dev mode.</param>
        /// <param name="o">The o.</param>
        /// <param name="type">The type.</param>
        public List<FeatureOptionInfo> GetFeatureOptions(FeatureHandlerService.DevMode devMode, Object o, CapabilityType type)
        {
            // The feature value is required even for features whose builders ignore parts of it,
            // because every builder casts or reads it.
            if (o == null) { throw new ArgumentNullException("o"); }
            // An undefined enum value or the zero member is rejected before the switch runs, so
            // neither a builder nor the default branch ever receives type 0.
            if (!Enum.IsDefined(typeof(CapabilityType), type) || type == 0) { throw new ArgumentNullException("type"); }

            List<FeatureOptionInfo> options = new List<FeatureOptionInfo>();

            // Each case hands o to a builder that casts it to one fixed type. An object of the
            // wrong type, or a boxed integer that is not a UInt16 where UInt16 is expected, throws
            // InvalidCastException from that cast.
            switch (type)
            {
                case CapabilityType.ftOrientation:
                    options.AddRange(GetOptionsFor_ftOrientation(o));
                    break;
                case CapabilityType.ftCopies:
                    options.AddRange(GetOptionsFor_ftCopies(o));
                    break;
                case CapabilityType.ftQuality:
                    options.AddRange(GetOptionsFor_ftQuality(o));
                    break;
                case CapabilityType.ftPaperSize:
                    options.AddRange(GetOptionsFor_ftPaperSize(o));
                    break;
                case CapabilityType.ftScaling:
                    options.AddRange(GetOptionsFor_ftScaling(o));
                    break;
                case CapabilityType.ftLayout:
                    options.AddRange(GetOptionsFor_ftLayout(o));
                    break;
                case CapabilityType.ftColorMode:
                    options.AddRange(GetOptionsFor_ftColorMode(o));
                    break;
                case CapabilityType.ftPhotoQuality:
                    options.AddRange(GetOptionsFor_ftPhotoQuality(o));
                    break;
                case CapabilityType.ftXrayContrastEnhancement:
                    options.AddRange(GetOptionsFor_ftXrayContrastEnhancement(o));
                    break;
                case CapabilityType.ftBlackOptimizationEx:
                    options.AddRange(GetOptionsFor_ftBlackOptimizationEx(o));
                    break;
                case CapabilityType.ftDuplex:
                    // The two duplex cases are the only ones that receive devMode, because their
                    // shared builder reads the ftDuplexUnit data from it to decide which of the
                    // two features shows an option.
                    options.AddRange(GetOptionsFor_ftDuplex(o, devMode));
                    break;
                case CapabilityType.ftDuplexManual:
                    options.AddRange(GetOptionsFor_ftDuplexManual(o, devMode));
                    break;
                case CapabilityType.ftCollate:
                    options.AddRange(GetOptionsFor_ftCollate(o));
                    break;
                case CapabilityType.ftPaperType:
                    options.AddRange(GetOptionsFor_ftPaperType(o));
                    break;
                case CapabilityType.ftPaperSource:
                    options.AddRange(GetOptionsFor_ftPaperSource(o));
                    break;
                case CapabilityType.ftOutputBin:
                    options.AddRange(GetOptionsFor_ftOutputBin(o));
                    break;
                case CapabilityType.ftPrintOrder:
                    options.AddRange(GetOptionsFor_ftPrintOrder(o));
                    break;
                case CapabilityType.ftStapler:
                    options.AddRange(GetOptionsFor_ftStapler(o));
                    break;
                case CapabilityType.ftPrintMode:
                    options.AddRange(GetOptionsFor_ftPrintMode(o));
                    break;
                case CapabilityType.ftJobAccounting:
                    options.AddRange(GetOptionsFor_ftJobAccounting(o));
                    break;
                case CapabilityType.ftFirstPage:
                    options.AddRange(GetOptionsFor_ftFirstPage(o));
                    break;
                case CapabilityType.ftBookletFinishing:
                    options.AddRange(GetOptionsFor_ftBookletFinishing(o));
                    break;
                case CapabilityType.ftDocumentType:
                    options.AddRange(GetOptionsFor_ftDocumentType(o));
                    break;
                case CapabilityType.ftGrayscaleEnhancement:
                    options.AddRange(GetOptionsFor_ftGrayscaleEnhancement(o));
                    break;
                case CapabilityType.ftFineEdgeTrapping:
                    options.AddRange(GetOptionsFor_ftFineEdgeTrapping(o));
                    break;
                case CapabilityType.ftPatternOptimizer:
                    options.AddRange(GetOptionsFor_ftPatternOptimizer(o));
                    break;
                case CapabilityType.ftAllTextBlack:
                    options.AddRange(GetOptionsFor_ftAllTextBlack(o));
                    break;
                case CapabilityType.ftTonerSave:
                    options.AddRange(GetOptionsFor_ftTonerSave(o));
                    break;
                case CapabilityType.ftSkipBlankPages:
                    options.AddRange(GetOptionsFor_ftSkipBlankPages(o));
                    break;
                case CapabilityType.ftEcoPrintingConfirm:
                    options.AddRange(GetOptionsFor_ftEcoPrintingConfirm(o));
                    break;
                case CapabilityType.ftFineEdge:
                    options.AddRange(GetOptionsFor_ftFineEdge(o));
                    break;
                case CapabilityType.ftFineTrapping:
                    options.AddRange(GetOptionsFor_ftFineTrapping(o));
                    break;
                case CapabilityType.ftRasterCompression:
                    options.AddRange(GetOptionsFor_ftRasterCompression(o));
                    break;
                case CapabilityType.ftDarkenText:
                    options.AddRange(GetOptionsFor_ftDarkenText(o));
                    break;
                case CapabilityType.ftEco:
                    options.AddRange(GetOptionsFor_ftEco(o));
                    break;
                case CapabilityType.ftEcoPreview:
                    options.AddRange(GetOptionsFor_ftEcoPreview(o));
                    break;
                case CapabilityType.ftWaterMark:
                    options.AddRange(GetOptionsFor_ftWaterMark(o));
                    break;
                case CapabilityType.ftPreviewLayout:
                    options.AddRange(GetOptionsFor_ftPreviewLayout(o));
                    break;
                default:
                    // For capability types without a dedicated builder, one FeatureOptionSetInfo
                    // is created for each binding the mapping lists for the type. Each is built
                    // without an allowed-value list, and its value is read out of o by the binding
                    // itself.
                    List<FeatureOptionType> bindings = DataToOptionMapping.GetOptionTypes(type);
                    foreach (FeatureOptionType bind in Helpers.OrEmpty(bindings))
                    {
                        var optMap = Helpers.FindObject(DataToOptionMapping.FeatureOptionBindings, bind);
                        // A binding whose lookup in FeatureOptionBindings returns null is skipped.
                        // If every lookup fails, this branch adds nothing and the method returns
                        // an empty list.
                        if (optMap != null)
                        {
                            var value = optMap.GetValue(o);
                            var opt = new FeatureOptionSetInfo(bind);
                            opt.SetValue(value);
                            options.Add(opt);
                        }
                    }
                    break;
            }

            // This runs once per option, in list order, after every builder has set the value and
            // IsVisible. Anything UpdateOptionState changes therefore lands on top of what the
            // builder set.
            options.ForEach(el => featureService.UpdateOptionState(devMode, el));

            return options;
        }

        #region GetOptionFor...
        private List<FeatureOptionInfo> GetOptionsFor_ftOrientation(object o)
        {
            // Two options can come out of this builder: the orientation itself, plus a rotation
            // option when the service provides a two-entry set.
            List<FeatureOptionInfo> opts = new List<FeatureOptionInfo>(1);
            OrientationData data = (OrientationData)o;

            // Each entry is cast to ushort so it is boxed as ushort; SetValue later compares the
            // boxed current value against these entries.
            IEnumerable<object> set = new List<object> { (ushort)DevModeDef.DMORIENT_PORTRAIT, (ushort)DevModeDef.DMORIENT_LANDSCAPE };
            FeatureOptionSetInfo opt = new FeatureOptionSetInfo(FeatureOptionType.OrientationData_wOrientation, set);
            opt.SetValue(data.wOrientation);
            opts.Add(opt);

            //option for wrotate
            List<Object> fieldItems = service.GetSetForOption(CapabilityType.ftOrientation).Select(el => (Object)el).ToList();
            // The rotate option is added only when GetSetForOption returns exactly two entries.
            // Any other count, including zero, leaves only the orientation option in the list.
            if (fieldItems != null && fieldItems.Count == 2)
            {
                FeatureOptionSetInfo opt2 = new FeatureOptionSetInfo(FeatureOptionType.OrientationData_wRotate, fieldItems);
                opt2.SetValue(data.wRotate);
                opts.Add(opt2);
            }

            return opts;
        }

        private List<FeatureOptionInfo> GetOptionsFor_ftDuplex(object o, FeatureHandlerService.DevMode devMode)
        {
            // Plain duplex; the shared builder adds its option only when the dev mode's
            // ftDuplexUnit value is nonzero.
            return GetOptionsFor_Duplex(o, devMode, CapabilityType.ftDuplex, FeatureOptionType.DuplexData_wDuplex);
        }

        private List<FeatureOptionInfo> GetOptionsFor_ftDuplexManual(object o, FeatureHandlerService.DevMode devMode)
        {
            // Manual duplex; the shared builder adds its option only when the dev mode's
            // ftDuplexUnit value is zero.
            return GetOptionsFor_Duplex(o, devMode, CapabilityType.ftDuplexManual, FeatureOptionType.DuplexManualData_wDuplex);
        }

        private List<FeatureOptionInfo> GetOptionsFor_Duplex(object o, FeatureHandlerService.DevMode devMode, CapabilityType type, FeatureOptionType wDuplex)
        {
            // This flag is true when the dev mode's ftDuplexUnit value, read as ushort, equals 0,
            // and false for any other value.
            bool hasDuplexUnit = (devMode.GetFeatureData<ushort>(CapabilityType.ftDuplexUnit) == 0);

            List<FeatureOptionInfo> opts = new List<FeatureOptionInfo>(2);
            // Both duplex variants store their value in DuplexData, so the same cast serves either
            // capability type.
            DuplexData data = (DuplexData)o;

            // The option is added when the flag matches whether this is the manual variant.
            // Example: with unit value 2, the flag is false; ftDuplex gives false == false and
            // adds the option, while ftDuplexManual gives false == true and returns an empty list.
            // With unit value 0 the results swap. For one dev mode, exactly one of the two
            // features yields an option.
            if (hasDuplexUnit == (type == CapabilityType.ftDuplexManual))
            {
                // The allowed values come from the set for the capability being built, so plain
                // and manual duplex can offer different choices.
                var fieldItemsForduplex = service.GetSetForOption(type).Select(el => (Object)el).ToList();
                var opt = new FeatureOptionSetInfo(wDuplex, fieldItemsForduplex);
                opt.SetValue(data.wDuplex);
                opts.Add(opt);
            }

            return opts;
        }

        private List<FeatureOptionInfo> GetOptionsFor_ftCollate(object o)
        {
            List<FeatureOptionInfo> opts = new List<FeatureOptionInfo>(1);
            // Collate is stored as a bare boxed UInt16, not as a struct, so o must unbox to
            // exactly that type.
            UInt16 data = (UInt16)o;

            // This is a fixed two-entry set, with the TRUE constant listed before FALSE; it does
            // not depend on any service data.
            IEnumerable<object> set = new List<UInt16>{ DevModeDef.DMCOLLATE_TRUE, DevModeDef.DMCOLLATE_FALSE}.Select(el => (Object)el);
            FeatureOptionSetInfo opt = new FeatureOptionSetInfo(FeatureOptionType.Collate, set);
            opt.SetValue(data);
            opts.Add(opt);

            return opts;
        }

        private List<FeatureOptionInfo> GetOptionsFor_ftColorMode(Object o)
        {
            List<FeatureOptionInfo> opts = new List<FeatureOptionInfo>(1);
            ColorModeData data = (ColorModeData)o;

            // This is a fixed on/off set with 1 listed before 0. The same lazy sequence is reused
            // below for the black optimization flag.
            IEnumerable<object> set = new List<UInt16> { 1, 0 }.Select(el => (Object)el);
            FeatureOptionSetInfo opt = new FeatureOptionSetInfo(FeatureOptionType.ColorModeData_wColorMode, set);
            opt.SetValue(data.wColorMode);
            opts.Add(opt);

            FeatureOptionSetInfo opt2;
            // The black optimization option is added only when ctBlackOptimization has VALUE equal
            // to TRUE and ftBlackOptimizationEx does not, compared ignoring case. A missing
            // attribute counts as not TRUE, so a missing first attribute omits the option and a
            // missing second one allows it.
            if (String.Equals(service.GetCapabilityAttribute(CapabilityType.ctBlackOptimization, "VALUE")
                , "TRUE", StringComparison.OrdinalIgnoreCase)
                && !String.Equals(service.GetCapabilityAttribute(CapabilityType.ftBlackOptimizationEx, "VALUE")
                , "TRUE", StringComparison.OrdinalIgnoreCase))
            {
                opt2 = new FeatureOptionSetInfo(FeatureOptionType.ColorModeData_bBlackOptimization, set);
                opt2.SetValue(data.bBlackOptimization);
                opts.Add(opt2);
            }

            return opts;
        }

        private List<FeatureOptionInfo> GetOptionsFor_ftQuality(Object o)
        {
            List<FeatureOptionInfo> opts = new List<FeatureOptionInfo>(1);
            QualityData data = (QualityData)o;

            // The quality levels come from the service for ftQuality, in the order the service
            // returns them.
            List<object> set = service.GetSetForOption(CapabilityType.ftQuality).Select(el => (Object)el).ToList();
            FeatureOptionSetInfo opt = new FeatureOptionSetInfo(FeatureOptionType.QualityData_wQuality, set);
            opt.SetValue(data.wQuality);
            opts.Add(opt);

            // The glossy flag uses its own fixed 1/0 list, assigned to a fresh list object rather
            // than changing the one passed to the quality option.
            set = new List<UInt16> { 1, 0 }.Select(el => (Object)el).ToList();
            FeatureOptionSetInfo opt2 = new FeatureOptionSetInfo(FeatureOptionType.QualityData_bGlossy, set);
            opt2.SetValue(data.bGlossy);
            // The glossy option is always added to the list but is visible only when
            // ctGlossyPrinting is enabled. Code that reads the list therefore always finds it at
            // the second position.
            opt2.IsVisible = featureService.IsCapabilityEnabled(CapabilityType.ctGlossyPrinting);
            opts.Add(opt2);

            return opts;
        }
        private List<FeatureOptionInfo> GetOptionsFor_ftPhotoQuality(Object o)
        {
            List<FeatureOptionInfo> opts = new List<FeatureOptionInfo>(1);
            UInt16 data = (UInt16)o;

            // This follows the single-option pattern used for most UInt16 features: the allowed
            // values come from the service for this capability, and o is set as the current value.
            List<object> set = service.GetSetForOption(CapabilityType.ftPhotoQuality).Select(el => (Object)el).ToList();
            FeatureOptionSetInfo opt = new FeatureOptionSetInfo(FeatureOptionType.PhotoQuality, set);
            opt.SetValue(data);
            opts.Add(opt);

            return opts;
        }

        private List<FeatureOptionInfo> GetOptionsFor_ftXrayContrastEnhancement(Object o)
        {
            List<FeatureOptionInfo> opts = new List<FeatureOptionInfo>(1);
            UInt16 data = (UInt16)o;

            // The same single-option pattern applies, with the allowed set taken from
            // ftXrayContrastEnhancement.
            List<object> set = service.GetSetForOption(CapabilityType.ftXrayContrastEnhancement).Select(el => (Object)el).ToList();
            FeatureOptionSetInfo opt = new FeatureOptionSetInfo(FeatureOptionType.XrayContrastEnhancement, set);
            opt.SetValue(data);
            opts.Add(opt);

            return opts;
        }

        private List<FeatureOptionInfo> GetOptionsFor_ftPaperSize(Object o)
        {
            List<FeatureOptionInfo> opts = new List<FeatureOptionInfo>(1);
            PaperSizeData data = (PaperSizeData)o;

            // The allowed paper sizes start with the service's ftPaperSize set. The feature
            // service's paper sizes and the custom device papers, merged with Union, are then
            // appended, and Distinct removes the repeats.
            List<object> fieldItemsPaperSize = service.GetSetForOption(CapabilityType.ftPaperSize).Select(el => (Object)el).ToList();
            // Combine two sets fieldItemsPaperSize,fieldItemsCustomPaper

            fieldItemsPaperSize.AddRange(featureService.GetPaperSizes().Select(itm => itm.wPaperSize)
                .Union(service.GetCustomDevicePapers().Select(itm => itm.wPaperSize)).Cast<object>());
            // Remove all duplicates
            fieldItemsPaperSize = fieldItemsPaperSize.Distinct().ToList();

            // Example: service set 9, 1; feature-service sizes 1, 5; custom papers 256. The
            // combined list holds 9, 1, 5 and 256. A current size of 300 is not found, so it is
            // appended and index becomes 4.
            int index = fieldItemsPaperSize.FindIndex(w => Object.Equals(w, data.wPaperSize));
            // A current size that none of the sources lists is still appended, so the set always
            // contains the value being shown.
            if (index < 0)
            {
                fieldItemsPaperSize.Add(data.wPaperSize);
                index = fieldItemsPaperSize.Count - 1;
            }

            FeatureOptionSetInfo opt = new FeatureOptionSetInfo(FeatureOptionType.PaperSizeData_wPaperSize, fieldItemsPaperSize);
            // The selected value is the list element at index rather than data.wPaperSize itself,
            // so the option holds an object that its own set contains.
            opt.SetValue(fieldItemsPaperSize[index]);
            opts.Add(opt);

            // Width and length are free values with no allowed set, so they use the base option
            // type.
            FeatureOptionInfo opt2 = new FeatureOptionInfo(FeatureOptionType.PaperSizeData_wPaperWidth);
            opt2.SetValue(data.wPaperWidth);
            opts.Add(opt2);

            FeatureOptionInfo opt3 = new FeatureOptionInfo(FeatureOptionType.PaperSizeData_wPaperLength);
            opt3.SetValue(data.wPaperLength);
            opts.Add(opt3);

            return opts;
        }

        private List<FeatureOptionInfo> GetOptionsFor_ftPaperType(Object o)
        {
            List<FeatureOptionInfo> opts = new List<FeatureOptionInfo>(1);
            UInt16 data = (UInt16)o;

            // The paper types come from the service for ftPaperType.
            List<object> set = service.GetSetForOption(CapabilityType.ftPaperType).Select(el => (Object)el).ToList();

            FeatureOptionSetInfo opt = new FeatureOptionSetInfo(FeatureOptionType.PaperType, set);
            opt.SetValue(data);
            opts.Add(opt);


            return opts;
        }

        private List<FeatureOptionInfo> GetOptionsFor_ftBlackOptimizationEx(Object o)
        {
            List<FeatureOptionInfo> opts = new List<FeatureOptionInfo>(1);
            UInt16 data = (UInt16)o;

            // The extended black optimization values come from the service.
            // GetOptionsFor_ftColorMode shows the older black optimization flag only when this
            // capability's VALUE attribute is not TRUE.
            List<object> set = service.GetSetForOption(CapabilityType.ftBlackOptimizationEx).Select(el => (Object)el).ToList();

            FeatureOptionSetInfo opt = new FeatureOptionSetInfo(FeatureOptionType.BlackOptimizationEx, set);
            opt.SetValue(data);
            opts.Add(opt);


            return opts;
        }

        private List<FeatureOptionInfo> GetOptionsFor_ftPaperSource(Object o)
        {
            List<FeatureOptionInfo> opts = new List<FeatureOptionInfo>(1);
            UInt16 data = (UInt16)o;

            // The paper sources come from the service for ftPaperSource.
            List<object> set = service.GetSetForOption(CapabilityType.ftPaperSource).Select(el => (Object)el).ToList();

            FeatureOptionSetInfo opt = new FeatureOptionSetInfo(FeatureOptionType.PaperSource, set);
            opt.SetValue(data);
            opts.Add(opt);

            return opts;
        }

        private List<FeatureOptionInfo> GetOptionsFor_ftOutputBin(Object o)
        {
            List<FeatureOptionInfo> opts = new List<FeatureOptionInfo>(1);
            UInt16 data = (UInt16)o;

            // The output bins come from the service for ftOutputBin.
            List<object> set = service.GetSetForOption(CapabilityType.ftOutputBin).Select(el => (Object)el).ToList();

            FeatureOptionSetInfo opt = new FeatureOptionSetInfo(FeatureOptionType.OutputBin, set);
            opt.SetValue(data);
            opts.Add(opt);

            return opts;
        }

        private List<FeatureOptionInfo> GetOptionsFor_ftPrintOrder(Object o)
        {
            List<FeatureOptionInfo> opts = new List<FeatureOptionInfo>(1);
            UInt16 data = (UInt16)o;

            // The print orders come from the service for ftPrintOrder.
            List<object> set = service.GetSetForOption(CapabilityType.ftPrintOrder).Select(el => (Object)el).ToList();

            FeatureOptionSetInfo opt = new FeatureOptionSetInfo(FeatureOptionType.PrintOrder, set);
            opt.SetValue(data);
            opts.Add(opt);

            return opts;
        }

        private List<FeatureOptionInfo> GetOptionsFor_ftStapler(Object o)
        {
            List<FeatureOptionInfo> opts = new List<FeatureOptionInfo>(1);
            StaplerData data = (StaplerData)o;

            // The stapler option uses a fixed 1/0 set and reads only wStapler from StaplerData.
            IEnumerable<object> set = new List<UInt16> { 1, 0 }.Select(el => (Object)el);
            FeatureOptionSetInfo opt = new FeatureOptionSetInfo(FeatureOptionType.StaplerData_wStapler, set);
            opt.SetValue(data.wStapler);
            opts.Add(opt);

            return opts;
        }

        private List<FeatureOptionInfo> GetOptionsFor_ftPrintMode(Object o)
        {
            // Print mode expands into nine options: box index, store flag, hold mode, three text
            // fields, confirm flag and date/time.
            List<FeatureOptionInfo> opts = new List<FeatureOptionInfo>(2);
            PrintModeData data = (PrintModeData)o;

            // The mailboxes themselves form the allowed set for the user box option, while the
            // value set on it is data.wUserBoxIndex.
            List<MailBoxData> mBoxes = service.GetMailBoxes();
            FeatureOptionSetInfo opt1 = new FeatureOptionSetInfo(FeatureOptionType.PrintModeData_wUserBoxIndex,
                mBoxes.Cast<Object>());
            //Mergerd with OptionType for StoreMode
            opt1.SetValue(data.wUserBoxIndex);
            // Document box support is assumed unless SUPPORTDOCUMENTBOX is exactly FALSE, ignoring
            // case; a missing attribute therefore counts as supported.
            var support = !String.Equals(service.GetCapabilityAttribute(CapabilityType.ftPrintMode, "SUPPORTDOCUMENTBOX")
                , "FALSE", StringComparison.OrdinalIgnoreCase);
            // The box index option and the bStore option below get opposite visibility, so exactly
            // one of the two is shown for any attribute value.
            opt1.IsVisible = support;
            opts.Add(opt1);

            IEnumerable<object> set = new List<object> { (UInt16)1, (UInt16)0 };
            FeatureOptionInfo opt = new FeatureOptionSetInfo(FeatureOptionType.PrintModeData_bStore, set);
            opt.SetValue(data.bStore);
            opt.IsVisible = !support;
            opts.Add(opt);

            // The hold modes come from the service for ftPrintMode.
            IEnumerable<object> set2 = service.GetSetForOption(CapabilityType.ftPrintMode).Select(el => (Object)el).ToList();
            FeatureOptionSetInfo opt2 = new FeatureOptionSetInfo(FeatureOptionType.PrintModeData_wHoldMode, set2);
            // The current value is boxed as a UInt16, the same type as the entries from
            // GetSetForOption. Boxed values of different integer types never compare equal.
            opt2.SetValue(data.wHoldMode);
            opts.Add(opt2);


            // The user ID, job name and password fields are free text, with no allowed set.
            FeatureOptionTextInfo opt3 = new FeatureOptionTextInfo(FeatureOptionType.PrintModeData_szUserId);
            opt3.SetValue(data.szUserId);
            opts.Add(opt3);


            FeatureOptionTextInfo opt4 = new FeatureOptionTextInfo(FeatureOptionType.PrintModeData_szJobName);
            opt4.SetValue(data.szJobName);
            opts.Add(opt4);


            FeatureOptionTextInfo opt5 = new FeatureOptionTextInfo(FeatureOptionType.PrintModeData_szPassword);
            opt5.SetValue(data.szPassword);
            opts.Add(opt5);

            // The confirm option is visible only when CONFIRMPRINT equals TRUE, ignoring case;
            // when the attribute is missing, the option is still added but hidden.
            var confirm = String.Equals(service.GetCapabilityAttribute(CapabilityType.ftPrintMode, "CONFIRMPRINT")
                , "TRUE", StringComparison.OrdinalIgnoreCase);
            set = new List<object> { (UInt16)1, (UInt16)0 };
            FeatureOptionSetInfo opt6 = new FeatureOptionSetInfo(FeatureOptionType.PrintModeData_wConfirm, set);
            opt6.SetValue(data.wConfirm);
            opt6.IsVisible = confirm;
            opts.Add(opt6);


            // The date/time value is passed through as it is, in a base option with no allowed
            // set.
            FeatureOptionInfo opt7 = new FeatureOptionInfo(FeatureOptionType.PrintModeData_stDateTime);
            opt7.SetValue(data.stDateTime);
            opts.Add(opt7);

            return opts;
        }

        private List<FeatureOptionInfo> GetOptionsFor_ftJobAccounting(Object o)
        {
            // Job accounting yields thirteen options: credentials, confirmation, encryption and
            // permission flags, account type and user ID type.
            List<FeatureOptionInfo> opts = new List<FeatureOptionInfo>(8);
            JobAccountingData data = (JobAccountingData)o;

            // The password and PIN code use the password option type, while the user ID uses the
            // plain text type.
            FeatureOptionPasswordInfo opt0 = new FeatureOptionPasswordInfo(FeatureOptionType.JobAccounting_szPassword);
            opt0.SetValue(data.szPassword);
            opts.Add(opt0);
            FeatureOptionPasswordInfo opt1 = new FeatureOptionPasswordInfo(FeatureOptionType.JobAccounting_szPinCode);
            opt1.SetValue(data.szPinCode);
            opts.Add(opt1);
            FeatureOptionTextInfo opt2 = new FeatureOptionTextInfo(FeatureOptionType.JobAccounting_szUserId);
            opt2.SetValue(data.szUserId);
            opts.Add(opt2);

            // The confirmation set depends on the confirmation type: ctConfirmAndForColorSupport
            // gives 1, 2, 0; ctConfirmForColorOnlySupport gives 2, 0; any other type, ctNotSupport
            // included, gives 1, 0.
            JobAccountingConfirmationType confirmType = featureService.GetJobAccountingConfirmationType();
            List<UInt16> list = confirmType == JobAccountingConfirmationType.ctConfirmAndForColorSupport ? new List<UInt16>(new UInt16[] { 1, 2, 0 }) :
                confirmType == JobAccountingConfirmationType.ctConfirmForColorOnlySupport ? new List<UInt16>(new UInt16[] { 2, 0 }) :
                new List<UInt16>(new UInt16[] { 1, 0 });

            IEnumerable<object> set = list.Select(el => (Object)el);
            FeatureOptionSetInfo opt6 = new FeatureOptionSetInfo(FeatureOptionType.JobAccounting_wConfirm, set);
            opt6.SetValue(data.wConfirm);
            // Only ctNotSupport hides the confirmation option, and even then the option is still
            // added, carrying the 1, 0 set.
            opt6.IsVisible = confirmType != JobAccountingConfirmationType.ctNotSupport;
            opts.Add(opt6);

            // This one yes/no list is shared by four attribute options: wEncryption, wPermission,
            // IdEncryption and PinCodeEncryption.
            IEnumerable<object> yesNoSet = new List<object> { (UInt16)1, (UInt16)0 };

            FeatureOptionSetWithAttributeInfo opt7 = new FeatureOptionSetWithAttributeInfo(FeatureOptionType.JobAccounting_wEncryption, yesNoSet);
            opt7.SetValue(data.wEncryption);
            opts.Add(opt7);

            FeatureOptionSetWithAttributeInfo opt8 = new FeatureOptionSetWithAttributeInfo(FeatureOptionType.JobAccounting_wPermission, yesNoSet);
            opt8.SetValue(data.wPermission);
            opts.Add(opt8);

            //Other fields

            var fieldItems = service.GetSetForOption(CapabilityType.ftJobAccounting).Select(el => (Object)el).ToList();
            // The account types come from the service for ftJobAccounting.
            FeatureOptionSetInfo opt9 = new FeatureOptionSetInfo(FeatureOptionType.JobAccounting_wType, fieldItems);
            opt9.SetValue(data.wType);
            opts.Add(opt9);

            //JobAccounting_wUserIdType
            FeatureOptionInfo opt10 = new FeatureOptionSetInfo(FeatureOptionType.JobAccounting_UserIdType);
            // The user ID type option is created without an allowed-value list and simply carries
            // data.UserIdType.
            opt10.SetValue(data.UserIdType);
            opts.Add(opt10);

            // The second PIN code is masked the same way as the first.
            FeatureOptionPasswordInfo opt11 = new FeatureOptionPasswordInfo(FeatureOptionType.JobAccounting_szPinCode2);
            opt11.SetValue(data.szPinCode2);
            opts.Add(opt11);

            FeatureOptionSetWithAttributeInfo opt12 = new FeatureOptionSetWithAttributeInfo(FeatureOptionType.JobAccounting_IdEncryption, yesNoSet);
            opt12.SetValue(data.IdEncryption);
            opts.Add(opt12);

            FeatureOptionSetWithAttributeInfo opt13 = new FeatureOptionSetWithAttributeInfo(FeatureOptionType.JobAccounting_PinCodeEncryption, yesNoSet);
            opt13.SetValue(data.PinCodeEncryption);
            opts.Add(opt13);
            return opts;
        }

        private List<FeatureOptionInfo> GetOptionsFor_ftDocumentType(Object o)
        {
            List<FeatureOptionInfo> opts = new List<FeatureOptionInfo>(1);
            UInt16 data = (UInt16)o;


            // The document types come from the service; the lazy sequence is passed straight to
            // the option without ToList.
            var fieldItemsForMode = service.GetSetForOption(CapabilityType.ftDocumentType).Select(el => (Object)el);

            FeatureOptionSetInfo opt = new FeatureOptionSetInfo(FeatureOptionType.DocumentType, fieldItemsForMode);
            opt.SetValue(data);
            opts.Add(opt);

            return opts;
        }

        private List<FeatureOptionInfo> GetOptionsFor_ftGrayscaleEnhancement(Object o)
        {
            List<FeatureOptionInfo> opts = new List<FeatureOptionInfo>(1);
            UInt16 data = (UInt16)o;

            // A fixed yes/no set is used here, with 1 listed before 0; the same shape recurs for
            // several boolean-style UInt16 features below.
            IEnumerable<object> yesNoSet = new List<object> { (UInt16)1, (UInt16)0 };

            var opt = new FeatureOptionSetInfo(FeatureOptionType.GrayscaleEnhancement, yesNoSet);
            opt.SetValue(data);
            opts.Add(opt);


            return opts;
        }

        private List<FeatureOptionInfo> GetOptionsFor_ftFineEdgeTrapping(Object o)
        {
            List<FeatureOptionInfo> opts = new List<FeatureOptionInfo>(1);
            UInt16 data = (UInt16)o;

            // This is the same fixed yes/no shape, applied to fine edge trapping.
            IEnumerable<object> yesNoSet = new List<object> { (UInt16)1, (UInt16)0 };

            var opt = new FeatureOptionSetInfo(FeatureOptionType.FineEdgeTrapping, yesNoSet);
            opt.SetValue(data);
            opts.Add(opt);


            return opts;
        }

        private List<FeatureOptionInfo> GetOptionsFor_ftPatternOptimizer(Object o)
        {
            List<FeatureOptionInfo> opts = new List<FeatureOptionInfo>(1);
            UInt16 data = (UInt16)o;

            // This is the same fixed yes/no shape, applied to the pattern optimizer.
            IEnumerable<object> yesNoSet = new List<object> { (UInt16)1, (UInt16)0 };

            var opt = new FeatureOptionSetInfo(FeatureOptionType.PatternOptimizer, yesNoSet);
            opt.SetValue(data);
            opts.Add(opt);


            return opts;
        }

        private List<FeatureOptionInfo> GetOptionsFor_ftAllTextBlack(Object o)
        {
            List<FeatureOptionInfo> opts = new List<FeatureOptionInfo>(1);
            UInt16 data = (UInt16)o;

            // This is the same fixed yes/no shape, applied to the all-text-black feature.
            IEnumerable<object> yesNoSet = new List<object> { (UInt16)1, (UInt16)0 };

            var opt = new FeatureOptionSetInfo(FeatureOptionType.AllTextBlack, yesNoSet);
            opt.SetValue(data);
            opts.Add(opt);


            return opts;
        }

        private List<FeatureOptionInfo> GetOptionsFor_ftTonerSave(Object o)
        {
            List<FeatureOptionInfo> opts = new List<FeatureOptionInfo>(1);
            UInt16 data = (UInt16)o;

            // The toner save levels come from the service rather than a yes/no list.
            // GetOptionsFor_ftEco reuses the same ftTonerSave set for its own toner save option.
            var fieldItemsForMode = service.GetSetForOption(CapabilityType.ftTonerSave).Select(el => (Object)el);

            var opt = new FeatureOptionSetInfo(FeatureOptionType.TonerSave, fieldItemsForMode);
            opt.SetValue(data);
            opts.Add(opt);


            return opts;
        }

        private List<FeatureOptionInfo> GetOptionsFor_ftSkipBlankPages(Object o)
        {
            List<FeatureOptionInfo> opts = new List<FeatureOptionInfo>(1);
            UInt16 data = (UInt16)o;

            // This is the same fixed yes/no shape, applied to skipping blank pages.
            IEnumerable<object> yesNoSet = new List<object> { (UInt16)1, (UInt16)0 };

            var opt = new FeatureOptionSetInfo(FeatureOptionType.SkipBlankPages, yesNoSet);
            opt.SetValue(data);
            opts.Add(opt);


            return opts;
        }

        private List<FeatureOptionInfo> GetOptionsFor_ftEcoPrintingConfirm(Object o)
        {
            List<FeatureOptionInfo> opts = new List<FeatureOptionInfo>(1);
            UInt16 data = (UInt16)o;

            // This is the same fixed yes/no shape, applied to the eco printing confirmation.
            IEnumerable<object> yesNoSet = new List<object> { (UInt16)1, (UInt16)0 };

            var opt = new FeatureOptionSetInfo(FeatureOptionType.EcoPrintingConfirm, yesNoSet);
            opt.SetValue(data);
            opts.Add(opt);


            return opts;
        }

        private List<FeatureOptionInfo> GetOptionsFor_ftFineEdge(Object o)
        {
            List<FeatureOptionInfo> opts = new List<FeatureOptionInfo>(1);
            UInt16 data = (UInt16)o;

            // The fine edge values come from the service for ftFineEdge.
            var fieldItems = service.GetSetForOption(CapabilityType.ftFineEdge).Select(el => (Object)el);

            var opt = new FeatureOptionSetInfo(FeatureOptionType.FineEdge, fieldItems);
            opt.SetValue(data);
            opts.Add(opt);


            return opts;
        }

        private List<FeatureOptionInfo> GetOptionsFor_ftFineTrapping(Object o)
        {
            List<FeatureOptionInfo> opts = new List<FeatureOptionInfo>(1);
            UInt16 data = (UInt16)o;

            // The fine trapping values come from the service for ftFineTrapping.
            var fieldItems = service.GetSetForOption(CapabilityType.ftFineTrapping).Select(el => (Object)el);

            var opt = new FeatureOptionSetInfo(FeatureOptionType.FineTrapping, fieldItems);
            opt.SetValue(data);
            opts.Add(opt);


            return opts;
        }

        private List<FeatureOptionInfo> GetOptionsFor_ftRasterCompression(Object o)
        {
            List<FeatureOptionInfo> opts = new List<FeatureOptionInfo>(1);
            UInt16 data = (UInt16)o;

            // Raster compression offers four fixed values, 0 to 3, in ascending order, independent
            // of any capability attribute.
            IEnumerable<object> set = new List<UInt16> { 0, 1, 2, 3 }.Select(el => (Object)el);

            var opt = new FeatureOptionSetInfo(FeatureOptionType.RasterCompression, set);
            opt.SetValue(data);
            opts.Add(opt);


            return opts;
        }
        /// <summary>
        /// Builds the watermark combo in this order: the default devmode watermark, then the
        /// service's watermarks with duplicates removed, then the current watermark if it matched
        /// none, then the image entry when supported, with the edit entry last. index is fixed
        /// before the two special entries are appended, except for the edit entry, which is
        /// selected where it ends up.
        /// </summary>
        private List<FeatureOptionInfo> GetOptionsFor_ftWaterMark(Object o)
        {
            List<FeatureOptionInfo> opts = new List<FeatureOptionInfo>(1);
            WatermarkData currentData = (WatermarkData)o;

            List<Object> avlWatermarks = new List<Object>();
            // The default dev mode's watermark always comes first in the combo, ahead of the
            // feature service's watermarks.
            WatermarkData fromDm = service.DefaultDevMode.
                GetFeatureData<WatermarkData>(CapabilityType.ftWaterMark);

            avlWatermarks.Add(fromDm);
            avlWatermarks.AddRange(featureService.GetWatermarks().Cast<Object>());
            // Distinct relies on the objects' own Equals, while the search below uses
            // WithourCharsetComparer. Two entries that differ only in charset can therefore both
            // survive here, and the search then stops at the first of them.
            avlWatermarks = avlWatermarks.Distinct().ToList();

            // Each entry is cast to WatermarkData for the comparison, which holds because only
            // watermark data has been added at this point.
            int index = avlWatermarks.FindIndex(w => WatermarkData.WithourCharsetComparer.Equals((WatermarkData)w, currentData));

            if (index < 0)
            {
                // index is the count before anything is appended, so it points at the entry
                // appended next. The current watermark is appended there only when o is not the
                // edit entry; for the edit entry index is set once the list is complete.
                index = avlWatermarks.Count;
                if (!Object.Equals(SpecialConstants.WatermarkCombo_EditItem, o))
                {
                    avlWatermarks.Add(currentData);
                }
            }
            else
            {
                //Re-assign charset from old-one to new one, ie attribute only changed
                var matched = (WatermarkData)avlWatermarks[index];
                matched.wCharset = currentData.wCharset;
                avlWatermarks[index] = matched;
            }


            // The image entry is added only when SUPPORTIMAGE equals "true" ignoring case; a null
            // or missing attribute compares as unequal and adds nothing.
            string supporImage = service.GetCapabilityAttribute(CapabilityType.ftWaterMark, "SUPPORTIMAGE");
            if (String.Compare(supporImage, "true", true) == 0)
            {
                avlWatermarks.Add(SpecialConstants.WatermarkCombo_ImageItem);
            }
            // The edit entry is appended only if it is not already in the list, so it appears once
            // and follows the image entry.
            if (!avlWatermarks.Contains(SpecialConstants.WatermarkCombo_EditItem))
            {
                avlWatermarks.Add(SpecialConstants.WatermarkCombo_EditItem);
            }
            // Example: default plus two watermarks leaves three entries. If o is the edit entry,
            // nothing is appended at index 3, and the list becomes default, w1, w2, image, edit,
            // so index is reset to 4. If o is an unmatched watermark instead, it sits at index 3,
            // with image at 4 and edit at 5.
            if (Object.Equals(SpecialConstants.WatermarkCombo_EditItem, o))
            {
                index = avlWatermarks.IndexOf(SpecialConstants.WatermarkCombo_EditItem);
            }


            var opt = new FeatureOptionSetInfo(FeatureOptionType.WaterMark_szName, avlWatermarks);
            opt.SetValue(avlWatermarks[index]);
            opts.Add(opt);

            // The header/footer button is added only when the feature named for ctHeaderFooter is
            // enabled. Its value is the current header/footer data from the feature service, not
            // anything taken from o.
            if (featureService.IsCapabilityEnabled(featureService.GetFeatureName(CapabilityType.ctHeaderFooter)))
            {
                HeaderFooterData headerFooter = featureService.GetFeatureData_Current<HeaderFooterData>(CapabilityType.ctHeaderFooter);
                var opt2 = new FeatureOptionInfo(FeatureOptionType.FooterHeaderButton);
                opt2.SetValue(headerFooter);
                opts.Add(opt2);
            }

            return opts;
        }

        private List<FeatureOptionInfo> GetOptionsFor_ftDarkenText(Object o)
        {
            List<FeatureOptionInfo> opts = new List<FeatureOptionInfo>(1);
            UInt16 data = (UInt16)o;

            // The darken-text levels come from the service for ftDarkenText.
            var fieldItems = service.GetSetForOption(CapabilityType.ftDarkenText).Select(el => (Object)el);
            FeatureOptionSetInfo opt = new FeatureOptionSetInfo(FeatureOptionType.DarkenText, fieldItems);
            opt.SetValue(data);
            opts.Add(opt);

            return opts;
        }

        private List<FeatureOptionInfo> GetOptionsFor_ftEcoPreview(Object o)
        {
            List<FeatureOptionInfo> opts = new List<FeatureOptionInfo>(1);
            UInt16 data = (UInt16)o;
            // The FPPT attribute picks the second preview value: TRUE, ignoring case, gives the
            // set 0, 2, while anything else, including a missing attribute, gives 0, 1.
            String fppt = service.GetCapabilityAttribute(CapabilityType.ftEcoPreview, "FPPT");

            UInt16 previewType = 1;
            if (String.Equals(fppt, "TRUE", StringComparison.OrdinalIgnoreCase))
            {
                previewType = 2;
            }

            List<UInt16> listItems = new List<UInt16> { 0, previewType };
            IEnumerable<object> set = listItems.Select(el => (Object)el);
            FeatureOptionSetInfo opt = new FeatureOptionSetInfo(FeatureOptionType.EcoPreview, set);
            opt.SetValue(data);
            opts.Add(opt);

            return opts;
        }

        private List<FeatureOptionInfo> GetOptionsFor_ftEco(Object o)
        {
            // Ten options are built from a single EcoPrintingData, covering layout, duplex, n-up,
            // color, blank pages, toner save, password and type.
            List<FeatureOptionInfo> opts = new List<FeatureOptionInfo>(9);
            EcoPrintingData data = (EcoPrintingData)o;

            // ftEco_Layout.wLayoutMode
            IEnumerable<object> set = (new List<UInt16> { 0, 1, 3, 2, 4 }).Select(el => (Object)el);
            FeatureOptionSetInfo opt0 = new FeatureOptionSetInfo(FeatureOptionType.EcoPrintingData_Layout_wLayoutMode, set);
            opt0.SetValue(data.Layout.wLayoutMode);
            opts.Add(opt0);
            // ftEco_Duplex.wDuplex
            set = service.GetSetForOption(CapabilityType.ftDuplex).Select(el => (Object)el);
            FeatureOptionSetInfo opt1 = new FeatureOptionSetInfo(FeatureOptionType.EcoPrintingData_Duplex_wDuplex, set);
            opt1.SetValue(data.Duplex.wDuplex);
            opts.Add(opt1);
            // ftEco_Layout.wNupCount
            set = (new List<UInt16> { 0, 1, 2, 3, 4, 5 }).Select(el => (Object)el);
            FeatureOptionSetInfo opt2 = new FeatureOptionSetInfo(FeatureOptionType.EcoPrintingData_Layout_wNupCount, set);
            opt2.SetValue(data.Layout.wNupCount);
            opts.Add(opt2);
            // ftEco_ftNupBorder.wNupBorder
            set = service.GetSetForOption(CapabilityType.ctNupBorder).Select(el => (Object)el);
            FeatureOptionSetInfo opt3 = new FeatureOptionSetInfo(FeatureOptionType.EcoPrintingData_Layout_wNupBorder, set);
            opt3.SetValue(data.Layout.wNupBorder);
            opts.Add(opt3);
            // ftEco_Layout.wNupLayout
            set = (new List<UInt16> { 0, 4, 2, 3, 1 }).Select(el => (Object)el);
            FeatureOptionSetInfo opt4 = new FeatureOptionSetInfo(FeatureOptionType.EcoPrintingData_Layout_wNupLayout, set);
            opt4.SetValue(data.Layout.wNupLayout);
            opts.Add(opt4);

            // ftEco.wColorMode
            set = (new List<UInt16> { 1, 0 }).Select(el => (Object)el);
            FeatureOptionSetInfo opt5 = new FeatureOptionSetInfo(FeatureOptionType.EcoPrintingData_wColorMode, set);
            opt5.SetValue(data.wColorMode);
            opts.Add(opt5);
            // ftEco.bSkipBlankPages
            set = (new List<UInt16> { 1, 0 }).Select(el => (Object)el);
            FeatureOptionSetInfo opt6 = new FeatureOptionSetInfo(FeatureOptionType.EcoPrintingData_bSkipBlankPages, set);
            opt6.SetValue(data.bSkipBlankPages);
            opts.Add(opt6);
            // ftEco.wTonerSave
            set = service.GetSetForOption(CapabilityType.ftTonerSave).Select(el => (Object)el);
            FeatureOptionSetInfo opt7 = new FeatureOptionSetInfo(FeatureOptionType.EcoPrintingData_wTonerSave, set);
            opt7.SetValue(data.wTonerSave);
            opts.Add(opt7);
            // ftEco.szPassword
            FeatureOptionTextInfo opt8 = new FeatureOptionTextInfo(FeatureOptionType.EcoPrintingData_szPassword);
            opt8.SetValue(data.szPassword);
            opts.Add(opt8);
            // ftEco.wType
            set = (new List<UInt16> { 0, 1, 2 }).Select(el => (Object)el);
            FeatureOptionSetInfo opt9 = new FeatureOptionSetInfo(FeatureOptionType.EcoPrintingData_wType, set);
            opt9.SetValue(data.wType);
            opts.Add(opt9);
            return opts;
        }

        private List<FeatureOptionInfo> GetOptionsFor_ftBookletFinishing(Object o)
        {
            List<FeatureOptionInfo> opts = new List<FeatureOptionInfo>(1);
            UInt16 data = (UInt16)o;

            // The booklet finishing values come from the service for ftBookletFinishing.
            var fieldItems = service.GetSetForOption(CapabilityType.ftBookletFinishing).Select(el => (Object)el);
            FeatureOptionSetInfo opt = new FeatureOptionSetInfo(FeatureOptionType.BookletFinishing, fieldItems);
            opt.SetValue(data);
            opts.Add(opt);

            return opts;
        }

        private List<FeatureOptionInfo> GetOptionsFor_ftFirstPage(Object o)
        {
            List<FeatureOptionInfo> opts = new List<FeatureOptionInfo>(1);
            FirstLastPageData data = (FirstLastPageData)o;

            // The allowed sources come from the ctFirstPageSource capability rather than from
            // ftFirstPage, and only wPaperSource is exposed from FirstLastPageData.
            var fieldItems = service.GetSetForOption(CapabilityType.ctFirstPageSource).Select(el => (Object)el);
            FeatureOptionSetInfo opt = new FeatureOptionSetInfo(FeatureOptionType.FirstLastPage_wPaperSource, fieldItems);
            opt.SetValue(data.wPaperSource);
            opts.Add(opt);

            return opts;
        }
        private List<FeatureOptionInfo> GetOptionsFor_ftScaling(Object o)
        {
            List<FeatureOptionInfo> opts = new List<FeatureOptionInfo>(1);
            ScalingData data = (ScalingData)o;

            // The fit-to-page sizes start from the ftPaperSize set and are then passed through the
            // feature service's scaling filter, whose result replaces the set.
            List<ushort> set = service.GetSetForOption(CapabilityType.ftPaperSize);
            set = featureService.UpdateSetForScalingPaperSize(set);
            List<object> fieldItems = new List<Object>(set.Count);
            fieldItems.AddRange(set.Select(el => (Object)el));

            FeatureOptionSetInfo opt = new FeatureOptionSetInfo(FeatureOptionType.ScalingData_FitPage_wPaperSize, fieldItems);
            opt.SetValue(data.FitPage.wPaperSize);
            opts.Add(opt);

            // Two scaling modes are offered, each cast to ushort so the entries box as ushort.
            List<object> fieldItems2 = new List<object> { (ushort)DevModeDef.ScalingMode.ScalingEnlargeReduce, (ushort)DevModeDef.ScalingMode.ScalingFitToPage };

            FeatureOptionSetInfo opt2 = new FeatureOptionSetInfo(FeatureOptionType.ScalingData_wScalingMode, fieldItems2);
            opt2.SetValue(data.wScalingMode);
            opts.Add(opt2);

            ushort min = (ushort)DevModeDef.ScalePercent.PercentMin;
            // MINRATIO, when present and non-empty, replaces PercentMin and is parsed as base-10
            // UInt16; for example "25" gives a range of 25 to PercentMax. Text that is not a
            // number, or that falls outside the UInt16 range, throws FormatException or
            // OverflowException.
            string minRatio = service.GetCapabilityAttribute(CapabilityType.ftScaling, "MINRATIO");
            if (!String.IsNullOrEmpty(minRatio))
            {
                min = Convert.ToUInt16(minRatio, 10);
            }

            FeatureOptionIntRangeInfo opt3 = new FeatureOptionIntRangeInfo(FeatureOptionType.ScalingData_wERRatio, min, (int)DevModeDef.ScalePercent.PercentMax);
            opt3.SetValue(data.wERRatio);
            opts.Add(opt3);

            return opts;
        }
        private List<FeatureOptionInfo> GetOptionsFor_ftLayout(Object o)
        {
            List<FeatureOptionInfo> opts = new List<FeatureOptionInfo>(1);
            LayoutData data = (LayoutData)o;

            // Duplex being enabled decides whether layout mode 3 is offered, and it is also one of
            // the conditions for booklet.
            bool duplexEnabled = featureService.IsCapabilityEnabled(CapabilityType.ftDuplex);

            // Booklet requires all three conditions: the ctNupBorder PREBOOKLET attribute is not
            // FALSE (a missing attribute passes), duplex is enabled, and ftBookletFinishing is
            // enabled.
            bool boockletEnabled = !String.Equals(service.GetCapabilityAttribute(CapabilityType.ctNupBorder, "PREBOOKLET"),
                "FALSE", StringComparison.OrdinalIgnoreCase) && duplexEnabled;
            boockletEnabled = featureService.IsCapabilityEnabled(CapabilityType.ftBookletFinishing) && boockletEnabled;

            // Layout modes 0, 1 and 2 are always offered, 3 only with duplex, and 4 only with
            // booklet. Since booklet requires duplex, 4 never appears without 3. Example: duplex
            // on and booklet finishing off gives 0, 1, 2, 3.
            List<UInt16> layoutSourceData = new List<UInt16> { 0, 1, 2 };
            if (duplexEnabled)
            {
                layoutSourceData.Add(3);
            }
            if (boockletEnabled)
            {
                layoutSourceData.Add(4);
            }
            var layoutModes = layoutSourceData.Select(el => (Object)el);
            FeatureOptionSetInfo opt = new FeatureOptionSetInfo(FeatureOptionType.LayoutData_wLayoutMode, layoutModes);
            opt.SetValue(data.wLayoutMode);
            opts.Add(opt);

            // One count list serves both the normal and the booklet n-up count options.
            var nupCounts = new List<UInt16> { 0, 1, 2, 3, 4, 5 }.Select(el => (Object)el);
            FeatureOptionSetInfo opt2 = new FeatureOptionSetInfo(FeatureOptionType.LayoutData_wNupCount, nupCounts);
            opt2.SetValue(data.wNupCount);
            opts.Add(opt2);

            FeatureOptionSetInfo opt3 = new FeatureOptionSetInfo(FeatureOptionType.LayoutData_wBookletNupCount, nupCounts);
            opt3.SetValue(data.wBookletNupCount);
            opts.Add(opt3);

            // One layout list, in the order 0, 4, 2, 3, 1, serves both the booklet and the normal
            // n-up layout options.
            var nupLayouts = new List<UInt16> { 0, 4, 2, 3, 1 }.Select(el => (Object)el);
            FeatureOptionSetInfo opt4 = new FeatureOptionSetInfo(FeatureOptionType.LayoutData_wBookletNupLayout, nupLayouts);
            opt4.SetValue(data.wBookletNupLayout);
            opts.Add(opt4);

            FeatureOptionSetInfo opt44 = new FeatureOptionSetInfo(FeatureOptionType.LayoutData_wNupLayout, nupLayouts);
            opt44.SetValue(data.wNupLayout);
            opts.Add(opt44);

            IEnumerable<object> nupBorders = service.GetSetForOption(CapabilityType.ctNupBorder).Select(el => (Object)el);
            FeatureOptionSetInfo opt5 = new FeatureOptionSetInfo(FeatureOptionType.LayoutData_wNupBorder, nupBorders);
            // A single border option serves both modes: it shows wBookletNupBorder when the layout
            // mode is LayoutBooklet and wNupBorder otherwise.
            opt5.SetValue(data.wLayoutMode == (ushort)DevModeDef.LayoutMode.LayoutBooklet ? data.wBookletNupBorder : data.wNupBorder);
            opts.Add(opt5);

            IEnumerable<object> posterCounts = new List<UInt16> { 1, 2, 3 }.Select(el => (Object)el);
            FeatureOptionSetInfo opt6 = new FeatureOptionSetInfo(FeatureOptionType.LayoutData_wPosterCount, posterCounts);
            opt6.SetValue(data.wPosterCount);
            opts.Add(opt6);

            // The poster overlap is a numeric range bounded by the PosterOverlap limits, not a
            // list of values.
            FeatureOptionIntRangeInfo opt61 = new FeatureOptionIntRangeInfo(FeatureOptionType.LayoutData_wPosterOverlap, (int)DevModeDef.PosterOverlap.PosterOverlapMin, (int)DevModeDef.PosterOverlap.PosterOverlapMax);
            opt61.SetValue(data.wPosterOverlap);
            opts.Add(opt61);

            IEnumerable<object> foldMethods = new List<UInt16> { 0, 1 }.Select(el => (Object)el);
            FeatureOptionSetInfo opt7 = new FeatureOptionSetInfo(FeatureOptionType.LayoutData_wFoldMethod, foldMethods);
            opt7.SetValue(data.wFoldMethod);
            opts.Add(opt7);

            // A missing or non-numeric MAXSHEETSPERSET falls back to SheetsPerSetMax.
            string maxSheetsPerSet = service.GetCapabilityAttribute(CapabilityType.ftLayout, "MAXSHEETSPERSET");
            int max = 0;
            if (!Int32.TryParse(maxSheetsPerSet, out max))
            {
                max = (int)DevModeDef.FoldMethodSheetsPerSet.SheetsPerSetMax;
            }
            // The parsed maximum is cast to UInt16. In the default unchecked context this keeps
            // the low 16 bits, so "70000" becomes 4464 and "-1" becomes 65535.
            FeatureOptionIntRangeInfo opt8 = new FeatureOptionIntRangeInfo(FeatureOptionType.LayoutData_wSheetsPerSet, (int)DevModeDef.FoldMethodSheetsPerSet.SheetsPerSetMin, (UInt16)max);
            opt8.SetValue(data.wSheetsPerSet);
            opts.Add(opt8);

            // The measurement unit is a two-value choice, 0 or 1.
            IEnumerable<object> inchUnits = new List<UInt16> { 0, 1 }.Select(el => (Object)el);
            FeatureOptionSetInfo opt9 = new FeatureOptionSetInfo(FeatureOptionType.LayoutData_bInchUnits, inchUnits);
            opt9.SetValue(data.bInchUnits);
            opts.Add(opt9);
            return opts;
        }
        private List<FeatureOptionInfo> GetOptionsFor_ftCopies(Object o)
        {
            List<FeatureOptionInfo> opts = new List<FeatureOptionInfo>(1);
            UInt16 data = (UInt16)o;

            // The MAX attribute caps the copies range; a missing or non-numeric value falls back
            // to CopiesMax, and for example "999" gives CopiesMin to 999. The same UInt16 cast
            // applies here as for sheets per set.
            string maxCopies = service.GetCapabilityAttribute(CapabilityType.ftCopies, "MAX");
            int max = 0;
            if (!Int32.TryParse(maxCopies, out max))
            {
                max = (int)DevModeDef.CopiesCount.CopiesMax;
            }

            FeatureOptionIntRangeInfo opt = new FeatureOptionIntRangeInfo(FeatureOptionType.Copies, (int)DevModeDef.CopiesCount.CopiesMin, (UInt16)max);
            opt.SetValue(data);
            opts.Add(opt);

            return opts;
        }
        private List<FeatureOptionInfo> GetOptionsFor_ftPreviewLayout(Object o)
        {
            List<FeatureOptionInfo> opts = new List<FeatureOptionInfo>(1);
            UInt16 data = (UInt16)o;

            // The preview layout uses a fixed 0/1 set that does not depend on any capability
            // attribute.
            IEnumerable<object> set = new List<UInt16> { 0, 1 }.Select(el => (Object)el);


            FeatureOptionSetInfo opt = new FeatureOptionSetInfo(FeatureOptionType.PreviewLayout, set);
            opt.SetValue(data);
            opts.Add(opt);

            return opts;
        }
        #endregion
    }
}
