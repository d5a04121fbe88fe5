/*
 * Casts the unit-of-work abstraction to the concrete UnitOfWork to reach its database context.
 */
using XCalendarApp.Model;

namespace XCalendarApp.SQLite.Extensions;

internal static class IUnitOfWorkExtensions
{
    public static UnitOfWork ToUnitOfWork(this IUnitOfWork unitOfWork)
        => (UnitOfWork) unitOfWork;

    public static CalendarDbContext ToCalendarDbContext(this IUnitOfWork unitOfWork)
        => ((UnitOfWork) unitOfWork).DbContext;
}
