/*
 * Holds fixed group identifier strings as compile-time constants, shared by name across the code.
 */
namespace PrideTia.Apps.Common;

public static class AppGroups
{
    public const string DallaLin = "group.biz.brightforge.onesharing";
    public const string OneTask = "group.biz.brightforge.onetask";

    public const string OneEventStores = "group.biz.brightforge.eventstores";
}
