using System;
using System.IO;
using TouchBasedUI.Common;

namespace TouchBasedUI.Tests
{
    /// <summary>
    /// The main aggregator as the window gets it from AggregatorBuilder, with the store and the
    /// settings file in a temp folder.
    /// </summary>
    public abstract class PrinterTests : IDisposable
    {
        protected readonly string folder = Path.Combine(Path.GetTempPath(), "TouchBasedUI.Tests." + Guid.NewGuid().ToString("N"));
        protected AggregatorBuilder builder;
        protected ServiceAggregator main;

        protected PrinterTests()
        {
            Open();
        }

        /// <summary>
        /// Starts the services over the folder, as a new start of the program does.
        /// </summary>
        protected void Open()
        {
            var context = new BaseApplication.StartupContext
            {
                PrinterName = "Test printer",
                SettingsFile = Path.Combine(folder, "settings.xml"),
                StoreFolder = folder
            };
            builder = new AggregatorBuilder(context, null);
            main = builder.Main;
            main.Service.LoadData();
        }

        public void Dispose()
        {
            builder.Dispose();
            if (Directory.Exists(folder))
            {
                Directory.Delete(folder, true);
            }
        }
    }
}
