using System;
using System.Runtime.InteropServices;
using System.Windows;

namespace TouchBasedUI.Common
{
    /// <summary>
    /// The application the printer driver starts: it reads the command line, loads the theme of
    /// the program's assembly, opens the one main window, moves it onto the caller's splash window
    /// and returns the user's answer as the exit code: 0 after OK, 1 otherwise (cancel, close or
    /// error).
    /// </summary>
    public abstract partial class BaseApplication : Application
    {
        /// <summary>
        /// The theme every window uses, inside the assembly of the derived application.
        /// </summary>
        private const string ThemeFile = "Styles/Theme.xaml";

        private readonly StartupContext startupContext;

        [DllImport("user32.dll")]
        [return: MarshalAs(UnmanagedType.Bool)]
        private static extern bool GetWindowPlacement(IntPtr hWnd, ref WINDOWPLACEMENT lpwndpl);

        /// <summary>
        /// A wrong command line leaves the context null: the reason goes to standard error and
        /// OnStartup ends the program with exit code 1.
        /// </summary>
        protected BaseApplication(string[] args)
        {
            try
            {
                startupContext = StartupContext.Parse(args);
            }
            catch (ArgumentException ex)
            {
                Console.Error.WriteLine(ex.Message);
            }

            string path = "/" + GetType().Assembly.GetName().Name + ";component/" + ThemeFile;
            Resources.MergedDictionaries.Add(new ResourceDictionary { Source = new Uri(path, UriKind.Relative) });
        }

        /// <summary>
        /// Builds the main window. It is called once per process.
        /// </summary>
        protected abstract Window OnCreateWindow(StartupContext startupContext);

        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);
            if (startupContext == null)
            {
                Shutdown(1);
                return;
            }

            Window window = OnCreateWindow(startupContext);
            MainWindow = window;
            // The window has its handle and DPI here but is not shown yet, so it moves onto the
            // splash window before it appears.
            window.SourceInitialized += (s, args) => SyncWithSplashWindow();
            window.Show();
        }

        protected override void OnExit(ExitEventArgs e)
        {
            // An error exit (Shutdown(1)) stays 1; a normal close is 0 only after OK.
            if (startupContext == null || !startupContext.IsOK)
                e.ApplicationExitCode = 1;
            base.OnExit(e);
        }

        private void SyncWithSplashWindow()
        {
            if (!startupContext.StartedWithSplashWindow)
                return;

            var placement = new WINDOWPLACEMENT { length = Marshal.SizeOf(typeof(WINDOWPLACEMENT)) };
            // A splash window that is already gone leaves the window where the layout put it.
            if (GetWindowPlacement(startupContext.SplashWindow, ref placement))
                startupContext.SyncWithSplashWindow(placement);
        }
    }
}
