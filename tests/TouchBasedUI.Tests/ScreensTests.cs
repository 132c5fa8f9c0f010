using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using TouchBasedUI.Common;
using Xunit;

namespace TouchBasedUI.Tests
{
    /// <summary>
    /// The WPF-free logic of the screens: the text validators of the job accounting and print
    /// mode fields, the paper size view model of the paper size popup, and the colour adjustment
    /// of the colour popup's preview. The options come from the main aggregator as the window
    /// gets it, with the store and the settings file in a temp folder.
    /// </summary>
    public class ScreensTests : PrinterTests
    {
        /// <summary>
        /// The validator as the text fields build it from their option (JobAccountingName,
        /// PrintModeName, PrintModePassword with slashAllowed false).
        /// </summary>
        private static JAValidator ValidatorOf(FeatureOptionTextInfo option, bool slashAllowed)
        {
            return new JAValidator(!option.IsAlphanum, option.IsAlphanumExtended, slashAllowed, option.RestrictedSymbols,
                                   option.MinLength, option.MaxLength, option.MaxDomainLength, string.Empty);
        }

        #region Text validators

        [Fact]
        public void JobAccountingUserIdBreakingTheDriversLengthRuleIsRefused()
        {
            // The driver allows 32 characters with up to 15 of a domain, so an ID without a domain
            // part keeps 32 - 15 - 1 = 16 characters for the user name; it allows digits only.
            var userId = (FeatureOptionTextInfo)main.Service.GetFeatureOption(FeatureOptionType.JobAccounting_szUserId);
            var validator = ValidatorOf(userId, true);

            Assert.True(validator.SetText(new string('1', 16)));
            Assert.False(validator.SetText(new string('1', 17)));
            Assert.True(validator.IsNeedReset);
            Assert.False(validator.SetText("12a4"));
        }

        [Fact]
        public void DomainAndUserPartsOfAnIdAreLimitedApart()
        {
            var validator = new JAValidator(false, false, true, null, 0, 32, 15, string.Empty);

            Assert.True(validator.SetText(new string('d', 15) + "\\" + new string('u', 16)));
            Assert.False(validator.SetText(new string('d', 16) + "\\u"));
            Assert.False(validator.SetText("d\\" + new string('u', 17)));
            // An ID without a domain part is valid as well.
            Assert.True(validator.SetText("user"));
            Assert.False(validator.IsNotValid);
        }

        [Fact]
        public void PrintModeFieldsTakeOnlyTheDriversCharactersUpToTheirLength()
        {
            var password = (FeatureOptionTextInfo)main.Service.GetFeatureOption(FeatureOptionType.PrintModeData_szPassword);
            var validator = ValidatorOf(password, false);

            Assert.True(validator.SetText("12345678"));
            Assert.False(validator.SetText("123456789"));
            Assert.False(validator.SetText("12/4"));

            // The job name takes letters and digits (PrintModeName allows the slash).
            var jobName = (FeatureOptionTextInfo)main.Service.GetFeatureOption(FeatureOptionType.PrintModeData_szJobName);
            Assert.True(ValidatorOf(jobName, true).SetText("Report"));
        }

        [Fact]
        public void CharacterSetsAndRestrictedSymbolsDecideWhatIsTyped()
        {
            var alphanumeric = new JAValidator(false, false, false, "#", 0, 20, 0, string.Empty);
            Assert.True(alphanumeric.SetText("User1"));
            Assert.False(alphanumeric.SetText("a\\b"));
            Assert.False(alphanumeric.SetText("a-b"));

            var extended = new JAValidator(false, true, false, "#", 0, 20, 0, string.Empty);
            Assert.True(extended.SetText("a-b/c"));
            Assert.False(extended.SetText("a#b"));
            Assert.False(extended.SetText("caf\u00e9"));
        }

        #endregion

        #region Paper sizes

