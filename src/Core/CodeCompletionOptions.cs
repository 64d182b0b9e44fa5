/*
 * Exposes the code completion switches as static properties, each reading and writing its own key
 * in one nested Properties store; changes reach disk only through PropertyService.Save.
 */
namespace DbStudio.Core {
    /// <summary>
    /// Stored code completion options. All four flags are on by default.
    /// </summary>
    internal static class CodeCompletionOptions {

        /// <summary>
        /// Taken once, when the class is first used, so PropertyService.InitializeService must run
        /// before that; a missing store is added to the settings.
        /// </summary>
        private static Properties properties = PropertyService.Get<Properties>("CodeCompletionOptions", new Properties());

        internal static Properties Properties { get { return properties; } }

        internal static bool EnableCodeCompletion {
            // Text read from the settings file converts to bool; text that does not convert gives
            // true.
            get { return properties.Get<bool>("EnableCodeCompletion", true); }
            set { properties.Set<bool>("EnableCodeCompletion", value); }
        }

        internal static bool EnableKeywordCompletion {
            get { return properties.Get<bool>("EnableKeywordCompletion", true); }
            set { properties.Set<bool>("EnableKeywordCompletion", value); }
        }

        internal static bool CompleteWhenTyping {
            get { return properties.Get<bool>("CompleteWhenTyping", true); }
            set { properties.Set<bool>("CompleteWhenTyping", value); }
        }

        internal static bool KeywordsInUppercase {
            get { return properties.Get<bool>("KeywordsInUppercase", true); }
            set { properties.Set<bool>("KeywordsInUppercase", value); }
        }

    }

}
