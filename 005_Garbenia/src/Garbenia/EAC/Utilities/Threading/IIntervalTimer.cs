/*
 * Abstracts a timer that raises the System.Timers Elapsed event after IntervalMilliseconds, with a
 * Start overload that takes an autoReset flag.
 */
using System.Timers;

namespace Garbenia.EAC.Utilities.Threading
{
    public interface IIntervalTimer
    {
        double IntervalMilliseconds { get; set; }

        void Start();
        void Stop();
        void Dispose();
        void Start(bool autoReset);

        event ElapsedEventHandler Elapsed;
    }
}
