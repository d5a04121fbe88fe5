/*
 * Compile-time string constants naming a permission, a provider authority, a database file and two
 * entity kinds, kept in one place for shared use.
 */
namespace XTaskApp.Events;
public static class TaskAppEventStoreConfiguration
{
    public const string CustomReadEventStorePermission = "biz.branelin.onetask.permission.READ_EVENT_STORE";

    public const string Authority = "biz.branelin.onetask.EventStoreProvider";

    public const string DatabaseFileName = "OneTaskEvents.db";

    public const string EntityTaskAccount = "TaskAccount";

    public const string EntityTaskItem = "TaskItem";
}
