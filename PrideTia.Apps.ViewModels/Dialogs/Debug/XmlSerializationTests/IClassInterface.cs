/*
 * Declares a single nullable DateTime property, readable and writable.
 */
namespace PrideTia.Apps.ViewModels.Dialogs.Debug.XmlSerializationTests;
public interface IClassInterface
{
    public DateTime? DateTime { get; set; }
}
