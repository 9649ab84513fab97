/*
 * Forwards work items to the shared .NET ThreadPool through the IThreadPool interface.
 */
using System.Threading;

namespace Garbenia.EAC.Utilities.Threading
{
    public class ThreadPoolAdaptor : IThreadPool
    {
        public bool QueueUserWorkItem(WaitCallback callBack)
        {
            return ThreadPool.QueueUserWorkItem(callBack);

        }
    }
}
