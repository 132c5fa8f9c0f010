// SKELETON (being replaced by issue 7): the busy indicator of the main window.
using System;
using System.Collections;
using System.Windows;
using System.Windows.Controls;
using TouchBasedUI.Common;

namespace TouchBasedUI
{
    public class ProgressRing : Control
    {
    }
}
