/*
 * Works out fixed paths for per-user files under a DbStudio folder inside the ApplicationData
 * folder, and creates the folders once at startup. Every path is computed once by a static
 * initializer from the home folder. InitializeService creates the home, Temp and Logs folders.
 * Each creation has its own try, so one failure does not stop the others, but errors are swallowed
 * and callers cannot assume the folders exist.
 */
using System;
using System.IO;

namespace DbStudio.Core
{
	internal static class EnvironmentService
	{
		/// <summary>
		/// Static initializers run in textual order, so this field must stay first: every field
		/// below reads it.
		/// </summary>
		readonly static string		_userHomeFolder			= Path.Combine (Environment.GetFolderPath (Environment.SpecialFolder.ApplicationData), "DbStudio");
		readonly static string		_tempFilesFolder		= _userHomeFolder + @"\Temp";
		readonly static string		_logFilesFolder			= _userHomeFolder + @"\Logs";
		readonly static string		_layoutFile				= _userHomeFolder + @"\Layout.xml";
		readonly static string		_connectionsFile		= Path.Combine (_userHomeFolder, "Connections.xml");
		readonly static string		_serverStateFile		= Path.Combine (_userHomeFolder, "ServerTreeState.xml");
		readonly static string		_queryWindowListFile	= Path.Combine (_userHomeFolder, "QueryWindowList.xml");
		readonly static string		_serverConnectionsFile	= Path.Combine (_userHomeFolder, "ServerConnections.xml");
		/// <summary>
		/// The {0} placeholder is filled by callers of LogFileTemplate; for example, formatting it
		/// with "X" gives DbStudio_X.log inside the Logs folder.
		/// </summary>
		readonly static string		_logFileTemplate		= _logFilesFolder + @"\DbStudio_{0}.log";


		internal static string		UserHomeFolder
		{
			get
			{
				return _userHomeFolder;
			}
		}

		internal static string		TempFilesFolder
		{
			get
			{
				return _tempFilesFolder;
			}
		}

		internal static string		LogFileTemplate
		{
			get
			{
				return _logFileTemplate;
			}
		}

		internal static string		LayoutFile
		{
			get
			{
				return _layoutFile;
			}
		}

		internal static string		ConnectionsFile
		{
			get
			{
				return _connectionsFile;
			}
		}

		internal static string		ServerStateFile
		{
			get
			{
				return _serverStateFile;
			}
		}

		internal static string		QueryWindowListFile
		{
			get
			{
				return _queryWindowListFile;
			}
		}

		internal static string		ServerConnectionsFile
		{
			get
			{
				return _serverConnectionsFile;
			}
		}

		internal static void InitializeService()
		{
			try
			{
				// The home folder is created first because Temp and Logs are nested inside it.
				if (! Directory.Exists(_userHomeFolder))
				{
					Directory.CreateDirectory(_userHomeFolder);
				}
			}
			catch
			{ }

			try
			{
				if (! Directory.Exists(_tempFilesFolder))
				{
					Directory.CreateDirectory(_tempFilesFolder);
				}
			}
			catch
			{ }

			try
			{
				if (! Directory.Exists(_logFilesFolder))
				{
					Directory.CreateDirectory(_logFilesFolder);
				}
			}
			catch
			{ }
		}
	}
}
