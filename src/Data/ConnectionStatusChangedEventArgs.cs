/*
 * Carries whether a connection is now up, in an internal settable flag.
 */
namespace DbStudio.Data {
	public class ConnectionStatusChangedEventArgs {

		internal bool IsConnected { get; set; }

		public ConnectionStatusChangedEventArgs()
		: base() {
		}
	}
}
