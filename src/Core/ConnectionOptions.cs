/*
 * Holds connection settings in one Properties group taken from PropertyService under
 * "ConnectionOptions" when the class is first used, or in a new empty group if none is stored.
 * Getters fall back to fixed defaults (timeout 0, retain tree state on, connect all at startup
 * off), and setters write into that same shared group.
 */
namespace DbStudio.Core {
    internal static class ConnectionOptions {

        private static Properties properties = PropertyService.Get<Properties>("ConnectionOptions", new Properties());

        internal static Properties Properties { get { return properties; } }

        internal static int CommandTimeout {
            get { return properties.Get<int>("CommandTimeout", 0); }
            set { properties.Set<int>("CommandTimeout", value); }
        }

        internal static bool RetainServerTreeState {
            get { return properties.Get<bool>("RetainServerTreeState", true); }
            set { properties.Set<bool>("RetainServerTreeState", value); }
        }

        internal static bool ConnectAllAtStartup {
            get { return properties.Get<bool>("ConnectAllAtStartup", false); }
            set { properties.Set<bool>("ConnectAllAtStartup", value); }
        }

    }

}
