namespace BootLoader.Resources
{
    using System.Resources;

    /// <summary>
    /// Strongly typed access to the strings of UIStrings.resx.
    /// </summary>
    internal class UIStrings
    {
        private static ResourceManager resourceManager;

        internal static ResourceManager ResourceManager
        {
            get
            {
                if (resourceManager == null)
                    resourceManager = new ResourceManager("BootLoader.Resources.UIStrings", typeof(UIStrings).Assembly);
                return resourceManager;
            }
        }

        internal static string labelInfoSelectCOMPort { get { return ResourceManager.GetString("labelInfoSelectCOMPort"); } }
        internal static string msgDriveModeUnknown { get { return ResourceManager.GetString("msgDriveModeUnknown"); } }
        internal static string msgBootModeFailed { get { return ResourceManager.GetString("msgBootModeFailed"); } }
        internal static string msgLine { get { return ResourceManager.GetString("msgLine"); } }
        internal static string msgLineSent { get { return ResourceManager.GetString("msgLineSent"); } }
        internal static string msgChecksum { get { return ResourceManager.GetString("msgChecksum"); } }
        internal static string msgDriveError { get { return ResourceManager.GetString("msgDriveError"); } }
        internal static string msgNoAnswer { get { return ResourceManager.GetString("msgNoAnswer"); } }
    }
}
