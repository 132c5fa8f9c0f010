/*
 * Toggle button whose Add command saves the current print settings as a new preset. Assigning
 * ServiceAggregatorBuilder loads both localized tooltips and enables the command. AddExecute
 * collects name, description, icon and sharing in a modal FavoritePopup, saves the preset through
 * the builder's aggregator, then refreshes the favorites panel found by name and selects the new
 * entry.
 */
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using TouchBasedUI.Common;
using System.Linq;

namespace TouchBasedUI
{
	/// <summary>
	/// button for adding favorite (if any)
	/// </summary>
	public partial class FavoritesButton : ToggleButton
    {
		/// <summary>
		/// Tooltip content, an empty string until ServiceAggregatorBuilder replaces it with a
		/// localized bubble.
		/// </summary>
		public static readonly DependencyProperty PresetsTooltipProperty = DependencyProperty.Register("PresetsTooltip", typeof(object), typeof(FavoritesButton), new PropertyMetadata(""));
        public object PresetsTooltip
        {
            get { return GetValue(PresetsTooltipProperty); }
            set { SetValue(PresetsTooltipProperty, value); }
        }
		public static readonly DependencyProperty AddTooltipProperty = DependencyProperty.Register("AddTooltip", typeof(object), typeof(FavoritesButton), new PropertyMetadata(""));
        public object AddTooltip
        {
            get { return GetValue(AddTooltipProperty); }
            set { SetValue(AddTooltipProperty, value); }
        }

        public static readonly DependencyProperty FavoritesPanelProperty = DependencyProperty.Register("FavoritesPanel", typeof(System.Windows.DependencyObject), typeof(FavoritesButton), new PropertyMetadata(null));
        public DependencyObject FavoritesPanel
        {
            get { return (DependencyObject)GetValue(FavoritesPanelProperty); }
            set { SetValue(FavoritesPanelProperty, value); }
        }

		public FavoritesButton()
		{
			this.InitializeComponent();
		}

        private AggregatorBuilder _ServiceAggregatorBuilder;
        public AggregatorBuilder ServiceAggregatorBuilder
        {
            get { return _ServiceAggregatorBuilder; }
            set
            {
                _ServiceAggregatorBuilder = value;
                // Requires a non-null builder, since Main is read immediately to fetch the tooltip
                // texts.
                AddTooltip = new Bubble(_ServiceAggregatorBuilder.Main.LangService.GetControlLabelTooltip(FeatureOptionType.PreviewLayout, "SavePresetButton"));
                PresetsTooltip = new Bubble(_ServiceAggregatorBuilder.Main.LangService.GetControlLabelTooltip(FeatureOptionType.PreviewLayout, "PresetsLabel"));
            }
        }

        private ICommand _addCmd;
        public ICommand Add
        {
            get 
            {
                // Created once on first access and reused, so bindings see the same command
                // instance.
                if (_addCmd == null)
                    _addCmd = new RelayCommand((obj) => AddExecute(), (obj) => AddCanExecute());
                return _addCmd;
            }
        }

        private void AddExecute()
        {
            if (ServiceAggregatorBuilder == null) return;
            
            FavoritePopup dialog = new FavoritePopup(ServiceAggregatorBuilder.Main, FavoritePopup.DialogType.Add, PresetViewModel.GetAvailablePresetImages());

            dialog.IconId = PresetViewModel.DefaultPresetIconId;
            dialog.IsShared = false;
            dialog.Owner = Application.Current.MainWindow;

            // Nothing is saved when the dialog is cancelled or closed.
            if (dialog.ShowDialog() == true)
            {
                string newName = dialog.PresetName;
                // Description, icon and sharing are set on the preset's settings and persisted
                // only by the Save call that follows.
                ServiceAggregator sa = ServiceAggregatorBuilder.GetForPreset_WithCurrentDevMode_IfNew(newName);
                sa.PresetManager.GetSettings().Description = dialog.PresetDescription;
                sa.PresetManager.GetSettings().IconId = dialog.IconId;
                sa.PresetManager.GetSettings().IsShared = dialog.IsShared;
                sa.PresetManager.Save();

                //update fvorites
                FavoritesPanel fp = ((FrameworkElement)this.Parent).FindName("favoritesPanel") as FavoritesPanel;
                // The panel is looked up by name in the parent's name scope; if it is not found
                // the preset is still saved but no list is refreshed.
                if (fp != null)
                {
                    //update
                    fp.UpdateList();

                    //select new favorite
                    fp.SelectedPreset = fp.PresetCollection.FirstOrDefault(item => item.Name == newName);
                }
            }
        }
        /// <summary>
        /// Adding is allowed when no preset is selected, or when the last-used entry is selected
        /// and CountWithCurrentDevMode returns 1; it is off in the designer and while no builder is
        /// assigned.
        /// </summary>
        private bool AddCanExecute()
        {
            if (ServiceAggregatorBuilder == null) return false;
            if (System.ComponentModel.DesignerProperties.GetIsInDesignMode(this)) return false;
            return ((ServiceAggregatorBuilder.Main.PresetSelector.SelectedPresetName == null) ||
                (ServiceAggregatorBuilder.Main.PresetSelector.IsSelectedLastUsed && ServiceAggregatorBuilder.Main.PresetSelector.CountWithCurrentDevMode() == 1));
        }
    }
}
