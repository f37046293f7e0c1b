/*
 * Lazily builds the ResourceManager for the assembly's embedded resources and reads the loading4
 * bitmap through it.
 */
using System.Drawing;
using System.Resources;

namespace ATM.Properties
{
    /// <summary>
    /// 程式資源 (Resources.resx)
    /// </summary>
    internal class Resources
    {
        private static ResourceManager resourceMan;

        internal static ResourceManager ResourceManager
        {
            // Built on first access without locking; concurrent first calls may each create one.
            get { return resourceMan ?? (resourceMan = new ResourceManager("ATM.Properties.Resources", typeof(Resources).Assembly)); }
        }

        internal static Bitmap loading4
        {
            get { return (Bitmap)ResourceManager.GetObject("loading4"); }
        }
    }
}
