// SKELETON (being replaced by issue 7): WPF and Win32 helpers the windows use.
using System;
using System.Collections.Generic;
using System.Windows;

namespace TouchBasedUI.Common
{
    public static class LocalizedExtension
    {
        public static LangService GetLangService(this DependencyObject obj) { throw new NotImplementedException(); }
        public static void SetLangService(this DependencyObject obj, LangService value) { throw new NotImplementedException(); }
    }

    public static class WpfHelper
    {
        public static IEnumerable<T> FindVisualChildren<T>(DependencyObject parent) where T : DependencyObject { throw new NotImplementedException(); }
        public static T GetVisualAncestorOfType<T>(DependencyObject child) where T : DependencyObject { throw new NotImplementedException(); }
    }

    public static class WindowHelper
    {
        public static bool ShowWindow(IntPtr hwnd, WindowShowStyle style) { throw new NotImplementedException(); }
    }

    public static class MonitorHelper
    {
        public static Rect GetMonitorScreenBoundsFromWindow(IntPtr hwnd) { throw new NotImplementedException(); }
    }
}
