// SKELETON (being replaced by issue 7): the Win32 layouts the windows exchange with the host.
namespace TouchBasedUI.Common
{
    public enum WindowShowStyle : uint { Hide = 0, ShowNormal = 1, ShowMinimized = 2, Minimize = 6 }

    public struct POINT { public int x; public int y; }

    public struct RECT
    {
        public int left; public int top; public int right; public int bottom;
        public RECT(int left, int top, int width, int height) { this.left = left; this.top = top; this.right = left + width; this.bottom = top + height; }
    }

    public struct WINDOWPLACEMENT
    {
        public int length; public int flags; public WindowShowStyle showCmd;
        public POINT ptMinPosition; public POINT ptMaxPosition; public RECT rcNormalPosition;
    }
}
