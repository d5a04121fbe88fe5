/*
 * Declares one read-only integer property for a primary colour resource.
 */
namespace PrideTia.Apps.Native.Droid;

public  interface IResourceDefinitions
{
    int ResourceColorPrimary { get; }
}
