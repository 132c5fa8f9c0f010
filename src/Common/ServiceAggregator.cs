// SKELETON (being replaced by issue 5): the services one window works with.
using System;
using TouchBasedUI.Common.Services;

namespace TouchBasedUI.Common
{
    public class ServiceAggregator
    {
        public LangService LangService { get; internal set; }
        public FeatureService Service { get; internal set; }
        public IBatchUpdate BatchUpdate { get; internal set; }
        public FeatureConstraints ConstraintService { get; internal set; }
        public SettingsService SettingsService { get; internal set; }
        public PresetSelector PresetSelector { get; internal set; }
        public PresetManager PresetManager { get; internal set; }

        public ServiceAggregator CopyWithFakeBatchUpdate() { throw new NotImplementedException(); }
    }

    public class AggregatorBuilder : IDisposable
    {
        public AggregatorBuilder(BaseApplication.StartupContext context, object owner) { throw new NotImplementedException(); }

        public ServiceAggregator Main { get; private set; }

        public ServiceAggregator GetForPreset(string name) { throw new NotImplementedException(); }
        public ServiceAggregator GetForPreset_WithCurrentDevMode_IfNew(string name) { throw new NotImplementedException(); }

        public void Dispose() { }
    }

    public class BatchUpdate : IBatchUpdate
    {
        public void Update(object sender, params FeatureOptionInfo[] options) { throw new NotImplementedException(); }
        public event EventHandler<ServiceUpdatedEventArgs> ValuesUpdated;
        public void ApplyDefault() { throw new NotImplementedException(); }
    }

    public class SettingsService
    {
        public string PrinterName { get; internal set; }
        public RegistryHandler RegistryHandler { get; internal set; }
    }

    public class RegistryHandler
    {
        public string ReadString(string section, string key, int index) { throw new NotImplementedException(); }
        public void WriteString(string section, string key, string value, int index) { throw new NotImplementedException(); }
    }
}
