// Stand-in for the host programs that FeatureService hands work to: the help viewer, the driver's
// legacy (classic) preferences UI, the smart-panel status program, the driver's preview renderer
// behind the watermark and header/footer previews, and the fonts installed in Windows. None of
// them can be had here; each call is noted in LastRequest, and the renderer only paints the page.
using System;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;

namespace TouchBasedUI.Common
{
    internal static class HostPrograms
    {
        /// <summary>
        /// What the last call asked the host for.
        /// </summary>
        public static string LastRequest { get; private set; }

        /// <summary>
        /// Opens the help file at the topic, in a viewer owned by the owner window.
        /// </summary>
        public static void ShowHelp(object owner, string helpFile, string topic)
        {
            LastRequest = string.Format("help {0} {1}", helpFile, topic);
        }

        /// <summary>
        /// Hands the printer's settings over to the driver's classic preferences UI.
        /// </summary>
        public static void ShowLegacyUI(object owner, string printerName, string settingsFile)
        {
            LastRequest = string.Format("legacy {0} {1}", printerName, settingsFile);
        }

        public static bool IsInstalled(string program)
        {
            return !string.IsNullOrEmpty(program) && File.Exists(program);
        }

        public static void Start(string program, string printerName)
        {
            LastRequest = string.Format("start {0} {1}", program, printerName);
        }

        /// <summary>
        /// Renders the preview of a watermark or header/footer into a Bgra32 buffer of width x
        /// height pixels: here only the page area is painted white.
        /// </summary>
        public static void DrawPreview(object data, int width, int height, double qualityFactor, RECT drawArea, IntPtr buffer)
        {
            LastRequest = string.Format("draw {0}", data);
            for (int y = Math.Max(drawArea.top, 0); y < Math.Min(drawArea.bottom, height); y++)
            {
                for (int x = Math.Max(drawArea.left, 0); x < Math.Min(drawArea.right, width); x++)
                {
                    Marshal.WriteInt32(buffer, (y * width + x) * 4, unchecked((int)0xFFFFFFFF));
                }
            }
        }

        /// <summary>
        /// The installed font families on Windows; elsewhere (the tests) the names of the files in
        /// the system's font folder.
        /// </summary>
        public static string[] GetFontNames()
        {
#if WINDOWS
            return System.Windows.Media.Fonts.SystemFontFamilies.Select(family => family.Source).Distinct().OrderBy(name => name).ToArray();
#else
            string folder = Environment.GetFolderPath(Environment.SpecialFolder.Fonts);
            if (string.IsNullOrEmpty(folder) || !Directory.Exists(folder))
            {
                return new string[0];
            }
            return Directory.GetFiles(folder).Select(Path.GetFileNameWithoutExtension).Distinct().OrderBy(name => name).ToArray();
#endif
        }
    }
}
