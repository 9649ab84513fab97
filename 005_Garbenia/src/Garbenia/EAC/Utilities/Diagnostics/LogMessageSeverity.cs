/*
 * Severity scale running from Critical (1) to Verbose (9). None (0) and All (0x7FFFFFFF) sit at
 * either end.
 */
namespace Garbenia.EAC.Utilities.Diagnostics
{
    public enum LogMessageSeverity
    {
        None = 0x00,
        Critical = 0x01,
        Error = 0x02,
        Warning = 0x03,
        FailureAudit = 0x04,
        SuccessAudit = 0x05,
        InformationHigh = 0x06,
        InformationMedium = 0x07,
        InformationLow = 0x08,
        Verbose = 0x09,
        All = 0x7FFFFFFF,
    }
}
