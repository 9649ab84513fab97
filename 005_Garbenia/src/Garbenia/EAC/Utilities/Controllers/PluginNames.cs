/*
 * Normalises a plugin or device-type name to its canonical plugin class name. The four canonical
 * names pass through unchanged. Other input is lowercased and matched against the lowercase
 * device-type forms, and anything else falls back to a caller-chosen default.
 */
using System;

namespace Garbenia.EAC.Utilities.Controllers
{
    // These values need to correspond to the Plugin class names. 
    public static class PluginNames
    {
        public const string EIDC = "eIDC";
        /// <summary>
        /// AsPluginName never matches this value, so "EIDC+" falls through to the default.
        /// </summary>
        public const string EIDCPlus_Symbol = "EIDC+"; // since you can't create a class with a `+` symbol, this is just to give a value that doesn't belong to anything
        public const string EIDCPlus = "EIDCPlus";
        public const string Engage = "Engage";
        public const string Zeus = "Zeus";

        /// <summary>
        /// Built once from the constants, e.g. "eIDC" becomes "eidc".
        /// </summary>
        public static readonly string EIDC_DeviceType = PluginNames.EIDC.ToLower();
        public static readonly string EIDCPlus_DeviceType = PluginNames.EIDCPlus.ToLower();
        public static readonly string Engage_DeviceType = PluginNames.Engage.ToLower();
        public static readonly string Zeus_DeviceType = PluginNames.Zeus.ToLower();

        public static string AsPluginName(string name)
        {
            return AsPluginName(name, string.Empty);
        }
        public static string AsPluginName(string name, string defaultPluginName)
        {
            // Null or empty returns the default before ToLower can be called on it.
            if(string.IsNullOrEmpty(name))
            {
                return defaultPluginName;
            }

            if(name == EIDC || name == EIDCPlus || name == Engage || name == Zeus)
            {
                return name;
            }
            
            // Case-insensitive pass: "ENGAGE" becomes "engage", matches Engage_DeviceType and
            // returns "Engage".
            name = name.ToLower();

            if(name == EIDC_DeviceType) {
                return EIDC;
            }

            if(name == EIDCPlus_DeviceType)
            {
                return EIDCPlus;
            }

            if(name == Engage_DeviceType)
            {
                return Engage;
            }

            if(name == Zeus_DeviceType)
            {
                return Zeus;
            }

            return defaultPluginName;
        }
    }
}
