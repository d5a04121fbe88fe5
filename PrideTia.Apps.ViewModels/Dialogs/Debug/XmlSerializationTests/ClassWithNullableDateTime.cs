/*
 * Test payload with one nullable DateTime, used by XmlTests for the filled and null round trips.
 */
namespace PrideTia.Apps.ViewModels.Dialogs.Debug.XmlSerializationTests;

public class ClassWithNullableDateTime : IClassInterface
{
    public DateTime? DateTime { get; set; }
}
