/*
 * Parameterless request whose reply is a list of invite views.
 */
using BraneLin.Apps.Common.Mediator;
using XCalendarApp.Queries.Views;

// ReSharper disable once CheckNamespace
namespace XCalendarApp.Queries.Invites;

public class InvitesUnansweredQuery : IRequest<List<InviteDataView>>;
