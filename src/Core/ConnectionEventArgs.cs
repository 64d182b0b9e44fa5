/*
 * Event data pairing a connection name with its ConnectionInfo; both are set after construction.
 */
using System;

using DbStudio.Data;

namespace DbStudio.Core
{
	internal class ConnectionEventArgs : EventArgs
	{
		internal string				ConnectionName { get; set; }

		internal ConnectionInfo		Connection { get; set; }

		public ConnectionEventArgs ()
			: base ()
		{ }
	}
}
