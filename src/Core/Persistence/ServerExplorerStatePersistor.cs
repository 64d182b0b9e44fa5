/*
 * Saves and restores which nodes of a server's explorer tree are expanded and which node is
 * selected, as one Server element per display name in a shared XML file. Saving walks only the
 * expanded part of the tree, removes that server's old entry and appends a new one. Restoring
 * finds the entry by name, expands each recorded node matched by FullPath, then selects the
 * recorded node. When ConnectionOptions.RetainServerTreeState is off, save and restore delete the
 * whole file instead. Errors are swallowed, so a broken file means nothing is saved or restored.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml.Linq;

using DbStudio.ServerExplorer;

namespace DbStudio.Core.Persistence
{
	internal static class ServerExplorerStatePersistor
	{
		internal static void SaveServerTreeState (ServerNode serverNode)
		{
			if (! ConnectionOptions.RetainServerTreeState)
			{
				DeleteServerStateFile();
				return;
			}

			try
			{
				Dictionary<string, bool>	nodePaths = new Dictionary<string, bool>();
				AddNodePath(serverNode, nodePaths);

				string		serverName = serverNode.Server.DisplayName;
				string		selectedPath = GetSelectedNodePath(serverNode);

				// The old entry is removed and saved to disk before the file is reloaded below, so
				// each save leaves one entry for this server.
				DeleteServerTreeState(serverName);

				XDocument		doc = null;

				if (File.Exists(EnvironmentService.ServerStateFile))
				{
					doc = XDocument.Load(EnvironmentService.ServerStateFile);
				}
				else
				{
					doc = new XDocument(new XElement("Servers"));
				}

				XElement		servers = doc.Descendants("Servers").FirstOrDefault();

				if (servers != null)
				{
					XElement	server = new XElement("Server", new XAttribute("name", serverName), new XAttribute("selectedPath", selectedPath));
					XElement	nodes = new XElement("Nodes");

					// AddNodePath stores only expanded nodes, so each isExpanded written here is
					// true.
					foreach (KeyValuePair<string, bool> kvp in nodePaths)
					{
						nodes.Add(new XElement("Node", new XAttribute("path", kvp.Key), new XAttribute("isExpanded", kvp.Value)));
					}

					server.Add(nodes);
					servers.Add(server);
				}

				doc.Save(EnvironmentService.ServerStateFile);
			}
			catch
			{ }
		}

		internal static void RestoreServerTreeState (ServerNode serverNode)
		{
			try
			{
				if (! ConnectionOptions.RetainServerTreeState)
				{
					DeleteServerStateFile();
					return;
				}

				if (! File.Exists(EnvironmentService.ServerStateFile))
				{
					return;
				}

				string serverName = serverNode.Server.DisplayName;
				XDocument doc = XDocument.Load(EnvironmentService.ServerStateFile);
				XElement servers = doc.Descendants("Servers").FirstOrDefault();

				if (servers != null)
				{
					// The name comparison here is case-sensitive. A Server element without a name
					// attribute throws, and the outer catch ends the restore.
					XElement server = servers.Descendants("Server").Where(i => i.Attribute("name").Value.Equals(serverName)).FirstOrDefault();

					if (server != null)
					{
						string		path;
						bool		isExpanded;
						// A missing selectedPath attribute throws and ends the restore before any
						// node is expanded.
						string 		selectedPath = server.Attribute("selectedPath").Value;
						IEnumerable<XElement>	nodes = server.Descendants("Nodes").Descendants("Node");

						if (nodes != null)
						{
							foreach (XElement element in nodes)
							{
								try
								{
									path = element.Attribute("path").Value;
								}
								catch
								{
									path = null;
								}

								try
								{
									isExpanded = Convert.ToBoolean(element.Attribute("isExpanded").Value);
								}
								catch
								{
									isExpanded = false;
								}

								if ((! string.IsNullOrWhiteSpace(path)) & isExpanded)
								{
									// The search starts at the server node's children, so a path
									// recorded for the server node itself is not matched here. A
									// path that no longer exists is skipped.
									BaseNode node = GetNodeFromPath(serverNode.TreeView, serverNode.Nodes, path);

									if (node != null)
									{
										node.ExpandSync();
									}
								}
							}
						}

						if (! string.IsNullOrWhiteSpace(selectedPath))
						{
							BaseNode node = GetNodeFromPath(serverNode.TreeView, serverNode.Nodes, selectedPath);

							if (node != null)
							{
								// EnsureVisible expands the selected node's ancestors and scrolls
								// it into view.
								serverNode.TreeView.SelectedNode = node;
								serverNode.TreeView.SelectedNode.EnsureVisible();
								serverNode.TreeView.Focus();
							}
						}
					}
				}
			}
			catch
			{ }
		}

		/// <summary>
		/// Removes the first Server entry with exactly this name and saves the file only if one was
		/// found. A missing file means there is nothing to do.
		/// </summary>
		internal static void DeleteServerTreeState(string serverName)
		{
			try
			{
				if (! File.Exists(EnvironmentService.ServerStateFile))
				{
					return;
				}

				XDocument doc = XDocument.Load(EnvironmentService.ServerStateFile);
				XElement servers = doc.Descendants("Servers").FirstOrDefault();

				if (servers != null)
				{
					XElement server = servers.Descendants("Server").Where(i => i.Attribute("name").Value.Equals(serverName)).FirstOrDefault();

					if (server != null)
					{
						server.Remove();
						doc.Save(EnvironmentService.ServerStateFile);
					}
				}
			}
			catch
			{ }
		}

		#region Private methods

		/// <summary>
		/// Depth-first search for the first node whose FullPath equals path exactly. Nodes that are
		/// not BaseNode are skipped along with their subtrees.
		/// </summary>
		private static BaseNode GetNodeFromPath (TreeView treeView, TreeNodeCollection nodes, string path)
		{
			BaseNode returnNode = null;

			foreach (TreeNode node in nodes)
			{
				BaseNode baseNode = node as BaseNode;

				if (baseNode != null)
				{
					if (baseNode.FullPath == path)
					{
						return baseNode;
					}

					if (baseNode.Nodes.Count > 0)
					{
						returnNode = GetNodeFromPath(treeView, baseNode.Nodes, path);
					}

					// A match found anywhere in a child's subtree ends the search at once;
					// otherwise the loop moves on to the next sibling.
					if (returnNode != null)
					{
						return returnNode;
					}
				}
			}

			return null;
		}

		/// <summary>
		/// Walks up to the top node to check that the selection belongs to this server; with no
		/// selection the path is empty.
		/// </summary>
		private static string GetSelectedNodePath (ServerNode serverNode)
		{
			// For example, a selection three levels under this server climbs to the top node. If
			// that node is serverNode, its full path is stored; a selection under another server
			// gives an empty string.
			BaseNode	rootNode = serverNode.TreeView.SelectedNode as BaseNode;

			while (rootNode != null && rootNode.Parent != null)
			{
				rootNode = rootNode.Parent as BaseNode;
			}

			string		selectedPath = string.Empty;

			if (rootNode == serverNode)
			{
				selectedPath = serverNode.TreeView.SelectedNode.FullPath;
			}

			return selectedPath;
		}

		/// <summary>
		/// Records the FullPath of each expanded node that has text, and recurses only into
		/// expanded nodes, so collapsed branches are never visited. If Dictionary.Add throws on a
		/// duplicate FullPath, the exception is swallowed and the first entry is kept.
		/// </summary>
		private static void AddNodePath (BaseNode node, Dictionary<string, bool> nodePaths)
		{
			try
			{
				if ((! string.IsNullOrWhiteSpace(node.Text)) && node.IsExpanded)
				{
					nodePaths.Add(node.FullPath, node.IsExpanded);
				}
			}
			catch
			{ }

			if (node.IsExpanded && node.Nodes.Count > 0)
			{
				// The foreach casts each child to BaseNode. A child of another type throws outside
				// the try, which aborts the whole save in SaveServerTreeState's catch.
				foreach (BaseNode n in node.Nodes)
				{
					AddNodePath(n, nodePaths);
				}
			}
		}

		private static void DeleteServerStateFile()
		{
			if (File.Exists(EnvironmentService.ServerStateFile))
			{
				File.Delete(EnvironmentService.ServerStateFile);
			}
		}

		#endregion
	}
}
