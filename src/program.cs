/*
 * Entry point that installs an assembly resolver, then runs the WPF App and returns its exit code.
 * Unhandled dispatcher exceptions end the app with code 1. The resolver maps TouchBasedUI.Common
 * to a dll beside this assembly, and two interactivity libraries to resources embedded in that
 * assembly.
 */
namespace TouchBasedUI
{
    using System;
    using System.IO;
    using System.Linq;
    using System.Reflection;
    using System.Windows;
    using System.Windows.Threading;

    public static class Program
    {
        [STAThread]
        public static int Main(string[] args)
        {
            // The resolver is hooked before RunApp runs, so it is in place when the runtime loads
            // the assemblies that App and its base class need.
            AppDomain.CurrentDomain.AssemblyResolve += CurrentDomain_AssemblyResolve;
            return RunApp(args);
        }

        private static int RunApp(string[] args)
        {
            App app = new App(args);
            app.InitializeComponent();
            app.Exit += app_Exit;
            app.DispatcherUnhandledException += app_DispatcherUnhandledException;
            app.ShutdownMode = ShutdownMode.OnMainWindowClose;
            return app.Run();
        }

        private static void app_DispatcherUnhandledException(object sender, DispatcherUnhandledExceptionEventArgs e)
        {
            // Marking the exception handled stops WPF from rethrowing it. Shutdown(1) makes Run
            // return 1, which Main returns as the exit code.
            Application.Current.Shutdown(1);
            e.Handled = true;
        }

        private static void app_Exit(object sender, ExitEventArgs e)
        {
        }

        private static Assembly CurrentDomain_AssemblyResolve(object sender, ResolveEventArgs args)
        {
            AssemblyName requestedAssembly = new AssemblyName(args.Name);
            if (requestedAssembly.Name == "TouchBasedUI.Common")
            {
                Assembly executingAssembly = Assembly.GetExecutingAssembly();
                string location = executingAssembly.Location;
                // Replaces the last six characters of this assembly's path with tc.dll. If that
                // file is absent, the executing assembly itself answers the request.
                string resourceAssemblyName = location.Substring(0, location.Length - 6) + "tc.dll";
                if (!File.Exists(resourceAssemblyName))
                    return executingAssembly;
                else
                    return Assembly.LoadFile(resourceAssemblyName);
            }
            if (requestedAssembly.Name == "System.Windows.Interactivity" || requestedAssembly.Name == "Microsoft.Expression.Interactions")
            {
                // Takes the display name up to the first comma and adds .dll, so
                // "System.Windows.Interactivity, Version=..." becomes
                // System.Windows.Interactivity.dll. This is matched as a suffix of the embedded
                // resource names.
                string assemblyName = args.Name.Substring(0, args.Name.IndexOf(',')) + ".dll";
                // Loading TouchBasedUI.Common by name can itself pass through this handler and its
                // first branch.
                Assembly asm = Assembly.Load("TouchBasedUI.Common");
                var resource = asm.GetManifestResourceNames().Where(s => s.EndsWith(assemblyName));
                if (resource.Any())
                {
                    string resurcename = resource.First();
                    using (Stream stream = asm.GetManifestResourceStream(resurcename))
                    {
                        if (stream == null)
                            return null;
                        byte[] buffer = new byte[stream.Length];
                        stream.Read(buffer, 0, buffer.Length);
                        return Assembly.Load(buffer);
                    }
                }
            }
            // Null leaves the request unresolved.
            return null;
        }
    }
}
