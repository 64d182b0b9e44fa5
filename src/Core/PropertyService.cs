using System.IO;
using System.Text;
using System.Xml;

namespace DbStudio.Core
{
	/// <summary>
	/// The program's stored settings: one Properties store, read from a file in the user's
	/// application data folder at start and written back by Save.
	/// </summary>
	internal static class PropertyService
	{
		static string propertyFile;
		static Properties properties = new Properties();

		/// <summary>
		/// A missing or unreadable file gives empty settings, so every value takes its default.
		/// </summary>
		internal static void InitializeService(string appDataBasePath, string appDataDirectory, string applicationName)
		{
			propertyFile = Path.Combine(Path.Combine(appDataBasePath, appDataDirectory), applicationName + "Properties.xml");
			properties = new Properties();
			try
			{
				if (File.Exists(propertyFile))
				{
					XmlDocument document = new XmlDocument();
					document.Load(propertyFile);
					properties = Properties.ReadProperties(document.DocumentElement);
				}
			}
			catch (XmlException)
			{
			}
		}

		internal static T Get<T>(string key, T defaultValue)
		{
			return properties.Get(key, defaultValue);
		}

		internal static void Set<T>(string key, T value)
		{
			properties.Set(key, value);
		}

		internal static void Save()
		{
			Directory.CreateDirectory(Path.GetDirectoryName(propertyFile));
			using (XmlTextWriter writer = new XmlTextWriter(propertyFile, Encoding.UTF8))
			{
				writer.Formatting = Formatting.Indented;
				writer.WriteStartDocument();
				writer.WriteStartElement("Properties");
				properties.WriteProperties(writer);
				writer.WriteEndElement();
				writer.WriteEndDocument();
			}
		}
	}
}
