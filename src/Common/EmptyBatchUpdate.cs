/*
 * Implements IBatchUpdate without applying any change: Update only raises ValuesUpdated with the
 * given options and then resets each option's old value, while ApplyDefault does nothing.
 */
using System.Linq;

namespace TouchBasedUI.Common
{
    using System;
    using System.Windows;

    /// <summary>
    /// IBatchUpdateするでも何もしないクラス
    /// </summary>
    public class EmptyBatchUpdate : IBatchUpdate
    {
        public void Update(object sender, params FeatureOptionInfo[] options)
        {
            if (ValuesUpdated != null)
            {
                // Subscribers receive the options as a list, with null as the third argument.
                ValuesUpdated(this, new ServiceUpdatedEventArgs(sender, options.ToList(), null));
            }

            // OptionInfo.OldValueを便宜上リセット
            foreach (var op in options)
            {
                // Runs after the event, so every handler is called before ResetOldValue touches
                // any option.
                op.ResetOldValue();
            }
        }

        public event EventHandler<ServiceUpdatedEventArgs> ValuesUpdated;

        /// <summary>
        /// Nothing to do.
        /// </summary>
        public void ApplyDefault()
        {
        }
    }
}
