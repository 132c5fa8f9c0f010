/*
 * Main window that builds the service aggregator from the startup context, shows a progress ring
 * while printer data loads, then swaps in the main panel. The constructor creates the builder and
 * publishes its aggregator, and Loaded starts the load. The panel is created either directly on
 * the UI thread or, after a background load, through the dispatcher. In speed launcher mode the
 * window stays offscreen and closes once its content first renders.
 */
namespace TouchBasedUI
{
    #region Usings
    using Common;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Runtime;
    using System.Threading.Tasks;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using System.Windows.Media.Animation;
    #endregion

    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : TouchWindow
    {
        private AggregatorBuilder builder;

        public MainWindow(BaseApplication.StartupContext startupContext)
            : base(startupContext)
        {
            InitializeComponent();
            // Speed launcher mode keeps the window out of sight: no taskbar entry, no activation,
            // and a position far past the top-left screen edge.
            if (this.startupContext.IsSpeedLauncherMode)
            {
                this.ShowInTaskbar = false;
                this.ShowActivated = false;
                this.Left = -2000;
                this.Top = -2000;
            }
            builder = new AggregatorBuilder(this.startupContext, null);
            Aggregator = builder.Main;
            // The builder lives as long as the window and is disposed on Closed.
            this.Closed += (o, e) => builder.Dispose();
            // The aggregator is registered under the key ServiceAggregator in application
            // resources, so other parts of the UI can look it up by that key.
            Application.Current.Resources.Add("ServiceAggregator", Aggregator);
            LocalizedExtension.SetLangService(this, Aggregator.LangService);
            Title = Aggregator.LangService.GetLocalizedString(string.Empty, "Printer Settings");
            DeviceModel = Aggregator.SettingsService.PrinterName;
            
            this.Loaded += MainWindow_Loaded;
            this.ContentRendered += MainWindow_ContentRendered;
        }

        private void MainWindow_KeyDown(object sender, KeyEventArgs e)
        {
            // F1 asks the service to show help for this window. This handler is attached only
            // after the data has loaded.
            if (e.Key == Key.F1)
                Aggregator.Service.CallHelp(this);
        }

        public void LoadingUIData()
        {
            Task task = Task.Factory.StartNew(() =>
            {
                Aggregator.Service.LoadData();
            });

            Action<Task> show = loadTask =>
            {
                // Wait rethrows a failure from LoadData wrapped in an AggregateException, on the
                // UI thread in both branches.
                loadTask.Wait();
                KeyDown += MainWindow_KeyDown;
                mainGrid.Children.Remove(ui_ProgressRing);
                var main = new MainPanel(this, builder);
                mainGrid.Children.Add(main);
                main.SetupUI();
                main.EnableSwitchToLegacy();
            };

            // In these modes the UI thread blocks until the data has loaded, so the main panel
            // exists before the first render. Otherwise the progress ring shows while loading runs
            // in the background, and show runs as a dispatcher operation of the UI thread: a task
            // continuation would keep its exception in the task instead.
            if (startupContext.StartedWithSplashWindow || startupContext.IsSpeedLauncherMode || IsProfiling())
            {
                show(task);
            }
            else
            {
                task.ContinueWith(loadTask => Dispatcher.BeginInvoke(show, loadTask));
            }
        }

        void MainWindow_Loaded(object sender, RoutedEventArgs e)
        {
            LoadingUIData();
            if (!startupContext.IsSpeedLauncherMode)
            {
                Topmost = true; // these two lines appear to be needed for window focus to work correctly.
                Topmost = false;
            }
        }

        void MainWindow_ContentRendered(object sender, EventArgs e)
        {
            // In speed launcher mode the window closes right after its first render, having loaded
            // its data synchronously in LoadingUIData.
            if (startupContext.IsSpeedLauncherMode)
                this.Close();
        }

        static bool IsProfiling()
        {
            // This matches the exact argument -profile anywhere in the command line array, whose
            // first entry is the program path.
            return Environment.GetCommandLineArgs().Contains("-profile");
        }

        public ServiceAggregator Aggregator { get; private set; }

        private void tabControl_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
        }

        /// <summary>
        /// Shows a modal popup with mes.Item1 as the title and mes.Item2 as wrapped body text. It
        /// is 444 wide, sized to its content in height, and centred on owner, or on the
        /// application's main window when owner is null. Returns the ShowDialog result.
        /// </summary>
        public static bool? ShowMessage(Tuple<string, string> mes, LangService langService, Window owner = null, bool showCancel = true)
        {
            var w = new PopupWindow();
            LocalizedExtension.SetLangService(w, langService);
            w.ShowCancel = showCancel;
            w.Title = mes.Item1;
            w.Content = new TextBlock { Text = mes.Item2, TextWrapping = TextWrapping.Wrap, Margin = new Thickness(23, 40, 23, 40) };
            w.Width = 444;
            w.SizeToContent = SizeToContent.Height;
            w.VerticalContentAlignment = VerticalAlignment.Center;
            w.HorizontalContentAlignment = HorizontalAlignment.Center;
            w.Owner = owner ?? Application.Current.MainWindow;
            w.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            return w.ShowDialog();
        }
    }
}
