/*
 * Checks the static DataToOptionMapping tables with no printer at all: option types map to their
 * capability and back, a capability with no options maps to null, and an option's binding reads
 * and writes one field of its capability's data.
 */
using TouchBasedUI.Common;
using Xunit;

namespace TouchBasedUI.Tests
{
    public class OptionModelTests
    {
        [Fact]
        public void MappingFindsTheCapabilityOfEachOptionBothWays()
        {
            // The first-page source is built from ftFirstPage data, not from ftPaperSource.
            Assert.Equal(CapabilityType.ftFirstPage, DataToOptionMapping.GetCapabilityType(FeatureOptionType.FirstLastPage_wPaperSource));
            Assert.Contains(FeatureOptionType.FirstLastPage_wPaperSource, DataToOptionMapping.GetOptionTypes(CapabilityType.ftFirstPage));
            Assert.DoesNotContain(FeatureOptionType.FirstLastPage_wPaperSource, DataToOptionMapping.GetOptionTypes(CapabilityType.ftPaperSource));
            Assert.Equal(CapabilityType.ftLayout, FeatureOptionType.LayoutData_wNupCount.GetCapabilityType());
            Assert.Equal(CapabilityType.ftUnknown, FeatureOptionType.Unknown.GetCapabilityType());
            Assert.Null(DataToOptionMapping.GetOptionTypes(CapabilityType.ftBannerSheet));
        }

        [Fact]
        public void BindingWritesIntoACopyOfTheData()
        {
            var binding = DataToOptionMapping.FeatureOptionBindings[FeatureOptionType.ColorAdjustment_PreferredColorSky];
            object data = new ColorAdjustmentData { wBrightness = 50 };

            // SetValue gives back a changed copy; the data passed in keeps PreferredColorSky 0, so
            // the caller must keep the returned object.
            var updated = (ColorAdjustmentData)binding.SetValue(data, (short)-2);

            Assert.Equal((short)-2, updated.PreferredColorSky);
            Assert.Equal((ushort)50, updated.wBrightness);
            Assert.Equal((short)0, ((ColorAdjustmentData)data).PreferredColorSky);
            Assert.Equal((short)-2, binding.GetValue(updated));
        }
    }
}
