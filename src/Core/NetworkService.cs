using System.Net;
using System.Net.Sockets;

namespace DbStudio.Core
{
	/// <summary>
	/// Name and address lookups for server names. A lookup that fails gives back the name or
	/// address it was asked for.
	/// </summary>
	internal static class NetworkService
	{
		internal static bool IsIPAddress(string name)
		{
			IPAddress address;
			return IPAddress.TryParse(name, out address);
		}

		internal static string GetHostNameFromIPAddress(string ipAddress)
		{
			try
			{
				return Dns.GetHostEntry(IPAddress.Parse(ipAddress)).HostName;
			}
			catch (SocketException)
			{
				return ipAddress;
			}
		}

		internal static string GetIPAddressFromHostName(string hostName)
		{
			try
			{
				foreach (IPAddress address in Dns.GetHostAddresses(hostName))
				{
					if (address.AddressFamily == AddressFamily.InterNetwork)
						return address.ToString();
				}
			}
			catch (SocketException)
			{
			}
			return hostName;
		}
	}
}
