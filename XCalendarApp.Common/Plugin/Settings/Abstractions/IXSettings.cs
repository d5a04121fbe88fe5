/*
 * Typed key-value settings store: read with a fallback default, or add or update a value.
 */
namespace Plugin.Settings.Abstractions
{
  public interface IXSettings
  {
    T GetValueOrDefault<T>(string key, T defaultValue = default(T));
    void AddOrUpdateValue<T>(string key, T value);
  }
}