        [Fact]
        public void PaperSizeAddedInTheListIsSavedAndJoinsThePaperSizeSet()
        {
            // The popup lists the user's sizes, adds a new one (100 x 150 mm, in tenths of a mm,
            // with the next user id) and renames it in the name box, which edits the shared data.
            var list = main.Service.GetPaperSizes().Select(paper => new PaperSizeViewModel(paper)).ToList();
            var added = new PaperSizeViewModel(new PaperSizeData { wPaperSize = (ushort)(SpecialConstants.CustomPaperSize + 1), wPaperWidth = 1000, wPaperLength = 1500, szFormName = string.Empty });
            list.Add(added);
            var changed = new List<string>();
            added.PropertyChanged += (sender, e) => changed.Add(e.PropertyName);
            added.DisplayName = "Card";

            main.Service.SavePaperSizes(list.Select(item => item.Data));
            var paperSize = main.Service.GetFeatureOption(FeatureOptionType.PaperSizeData_wPaperSize);
            paperSize.SetValue(added.Data.wPaperSize);
            main.BatchUpdate.Update(this, paperSize);

            Assert.Equal(new[] { "DisplayName" }, changed);
            Assert.Contains(added.Data.wPaperSize, ((FeatureOptionSetInfo)paperSize).Set.Cast<ushort>());
            var current = main.Service.GetFeatureData_Current<PaperSizeData>(CapabilityType.ftPaperSize);
            Assert.Equal("Card", main.Service.GetPaperSizes().Single().szFormName);
            Assert.Equal(1000, current.wPaperWidth);
            Assert.Equal(1500, current.wPaperLength);
        }

        #endregion

        #region Colour adjustment

        /// <summary>
        /// One Bgra32 pixel as the colour popup's preview holds it: blue, green, red, alpha.
        /// </summary>
        private static byte[] Adjusted(ushort brightness, ushort contrast, ushort saturation, ushort red, ushort green, ushort blue, bool isColor)
        {
            var pixel = new byte[] { 200, 100, 50, 255 };
            ImageProcessor.AdjustColors(pixel, 1, 1, brightness, contrast, saturation, red, green, blue, isColor);
            return pixel;
        }

        [Fact]
        public void PreviewFollowsTheColourAdjustments()
        {
            // 50 is neutral for every slider.
            Assert.Equal(new byte[] { 200, 100, 50, 255 }, Adjusted(50, 50, 50, 50, 50, 50, true));
            // Full brightness adds 51 to each channel.
            Assert.Equal(new byte[] { 251, 151, 101, 255 }, Adjusted(100, 50, 50, 50, 50, 50, true));
            // More red raises red and lowers the other two: 16 * (2 * 100 - 50 - 50) / 50 = 32.
            Assert.Equal(new byte[] { 184, 84, 82, 255 }, Adjusted(50, 50, 50, 100, 50, 50, true));
            // Without colour only brightness and contrast apply.
            Assert.Equal(new byte[] { 200, 100, 50, 255 }, Adjusted(50, 50, 50, 100, 50, 50, false));
        }

        [Fact]
        public void LowContrastPullsTowardsTheMiddleAndLowSaturationTowardsGrey()
        {
            var flat = Adjusted(50, 0, 50, 50, 50, 50, true);
            Assert.True(flat[0] < 200 && flat[2] > 50);

            var grey = Adjusted(50, 50, 0, 50, 50, 50, true);
            // Grey of the pixel: (50 * 77 + 100 * 150 + 200 * 29 + 128) / 256 = 96.
            Assert.True(grey[0] < 200 && grey[0] > 96);
            Assert.True(grey[2] > 50 && grey[2] < 96);
        }

        [Fact]
        public void PreferredColoursAdjustEachPixelOfAFlatAreaAlike()
        {
            // Two equal 3-byte pixels, full brightness, no hue shift for skin, grass and sky.
            var pixels = new byte[] { 50, 100, 200, 50, 100, 200 };
            ImageProcessor.AdjustCMS(pixels, 2, 1, 100, 50, 50, 0, 0, 0);
            Assert.Equal(pixels.Take(3), pixels.Skip(3));
        }

        #endregion
    }
}
