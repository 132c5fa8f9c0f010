using System;
using System.Collections.Generic;

namespace TouchBasedUI.Common
{
    /// <summary>
    /// Applies option changes as one step and tells every control what changed. Callers set the
    /// values with SetValue first and then pass the options to Update.
    /// </summary>
    public interface IBatchUpdate
    {
        void Update(object sender, params FeatureOptionInfo[] options);

        event EventHandler<ServiceUpdatedEventArgs> ValuesUpdated;

        /// <summary>
        /// Returns every option to the driver default.
        /// </summary>
        void ApplyDefault();
    }

    public class ServiceUpdatedEventArgs : EventArgs
    {
        public ServiceUpdatedEventArgs(object sender, List<FeatureOptionInfo> initiators, string toolTip)
        {
            this.Sender = sender;
            this.Initiators = initiators ?? new List<FeatureOptionInfo>();
            this.ToolTip = toolTip;
        }

        /// <summary>
        /// The control that started the update; the constraint tooltip is shown beside it.
        /// </summary>
        public object Sender { get; private set; }

        /// <summary>
        /// The options passed to the update; empty when every option was reset.
        /// </summary>
        public List<FeatureOptionInfo> Initiators { get; private set; }

        /// <summary>
        /// What the constraints corrected, or null.
        /// </summary>
        public string ToolTip { get; private set; }
    }
}
