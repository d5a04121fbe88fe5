/*
 * Exceptions whose messages come from ILocalizer under fixed resource keys, resolved when the
 * exception is constructed. Constructing either one requires a registered localizer.
 */
using BraneLin.Apps.Common.DependencyServices;
using BraneLin.Apps.Common.Localization;
using System;

namespace BraneLin.Apps.Common.Net.Exceptions;

public class NoInternetAvailableException : Exception
{
    public NoInternetAvailableException() : base(XDependencyService.Get<ILocalizer>().GetString("NoInternetAvailable"))
    {
    }
}

public class NoNetworkAvailableException : Exception
{
    public NoNetworkAvailableException() : base(XDependencyService.Get<ILocalizer>().GetString("NoNetworkAvailable"))
    {
    }
}
