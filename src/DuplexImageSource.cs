/*
 * Supplies the duplex choices as ImagedItem entries carrying icons, tooltips and enabled flags,
 * and keeps them in step with the feature service. Option.Set is turned into a key dictionary,
 * Source is reused or replaced, and then the items are refreshed. Icons come from either the list
 * or the details path set, chosen by isDetails and the orientation option. Updates are triggered
 * by batch value events naming the option or orientation, by reset flags, or by CheckChanged
 * finding that the choices or any choice's service state differ from the snapshot in itmStates.
 * UpdateImages either shows warning and error state icons or sets enabled flags, reason tooltips
 * and regular icons.
 */
using System;
using System.Collections.Generic;
using TouchBasedUI.Common;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Media;
using TouchBasedUI.Common.Services;

namespace TouchBasedUI
{
    public class DuplexImageSource: IImageSource
    {
        /// <summary>
        /// Used by UpdateImages to turn the reasons returned for an Error item into tooltip text.
        /// </summary>
        LangService langService;
        FeatureConstraints constraints;
        /// <summary>
        /// Selects, for every item, between the details icon paths and the list icon paths.
        /// </summary>
        private bool IsDetails;

        private IFeatureService service { get; set; }

        /// <summary>
        /// Translations is set to null here, so every item is labeled with an empty string.
        /// </summary>
        public DuplexImageSource(FeatureOptionSetInfo Option, IBatchUpdate updater, 
            IFeatureService service, FeatureConstraints constraints, LangService langService,
            FeatureOptionInfo orientation, bool isDetails)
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
            if (constraints == null)
            {
                throw new ArgumentNullException("constraints");
            }
            IsDetails = isDetails;
            this.service = service;
            this.langService = langService;
            Orientation = orientation;
            this.constraints = constraints;
            // The handler is attached before the first Update; the updater keeps a reference to
            // this object while subscribed.
            updater.ValuesUpdated += updater_ValuesUpdated;
            this.Translations = null;
            this.Option = Option;
            // itmStates is still empty at this point, so the first CheckChanged call on a
            // non-empty set sees differing counts and rebuilds the snapshot.
            Update();
        }

        /// <summary>
        /// Because || short-circuits, CheckChanged runs only when none of the earlier conditions
        /// hold. The itmStates snapshot is therefore refreshed only on events not already triggered
        /// by the option or orientation, and it can lag behind until such an event arrives.
        /// </summary>
        void updater_ValuesUpdated(object sender, ServiceUpdatedEventArgs e)
        {
            if (Option.IsNeedUpdateAfterReset||
                e.Initiators.Contains(Option)||
                Orientation.IsNeedUpdateAfterReset||
                e.Initiators.Contains(Orientation) || CheckChanged())
            {
                Update();
            }
        }

        /// <summary>
        /// Returns true when the choices or their service states changed since the last call, and
        /// brings itmStates up to date as it goes. When counts differ, the snapshot is rebuilt from
        /// scratch. When counts match, each element is looked up: missing ones are added, and
        /// present ones are re-queried and overwritten when their state differs.
        /// </summary>
        bool CheckChanged()
        {
            bool res = Option.Set.Count != itmStates.Count;
            if (!res)
            {
                foreach (var itm in Option.Set)
                {
                    bool contains = itmStates.ContainsKey(itm);
                    if (!contains)
                    {
                        // Adding a missing element can leave the snapshot larger than Set; the
                        // count check below removes the leftover entries.
                        itmStates.Add(itm, service.GetItemState(Option.Type, itm));
                        res = true;
                    }
                    if (contains)
                    {
                        var state = service.GetItemState(Option.Type, itm);
                        // The state is queried again on every call, so this method calls the
                        // service once per element each time it runs.
                        bool equal = itmStates[itm] == state;
                        res = res || !equal;
                        if (!equal)
                        {
                            itmStates[itm] = state;
                            res = true;
                        }
                    }
                }
                // Example: snapshot {1,2} and Set {1,3}. Key 3 is added, giving {1,2,3}. Its count
                // of 3 differs from 2, so key 2 is removed and the result is true.
                if(Option.Set.Count != itmStates.Count)
                {
                    res = true;
                    // ToList copies the entries first, because removing keys while enumerating the
                    // dictionary itself would throw.
                    foreach(var itm in itmStates.ToList())
                    {
                        if(!Option.Set.Contains(itm.Key))
                        {
                            itmStates.Remove(itm.Key);
                        }
                    }
                }
            }
            else
            {
                // Reached when the counts differ, including the first call with an empty snapshot;
                // the result is already true, and each element gets exactly one GetItemState call.
                itmStates.Clear();
                Option.Set.ForEach((el) => 
                {
                    itmStates.Add(el, service.GetItemState(Option.Type, el)); 
                });
            }

            return res;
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
        /// only when a new collection is created.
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
        /// True when there is no collection yet, the counts differ, or some key of set matches no
        /// item; with unique keys and equal counts, checking one direction is enough.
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
            // Select is lazy; the ObservableCollection constructor enumerates it once, creating
            // each ImagedItem exactly once.
            var items = set.Select(el => new ImagedItem(el.Key, el.Value));
            return new ObservableCollection<ImagedItem>(items);
        }

