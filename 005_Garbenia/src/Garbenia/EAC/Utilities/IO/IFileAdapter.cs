/*
 * Mirrors part of System.IO.File behind an interface. The read, write, create and open calls each
 * have a WithRetry twin beside the plain one. The returned StreamWriter and StreamReader objects
 * must be disposed by the caller.
 */
using System.IO;

namespace Garbenia.EAC.Utilities.IO
{
    public interface IFileAdapter
    {
        bool Exists(string path);
        void Copy(string sourceFileName, string destFileName);
        void Copy(string sourceFileName, string destFileName, bool overwrite);
        void Delete(string path);
        string ReadAllTextWithRetry(string path);
        string ReadAllText(string path);
        void WriteAllTextWithRetry(string path, string contents);
        void WriteAllText(string path, string contents);
        StreamWriter CreateText(string path);
        StreamWriter CreateTextWithRetry(string path);
        StreamReader OpenText(string path);
        StreamReader OpenTextWithRetry(string path);
    }
}
