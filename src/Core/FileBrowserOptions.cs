/*
 * Holds the file browser's drive filter in the "FileBrowserOptions" property group; it defaults to
 * showing fixed drives only.
 */
namespace DbStudio.Core {
    internal static class FileBrowserOptions {

        private static Properties properties = PropertyService.Get<Properties>("FileBrowserOptions", new Properties());

        internal static Properties Properties { get { return properties; } }

        internal static bool ShowFixedDrivesOnly {
            get { return properties.Get<bool>("ShowFixedDrivesOnly", true); }
            set { properties.Set<bool>("ShowFixedDrivesOnly", value); }
        }

    }

}
