// Stand-in for the Microsoft.AppCenter package (not served): Start only records the app secret and the services asked for; nothing is sent.
namespace Microsoft.AppCenter;

public static class AppCenter
{
    public static string AppSecret { get; private set; }
    public static List<Type> StartedServices { get; } = new List<Type>();

    public static void Start(string appSecret, params Type[] services)
    {
        lock (StartedServices)
        {
            AppSecret = appSecret;
            StartedServices.AddRange(services.Where(s => !StartedServices.Contains(s)));
        }
    }
}
