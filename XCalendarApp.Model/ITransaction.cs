/*
 * Disposable transaction tied to a unit of work, committed or rolled back.
 */
namespace XCalendarApp.Model;


public interface ITransaction : IDisposable {
	IUnitOfWork UnitOfWork { get; }
	void Commit();
	void Rollback();
}
