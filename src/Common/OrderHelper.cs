/*
 * Converts stored page-order values into keyword strings, and lists the order choices available
 * for a given orientation and nupCountId. GetStringKeyword maps one stored order to its keyword.
 * GetPageOrderStrings builds the option set keyed by order value. Both branch alike: first on
 * nupCountId being zero, then on the two-page count, then on every other count.
 */
using System;
using System.Collections.Generic;

namespace TouchBasedUI.Common
{
    public class OrderHelper
    {
        /// <summary>
        /// Checks run in order: a nupCountId of zero ignores order and uses orientation alone; the
        /// two-page count uses orientation to pick a pair; any other count picks one of four
        /// keywords by order.
        /// </summary>
        public string GetStringKeyword(UInt16 order, UInt16 orient, UInt16 nupCountId)
        {
            string value = null;
            if (nupCountId == 0)
            {
                // Example: an orient equal to DMORIENT_LANDSCAPE gives LeftThenRight, while any
                // other orientation value, not only portrait, gives Down.
                value = !Object.Equals(orient, Convert.ToUInt16(DevModeDef.DMORIENT_LANDSCAPE)) ? "Down" : "LeftThenRight";
            }
            else if (nupCountId == Convert.ToUInt16(DevModeDef.NupCount.Pages2))
            {
                // With two pages, only portrait gives the left/right pair, and every other
                // orientation gives Down or Up; in both pairs only OrderLRD selects the first
                // keyword.
                if (Object.Equals(orient, Convert.ToUInt16(DevModeDef.DMORIENT_PORTRAIT)))
                {
                    value = order == Convert.ToUInt16(DevModeDef.NupOrder.OrderLRD) ? "LeftThenRight" : "RightThenLeft";
                }
                else
                {
                    value = order == Convert.ToUInt16(DevModeDef.NupOrder.OrderLRD) ? "Down" : "Up";
                }
            }
            else if (order == Convert.ToUInt16(DevModeDef.NupOrder.OrderLRD))
            {
                value = "RightThenDown";
            }
            else if (order == Convert.ToUInt16(DevModeDef.NupOrder.OrderTBR))
            {
                value = "DownThenRight";
            }
            else if (order == Convert.ToUInt16(DevModeDef.NupOrder.OrderRLD))
            {
                value = "LeftThenDown";
            }
            else
            {
                // Fallback for any order not matched above, including values outside the four
                // named orders, so the method never returns null.
                value = "DownThenLeft";
            }
            return value;
        }
        /// <summary>
        /// Keys are boxed ushort values, so a lookup must pass a ushort; a boxed int with the same
        /// number does not compare equal and finds no entry.
        /// </summary>
        public Dictionary<object, string> GetPageOrderStrings(UInt16 orient, UInt16 nupCountId)
        {
            var orderPageDictionary = new Dictionary<object, string>();
            if (nupCountId == 0)
            {
                // With nupCountId zero there is a single choice, stored under key 0 with the
                // orientation-based keyword.
                orderPageDictionary.Add(
                    (ushort)0,
                    Object.Equals(orient, Convert.ToUInt16(DevModeDef.DMORIENT_LANDSCAPE)) ? "LeftThenRight" : "Down"
                    );
            }
            else if (nupCountId == (ushort)DevModeDef.NupCount.Pages2)
            {
                if (Object.Equals(orient, Convert.ToUInt16(DevModeDef.DMORIENT_PORTRAIT)))
                {
                    orderPageDictionary.Add(
                        (ushort)DevModeDef.NupOrder.OrderLRD,
                        "LeftThenRight"
                        );
                    orderPageDictionary.Add(
                        (ushort)DevModeDef.NupOrder.OrderRLD,
                        "RightThenLeft"
                        );
                }
                else
                {
                    orderPageDictionary.Add(
                        (ushort)DevModeDef.NupOrder.OrderLRD,
                        "Down"
                        );
                    // GetStringKeyword returns "Up" for any order except OrderLRD; the list offers
                    // it under this one key, so a lookup by another stored order finds no entry.
                    orderPageDictionary.Add(
                        (ushort)DevModeDef.NupOrder.OrderLRU,
                        "Up"
                        );
                }
            }
            else
            {
                // Any count other than zero and two offers the same four orders that
                // GetStringKeyword distinguishes.
                orderPageDictionary.Add(
                    (ushort)DevModeDef.NupOrder.OrderLRD,
                    "RightThenDown"
                    );
                orderPageDictionary.Add(
                    (ushort)DevModeDef.NupOrder.OrderTBR,
                    "DownThenRight"
                    );
                orderPageDictionary.Add(
                    (ushort)DevModeDef.NupOrder.OrderRLD,
                    "LeftThenDown"
                    );
                orderPageDictionary.Add(
                    (ushort)DevModeDef.NupOrder.OrderTBL,
                    "DownThenLeft"
                    );
            }
            return orderPageDictionary;
        }
    }
}
