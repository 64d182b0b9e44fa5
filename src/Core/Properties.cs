using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Xml;

namespace DbStudio.Core
{
	/// <summary>
	/// A store of named values. Values are kept as objects and written as text through their
	/// TypeConverter, so a value read back from a file is converted to the type it is asked for.
	/// A Properties value nests another store.
	/// </summary>
	internal class Properties
	{
		readonly Dictionary<string, object> values = new Dictionary<string, object>();

		public event PropertyChangedEventHandler PropertyChanged;

		/// <summary>
		/// A missing nested store is kept when it is first asked for, so what is set on the
		/// returned default is saved with its parent.
		/// </summary>
		public T Get<T>(string key, T defaultValue)
		{
			lock (values)
			{
				object value;
				if (!values.TryGetValue(key, out value))
				{
					if (defaultValue is Properties)
						values[key] = defaultValue;
					return defaultValue;
				}
				if (value is T)
					return (T)value;
				try
				{
					T converted = (T)TypeDescriptor.GetConverter(typeof(T)).ConvertFromInvariantString(value as string);
					values[key] = converted;
					return converted;
				}
				catch
				{
					return defaultValue;
				}
			}
		}

		public void Set<T>(string key, T value)
		{
			object oldValue;
			lock (values)
			{
				// A value still held as read from the file is converted first, so it compares equal.
				oldValue = values.ContainsKey(key) ? (object)Get(key, default(T)) : null;
				if (object.Equals(oldValue, value))
					return;
				values[key] = value;
			}
			if (PropertyChanged != null)
				PropertyChanged(this, new PropertyChangedEventArgs(this, key, oldValue, value));
		}

		internal void WriteProperties(XmlWriter writer)
		{
			lock (values)
			{
				foreach (KeyValuePair<string, object> pair in values)
				{
					Properties nested = pair.Value as Properties;
					if (nested != null)
					{
						writer.WriteStartElement("Properties");
						writer.WriteAttributeString("key", pair.Key);
						nested.WriteProperties(writer);
						writer.WriteEndElement();
					}
					else if (pair.Value != null)
					{
						writer.WriteStartElement("Property");
						writer.WriteAttributeString("key", pair.Key);
						writer.WriteAttributeString("value", TypeDescriptor.GetConverter(pair.Value).ConvertToInvariantString(pair.Value));
						writer.WriteEndElement();
					}
				}
			}
		}

		internal static Properties ReadProperties(XmlElement element)
		{
			Properties properties = new Properties();
			foreach (XmlNode node in element.ChildNodes)
			{
				XmlElement child = node as XmlElement;
				if (child == null)
					continue;
				if (child.Name == "Properties")
					properties.values[child.GetAttribute("key")] = ReadProperties(child);
				else if (child.Name == "Property")
					properties.values[child.GetAttribute("key")] = child.GetAttribute("value");
			}
			return properties;
		}
	}
}
