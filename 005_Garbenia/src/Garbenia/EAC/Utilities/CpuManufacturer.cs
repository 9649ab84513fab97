/*
 * Processor vendors, with Unknown as the default zero value.
 */
namespace Garbenia.EAC.Utilities
{
    public enum CpuManufacturer
    {
        Unknown,
        Intel,
        AMD,
    }
}
