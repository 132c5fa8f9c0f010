/*
 * Checks how BaseApplication.StartupContext.Parse turns the command line into the printer name,
 * settings file, store folder and splash window, and which command lines it refuses by throwing
 * ArgumentException. One test also starts the services from a parsed context, as the program does
 * at launch, and checks that the loaded options include the preview layout.
 */
using System;
using System.IO;
using TouchBasedUI.Common;
using Xunit;

namespace TouchBasedUI.Tests
{
    public class StartupTests
    {
        [Fact]
        public void CommandLineGivesTheContextTheProgramNeeds()
        {
            string settings = Path.Combine(Path.GetTempPath(), "tbui", "ticket.xml");

            // The flags may come before, between or after the two positional values, which are
            // taken in order as printer name and then settings file; "-splash" consumes the next
            // argument as a decimal window handle and "-store" consumes the next as the store
            // folder.
            var context = BaseApplication.StartupContext.Parse(new[]
                { "-speedlauncher", "Office Printer", "-splash", "4242", settings, "-store", "/var/store", "-profile" });

            Assert.Equal("Office Printer", context.PrinterName);
            Assert.Equal(settings, context.SettingsFile);
            Assert.Equal("/var/store", context.StoreFolder);
            Assert.True(context.IsSpeedLauncherMode);
            Assert.True(context.StartedWithSplashWindow);
            Assert.Equal(new IntPtr(4242), context.SplashWindow);
            Assert.False(context.IsOK);
        }

        [Fact]
        public void WithoutFlagsTheDriverStoresBesideTheSettingsFile()
        {
            string settings = Path.Combine(Path.GetTempPath(), "tbui", "ticket.xml");

            // Without "-store", StoreFolder falls back to the settings file's directory, here the
            // temp folder's "tbui" subfolder.
            var context = BaseApplication.StartupContext.Parse(new[] { "Office Printer", settings });

            Assert.Equal(Path.GetDirectoryName(settings), context.StoreFolder);
            Assert.False(context.IsSpeedLauncherMode);
            Assert.False(context.StartedWithSplashWindow);
        }

        [Fact]
        public void OpeningThePreferencesLoadsThePrintersOptions()
        {
            // A fresh GUID-named folder keeps runs apart, and the finally block removes it even
            // when an assertion fails.
            string folder = Path.Combine(Path.GetTempPath(), "TouchBasedUI.Tests." + Guid.NewGuid().ToString("N"));
            try
            {
                // No settings file yet: the driver's defaults are shown.
                var context = BaseApplication.StartupContext.Parse(new[] { "Office Printer", Path.Combine(folder, "ticket.xml") });

                // The using block ends before the finally block runs, so the builder is disposed
                // before its folder is deleted.
                using (var builder = new AggregatorBuilder(context, null))
                {
                    builder.Main.Service.LoadData();
                    var options = builder.Main.Service.GetFeatureOptions();

                    Assert.NotEmpty(options);
                    // MainPanel.SetupUI takes the preview layout with First, so it must be there.
                    Assert.Contains(options, option => option.Type == FeatureOptionType.PreviewLayout);
                }
            }
            finally
            {
                if (Directory.Exists(folder))
                    Directory.Delete(folder, true);
            }
        }

        [Fact]
        public void WrongCommandLineIsRefused()
        {
            // BaseApplication then ends the program with exit code 1 before any window opens.
            Assert.Throws<ArgumentException>(() => BaseApplication.StartupContext.Parse(new[] { "Office Printer" }));
            // Refused in turn: an extra positional value, "-splash" with no value, a hex handle,
            // and an unknown flag.
            Assert.Throws<ArgumentException>(() => BaseApplication.StartupContext.Parse(new[] { "Office Printer", "a.xml", "b.xml" }));
            Assert.Throws<ArgumentException>(() => BaseApplication.StartupContext.Parse(new[] { "Office Printer", "a.xml", "-splash" }));
            Assert.Throws<ArgumentException>(() => BaseApplication.StartupContext.Parse(new[] { "Office Printer", "a.xml", "-splash", "0x10" }));
            Assert.Throws<ArgumentException>(() => BaseApplication.StartupContext.Parse(new[] { "Office Printer", "a.xml", "-silent" }));
        }
    }
}
