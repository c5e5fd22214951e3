/*
 * Task outcome codes with explicit values: Ok is 0, Cancelled 1 and Error 2.
 */
namespace DRADEVO.Base
{
    public enum TaskResult
    {
        Ok = 0,
        Cancelled = 1,
        Error = 2
    }
}
