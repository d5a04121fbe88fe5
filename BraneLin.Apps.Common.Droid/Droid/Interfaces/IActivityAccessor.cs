/*
 * Exposes the app's main AppCompat activity to code that needs it.
 */
using AndroidX.AppCompat.App;

namespace BraneLin.Apps.Common.Droid.Interfaces
{
    public interface IActivityAccessor
    {
        AppCompatActivity MainActivity { get; }
    }
}
