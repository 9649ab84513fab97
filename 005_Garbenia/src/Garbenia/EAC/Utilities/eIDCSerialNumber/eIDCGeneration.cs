namespace Garbenia.EAC.Utilities.eIDCSerialNumber
{
    /// <summary>
    /// The generation of an eIDC controller, as a firmware package names it
    /// Do not use the ordinals to detect the generation
    /// </summary>
    public enum eIDCGeneration
    {
        eIDC,
        eIDC32,
        EIDCPlus
    }
}
