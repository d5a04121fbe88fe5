/*
 * A payload class for a task item, holding its account, title, completion flag, optional end date
 * and time, and a sync operation.
 */
using System;
using PrideTia.Apps.Model.Domain.Sync;
namespace XTaskApp.Events;
public class UpsertTaskItemV1
{
    public string AccountId { get; set; }
    public string Title { get; set; }
    public bool IsCompleted { get; set; }
    public DateOnly? EndDate { get; set; }
    public TimeOnly? EndTime { get; set; }
    public SyncOperation SyncOperation { get; set; }

}
