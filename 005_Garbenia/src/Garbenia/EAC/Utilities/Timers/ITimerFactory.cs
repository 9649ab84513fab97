/*
 * Creates ITimer instances, either with no arguments or with a duration in milliseconds.
 */
namespace Garbenia.EAC.Utilities.Timers
{
    public interface ITimerFactory
    {
        ITimer Create();
        ITimer Create(double durationInMilliseconds);
    }
}
