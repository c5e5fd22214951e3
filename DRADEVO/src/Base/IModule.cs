/*
 * Module contract: Execute and Close both take an untyped argument, and OnClosed signals closing.
 */
namespace DRADEVO.Base
{
	public interface IModule
	{
		event ClosedEventHandler OnClosed;
		void Execute(object args);
		void Close(object args);
	}
}
