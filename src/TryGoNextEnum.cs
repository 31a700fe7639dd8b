namespace BootLoader.ViewModel
{
    public enum TryGoNextEnum
    {
        OK,
        WAIT,
        ERROR
    }

    /// <summary>
    /// Tells the wizard the result of a page's work after TryGoNext returned WAIT.
    /// </summary>
    public delegate void GoNextDelegate(bool result);
}
