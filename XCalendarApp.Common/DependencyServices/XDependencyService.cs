namespace XCalendarApp.Common.DependencyServices
{
    /// <summary>
    /// Static front for the locator; Get resolves from the one container of
    /// BraneLin.Apps.Common.DependencyServices.XDependencyService.
    /// </summary>
    public class XDependencyService
    {
        public static IXDependencyService Handler { get; set; }

        public static T Get<T>()
          where T : class
        {
            return BraneLin.Apps.Common.DependencyServices.XDependencyService.Get<T>();
        }
    }
}
