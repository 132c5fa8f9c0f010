// SKELETON (being replaced by issues 5 and 7): what the command line hands the program.
using System;

namespace TouchBasedUI.Common
{
    public partial class BaseApplication
    {
        public class StartupContext
        {
            public string PrinterName { get; set; }
            public string SettingsFile { get; set; }
            public string StoreFolder { get; set; }
            public bool IsSpeedLauncherMode { get; set; }
            public bool StartedWithSplashWindow { get; set; }
            public bool IsOK { get; set; }
            public event Action<WINDOWPLACEMENT> OnSyncWithSplashWindow;
        }
    }
}
