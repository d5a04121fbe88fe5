/*
 * Contact type the provider base requires. Every property except OpenInBrowserUrl throws a
 * not-implemented exception when it is read.
 */
using BraneLin.Apps.Common.ExceptionHandling;
using XCalendarApp.ProviderBase;

namespace XCalendarApp.TaskAppProvider;

public class CachedTaskAppContact : CachedContact<string>
{
    public override string DisplayName => throw ExceptionCreator.CreateNotImplementedException("DisplayName");
    public override bool HasBirthDate => throw ExceptionCreator.CreateNotImplementedException("HasBirthDate");
    public override int BirthDateMonth => throw ExceptionCreator.CreateNotImplementedException("BirthDateMonth");
    public override int BirthDateDay => throw ExceptionCreator.CreateNotImplementedException("BirthDateDay");
    public override int? BirthDateYear => throw ExceptionCreator.CreateNotImplementedException("BirthDateYear");
    public override string EmailAddress => throw ExceptionCreator.CreateNotImplementedException("EmailAddress");
    public override string PersonalWebsiteUrl => throw ExceptionCreator.CreateNotImplementedException("PersonalWebsiteUrl");
    /// <summary>
    /// OpenInBrowserUrl returns null instead of throwing, so a caller asking only for a browser
    /// link gets no link rather than an exception.
    /// </summary>
    public override string? OpenInBrowserUrl => null;
    public override byte[]? ThumbnailPhoto => throw ExceptionCreator.CreateNotImplementedException("ThumbnailPhoto");
}
