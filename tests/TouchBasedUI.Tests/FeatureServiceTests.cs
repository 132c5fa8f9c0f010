/*
 * Builds FeatureService instances on the shared handler with settings.xml in the test folder. It
 * checks what LoadData produces, how saved paper sizes, watermarks and settings come back in a new
 * service, and how item state, option state, eco state, help mode and confidential presets are
 * worked out. LoadService always makes a fresh service and calls LoadData before handing it back,
 * so each call reads the settings file as it is on disk at that moment. LoadTree loads the
 * embedded itdrvp_tui.xml as the main panel does, and Flatten walks the tree so that every Feature
 * node can be checked against the options.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Xml.Linq;
using TouchBasedUI.Common;
using Xunit;

namespace TouchBasedUI.Tests
{
    /// <summary>
    /// FeatureService over the driver's stand-in, with the settings file and the store in a temp
    /// folder.
    /// </summary>
    public class FeatureServiceTests : PrinterTests
    {
        private FeatureHandlerService handler
        {
            get { return main.Service.Handler; }
        }

        private string SettingsFile
        {
            get { return Path.Combine(folder, "settings.xml"); }
        }

        private FeatureService LoadService()
        {
            // LoadData must run before any option is looked up.
            var service = new FeatureService(handler, new LangService(handler), SettingsFile);
            service.LoadData();
            return service;
        }

        /// <summary>
        /// The tree as MainPanel loads it from the embedded resource.
        /// </summary>
        private static FeatureTree LoadTree(FeatureService service)
        {
            using (var stream = typeof(FeatureServiceTests).Assembly.GetManifestResourceStream("TouchBasedUI.itdrvp_tui.xml"))
            {
                service.LoadFeatureTree(XDocument.Load(stream));
            }
            return service.GetFeatureTree();
        }

        private static string Text(object value)
        {
            return JsonSerializer.Serialize(value, new JsonSerializerOptions { IncludeFields = true });
        }

        [Fact]
        public void LoadDataGivesAnOptionForEveryEnabledFeatureOfTheTree()
        {
            var service = LoadService();
            var options = service.GetFeatureOptions();
            // Distinct because the same feature can appear more than once in the tree.
            var features = Flatten(LoadTree(service)).Where(node => node.Type == PageItemType.Feature).Select(node => node.Id).Distinct().ToList();

            foreach (var id in features.Where(service.IsCapabilityEnabled))
            {
                // Maps the node's id back to its capability by trying every enum value; First
                // throws if no name matches.
                var capability = Enum.GetValues(typeof(CapabilityType)).Cast<CapabilityType>().First(type => service.GetFeatureName(type) == id);
                // Null for a capability that has no options, which the check skips.
                var optionTypes = DataToOptionMapping.GetOptionTypes(capability);
                // The manual duplex gives way to the duplex of the installed duplex unit.
                if (optionTypes != null && capability != CapabilityType.ftDuplexManual)
                {
                    Assert.Contains(options, option => optionTypes.Contains(option.Type));
                }
            }
            // The second call returns the same list object, not a rebuilt one.
            Assert.Same(options, service.GetFeatureOptions());
            // No option type appears twice.
            Assert.Equal(options.Count, options.Select(option => option.Type).Distinct().Count());
            var paperType = (FeatureOptionSetInfo)service.GetFeatureOption(FeatureOptionType.PaperType);
            // The paper type set is the handler's set in the same order.
            Assert.Equal(handler.GetSetForOption(CapabilityType.ftPaperType).Cast<object>(), paperType.Set);
            Assert.Equal((ushort)0, paperType.Value);
            Assert.Equal((ushort)9, service.GetFeatureOption(FeatureOptionType.PaperSizeData_wPaperSize).Value);
            Assert.Equal(999, ((FeatureOptionIntRangeInfo)service.GetFeatureOption(FeatureOptionType.Copies)).Max);
            // A sequence compare, so the order 1 then 0 matters.
            Assert.Equal(new object[] { (ushort)1, (ushort)0 }, ((FeatureOptionSetInfo)service.GetFeatureOption(FeatureOptionType.ScalingData_wScalingMode)).Set);
            Assert.Equal((ushort)50, service.GetFeatureOption(FeatureOptionType.ColorAdjustment_wBrightness).Value);
        }

        private static IEnumerable<FeatureTree> Flatten(FeatureTree node)
        {
            // Each node comes before its children, which are walked depth first.
            return new[] { node }.Concat(node.Items.SelectMany(Flatten));
        }

        [Fact]
        public void SavedPaperSizesAndWatermarksAppearInTheOptionSets()
        {
            var service = LoadService();
            var paper = new PaperSizeData { wPaperSize = 0x5001, szFormName = "Wide", wPaperWidth = 2000, wPaperLength = 3000 };
            var watermark = new WatermarkData { szName = "Mine", szText = "MINE", szFaceName = "Arial", wSize = 72 };
            service.SavePaperSizes(new[] { paper });
            service.SaveWatermarks(service.GetWatermarks().Concat(new[] { watermark }));

            // A new FeatureHandlerService on the same folder, so the paper sizes and watermarks
            // must come back from the saved files, not from memory.
            var reloaded = new FeatureService(new FeatureHandlerService("Test printer", folder), new LangService(handler), SettingsFile);
            reloaded.LoadData();

            Assert.Equal("Wide", reloaded.GetPaperSizes().Single().szFormName);
            Assert.Contains((ushort)0x5001, ((FeatureOptionSetInfo)reloaded.GetFeatureOption(FeatureOptionType.PaperSizeData_wPaperSize)).Set);
            // The saved paper is also offered to fit-to-page scaling.
            Assert.Contains((ushort)0x5001, ((FeatureOptionSetInfo)reloaded.GetFeatureOption(FeatureOptionType.ScalingData_FitPage_wPaperSize)).Set);
            Assert.Contains(watermark, ((FeatureOptionSetInfo)reloaded.GetFeatureOption(FeatureOptionType.WaterMark_szName)).Set);
        }

        [Fact]
        public void SavedSettingsLoadBackWithTheSameValues()
        {
            var service = LoadService();
            var nupCount = service.GetFeatureOption(FeatureOptionType.LayoutData_wNupCount);
            nupCount.SetValue((ushort)2);
            // WriteOption puts the value into the devmode, Commit applies that devmode to the
            // service, and only then does SaveDataToPrintTicket write the settings file.
            service.WriteOption(service.CurrentDevMode, nupCount);
            service.Commit(service.CurrentDevMode);

            service.SaveDataToPrintTicket();
            var reloaded = LoadService();

            Assert.Equal((ushort)2, reloaded.GetFeatureOption(FeatureOptionType.LayoutData_wNupCount).Value);
            // Every value is compared as JSON, in list order, between the saved and the reloaded
            // service.
            Assert.Equal(service.GetFeatureOptions().Select(option => Text(option.Value)), reloaded.GetFeatureOptions().Select(option => Text(option.Value)));
        }

        [Fact]
        public void ItemStatesFollowTheDriversRules()
        {
            var service = LoadService();
            var duplex = (FeatureOptionSetInfo)service.GetFeatureOption(FeatureOptionType.DuplexData_wDuplex);
            // Before the change no duplex item has a warning.
            Assert.Empty(duplex.WarningSet);

            // On transparencies 2-sided printing would change the paper type.
            var paperType = service.GetFeatureOption(FeatureOptionType.PaperType);
            paperType.SetValue((ushort)3);
            service.WriteOption(service.CurrentDevMode, paperType);
            service.Commit(service.CurrentDevMode);

            List<FeatureReason> reasons;
            // With transparency both duplex values get a warning naming the paper type, while 0
            // stays None; the option's WarningSet is refreshed after Commit on the same object.
            Assert.Equal(UIItemState.Warning, service.GetItemState(FeatureOptionType.DuplexData_wDuplex, (ushort)1, out reasons));
            Assert.Equal(new[] { FeatureReason.frPaperType }, reasons);
            Assert.Equal(UIItemState.None, service.GetItemState(FeatureOptionType.DuplexData_wDuplex, (ushort)0));
            Assert.Equal(new object[] { (ushort)1, (ushort)2 }, duplex.WarningSet);
            Assert.Empty(duplex.ErrorSet);
            // Items of another kind than the value (the mail boxes of the box index) have no state.
            Assert.Equal(UIItemState.None, service.GetItemState(FeatureOptionType.PrintModeData_wUserBoxIndex, handler.GetMailBoxes()[0]));
        }

        [Fact]
        public void OptionStateComesFromTheDriverAndKeepsTheBuildersVisibility()
        {
            var service = LoadService();
            var password = (FeatureOptionTextInfo)service.GetFeatureOption(FeatureOptionType.PrintModeData_szPassword);
            Assert.Equal(4, password.MinLength);
            Assert.Equal(8, password.MaxLength);
            Assert.Equal(15, ((FeatureOptionTextInfo)service.GetFeatureOption(FeatureOptionType.JobAccounting_szUserId)).MaxDomainLength);
            // The driver's data does not override the visibility set when the options were built.
            Assert.False(service.GetFeatureOption(FeatureOptionType.PrintModeData_bStore).IsVisible);
            // The schedule fields of the print mode need the delayed mode.
            Assert.Contains((ushort)DevModeDef.HoldMode.ModeDelay, ((FeatureOptionSetInfo)service.GetFeatureOption(FeatureOptionType.PrintModeData_wHoldMode)).Set);
            Assert.Equal((ushort)100, service.GetFeatureOption(FeatureOptionType.ScalingData_wERRatio).DefaultValue);
            Assert.False(service.GetFeatureOption(FeatureOptionType.DuplexData_wDuplex).IsEco);

            // The administrator forced eco printing on: the eco settings decide, and stay locked
            // until the administrator's password is given.
            var eco = service.CurrentDevMode.GetFeatureData<EcoPrintingData>(CapabilityType.ftEco);
            eco.wDeviceStatus = (ushort)DevModeDef.EcoPrinting.EcoAFOn;
            service.CurrentDevMode.SetFeature(eco, CapabilityType.ftEco);
            // Commit makes the service work out option states again from the changed eco data.
            service.Commit(service.CurrentDevMode);

            var ecoType = service.GetFeatureOption(FeatureOptionType.EcoPrintingData_wType);
            Assert.False(ecoType.IsEnabled);
            Assert.Equal(new[] { FeatureReason.frEcoAdminForcedOn }, ecoType.Reasons);
            Assert.True(service.GetFeatureOption(FeatureOptionType.DuplexData_wDuplex).IsEco);
            Assert.True(service.GetFeatureOption(FeatureOptionType.Copies).IsEnabled);
            // With the device forced on, the state is esPrinterAFOn even for type value 0.
            Assert.Equal(EcoState.esPrinterAFOn, service.GetEcoState((ushort)0));

            // Once the administrator's password is set, the eco type is enabled again with no
            // reasons.
            eco.szPassword = "1234";
            service.CurrentDevMode.SetFeature(eco, CapabilityType.ftEco);
            service.Commit(service.CurrentDevMode);

            Assert.True(ecoType.IsEnabled);
            Assert.Empty(ecoType.Reasons);
        }

        [Fact]
        public void EcoStateFollowsTheEcoTypeAndTheDevice()
        {
            var service = LoadService();

            Assert.Equal(EcoState.esOff, service.GetEcoState((ushort)DevModeDef.EcoPrinting.EcoNone));
            Assert.Equal(EcoState.esOn, service.GetEcoState((ushort)DevModeDef.EcoPrinting.EcoMode));
            Assert.Equal(EcoState.esPrinterOff, service.GetEcoState((ushort)DevModeDef.EcoPrinting.EcoPrinter));
        }

        [Fact]
        public void HelpOpensAtTheControlChosenInHelpMode()
        {
            var service = LoadService();
            // Outside help mode a focused control opens no help.
            service.SetFocusedControl(FeatureOptionType.Copies, "CopiesSpin", null);
            Assert.False(service.IsInHelpMode);

            service.EnterHelpMode();
            // A control that loses the focus is not chosen.
            service.SetFocusedControl(FeatureOptionType.Unknown, string.Empty, null);
            Assert.True(service.IsInHelpMode);
            // In help mode the control chosen next opens help at the topic feature name/control
            // name, here Duplex/DuplexCombo, and help mode ends.
            service.SetFocusedControl(FeatureOptionType.DuplexData_wDuplex, "DuplexCombo", null);

            Assert.EndsWith(" Duplex/DuplexCombo", HostPrograms.LastRequest);
            Assert.False(service.IsInHelpMode);
        }

        [Fact]
        public void ConfidentialPresetAsksForItsPrintModeOptions()
        {
            var service = LoadService();
            var preset = new PresetItem { DevMode = handler.CreateDevmode(true) };
            // Null while the preset's print mode is not confidential.
            Assert.Null(service.GetConfidentialPrintModeOptions(preset));

            preset.DevMode.SetFeature(new PrintModeData { wHoldMode = (ushort)DevModeDef.HoldMode.ModeConf }, CapabilityType.ftPrintMode);

            // A confidential print mode asks for 8 options.
            Assert.Equal(8, service.GetConfidentialPrintModeOptions(preset).Count);
        }
    }
}
