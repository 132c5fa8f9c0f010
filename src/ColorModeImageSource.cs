/*
 * Builds and maintains an observable list of image-and-tooltip items for a feature option's
 * choices. Each item's icon depends on whether its key equals the color mode and whether the
 * orientation option holds portrait. Both constructors validate their inputs, subscribe to batch
 * value updates and run Update once, so Source is filled before any caller reads it. On each
 * update the option's Set becomes a key-to-label dictionary, Source is reused when it holds
 * exactly the same keys and replaced otherwise, and then every item's Image and Tooltip are
 * refreshed.
 */
using System;
using System.Collections.Generic;
using TouchBasedUI.Common;
using System.Collections.ObjectModel;
using System.Linq;

namespace TouchBasedUI
{
    public class ColorModeImageSource: IImageSource
    {
        /// <summary>
        /// Translations must hold a label for every element of Option.Set; a missing element makes
        /// Update's indexer lookup throw KeyNotFoundException during construction or on a later
        /// update.
        /// </summary>
        public ColorModeImageSource(FeatureOptionSetInfo Option, IBatchUpdate updater, IFeatureService service, Dictionary<object, string> Translations, 
            FeatureOptionInfo orientation, LangService langService)
        {
            if (Option == null)
            {
                throw new ArgumentNullException("Option");
            }
            if (Translations == null)
            {
                throw new ArgumentNullException("Translations");
            }
            if (orientation == null)
            {
                throw new ArgumentNullException("orientation");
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
            this.service = service;
            Orientation = orientation;
            // The handler is attached before the first Update, and the updater keeps a reference
            // to this object for as long as the subscription exists.
            updater.ValuesUpdated += updater_ValuesUpdated;
            this.Translations = Translations;
            this.Option = Option;
            // This initial fill makes Source non-null, which UpdateImages needs because it
            // iterates Source without a null check.
            Update();
        }

        /// <summary>
        /// Same setup as the other constructor, but Translations stays null, so Update labels every
        /// item with an empty string.
        /// </summary>
        public ColorModeImageSource(FeatureOptionSetInfo Option, IBatchUpdate updater, IFeatureService service, 
            FeatureOptionInfo orientation, LangService langService)
        {
            if (Option == null)
            {
                throw new ArgumentNullException("Option");
            }
            if (orientation == null)
            {
                throw new ArgumentNullException("orientation");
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
            this.service = service;
            Orientation = orientation;
            updater.ValuesUpdated += updater_ValuesUpdated;
            this.Translations = null;
            this.Option = Option;
            Update();
        }

        /// <summary>
        /// Rebuilds when the option or the orientation is flagged after a reset or is among the
        /// event's initiators; orientation is included because the icon paths depend on its value.
        /// </summary>
        void updater_ValuesUpdated(object sender, ServiceUpdatedEventArgs e)
        {
            if (Option.IsNeedUpdateAfterReset ||
                e.Initiators.Contains(Option) ||
                Orientation.IsNeedUpdateAfterReset ||
                e.Initiators.Contains(Orientation))
            {
                Update();
            }
        }

        /// <summary>
        /// Set elements become dictionary keys, so a duplicate element in Option.Set makes
        /// ToDictionary throw ArgumentException.
        /// </summary>
        void Update()
        {
            if (Translations != null)
            {
                UpdateSource(Option.Set.ToDictionary(el => el, el => Translations[el]), Option.WarningSet, Option.ErrorSet);
            }
            else
            {
                UpdateSource(Option.Set.ToDictionary(el => el, el => string.Empty), Option.WarningSet, Option.ErrorSet);
            }
        }


        /// <summary>
        /// Reusing Source keeps the existing ImagedItem objects, so labels from set are applied
        /// only when a new collection is created; holders of a replaced collection keep the old
        /// object.
        /// </summary>
        private void UpdateSource(Dictionary<object, string> set, List<object> warnings, List<object> errors)
        {
            if (set == null)
            {
                throw new ArgumentNullException("set");
            }

            Source = NeedNewCollection(set) ? CreateNew(set) : Source;
            UpdateImages();
        }

        /// <summary>
        /// Returns true when there is no collection yet, when the counts differ, or when some key
        /// of set matches no item. Example: Source keys {1,2} and set keys {1,3} have equal counts,
        /// key 3 matches nothing, so the result is true. Because both sides have unique keys,
        /// checking one direction is enough once counts match.
        /// </summary>
        private bool NeedNewCollection(Dictionary<object, string> set)
        {
            bool result = Source == null;
            if (!result)
            {
                result = Source.Count != set.Count;
            }
            if (!result)
            {
                foreach (var el in set)
                {
                    // All is true only when no item's key equals el.Key, meaning this key is
                    // missing from Source.
                    result = Source.All(ee => !el.Key.Equals(ee.Key));
                    if (result)
                    {
                        break;
                    }
                }
            }
            return result;
        }

        private ObservableCollection<ImagedItem> CreateNew(Dictionary<object, string> set)
        {
            // Select is lazy; the ObservableCollection constructor enumerates it once, so each
            // ImagedItem is created exactly once.
            var items = set.Select(el => new ImagedItem(el.Key, el.Value));
            return new ObservableCollection<ImagedItem>(items);
        }

        /// <summary>
        /// Every item's Image is fetched through ImageCache.Instance from the path chosen for the
        /// current orientation, and its Tooltip comes from langService for the option type and key.
        /// </summary>
        public void UpdateImages(bool updateStates = false)
        {
            foreach (var el in Source)
            {
                el.Image = ImageCache.Instance.GetImage(GetImagePathForOption(Option.Type, el.Key, Orientation));
                el.Tooltip = langService.GetControlItemTooltip(Option.Type, el.Key);
            }
        }

        /// <summary>
        /// Overload that passes no warning or error lists.
        /// </summary>
        private void UpdateSource(Dictionary<object, string> set)
        {
            UpdateSource(set, null, null);
        }

        private FeatureOptionSetInfo Option { get; set; }
        private Dictionary<object, string> Translations { get; set; }
        public ObservableCollection<ImagedItem> Source { get; private set; }

        private FeatureOptionInfo Orientation { get; set; }
        private LangService langService { get; set; }
        private IFeatureService service { get; set; }

        /// <summary>
        /// Values are compared as boxed UInt16, so a key boxed as another numeric type with the
        /// same number does not match and falls to the other icon. Convert.ToUInt16 throws
        /// OverflowException for orientation values outside 0 to 65535.
        /// </summary>
        private string GetImagePathForOption(FeatureOptionType type, object key, FeatureOptionInfo orientation)
        {
            string result = null;

            // Portrait selects the first pair of icons; every other orientation value selects the
            // second pair.
            if (Equals(Convert.ToUInt16(orientation.Value), Convert.ToUInt16(DevModeDef.DMORIENT_PORTRAIT)))
            {
                if (Equals(key, Convert.ToUInt16(DevModeDef.ColorMode.Color)))
                {
                    result = "pack://application:,,,/TouchBasedUI;component/Res/List/list_cm_ic_c.png";
                }
                else
                {
                    result = "pack://application:,,,/TouchBasedUI;component/Res/List/list_cm_ic_g.png";
                }
            }
            else
            {
                if (Equals(key, Convert.ToUInt16(DevModeDef.ColorMode.Color)))
                {
                    result = "pack://application:,,,/TouchBasedUI;component/Res/List/list_cm_ic_c1.png";
                }
                else
                {
                    result = "pack://application:,,,/TouchBasedUI;component/Res/List/list_cm_ic_g1.png";
                }
            }

            return result;
        }
    }
}
