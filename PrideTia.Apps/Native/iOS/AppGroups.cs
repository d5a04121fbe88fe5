namespace PrideTia.Apps.Native.iOS;

/// <summary>
/// Constant iOS app group identifiers; by platform convention, each value begins with "group.".
/// </summary>
public static class AppGroups
{
    public const string DallaLin = "group.biz.branelin.onesharing";
    public const string OneTask = "group.biz.branelin.onetask";
    public const string OneEventStores = "group.biz.branelin.eventstores";
}
