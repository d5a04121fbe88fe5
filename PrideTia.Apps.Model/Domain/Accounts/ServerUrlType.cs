/*
 * Says whether a CalDAV server URL is auto-detected or taken as fully qualified.
 */
namespace PrideTia.Apps.Model.Domain.Accounts;

public enum ServerUrlType
{
  AutoDetect,
  FullyQualified
}
