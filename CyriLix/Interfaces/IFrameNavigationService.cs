namespace CyriLix.Interfaces
{
    /// <summary>
    /// Navigation zwischen den Seiten im Frame des Hauptfensters, über den Schlüssel der Seite.
    /// </summary>
    public interface IFrameNavigationService
    {
        string CurrentPageKey { get; }

        void NavigateTo(string pageKey);

        void GoBack();
    }
}
