using BraneLin.Apps.Common.Mediator;

// ReSharper disable once CheckNamespace
namespace XCalendarApp.Queries;

/// <summary>
/// Request with no parameters; the reply lists category numbers as plain integers.
/// </summary>
public class UsedCategoriesQuery : IRequest<List<int>>;
