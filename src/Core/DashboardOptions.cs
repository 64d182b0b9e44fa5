/*
 * Exposes dashboard settings from the "DashboardOptions" property group, fetched once when the
 * class is first used, with a new empty group as the fallback. Each property reads its key with a
 * default and writes back into that same shared object, so a change is seen by the next read.
 */
namespace DbStudio.Core {
    internal static class DashboardOptions {

        /// <summary>
        /// Number of rows asked for in a table or view data preview until another value is stored.
        /// </summary>
        private const int DEFAULT_PREVIEW_ROWS = 10;

        private const int DEFAULT_ZOOM_LEVEL = 100;

        private static Properties properties = PropertyService.Get<Properties>("DashboardOptions", new Properties());

        internal static Properties Properties { get { return properties; } }

        internal static int PreviewRows {
            get { return properties.Get<int>("PreviewRows", DEFAULT_PREVIEW_ROWS); }
            set { properties.Set("PreviewRows", value); }
        }

        internal static bool ShowObjectDefinition {
            get { return properties.Get<bool>("ShowObjectDefinition", false); }
            set { properties.Set("ShowObjectDefinition", value); }
        }

        internal static int ZoomLevel {
            get { return properties.Get<int>("ZoomLevel", DEFAULT_ZOOM_LEVEL); }
            set { properties.Set("ZoomLevel", value); }
        }

    }

}
