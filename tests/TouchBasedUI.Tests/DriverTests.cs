/*
 * Exercises LangService and FeatureConstraints directly on main.Service.Handler, without the
 * option layer. The string tests check how item texts are picked for a whole set and for one
 * value. The constraint tests build an old devmode with CreateDevmode, clone it, change one
 * capability in the clone, call ValidateUI for that capability and then check the corrected
 * devmode, the list of changed capabilities and the exact tooltip text.
 */
using System.Collections.Generic;
using TouchBasedUI.Common;
using TouchBasedUI.Common.Services;
using Xunit;

namespace TouchBasedUI.Tests
{
    /// <summary>
    /// LangService and FeatureConstraints on the driver's stand-in and its description.
    /// </summary>
    public class DriverTests : PrinterTests
    {
        /// <summary>
        /// Read through main each time, so it always points at the handler of the current service.
        /// </summary>
        private FeatureHandlerService handler
        {
            get { return main.Service.Handler; }
        }

        [Fact]
        public void StringsForASetComeFromTheItemsAndFallBackToTheKey()
        {
            var lang = new LangService(handler);

            // The result is keyed by the boxed ushort values passed in.
            var strings = lang.GetStringsForSet(FeatureOptionType.PaperType, new List<object> { (ushort)0, (ushort)3 });

            Assert.Equal("Plain paper", strings[(ushort)0]);
            Assert.Equal("Transparency", strings[(ushort)3]);
            Assert.Equal("Long edge", lang.GetStringForValue(FeatureOptionType.DuplexData_wDuplex, (ushort)1));
            // A switch reads On or Off, not the items of its capability.
            Assert.Equal("On", lang.GetStringForValue(FeatureOptionType.QualityData_bGlossy, (ushort)1));
        }

        [Fact]
        public void PaperNamesTakeTheUserPaperWhenADevicePaperHasTheSameId()
        {
            // 24577 is also the id of a device paper; the user's paper with that id wins, while
            // 24578 has no user paper and keeps the device name.
            handler.SetCustomPapers(new[] { new PaperSizeData { wPaperSize = 24577, szFormName = "My card" } });
            var lang = new LangService(handler);

            var strings = lang.GetStringsForSet(FeatureOptionType.PaperSizeData_wPaperSize, new List<object> { (ushort)9, (ushort)24577, (ushort)24578 });

            Assert.Equal("A4", strings[(ushort)9]);
            Assert.Equal("My card", strings[(ushort)24577]);
            Assert.Equal("Index card 3x5", strings[(ushort)24578]);
        }

        [Fact]
        public void ConflictingChangeIsCorrectedAndExplained()
        {
            var constraints = new FeatureConstraints(handler);
            using (var oldDM = handler.CreateDevmode(true))
            {
                oldDM.SetFeature((ushort)3, CapabilityType.ftPaperType);
                // The clone makes newDM equal to oldDM, so the only difference is the duplex
                // written next.
                var newDM = oldDM.Clone();
                newDM.SetFeature(new DuplexData { wDuplex = 1 }, CapabilityType.ftDuplex);
                string tooltip = null;
                List<CapabilityType> changes;

                // Returns true when it had to correct newDM; the corrected capabilities come back
                // in changes and the explanation in tooltip.
                bool corrected = constraints.ValidateUI(CapabilityType.ftDuplex, oldDM, newDM, handler.DefaultDevMode, ref tooltip, false, out changes, "Duplex");

                Assert.True(corrected);
                Assert.Equal((ushort)0, newDM.GetFeatureData<ushort>(CapabilityType.ftPaperType));
                Assert.Equal((ushort)1, newDM.GetFeatureData<DuplexData>(CapabilityType.ftDuplex).wDuplex);
                Assert.Equal(new[] { CapabilityType.ftPaperType }, changes);
                // The tooltip lists the conflicting new value, then what was changed to resolve
                // it, then the reasons, each line indented under its heading.
                Assert.Equal("Conflicting settings:\n  2-sided printing: Long edge\nChanged settings:\n  Paper type: Plain paper\n"
                    + "To use this setting:\n  Change the paper type.", tooltip);
            }
        }

        [Fact]
        public void ConflictingValueThatDidNotChangeIsLeftOutOfTheTooltip()
        {
            // Settings that already conflicted: the duplex value equals the old one, so the
            // comparison reports DEFAULT_COMPARE and no entry is listed under the heading.
            var constraints = new FeatureConstraints(handler);
            using (var oldDM = handler.CreateDevmode(true))
            {
                oldDM.SetFeature((ushort)4, CapabilityType.ftPaperType);
                oldDM.SetFeature(new DuplexData { wDuplex = 2 }, CapabilityType.ftDuplex);
                var newDM = oldDM.Clone();
                string tooltip = null;
                List<CapabilityType> changes;

                Assert.True(constraints.ValidateUI(CapabilityType.ftDuplex, oldDM, newDM, handler.DefaultDevMode, ref tooltip, true, out changes, "Duplex"));

                // The heading stays even when no entry follows it.
                Assert.Equal("Conflicting settings:\nChanged settings:\n  Paper type: Plain paper\nTo use this setting:\n  Change the paper type.", tooltip);
            }
        }

        [Fact]
        public void HarmlessChangeGivesNoTooltip()
        {
            var constraints = new FeatureConstraints(handler);
            using (var oldDM = handler.CreateDevmode(true))
            {
                var newDM = oldDM.Clone();
                newDM.SetFeature((ushort)2, CapabilityType.ftCopies);
                string tooltip = null;
                List<CapabilityType> changes;

                // A change that breaks no rule returns false, leaves tooltip null and changes
                // empty, and keeps the new value.
                Assert.False(constraints.ValidateUI(CapabilityType.ftCopies, oldDM, newDM, handler.DefaultDevMode, ref tooltip, false, out changes, "Copies"));

                Assert.Null(tooltip);
                Assert.Empty(changes);
                Assert.Equal((ushort)2, newDM.GetFeatureData<ushort>(CapabilityType.ftCopies));
            }
        }

        [Fact]
        public void ReasonMessageListsTheReasonsOrOnlyTheSpecialOne()
        {
            var constraints = new FeatureConstraints(handler);

            // The reasons are listed under one heading in the order they come after
            // frStaplerForPosition, whose own sentence goes last even though it is passed first.
            Assert.Equal("To use this setting:\n  Switch off 2-sided printing.\n  Change the paper type.\nStapling is not supported at this position.",
                constraints.GetReasonMessage(new List<FeatureReason> { FeatureReason.frStaplerForPosition, FeatureReason.frDuplex, FeatureReason.frPaperType }));
            // frLocked replaces the whole message, and frDuplex is not listed.
            Assert.Equal("This setting is fixed by the administrator.",
                constraints.GetReasonMessage(new List<FeatureReason> { FeatureReason.frDuplex, FeatureReason.frLocked }));
        }
    }
}
