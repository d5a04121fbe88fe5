/*
 * Returns the device's two-letter home region code.
 */
namespace XCalendarApp.Common.Regions
{
  public interface IXRegionHelper
  {
    string GetTwoLetterHomeRegion();
  }
}
