/*
 * CalDAV account settings whose defaults are an auto-detected server address, WriteTimeZones off,
 * Ignore507LimitsCheck off, and ForceUpdate false.
 */
namespace PrideTia.Apps.Model.Domain.Accounts;

public class CaldavAccountOptions : IAccountOptions
{
  public ServerUrlType ServerUrlType { get; set; } = ServerUrlType.AutoDetect;

  public bool WriteTimeZones { get; set; } = false;

  public bool Ignore507LimitsCheck { get; set; } = false;

  public bool ForceUpdate { get; set; }
}
