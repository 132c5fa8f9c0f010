/*
 * Drives option changes through main.BatchUpdate the way the panels do, then checks what lands in
 * the service's current data and what ValuesUpdated reports. xUnit builds a new instance for each
 * test, so the constructor's handler is attached once per test. Each raise is kept in events, and
 * at that moment every option with IsNeedUpdateAfterReset set is copied into flagged, so flagged
 * shows which options were marked during that update. Change sets a value on the service's own
 * option object and passes it to Update with the test as sender. Results are read back through
 * GetFeatureData_Current on the capability, not only from the option.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using TouchBasedUI.Common;
using Xunit;

namespace TouchBasedUI.Tests
{
    public class BatchUpdateTests : PrinterTests
    {
        /// <summary>
        /// One entry per ValuesUpdated raise, in order: tests use Single to prove one change raised
        /// exactly one update, and Last for the newest update.
        /// </summary>
        private readonly List<ServiceUpdatedEventArgs> events = new List<ServiceUpdatedEventArgs>();
        /// <summary>
        /// Grows across updates and can hold the same option more than once, so tests clear it
        /// after their setup changes so that only the update under test counts.
        /// </summary>
        private readonly List<FeatureOptionInfo> flagged = new List<FeatureOptionInfo>();

        public BatchUpdateTests()
        {
            main.BatchUpdate.ValuesUpdated += (sender, e) =>
            {
                events.Add(e);
                // Read inside the handler because the flag only holds while the update is being
                // reported; the conflict test shows it is false again afterwards.
                flagged.AddRange(main.Service.GetFeatureOptions().Where(option => option.IsNeedUpdateAfterReset));
            };
        }

        private FeatureOptionInfo Option(FeatureOptionType type)
        {
            return main.Service.GetFeatureOption(type);
        }

        private void Change(FeatureOptionType type, object value)
        {
            // Option returns the instance the service holds, so SetValue changes that shared
            // object before Update writes it into the data.
            var option = Option(type);
            option.SetValue(value);
            main.BatchUpdate.Update(this, option);
        }

        [Fact]
        public void ChangedOptionIsWrittenAndReportedAsTheInitiator()
        {
            // Taken before the change so the later Assert.Same proves the update kept this object
            // rather than rebuilding the option list.
            var nupCount = Option(FeatureOptionType.LayoutData_wNupCount);

            Change(FeatureOptionType.LayoutData_wNupCount, (ushort)2);

            Assert.Equal((ushort)2, main.Service.GetFeatureData_Current<LayoutData>(CapabilityType.ftLayout).wNupCount);
            var e = events.Single();
            Assert.Same(this, e.Sender);
            Assert.Same(nupCount, e.Initiators.Single());
            Assert.Null(e.ToolTip);
            Assert.Empty(flagged);
            Assert.Same(nupCount, Option(FeatureOptionType.LayoutData_wNupCount));
            // After the update OldValue has caught up with the new value, 2 here.
            Assert.Equal((ushort)2, nupCount.OldValue);
        }

        [Fact]
        public void ChosenEcoPrintingTurnsTheEcoStateAndTheEcoSettingsOn()
        {
            // The eco preview's combo (EcoManager) sets the eco printing type.
            var ecoType = Option(FeatureOptionType.EcoPrintingData_wType);
            // With EcoMode chosen the duplex option turns eco and the eco duplex setting is
            // enabled; going back to EcoNone clears both.
            Change(FeatureOptionType.EcoPrintingData_wType, (ushort)DevModeDef.EcoPrinting.EcoMode);

            Assert.Contains(ecoType, events.Single().Initiators);
            Assert.Equal(EcoState.esOn, main.Service.GetEcoState(ecoType.Value));
            Assert.True(Option(FeatureOptionType.DuplexData_wDuplex).IsEco);
            Assert.True(Option(FeatureOptionType.EcoPrintingData_Duplex_wDuplex).IsEnabled);

            Change(FeatureOptionType.EcoPrintingData_wType, (ushort)DevModeDef.EcoPrinting.EcoNone);

            Assert.Equal(EcoState.esOff, main.Service.GetEcoState(ecoType.Value));
            Assert.False(Option(FeatureOptionType.DuplexData_wDuplex).IsEco);
        }

        [Fact]
        public void ConflictIsCorrectedWithATooltipAndTheCorrectedOptionFlagged()
        {
            // Paper type 3 (Transparency in the driver's strings) is set first so that the later
            // long-edge duplex conflicts with it and the rules put paper type back to 0 (Plain
            // paper).
            Change(FeatureOptionType.PaperType, (ushort)3);
            // Drops what the setup change flagged, so flagged below holds only what the duplex
            // update marked.
            flagged.Clear();
            var paperType = Option(FeatureOptionType.PaperType);
            var duplex = Option(FeatureOptionType.DuplexData_wDuplex);

            Change(FeatureOptionType.DuplexData_wDuplex, (ushort)1);

            Assert.Equal((ushort)0, paperType.Value);
            Assert.Equal((ushort)1, duplex.Value);
            Assert.Equal((ushort)0, main.Service.GetFeatureData_Current<ushort>(CapabilityType.ftPaperType));
            // Last, because the setup change raised its own update first.
            Assert.Contains("Paper type: Plain paper", events.Last().ToolTip);
            // Only the option the user changed is the initiator; the corrected paper type shows up
            // in flagged instead, and duplex does not.
            Assert.Same(duplex, events.Last().Initiators.Single());
            Assert.Contains(paperType, flagged);
            Assert.DoesNotContain(duplex, flagged);
            Assert.False(paperType.IsNeedUpdateAfterReset);
        }

        [Fact]
        public void ApplyDefaultReturnsEveryOptionToTheDriverDefault()
        {
            Change(FeatureOptionType.LayoutData_wNupCount, (ushort)2);
            Change(FeatureOptionType.DuplexData_wDuplex, (ushort)2);
            // Both options now differ from their defaults, so ApplyDefault has something to reset.
            flagged.Clear();

            main.BatchUpdate.ApplyDefault();

            var options = main.Service.GetFeatureOptions();
            // Compared as JSON text with fields included, so struct and object values are matched
            // by their contents.
            Assert.All(options, option => Assert.Equal(Text(option.DefaultValue), Text(option.Value)));
            // A reset has no initiating option, yet every option is flagged, so the counts match.
            Assert.Empty(events.Last().Initiators);
            Assert.Equal(options.Count, flagged.Count);
            Assert.Equal((ushort)0, main.Service.GetFeatureData_Current<DuplexData>(CapabilityType.ftDuplex).wDuplex);
        }

        private static string Text(object value)
        {
            return JsonSerializer.Serialize(value, new JsonSerializerOptions { IncludeFields = true });
        }

        [Fact]
        public void UpdateFromInsideAHandlerIsIgnored()
        {
            // Added after the constructor's handler, so it runs second and calls Update while the
            // first update is still being raised; that nested call has no effect.
            main.BatchUpdate.ValuesUpdated += (sender, e) => Change(FeatureOptionType.Copies, (ushort)5);

            Change(FeatureOptionType.LayoutData_wNupCount, (ushort)2);

            Assert.Single(events);
            // Copies keeps 1, not the 5 the nested call tried to write.
            Assert.Equal((ushort)1, main.Service.GetFeatureData_Current<ushort>(CapabilityType.ftCopies));
        }

        [Fact]
        public void WriteBackHandlesBookletBorderWatermarkAndCustomPaper()
        {
            // Layout mode 3 is booklet, so the border of 8 is written to wBookletNupBorder and
            // wNupBorder stays 0.
            Change(FeatureOptionType.LayoutData_wLayoutMode, (ushort)3);
            Change(FeatureOptionType.LayoutData_wNupBorder, (ushort)8);
            var watermark = main.Service.GetWatermarks().First(w => w.szName == "Confidential");
            Change(FeatureOptionType.WaterMark_szName, watermark);
            // 24577 is one of the driver's custom device papers: choosing it also copies its
            // width, length and form name into the paper data.
            Change(FeatureOptionType.PaperSizeData_wPaperSize, (ushort)24577);

            var layout = main.Service.GetFeatureData_Current<LayoutData>(CapabilityType.ftLayout);
            Assert.Equal((ushort)8, layout.wBookletNupBorder);
            Assert.Equal((ushort)0, layout.wNupBorder);
            Assert.Equal("CONFIDENTIAL", main.Service.GetFeatureData_Current<WatermarkData>(CapabilityType.ftWaterMark).szText);
            var paper = main.Service.GetFeatureData_Current<PaperSizeData>(CapabilityType.ftPaperSize);
            Assert.Equal(1000, paper.wPaperWidth);
            Assert.Equal(1480, paper.wPaperLength);
            Assert.Equal(main.Service.Handler.GetCustomDevicePapers().Single(p => p.wPaperSize == 24577).szFormName, paper.szFormName);
        }

        [Fact]
        public void NewImageWatermarkIsListedOnce()
        {
            // The watermark popup starts an image watermark from the list's image entry.
            var image = (WatermarkData)SpecialConstants.WatermarkCombo_ImageItem;
            image.szName = "Logo";
            image.szText = "logo.png";
            main.Service.SaveWatermarks(main.Service.GetWatermarks().Concat(new[] { image }));

            Change(FeatureOptionType.WaterMark_szName, image);

            // Single with a predicate: saving and then selecting must leave exactly one "Logo" in
            // the set.
            Assert.Single(((FeatureOptionSetInfo)Option(FeatureOptionType.WaterMark_szName)).Set, item => ((WatermarkData)item).szName == "Logo");
        }

        [Fact]
        public void EditEntryAsTheCurrentWatermarkStaysSelected()
        {
            Change(FeatureOptionType.WaterMark_szName, SpecialConstants.WatermarkCombo_EditItem);

            Assert.Equal(SpecialConstants.WatermarkCombo_EditItem, Option(FeatureOptionType.WaterMark_szName).Value);
        }

        [Fact]
        public void RegistryKeepsTheUsersStrings()
        {
            var registry = main.SettingsService.RegistryHandler;

            registry.WriteString("UIColorPreview", "FileName", "photo.png", -1);

            Assert.Equal("photo.png", registry.ReadString("UIColorPreview", "FileName", -1));
            // A value never written reads back as null.
            Assert.Null(registry.ReadString("UIColorPreview", "Other", -1));

            // The colour popup's "Default image" writes null: the value goes.
            registry.WriteString("UIColorPreview", "FileName", null, -1);
            Assert.Null(registry.ReadString("UIColorPreview", "FileName", -1));
            Assert.Equal("Test printer", main.SettingsService.PrinterName);
        }
    }
}
