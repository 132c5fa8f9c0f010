/*
 * Works on favorites through main.PresetSelector, which lists and applies them, and through
 * builder, which gives each preset its own aggregator with a Service and a PresetManager for
 * editing and saving. The constructor loads the preset details before any test reads the list.
 * SetDuplex changes duplex through BatchUpdate with a null sender, as a panel edit does, so the
 * selector can see that the settings no longer match a preset. Add saves a new preset from the
 * current settings with a description and an icon id.
 */
using System.IO;
using System.Linq;
using TouchBasedUI.Common;
using Xunit;

namespace TouchBasedUI.Tests
{
    /// <summary>
    /// The favorites through the aggregators the program builds.
    /// </summary>
    public class PresetTests : PrinterTests
    {
        public PresetTests()
        {
            // As MainPanel does after LoadData: the list's entries are read from here on.
            main.Service.LoadPresetDetails();
        }

        private void SetDuplex(ushort value)
        {
            var duplex = main.Service.GetFeatureOption(FeatureOptionType.DuplexData_wDuplex);
            duplex.SetValue(value);
            main.BatchUpdate.Update(null, duplex);
        }

        private void Add(string name)
        {
            // Makes a new preset from the current settings if no preset has that name yet.
            var preset = builder.GetForPreset_WithCurrentDevMode_IfNew(name);
            preset.PresetManager.GetSettings().Description = "Mine";
            preset.PresetManager.GetSettings().IconId = 2038;
            preset.PresetManager.Save();
        }

        [Fact]
        public void AddedPresetHoldsTheCurrentSettingsAndAppliesThemBack()
        {
            // The last used settings, once changed, are no preset any more: Add is allowed.
            main.PresetSelector.SetSelectedPreset(main.PresetSelector.GetPresetNames()[0]);
            Assert.True(main.PresetSelector.IsSelectedLastUsed);
            SetDuplex(2);
            Assert.Null(main.PresetSelector.SelectedPresetName);
            Add("Short edge");
            SetDuplex(0);
            int unselected = 0;
            // Subscribed after the setup changes, so only the later change is counted.
            main.PresetSelector.PresetForcedUselectedEvent += (s, e) => unselected++;

            Assert.Contains("Short edge", main.PresetSelector.GetPresetNames());
            Assert.Equal("Mine", main.PresetSelector.GetPresetDescription("Short edge"));
            Assert.Equal((ushort)2038, main.PresetSelector.GetPresetimageId("Short edge"));
            Assert.True(main.PresetSelector.IsCustom("Short edge"));
            Assert.False(main.PresetSelector.IsCurrentPreset("Short edge"));
            Assert.NotEmpty(main.PresetSelector.GetPreset("Short edge").Details);

            main.PresetSelector.SetSelectedPreset("Short edge");

            Assert.Equal((ushort)2, main.Service.GetFeatureOption(FeatureOptionType.DuplexData_wDuplex).Value);
            Assert.True(main.PresetSelector.IsCurrentPreset("Short edge"));
            Assert.Equal("Short edge", main.PresetSelector.SelectedPresetName);
            // Only "Short edge" matches the settings now in use.
            Assert.Equal(1, main.PresetSelector.CountWithCurrentDevMode());

            SetDuplex(1);
            // Moving away from the applied preset raises the forced-unselect event once and clears
            // the selection.
            Assert.Equal(1, unselected);
            Assert.False(main.PresetSelector.IsCurrentPreset("Short edge"));
            Assert.Null(main.PresetSelector.SelectedPresetName);
        }

