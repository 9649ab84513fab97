/*
 * Abstracts queuing a WaitCallback work item onto a thread pool behind an interface.
 */
using System.Threading;

namespace Garbenia.EAC.Utilities.Threading
{
    public interface IThreadPool
    {
        bool QueueUserWorkItem(WaitCallback callBack);
    }
}
