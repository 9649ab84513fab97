/*
 * Creates TimerAdaptor instances so callers can depend on ITimerFactory instead of constructing
 * timers directly.
 */
namespace Garbenia.EAC.Utilities.Timers
{
    public class TimerAdaptorFactory : ITimerFactory
    {
        public ITimer Create()
        {
            return new TimerAdaptor();
        }

        public ITimer Create(double durationInMilliseconds)
        {
            return new TimerAdaptor(durationInMilliseconds);
        }
    }
}
