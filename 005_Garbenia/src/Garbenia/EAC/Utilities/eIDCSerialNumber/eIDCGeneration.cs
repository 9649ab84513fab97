namespace Garbenia.EAC.Utilities.eIDCSerialNumber
{
    /// <summary>
    /// Options for parsing different styles of smart cards
    /// Do not use the ordinals to detect the type of stream/ending
    /// </summary>
    public enum eIDCGeneration
    {
        eIDC,
        eIDC32,
        EIDCPlus
    }
}
