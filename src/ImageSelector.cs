/*
 * Maps a feature option type and a choice key to the pack URI of an icon resource, with one method
 * for list icons and one for details icons. Each method switches on the option type and then
 * compares the key with device-mode constants. Option types without a case return null. Both
 * methods share a helper that formats border-style icon paths for N-up layouts.
 */
using System;
using System.Collections.Generic;
using TouchBasedUI.Common;

namespace TouchBasedUI
{
    public static class ImageSelector
    {
        /// <summary>
        /// Fills the template's placeholder with a style name. Border values without a case return
        /// null, which both public methods pass straight back to their callers.
        /// </summary>
        private static string GetImagePathForNupBorder(DevModeDef.NupBorder border)
        {
            var template = "pack://application:,,,/TouchBasedUI;component/Res/List/img_line_{0}.png";
            switch (border)
            {
                case DevModeDef.NupBorder.BorderDashedLine:
                    return string.Format(template, "dashed");
                case DevModeDef.NupBorder.BorderDottedLine:
                    return string.Format(template, "dotted");
                case DevModeDef.NupBorder.BorderChainLine:
                    return string.Format(template, "chain");
                case DevModeDef.NupBorder.BorderChainDblDottedLine:
                    return string.Format(template, "chain_double");
                case DevModeDef.NupBorder.Border3DLine:
                    return string.Format(template, "3d");
                case DevModeDef.NupBorder.BorderDblSolidLine:
                    return string.Format(template, "double_solid");
                case DevModeDef.NupBorder.BorderCropMarks:
                    return string.Format(template, "crop_marks");
                case DevModeDef.NupBorder.BorderCornerMarks:
                    return string.Format(template, "corner_marks");
                case DevModeDef.NupBorder.BorderSolidLine:
                    return string.Format(template, "solid");
                default:
                    return null;
            }
        }

        /// <summary>
        /// Only orientation, the two duplex types and the N-up border type produce a path; for
        /// every other type, including the color mode types, the result is null. Duplex keys must
        /// be boxed UInt16 to match a named case.
        /// </summary>
        public static string GetImagePathForOption(FeatureOptionType type, object key)
        {
            string result = null;

            switch (type)
            {
                case FeatureOptionType.OrientationData_wOrientation:
                    // Convert.ToInt32 accepts any numeric key type; landscape gets one icon and
                    // every other value the other.
                    if (Convert.ToInt32(key) == DevModeDef.DMORIENT_LANDSCAPE)
                    {
                        result = "pack://application:,,,/TouchBasedUI;component/Res/List/list_ot_ic_p.png";
                    }
                    else
                    {
                        result = "pack://application:,,,/TouchBasedUI;component/Res/List/list_ot_ic_n.png";
                    }
                    break;
                // Both duplex types share one icon set and no orientation is taken into account,
                // so these paths equal the portrait list icons used by DuplexImageSource.
                case FeatureOptionType.DuplexData_wDuplex:
                case FeatureOptionType.DuplexManualData_wDuplex:
                    {
                        if (Equals(key, Convert.ToUInt16(DevModeDef.DuplexMode.DuplexPrinter)))
                        {
                            result = "pack://application:,,,/TouchBasedUI;component/Res/List/list_ds_ic_1.png";
                        }
                        else if (Equals(key, Convert.ToUInt16(DevModeDef.DuplexMode.DuplexLongEdge)))
                        {
                            result = "pack://application:,,,/TouchBasedUI;component/Res/List/list_ds_ic_3.png";
                        }
                        else if (Equals(key, Convert.ToUInt16(DevModeDef.DuplexMode.DuplexShortEdge)))
                        {
                            result = "pack://application:,,,/TouchBasedUI;component/Res/List/list_ds_ic_4.png";
                        }
                        else
                        {
                            result = "pack://application:,,,/TouchBasedUI;component/Res/List/list_ds_ic_2.png";
                        }
                    }
                    break;
                case FeatureOptionType.LayoutData_wNupBorder:
                    {
                        // Convert.ToUInt16 throws OverflowException for keys outside 0 to 65535.
                        // The cast accepts any number, and values with no case in the helper
                        // return null.
                        result = GetImagePathForNupBorder((DevModeDef.NupBorder)(Convert.ToUInt16(key)));
                    }
                    break;
            }
            return result;
        }

        /// <summary>
        /// Returns details-folder icons for the color mode, duplex and N-up border types; every
        /// other type gets null.
        /// </summary>
        public static string GetDetailsImagePathForOption(FeatureOptionType type, object key)
        {
            string result = null;

            switch (type)
            {
                case FeatureOptionType.EcoPrintingData_wColorMode:
                case FeatureOptionType.ColorModeData_wColorMode:
                    {
                        // Any key that is not a boxed UInt16 equal to the Color constant gets the
                        // second icon, including keys boxed as other numeric types.
                        if (Equals(key, Convert.ToUInt16(DevModeDef.ColorMode.Color)))
                        {
                            result = "pack://application:,,,/TouchBasedUI;component/Res/Details/det_set_colormode_color_ic.png";
                        }
                        else
                        {
                            result = "pack://application:,,,/TouchBasedUI;component/Res/Details/det_set_colormode_black_ic.png";
                        }
                    }
                    break;
                case FeatureOptionType.DuplexData_wDuplex:
                case FeatureOptionType.DuplexManualData_wDuplex:
                // The eco-printing duplex type shares the same details icons as the two regular
                // duplex types.
                case FeatureOptionType.EcoPrintingData_Duplex_wDuplex:
                {
                    if (Equals(key, Convert.ToUInt16(DevModeDef.DuplexMode.DuplexPrinter)))
                        {
                            result = "pack://application:,,,/TouchBasedUI;component/Res/Details/det_set_duplex_printer_ic.png";
                        }
                        else if (Equals(key, Convert.ToUInt16(DevModeDef.DuplexMode.DuplexLongEdge)))
                        {
                            result = "pack://application:,,,/TouchBasedUI;component/Res/Details/det_set_duplex_long_ic.png";
                        }
                        else if (Equals(key, Convert.ToUInt16(DevModeDef.DuplexMode.DuplexShortEdge)))
                        {
                            result = "pack://application:,,,/TouchBasedUI;component/Res/Details/det_set_duplex_short_ic.png";
                        }
                        else
                        {
                            result = "pack://application:,,,/TouchBasedUI;component/Res/Details/det_set_duplex_none_ic.png";
                        }
                    }
                    break;
                case FeatureOptionType.EcoPrintingData_Layout_wNupBorder:
                    {
                        // The helper has only one template, so details N-up border icons come from
                        // the same list-folder images as in GetImagePathForOption.
                        result = GetImagePathForNupBorder((DevModeDef.NupBorder)(Convert.ToUInt16(key)));
                    }
                    break;
            }
            return result;
        }
    }
}
