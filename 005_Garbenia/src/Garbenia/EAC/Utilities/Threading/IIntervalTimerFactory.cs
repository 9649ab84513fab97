/*
 * Creates IIntervalTimer instances set to a given interval in milliseconds.
 */
namespace Garbenia.EAC.Utilities.Threading
{
    public interface IIntervalTimerFactory
    {
        IIntervalTimer Create(double intervalMilliseconds);
    }
}
