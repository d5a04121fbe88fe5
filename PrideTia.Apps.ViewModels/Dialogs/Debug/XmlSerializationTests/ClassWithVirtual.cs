/*
 * Test payload whose only property is virtual, for XML round-trip checks.
 */
namespace PrideTia.Apps.ViewModels.Dialogs.Debug.XmlSerializationTests;

public class ClassWithVirtual
{
    public virtual double VirtualDoubleProperty { get; set; }
}
