/*
 * Builds the item lists that option selectors bind to and keeps them in step with feature-service
 * updates. DefaultImageSelector and ScalingImageSelector each turn a set of option values plus
 * display strings into a key-to-text dictionary. They then either reuse or replace their
 * ObservableCollection of ImagedItem, depending on whether the keys changed, and give each item an
 * icon loaded through the shared ImageCache. Both subscribe to an IBatchUpdate in their
 * constructors and rebuild when a ValuesUpdated event concerns their option.
 * TexrInchSwitcherSource builds a plain TextItem list once, with no images.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Dynamic;
using System.Linq;
using System.Windows;
using TouchBasedUI.Common;
using System.Windows.Media;

namespace TouchBasedUI
{
    /// <summary>
    /// Process-wide cache of decoded bitmaps keyed by Uri, so each image file is loaded once and
    /// the same BitmapImage instance goes to every item that shows it.
    /// </summary>
    public class ImageCache
    {
		#region Constants

	    /// <summary>
	    /// Pack URI into this assembly's resources, used by both UpdateImages methods for items
	    /// whose service state is Warning.
	    /// </summary>
	    public const string WarningIconSource =
            "pack://application:,,,/TouchBasedUI;component/Res/Favorite/list/favor_list_war_ic.png";

	    /// <summary>
	    /// Pack URI used the same way for items whose service state is Error.
	    /// </summary>
	    public const string ErrorIconSource =
            "pack://application:,,,/TouchBasedUI;component/Res/Favorite/list/favor_list_erro_ic.png";
		#endregion

	    #region Fields

	    /// <summary>
	    /// Filled only by GetImage and never cleared, so it grows with the number of distinct image
	    /// paths requested.
	    /// </summary>
	    private Dictionary<Uri, System.Windows.Media.Imaging.BitmapImage> cache;

	    /// <summary>
	    /// Gets a image.
	    /// </summary>
	    /// <param name="path"></param>
	    /// <returns>The image. May be null if path is empty.</returns>
	    public System.Windows.Media.Imaging.BitmapImage GetImage(string path)
	    {
		    // Null, empty or whitespace-only paths return null at once, so the caller's item gets
		    // no image and nothing throws.
		    if (string.IsNullOrWhiteSpace(path))
		    {
				return null;
		    }

		    // The Uri(string) constructor needs an absolute URI, such as the pack URIs above; a
		    // relative path throws UriFormatException here, before the cache is checked.
		    var fullPath = new Uri(path);

		    if (!cache.ContainsKey(fullPath))
		    {
				var image = new System.Windows.Media.Imaging.BitmapImage();
				// A BitmapImage's properties can only be set between BeginInit and EndInit, and
				// EndInit starts loading from UriSource with these options, which make the decoder
				// ignore embedded colour profiles.
				image.BeginInit();
				image.CreateOptions = System.Windows.Media.Imaging.BitmapCreateOptions.IgnoreColorProfile;
				image.UriSource = fullPath;
				image.EndInit();
				cache[fullPath] = image;
		    }

		    return cache[fullPath];
	    }

	    #endregion

	    #region Static part

	    private static ImageCache _Instance;

	    private ImageCache()
	    {
		    cache = new Dictionary<Uri, System.Windows.Media.Imaging.BitmapImage>();
	    }

	    public static ImageCache Instance
	    {
		    // Created on first access, with no locking around the check and assignment.
		    get { return _Instance ?? (_Instance = new ImageCache()); }
	    }

	    #endregion
    }

	/// <summary>
	/// Text-only source. Its items are built once in the constructor from the language service
	/// strings for the option, and it subscribes to no update events, so they are never refreshed
	/// afterwards.
	/// </summary>
	public class TexrInchSwitcherSource: ITexrSource
	{
		#region Fields
		#endregion

		#region Properties
		
		public System.Collections.ObjectModel.ObservableCollection<TextItem> Source { get; private set; }

		#endregion

		public TexrInchSwitcherSource(FeatureOptionSetInfo Option, LangService langService)
		{
			if (Option == null)
			{
				throw new ArgumentNullException("Option");
			}

			if (langService == null)
			{
				throw new ArgumentNullException("langService");
			}

			// Each key/value pair from GetStringsForSet becomes one TextItem, in the order the
			// returned dictionary enumerates them.
			Source = new ObservableCollection<TextItem>(from el in langService.GetStringsForSet(Option.Type, Option.Set)
			                                            select new TextItem(el.Key, el.Value));
		}

		public void UpdateImages(bool updateStates = false)
		{
			// Nothing to do. Texts only.
		}
	}

	/// <summary>
	/// Image list for a single option. Keys come from Option.Set, texts from Translations or the
	/// language service, and images from ImageSelector paths through ImageCache. PropertyChanged
	/// for Source fires only when the collection instance is replaced.
	/// </summary>
	public class DefaultImageSelector : IImageSource, INotifyPropertyChanged
	{
		#region Fields

		private const string SourceName = "Source";

		/// <summary>
		/// When true, items use GetDetailsImagePathForOption instead of GetImagePathForOption.
		/// </summary>
		private bool isDetails;

		/// <summary>
		/// When true, CreateNew appends an extra paper-size edit entry after the option's own
		/// items.
		/// </summary>
		private bool isDisplayEditItem;

		private Action Unsubscribe;

		private ObservableCollection<ImagedItem> _Source;

		private FeatureOptionSetInfo Option { get; set; }

		private Dictionary<object, string> Translations { get; set; }

		public ObservableCollection<ImagedItem> Source
		{
			get { return _Source; }
			set
			{
				// Assigning the same instance is ignored, so UpdateSource can hand back the
				// existing collection without raising a change.
				if (ReferenceEquals(_Source, value)) return;
				_Source = value;
				RaisePropertyChanged(SourceName);
			}
		}

		private IFeatureService service { get; set; }

		private LangService langService { get; set; }

		#endregion

		/// <summary>
		/// Replaces the display strings and rebuilds at once; with useLangService true, the
		/// following Update overwrites them again with the language service strings.
		/// </summary>
		public void SetTranslations(Dictionary<object, string> Translations)
		{
			if (Translations == null)
			{
				throw new ArgumentNullException("Translations");
			}

			this.Translations = Translations;
			Update();
		}

		#region Constructors

        /// <summary>
        /// Starts as true, so the constructors without a useLangService argument always read
        /// strings from the language service.
        /// </summary>
        private bool useLangService = true;

		/// <summary>
		/// Each constructor checks its references, stores them and subscribes to
		/// updater.ValuesUpdated before calling Update, so the first Source is built from fully
		/// assigned state.
		/// </summary>
		public DefaultImageSelector(FeatureOptionSetInfo Option, IBatchUpdate updater, IFeatureService service, Dictionary<object, string> Translations, bool useLangService, LangService langService, bool isDetails = false)
		{ 
			if (Option == null)
			{
				throw new ArgumentNullException("Option");
			}

			if (Translations == null)
			{
				throw new ArgumentNullException("Translations");
			}

			if (service == null)
			{
				throw new ArgumentNullException("service");
			}

			if (langService == null)
			{
				throw new ArgumentNullException("langService");
			}

			this.langService = langService;
            this.useLangService = useLangService;
			this.isDetails = isDetails;
			this.service = service;
			updater.ValuesUpdated += updater_ValuesUpdated;
			this.Translations = Translations;
			this.Option = Option;
			// Option must be set before this call, because Update reads Option.Type and
			// Option.Set.
			Update();
		}
		public DefaultImageSelector(FeatureOptionSetInfo Option, IBatchUpdate updater, IFeatureService service, LangService langService, bool isDetails = false)
		{
			if (Option == null)
			{
				throw new ArgumentNullException("Option");
			}

			if (langService == null)
			{
				throw new ArgumentNullException("langService");
			}

			if (service == null)
			{
				throw new ArgumentNullException("service");
			}

			this.isDetails = isDetails;
			this.service = service;
			this.langService = langService;
			Unsubscribe = () => updater.ValuesUpdated -= updater_ValuesUpdated;
			updater.ValuesUpdated += updater_ValuesUpdated;
			this.Option = Option;
			Update();
		}

		public DefaultImageSelector(FeatureOptionSetInfo Option, IBatchUpdate updater, IFeatureService service, bool useLangService, LangService langService, bool isDetails = false)
		{
			if (Option == null)
			{
				throw new ArgumentNullException("Option");
			}

			if (service == null)
			{
				throw new ArgumentNullException("service");
			}

			if (langService == null)
			{
				throw new ArgumentNullException("langService");
			}

			this.isDetails = isDetails;
			this.useLangService = useLangService;
			this.langService = langService;
			this.service = service;
			updater.ValuesUpdated += updater_ValuesUpdated;
			// Translations starts as null here, so if useLangService is false, Update takes the
			// empty-string branch and every key in Option.Set becomes an item with empty text.
			Translations = null;
			this.Option = Option;
			Update();
		}

		public DefaultImageSelector(FeatureOptionSetInfo Option, IBatchUpdate updater, IFeatureService service, LangService langService, bool isDisplayEditItem, bool isDetails = false)
		{
			if (Option == null)
			{
				throw new ArgumentNullException("Option");
			}

			if (langService == null)
			{
				throw new ArgumentNullException("langService");
			}

			if (service == null)
			{
				throw new ArgumentNullException("service");
			}

			this.isDetails = isDetails;
			this.service = service;
			this.langService = langService;
			this.isDisplayEditItem = isDisplayEditItem;
			Unsubscribe = () => updater.ValuesUpdated -= updater_ValuesUpdated;
			updater.ValuesUpdated += updater_ValuesUpdated;
			this.Option = Option;
			Update();
		}

		#endregion

		#region Update methods

		/// <summary>
		/// Turns the option's value set into the key-to-text dictionary for UpdateSource. With
		/// translations, keys that have no translation are dropped: for Set {A, B, C} with
		/// translations for A and C, only A and C become items. Without translations every key is
		/// kept, with an empty string. ToDictionary throws ArgumentException if Option.Set holds
		/// the same key twice.
		/// </summary>
		private void Update()
		{
            if (useLangService)
            {
                Translations = langService.GetStringsForSet(Option.Type, Option.Set);
            }
            if (Translations != null)
            {
                UpdateSource(Option.Set.Where(el => Translations.ContainsKey(el)).ToDictionary(el => el, el => Translations[el]), Option.WarningSet, Option.ErrorSet);
            }
            else
            {
                UpdateSource(Option.Set.ToDictionary(el => el, el => string.Empty), Option.WarningSet, Option.ErrorSet);
            }
		}

		private void updater_ValuesUpdated(object sender, ServiceUpdatedEventArgs e)
		{
			// Rebuilds when the option asks to be refreshed after a reset or when it is one of the
			// batch's initiators; other batches are ignored.
			if (Option.IsNeedUpdateAfterReset || e.Initiators.Contains(Option))
			{
				Update();
			}
		}

		/// <summary>
		/// Keeps the existing collection when its keys match set, otherwise builds a new one.
		/// Either way, images are then reapplied with updateStates false, which also refreshes
		/// tooltips.
		/// </summary>
		private void UpdateSource(Dictionary<object, string> set, List<object> warnings, List<object> errors)
		{
			if (set == null)
			{
				throw new ArgumentNullException("set");
			}

			var items = NeedNewCollection(set)
				                 ? CreateNew(set)
				                 : Source;

			Source = items; // Fires the event, it's better to do it after everything is computed.
            UpdateImages();
		}

		/// <summary>
		/// Returns true when there is no collection yet, when the counts differ, or when some key
		/// of set is missing from Source. Example: for Source keys {A, B} and set keys {A, C}, the
		/// counts match, but C matches no item, so a new collection is built. A reused collection
		/// keeps its items' current Value texts.
		/// </summary>
		private bool NeedNewCollection(Dictionary<object, string> set)
		{
			// Check the collection isn't null.
			var result = Source == null;

			// Check the collections have the same length and the same keys.
			if (!result)
			{
				result = !(Source.Count == set.Count);
			}

			// Check the collections have the same length and the same keys.
			if (!result)
			{
				foreach (var el in set)
				{
					// All is true only if no existing item has this key, so the loop stops at the
					// first missing key.
					result = Source.All(ee => !Equals(ee.Key, el.Key));
					if (result)
						break;
				}
			}
			return result;
		}

		private ObservableCollection<ImagedItem> CreateNew(Dictionary<object, string> set)
		{
			var result = set.Select(el => new ImagedItem(el.Key, el.Value)).ToList();
            // The edit entry is always last, and its text comes from the language service's
            // paper-size combo strings. It makes Source one item longer than set, so every later
            // update builds a fresh collection.
            if (isDisplayEditItem)
                result.Add(new ImagedItem(SpecialConstants.PaperSizeCombo_EditItem, langService.GetItemLocalizedString(CapabilityType.ftPaperSize, "PaperSizeCombo", "EditItem")));
			return new ObservableCollection<ImagedItem>(result);
		}

		#endregion

		/// <summary>
		/// With updateStates false, every item gets its option image and tooltip. With updateStates
		/// true, the service state decides: Error and Warning items get the shared status icons,
		/// all others their option image, and tooltips are left unchanged.
		/// </summary>
		public void UpdateImages(bool updateStates = false)
		{
			System.Windows.Media.ImageSource warningIcon = null;
			System.Windows.Media.ImageSource errorIcon = null;
			// The two status icons are fetched once, before the loop, and only when states are
			// requested.
			if (updateStates)
			{
				warningIcon = ImageCache.Instance.GetImage(ImageCache.WarningIconSource);
				errorIcon = ImageCache.Instance.GetImage(ImageCache.ErrorIconSource);
			}

			foreach (var item in Source)
			{
				if (updateStates)
				{
					var state = service.GetItemState(Option.Type, item.Key);
					if (state == UIItemState.Error)
						item.Image = errorIcon;
					else if (state == UIItemState.Warning)
						item.Image = warningIcon;
					else
						item.Image = ImageCache.Instance.GetImage(isDetails ? 
							ImageSelector.GetDetailsImagePathForOption(Option.Type, item.Key)
							: ImageSelector.GetImagePathForOption(Option.Type, item.Key));
				}
				else
				{
				    item.Image = ImageCache.Instance.GetImage(isDetails ? 
					    ImageSelector.GetDetailsImagePathForOption(Option.Type, item.Key)
					    : ImageSelector.GetImagePathForOption(Option.Type, item.Key));
					item.Tooltip = langService.GetControlItemTooltip(Option.Type, item.Key);
				}
			}
		}

		private void UpdateSource(Dictionary<object, string> set)
		{
			UpdateSource(set, null, null);
		}

		#region INotifyPropertyChanged Members

		public event PropertyChangedEventHandler PropertyChanged;

		#endregion

		#region Private instance methods

		private void RaisePropertyChanged(string propName)
		{
		    // The handler is copied to a local first, so one removed between the null check and
		    // the call cannot be invoked as null.
		    var handler = PropertyChanged;
			if (handler != null)
			{
				handler(this, new PropertyChangedEventArgs(propName));
			}
		}

		#endregion

		#region Helpers for interface realization

		[System.Diagnostics.Conditional("DEBUG")]
		[System.Diagnostics.DebuggerStepThrough]
		public void VerifyPropertyName(string propertyName)
		{
			if (propertyName != string.Empty)
			{
				var myType = GetType();
				var pi = myType.GetProperty(propertyName);
			}
		}

		#endregion
	}

	/// <summary>
	/// Image list for scaling: a leading MinusOne entry followed by every paper size in
	/// paperSize.Set, with images and states looked up under the paper-size option type. Unlike
	/// DefaultImageSelector, it raises no notification when Source is replaced.
	/// </summary>
	public class ScalingImageSelector : IImageSource
	{
		#region Fields

		private bool isDetails;

		private FeatureOptionSetInfo scalingMode { get; set; }
		private FeatureOptionSetInfo paperSize { get; set; }
		private Dictionary<object, string> Translations { get; set; }
		public ObservableCollection<ImagedItem> Source { get; private set; }
		private IFeatureService service { get; set; }

		#endregion

		public void SetTranslations(Dictionary<object, string> Translations)
		{
			if (Translations == null)
			{
				throw new ArgumentNullException("Translations");
			}

			this.Translations = Translations;
			Update();
		}

		#region Constructors

		public ScalingImageSelector(FeatureOptionSetInfo scalingMode, FeatureOptionSetInfo paperSize, IBatchUpdate updater, IFeatureService service, Dictionary<object, string> Translations, bool isDetails = false)
		{
			if (scalingMode == null)
			{
				throw new ArgumentNullException("scalingMode");
			}

			if (paperSize == null)
			{
				throw new ArgumentNullException("paperSize");
			}

			if (Translations == null)
			{
				throw new ArgumentNullException("Translations");
			}

			if (service == null)
			{
				throw new ArgumentNullException("service");
			}
			this.isDetails = isDetails;
			this.service = service;
			updater.ValuesUpdated += updater_ValuesUpdated;
			this.Translations = Translations;
			this.scalingMode = scalingMode;
			this.paperSize = paperSize;
			Update();
		}

		#endregion

		#region Update methods

		private void Update()
		{
			// Capacity covers the paper sizes plus the leading entry; for example, three sizes
			// give four keys.
			var set = new List<object>(paperSize.Set.Count + 1);
			set.Add(SpecialConstants.MinusOne); //fit to page
			set.AddRange(paperSize.Set);

			if (Translations != null)
			{
				// The MinusOne entry survives only if Translations has a string for it, like any
				// paper size.
				UpdateSource(set.Where(el => Translations.ContainsKey(el)).ToDictionary(el => el, el => Translations[el]));
			}
			else
			{
				UpdateSource(set.ToDictionary(el => el, el => string.Empty));
			}
		}

		private void updater_ValuesUpdated(object sender, ServiceUpdatedEventArgs e)
		{
			// Only batches that involve paperSize trigger a rebuild.
			if (paperSize.IsNeedUpdateAfterReset || e.Initiators.Contains(paperSize))
			{
				Update();
			}
		}

		/// <summary>
		/// Same reuse-or-replace rule as in DefaultImageSelector. Because Source has a private
		/// setter with no notification, a replaced collection is seen only by code that reads
		/// Source again.
		/// </summary>
		private void UpdateSource(Dictionary<object, string> set)
		{
			if (set == null)
			{
				throw new ArgumentNullException("set");
			}

			var items = NeedNewCollection(set)
				                 ? CreateNew(set)
				                 : Source;

			Source = items; // Fires the event, it's better to do it after everything is computed.
            UpdateImages();
		}

		/// <summary>
		/// Same key comparison as DefaultImageSelector.NeedNewCollection: true when there is no
		/// collection, the counts differ, or a key of set is missing from Source.
		/// </summary>
		private bool NeedNewCollection(Dictionary<object, string> set)
		{
			// Check the collection isn't null.
			var result = Source == null;

			// Check the collections have the same length and the same keys.
			if (!result)
			{
				result = !(Source.Count == set.Count);
			}

			// Check the collections have the same length and the same keys.
			if (!result)
			{
				foreach (var el in set)
				{
					result = Source.All(ee => !Equals(ee.Key, el.Key));
					if (result)
						break;
				}
			}
			return result;
		}

		private ObservableCollection<ImagedItem> CreateNew(Dictionary<object, string> set)
		{
			// There is no edit entry here, so the item count equals the dictionary size, and an
			// update with unchanged keys reuses the collection.
			var result = set.Select(el => new ImagedItem(el.Key, el.Value));
			return new ObservableCollection<ImagedItem>(result);
		}

		#endregion

		/// <summary>
		/// This class never sets tooltips; only images change.
		/// </summary>
		public void UpdateImages(bool updateStates = false)
		{
			System.Windows.Media.ImageSource warningIcon = null;
			System.Windows.Media.ImageSource errorIcon = null;
			if (updateStates)
			{
				warningIcon = ImageCache.Instance.GetImage(ImageCache.WarningIconSource);
				errorIcon = ImageCache.Instance.GetImage(ImageCache.ErrorIconSource);
			}

			foreach (var item in Source)
			{
				if (updateStates)
				{
					// The MinusOne entry is never looked up in the service, so it keeps None and
					// falls through to the ordinary image lookup.
					var state = UIItemState.None; 
					//fit to page has no icon:
					if (!Equals(item.Key, SpecialConstants.MinusOne))
					{
						state = service.GetItemState(paperSize.Type, item.Key);
					}
					if (state == UIItemState.Error)
						item.Image = errorIcon;
					else if (state == UIItemState.Warning)
						item.Image = warningIcon;
					else
						item.Image = ImageCache.Instance.GetImage(isDetails ? 
						ImageSelector.GetDetailsImagePathForOption(paperSize.Type, item.Key)
						: ImageSelector.GetImagePathForOption(paperSize.Type, item.Key));
				}
				else
				{
				    item.Image = ImageCache.Instance.GetImage(isDetails ? 
					    ImageSelector.GetDetailsImagePathForOption(paperSize.Type, item.Key)
					    : ImageSelector.GetImagePathForOption(paperSize.Type, item.Key));
				}
			}
		}
    }
}
