using System;
using System.Globalization;
using System.IO;

namespace TouchBasedUI.Common
{
    public partial class BaseApplication
    {
        /// <summary>
        /// What the command line hands the program: the printer, the settings file the print
        /// ticket is read from and written to, and the flags of the caller. It carries the result
        /// back (IsOK) and tells the main window where the caller's splash window stood.
        /// </summary>
        public class StartupContext
        {
            #region Command-line flags

            /// <summary>Pre-start without a user: the window opens off screen and closes once rendered.</summary>
            public const string SpeedLauncherFlag = "-speedlauncher";

            /// <summary>Followed by the caller's splash window handle (decimal); the window opens where the splash stood.</summary>
            public const string SplashFlag = "-splash";

            /// <summary>Followed by the folder where the driver keeps what it stores.</summary>
            public const string StoreFlag = "-store";

            /// <summary>Synchronous load for profiling; MainWindow reads it from the command line itself.</summary>
            public const string ProfileFlag = "-profile";

            #endregion

            public string PrinterName { get; set; }
            public string SettingsFile { get; set; }
            public string StoreFolder { get; set; }
            public bool IsSpeedLauncherMode { get; set; }
            public bool StartedWithSplashWindow { get; set; }

            /// <summary>
            /// The caller's splash window, or zero when none was named.
            /// </summary>
            public IntPtr SplashWindow { get; set; }

            /// <summary>
            /// Set by OK after the settings were written; BaseApplication turns it into the exit code.
            /// </summary>
            public bool IsOK { get; set; }

            public event Action<WINDOWPLACEMENT> OnSyncWithSplashWindow;

            /// <summary>
            /// Parses "printer settingsFile [-speedlauncher] [-splash hwnd] [-store folder]
            /// [-profile]". Flags may stand anywhere. Without -store the driver keeps its files in
            /// the settings file's folder. A missing or extra argument, an unknown flag or a flag
            /// without its value throws ArgumentException.
            /// </summary>
            public static StartupContext Parse(string[] args)
            {
                var context = new StartupContext();
                int positional = 0;
                for (int i = 0; i < args.Length; i++)
                {
                    string arg = args[i];
                    switch (arg)
                    {
                        case SpeedLauncherFlag:
                            context.IsSpeedLauncherMode = true;
                            break;
                        case SplashFlag:
                            long handle;
                            if (!long.TryParse(ValueOf(args, ref i), NumberStyles.None, CultureInfo.InvariantCulture, out handle))
                                throw new ArgumentException("The splash window handle must be a decimal number: " + args[i]);
                            context.SplashWindow = new IntPtr(handle);
                            context.StartedWithSplashWindow = true;
                            break;
                        case StoreFlag:
                            context.StoreFolder = ValueOf(args, ref i);
                            break;
                        case ProfileFlag:
                            break;
                        default:
                            if (arg.StartsWith("-", StringComparison.Ordinal))
                                throw new ArgumentException("Unknown flag: " + arg);
                            if (positional == 0)
                                context.PrinterName = arg;
                            else if (positional == 1)
                                context.SettingsFile = arg;
                            else
                                throw new ArgumentException("Unexpected argument: " + arg);
                            positional++;
                            break;
                    }
                }

                if (positional < 2)
                    throw new ArgumentException("Usage: TouchBasedUI <printer name> <settings file> [" + SpeedLauncherFlag
                        + "] [" + SplashFlag + " <hwnd>] [" + StoreFlag + " <folder>] [" + ProfileFlag + "]");

                if (context.StoreFolder == null)
                    context.StoreFolder = Path.GetDirectoryName(Path.GetFullPath(context.SettingsFile));

                return context;
            }

            private static string ValueOf(string[] args, ref int i)
            {
                if (i + 1 >= args.Length)
                    throw new ArgumentException(args[i] + " needs a value");
                return args[++i];
            }

            /// <summary>
            /// Hands the splash window's placement to the window (TouchWindow moves onto it).
            /// </summary>
            internal void SyncWithSplashWindow(WINDOWPLACEMENT placement)
            {
                var handler = OnSyncWithSplashWindow;
                if (handler != null)
                    handler(placement);
            }
        }
    }
}
