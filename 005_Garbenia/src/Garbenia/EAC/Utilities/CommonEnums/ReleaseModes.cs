/*
 * Build configurations: Debug as 0 and Release as 1.
 */
namespace Garbenia.EAC.Utilities.CommonEnums
{
    public enum ReleaseModes
    {
        Debug = 0,
        Release = 1,
    }
}
