using System.Runtime.InteropServices;

namespace TouchBasedUI.Common
{
    /// <summary>
    /// The Win32 SW_* show commands (ShowWindow, WINDOWPLACEMENT.showCmd).
    /// </summary>
    public enum WindowShowStyle : uint
    {
        ShowMinimized = 2,
        Minimize = 6
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct POINT
    {
        public int x;
        public int y;
    }

    /// <summary>
    /// The Win32 RECT (edges). The constructor takes a position and a size, as the preview
    /// renderers' callers pass them.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct RECT
    {
        public int left;
        public int top;
        public int right;
        public int bottom;

        public RECT(int left, int top, int width, int height)
        {
            this.left = left;
            this.top = top;
            this.right = left + width;
            this.bottom = top + height;
        }
    }

    /// <summary>
    /// The Win32 WINDOWPLACEMENT that GetWindowPlacement fills; positions are in device pixels.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct WINDOWPLACEMENT
    {
        public int length;
        public int flags;
        public WindowShowStyle showCmd;
        public POINT ptMinPosition;
        public POINT ptMaxPosition;
        public RECT rcNormalPosition;
    }
}
