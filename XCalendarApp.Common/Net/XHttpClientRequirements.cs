/*
 * Combinable requirement flags, e.g. Tls_12 | ServerCredential is 3.
 */
using System;
using System.Net.Http;

namespace XCalendarApp.Common.Net
{
  [Flags]
  public enum XHttpClientRequirements
  {
    Default = 0,
    Tls_12 = 1,
    ServerCredential = 2,
    Microsoft = 4,
  }
}
