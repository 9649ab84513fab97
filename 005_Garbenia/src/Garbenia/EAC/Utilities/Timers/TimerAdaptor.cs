/*
 * Wraps a System.Timers.Timer behind ITimer. Every member forwards to the single inner timer
 * created in the constructor, so settings and handlers apply directly to that timer.
 */
using System.Timers;

namespace Garbenia.EAC.Utilities.Timers
{
    public class TimerAdaptor : ITimer
    {
        private Timer _internalTimer;

        public TimerAdaptor()
        {
            _internalTimer = new Timer();
        }

        /// <summary>
        /// The duration becomes the timer's Interval; the timer stays stopped until Start is
        /// called.
        /// </summary>
        public TimerAdaptor(double durationInMilliseconds)
        {
            _internalTimer = new Timer(durationInMilliseconds);
        }

        public void Start()
        {
            _internalTimer.Start();
        }

        public void Stop()
        {
            _internalTimer.Stop();
        }

        public bool AutoReset
        {
            get { return _internalTimer.AutoReset; }
            set { _internalTimer.AutoReset = value; }
        }

        public double Interval
        {
            get { return _internalTimer.Interval; }
            set { _internalTimer.Interval = value; }
        }

        /// <summary>
        /// Handlers attach to the inner timer's Elapsed event, so they run when the inner timer
        /// fires.
        /// </summary>
        public event ElapsedEventHandler Elapsed
        {
            add { _internalTimer.Elapsed += value; }
            remove { _internalTimer.Elapsed -= value; }
        }
    }
}
