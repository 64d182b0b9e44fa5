/*
 * Event data that carries one settable Exception to handlers.
 */
using log4net;
using System;

namespace DbStudio.Core {

    internal class ExceptionEventArgs : EventArgs {

        internal Exception Exception { get; set; }

    }

}
