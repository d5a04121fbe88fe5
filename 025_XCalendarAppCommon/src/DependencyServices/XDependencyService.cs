namespace XCalendarApp.Common.DependencyServices
{
    /// <summary>
    /// Static front for the locator; Handler must be assigned before any Get call.
    /// </summary>
    public class XDependencyService
    {
        public static IXDependencyService Handler { get; set; }

        public static T Get<T>()
          where T : class
        {
            // A null Handler here raises NullReferenceException rather than NotSupportedException.
            return XDependencyService.Handler.Get<T>();
        }
    }
}
