/*
 * Builds one dialog for three preset actions, with the dialog type fixed at construction. Delete
 * shows only a localized confirmation message. Add and Rename hide that message and show the edit
 * panel with localized labels and, when icons are given, the icon list. The edit panel's
 * visibility is the only trace of the type after construction, and btn_OK_CanExecute reads it
 * back. The four dependency properties hold the entered values; by default the name and
 * description are empty, the icon is the default preset icon and sharing is off.
 */
using System.Collections;
using System.Windows;
using TouchBasedUI.Common;

namespace TouchBasedUI
{
    /// <summary>
    /// Asks for the name, description, icon and sharing of a preset (Add, Rename) or confirms its
    /// deletion (Delete). The caller reads the properties back after ShowDialog returns true.
    /// </summary>
    public partial class FavoritePopup : PopupWindow
    {
        public enum DialogType { Add, Delete, Rename }

        public static readonly DependencyProperty PresetNameProperty =
            DependencyProperty.Register("PresetName", typeof(string), typeof(FavoritePopup), new PropertyMetadata(string.Empty));
        public static readonly DependencyProperty PresetDescriptionProperty =
            DependencyProperty.Register("PresetDescription", typeof(string), typeof(FavoritePopup), new PropertyMetadata(string.Empty));
        public static readonly DependencyProperty IconIdProperty =
            DependencyProperty.Register("IconId", typeof(ushort), typeof(FavoritePopup), new PropertyMetadata(PresetViewModel.DefaultPresetIconId));
        public static readonly DependencyProperty IsSharedProperty =
            DependencyProperty.Register("IsShared", typeof(bool), typeof(FavoritePopup), new PropertyMetadata(false));

        /// <summary>
        /// icons maps the icon ids to their images; null hides the icon choice.
        /// </summary>
        public FavoritePopup(ServiceAggregator aggregator, DialogType type, IDictionary icons)
        {
            InitializeComponent();
            // Set on the window itself, so every element inside inherits the same language service
            // through the attached property.
            this.SetLangService(aggregator.LangService);

            var lang = aggregator.LangService;
            // Delete returns early: the edit panel is collapsed, the icon map is ignored and no
            // focus handler is attached, so btn_OK_CanExecute returns true for it.
            if (type == DialogType.Delete)
            {
                Title = lang.GetControlLocalizedString(CapabilityType.ftPresets, "DeleteButton");
                tbMessage.Text = lang.GetLocalizedMessage(CapabilityType.ftPresets, "DeleteConfirmationMessageText");
                spEdit.Visibility = Visibility.Collapsed;
                return;
            }

            // Add and Rename take their title from the preview layout section, while the labels
            // below come from the presets section.
            Title = lang.GetControlLocalizedString(CapabilityType.ftPreviewLayout, type == DialogType.Add ? "SavePresetButton" : "RenameButton");
            tbMessage.Visibility = Visibility.Collapsed;
            tbNameLabel.Text = lang.GetControlLocalizedString(CapabilityType.ftPresets, "NameStatic");
            tbDescriptionLabel.Text = lang.GetControlLocalizedString(CapabilityType.ftPresets, "DescriptionStatic");
            cbShared.Content = lang.GetControlLocalizedString(CapabilityType.ftPresets, "SharedCheck");
            if (icons == null)
            {
                // With no icon map the list is hidden, and IconId keeps its default or whatever
                // the caller set.
                lbIcons.Visibility = Visibility.Collapsed;
            }
            else
            {
                lbIcons.ItemsSource = icons;
            }
            // Focus is set on Loaded, once the window's visual tree exists, so typing goes
            // straight into the name box.
            Loaded += (s, e) => tbName.Focus();
        }

        public string PresetName
        {
            get { return (string)GetValue(PresetNameProperty); }
            set { SetValue(PresetNameProperty, value); }
        }

        public string PresetDescription
        {
            get { return (string)GetValue(PresetDescriptionProperty); }
            set { SetValue(PresetDescriptionProperty, value); }
        }

        public ushort IconId
        {
            get { return (ushort)GetValue(IconIdProperty); }
            set { SetValue(IconIdProperty, value); }
        }

        public bool IsShared
        {
            get { return (bool)GetValue(IsSharedProperty); }
            set { SetValue(IsSharedProperty, value); }
        }

        /// <summary>
        /// A preset needs a name; the delete confirmation has none to check.
        /// </summary>
        protected override bool btn_OK_CanExecute()
        {
            // A collapsed edit panel means Delete, so OK is enabled. For Add and Rename, OK stays
            // disabled until PresetName passes the blank check.
            return spEdit.Visibility != Visibility.Visible || !PresetName.IsNullOrWhiteSpace();
        }
    }
}
