// Namespaces that using lines name; nothing from them is used yet.
namespace TouchBasedUI.Common.Converters { }
namespace TouchBasedUI.Common.OptionItems { }
namespace TouchBasedUI.Virtual { }