        [Fact]
        public void RenameAndDeleteChangeTheStoreButNotTheLastUsedEntry()
        {
            Add("Mine");
            var manager = builder.GetForPreset("Mine").PresetManager;
            // Renaming keeps the description, and the old name leaves the list.
            manager.GetSettings().SetPresetName("Ours");
            manager.Save();

            Assert.Contains("Ours", main.PresetSelector.GetPresetNames());
            Assert.DoesNotContain("Mine", main.PresetSelector.GetPresetNames());
            Assert.Equal("Mine", main.PresetSelector.GetPresetDescription("Ours"));

            builder.GetForPreset("Ours").PresetManager.Delete();
            Assert.DoesNotContain("Ours", main.PresetSelector.GetPresetNames());

            string lastUsed = main.PresetSelector.GetPresetNames()[0];
            Assert.True(main.PresetSelector.GetPreset(lastUsed).IsLastUsedSettings);
            Assert.Contains(lastUsed, main.PresetSelector.GetPresetNames());
        }

        [Fact]
        public void NewOrderIsKeptByTheNextStart()
        {
            var names = main.PresetSelector.GetPresetNames();
            // Keeps the last used entry first and reverses the rest.
            var reordered = new[] { names[0] }.Concat(names.Skip(1).Reverse()).ToList();

            main.PresetSelector.ChangePresetListOrder(reordered);
            builder.Dispose();
            // Disposing and opening again reloads the list, so the new order must have been saved.
            Open();

            Assert.Equal(reordered, main.PresetSelector.GetPresetNames());
        }

        [Fact]
        public void PresetThatBreaksTheDriversRulesIsNotValid()
        {
            // Booklet needs duplex: a preset saved with booklet and simplex would be corrected.
            var preset = builder.GetForPreset_WithCurrentDevMode_IfNew("Booklet simplex");
            var layout = preset.Service.GetFeatureOption(FeatureOptionType.LayoutData_wLayoutMode);
            var duplex = preset.Service.GetFeatureOption(FeatureOptionType.DuplexData_wDuplex);
            layout.SetValue((ushort)3);
            duplex.SetValue((ushort)0);
            // Both values are written into the preset's devmode in one call and saved; the saved
            // preset then breaks the rule, so it is not valid.
            preset.Service.UpdateOptions(new PresetItem { DevMode = preset.Service.CurrentDevMode }, new[] { layout, duplex });
            preset.PresetManager.Save();

            Assert.False(main.PresetSelector.GetPreset("Booklet simplex").NativePreset.IsValid);
            Assert.True(main.PresetSelector.GetPreset("2-sided printing").NativePreset.IsValid);
        }

        [Fact]
        public void DetailsNameThePageOrderOfTheStoredSettings()
        {
            // Right to left, chosen in portrait, stays stored when the orientation turns landscape.
            var preset = builder.GetForPreset_WithCurrentDevMode_IfNew("Two up");
            var options = new[] { FeatureOptionType.OrientationData_wOrientation, FeatureOptionType.LayoutData_wNupCount, FeatureOptionType.LayoutData_wNupLayout }
                .Select(preset.Service.GetFeatureOption).ToArray();
            // Orientation 2 with two pages right to left.
            options[0].SetValue((ushort)2);
            options[1].SetValue((ushort)DevModeDef.NupCount.Pages2);
            options[2].SetValue((ushort)DevModeDef.NupOrder.OrderRLD);
            preset.Service.UpdateOptions(new PresetItem { DevMode = preset.Service.CurrentDevMode }, options);
            preset.PresetManager.Save();
            // Details are loaded again so the newly saved preset gets its entries.
            main.Service.LoadPresetDetails();

            var order = main.PresetSelector.GetPreset("Two up").Details.Single(item => item.Type == FeatureOptionType.LayoutData_wNupLayout);
            // The stored order reads as the combo's "Up" item.
            Assert.Equal(main.LangService.GetItemLocalizedString(CapabilityType.ftLayout, "PageOrderCombo", "Up"), order.LocalizedValue);
            // Without a language service the order's text is not localized.
            Assert.Equal("Down", new PresetDetailItem { Type = order.Type, Value = (ushort)0 }.LocalizedValue);
        }
    }
}
