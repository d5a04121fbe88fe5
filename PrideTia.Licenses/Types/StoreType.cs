namespace PrideTia.Licenses.Types;

/// <summary>
/// Numeric values are sent to the server; ChromeOS maps to GooglePlay.
/// </summary>
public enum StoreType
{
    /// <summary>
    /// Microsoft Store for Windows
    /// </summary>
    Microsoft = 1,

    /// <summary>
    /// Google Play means Android or ChromeOS
    /// </summary>
    GooglePlay = 2,

    /// <summary>
    /// Apple iOS only 
    /// </summary>
    iOSApple = 3,

    /// <summary>
    /// Apple Mac only 
    /// </summary>
    macOSApple = 4,

    /// <summary>
    /// Never chosen from the OS in this client.
    /// </summary>
    FreeManual = 5,

}
