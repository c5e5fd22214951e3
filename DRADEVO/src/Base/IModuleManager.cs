/*
 * Starts the modules and exposes the current module.
 */
namespace DRADEVO.Base
{
	public interface IModuleManager
	{
		void Start();
		IModule CurrentModule { get; }
	}
}
