namespace BraneLin.Apps.Common.OAuth;

/// <summary>
/// Thrown when the sign-in redirect carries an error instead of a code or token.
/// </summary>
public class OAuthConnectException : Exception
{
    public OAuthConnectException(string message) : base(message)
    {
    }

    /// <summary>
    /// Null error or message become empty, so the text is always "error: message".
    /// </summary>
    public OAuthConnectException(string message, string error) : base($"{error ?? ""}: {message ?? ""}")
    {
    }
}
