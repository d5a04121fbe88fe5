namespace PrideTia.Apps.ViewModels.Interfaces
{
    /// <summary>
    /// Marker for every view model the navigation manager can show.
    /// </summary>
    public interface IVM
    {
    }
}
