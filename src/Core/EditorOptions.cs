/*
 * Gives the editor font from the "EditorOptions" property group, with Courier New at 10 points as
 * the default.
 */
using System.Drawing;

namespace DbStudio.Core {
    internal static class EditorOptions {

        private static Properties properties = PropertyService.Get<Properties>("EditorOptions", new Properties());

        internal static Properties Properties { get { return properties; } }

        internal static Font Font {
            get {
                // A new default Font is built on every read, even when a stored font is returned
                // instead.
                Font defaultFont = new Font("Courier New", 10f);
                return properties.Get<Font>("Font", defaultFont);
            }
            set {
                properties.Set<Font>("Font", value);
            }
        }

    }

}
