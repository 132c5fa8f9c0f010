// SKELETON (being replaced by issue 6): the add, rename and delete dialog of a preset.
using System;
using System.Collections;
using System.Windows;
using System.Windows.Controls;
using TouchBasedUI.Common;

namespace TouchBasedUI
{
    public class FavoritePopup : Window
    {
        public enum DialogType { Add, Delete, Rename }
        public FavoritePopup(ServiceAggregator aggregator, DialogType type, IDictionary icons) { throw new NotImplementedException(); }
        public string PresetName { get; set; }
        public string PresetDescription { get; set; }
        public ushort IconId { get; set; }
        public bool IsShared { get; set; }
    }
}
