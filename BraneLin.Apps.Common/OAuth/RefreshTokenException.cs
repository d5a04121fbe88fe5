namespace BraneLin.Apps.Common.OAuth;

/// <summary>
/// Thrown when a new access token could not be obtained with the refresh token; the cause is the
/// inner exception.
/// </summary>
public class RefreshTokenException : Exception
{
    public RefreshTokenException(string message, Exception innerException) : base(message, innerException)
    {
    }
}
