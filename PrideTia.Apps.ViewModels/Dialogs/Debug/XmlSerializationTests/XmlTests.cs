/*
 * Holds three XmlSerializer round-trip checks. Each serializes an object into a memory stream,
 * rewinds it to position 0 so Deserialize reads from the start, and compares the property read
 * back with the original. On a mismatch it throws a plain Exception naming that property. The
 * payloads are a virtual double, a filled nullable DateTime and one left null.
 */
using System.Xml.Serialization;

namespace PrideTia.Apps.ViewModels.Dialogs.Debug.XmlSerializationTests;

public class XmlTests
{
    public void TestVirtual()
    {
        XmlSerializer xmlSerializer = new XmlSerializer(typeof(ClassWithVirtual));
        ClassWithVirtual source = new ClassWithVirtual();
        source.VirtualDoubleProperty = 123.456;
        using MemoryStream stream = new MemoryStream();
        xmlSerializer.Serialize(stream, source);
        stream.Position = 0;
        ClassWithVirtual? result = (ClassWithVirtual?)xmlSerializer.Deserialize(stream);
        if (result.VirtualDoubleProperty != source.VirtualDoubleProperty) throw new Exception(nameof(ClassWithVirtual.VirtualDoubleProperty) + " changed");
    }

    public void TestFilledNullableDateTime()
    {
        XmlSerializer xmlSerializer = new XmlSerializer(typeof(ClassWithNullableDateTime));
        ClassWithNullableDateTime source = new ClassWithNullableDateTime();
        // DateTime.Now has Kind Local. The later comparison uses DateTime equality, which compares
        // ticks and ignores Kind, so a round trip that changes only the kind still passes.
        source.DateTime = DateTime.Now;
        using MemoryStream stream = new MemoryStream();
        xmlSerializer.Serialize(stream, source);
        stream.Position = 0;
        ClassWithNullableDateTime? result = (ClassWithNullableDateTime?)xmlSerializer.Deserialize(stream);
        if (result.DateTime != source.DateTime) throw new Exception(nameof(ClassWithNullableDateTime.DateTime) + " property changed");
    }

    /// <summary>
    /// The DateTime is never set, so it stays null. The lifted != counts two nulls as equal, so the
    /// test passes only if deserialization also yields null.
    /// </summary>
    public void TestEmptyNullableDateTime()
    {
        XmlSerializer xmlSerializer = new XmlSerializer(typeof(ClassWithNullableDateTime));
        ClassWithNullableDateTime source = new ClassWithNullableDateTime();
        using MemoryStream stream = new MemoryStream();
        xmlSerializer.Serialize(stream, source);
        stream.Position = 0;
        ClassWithNullableDateTime? result = (ClassWithNullableDateTime?)xmlSerializer.Deserialize(stream);
        if (result.DateTime != source.DateTime) throw new Exception(nameof(ClassWithNullableDateTime.DateTime) + " property changed");
    }
}
