// SKELETON (being replaced by issue 8): a slider over the items of a set.
using System;
using System.Collections;
using System.Windows;
using System.Windows.Controls;
using TouchBasedUI.Common;

namespace TouchBasedUI
{
    public class TouchSlider : Slider
    {
        public int ItemsCount { get; set; }
        public int SelectedValue { get; set; }
    }
}
