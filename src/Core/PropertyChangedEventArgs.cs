/*
 * Read-only event data describing one change: the Properties object involved, the key, and the
 * values before and after the change, all set by the constructor.
 */
using System;

namespace DbStudio.Core
{
	internal class PropertyChangedEventArgs : EventArgs
	{
		Properties					properties;
		string						key;
		object						newValue;
		object						oldValue;

		public Properties			Properties
		{
			get
			{
				return properties;
			}
		}

		public string				Key
		{
			get
			{
				return key;
			}
		}

		public object				NewValue
		{
			get
			{
				return newValue;
			}
		}

		public object				OldValue
		{
			get
			{
				return oldValue;
			}
		}

		/// <summary>
		/// The old value comes before the new value in the argument list.
		/// </summary>
		public PropertyChangedEventArgs (Properties properties, string key, object oldValue, object newValue)
		{
			this.properties = properties;
			this.key = key;
			this.oldValue = oldValue;
			this.newValue = newValue;
		}
	}
}
