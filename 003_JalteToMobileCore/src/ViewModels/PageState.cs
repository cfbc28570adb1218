namespace JalteTo.Mobile.Core.ViewModels
{
    /// <summary>
    /// Whether a page's data is still loading or has loaded.
    /// </summary>
    public enum PageState
    {
        Loading,
        Loaded
    }
}
