/*
 * Exposes the DebugIsOn flag kept in app settings, which is read with false as the default and
 * registered as a singleton by AddPrideTiaModel.
 */
using BraneLin.Apps.Common.Settings;

namespace PrideTia.Apps.Model.Settings;

public class DebugSettings
{
  private readonly IAppSettings _settings;

  public DebugSettings(IAppSettings settings)
  {
    _settings = settings;
  }

  public bool DebugIsOn
  {
    get => _settings.GetSetting("DebugIsOn", false);
    set => _settings.SetSetting("DebugIsOn", value);
  }
}
