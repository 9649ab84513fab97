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
                using (var stream = typeof(Resources).Assembly.GetManifestResourceStream("garbenia.IA.InstallHelper.Properties.IntelliMAccess.png"))
                {
                    return new Bitmap(stream);
                }
            }
        }
    }
}
