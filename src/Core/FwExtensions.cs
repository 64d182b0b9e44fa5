/*
 * Looks up a type by its full name, including types in assemblies loaded at run time.
 */
using System;
using System.Reflection;
using System.Windows.Forms;

namespace DbStudio.Core {
    internal class FwExtensions {

        internal static Type GetTypeEx(string typeName) {
            Type t = Type.GetType(typeName);
            if (t != null) { 
                return t;
            }
            // Type.GetType finds only types in the calling assembly or mscorlib unless the name is
            // assembly-qualified, so every assembly already loaded in the domain is searched next;
            // null means none of them has the type.
            foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies()) {
                t = a.GetType(typeName);
                if (t != null) { 
                    return t;
                }
            }
            return null;
        }

    }

}
