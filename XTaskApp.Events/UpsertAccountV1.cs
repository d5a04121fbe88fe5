/*
 * A payload class carrying only an account name string.
 */
namespace XTaskApp.Events;
public class UpsertAccountV1
{
    public string AccountName { get; set; }
}
