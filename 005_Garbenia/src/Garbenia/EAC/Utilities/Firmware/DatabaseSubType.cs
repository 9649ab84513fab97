/*
 * Byte code telling an attributes file from a database file, with 0 meaning not set.
 */
namespace Garbenia.EAC.Utilities.Firmware
{
    public enum DatabaseSubType : byte
    {
        NOT_SET = 0,
        ATTRIBUTES_FILE = 1,
        DATABASE_FILE = 2
    }
}
