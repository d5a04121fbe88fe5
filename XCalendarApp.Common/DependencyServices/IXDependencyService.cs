/*
 * Service locator contract: register a singleton factory per type, and resolve it.
 */
using System;

namespace XCalendarApp.Common.DependencyServices
{
  public interface IXDependencyService
  {
    T Get<T>() where T : class;

    void AddSingleton<I>(Func<I> creator) where I : class;
  }
}
