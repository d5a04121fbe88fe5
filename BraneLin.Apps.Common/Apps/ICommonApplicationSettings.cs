/*
 * Declares the app-wide time display format setting, readable and writable.
 */
using BraneLin.Apps.Common.Types;

namespace BraneLin.Apps.Common.Apps;

public interface ICommonApplicationSettings
{
    TimeDisplayFormat TimeDisplayFormat { get; set; }
}
