/*
 * Records the names of servers to reconnect at startup in an XML file, controlled by
 * ConnectionOptions.ConnectAllAtStartup. When that option is off, both saving and reading delete
 * the file instead. Errors while reading or writing are swallowed.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace DbStudio.Core.Persistence
{
	internal static class ServerConnectionsPersistor
	{
		internal static void SaveServerConnections (string[] connections)
		{
			// The old file is removed before the option is checked, so turning the option off
			// leaves no stale list behind.
			DeleteServerConnectionsFile();

			if (! ConnectionOptions.ConnectAllAtStartup)
			{
				return;
			}

			try
			{
				XDocument		doc = new XDocument(new XElement("Servers"));

				foreach (string conn in connections)
				{
					// The lookup finds the root element created just above; on an XDocument,
					// Descendants includes the root itself.
					XElement	servers = doc.Descendants("Servers").FirstOrDefault();

					if (servers != null)
					{
						XElement newServer = new XElement("Server", new XAttribute("name", conn));
						servers.Add(newServer);
					}
				}

				doc.Save(EnvironmentService.ServerConnectionsFile);
			}
			catch
			{ }
		}

		/// <summary>
		/// Returns null when the option is off or no file exists, and an empty array if the file
		/// fails to load or has no servers. If a Server without a name attribute stops the loop, it
		/// returns only the names read before it.
		/// </summary>
		internal static string[] GetSavedServerConnections()
		{
			List<string>	servers = new List<string>();

			try
			{
				if (! ConnectionOptions.ConnectAllAtStartup)
				{
					DeleteServerConnectionsFile();
					return null;
				}

				if (! File.Exists(EnvironmentService.ServerConnectionsFile))
				{
					return null;
				}

				XDocument		doc = XDocument.Load(EnvironmentService.ServerConnectionsFile);
				XElement		serversElement = doc.Descendants("Servers").FirstOrDefault();

				if (serversElement != null)
				{
					foreach (XElement serverElement in serversElement.Descendants("Server"))
					{
						servers.Add(serverElement.Attribute("name").Value);
					}
				}
			}
			catch
			{ }

			return servers.ToArray();
		}

		private static void DeleteServerConnectionsFile()
		{
			if (File.Exists(EnvironmentService.ServerConnectionsFile))
			{
				File.Delete(EnvironmentService.ServerConnectionsFile);
			}
		}
	}
}
