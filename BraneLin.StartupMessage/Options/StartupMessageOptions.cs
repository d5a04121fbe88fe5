/*
 * Carries the URL from which the service downloads its message list.
 */
namespace BraneLin.StartupMessage.Options;

public class StartupMessageOptions
{
    public string? ConfigUrl { get; set; }
}
