/*
 * A payload class whose only data is an AccountId string.
 */
namespace XTaskApp.Events;
public class DeleteTaskItemV1
{
    public string AccountId { get; set; }
}
