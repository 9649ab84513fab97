/*
 * Wraps System.IO.File calls behind IFileAdapter, and gives some of them a retry form that runs
 * the call through FileActionWithRetry. That loop repeats the call while IsFileLockedException
 * reports the thrown IOException as a file held by another process. On each such failure it raises
 * FileInUseExceptionHandled and pauses before the next try. Any other failure goes straight back
 * to the caller, and the static log records every IOException the loop catches.
 */
using System;
using System.IO;
using System.Threading;

namespace Garbenia.EAC.Utilities.IO
{
    public class FileAdapter : IFileAdapter
    {
        public bool Exists(string path)
        {
            return File.Exists(path);
        }
        
        public void Copy(string sourceFileName, string destFileName)
        {
            File.Copy(sourceFileName, destFileName);
        }

        public void Copy(string sourceFileName, string destFileName, bool overwrite )
        {
            File.Copy(sourceFileName, destFileName, overwrite );
        }

        public void Delete(string path)
        {
            File.Delete(path);
        }

        /// <summary>
        /// Raised once for each locked-file failure the retry loops catch, including the last one,
        /// which is then rethrown. The sender is this adapter and the event args are null.
        /// </summary>
        public event EventHandler FileInUseExceptionHandled;

        public void OnFileInUseExceptionHandled( EventArgs e)
        {
            // Copying the delegate to a local first means a handler removed on another thread
            // between the null check and the call cannot leave a null to invoke.
            EventHandler handler = FileInUseExceptionHandled;
            if( handler != null)
            {
                handler( this, e );
            }
        }

        private static log4net.ILog _log = log4net.LogManager.GetLogger("FileAdapter");

        public string ReadAllTextWithRetry(string path)
        {
            return this.FileActionWithRetry(() => this.ReadAllText(path));
        }

        /// <summary>
        ///     Opens a text file, reads all the text in the file, and then closes the file.
        /// </summary>
        /// <param name="path">The file to open for reading.</param>
        /// <returns>A string containing all the text in the file.</returns>
        public string ReadAllText(string path)
        {
            return File.ReadAllText(path);
        }

        public void WriteAllTextWithRetry(string path, string contents)
        {
            this.FileActionWithRetry(() => this.WriteAllText(path, contents));
        }

        /// <summary>
        ///     Creates a new file, writes the specified string to the file, and then closes the file. If the target file already
        ///     exists, it is overwritten.
        /// </summary>
        /// <param name="path">The file to write to.</param>
        /// <param name="contents"> The string to write to the file.</param>
        public void WriteAllText(string path, string contents)
        {
            File.WriteAllText(path, contents);
        }

        public StreamWriter CreateText(string path)
        {
            return File.CreateText(path);
        }

        public StreamWriter CreateTextWithRetry(string path)
        {
            // The returned writer is the caller's to dispose; the retry covers only opening it,
            // not later writes.
            return (this.FileActionWithRetry(() => this.CreateText(path)));
        }

        public StreamReader OpenText(string path)
        {
            return File.OpenText(path);
        }

        public StreamReader OpenTextWithRetry(string path)
        {
            return (this.FileActionWithRetry(() => this.OpenText(path)));
        }

        /// <summary>
        /// Runs func and returns its result, retrying only on a locked-file IOException. Failures
        /// one through nine each sleep 100 ms and try again, and a tenth consecutive failure is
        /// rethrown, so there are at most ten calls and about 900 ms of waiting. Exceptions that
        /// are not IOException are not caught here.
        /// </summary>
        public TReturnType FileActionWithRetry<TReturnType>(Func<TReturnType> func)
        {
            bool retry = true;
            int attempts = 0;
            TReturnType returnValue = default(TReturnType);

            do
            {
                try
                {
                    returnValue = func();
                }
                catch (IOException ioe)
                {
                    _log.WarnFormat("FileAdapter.FileActionWithRetry exception: {0}", ioe);
                    if (this.IsFileLockedException(ioe))
                    {
                        OnFileInUseExceptionHandled(null);
                        attempts++;
                        if (attempts < 10)
                        {
                            Thread.Sleep(100);
                            // In a do-while, continue jumps to the while test, which stays true,
                            // so this starts the next attempt; the break below is reached only
                            // after a call succeeds.
                            continue;
                        }
                    }
                    throw;
                }
                break;
            } while (retry);
            return returnValue;
        }

        /// <summary>
        /// Same retry rule as the generic form, for calls that return nothing.
        /// </summary>
        public void FileActionWithRetry(Action action)
        {
            bool retry = true;
            int attempts = 0;

            do
            {
                try
                {
                    action();
                }
                catch (IOException ioe)
                {
                    _log.WarnFormat("FileAdapter.FileActionWithRetry action {0}, exception: {1}", action, ioe);
                    if (this.IsFileLockedException(ioe))
                    {
                        OnFileInUseExceptionHandled(null);
                        attempts++;
                        if (attempts < 10)
                        {
                            Thread.Sleep(100);
                            continue;
                        }
                    }
                    throw;
                }
                break;
            } while (retry);
        }

        public bool IsFileLockedException(Exception exception)
        {
            var ioe = exception as IOException;
            if (ioe == null)
            {
                return false;
            }
            string message = ioe.Message;
            // Detection rests on the wording at the start and end of the message. An IOException
            // with any other text, such as a message in another language, counts as not locked and
            // is rethrown at once.
            if (message.StartsWith("The process cannot access the file") &&
                message.EndsWith("because it is being used by another process."))
            {
                return true;
            }
            return false;
        }

    }
}
