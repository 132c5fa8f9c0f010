using System;
using System.Linq;

namespace TouchBasedUI.Common
{
    /// <summary>
    /// Settings of preset
    /// </summary>
    public class PresetSettings
    {
        /// <summary>
        /// Image keys are built from the preset name, so a rename moves the image to a different
        /// key; GetOldKeyForImage still gives the saved one.
        /// </summary>
        private const string propBagImageKeyTemplate = "{0}_preset_cust_image";

        private FeatureHandlerService handlerService;
        /// <summary>
        /// Pending image, kept until Save; null means none is pending.
        /// </summary>
        private byte[] newImage;

        /// <summary>
        /// Gets the value indicating whether this preset was deleted or not
        /// </summary>
        public bool Deleted { get; private set; }

        /// <summary>
        /// Gets the value indicating whether this preset should show errors on load
        /// or not
        /// </summary>
        public bool ShowError { get; private set; }

        /// <summary>
        /// Gets the preset name
        /// </summary>
        public string Name { get; private set; }

        /// <summary>
        /// Gets or sets the preset description
        /// </summary>
        public string Description { get; set; }

        /// <summary>
        /// Gets or sets preset icon identifier
        /// </summary>
        public UInt16 IconId { get; set; }

        /// <summary>
        /// Gets or sets the value indicating whether this preset 
        /// is shared or not
        /// </summary>
        public bool IsShared { get; set; }

        /// <summary>
        /// Gets the saved preset name
        /// </summary>
        internal string CurrentPresetName { get; private set; }

        /// <summary>
        /// Gets the value indicating whether preset name was changed
        /// </summary>
        internal bool IsNameNew
        {
            // Object.Equals is null-safe and compares the text ordinally.
            get { return !Object.Equals(CurrentPresetName, Name); }
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="service">Handler service</param>
        /// <param name="presetName">Preset name</param>
        internal PresetSettings(FeatureHandlerService service, string presetName)
        {
            if (service == null)
            {
                throw new ArgumentNullException("service");
            }

            // Null means storage has not yet been read for the saved name.
            isOldImageEmpty = null;

            handlerService = service;
            ShowError = handlerService.GetPresetShowError(presetName);
            CurrentPresetName = presetName;
            Name = CurrentPresetName;
        }

        /// <summary>
        /// Sets the preset name
        /// </summary>
        /// <param name="name">Preset name</param>
        public void SetPresetName(string name)
        {
            if (Deleted)
            {
                throw new InvalidOperationException("Preset was deleted");
            }

            Name = name;
        }

        /// <summary>
        /// Sets the value indicating whether this preset should show
        /// errors on load or not
        /// </summary>
        /// <param name="val">True if shows errors</param>
        public void SetShowError(bool val)
        {
            ShowError = val;
        }

        /// <summary>
        /// Returns true if old image was not assigned
        /// </summary>
        /// <returns>True if not</returns>
        internal bool GetIsOldImageEmpty()
        {
            bool result = false;
            // A blank saved name counts as no old image, without a storage read.
            if (string.IsNullOrWhiteSpace(CurrentPresetName))
            {
                result = true;
            }
            else
            {
                if (!isOldImageEmpty.HasValue)
                {
                    // Called only for its side effect of filling isOldImageEmpty; the bytes are
                    // discarded.
                    GetImageFromStorage();
                }
                result = isOldImageEmpty.Value;
            }

            return result;
        }

        private bool? isOldImageEmpty { get; set; }

        private byte[] GetImageFromStorage()
        {
            byte[] image = null;
            var key = String.Format(propBagImageKeyTemplate, CurrentPresetName);

            if (!string.IsNullOrWhiteSpace(key))
            {
                image = handlerService.GetBytesProperty(key);

                // A stored value of zero or one byte counts as no image.
                if (image == null || image.Count() <= 1)
                {
                    isOldImageEmpty = true;
                    image = null;
                }
                else
                {
                    isOldImageEmpty = false;
                }
            }

            return image;
        }

        /// <summary>
        /// Gets the preset image
        /// </summary>
        /// <returns>Preset image</returns>
        public byte[] GetImage()
        {
            if (Deleted)
            {
                throw new InvalidOperationException("Preset was deleted");
            }

            byte[] result = null;
            // A pending image wins; with none, storage is read on every call. SetImage(null)
            // therefore falls back to the stored image while IsImageNew stays true.
            if (newImage == null)
            {
                result = GetImageFromStorage();
            }
            else
            {
                result = newImage;
            }

            return result;
        }

        public string GetKeyForImage()
        {
            string key = null;
            // The pending name wins over the saved one; the result is null when both are blank.
            if (!string.IsNullOrWhiteSpace(Name))
            {
                key = String.Format(propBagImageKeyTemplate, Name);
            }
            else if (!string.IsNullOrWhiteSpace(CurrentPresetName))
            {
                key = String.Format(propBagImageKeyTemplate, CurrentPresetName);
            }
            return key;
        }

        public string GetOldKeyForImage()
        {
            string key = null;
            // Unlike GetKeyForImage this tests only for empty, so a whitespace-only saved name
            // still yields a key.
            if (!string.IsNullOrEmpty(CurrentPresetName))
            {
                key = String.Format(propBagImageKeyTemplate, CurrentPresetName);
            }
            return key;
        }

        /// <summary>
        /// Gets the value indicating whether this preset has new image assigned
        /// </summary>
        internal bool IsImageNew
        {
            get;
            private set;
        }

        /// <summary>
        /// Sets the value indicating preset image
        /// </summary>
        /// <param name="img">Preset image</param>
        public void SetImage(byte[] img)
        {
            newImage = img;
            IsImageNew = true;
        }

        /// <summary>
        /// Saves changes
        /// </summary>
        public void Save()
        {
            if (Deleted)
            {
                throw new InvalidOperationException("Preset was deleted");
            }

            // Only in-memory state is committed: afterwards the old key and IsNameNew no longer
            // reflect the rename, so read them before Save. The cached emptiness is cleared so the
            // next check reads storage again.
            CurrentPresetName = Name;
            newImage = null;
            IsImageNew = false;
            isOldImageEmpty = null;
        }

        /// <summary>
        /// Deletes preset
        /// </summary>
        public void Delete()
        {
            if (Deleted)
            {
                throw new InvalidOperationException("Preset was deleted");
            }

            // Delete only marks the preset; later renames, image reads, saves and deletes throw,
            // while SetImage and SetShowError still work.
            Deleted = true;
        }

        /// <summary>
        /// Gets the preset description (NativePreset) of this preset
        /// </summary>
        /// <param name="name">Preset name</param>
        /// <returns>Native preset</returns>
        public NativePreset GetPresetDescription(string name)
        {
            // Uses the name passed in, not this preset's Name.
            return new NativePreset(handlerService, name);
        }
    }//PresetSettings
}
