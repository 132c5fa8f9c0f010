namespace TouchBasedUI
{
    using Common;

    #region Usings
    using System.Printing;       // for PrintQueue class
    using System.Windows;        // for Application class
    #endregion

    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : BaseApplication
    {
        public App(string[] args)
            : base(args)
        { }

        /// <summary>
        /// Each call builds a new MainWindow for the given startup context.
        /// </summary>
        protected override Window OnCreateWindow(StartupContext startupContext)
        {
            return new MainWindow(startupContext);
        }
    }
}
