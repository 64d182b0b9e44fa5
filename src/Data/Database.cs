/*
 * Represents one database on a server. It loads its schemas, foreign data wrappers, extensions,
 * languages and data types from the server's metadata provider on first use, or again when a
 * caller asks for a refresh. Getters return array copies of the cached lists. Table and view names
 * may be bare ("orders") or schema-qualified ("sales.orders"). A bare name is searched schema by
 * schema in the provider's order, and the first match wins. Lookups return false or null when the
 * database has no server.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace DbStudio.Data
{
	internal class Database : ServerChild, IDatabase
	{
		/// <summary>
		/// Each list stays null until first loaded, and each Initialize method replaces it whole
		/// with the provider's result.
		/// </summary>
		private List<IForeignDataWrapper> _foreignDataWrappers;
		private List<ISchema> _schemas;
		private List<IExtension> _extensions;
		private List<ILanguage> _languages;
		private List<string> _dataTypes;

		public Database(string name, IServer server) : base(name, server) {
		}

		public override string FullName
		{
			get { return string.Format("{0}.{1}", Server.Name, Name); }
		}

		/// <summary>
		/// The server's connection string pointed at this database; the server's own connection
		/// is left unchanged.
		/// </summary>
		public string ConnectionString
		{
			get
			{
				ConnectionInfo connection = Server.Connection.Clone();
				connection.DatabaseName = Name;
				return connection.ConnectionString;
			}
		}

		public ISchema[] GetSchemas()
		{
			if (_schemas == null) InitializeSchemas();
			return _schemas.ToArray();
		}

		public ISchema[] GetSchemas(bool refresh)
		{
			// Passing true forces a new fetch even when a list is already cached.
			if (refresh || _schemas == null) InitializeSchemas();
			return _schemas.ToArray();
		}

		public IForeignDataWrapper[] GetForeignDataWrappers()
		{
			if (_foreignDataWrappers == null) InitializeForeignDataWrappers();
			return _foreignDataWrappers.ToArray();
		}

		public IForeignDataWrapper[] GetForeignDataWrappers(bool refresh)
		{
			if (refresh || _foreignDataWrappers == null) InitializeForeignDataWrappers();
			return _foreignDataWrappers.ToArray();
		}

		public IExtension[] GetExtensions()
		{
			if (_extensions == null)
				InitializeExtensions();

			return _extensions.ToArray();
		}

		public IExtension[] GetExtensions(bool refresh)
		{
			if (refresh || _extensions == null)
				InitializeExtensions();

			return _extensions.ToArray();
		}

		public ILanguage[] GetLanguages()
		{
			if (_languages == null)
				InitializeLanguages();

			return _languages.ToArray();
		}

		public ILanguage[] GetLanguages(bool refresh)
		{
			if (refresh || _languages == null)
				InitializeLanguages();

			return _languages.ToArray();
		}
		public string[] DataTypes {
			get {
				// Unlike the other lists, an empty data type list is fetched again on every read,
				// not only a null one.
				if (_dataTypes == null || _dataTypes.Count == 0) InitializeDataTypes();
				return _dataTypes.ToArray();
			}
		}

		public bool IsSchema(string schemaName)
		{
			if (Server == null) return false;

			// IsSchema and GetSchema pass refresh true, so every call fetches the schema list anew
			// before matching names case-insensitively.
			foreach(Schema schema in GetSchemas(true)) {
				if (schema.Name.Equals(schemaName, StringComparison.OrdinalIgnoreCase)) {
					return true;
				}
			}

			return false;
		}

		public ISchema GetSchema(string schemaName)
		{
			if (Server == null)
				return null;

			foreach(ISchema schema in GetSchemas(true)) {
				if (schema.Name.Equals(schemaName, StringComparison.OrdinalIgnoreCase)) {
					return schema;
				}
			}

			return null;
		}

		public void InitializeSchemas()
		{
			if (Server == null)
				return;

			_schemas = Server.DbProvider.MetadataProvider.GetSchemas(this);
		}

		public void InitializeForeignDataWrappers()
		{
			if (Server == null)
				return;

			_foreignDataWrappers = Server.DbProvider.MetadataProvider.GetForeignDataWrappers(this);
		}

		public void InitializeExtensions()
		{
			if (Server == null)
				return;

			_extensions = Server.DbProvider.MetadataProvider.GetExtensions(this);
		}

		public void InitializeLanguages()
		{
			if (Server == null)
				return;

			_languages = Server.DbProvider.MetadataProvider.GetLanguages(this);
		}
		public void InitializeDataTypes() {
			if (Server == null)
				return;

			_dataTypes = Server.DbProvider.MetadataProvider.GetDataTypes(this);
		}

		public bool IsSelectable(string selectableName)
		{
			// Tables are checked before views, so a name found as a table never reaches IsView.
			return IsTable(selectableName) || IsView(selectableName);
		}

		public bool IsTable(string token)
		{
			if (Server == null)
				return false;

			// Empty parts are dropped, so "sales..orders" counts as two parts and an empty token
			// as none. Three or more parts, such as "db.sales.orders", fall through to false.
			string[] items = token.Split(new char[] {'.'}, StringSplitOptions.RemoveEmptyEntries);
			string schemaName, tableName;

			if (items.Length == 1) //schema is not explicit
			{
				tableName = items[0];

				// A bare name uses the cached schema list, while a qualified name goes through
				// GetSchema, which fetches the list again.
				foreach (Schema schema in GetSchemas())
				{
					if (schema.IsTable(tableName))
						return true;
				}
			}
			else if (items.Length == 2) //schema is explicit
			{
				schemaName = items[0];
				tableName = items[1];

				// An unknown schema gives null from GetSchema, and so false.
				return GetSchema(schemaName)?.IsTable(tableName) ?? false;
			}

			return false;
		}

		public bool IsView(string token)
		{
			if (Server == null)
				return false;

			string[] items = token.Split(new char[] {'.'}, StringSplitOptions.RemoveEmptyEntries);
			string schemaName, viewName;

			if (items.Length == 1) //schema is not explicit
			{
				viewName = items[0];

				foreach (Schema schema in GetSchemas())
				{
					if (schema.IsView(viewName))
						return true;
				}
			}
			else if (items.Length == 2) //schema is explicit
			{
				schemaName = items[0];
				viewName = items[1];

				return GetSchema(schemaName)?.IsView(viewName) ?? false;
			}

			return false;
		}

		public ISelectable GetSelectable(string selectableName)
		{
			ISelectable selectable;

			// Tables win over views, so if "x" names both, the table is returned.
			selectable = GetTable(selectableName);
			if (selectable == null)
				selectable = GetView(selectableName);

			return selectable;
		}

		public Table GetTable(string token)
		{
			if (Server == null)
				return null;

			string[] items = token.Split(new char[] {'.'}, StringSplitOptions.RemoveEmptyEntries);
			string schemaName, tableName;

			if (items.Length == 1) //schema is not explicit
			{
				tableName = items[0];

				// When two schemas both hold "orders", the one the provider lists first supplies
				// the table.
				foreach (Schema schema in GetSchemas())
				{
					if (schema.IsTable(tableName))
						return schema.GetTable(tableName);
				}
			}
			else if (items.Length == 2) //schema is explicit
			{
				schemaName = items[0];
				tableName = items[1];

				return GetSchema(schemaName)?.GetTable(tableName);
			}

			return null;
		}

		public View GetView(string token)
		{
			if (Server == null)
				return null;

			string[] items = token.Split(new char[] {'.'}, StringSplitOptions.RemoveEmptyEntries);
			string schemaName, viewName;

			if (items.Length == 1) //schema is not explicit
			{
				viewName = items[0];

				foreach (Schema schema in GetSchemas())
				{
					if (schema.IsView(viewName))
						return schema.GetView(viewName);
				}
			}
			else if (items.Length == 2) //schema is explicit
			{
				schemaName = items[0];
				viewName = items[1];

				return GetSchema(schemaName)?.GetView(viewName);
			}

			return null;
		}

		public void ResetCache()
		{
			if (Server == null)
				return;

			// Only each schema's object caches are cleared; this database's own schema, extension,
			// language and data type lists stay as they are.
			foreach(Schema schema in GetSchemas())
			{
				schema.ResetCache();
			}

		}

		public Table[] Tables
		{
			get
			{
				List<Table> list = new List<Table>();

				// Every read builds a new array, and any schema that is not loaded yet fetches its
				// tables on the way.
				foreach(Schema schema in GetSchemas())
				{
					list.AddRange(schema.Tables);
				}

				return list.ToArray();
			}
		}
		
		public View[] Views
		{
			get
			{
				List<View> list = new List<View>();

				foreach(Schema schema in GetSchemas())
				{
					list.AddRange(schema.Views);
				}

				return list.ToArray();
			}
		}

		public Function[] Functions
		{
			get
			{
				List<Function> list = new List<Function>();

				foreach(Schema schema in GetSchemas())
				{
					list.AddRange(schema.Functions);
				}

				return list.ToArray();
			}
		}


		public override string ToString() {
			return Name;
		}

		public Dictionary<string, int> GetObjectCounts()
		{
			return null;
		}
	}
}
