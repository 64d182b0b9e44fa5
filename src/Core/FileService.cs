/*
 * Owns the RecentOpen object for the process. RecentOpen is built on first access from the
 * "RecentOpen" property group. Unload writes it back to PropertyService only if it was built, then
 * clears the flag that InitializeService sets.
 */
namespace DbStudio.Core {
    internal static class FileService {

        private static bool serviceInitialized;

        private static RecentOpen recentOpen;

        internal static RecentOpen RecentOpen {
            get {
                if (recentOpen == null) {
                    recentOpen = RecentOpen.FromProperties(PropertyService.Get<Properties>("RecentOpen", new Properties()));
                }
                return recentOpen;
            }
        }

        internal static void InitializeService() {
            if (!serviceInitialized) {
                serviceInitialized = true;
            }
        }

        internal static void Unload() {
            if (recentOpen != null) {
                PropertyService.Set("RecentOpen", recentOpen.ToProperties());
            }
            serviceInitialized = false;
        }
    }

}
