/*
 * Disposable unit of work from which transactions are started.
 */
namespace XCalendarApp.Model;


public interface IUnitOfWork : IDisposable {
	ITransaction StartTransaction();
}
