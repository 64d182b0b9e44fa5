/*
 * Event data carrying one message string, set by the constructor and changeable afterwards.
 */
using System;

namespace DbStudio.Data.Common
{
    internal class ConnectionMessageEventArgs : EventArgs
    {
        public string Message { get; set; }
        public ConnectionMessageEventArgs(string message)
        {
            this.Message = message;
        }
    }

}
