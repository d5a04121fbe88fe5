/*
 * Exposes the main activity, which TitleBlock casts to Activity for inflation.
 */
namespace PrideTia.Apps.Native.Droid;

public interface IMainActivityAccessor
{
    MainActivityBase MainActivity { get; }
}
