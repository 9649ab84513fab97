/*
 * Byte codes for file kinds. NOT_SET and DatabaseFile are both 0, so the two cannot be told apart.
 */
namespace Garbenia.EAC.Utilities.Firmware
{
    public enum FileType : byte
    {
        NOT_SET = 0,
        DatabaseFile = 0,
        WebPage = 1,
        Firmware = 2,
        Certificate = 3
    }
}
