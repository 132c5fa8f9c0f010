using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Media;

namespace TouchBasedUI.Common
{
    /// <summary>
    /// The language service of a window, as an inherited attached property: set it on a window
    /// and every element inside reads it with GetLangService.
    /// </summary>
    public static class LocalizedExtension
    {
        public static readonly DependencyProperty LangServiceProperty =
            DependencyProperty.RegisterAttached("LangService", typeof(LangService), typeof(LocalizedExtension),
                new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.Inherits));

        public static LangService GetLangService(this DependencyObject obj)
        {
            return (LangService)obj.GetValue(LangServiceProperty);
        }

        public static void SetLangService(this DependencyObject obj, LangService value)
        {
            obj.SetValue(LangServiceProperty, value);
        }
    }

    public static class WpfHelper
    {
        /// <summary>
        /// Every visual descendant of type T, depth first (the parent itself excluded).
        /// </summary>
        public static IEnumerable<T> FindVisualChildren<T>(DependencyObject parent) where T : DependencyObject
        {
            if (parent == null)
                yield break;

            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(parent); i++)
            {
                var child = VisualTreeHelper.GetChild(parent, i);
                var typed = child as T;
                if (typed != null)
                    yield return typed;

                foreach (var descendant in FindVisualChildren<T>(child))
                    yield return descendant;
            }
        }

        /// <summary>
        /// The nearest visual ancestor of type T (the child itself included), or null.
        /// </summary>
        public static T GetVisualAncestorOfType<T>(DependencyObject child) where T : DependencyObject
        {
            while (child != null && !(child is T))
                child = VisualTreeHelper.GetParent(child);
            return (T)child;
        }
    }

    public static class WindowHelper
    {
        [DllImport("user32.dll", EntryPoint = "ShowWindow")]
        [return: MarshalAs(UnmanagedType.Bool)]
        private static extern bool NativeShowWindow(IntPtr hWnd, int nCmdShow);

        public static bool ShowWindow(IntPtr hwnd, WindowShowStyle style)
        {
            return NativeShowWindow(hwnd, (int)style);
        }
    }

    public static class MonitorHelper
    {
        private const int MONITOR_DEFAULTTONEAREST = 2;

        [StructLayout(LayoutKind.Sequential)]
        private struct MONITORINFO
        {
            public int cbSize;
            public RECT rcMonitor;
            public RECT rcWork;
            public int dwFlags;
        }

        [DllImport("user32.dll")]
        private static extern IntPtr MonitorFromWindow(IntPtr hwnd, int dwFlags);

        [DllImport("user32.dll")]
        [return: MarshalAs(UnmanagedType.Bool)]
        private static extern bool GetMonitorInfo(IntPtr hMonitor, ref MONITORINFO lpmi);

        /// <summary>
        /// The bounds of the monitor nearest to the window, in device pixels; Rect.Empty when
        /// Windows gives none.
        /// </summary>
        public static Rect GetMonitorScreenBoundsFromWindow(IntPtr hwnd)
        {
            var info = new MONITORINFO { cbSize = Marshal.SizeOf(typeof(MONITORINFO)) };
            IntPtr monitor = MonitorFromWindow(hwnd, MONITOR_DEFAULTTONEAREST);
            if (monitor == IntPtr.Zero || !GetMonitorInfo(monitor, ref info))
                return Rect.Empty;

            var r = info.rcMonitor;
            return new Rect(r.left, r.top, r.right - r.left, r.bottom - r.top);
        }
    }
}
