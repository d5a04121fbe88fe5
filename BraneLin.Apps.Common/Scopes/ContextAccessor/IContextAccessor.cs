namespace BraneLin.Apps.Common.Scopes.ContextAccessor;

//
// Summary:
//     Flows context information
public interface IContextAccessor<T> where T: class
{
	//
	// Summary:
	//     The current context
	T Value { get; }

	//
	// Summary:
	//     Set the context
	void Initialize(T context);
}
