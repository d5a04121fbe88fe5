/*
 * Casts the transaction abstraction to the concrete SQLite Transaction and reaches its unit of
 * work's database context.
 */
using XCalendarApp.Model;

namespace XCalendarApp.SQLite.Extensions;

internal static class ITransactionExtensions
{
    /// <summary>
    /// A direct cast, so a non-Transaction implementation throws InvalidCastException.
    /// </summary>
    public static Transaction ToTransaction(this ITransaction transaction)
        => (Transaction) transaction;

    public static CalendarDbContext ToCalendarDbContext(this ITransaction transaction)
        => transaction.ToTransaction().UnitOfWork.DbContext;
}