        /// <summary>
        /// With updateStates true, only images change: Error and Warning items get shared state
        /// icons and other items get their regular icon. With false, IsEnabled, Tooltip and the
        /// regular icon are set for every item, replacing any state icon shown before.
        /// </summary>
        public void UpdateImages(bool updateStates = false)
        {
            ImageSource warn_src = null;
            ImageSource err_src = null;
            // The two state icons are loaded once before the loop and the same ImageSource
            // instances are shared by every matching item.
            if(updateStates)
            {
                warn_src = ImageCache.Instance.GetImage(ImageCache.WarningIconSource);
                err_src = ImageCache.Instance.GetImage(ImageCache.ErrorIconSource);
            }

            foreach (var el in Source)
            {
                if (updateStates)
                {
                    var state = service.GetItemState(Option.Type, el.Key);
                    if (state == UIItemState.Error)
                    {
                        el.Image = err_src;
                    }
                    else if (state == UIItemState.Warning)
                    {
                        el.Image = warn_src;
                    }
                    else
                    {
                        el.Image = ImageCache.Instance.GetImage(IsDetails ? GetImagePathForDetailsOption(Option.Type, el.Key, Orientation) : GetImagePathForOption(Option.Type, el.Key, Orientation));
                    }
                }
                else
                {

                    // The tooltip is cleared first so that it stays null when the option is
                    // disabled, because both branches below set it only when Option.IsDisabled is
                    // false.
                    el.Tooltip = null;
                    List<FeatureReason> reasons;
                    // This overload also returns the reasons behind the state; they are passed to
                    // constraints to build the Error tooltip.
                    var st = service.GetItemState(Option.Type, el.Key, out reasons);
                    if (st == UIItemState.Error)
                    {
                        // Only Error disables an item; Warning and every other state fall into the
                        // enabled branch.
                        el.IsEnabled = false;
                        if (!Option.IsDisabled)
                        {
                            var msg = constraints.GetReasonMessage(reasons, string.Empty);
                            // When the reason message is null or empty, the regular localized item
                            // tooltip is used instead.
                            el.Tooltip = Helpers.IsNullOrEmpty(msg) ? langService.GetControlItemTooltip(Option.Type, el.Key) : msg;
                        }
                    }
                    else
                    {
                        el.IsEnabled = true;
                        if (!Option.IsDisabled)
                        {
                            el.Tooltip = langService.GetControlItemTooltip(Option.Type, el.Key);
                        }
                    }

                    // In this mode the image is always reset to the regular icon, replacing any
                    // warning or error icon set by an earlier call with updateStates true.
                    el.Image = ImageCache.Instance.GetImage(IsDetails ? GetImagePathForDetailsOption(Option.Type, el.Key, Orientation) : GetImagePathForOption(Option.Type, el.Key, Orientation));
                }
            }
        }

        private void UpdateSource(Dictionary<object, string> set)
        {
            UpdateSource(set, null, null);
        }

        private FeatureOptionSetInfo Option { get; set; }
        private Dictionary<object, string> Translations { get; set; }
        public ObservableCollection<ImagedItem> Source { get; private set; }

