using System;
using System.Collections.Generic;
using System.Linq;

namespace TouchBasedUI.Common
{
    /// <summary>
    /// One editable value of a printer feature as the touch UI sees it. Controls keep the instance
    /// and match it by reference, so the service refreshes it in place and Equals is not
    /// overridden. The value changes only through SetValue.
    /// </summary>
    public class FeatureOptionInfo
    {
        public FeatureOptionInfo(FeatureOptionType type)
        {
            this.Type = type;
            this.IsVisible = true;
            this.IsEnabled = true;
            this.Reasons = new List<FeatureReason>();
        }

        public FeatureOptionType Type { get; private set; }

        public object Value { get; private set; }

        /// <summary>
        /// The value before the pending change; the batch update resets it after its event.
        /// </summary>
        public object OldValue { get; private set; }

        /// <summary>
        /// The driver default, boxed as the same type as Value.
        /// </summary>
        public object DefaultValue { get; set; }

        public bool IsVisible { get; set; }

        public bool IsEnabled { get; set; }

        public bool IsDisabled
        {
            get { return !this.IsEnabled; }
        }

        /// <summary>
        /// Set while the eco mode decides this value.
        /// </summary>
        public bool IsEco { get; set; }

        /// <summary>
        /// Set by the service on options that changed without being passed to the update.
        /// </summary>
        public bool IsNeedUpdateAfterReset { get; set; }

        private List<FeatureReason> reasons;

        /// <summary>
        /// Why the option is disabled or was changed; never null.
        /// </summary>
        public List<FeatureReason> Reasons
        {
            get { return this.reasons; }
            set { this.reasons = value ?? new List<FeatureReason>(); }
        }

        /// <summary>
        /// Records the old value. The value is not checked against a set: some options hold an
        /// index while their set holds records.
        /// </summary>
        public virtual void SetValue(object value)
        {
            this.OldValue = this.Value;
            this.Value = value;
        }

        public void ResetOldValue()
        {
            this.OldValue = this.Value;
        }

        /// <summary>
        /// A copy of the same runtime type with lists of its own, for popups that edit a copy.
        /// </summary>
        public virtual FeatureOptionInfo Clone()
        {
            var clone = (FeatureOptionInfo)this.MemberwiseClone();
            clone.reasons = new List<FeatureReason>(this.reasons);
            return clone;
        }
    }

    /// <summary>
    /// An option whose value is one of the items of Set.
    /// </summary>
    public class FeatureOptionSetInfo : FeatureOptionInfo
    {
        public FeatureOptionSetInfo(FeatureOptionType type)
            : this(type, null)
        {
        }

        /// <summary>
        /// The items are copied: callers pass lazy sequences and share one between options.
        /// </summary>
        public FeatureOptionSetInfo(FeatureOptionType type, IEnumerable<object> set)
            : base(type)
        {
            this.Set = set == null ? new List<object>() : set.ToList();
            this.WarningSet = new List<object>();
            this.ErrorSet = new List<object>();
        }

        public List<object> Set { get; private set; }

        /// <summary>
        /// Items that the driver marks with a warning.
        /// </summary>
        public List<object> WarningSet { get; private set; }

        /// <summary>
        /// Items that the driver does not allow with the other settings.
        /// </summary>
        public List<object> ErrorSet { get; private set; }

        public override FeatureOptionInfo Clone()
        {
            var clone = (FeatureOptionSetInfo)base.Clone();
            clone.Set = new List<object>(this.Set);
            clone.WarningSet = new List<object>(this.WarningSet);
            clone.ErrorSet = new List<object>(this.ErrorSet);
            return clone;
        }
    }

    /// <summary>
    /// A set option whose items carry a driver attribute (whether a job accounting type takes
    /// encryption or permission).
    /// </summary>
    public class FeatureOptionSetWithAttributeInfo : FeatureOptionSetInfo
    {
        public FeatureOptionSetWithAttributeInfo(FeatureOptionType type, IEnumerable<object> set)
            : base(type, set)
        {
            this.ItemToAttribute = new Dictionary<object, object>();
        }

        public Dictionary<object, object> ItemToAttribute { get; private set; }

        public override FeatureOptionInfo Clone()
        {
            var clone = (FeatureOptionSetWithAttributeInfo)base.Clone();
            clone.ItemToAttribute = new Dictionary<object, object>(this.ItemToAttribute);
            return clone;
        }
    }

    /// <summary>
    /// A text option with the driver's rules for its length and characters.
    /// </summary>
    public class FeatureOptionTextInfo : FeatureOptionInfo
    {
        public FeatureOptionTextInfo(FeatureOptionType type)
            : base(type)
        {
        }

        public int MinLength { get; set; }
        public int MaxLength { get; set; }
        public int MinDomainLength { get; set; }
        public int MaxDomainLength { get; set; }
        public bool IsAlphanum { get; set; }
        public bool IsAlphanumExtended { get; set; }
        public string RestrictedSymbols { get; set; }
    }

    public class FeatureOptionPasswordInfo : FeatureOptionTextInfo
    {
        public FeatureOptionPasswordInfo(FeatureOptionType type)
            : base(type)
        {
        }

        /// <summary>
        /// The second PIN code is not asked for.
        /// </summary>
        public bool IsPassword2Hidden { get; set; }
    }

    /// <summary>
    /// A number between Min and Max.
    /// </summary>
    public class FeatureOptionIntRangeInfo : FeatureOptionInfo
    {
        public FeatureOptionIntRangeInfo(FeatureOptionType type, int min, int max)
            : base(type)
        {
            this.Min = min;
            this.Max = max;
        }

        public int Min { get; private set; }
        public int Max { get; private set; }
    }
}
