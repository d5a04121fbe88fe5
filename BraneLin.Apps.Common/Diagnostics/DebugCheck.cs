/*
 * Offers a static Assert that accepts a condition; its body is empty.
 */
namespace BraneLin.Apps.Common.Diagnostics;

public class DebugCheck
{
    public static void Assert(bool condition) { }
}
