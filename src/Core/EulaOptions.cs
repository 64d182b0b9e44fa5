/*
 * Records whether the agreement was accepted, and when, in a property group read once from
 * PropertyService.
 */
namespace DbStudio.Core {
    internal static class EulaOptions {

        private static Properties properties = PropertyService.Get<Properties>("EulaOptions ", new Properties());

        internal static Properties Properties { get { return properties; } }

        internal static bool IsEulaAccepted {
            // Both values default to not accepted and an empty string.
            get { return properties.Get("IsEulaAccepted", false); }
            set { properties.Set("IsEulaAccepted", value); }
        }

        /// <summary>
        /// Kept as plain text; this class neither parses nor formats it.
        /// </summary>
        internal static string EulaAcceptedDateTime {
            get { return properties.Get("EulaAcceptedDateTime", string.Empty); }
            set { properties.Set("EulaAcceptedDateTime", value); }
        }

    }

}
