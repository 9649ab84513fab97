/*
 * Abstracts a System.Timers-style timer, where Interval and AutoReset, along with Start and Stop,
 * control when the Elapsed event is raised.
 */
using System.Timers;

namespace Garbenia.EAC.Utilities.Timers
{
    public interface ITimer
    {
        void Start();
        void Stop();
        bool AutoReset { get; set; }
        double Interval { get; set; }
        event ElapsedEventHandler Elapsed;
    }
}
