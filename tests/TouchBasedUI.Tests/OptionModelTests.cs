using System.Collections.Generic;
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

            var updated = (ColorAdjustmentData)binding.SetValue(data, (short)-2);

            Assert.Equal((short)-2, updated.PreferredColorSky);
            Assert.Equal((ushort)50, updated.wBrightness);
            Assert.Equal((short)0, ((ColorAdjustmentData)data).PreferredColorSky);
            Assert.Equal((short)-2, binding.GetValue(updated));
        }

        [Fact]
        public void SetValueKeepsTheOldValueUntilReset()
        {
            var option = new FeatureOptionSetInfo(FeatureOptionType.Copies, new object[] { (ushort)1, (ushort)2 });
            option.SetValue((ushort)1);
            option.ResetOldValue();

            // A value outside the set is taken: some options hold an index while the set holds records.
            option.SetValue((ushort)7);

            Assert.Equal((ushort)1, option.OldValue);
            Assert.Equal((ushort)7, option.Value);
            option.ResetOldValue();
            Assert.Equal((ushort)7, option.OldValue);
            Assert.True(option.IsVisible && option.IsEnabled && !option.IsDisabled);
            Assert.NotNull(option.Reasons);
        }

        [Fact]
        public void CloneKeepsTheTypeAndOwnsItsLists()
        {
            var shared = new List<object> { (ushort)1, (ushort)0 };
            var option = new FeatureOptionSetWithAttributeInfo(FeatureOptionType.JobAccounting_wEncryption, shared);
            option.ItemToAttribute[(ushort)1] = true;
            option.Reasons.Add(FeatureReason.frColor);
            shared.Clear();

            var clone = option.Clone();
            ((FeatureOptionSetInfo)clone).Set.Add((ushort)5);
            ((FeatureOptionSetWithAttributeInfo)clone).ItemToAttribute.Clear();
            clone.Reasons.Clear();
            clone.SetValue((ushort)1);

            Assert.IsType<FeatureOptionSetWithAttributeInfo>(clone);
            Assert.Equal(new object[] { (ushort)1, (ushort)0 }, option.Set);
            Assert.Single(option.ItemToAttribute);
            Assert.Single(option.Reasons);
            Assert.Null(option.Value);
        }

        [Fact]
        public void HelpersEqualsComparesNumbersAcrossEnumsAndBoxes()
        {
            Assert.True(Helpers.Equals((ushort)4, DevModeDef.HoldMode.ModeConf));
            Assert.False(Helpers.Equals((ushort)5, DevModeDef.HoldMode.ModeConf));
            Assert.True(Helpers.Equals(2, (ushort)2));
            Assert.False(Helpers.Equals(null, (ushort)0));
            Assert.True(Helpers.Equals("a", "a"));
        }
    }
}
