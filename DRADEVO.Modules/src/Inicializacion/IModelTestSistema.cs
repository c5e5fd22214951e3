/*
 * Describes a system test that runs through Execute and reports when it finishes through an event.
 */
namespace DRADEVO.Modules.Inicializacion
{
    public interface IModelTestSistema
    {
        void Execute();

        event TestSistemaFinishedEventHandler OnTestSistemaFinished;
    }
}
