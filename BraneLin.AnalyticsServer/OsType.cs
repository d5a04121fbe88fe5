/*
 * Values start at 1, so the default value 0 matches no named platform.
 */
namespace BraneLin.AnalyticsServer.Dto
{
    public enum OsType : byte
    {
        Windows = 1,
        Android = 2,
        iOS = 3,
        macOS = 4
    }
}
