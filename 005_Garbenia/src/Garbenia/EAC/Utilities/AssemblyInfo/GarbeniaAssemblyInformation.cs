namespace Garbenia.EAC.Utilities.AssemblyInfo
{
    using System;
    using System.Reflection;

    /// <summary>
    /// This class serves as a wrapper over the .NET assembly APIs, and provides how to get the name of an assembly, it's header information, etc.
    /// An understanding of the <see cref="AssemblyName"/> class is advised before using this.
    /// </summary>
    public static class GarbeniaAssemblyInformation
    {
        public static string Copyright { get; private set; }

        /// <summary>
        /// Throws if the assembly name has no version.
        /// </summary>
        public static int AssemblyMajorVersion => AssemblyVersion.Major;

        public static int AssemblyMinorVersion => AssemblyVersion.Minor;

        public static int AssemblyBuildNumber => AssemblyVersion.Build;

        public static Version AssemblyVersion { get; private set; }

        public static AssemblyName AssemblyName { get; private set; }

        static GarbeniaAssemblyInformation()
        {
            AssemblyName = Assembly.GetExecutingAssembly().GetName();
            AssemblyVersion = AssemblyName.Version;

            var copyrightAttributes = Assembly.GetExecutingAssembly().GetCustomAttributes(typeof(AssemblyCopyrightAttribute), false);
            if (copyrightAttributes.Length > 0)
            {
                Copyright = ((AssemblyCopyrightAttribute)copyrightAttributes[0]).Copyright;
            }
            else
            {
                Copyright = "Copyright &copy; 2015 Contoso All rights reserved.";
            }
        }
    }
}
