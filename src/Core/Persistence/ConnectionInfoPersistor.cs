/*
 * Keeps the saved database connections in a static list. The list is loaded from the connections
 * XML file the first time the class is used and rewritten in full after every add or remove.
 * Passwords are stored only for entries with SavePassword set: they are encrypted with
 * CryptoService on save and decrypted on load. A password that fails to decrypt becomes empty
 * instead of stopping the load. Removing a connection also deletes that server's saved explorer
 * tree state.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Xml;

using DbStudio.Data;
using DbStudio.Data.Common;

namespace DbStudio.Core.Persistence
{
	internal static class ConnectionInfoPersistor
	{
		static List<ConnectionInfo>		_connections;

		/// <summary>
		/// Runs once before first use, so Connections is already filled from disk when any caller
		/// reads it. An exception from Load here reaches callers as a TypeInitializationException.
		/// </summary>
		static ConnectionInfoPersistor()
		{
			_connections = new List<ConnectionInfo>();

			Load();
		}

		internal static List<ConnectionInfo> Connections
		{
			get
			{
				return _connections;
			}
		}

		internal static void AddConnection (ConnectionInfo connection)
		{
			// Drops any equal entry first; that server's saved tree state stays.
			_connections.RemoveAll(connection.Equals);

			_connections.Add(connection);
			Save();
		}

		internal static void RemoveConnection (ConnectionInfo connection)
		{
			// Matching indexes are collected first and removed from the highest down, so one
			// removal does not shift positions still to be removed; matches at 1 and 3 remove
			// index 3, then index 1.
			List<int>	indexes = new List<int>();

			for (int i = 0; i < _connections.Count; i++)
			{
				if (connection.Equals(_connections[i]))
				{
					indexes.Add(i);
				}
			}

			for (int i = indexes.Count - 1; i >= 0;  i--)
			{
				_connections.RemoveAt(indexes[i]);
			}
			Save();

			// Explorer tree state is keyed by display name, so this server's entry is cleared
			// along with the connection.
			ServerExplorerStatePersistor.DeleteServerTreeState(connection.DisplayName);
		}

		internal static ConnectionInfo GetConnection (string displayName)
		{
			// Matches the display name case-insensitively. It returns the first match, or null
			// when nothing matches.
			return _connections.Find(c => c.DisplayName.Equals(displayName, StringComparison.OrdinalIgnoreCase));
		}

		private static void Load()
		{
			// Clearing first makes a repeated load replace the list instead of appending to it.
			_connections.Clear();

			if (! File.Exists(EnvironmentService.ConnectionsFile))
			{
				return;
			}

			bool			integratedSecurity;
			bool			savePassword;
			string			serverName;
			string			port;
			string			databaseName;
			string			userId;
			string 			engineName;
			DbEngine		dbEngine = DbEngine.PostgreSql;
			string			password;
			ConnectionInfo	connection;

			using (XmlTextReader	reader = new XmlTextReader(EnvironmentService.ConnectionsFile))
			{
				// The reader refuses DTDs and resolves no external references while parsing the
				// file.
				reader.DtdProcessing = DtdProcessing.Prohibit;
				reader.XmlResolver = null;

				while (reader.Read())
				{
					if (reader.NodeType == XmlNodeType.Element && reader.Name == "Connection")
					{
						// Convert.ToBoolean gives false for a missing attribute (null) but throws
						// on any text other than a boolean literal.
						integratedSecurity = Convert.ToBoolean(reader.GetAttribute("IntegratedSecurity"));
						savePassword = Convert.ToBoolean(reader.GetAttribute("SavePassword"));

						serverName = reader.GetAttribute("ServerName");
						port = reader.GetAttribute("Port");
						databaseName = reader.GetAttribute("DatabaseName");
						userId = reader.GetAttribute("UserName");

						engineName = reader.GetAttribute("DbEngine");
						// The return value is ignored. For a missing or unknown name, TryParse
						// writes the enum's default value, not the previous entry's engine.
						Enum.TryParse(engineName, out dbEngine);

						// Convert.ToInt32 turns a missing Port into 0. The password starts empty
						// and is filled only below.
						connection = new ConnectionInfo (serverName, Convert.ToInt32(port), databaseName, userId, string.Empty, integratedSecurity, savePassword, dbEngine);

						if (savePassword)
						{
							password = reader.GetAttribute("Password");
							try
							{
								connection.Password = CryptoService.Decrypt(password, CryptoService.Key);
							}
							catch
							{
								connection.Password = string.Empty;
							}
						}

						_connections.Add(connection);
					}
				}
			}
		}

		/// <summary>
		/// Rewrites the whole file from the in-memory list: it deletes the old file, then writes
		/// one Connection element per entry, using the attribute names that Load reads.
		/// </summary>
		internal static void Save()
		{
			if (File.Exists(EnvironmentService.ConnectionsFile))
			{
				File.Delete(EnvironmentService.ConnectionsFile);
			}

			XmlTextWriter	writer = new XmlTextWriter(EnvironmentService.ConnectionsFile, Encoding.UTF8);
			writer.Formatting = Formatting.Indented;

			writer.WriteStartDocument();
			writer.WriteStartElement("Connections");

			string		password;

			foreach (ConnectionInfo connection in _connections)
			{
				writer.WriteStartElement("Connection");
				writer.WriteAttributeString("ServerName", connection.ServerName);
				writer.WriteAttributeString("Port", connection.Port.ToString());
				writer.WriteAttributeString("DatabaseName", connection.DatabaseName);
				writer.WriteAttributeString("UserName", connection.UserName);
				writer.WriteAttributeString("IntegratedSecurity", connection.IntegratedSecurity.ToString());
				writer.WriteAttributeString("SavePassword", connection.SavePassword.ToString());
				writer.WriteAttributeString("DbEngine", connection.DbEngine.ToString());

				// The Password attribute is written only when SavePassword is true, which matches
				// Load reading it only in that case.
				if (connection.SavePassword)
				{
					password = CryptoService.Encrypt(connection.Password, CryptoService.Key);
					writer.WriteAttributeString("Password", password);
				}

				writer.WriteEndElement();
			}

			writer.WriteEndElement();
			writer.WriteEndDocument();
			writer.Close();
		}
	}
}
