using System;

namespace DbStudio.Core
{
    /// <summary>
    /// The event data that FileNameEventHandler names. Nothing raises that event, so it carries
    /// no data.
    /// </summary>
    internal class FileNameEventArgs : EventArgs
    {
    }
}
