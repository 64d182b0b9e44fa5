/*
 * Stores general UI settings in the "GeneralOptions" property group: whether to confirm on closing
 * (off by default) and the theme name.
 */
namespace DbStudio.Core {
    internal static class GeneralOptions {

        /// <summary>
        /// Returned by ThemeName until a theme is stored.
        /// </summary>
        private const string DEFAULT_THEME_NAME = "VS 2015 (Light)";

        private static Properties properties = PropertyService.Get<Properties>("GeneralOptions", new Properties());

        internal static Properties Properties { get { return properties; } }

        internal static bool AskBeforeClosing {
            get { return properties.Get<bool>("AskBeforeClosing", false); }
            set { properties.Set<bool>("AskBeforeClosing", value); }
        }

        internal static string ThemeName {
            get { return properties.Get<string>("ThemeName", DEFAULT_THEME_NAME); }
            set { properties.Set<string>("ThemeName", value); }
        }

    }

}
