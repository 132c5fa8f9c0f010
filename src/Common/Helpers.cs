using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace TouchBasedUI.Common
{
    /// <summary>
    /// Small helpers, called both as Helpers.X(a, ...) and as extension methods a.X(...).
    /// </summary>
    public static class Helpers
    {
        public static bool IsNullOrEmpty(this string s)
        {
            return string.IsNullOrEmpty(s);
        }

        public static bool IsNullOrWhiteSpace(this string s)
        {
            return string.IsNullOrWhiteSpace(s);
        }

        /// <summary>
        /// Option values are boxed ushort while callers compare them with enum members, so two
        /// integral values (enums included) are equal when their numbers are; anything else
        /// compares as object.Equals.
        /// </summary>
        public static new bool Equals(object a, object b)
        {
            if (IsIntegral(a) && IsIntegral(b))
            {
                return ToNumber(a) == ToNumber(b);
            }
            return object.Equals(a, b);
        }

        private static bool IsIntegral(object o)
        {
            if (o == null)
            {
                return false;
            }
            switch (Type.GetTypeCode(o.GetType()))
            {
                case TypeCode.SByte:
                case TypeCode.Byte:
                case TypeCode.Int16:
                case TypeCode.UInt16:
                case TypeCode.Int32:
                case TypeCode.UInt32:
                case TypeCode.Int64:
                    return true;
                default:
                    return false;
            }
        }

        private static long ToNumber(object o)
        {
            return o is Enum ? Convert.ToInt64(Convert.ChangeType(o, Enum.GetUnderlyingType(o.GetType()))) : Convert.ToInt64(o);
        }

        public static T As<T>(this object o) where T : class
        {
            return o as T;
        }

        public static T? AsNullable<T>(this object o) where T : struct
        {
            return o is T ? (T?)o : null;
        }

        /// <summary>
        /// Calls func on obj, or gives default when obj is null.
        /// </summary>
        public static TResult Safely<T, TResult>(this T obj, Func<T, TResult> func) where T : class
        {
            return obj == null ? default(TResult) : func(obj);
        }

        public static void Safely<T>(this T obj, Action<T> action) where T : class
        {
            if (obj != null)
            {
                action(obj);
            }
        }

        /// <summary>
        /// The value of key, or null when the dictionary or the key is missing.
        /// </summary>
        public static TValue FindObject<TKey, TValue>(this IDictionary<TKey, TValue> dict, TKey key) where TValue : class
        {
            TValue value;
            return dict != null && key != null && dict.TryGetValue(key, out value) ? value : null;
        }

        public static TValue? FindValue<TKey, TValue>(this IDictionary<TKey, TValue> dict, TKey key) where TValue : struct
        {
            TValue value;
            return dict != null && key != null && dict.TryGetValue(key, out value) ? (TValue?)value : null;
        }

        public static void AddRange<TKey, TValue>(this IDictionary<TKey, TValue> target, IDictionary<TKey, TValue> source)
        {
            foreach (var pair in source)
            {
                target[pair.Key] = pair.Value;
            }
        }

        public static IEnumerable<T> OrEmpty<T>(this IEnumerable<T> source)
        {
            return source ?? Enumerable.Empty<T>();
        }

        /// <summary>
        /// Position of the first item that matches, or null.
        /// </summary>
        public static int? IndexOf<T>(this IEnumerable<T> source, Func<T, bool> predicate)
        {
            int index = 0;
            foreach (var item in source)
            {
                if (predicate(item))
                {
                    return index;
                }
                index++;
            }
            return null;
        }

        /// <summary>
        /// Same items in the same order.
        /// </summary>
        public static bool IsCollectionsEquals<T>(IEnumerable<T> a, IEnumerable<T> b)
        {
            return a != null && b != null && a.SequenceEqual(b);
        }

        /// <summary>
        /// Turns the driver's C format into a .NET one: each cFormat ("%d", "%s") becomes the next
        /// placeholder {0}, {1}, ... with replacement as its format ("{0:#0}").
        /// </summary>
        public static string ToCSharpFormat(this string format, string cFormat, string replacement)
        {
            if (format == null)
            {
                return null;
            }
            var parts = format.Replace("{", "{{").Replace("}", "}}").Split(new[] { cFormat }, StringSplitOptions.None);
            var result = new System.Text.StringBuilder(parts[0]);
            for (int i = 1; i < parts.Length; i++)
            {
                result.Append('{').Append(i - 1).Append(replacement).Append('}').Append(parts[i]);
            }
            return result.ToString();
        }

        /// <summary>
        /// The link time written in the PE header of the file (seconds since 1970, UTC).
        /// </summary>
        public static DateTime RetrieveLinkerTimestamp(string filePath)
        {
            const int peHeaderOffset = 60;
            const int linkerTimestampOffset = 8;
            var buffer = new byte[2048];
            using (var stream = new FileStream(filePath, FileMode.Open, FileAccess.Read))
            {
                stream.ReadAtLeast(buffer, buffer.Length, false);
            }
            int peHeader = BitConverter.ToInt32(buffer, peHeaderOffset);
            int secondsSince1970 = BitConverter.ToInt32(buffer, peHeader + linkerTimestampOffset);
            return DateTimeOffset.FromUnixTimeSeconds(secondsSince1970).LocalDateTime;
        }
    }

    /// <summary>
    /// Marker items that the lists put beside the driver's values.
    /// </summary>
    public static class SpecialConstants
    {
        /// <summary>
        /// The "Edit..." entry of the paper size list.
        /// </summary>
        public static readonly PaperSizeData PaperSizeCombo_EditItem = new PaperSizeData { szFormName = "EditItem" };

        /// <summary>
        /// User paper sizes take the ids above this one.
        /// </summary>
        public static readonly int CustomPaperSize = DevModeDef.DMPAPER_QUAVILOR;

        /// <summary>
        /// The "None" entry of the fit-to-page list (enlarge or reduce instead).
        /// </summary>
        public static readonly object MinusOne = -1;

        /// <summary>
        /// The "Edit..." and "Add image..." entries of the watermark list, compared by reference.
        /// The edit entry holds a type no watermark has, so it never equals a real one; the image
        /// entry is the empty image watermark the popup starts from (type 5 is an image), with
        /// empty texts as the driver gives them back.
        /// </summary>
        public static readonly object WatermarkCombo_EditItem = new WatermarkData { wType = ushort.MaxValue };
        public static readonly object WatermarkCombo_ImageItem = new WatermarkData { wType = (ushort)DevModeDef.WatermarkType.WatermarkImage, szText = string.Empty, szName = string.Empty, szFaceName = string.Empty };

        /// <summary>
        /// Separates the domain from the user name in a user ID ("domain\user").
        /// </summary>
        public static readonly string DomainDelimeter = "\\";
    }
}
