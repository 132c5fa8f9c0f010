/*
 * Declares a managed copy of the Win32 OPENFILENAME structure and a P/Invoke entry to the common
 * open-file dialog, along with two flag constants and a string helper. Callers fill an
 * OpenFileName, pass it to GetOpenFileName and read the chosen path back from the same object.
 */
using System.Linq;
using System.Text;
using System;
using System.Runtime.InteropServices;

namespace TouchBasedUI
{
    public static class LibWrap
    {

        /// <summary>
        /// Sequential layout marshals the fields in declaration order, so their order and types
        /// must match the native structure. CharSet.Auto selects the wide-character form on current
        /// Windows.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
        public class OpenFileName
        {
            /// <summary>
            /// Win32 requires this to hold the marshalled size of the structure before the call,
            /// for example Marshal.SizeOf(typeof(OpenFileName)).
            /// </summary>
            public int structSize = 0;
            public IntPtr dlgOwner = IntPtr.Zero;
            public IntPtr instance = IntPtr.Zero;
            public String filter = null;
            public String customFilter = null;
            public int maxCustFilter = 0;
            public int filterIndex = 0;
            public String file = null;
            public int maxFile = 0;
            public String fileTitle = null;
            public int maxFileTitle = 0;
            public String initialDir = null;
            public String title = null;
            public int flags = 0;
            public short fileOffset = 0;
            public short fileExtension = 0;
            public String defExt = null;
            public IntPtr custData = IntPtr.Zero;
            public IntPtr hook = IntPtr.Zero;
            public String templateName = null;
            public IntPtr reservedPtr = IntPtr.Zero;
            public int reservedInt = 0;
            public int flagsEx = 0;
        }


        /// <summary>
        /// Returns false when the user cancels or the call fails; the object is marshalled both
        /// ways, so results come back in its fields.
        /// </summary>
        [DllImport("Comdlg32.dll", CharSet = CharSet.Auto)]
        public static extern bool GetOpenFileName([In, Out] OpenFileName ofn);

        //#define OFN_FILEMUSTEXIST               0x00001000
        public const int OFN_FILEMUSTEXIST = 0x00001000;
        //#define OFN_PATHMUSTEXIST               0x00000800
        public const int OFN_PATHMUSTEXIST = 0x00000800;

        #region Helpers
        /// <summary>
        /// Walks str from one backslash to the next: it appends the text before each backslash,
        /// then a single backslash, and resumes just past it. When no backslash remains, the tail
        /// is appended and the loop stops. An empty string gives an empty result, and a null one
        /// throws at IndexOf.
        /// </summary>
        public static string ToCSharpFormat(string str)
        {
            var backslash = "\\";
            var result = new StringBuilder();
            bool found = true;
            int startIndex = 0;
            while (found)
            {
                int position = str.IndexOf(backslash, startIndex);
                if (position < 0)
                {
                    found = false;
                    position = str.Length;
                }
                result.Append(str.Substring(startIndex, position - startIndex));
                if (found)
                {
                    result.Append(@"\");
                }
                startIndex = position + backslash.Length;
            }
            return result.ToString();
        }
        #endregion Helpers
    }
}
