using log4net;

namespace Garbenia.EAC.Utilities
{
    /// <summary>
    /// Base class that gives a class its own log4net logger, named after the derived type.
    /// </summary>
    public abstract class Logger
    {
        protected readonly ILog Log;

        protected Logger()
        {
            Log = LogManager.GetLogger(GetType());
        }
    }
}
