using System;
using DbStudio.Data;
using DbStudio.Data.Common.Script;

namespace DbStudio.ServerExplorer
{
    /// <summary>
    /// A request for a query window on a server, holding the script of the given type generated
    /// from the context.
    /// </summary>
    internal class NewQueryEventArgs : EventArgs
    {
        internal IServer Server { get; set; }
        internal ScriptType ScriptType { get; set; }
        internal ScriptContext ScriptContext { get; set; }
    }
}
