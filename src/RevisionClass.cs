using System;
using System.Reflection;

internal static class RevisionClass
{
    internal static string MainVersion
    {
        get
        {
            Version v = Assembly.GetExecutingAssembly().GetName().Version;
            return string.Format("{0}.{1}", v.Major, v.Minor);
        }
    }

    internal static string FullVersion
    {
        get
        {
            Version v = Assembly.GetExecutingAssembly().GetName().Version;
            return string.Format("{0}.{1}.{2}.{3}", v.Major, v.Minor, v.Build, v.Revision);
        }
    }
}
