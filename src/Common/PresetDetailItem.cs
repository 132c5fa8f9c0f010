/*
 * Turns one preset setting, held as a feature type and a boxed value, into display text.
 * LocalizedName picks a label for the type, and LocalizedValue formats the value. Each asks the
 * language service when one was passed to the three-argument constructor, and otherwise falls back
 * to the enum name or ToString. The orientation and N-up count given there are used only to name
 * N-up page orders.
 */
using System;
using System.Linq;

namespace TouchBasedUI.Common
{
    public class PresetDetailItem
    {
        /// <summary>
        /// The boxed runtime type must match what LocalizedValue casts or converts to for the
        /// current Type, for example a ushort for ScalingData_wERRatio.
        /// </summary>
        public object Value;
        public FeatureOptionType Type;

        /// <summary>
        /// These feed OrderHelper only when Type is LayoutData_wNupLayout; both stay 0 after the
        /// parameterless constructor.
        /// </summary>
        private readonly ushort orientValue;
        private readonly ushort nupCountValue;
        /// <summary>
        /// The parameterless constructor leaves this null, which sends both text properties down
        /// their unlocalized paths.
        /// </summary>
        private LangService _langService;
        public PresetDetailItem()
        {
        }

        public PresetDetailItem(LangService langservice, ushort orientValue, ushort nupCountValue)
        {
            _langService = langservice;
            this.orientValue = orientValue;
            this.nupCountValue = nupCountValue;
        }

        public string LocalizedName
        {
            get
            {
                // Without a language service, the enum name serves as the label.
                if (_langService == null)
                {
                    return Type.ToString();
                }

                string result;
                switch (Type)
                {
                    // Paper width and length are looked up by the capability type mapped from Type
                    // plus a fixed key, not through GetLabelText.
                    case FeatureOptionType.PaperSizeData_wPaperWidth:
                    {
                        result = _langService.GetLocalizedMessage(DataToOptionMapping.GetCapabilityType(Type), "Width");
                    }
                        break;
                    case FeatureOptionType.PaperSizeData_wPaperLength:
                    {
                        result = _langService.GetLocalizedMessage(DataToOptionMapping.GetCapabilityType(Type), "Lenght");
                    }
                        break;
                    case FeatureOptionType.OrientationData_wRotate:
                    {
                        result = _langService.GetControlLocalizedString(CapabilityType.ftOrientation, "Rotate");
                    }
                        break;
                    // The fit-to-page paper size is labelled with the scaling mode's label text.
                    case FeatureOptionType.ScalingData_FitPage_wPaperSize:
                    {
                        result = _langService.GetLabelText(FeatureOptionType.ScalingData_wScalingMode);
                    }
                        break;
                    // The header/footer label comes from the watermark feature's checkbox control
                    // description.
                    case FeatureOptionType.FooterHeaderButton:
                        {
                            var waterMarkDescriptor = _langService.GetFetureDescriptor(CapabilityType.ftWaterMark);
                            var waterMarkDesc = waterMarkDescriptor.GetControlDesc("HeaderFooterCheckbox");
                            result = waterMarkDesc.Text;
                            break;
                        }
                    default:
                    {
                        result = _langService.GetLabelText(Type);
                    }
                        break;
                }

                // A null from any lookup is replaced by the enum name, so a missing string still
                // shows something.
                return result ?? Type.ToString();
            }
        }

        public string LocalizedValue
        {
            get
            {
                switch (Type)
                {
                    case FeatureOptionType.LayoutData_wNupLayout:
                        {
                            var helper = new OrderHelper();
                            var orders = helper.GetPageOrderStrings(orientValue, nupCountValue);
                            // Value is matched to a page-order key with object.Equals, so both
                            // must box the same type to match. An order that is no key (the
                            // 2-up "Up" entry stands for every order but OrderLRD) takes the
                            // keyword GetStringKeyword gives it.
                            var description = orders.Where(i => object.Equals(i.Key, Value)).FirstOrDefault().Value
                                              ?? helper.GetStringKeyword(Convert.ToUInt16(Value), orientValue, nupCountValue);
                            // Without a language service, the keyword itself is shown.
                            if (_langService == null)
                            {
                                return description;
                            }
                            // The keyword is translated as an item of the PageOrderCombo control.
                            return _langService.GetItemLocalizedString(DataToOptionMapping.GetCapabilityType(FeatureOptionType.LayoutData_wNupLayout), "PageOrderCombo", description);
                        }
                    case FeatureOptionType.ScalingData_wERRatio:
                        // The unboxing cast only works if Value is a boxed ushort; for example,
                        // 150 gives "150%".
                        return String.Format("{0}{1}", (ushort)Value, "%");
                    case FeatureOptionType.FooterHeaderButton:
                        {
                            // Any Value that is not a HeaderFooterData is treated as header/footer
                            // off.
                            HeaderFooterData data = (Value is HeaderFooterData) ? (HeaderFooterData)Value : new HeaderFooterData() { UseHeaderFooter = 0 };
                            if (_langService == null)
                            {
                                return data.UseHeaderFooter != 0 ? "On" : "Off";
                            }
                            var waterMarkDescriptor = _langService.GetFetureDescriptor(CapabilityType.ftWaterMark);

                            // The On and Off strings are looked up under the watermark feature's
                            // name.
                            if (data.UseHeaderFooter != 0)
                                return _langService.GetLocalizedString(waterMarkDescriptor.Name, "On");
                            else
                                return _langService.GetLocalizedString(waterMarkDescriptor.Name, "Off");
                        }
                    default:
                        // Without a language service, the raw value's ToString is shown, so Value
                        // must not be null here.
                        if (_langService == null)
                        {
                            return Value.ToString();
                        }
                        return _langService.GetStringForValue(Type, Value);
                }
            }
        }
    }
}