        private FeatureOptionInfo Orientation { get; set; }
        /// <summary>
        /// Portrait selects the first four icons and any other orientation value selects the second
        /// four. The key must be a boxed UInt16 equal to a duplex constant to match one of the
        /// three named cases; every other key gets the final icon.
        /// </summary>
        private string GetImagePathForOption(FeatureOptionType type, object key, FeatureOptionInfo orientation)
        {
            string result = null;

            if (Equals(Convert.ToUInt16(orientation.Value), Convert.ToUInt16(DevModeDef.DMORIENT_PORTRAIT)))
            {
                if (Equals(key, Convert.ToUInt16(DevModeDef.DuplexMode.DuplexPrinter)))
                {
                    result = "pack://application:,,,/TouchBasedUI;component/Res/List/list_ds_ic_1.png";
                }
                else if (Equals(key, Convert.ToUInt16(DevModeDef.DuplexMode.DuplexLongEdge)))
                {
                    result = "pack://application:,,,/TouchBasedUI;component/Res/List/list_ds_ic_3.png";
                }
                else if (Equals(key, Convert.ToUInt16(DevModeDef.DuplexMode.DuplexShortEdge)))
                {
                    result = "pack://application:,,,/TouchBasedUI;component/Res/List/list_ds_ic_4.png";
                }
                else
                {
                    result = "pack://application:,,,/TouchBasedUI;component/Res/List/list_ds_ic_2.png";
                }
            }
            else
            {
                if (Equals(key, Convert.ToUInt16(DevModeDef.DuplexMode.DuplexPrinter)))
                {
                    result = "pack://application:,,,/TouchBasedUI;component/Res/List/list_ds_ic_11.png";
                }
                else if (Equals(key, Convert.ToUInt16(DevModeDef.DuplexMode.DuplexLongEdge)))
                {
                    result = "pack://application:,,,/TouchBasedUI;component/Res/List/list_ds_ic_33.png";
                }
                else if (Equals(key, Convert.ToUInt16(DevModeDef.DuplexMode.DuplexShortEdge)))
                {
                    result = "pack://application:,,,/TouchBasedUI;component/Res/List/list_ds_ic_44.png";
                }
                else
                {
                    result = "pack://application:,,,/TouchBasedUI;component/Res/List/list_ds_ic_22.png";
                }
            }

            return result;
        }

        /// <summary>
        /// Same decision structure as the list version, returning resources from the details
        /// folder; keys matching none of the three duplex constants get the last icon of each
        /// group.
        /// </summary>
        private string GetImagePathForDetailsOption(FeatureOptionType type, object key, FeatureOptionInfo orientation)
        {
            string result = null;

            if (Equals(Convert.ToUInt16(orientation.Value), Convert.ToUInt16(DevModeDef.DMORIENT_PORTRAIT)))
            {
                if (Equals(key, Convert.ToUInt16(DevModeDef.DuplexMode.DuplexPrinter)))
                {
                    result = "pack://application:,,,/TouchBasedUI;component/Res/Details/det_set_duplex_printer_ic.png";
                }
                else if (Equals(key, Convert.ToUInt16(DevModeDef.DuplexMode.DuplexLongEdge)))
                {
                    result = "pack://application:,,,/TouchBasedUI;component/Res/Details/det_set_duplex_long_ic.png";
                }
                else if (Equals(key, Convert.ToUInt16(DevModeDef.DuplexMode.DuplexShortEdge)))
                {
                    result = "pack://application:,,,/TouchBasedUI;component/Res/Details/det_set_duplex_short_ic.png";
                }
                else
                {
                    result = "pack://application:,,,/TouchBasedUI;component/Res/Details/det_set_duplex_none_ic.png";
                }
            }
            else
            {
                if (Equals(key, Convert.ToUInt16(DevModeDef.DuplexMode.DuplexPrinter)))
                {
                    result = "pack://application:,,,/TouchBasedUI;component/Res/Details/det_set_duplex01_printer_ic.png";
                }
                else if (Equals(key, Convert.ToUInt16(DevModeDef.DuplexMode.DuplexLongEdge)))
                {
                    result = "pack://application:,,,/TouchBasedUI;component/Res/Details/det_set_duplex01_long_ic.png";
                }
                else if (Equals(key, Convert.ToUInt16(DevModeDef.DuplexMode.DuplexShortEdge)))
                {
                    result = "pack://application:,,,/TouchBasedUI;component/Res/Details/det_set_duplex01_short_ic.png";
                }
                else
                {
                    result = "pack://application:,,,/TouchBasedUI;component/Res/Details/det_set_duplex01_none_ic.png";
                }
            }
            return result;
        }

        /// <summary>
        /// Snapshot of the last seen service state per choice key. It starts empty and is read and
        /// written only by CheckChanged.
        /// </summary>
        private Dictionary<object, UIItemState> itmStates = new Dictionary<object, UIItemState>();
    }
}
