/*
 * Loads bundled library assemblies from byte arrays kept in the application resources when the
 * runtime asks for them by name. The static constructor fills the name-to-bytes table before
 * Resolve can run, and Resolve cuts the requested display name down to its simple name to look it
 * up there.
 */
using DbStudio.Properties;
using System;
using System.Collections.Generic;
using System.Reflection;

namespace DbStudio.Core {

    internal static class AssemblyResolver {

        static AssemblyResolver() {
            InitializeAssemblies();
        }

        static Dictionary<string, byte[]> _assemblies;

        /// <summary>
        /// Expects a display name with at least three comma-separated parts: for "log4net,
        /// Version=…, Culture=neutral, PublicKeyToken=…" namePure is "log4net" and culture is "
        /// Culture=neutral". A name with no comma makes Substring throw. The lock lets only one
        /// call run at a time.
        /// </summary>
        internal static Assembly Resolve(string name) {
            lock (typeof(AssemblyResolver)) {
                string namePure = name.Substring(0, name.IndexOf(","));
                string[] parts = name.Split(',');
                string culture = parts[2];
                // Only .resources requests for a specific culture are refused here; every other
                // name goes on to the lookup, whatever its culture.
                if (namePure.EndsWith(".resources") && !culture.EndsWith("neutral")) {
                    return null;
                }
                if (_assemblies.ContainsKey(namePure)) {
                    return Assembly.Load(_assemblies[namePure]);
                }
                return null;
            }
        }

        private static void InitializeAssemblies() {
            _assemblies = new Dictionary<string, byte[]>() {
                {"Npgsql", Resources.Npgsql},
                {"log4net", Resources.log4net},
                {"ICSharpCode.TextEditor", Resources.ICSharpCode_TextEditor},
                {"System.Threading.Tasks.Extensions", Resources.System_Threading_Tasks_Extensions},
                {"WeifenLuo.WinFormsUI.Docking", Resources.WeifenLuo_WinFormsUI_Docking},
                {"WeifenLuo.WinFormsUI.Docking.ThemeVS2012", Resources.WeifenLuo_WinFormsUI_Docking_ThemeVS2012},
                {"WeifenLuo.WinFormsUI.Docking.ThemeVS2013", Resources.WeifenLuo_WinFormsUI_Docking_ThemeVS2013},
                {"WeifenLuo.WinFormsUI.Docking.ThemeVS2015", Resources.WeifenLuo_WinFormsUI_Docking_ThemeVS2015}
            };
        }

    }

}
