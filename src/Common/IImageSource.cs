namespace TouchBasedUI.Common
{
    /// <summary>
    /// The items of a list control, built from an option; UpdateImages refreshes them after a
    /// change.
    /// </summary>
    public interface IImageSource
    {
        void UpdateImages(bool updateStates = false);
    }

    /// <summary>
    /// The text items of a switcher, built from an option.
    /// </summary>
    public interface ITexrSource
    {
    }
}
