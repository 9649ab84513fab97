using System.Drawing;

namespace garbenia.IA.InstallHelper.Properties
{
    /// <summary>
    /// The images of the installer's dialogs, embedded in this assembly. IntelliMAccess.png, the
    /// logo of the prerequisites dialog, is a blank placeholder.
    /// </summary>
    internal static class Resources
    {
        internal static Bitmap IntelliMAccess
        {
            get
            {
                // GDI+ reads the stream for the bitmap's whole life, so it stays open.
                return new Bitmap(typeof(Resources).Assembly.GetManifestResourceStream("garbenia.IA.InstallHelper.Properties.IntelliMAccess.png"));
            }
        }
    }
}
